using System;
using System.IO;
using System.Linq;
using AGInterfaces.Models;
using Tecgraf.GeoAPI;
using Xunit;
using static AGInterfaces.Tests.Arquivos;

namespace AGInterfaces.Tests
{
    public class KmlTests
    {
        private const string Kml = @"<?xml version=""1.0""?><kml xmlns=""http://www.opengis.net/kml/2.2""><Document>
<Placemark><Polygon><outerBoundaryIs><LinearRing><coordinates>-47.0,-22.9,0 -47.01,-22.9,0 -47.01,-22.91,0 -47.0,-22.9,0</coordinates></LinearRing></outerBoundaryIs></Polygon></Placemark>
<Placemark><LineString><coordinates>-47.0,-22.9,0 -47.02,-22.92,0</coordinates></LineString></Placemark>
<Placemark><Point><coordinates>-47.06,-22.90,0</coordinates></Point></Placemark>
</Document></kml>";

        private static KML Autorizado(bool autorizado)
        {
            var kml = new KML("");
            typeof(KML).GetProperty("authorized").SetValue(kml, autorizado);
            return kml;
        }

        [Fact]
        public void ReadKml_AndItsKmz_GivePointsLinesAndPolygonsInThatOrder_InTheZoneOfThePoints()
        {
            string pasta = NovaPasta(), conteudo = NovaPasta();
            string kml = Grava(Path.Combine(pasta, "a.kml"), Kml);
            Grava(Path.Combine(conteudo, "doc.kml"), Kml);
            string kmz = Zip(Path.Combine(pasta, "a.kmz"), conteudo);
            string semAltitude = Grava(Path.Combine(pasta, "b.kml"), Kml.Replace(",0 ", " ").Replace(",0<", "<"));

            foreach (string arquivo in new[] { kml, kmz, semAltitude })
            {
                var sets = Autorizado(true).READ_KML(arquivo, 32722);

                Assert.Equal(new[] { GeometryType.Point, GeometryType.Line, GeometryType.Polygon }, sets.Select(s => s.GeometryType).ToArray());
                Assert.Equal(new[] { 1, 1, 1 }, sets.Select(s => s.Features.Count));
                Assert.All(sets, s => Assert.Equal(32723, s.EPSG));
                Assert.Equal(new[] { -47.0, -22.9, -47.01, -22.9, -47.01, -22.91, -47.0, -22.9 }, ((Polygon)sets[2].Features[0]).OuterRing.SelectMany(p => new[] { Math.Round(p.X, 6), Math.Round(p.Y, 6) }));
                Assert.Equal(2, ((Line)sets[1].Features[0]).Points.Count);
                Assert.Equal(-47.06, ((Point)sets[0].Features[0]).point.X, 6);
                // The file is closed once read.
                File.Open(arquivo, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
        }

        [Fact]
        public void ReadKml_WithTheLicenceRefused_ReturnsNullAndRecordsTheRefusal()
        {
            string arquivo = Grava(Path.Combine(NovaPasta(), "a.kml"), Kml);
            var kml = new KML("");

            Assert.Null(kml.READ_KML(arquivo, 32723));
            Assert.Same(Tecgraf.Licensing.LicenseProvider.exception, Assert.Single(kml._exceptions));
        }

        [Fact]
        public void ReadKml_WithProjectedCoordinates_StopsEmpty()
        {
            string arquivo = Grava(Path.Combine(NovaPasta(), "a.kml"), Kml.Replace("-47.06,-22.90,0", "500000,7400000,0"));

            Assert.Empty(Autorizado(true).READ_KML(arquivo, 32723));
            Assert.False(IMPORT._CS_ALLOWED);
        }
    }
}
