/*
 * Reads a KML or KMZ file and turns its point, line and polygon coordinates into Featuresets. The
 * constructor checks a license feature once, and READ_KML tests the result before doing any work.
 * READ_KML makes one forward pass over the XML and files each coordinates element under the
 * geometry tag opened last. It then checks and reprojects each coordinate list and groups the
 * features into one set per geometry type. A refused license is recorded in the public lists, not
 * thrown.
 */
using NetTopologySuite;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tecgraf.FieldData;
using Tecgraf.GeoAPI;
using Tecgraf.Shapefile;
using Tecgraf.Utils;
using static AGE.COORDINATES;
using static Tecgraf.Licensing.LicenseProvider;
using GeometryType = Tecgraf.GeoAPI.GeometryType;

namespace AGInterfaces.Models
{

    internal class KML
    {
        public bool authorized { get; private set; }
        /// <summary>
        /// In the shown code, only READ_KML's unlicensed path fills these lists: it adds the
        /// license provider's exception and an empty string.
        /// </summary>
        public List<Exception> _exceptions = new List<Exception>();
        public List<string> _filesConverted = new List<string>();
        public List<string> _filesNotConverted = new List<string>();

        /// <summary>
        /// Invariant parsing reads a dot as the decimal separator, whatever the machine's locale.
        /// </summary>
        internal CultureInfo INVARIANT = CultureInfo.InvariantCulture;

        public KML(string secret)
        {
            Tecgraf.Licensing.LicenseProvider.Initialize(secret, "");
            // The private setter means this answer is fixed for the object's whole life.
            authorized = Tecgraf.Licensing.LicenseProvider.ValidateFeature("KML-IMP");
        }

