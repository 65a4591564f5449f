/*
 * Converts GeoJSON text into a GeoAPI featureset. It reads either a FeatureCollection or, failing
 * that, a single Feature. The nested classes are the shape NetTopologySuite's reader fills in, and
 * they leave coordinates and properties as raw JSON that Deserialize parses again for each
 * feature. Each feature's properties become a list of attributes, and its geometry becomes a
 * point, one or more lines, or a polygon outer ring, all added to one featureset. The coordinate
 * type switches to 3D when a usable third coordinate is found, and the featureset's geometry type
 * ends as that of the last supported feature added.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

using GeoAPI = Tecgraf.GeoAPI;

namespace AGInterfaces.Models
{
  /// <summary>
  /// The nested types only carry data; Deserialize is the only method.
  /// </summary>
  internal class GeoJson
  {
    public class FeatureCollection
    {
      [JsonProperty("features")]
      public List<Feature> Features { get; set; }
    }

    public class Feature
    {
      [JsonProperty("type")]
      public string Type { get; set; }

      [JsonProperty("geometry")]
      public Geometry Geometry { get; set; }

      [JsonProperty("id")]
      public string Id { get; set; }

      /// <summary>
      /// Held as dynamic so any property object fits; Deserialize turns it back into text and
      /// parses it again.
      /// </summary>
      [JsonProperty("properties")]
      public dynamic Properties { get; set; }
    }

    public class Geometry
    {
      [JsonProperty("type")]
      public string Type { get; set; }

      /// <summary>
      /// Dynamic because the nesting depth depends on the geometry type: one array for a point, two
      /// for a line string, three for a multi line string or polygon.
      /// </summary>
      [JsonProperty("coordinates")]
      public dynamic Coordinates { get; set; }
    }

    public class Property
    {
      public string Name { get; set; }
      public string Value { get; set; }
    }

    public static GeoAPI.Featureset Deserialize(string json)
    {
      // Dummy is only the starting type; each supported feature overwrites GeometryType, so it
      // stays Dummy if no feature is supported.
      GeoAPI.Featureset result = new GeoAPI.Featureset(GeoAPI.GeometryType.Dummy);

      NetTopologySuite.IO.GeoJsonReader geoJsonReader = new NetTopologySuite.IO.GeoJsonReader();
      FeatureCollection features = new FeatureCollection();
      try
      {
        features = geoJsonReader.Read<FeatureCollection>(json);
        // Tentar ler como um unico feature se FeatureCollection não foi válido
        if (features == null || features.Features == null)
        {
          try
          {
            // A single feature without geometry leaves features unchanged, so the null check below
            // then returns null.
            var feature = geoJsonReader.Read<Feature>(json);
            // Falhar se geometry for nulo
            if (feature != null && feature.Geometry != null)
            {
              features = new FeatureCollection() { Features = new List<Feature>() { feature } };
            }
          }
          catch (System.Exception ex)
          {
            throw ex;
          }
        }
      }
      catch (System.Exception ex2)
      {
          throw ex2;
      }

      // Returns null rather than an empty featureset when neither form yielded a feature list.
      if(features == null || features.Features == null)
        return null;

      foreach (var feature in features.Features)
      {
        // The geometry type is upper-cased so that matching ignores case, for example "Point" and
        // "POINT" both match. A feature with no geometry has no type and is skipped.
        string type = feature.Geometry?.Type?.ToUpperInvariant();
        List<GeoAPI.Attribute> attrs = new List<GeoAPI.Attribute>();

        if (feature.Properties != null)
        {
          // Holds the names already added, so a repeated name keeps only its first value.
          List<string> unresolved = new List<string>();
          // Converting to text and back yields a JObject whose entries expose Name and a JToken
          // Value with its Type.
          dynamic properties = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(feature.Properties.ToString());
          foreach (var property in properties)
          {
            switch (property.Value.Type)
            {
              // Propriedades de array são ignoradas
              case JTokenType.Array:
                // Here continue moves to the next property, not the next feature.
                continue;

              case JTokenType.Boolean:
                if (!unresolved.Contains(property.Name))
                {
                  unresolved.Add(property.Name);
                  // Booleans are stored as the .NET text of the value, so JSON true becomes
                  // "True".
                  attrs.Add(new GeoAPI.Attribute(property.Name, property.Value.Value.ToString()));
                }
                continue;

              case JTokenType.Null:
                if (!unresolved.Contains(property.Name))
                {
                  unresolved.Add(property.Name);
                  // A JSON null becomes an empty string, so the attribute still exists.
                  attrs.Add(new GeoAPI.Attribute(property.Name, ""));
                }
                continue;

              // Propriedade simples
              default:
                if (!unresolved.Contains(property.Name))
                {
                  unresolved.Add(property.Name);
                  // Other tokens pass their raw value, so a JSON number arrives as a number, not
                  // text.
                  attrs.Add(new GeoAPI.Attribute(property.Name, property.Value.Value));
                }
                break;
            }
          }
        }

        // Inside this switch, continue drops the whole feature, while break goes on to the next
        // feature after adding this one.
        switch (type)
        {
          // Point
          case "POINT":
            // A position is x, y and optional further values; they are nullable so null entries
            // can be detected.
            List<double?> coords = Newtonsoft.Json.JsonConvert.DeserializeObject<List<double?>>(feature.Geometry.Coordinates.ToString());
            if (coords.Count < 2)
              continue;

            GeoAPI.Point point = new GeoAPI.Point();
            if (coords[0] is null || coords[1] is null)
              continue;
            // For example, [10, 20] gives a 2D point, and [10, 20, 5] gives a 3D point and marks
            // the featureset as 3D.
            if (coords.Count == 2)
              point.point = new Tecgraf.FieldData.Point((double)coords[0], (double)coords[1]);
            else if (coords[2] != null)
            {
              result.CoordinateType = GeoAPI.Featureset.Coordinate_Type.CT_3D;
              point.point = new Tecgraf.FieldData.Point((double)coords[0], (double)coords[1], (double)coords[2]);
            }

            if(attrs.Count > 0) point.Attributes = attrs;
            result.AddFeature(point);
            // Set for each feature, so the last supported feature decides the geometry type of the
            // whole featureset.
            result.GeometryType = GeoAPI.GeometryType.Point;
            
            break;

          // Line
          case "LINESTRING":
            List<List<double?>> lines = Newtonsoft.Json.JsonConvert.DeserializeObject<List<List<double?>>>(feature.Geometry.Coordinates.ToString());
            // Only the first position is checked here; a later position with a null x or y is
            // dropped on its own below.
            if (lines?.Count == 0 || lines[0].Count < 2)
              continue;

            GeoAPI.Line line = new GeoAPI.Line();
            foreach (var ponto in lines)
            {
              if (ponto[0] is null || ponto[1] is null) continue;
              if (ponto.Count == 2) line.Points.Add(new Tecgraf.FieldData.Point((double)ponto[0], (double)ponto[1]));
              else if (ponto[2] is null) continue;
              else 
              {
                // A four-value position whose third value is exactly -7000000 is stored as 2D and
                // does not switch the featureset to 3D, so [1, 2, -7000000, 0] becomes (1, 2); any
                // other third value, with three or four values, gives a 3D point.
                if (ponto.Count == 4 && ponto[2] == -7000000) 
                {
                  line.Points.Add(new Tecgraf.FieldData.Point((double)ponto[0], (double)ponto[1]));
                  continue;
                } else {
                  result.CoordinateType = GeoAPI.Featureset.Coordinate_Type.CT_3D;
                  line.Points.Add(new Tecgraf.FieldData.Point((double)ponto[0], (double)ponto[1], (double)ponto[2]));
                }
              }
            }

            if(attrs.Count > 0) line.Attributes = attrs;
            result.AddFeature(line);
            result.GeometryType = GeoAPI.GeometryType.Line;

            break;

          // Multi Line
          case "MULTILINESTRING":
            // Na real não é uma multi linha, é uma série de linhas sequênciais.
            // Portanto, cada linha é criada como uma linha separada e a geometria final volta a ser uma linha convencional.
            List<List<List<double?>>> multiLines = Newtonsoft.Json.JsonConvert.DeserializeObject<List<List<List<double?>>>>(feature.Geometry.Coordinates.ToString());
            // Requires the first part to have at least two positions and its second position to
            // have at least two values.
            if (multiLines?.Count == 0 || multiLines[0].Count < 2 || multiLines[0][1].Count < 2)
              continue;

            foreach (var multiLine in multiLines)
            {
              // Each part becomes a separate Line feature, and all parts of one feature share the
              // same attribute list instance.
              GeoAPI.Line mLine = new GeoAPI.Line();
              foreach (var ponto in multiLine)
              {
                if (ponto[0] is null || ponto[1] is null) continue;
                var coordCount = ponto.Count;
                if (coordCount == 2) mLine.Points.Add(new Tecgraf.FieldData.Point((double)ponto[0], (double)ponto[1]));
                else if (ponto[2] is null) continue;
                else 
                {
                  // Same -7000000 rule as for line strings: such a position stays 2D, any other
                  // third value makes it 3D.
                  if (coordCount == 4 && ponto[2] == -7000000) 
                  {
                    mLine.Points.Add(new Tecgraf.FieldData.Point((double)ponto[0], (double)ponto[1]));
                    continue;
                  }
                  result.CoordinateType = GeoAPI.Featureset.Coordinate_Type.CT_3D;
								  mLine.Points.Add(new Tecgraf.FieldData.Point((double)ponto[0], (double)ponto[1], (double)ponto[2]));
                }
              }
              if(attrs.Count > 0) mLine.Attributes = attrs;
              result.AddFeature(mLine);
            }
            result.GeometryType = GeoAPI.GeometryType.Line; // Escreve como line

            break;

          // Polygon
          case "POLYGON":
            List<List<List<double?>>> polys = Newtonsoft.Json.JsonConvert.DeserializeObject<List<List<List<double?>>>>(feature.Geometry.Coordinates.ToString());
            if (polys?.Count == 0 || polys[0].Count < 2 || polys[0][1].Count < 2)
              continue;

            // GetRange(0, 1) gives a single pass, and the loop reads polys[0] directly, so only
            // the outer ring is used and any inner rings are ignored.
            foreach (var multiPoly in polys.GetRange(0, 1))
            {
              GeoAPI.Polygon poly = new GeoAPI.Polygon();
              foreach (var ponto in polys[0]) // MultiPolygon nao suportado
              {
                if (ponto[0] is null || ponto[1] is null) continue;
                if (ponto.Count == 2) poly.OuterRing.Add(new Tecgraf.FieldData.Point((double)ponto[0], (double)ponto[1]));
                else if (ponto[2] is null) continue;
                else 
                {
                  if (ponto.Count == 4 && ponto[2] == -7000000) 
                  {
                    poly.OuterRing.Add(new Tecgraf.FieldData.Point((double)ponto[0], (double)ponto[1]));
                    continue;
                  }
                  result.CoordinateType = GeoAPI.Featureset.Coordinate_Type.CT_3D;
                  poly.OuterRing.Add(new Tecgraf.FieldData.Point((double)ponto[0], (double)ponto[1], (double)ponto[2]));
                }
              }
              if(attrs.Count > 0) poly.Attributes = attrs;
              result.AddFeature(poly);
            }
            result.GeometryType = GeoAPI.GeometryType.Polygon;

            break;

          // Other geometry types, and features without geometry (whose type is null), are skipped.
          default:
            continue;
        }
      }
      
      // Runs once, after every feature has been added, over the complete feature list.
      GeoAPI.AttributeExtensions.AddMissingFields(result.Features);
      return result;
    }
  }
}
