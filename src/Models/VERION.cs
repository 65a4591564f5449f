using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Tecgraf.GeoAPI;

namespace AGInterfaces.Models
{
    /// <summary>
    /// The Verion display's logged-data text files: a header row, then one point a row with its
    /// latitude and longitude columns, separated by ';', tab or ','.
    /// </summary>
    internal static class VERION
    {
        internal static bool ckbAtts;
        internal static int _percent = 100;
        internal static int _fator = 1;

        /// <summary>
        /// Returns whether anything was read, the points reprojected from 4326 to epsg (moved by
        /// IMPORT.CS_CHECK on the first point) and that EPSG. The other columns are attributes
        /// when ckbAtts; when _percent is not 100 only the rows whose 1-based position leaves
        /// remainder 1 when divided by _fator are kept, as ReadSHP thins.
        /// </summary>
        internal static (bool, Featureset, int) ImportVerion(string file, int epsg)
        {
            Featureset fs = new Featureset(GeometryType.Point) { EPSG = 4326 };
            string[] linhas = File.ReadAllLines(file);
            if (linhas.Length < 2)
                return (false, fs, epsg);

            char sep = linhas[0].Contains(";") ? ';' : linhas[0].Contains("\t") ? '\t' : ',';
            string[] colunas = linhas[0].Split(sep).Select(c => c.Trim()).ToArray();
            int iLat = Array.FindIndex(colunas, c => c.StartsWith("lat", StringComparison.OrdinalIgnoreCase));
            int iLon = Array.FindIndex(colunas, c => c.StartsWith("lon", StringComparison.OrdinalIgnoreCase));
            if (iLat < 0 || iLon < 0)
                return (false, fs, epsg);

            for (int i = 1; i < linhas.Length; i++)
            {
                if (_percent != 100 && i % _fator != 1)
                    continue;
                string[] valores = linhas[i].Split(sep);
                // Rows with another column count or no readable position are skipped.
                if (valores.Length != colunas.Length
                    || !double.TryParse(valores[iLat], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                    || !double.TryParse(valores[iLon], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
                    continue;

                var ponto = new Point { point = new Tecgraf.FieldData.Point(lon, lat) };
                if (ckbAtts)
                    for (int c = 0; c < colunas.Length; c++)
                        if (c != iLat && c != iLon)
                            ponto.Attributes.Add(new Tecgraf.GeoAPI.Attribute(colunas[c], valores[c].Trim()));
                fs.AddFeature(ponto);
            }
            if (fs.Features.Count == 0)
                return (false, fs, epsg);

            var primeiro = ((Point)fs.GetFeature(0)).point;
            bool permitido;
            (permitido, epsg) = IMPORT.CS_CHECK(primeiro.Y, primeiro.X, epsg);
            if (!permitido)
                return (false, new Featureset(GeometryType.Point), epsg);
            return (true, CS_Convertion.Reproject(fs, 4326, epsg), epsg);
        }
    }
}