        public List<Featureset> READ_KML(string ARQUIVO, int EPSG_OUT)
        {
            // Without the license the method returns null rather than an empty list, so callers
            // must tell the two apart.
            if (authorized == false)
            {
                _filesNotConverted.Add("");
                _exceptions.Add(Tecgraf.Licensing.LicenseProvider.exception);
                return null;
            }
            // A .KMZ file is extracted and the extracted file is read in its place. The extension
            // test ignores case, and a failed extraction also returns null.
            if (Path.GetExtension(ARQUIVO).ToUpper() == ".KMZ")
            {
                var (resultado, extractedFile) = Tecgraf.IO.ZIP.Extract_KMZ(ARQUIVO);
                if (resultado)
                {
                    ARQUIVO = extractedFile;

                }
                else //IMPEDIDO DE IMPORTAR ARQUIVO .KMZ
                {
                    return null;
                }
            }

            // TIPO carries over between elements and holds the last Point, LineString or Polygon
            // tag seen. Because LinearRing leaves it unchanged, the coordinates in a polygon's
            // outer ring land under POLYGON, and each inner ring becomes its own polygon entry.
            // Coordinates that come before any such tag are dropped.
            string TIPO = string.Empty;
            List<List<CoordinateZ>> POINTS = new List<List<CoordinateZ>>();
            List<List<CoordinateZ>> LINESTRINGS = new List<List<CoordinateZ>>();
            List<List<CoordinateZ>> POLYGONS = new List<List<CoordinateZ>>();
            // The reader is disposed once the loop ends or throws, so the file is not kept open.
            using (var XML = System.Xml.XmlReader.Create(ARQUIVO))
            while (XML.Read())
            {
                if (XML.IsStartElement())
                {
                    // Names are trimmed and upper-cased before comparing, so Point and point both
                    // match. A prefixed name such as kml:Point does not match.
                    switch (XML.Name.ToString().Trim().ToUpper())
                    {
                        case "POINT":
                            TIPO = "POINT";
                            break;
                        case "LINESTRING":
                            TIPO = "LINESTRING";
                            break;
                        case "POLYGON":
                            TIPO = "POLYGON";
                            break;
                        default: break;
                    }
                    if (XML.Name.ToString().Trim().ToUpper() == "COORDINATES")
                    {
                        List<string> COORDS = new List<string>();
                        // KML separates tuples by spaces and values by commas, e.g. "-47.1,-22.5,0
                        // -47.2,-22.6,0" gives two tuples, each read on its own.
                        foreach (var subCoor in XML.ReadString().Split(' '))
                        {
                            // Drops the empty strings that runs of spaces produce, and entries
                            // that are only a space or a newline.
                            if (subCoor != " " && subCoor != "" && subCoor != "\n")
                            {
                                COORDS.Add(subCoor);
                            }
                        }
                        List<string[]> COORDS_LL = new List<string[]>();
                        for (int i = 0; i < COORDS.Count; i++)
                        {
                            COORDS_LL.Add(COORDS[i].Split(','));
                        }
                        List<CoordinateZ> COORDENADAS = new List<CoordinateZ>();
                        // x and y are a tuple's first two values, with or without the altitude.
                        // Altitude is dropped and Z set to 0.
                        for (int i = 0; i < COORDS_LL.Count; i++)
                        {
                            // A tuple with fewer than two values, or with a value that is not a
                            // number, throws here and is skipped. A bad tuple only shortens the
                            // list.
                            try
                            {
                                COORDENADAS.Add(new CoordinateZ(Convert.ToDouble(COORDS_LL[i][0], INVARIANT), Convert.ToDouble(COORDS_LL[i][1], INVARIANT), 0));
                            }

                            catch
                            {

                            }
                        }
                        // A coordinates element with no readable tuple is not filed.
                        if (COORDENADAS.Count == 0) continue;
                        switch (TIPO)
                        {
                            case "POINT":
                                POINTS.Add(COORDENADAS);
                                break;
                            case "LINESTRING":
                                LINESTRINGS.Add(COORDENADAS);
                                break;
                            case "POLYGON":
                                POLYGONS.Add(COORDENADAS);
                                break;
                            default: break;
                        }
                    }
                }
            }
            // All three sets start as local in EPSG_OUT. Their EPSG is overwritten below with
            // whatever code the per-geometry check returns.
            Featureset F_POINTS = new Featureset(GeometryType.MULTIPOINT)
            {
                CoordinateType = Featureset.Coordinate_Type.Local,
                EPSG = EPSG_OUT
            };
            Featureset F_LINESTRINGS = new Featureset(GeometryType.MULTILINE)
            {
                CoordinateType = Featureset.Coordinate_Type.Local,
                EPSG = EPSG_OUT
            };
            Featureset F_POLYGONS = new Featureset(GeometryType.MULTIPOLIGON)
            {
                CoordinateType = Featureset.Coordinate_Type.Local,
                EPSG = EPSG_OUT
            };
            List<Featureset> _RT = new List<Featureset>();
            foreach (var coordinates in POINTS)
            {
                bool AddToFeature;
                (AddToFeature, EPSG_OUT) = IMPORT.CS_CHECK(coordinates[0].Y, coordinates[0].X, EPSG_OUT);
                // A refused check ends the method at once. Since _RT is filled only after all
                // three loops, the result is then an empty list, even if earlier geometries
                // passed.
                if (AddToFeature == false) { return _RT; }
                F_POINTS.EPSG = EPSG_OUT;
                // Each list is reprojected from EPSG 4326 to the code in AE_EPSG_CODE and built as
                // one geometry of the loop's type.
                Tecgraf.GeoAPI.Feature POINT = CS_Convertion.Reproject(coordinates, 4326, Convert.ToInt32(AE_EPSG_CODE)).To_Tecgraf_Geometry(OgcGeometryType.Point);
                F_POINTS.AddFeature(POINT);
            }
            foreach (var coordinates in LINESTRINGS)
            {
                bool AddToFeature;
                (AddToFeature, EPSG_OUT) = IMPORT.CS_CHECK(coordinates[0].Y, coordinates[0].X, EPSG_OUT);
                if (AddToFeature == false) { return _RT; }
                F_LINESTRINGS.EPSG = EPSG_OUT;
                Tecgraf.GeoAPI.Feature LINESTRING = CS_Convertion.Reproject(coordinates, 4326, Convert.ToInt32(AE_EPSG_CODE)).To_Tecgraf_Geometry(OgcGeometryType.LineString);
                F_LINESTRINGS.AddFeature(LINESTRING);
            }
            foreach (var coordinates in POLYGONS)
            {
                bool AddToFeature;
                (AddToFeature, EPSG_OUT) = IMPORT.CS_CHECK(coordinates[0].Y, coordinates[0].X, EPSG_OUT);
                if (AddToFeature == false) { return _RT; }
                F_POLYGONS.EPSG = EPSG_OUT;
                Tecgraf.GeoAPI.Feature POLYGON = CS_Convertion.Reproject(coordinates, 4326, Convert.ToInt32(AE_EPSG_CODE)).To_Tecgraf_Geometry(OgcGeometryType.Polygon);
                F_POLYGONS.AddFeature(POLYGON);
            }
            // Only sets holding at least one feature are returned, in the order points, lines,
            // polygons. For example, a file with just two polygons gives a one-element list.
            if (F_POINTS?.Features?.Count > 0)
            {
                _RT.Add(F_POINTS);
            }
            if (F_LINESTRINGS?.Features?.Count > 0)
            {
                _RT.Add(F_LINESTRINGS);
            }
            if (F_POLYGONS?.Features?.Count > 0)
            {
                _RT.Add(F_POLYGONS);
            }
            return _RT;
        }

    }


}
