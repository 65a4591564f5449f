// Stand-in for the maker's Tecgraf.Shapefile library: shapefile reading through
// NetTopologySuite.IO.Esri.Shapefile, and the generic client/farm/field attributes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using Tecgraf.GeoAPI;
using Tecgraf.GeoAPI.GeometryConversionExtensions;
using EsriShapefile = NetTopologySuite.IO.Esri.Shapefile;

namespace Tecgraf.Shapefile
{
    public static class Reader
    {
        /// <summary>[x, y] of the first vertex, empty when the file has none.</summary>
        public static List<double> ReadSHPFirstCoordinate(string file)
        {
            var first = EsriShapefile.ReadAllGeometries(file).FirstOrDefault(g => g != null && !g.IsEmpty);
            return first == null ? new List<double>() : new List<double> { first.Coordinate.X, first.Coordinate.Y };
        }

        /// <summary>Reads the shapes, repairing invalid geometry, reprojected from epsgOri to epsgProj.</summary>
        public static Featureset ReadSHP(string file, bool atts, bool cvtInnerRingsRate, int epsgOri, int epsgProj)
        {
            return Read(file, atts, cvtInnerRingsRate, epsgOri, epsgProj, true);
        }

        public static Featureset ReadSHPNoAutoFix(string file, bool atts, bool cvtInnerRingsRate, int epsgOri, int epsgProj)
        {
            return Read(file, atts, cvtInnerRingsRate, epsgOri, epsgProj, false);
        }

        /// <summary>
        /// One feature a part (multi-part shapes are split), the DBF columns as attributes when
        /// atts; with cvtInnerRingsRate each inner ring becomes a polygon of its own, else inner
        /// rings are dropped.
        /// </summary>
        private static Featureset Read(string file, bool atts, bool cvtInnerRingsRate, int epsgOri, int epsgProj, bool fix)
        {
            var fs = new Featureset(GeometryType.Dummy);
            foreach (var record in EsriShapefile.ReadAllFeatures(file))
            {
                var geometry = fix && !record.Geometry.IsValid ? GeometryFixer.Fix(record.Geometry) : record.Geometry;
                var parts = new List<Geometry>();
                for (int i = 0; i < geometry.NumGeometries; i++)
                {
                    var part = geometry.GetGeometryN(i);
                    parts.Add(part);
                    if (cvtInnerRingsRate && part is NetTopologySuite.Geometries.Polygon polygon)
                        parts.AddRange(polygon.InteriorRings.Select(r => polygon.Factory.CreatePolygon((LinearRing)r)));
                }
                foreach (var part in parts.Where(p => !p.IsEmpty))
                {
                    var feature = new NetTopologySuite.Features.Feature(part, atts ? record.Attributes : null).To_Tecgraf_Feature();
                    fs.GeometryType = feature is GeoAPI.Point ? GeometryType.Point : feature is Line ? GeometryType.Line : GeometryType.Polygon;
                    fs.AddFeature(feature);
                }
            }
            return CS_Convertion.Reproject(fs, epsgOri, epsgProj);
        }
    }

    public static class SHP_IMPORT
    {
        /// <summary>CLIENTE, FAZENDA and TALHAO from the path: .../client/farm/field.shp.</summary>
        public static Featureset AddCFTAtts(Featureset fs, string file)
        {
            var farm = Directory.GetParent(file);
            return SetCFT(fs, farm?.Parent?.Name ?? "", farm?.Name ?? "", Path.GetFileNameWithoutExtension(file));
        }

        internal static Featureset SetCFT(Featureset fs, string client, string farm, string field)
        {
            foreach (var feature in fs.Features)
            {
                feature.Attributes.RemoveAll(a => a.Name == "CLIENTE" || a.Name == "FAZENDA" || a.Name == "TALHAO");
                feature.Attributes.Add(new Attribute("CLIENTE", client));
                feature.Attributes.Add(new Attribute("FAZENDA", farm));
                feature.Attributes.Add(new Attribute("TALHAO", field));
            }
            return fs;
        }
    }
}
