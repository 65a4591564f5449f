/*
 * Shifts coordinates by a fixed planar offset, in either direction between the RTK and Satellite
 * references that CorrectionType names. The overload taking two doubles does the arithmetic. The
 * Point, point-list, Field and field-list overloads build new objects and send every vertex
 * through it. Projected input is shifted directly. Latitude/longitude input is converted to UTM,
 * shifted in metres, and converted back with the same zone and hemisphere. Of the stored
 * constants, only diffX and diffY enter the calculation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Tecgraf.FieldData;
using Tecgraf.GeoAPI;
using Tecgraf.Utils;
using static Tecgraf.Licensing.LicenseProvider;
using Point = Tecgraf.FieldData.Point;

namespace AGInterfaces.Models
{
    internal static class SATELLITE
    {
        public static string ESRI_SIRCON8987 = @"GEOGCS[""SIRGAS-CON_SIR17P01"",
    DATUM[""SIRGAS_Continuously_Operating_Network_SIR17P01"",
        SPHEROID[""GRS_1980"",6378137.0,298.257222101]],
    PRIMEM[""Greenwich"",0.0],
    UNIT[""Degree"",0.0174532925199433]]";
        private static double diffDIST = 0.20188926;
        private static double diffANG = 103.23279997;
        /// <summary>
        /// These are added for RTK_to_Satellite and subtracted for Satellite_to_RTK. For projected
        /// input, applying one direction and then the other returns the start point up to rounding.
        /// </summary>
        private static double diffX = -0.053542884509926;
        private static double diffY = 0.1944549969743194;


        internal enum CorrectionType
        {
            RTK_to_Satellite, Satellite_to_RTK
        }

        internal static List<double> SatelliteFix(List<double> CoordXY, CorrectionType Type)
        {
            // Anything other than exactly two values, including null, is returned as the same
            // object.
            if (CoordXY?.Count != 2)
            {
                return CoordXY;
            }
            double _X = CoordXY[0];
            double _Y = CoordXY[1];

            bool wasDegrees = false;
            int _UTMZone = 0;
            string _utmHemisphere = "S";
            // For degree input, the zone and hemisphere are stored so the shifted point can be
            // converted back. Projected input keeps zone 0 and hemisphere S, which are never read
            // on that path.
            if (CoordXY.ToTcgPoint().IsLatLong())
            {
                wasDegrees = true;
                var _utm = CoordinateSystemConversion.ToUtm(CoordXY[1], CoordXY[0]);
                _X = _utm.X;
                _Y = _utm.Y;
                CoordinateSystemConversion.FindUTMZone(CoordXY[0], CoordXY[1], out _UTMZone, out _utmHemisphere);
            }

            List<double> rt = new List<double>();
            double newX = 0;
            double newY = 0;

            // Worked example: projected input 500000, 7500000 with RTK_to_Satellite gives 500000 −
            // 0.053542884509926 = 499999.946457115… and 7500000 + 0.1944549969743194 =
            // 7500000.194454997…. A value outside the two cases leaves both results at 0.
            switch (Type)
            {
                case CorrectionType.RTK_to_Satellite:
                    newX = _X + diffX;
                    newY = _Y + diffY;
                    break;
                case CorrectionType.Satellite_to_RTK:
                    newX = _X - diffX;
                    newY = _Y - diffY;
                    break;
            }

            // The result is always a new two-element list in the input's kind of units.
            if (!wasDegrees)
            {
                rt.Add(newX);
                rt.Add(newY);
            }
            else
            {
                var newLatLong = CoordinateSystemConversion.ToLatLong(newX, newY, _UTMZone, _utmHemisphere);
                rt.Add(newLatLong.X);
                rt.Add(newLatLong.Y);
            }

            return rt;
        }

        internal static Point SatelliteFix(Point point, CorrectionType Type)
        {
            // The inner call always receives two values, so coor always has two entries here.
            var coor = SatelliteFix(new List<double>() { point.X, point.Y }, Type);
            return new Point(coor[0], coor[1]);
        }
        internal static List<Point> SatelliteFix(List<Point> points, CorrectionType Type)
        {
            List<Point> rt = new List<Point>();
            foreach (var point in points)
            {
                var coor = SatelliteFix(new List<double>() { point.X, point.Y }, Type);
                rt.Add(new Point(coor[0], coor[1]));
            }
            return rt;
        }
        internal static Field SatelliteFix(Field field, CorrectionType Type)
        {
            // Builds a new Field rather than editing the input. Only the names and the collections
            // copied below are carried over. Headings, lengths, areas, rates and other values stay
            // as they were, and only the points are shifted.
            Field fd = new Field() { ClientName = field.ClientName, FarmName = field.FarmName, FieldName = field.FieldName };
            foreach (var abCurve in field.ABCurves)
            {
                ABCurve ab = new ABCurve()
                {
                    Heading = abCurve.Heading,
                    Length = abCurve.Length,
                    Name = abCurve.Name,
                    Points = SatelliteFix(abCurve.Points, Type),
                };
                fd.ABCurves.Add(ab);
            }
            foreach (var abLine in field.ABLines)
            {
                ABLine ab = new ABLine()
                {
                    Heading = abLine.Heading,
                    Length = abLine.Length,
                    Name = abLine.Name,
                    A = SatelliteFix(abLine.A, Type),
                    B = SatelliteFix(abLine.B, Type),
                };
                fd.ABLines.Add(ab);
            }
            foreach (var adaptCurv in field.Adaptives)
            {
                AdaptiveCurve _Adapt = new AdaptiveCurve()
                {
                    Group = adaptCurv.Group,
                    Length = adaptCurv.Length,
                    Name = adaptCurv.Name,
                    Points = SatelliteFix(adaptCurv.Points, Type),
                };
                fd.Adaptives.Add(_Adapt);
            }
            foreach (var boundary in field.Boundaries)
            {
                Boundary _Bound = new Boundary()
                {
                    Area = boundary.Area,
                    Name = boundary.Name,
                    Passable = boundary.Passable,
                    Rate = boundary.Rate,
                    Type = boundary.Type,
                    Points = SatelliteFix(boundary.Points, Type)
                };
                fd.Boundaries.Add(_Bound);
            }
            foreach (var headland in field.Headlands)
            {
                Headland _Headland = new Headland()
                {
                    BoundaryID = headland.BoundaryID,
                    Name = headland.Name,
                    Offset = headland.Offset,
                    Rate = headland.Rate,
                    Type = headland.Type,
                    Points = SatelliteFix(headland.Points, Type)
                };
                fd.Headlands.Add(_Headland);
            }
            foreach (var flag in field.Flags)
            {
                Flag _flag = new Flag()
                {
                    Name = flag.Name,
                    Point = SatelliteFix(flag.Point, Type)
                };
                fd.Flags.Add(_flag);
            }
            return fd;
        }

        internal static List<Field> SatelliteFix(List<Field> fields, CorrectionType Type)
        {
            // Null or empty input is returned as it is. Otherwise each field becomes a new shifted
            // copy, in the same order.
            if (fields == null || fields.Count == 0) { return fields; }

            List<Field> rt = new List<Field>();

            foreach (Field field in fields)
            {
                rt.Add(SatelliteFix(field, Type));
            }

            return rt;
        }
    }
}
