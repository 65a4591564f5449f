// Stand-in for the maker's Tecgraf.GeoAPI library: feature sets, their attributes, reprojection
// through ProjNET and conversion to and from NetTopologySuite.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using FieldPoint = Tecgraf.FieldData.Point;

namespace Tecgraf.GeoAPI
{
    /// <summary>The GeometryType_X and MULTIX names are the same values as the plain ones.</summary>
    public enum GeometryType
    {
        Dummy, Point, Line, Polygon, MultiPolygon, GeometryType_Feature,
        GeometryType_Point = Point, GeometryType_Line = Line, GeometryType_Polygon = Polygon,
        MULTIPOINT = Point, MULTILINE = Line, MULTIPOLIGON = Polygon
    }

    public class Featureset
    {
        public enum Coordinate_Type { CT_2D, CT_3D, Local }

        public GeometryType GeometryType { get; set; }
        public Coordinate_Type CoordinateType { get; set; }
        public int EPSG { get; set; }
        public List<Feature> Features { get; set; } = new List<Feature>();

        public Featureset(GeometryType geometryType) { GeometryType = geometryType; }
        public void AddFeature(Feature feature) { Features.Add(feature); }
        public Feature GetFeature(int index) { return Features[index]; }
    }

    public abstract class Feature
    {
        public List<Attribute> Attributes { get; set; } = new List<Attribute>();
    }

    public class Point : Feature
    {
        public FieldPoint point { get; set; }
    }

    public class Line : Feature
    {
        public List<FieldPoint> Points { get; set; } = new List<FieldPoint>();
    }

    public class Polygon : Feature
    {
        public List<FieldPoint> OuterRing { get; set; } = new List<FieldPoint>();
    }

    public class MultiPolygon : Feature
    {
        public List<Polygon> Polygons { get; set; } = new List<Polygon>();
    }

    public class Attribute
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public Attribute(string name, object value) { Name = name; Value = value; }
    }

    public static class AttributeExtensions
    {
        /// <summary>Gives every feature, with an empty value, each attribute name another one has.</summary>
        public static void AddMissingFields(List<Feature> features)
        {
            var names = features.SelectMany(f => f.Attributes).Select(a => a.Name).Distinct().ToList();
            foreach (var feature in features)
                foreach (var name in names.Where(n => !feature.Attributes.Any(a => a.Name == n)))
                    feature.Attributes.Add(new Attribute(name, ""));
        }
    }

    public static class CS_Convertion
    {
        /// <summary>A new set in EPSG "to"; the attribute lists are kept.</summary>
        public static Featureset Reproject(Featureset fs, int from, int to)
        {
            var ret = new Featureset(fs.GeometryType) { CoordinateType = fs.CoordinateType, EPSG = to };
            List<FieldPoint> Move(List<FieldPoint> points) => points.Select(p => Reproject(p, from, to)).ToList();
            foreach (var feature in fs.Features)
            {
                Feature moved;
                switch (feature)
                {
                    case Point p: moved = new Point { point = Reproject(p.point, from, to) }; break;
                    case Line l: moved = new Line { Points = Move(l.Points) }; break;
                    case Polygon pg: moved = new Polygon { OuterRing = Move(pg.OuterRing) }; break;
                    default: moved = new MultiPolygon { Polygons = ((MultiPolygon)feature).Polygons.Select(pg => new Polygon { OuterRing = Move(pg.OuterRing) }).ToList() }; break;
                }
                moved.Attributes = feature.Attributes;
                ret.AddFeature(moved);
            }
            return ret;
        }

        public static List<CoordinateZ> Reproject(List<CoordinateZ> coords, int from, int to)
        {
            return coords.Select(c =>
            {
                var (x, y) = FieldData.CoordinateSystemConversion.Transform(c.X, c.Y, from, to);
                return new CoordinateZ(x, y, c.Z);
            }).ToList();
        }

        private static FieldPoint Reproject(FieldPoint p, int from, int to)
        {
            var (x, y) = FieldData.CoordinateSystemConversion.Transform(p.X, p.Y, from, to);
            return new FieldPoint(x, y, p.Z);
        }

        /// <summary>A 2D point where the coordinate has no Z.</summary>
        internal static FieldPoint ToFieldPoint(Coordinate c)
        {
            return double.IsNaN(c.Z) ? new FieldPoint(c.X, c.Y) : new FieldPoint(c.X, c.Y, c.Z);
        }

        public static Feature To_Tecgraf_Geometry(this List<CoordinateZ> coords, OgcGeometryType type)
        {
            var points = coords.Select(ToFieldPoint).ToList();
            switch (type)
            {
                case OgcGeometryType.Point: return new Point { point = points[0] };
                case OgcGeometryType.LineString: return new Line { Points = points };
                default: return new Polygon { OuterRing = points };
            }
        }
    }
}

