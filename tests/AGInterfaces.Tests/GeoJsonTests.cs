/*
 * Checks GeoJson.Deserialize on a FeatureCollection and on a single Feature. A third coordinate is
 * expected to make the set 3D, and each MultiLineString part to become its own Line. Features with
 * a null geometry, empty coordinates or a one-point line must be skipped. Properties that are null
 * or missing become empty strings. A JSON boolean is expected as its .NET text.
 */
using System.Linq;
using AGInterfaces.Models;
using Tecgraf.GeoAPI;
using Xunit;

namespace AGInterfaces.Tests
{
    public class GeoJsonTests
    {
        [Fact]
        public void Deserialize_ReadsA3DPointWithANullPropertyAndEachPartOfAMultiLineString_AndSkipsAFeatureWithATextIdAndNoGeometryOrEmptyParts()
        {
            string json = @"{""type"":""FeatureCollection"",""features"":[
              {""type"":""Feature"",""geometry"":{""type"":""Point"",""coordinates"":[-47.1,-22.5,610.5]},""properties"":{""nome"":""poste"",""cor"":null}},
              {""type"":""Feature"",""geometry"":{""type"":""MultiLineString"",""coordinates"":[[[-47.0,-22.0],[-47.1,-22.1]],[[-48.0,-23.0],[-48.1,-23.1],[-48.2,-23.2]]]},""properties"":{""nome"":""linha""}},
              {""type"":""Feature"",""id"":""sem-geometria"",""geometry"":null,""properties"":{""nome"":""nada""}},
              {""type"":""Feature"",""geometry"":{""type"":""MultiLineString"",""coordinates"":[]}},
              {""type"":""Feature"",""geometry"":{""type"":""MultiLineString"",""coordinates"":[[[-47.0,-22.0]]]}},
              {""type"":""Feature"",""geometry"":{""type"":""Polygon"",""coordinates"":[]}}]}";

            Featureset fs = GeoJson.Deserialize(json);

            Assert.Equal(Featureset.Coordinate_Type.CT_3D, fs.CoordinateType);
            Assert.Equal(GeometryType.Line, fs.GeometryType);
            // Three features: the point plus the two parts of the first MultiLineString. The other
            // four features are dropped.
            Assert.Equal(3, fs.Features.Count);
            var ponto = (Point)fs.Features[0];
            Assert.Equal(610.5, ponto.point.Z);
            Assert.Equal("", ponto.Attributes.Single(a => a.Name == "cor").Value);
            // The two parts keep their 2 and 3 vertices.
            Assert.Equal(new[] { 2, 3 }, fs.Features.Skip(1).Cast<Line>().Select(l => l.Points.Count));
            // The lines are given the attribute only the point has.
            Assert.All(fs.Features.Skip(1), f => Assert.Equal("", f.Attributes.Single(a => a.Name == "cor").Value));
        }

        [Fact]
        public void Deserialize_ReadsASingleFeature_AndAPolygonWithAHoleAsItsOuterRingOnce()
        {
            // A lone Feature, not a collection, with a 5-position outer ring and a 4-position
            // hole.
            string json = @"{""type"":""Feature"",""properties"":{""ok"":true},""geometry"":{""type"":""Polygon"",""coordinates"":[
              [[0,0],[10,0],[10,10],[0,10],[0,0]],[[2,2],[3,2],[3,3],[2,2]]]}}";

            Featureset fs = GeoJson.Deserialize(json);

            var poligono = (Polygon)Assert.Single(fs.Features);
            // Only the outer ring is kept, with its closing position: 5 points, not repeated.
            Assert.Equal(5, poligono.OuterRing.Count);
            // JSON true is stored as "True", the text of the .NET boolean.
            Assert.Equal("True", Assert.Single(poligono.Attributes).Value);
        }
    }
}
