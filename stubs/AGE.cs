// Stand-in for the maker's AGE engine: the licensed areas (filled only by the area licence
// server, whose stand-in refuses) and the check of coordinates against an area, through
// NetTopologySuite.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;

namespace AGE
{
    public static class AGENGINE
    {
        public static List<List<Tecgraf.FieldData.Point>> AGE_ALLOWED_LIMITS = new List<List<Tecgraf.FieldData.Point>>();
        public static List<List<Tecgraf.FieldData.Point>> AGE_ALLOWED_LIMITS_SELECTED = new List<List<Tecgraf.FieldData.Point>>();

        /// <summary>
        /// True when at least share of the coordinates (every step-th one) lie in the area; with
        /// edgeCounts a coordinate on the area's edge counts as inside.
        /// </summary>
        public static bool AGE_CHECK(List<Coordinate> area, List<Coordinate> coords, int step, double share, bool edgeCounts = true)
        {
            var ring = area.ToList();
            if (!ring[0].Equals2D(ring[ring.Count - 1]))
                ring.Add(ring[0]);
            var factory = new GeometryFactory();
            var polygon = factory.CreatePolygon(ring.ToArray());
            var tested = coords.Where((c, i) => i % step == 0).ToList();
            int inside = tested.Count(c => edgeCounts ? polygon.Covers(factory.CreatePoint(c)) : polygon.Contains(factory.CreatePoint(c)));
            return tested.Count > 0 && inside >= share * tested.Count;
        }
    }

    public static class COORDINATES
    {
        /// <summary>The engine's working coordinate system.</summary>
        public static int AE_EPSG_CODE = 4326;
    }
}