namespace Tecgraf.GeoAPI.GeometryConversionExtensions
{
    public static class ConversoesNTS
    {
        private static readonly GeometryFactory Fabrica = new GeometryFactory();

        public static List<Coordinate> ToCoordinateList_NTS(this List<FieldPoint> points)
        {
            return points.Select(p => (Coordinate)new CoordinateZ(p.X, p.Y, p.Z)).ToList();
        }

        private static LinearRing Anel(List<FieldPoint> ring)
        {
            var coords = ring.ToCoordinateList_NTS();
            if (!coords[0].Equals2D(coords[coords.Count - 1]))
                coords.Add(coords[0].Copy());
            return Fabrica.CreateLinearRing(coords.ToArray());
        }

        /// <summary>One NTS feature a feature, its attributes as the attribute table.</summary>
        public static List<NetTopologySuite.Features.Feature> To_NTS_Featureset(this Featureset fs)
        {
            var ret = new List<NetTopologySuite.Features.Feature>();
            foreach (var feature in fs.Features)
            {
                Geometry geometry;
                switch (feature)
                {
                    case Point p: geometry = Fabrica.CreatePoint(new CoordinateZ(p.point.X, p.point.Y, p.point.Z)); break;
                    case Line l: geometry = Fabrica.CreateLineString(l.Points.ToCoordinateList_NTS().ToArray()); break;
                    case Polygon pg: geometry = Fabrica.CreatePolygon(Anel(pg.OuterRing)); break;
                    default: geometry = Fabrica.CreateMultiPolygon(((MultiPolygon)feature).Polygons.Select(pg => Fabrica.CreatePolygon(Anel(pg.OuterRing))).ToArray()); break;
                }
                var table = new AttributesTable();
                foreach (var attribute in feature.Attributes)
                    table.Add(attribute.Name, attribute.Value);
                ret.Add(new NetTopologySuite.Features.Feature(geometry, table));
            }
            return ret;
        }

        /// <summary>Point, line, polygon (outer ring) or multipolygon, with the attribute table.</summary>
        public static Feature To_Tecgraf_Feature(this IFeature feature)
        {
            List<FieldPoint> Pontos(Geometry g) => g.Coordinates.Select(CS_Convertion.ToFieldPoint).ToList();
            Polygon Poligono(NetTopologySuite.Geometries.Polygon pg) => new Polygon { OuterRing = Pontos(pg.ExteriorRing) };
            Feature ret;
            switch (feature.Geometry)
            {
                case NetTopologySuite.Geometries.Point p: ret = new Point { point = Pontos(p)[0] }; break;
                case LineString l: ret = new Line { Points = Pontos(l) }; break;
                case NetTopologySuite.Geometries.Polygon pg: ret = Poligono(pg); break;
                default: ret = new MultiPolygon { Polygons = ((NetTopologySuite.Geometries.MultiPolygon)feature.Geometry).Geometries.Cast<NetTopologySuite.Geometries.Polygon>().Select(Poligono).ToList() }; break;
            }
            if (feature.Attributes != null)
                foreach (var name in feature.Attributes.GetNames())
                    ret.Attributes.Add(new Attribute(name, feature.Attributes[name]));
            return ret;
        }
    }
}
