/*
 * Checks that AllowOrBlockAreas.AllowedAreas keeps only what lies inside the limits in
 * AGENGINE.AGE_ALLOWED_LIMITS_SELECTED, for lists of Field and for lists of Featureset. A field or
 * set that ends up empty must be left out of the result, and the result must be empty when no
 * limit is selected. The constructor puts one 5-degree square back into that static before each
 * test, because one test clears it. RegisterAreas must give false both for a field and for a file
 * that is not there.
 */
using System.Collections.Generic;
using System.Linq;
using AGE;
using Tecgraf.FieldData;
using Tecgraf.GeoAPI;
using Xunit;
using Point = Tecgraf.FieldData.Point;

namespace AGInterfaces.Tests
{
    public class AllowOrBlockAreasTests
    {
        /// <summary>
        /// Four corners going counter-clockwise from (lon, lat), each side lado degrees long. The
        /// ring is left open: the first point is not repeated.
        /// </summary>
        private static List<Point> Quadrado(double lon, double lat, double lado)
        {
            return new List<Point> { new Point(lon, lat), new Point(lon + lado, lat), new Point(lon + lado, lat + lado), new Point(lon, lat + lado) };
        }

        /// <summary>
        /// Dentro spans -47.5..-47.4 by -23.5..-23.4, inside the limit square -50..-45 by -25..-20.
        /// Fora, at (-40, -10), lies outside it.
        /// </summary>
        private static readonly List<Point> Dentro = Quadrado(-47.5, -23.5, 0.1), Fora = Quadrado(-40, -10, 0.1);

        public AllowOrBlockAreasTests()
        {
            // xUnit makes a new instance for each test, so this resets the shared static after
            // AllowedAreas_WithNoAreaSelected_IsEmpty has emptied it.
            AGENGINE.AGE_ALLOWED_LIMITS_SELECTED = new List<List<Point>> { Quadrado(-50, -25, 5) };
        }

        [Fact]
        public void AllowedAreas_ForFields_KeepsTheItemsInside_CopiesTheNames_AndLeavesOutAnEmptiedField()
        {
            var dentro = new Field { ClientName = "C", FarmName = "F", FieldName = "T" };
            dentro.Boundaries.Add(new Boundary { Points = Dentro, Name = "b1" });
            dentro.Boundaries.Add(new Boundary { Points = Fora, Name = "b2" });
            dentro.Headlands.Add(new Headland { Points = Dentro });
            // This AB line has one end inside and one outside, and it is still expected to be
            // kept. The flag at Fora[0] is expected to be dropped.
            dentro.ABLines.Add(new ABLine { A = Dentro[0], B = Fora[0] });
            dentro.Flags.Add(new Flag { Point = Fora[0] });
            // Its only boundary is outside, so filtering empties this field. That is why the call
            // below must return a single field.
            var fora = new Field { FieldName = "X" };
            fora.Boundaries.Add(new Boundary { Points = Fora });

            var campo = Assert.Single(AllowOrBlockAreas.AllowedAreas(new List<Field> { dentro, fora }));

            Assert.Equal("C/F/T", $"{campo.ClientName}/{campo.FarmName}/{campo.FieldName}");
            Assert.Equal("b1", Assert.Single(campo.Boundaries).Name);
            Assert.Single(campo.Headlands);
            Assert.Single(campo.ABLines);
            Assert.Empty(campo.Flags);
        }

        [Fact]
        public void AllowedAreas_ForFeatureSets_KeepsTheFeaturesInside_AndLeavesOutAnEmptiedSet()
        {
            var pontos = new Featureset(GeometryType.Point) { EPSG = 4326 };
            // Only this point lies inside. The polygon set is wholly outside and must vanish,
            // while the kept set must keep EPSG 4326.
            pontos.AddFeature(new Tecgraf.GeoAPI.Point { point = Dentro[0], Attributes = { new Attribute("n", "dentro") } });
            pontos.AddFeature(new Tecgraf.GeoAPI.Point { point = Fora[0] });
            var poligonos = new Featureset(GeometryType.Polygon);
            poligonos.AddFeature(new Polygon { OuterRing = Fora });

            var fs = Assert.Single(AllowOrBlockAreas.AllowedAreas(new List<Featureset> { pontos, poligonos }));

            Assert.Equal(4326, fs.EPSG);
            Assert.Equal("dentro", Assert.Single(Assert.Single(fs.Features).Attributes).Value);
        }

        [Fact]
        public void AllowedAreas_WithNoAreaSelected_IsEmpty()
        {
            AGENGINE.AGE_ALLOWED_LIMITS_SELECTED = new List<List<Point>>();
            var campo = new Field();
            campo.Boundaries.Add(new Boundary { Points = Dentro });
            var fs = new Featureset(GeometryType.Polygon);
            fs.AddFeature(new Polygon { OuterRing = Dentro });

            Assert.Empty(AllowOrBlockAreas.AllowedAreas(new List<Field> { campo }));
            Assert.Empty(AllowOrBlockAreas.AllowedAreas(new List<Featureset> { fs }));
        }

        [Fact]
        public void RegisterAreas_IsRefusedByTheAreaServer_AndFalseForAMissingFile()
        {
            var campo = new Field();
            campo.Boundaries.Add(new Boundary { Points = Dentro, Type = Boundary.BoundaryType.Outer });

            // Per the test name, the area server refuses the field. The JSON path is in a
            // brand-new empty folder, so the file never exists.
            Assert.False(AllowOrBlockAreas.RegisterAreas(new List<Field> { campo }, 4326));
            Assert.False(AllowOrBlockAreas.RegisterAreas(System.IO.Path.Combine(Arquivos.NovaPasta(), "agkexport.json")));
        }
    }
}
