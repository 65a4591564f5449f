/*
 * Checks the NOVATEL and SATELLITE offset corrections on coordinate lists and on whole fields. A
 * UTM pair must move to fixed expected coordinates, and the reverse correction type must bring it
 * back. A latitude/longitude pair must stay latitude/longitude and move by the offset's length,
 * measured by projecting both ends to UTM. A corrected field must come back with every geometry
 * shifted and its names kept, while the input field keeps its old coordinates.
 */
using System;
using System.Collections.Generic;
using AGInterfaces.Models;
using Tecgraf.FieldData;
using Xunit;

namespace AGInterfaces.Tests
{
    /// <summary>The Novatel and satellite offset corrections.</summary>
    public class CorrectionTests
    {
        /// <summary>
        /// The lists are [longitude, latitude], and ToUtm takes latitude first, hence a[1], a[0].
        /// The result is the straight-line distance in the projected plane.
        /// </summary>
        private static double DistanciaUtm(List<double> a, List<double> b)
        {
            Point pa = CoordinateSystemConversion.ToUtm(a[1], a[0]), pb = CoordinateSystemConversion.ToUtm(b[1], b[0]);
            return Math.Sqrt(Math.Pow(pa.X - pb.X, 2) + Math.Pow(pa.Y - pb.Y, 2));
        }

        /// <summary>
        /// Every geometry kind sits at the one point (500000, 7400000), so a single expected
        /// shifted pair checks them all.
        /// </summary>
        private static Field Campo()
        {
            var campo = new Field { ClientName = "C", FarmName = "F", FieldName = "T" };
            campo.Boundaries.Add(new Boundary { Name = "b", Points = { new Point(500000, 7400000) } });
            campo.Headlands.Add(new Headland { Points = { new Point(500000, 7400000) } });
            campo.Adaptives.Add(new AdaptiveCurve { Points = { new Point(500000, 7400000) } });
            campo.ABCurves.Add(new ABCurve { Points = { new Point(500000, 7400000) } });
            campo.ABLines.Add(new ABLine { A = new Point(500000, 7400000), B = new Point(500000, 7400000) });
            campo.Flags.Add(new Flag { Name = "f", Point = new Point(500000, 7400000) });
            return campo;
        }

        private static void TudoEm(Field campo, double x, double y)
        {
            // Seven points: the first point of each geometry, plus both ends of the AB line.
            var pontos = new List<Point> { campo.Boundaries[0].Points[0], campo.Headlands[0].Points[0], campo.Adaptives[0].Points[0],
                campo.ABCurves[0].Points[0], campo.ABLines[0].A, campo.ABLines[0].B, campo.Flags[0].Point };
            Assert.All(pontos, p => { Assert.Equal(x, p.X, 6); Assert.Equal(y, p.Y, 6); });
            Assert.Equal("C/F/T/b/f", $"{campo.ClientName}/{campo.FarmName}/{campo.FieldName}/{campo.Boundaries[0].Name}/{campo.Flags[0].Name}");
        }

        /// <summary>
        /// A UTM point moves to (x, y) and back; a latitude/longitude one stays one, moved by distance.
        /// </summary>
        private static void MoveEVolta(Func<List<double>, List<double>> ida, Func<List<double>, List<double>> volta, double x, double y, double distancia)
        {
            // A UTM input, given as easting then northing.
            var utm = ida(new List<double> { 500000, 7400000 });
            Assert.Equal(x, utm[0], 6);
            Assert.Equal(y, utm[1], 6);
            var voltou = volta(utm);
            Assert.Equal(500000, voltou[0], 6);
            Assert.Equal(7400000, voltou[1], 6);

            // Longitude first, a point close to the UTM pair above.
            var latLong = new List<double> { -47.06, -22.9 };
            var movido = ida(latLong);
            Assert.True(movido.ToTcgPoint().IsLatLong());
            // The distance is compared to 3 decimals. For Novatel, sqrt(0.0939043² + 0.313913²) ≈
            // 0.32766.
            Assert.Equal(distancia, DistanciaUtm(latLong, movido), 3);
        }

        [Fact]
        public void NovatelFix_MovesUtmByTheOffsetAndBack_AndLatLongByTheOffsetsSize()
        {
            // Others2Novatel is expected to move a UTM point about +0.094 east and -0.314 north,
            // and Novatel2Others to undo that.
            MoveEVolta(c => NOVATEL.NovatelFix(c, NOVATEL.NovatelType.Others2Novatel), c => NOVATEL.NovatelFix(c, NOVATEL.NovatelType.Novatel2Others),
                500000.0939043333, 7399999.686087, 0.32766);
        }

        [Fact]
        public void NovatelFix_OfAField_ShiftsEveryGeometryAndKeepsTheNames()
        {
            var campo = Campo();

            TudoEm(NOVATEL.NovatelFix(campo, NOVATEL.NovatelType.Others2Novatel), 500000.0939043333, 7399999.686087);
            // The input field is unchanged, so NovatelFix must return a shifted field and leave
            // the one passed in as it was.
            TudoEm(campo, 500000, 7400000);
        }

        [Fact]
        public void SatelliteFix_MovesUtmByTheOffsetAndBack_AndLatLongByTheOffsetsSize()
        {
            // RTK_to_Satellite is expected to move a point about -0.054 east and +0.194 north, and
            // Satellite_to_RTK to undo it.
            MoveEVolta(c => SATELLITE.SatelliteFix(c, SATELLITE.CorrectionType.RTK_to_Satellite), c => SATELLITE.SatelliteFix(c, SATELLITE.CorrectionType.Satellite_to_RTK),
                499999.946457115, 7400000.194454997, 0.20188926);
        }

        [Fact]
        public void SatelliteFix_OfAField_ShiftsEveryGeometryAndKeepsTheNames()
        {
            var campo = Campo();

            TudoEm(SATELLITE.SatelliteFix(campo, SATELLITE.CorrectionType.RTK_to_Satellite), 499999.946457115, 7400000.194454997);
            TudoEm(campo, 500000, 7400000);
        }
    }
}
