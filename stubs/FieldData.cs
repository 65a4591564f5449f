// Stand-in for the maker's Tecgraf.FieldData library: field geometry types and the UTM
// conversions the plug-in calls, done through ProjNET.
using System;
using System.Collections.Generic;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Tecgraf.FieldData
{
    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point() { }
        public Point(double x, double y) { X = x; Y = y; }
        public Point(double x, double y, double z) : this(x, y) { Z = z; }
    }

    public class Field
    {
        public string ClientName { get; set; }
        public string FarmName { get; set; }
        public string FieldName { get; set; }
        public List<Boundary> Boundaries { get; set; } = new List<Boundary>();
        public List<Headland> Headlands { get; set; } = new List<Headland>();
        public List<AdaptiveCurve> Adaptives { get; set; } = new List<AdaptiveCurve>();
        public List<ABCurve> ABCurves { get; set; } = new List<ABCurve>();
        public List<ABLine> ABLines { get; set; } = new List<ABLine>();
        public List<Flag> Flags { get; set; } = new List<Flag>();
    }

    public class Boundary
    {
        public enum BoundaryType { Outer, Inner }
        public List<Point> Points { get; set; } = new List<Point>();
        public BoundaryType Type { get; set; }
        public double Area { get; set; }
        public string Name { get; set; }
        public bool Passable { get; set; }
        public double Rate { get; set; }
    }

    public class Headland
    {
        public List<Point> Points { get; set; } = new List<Point>();
        public int BoundaryID { get; set; }
        public string Name { get; set; }
        public double Offset { get; set; }
        public double Rate { get; set; }
        public string Type { get; set; }
    }

    public class AdaptiveCurve
    {
        public List<Point> Points { get; set; } = new List<Point>();
        public string Group { get; set; }
        public double Length { get; set; }
        public string Name { get; set; }
    }

    public class ABCurve
    {
        public List<Point> Points { get; set; } = new List<Point>();
        public double Heading { get; set; }
        public double Length { get; set; }
        public string Name { get; set; }
    }

    public class ABLine
    {
        public Point A { get; set; }
        public Point B { get; set; }
        public double Heading { get; set; }
        public double Length { get; set; }
        public string Name { get; set; }
    }

    public class Flag
    {
        public Point Point { get; set; }
        public string Name { get; set; }
    }

    public static class CoordinateSystemConversion
    {
        /// <summary>
        /// Latitude/longitude (WGS 84) to easting/northing in the UTM zone that holds the point,
        /// on WGS 84 or, when sirgas2000, on SIRGAS 2000.
        /// </summary>
        public static Point ToUtm(double lat, double lon, bool sirgas2000 = false)
        {
            FindUTMZone(lon, lat, out int zone, out string hemisphere);
            int epsg = sirgas2000 ? (hemisphere == "S" ? 31960 : 31954) + zone : (hemisphere == "S" ? 32700 : 32600) + zone;
            var (x, y) = Transform(lon, lat, 4326, epsg);
            return new Point(x, y);
        }

        public static void FindUTMZone(double lon, double lat, out int zone, out string hemisphere)
        {
            zone = Math.Min(60, (int)Math.Floor((lon + 180) / 6) + 1);
            hemisphere = lat < 0 ? "S" : "N";
        }

        /// <summary>WGS 84 UTM easting/northing back to a Point(longitude, latitude).</summary>
        public static Point ToLatLong(double x, double y, int zone, string hemisphere)
        {
            var (lon, lat) = Transform(x, y, (hemisphere == "S" ? 32700 : 32600) + zone, 4326);
            return new Point(lon, lat);
        }

        public static Point ToTcgPoint(this List<double> coords)
        {
            return coords.Count > 2 ? new Point(coords[0], coords[1], coords[2]) : new Point(coords[0], coords[1]);
        }

        public static bool IsLatLong(this Point point)
        {
            return Math.Abs(point.X) <= 180 && Math.Abs(point.Y) <= 90;
        }

        /// <summary>
        /// Moves x, y between two EPSG codes: 4326, WGS 84 / UTM (326zz north, 327zz south) and
        /// SIRGAS 2000 / UTM (31965-31976 zones 11-22 north, 31977-31985 zones 17-25 south).
        /// </summary>
        internal static (double, double) Transform(double x, double y, int from, int to)
        {
            if (from == to)
                return (x, y);
            // One transformation a pair of codes, built on first use rather than for every point.
            if (!Transformacoes.TryGetValue((from, to), out MathTransform transform))
                Transformacoes[(from, to)] = transform = new CoordinateTransformationFactory().CreateFromCoordinateSystems(Sistema(from), Sistema(to)).MathTransform;
            return transform.Transform(x, y);
        }

        private static readonly Dictionary<(int, int), MathTransform> Transformacoes = new Dictionary<(int, int), MathTransform>();

        private static CoordinateSystem Sistema(int epsg)
        {
            if (epsg == 4326)
                return GeographicCoordinateSystem.WGS84;
            if (epsg > 32600 && epsg <= 32660 || epsg > 32700 && epsg <= 32760)
                return ProjectedCoordinateSystem.WGS84_UTM(epsg % 100, epsg < 32700);
            if (epsg < 31965 || epsg > 31985)
                throw new NotSupportedException("EPSG " + epsg);
            bool north = epsg <= 31976;
            int zone = epsg - (north ? 31954 : 31960);
            return (CoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(
                "PROJCS[\"SIRGAS 2000 / UTM\",GEOGCS[\"SIRGAS 2000\",DATUM[\"SIRGAS_2000\",SPHEROID[\"GRS 1980\",6378137,298.257222101],TOWGS84[0,0,0,0,0,0,0]]," +
                "PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0]," +
                $"PARAMETER[\"central_meridian\",{zone * 6 - 183}],PARAMETER[\"scale_factor\",0.9996],PARAMETER[\"false_easting\",500000]," +
                $"PARAMETER[\"false_northing\",{(north ? 0 : 10000000)}],UNIT[\"metre\",1]]");
        }
    }
}
