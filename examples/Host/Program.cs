// Example host: does the CAD program's part. Usage: Host <brand> <target EPSG> [licence secret]
using System;
using System.Windows.Forms;
using AGInterfaces;
using Tecgraf.GeoAPI;
using Point = Tecgraf.GeoAPI.Point;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        // The brand comes from the first argument and is matched without regard to case, so
        // "fendt" and "FENDT" give the same value; a name that is not in the enum throws.
        var brand = (Brands.Name)Enum.Parse(typeof(Brands.Name), args[0], true);
        // The dialog receives 4326, the target EPSG parsed from the second argument, and the third
        // argument, or an empty string when only two are given.
        using (var dialog = new IMPORT(brand, 4326, int.Parse(args[1]), args.Length > 2 ? args[2] : ""))
        {
            // Nothing is printed when the dialog ends with anything but OK.
            if (dialog.ShowDialog() != DialogResult.OK)
                return;
            foreach (Featureset fs in dialog.Importados)
            {
                var first = fs.Features[0];
                // A point gives its own coordinate, a line its first vertex and a polygon its
                // first outer-ring vertex; any other feature is cast to a multipolygon, whose
                // first polygon's first outer-ring vertex is used.
                Tecgraf.FieldData.Point p = first is Point pt ? pt.point : first is Line l ? l.Points[0]
                    : first is Polygon pg ? pg.OuterRing[0] : ((MultiPolygon)first).Polygons[0].OuterRing[0];
                // The coordinate is printed with three decimals, in the set's own EPSG.
                Console.WriteLine($"{first.GetType().Name} EPSG {fs.EPSG}: {fs.Features.Count} feições, primeira coordenada {p.X:F3} {p.Y:F3}");
            }
        }
    }
}
