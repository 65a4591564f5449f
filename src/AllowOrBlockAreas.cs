using AGAreaManager;
using AGE;
using Newtonsoft.Json;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using Tecgraf.FieldData;
using Tecgraf.GeoAPI;
using Tecgraf.GeoAPI.GeometryConversionExtensions;

namespace AGInterfaces
{
    public class Brands
    {
        public Brands()
        {
        }

        /// <summary>
        /// Enum that defines the Brand Name.
        /// </summary>
        public enum Name
        {
            /// <summary>
            /// Enum None in Brands
            /// </summary>
            None,
            /// <summary>
            /// Enum AGCO in Brands
            /// </summary>
            AGCO,
            /// <summary>
            /// Enum AGRES in Brands
            /// </summary>
            AGRES,
            /// <summary>
            /// Enum CNH in Brands
            /// </summary>
            CNH,
            /// <summary>
            /// Enum CNH_AFS in Brands
            /// </summary>
            CNH_AFS,
            /// <summary>
            /// Enum CSV_TXT in Brands
            /// </summary>
            CSV_TXT,
            /// <summary>
            /// Enum DJI in Brands
            /// </summary>
            DJI,
            /// <summary>
            /// Enum FENDT in Brands
            /// </summary>
            FENDT,
            /// <summary>
            /// Enum FIELDVIEW in Brands
            /// </summary>
            FIELDVIEW,
            /// <summary>
            /// Enum FJDYNAMICS in Brands
            /// </summary>
            FJDYNAMICS,
            /// <summary>
            /// Enum GEOJSON in Brands
            /// </summary>
            GEOJSON,
            /// <summary>
            /// Enum HEXAGON in Brands
            /// </summary>
            HEXAGON,
            /// <summary>
            /// Enum ISOXML in Brands
            /// </summary>
            ISOXML,
            /// <summary>
            /// Enum JACTO in Brands
            /// </summary>
            JACTO,
            /// <summary>
            /// Enum JOHN_DEERE in Brands
            /// </summary>
            JOHN_DEERE,
            /// <summary>
            /// Enum JD_OPSCENTER in Brands
            /// </summary>
            JD_OPSCENTER,
            /// <summary>
            /// Enum KML in Brands
            /// </summary>
            KML,
            /// <summary>
            /// Enum LAUNCH_PAD in Brands
            /// </summary>
            LAUNCH_PAD,
            /// <summary>
            /// Enum MASSEY in Brands
            /// </summary>
            MASSEY,
            /// <summary>
            /// Enum PLA in Brands
            /// </summary>
            PLA,
            /// <summary>
            /// Enum PRECISION_PLANTING in Brands
            /// </summary>
            PRECISION_PLANTING,
            /// <summary>
            /// Enum RAVEN in Brands
            /// </summary>
            RAVEN,
            /// <summary>
            /// Enum SHP in Brands
            /// </summary>
            SHP,
            /// <summary>
            /// Enum SOLINFTEC in Brands
            /// </summary>
            SOLINFTEC,
            /// <summary>
            /// Enum STARA in Brands
            /// </summary>
            STARA,
            /// <summary>
            /// Enum TOPCON in Brands
            /// </summary>
            TOPCON,
            /// <summary>
            /// Enum TOPCON_TAP in Brands
            /// </summary>
            TOPCON_TAP,
            /// <summary>
            /// Enum TOPCON_TAP_API in Brands
            /// </summary>
            TOPCON_TAP_API,
            /// <summary>
            /// Enum TRIMBLE in Brands
            /// </summary>
            TRIMBLE,
            /// <summary>
            /// Enum TRIMBLE_AG in Brands
            /// </summary>
            TRIMBLE_AG,
            /// <summary>
            /// Enum VALTRA in Brands
            /// </summary>
            VALTRA,
            /// <summary>
            /// Enum VERION in Brands
            /// </summary>
            VERION
        }
    }
    public class AllowOrBlockAreas
    {
        /// <summary>
        /// Builds new fields that hold only the items of each input field that pass the check
        /// against at least one selected allowed area. The input fields are not changed. If no area
        /// is selected, the result is empty.
        /// </summary>
        internal static List<Field> AllowedAreas(List<Field> LFields)
        {
            List<List<Tecgraf.FieldData.Point>> LAREAS_ALLOWED = AGENGINE.AGE_ALLOWED_LIMITS_SELECTED;

            List<Field> LFields_Out = new List<Field>();
            
            foreach (Field Field_i in LFields)
            {
                Field Field_o = new Field();

                foreach (Boundary bound_i in Field_i.Boundaries)
                {
                    foreach (List<Tecgraf.FieldData.Point> Area_i in LAREAS_ALLOWED)
                    {
                        // A boundary is kept as soon as any one allowed area passes the check, and
                        // the break stops it from being added again when areas overlap. Boundaries
                        // use 0.8 as the fourth argument and leave out the fifth, so the method's
                        // default for that argument applies here, unlike for headlands.
                        if (AGENGINE.AGE_CHECK(Area_i.ToCoordinateList_NTS(), bound_i.Points.ToCoordinateList_NTS(), 1, 0.8))
                        {
                            Field_o.Boundaries.Add(bound_i);
                            break;
                        }
                    }
                }

                foreach (Headland Headland_i in Field_i.Headlands)
                {
                    foreach (List<Tecgraf.FieldData.Point> Area_i in LAREAS_ALLOWED)
                    {
                        if (AGENGINE.AGE_CHECK(Area_i.ToCoordinateList_NTS(), Headland_i.Points.ToCoordinateList_NTS(), 1, 0.8,false))
                        {
                            Field_o.Headlands.Add(Headland_i);
                            break;
                        }
                    }
                }

                foreach (AdaptiveCurve Adaptive_i in Field_i.Adaptives)
                {
                    foreach (List<Tecgraf.FieldData.Point> Area_i in LAREAS_ALLOWED)
                    {
                        // Curves and lines use 0.5 as the fourth argument, not the 0.8 used for
                        // closed shapes such as boundaries and headlands.
                        if (AGENGINE.AGE_CHECK(Area_i.ToCoordinateList_NTS(), Adaptive_i.Points.ToCoordinateList_NTS(), 1, 0.5, false))
                        {
                            Field_o.Adaptives.Add(Adaptive_i);
                            break;
                        }
                    }
                }

                foreach (ABCurve ABCurve_i in Field_i.ABCurves)
                {
                    foreach (List<Tecgraf.FieldData.Point> Area_i in LAREAS_ALLOWED)
                    {
                        if (AGENGINE.AGE_CHECK(Area_i.ToCoordinateList_NTS(), ABCurve_i.Points.ToCoordinateList_NTS(), 1, 0.5, false))
                        {
                            Field_o.ABCurves.Add(ABCurve_i);
                            break;
                        }
                    }
                }

                foreach (ABLine ABLine_i in Field_i.ABLines)
                {
                    // An AB line has only its two end points, so the check runs on those two
                    // coordinates alone; the rest of the line is not tested.
                    List<Tecgraf.FieldData.Point> LPoints = new List<Tecgraf.FieldData.Point> { ABLine_i.A, ABLine_i.B };

                    foreach (List<Tecgraf.FieldData.Point> Area_i in LAREAS_ALLOWED)
                    {
                        if (AGENGINE.AGE_CHECK(Area_i.ToCoordinateList_NTS(), LPoints.ToCoordinateList_NTS(), 1, 0.5, false))
                        {
                            Field_o.ABLines.Add(ABLine_i);
                            break;
                        }
                    }
                }

                foreach (Flag flag_i in Field_i.Flags)
                {
                    foreach (List<Tecgraf.FieldData.Point> Area_i in LAREAS_ALLOWED)
                    {
                        // A flag is checked as a one-coordinate list, so it is kept when its
                        // single point passes the check against any allowed area.
                        List<Tecgraf.FieldData.Point> LPoints = new List<Tecgraf.FieldData.Point> {flag_i.Point };

                        if (AGENGINE.AGE_CHECK(Area_i.ToCoordinateList_NTS(), LPoints.ToCoordinateList_NTS(), 1, 0.8,false))
                        {
                            Field_o.Flags.Add(flag_i);
                            break;
                        }
                    }
                }

                // A field that has nothing left after filtering is dropped. Its names are copied
                // only when something survives, so every returned field has the client, farm and
                // field names of its source.
                if(Field_o.ABCurves.Count>0 || Field_o.ABLines.Count >0 || Field_o.Adaptives.Count>0 || Field_o.Boundaries.Count > 0 || Field_o.Flags.Count > 0 || Field_o.Headlands.Count > 0)
                {
                    Field_o.ClientName = Field_i.ClientName;
                    Field_o.FarmName = Field_i.FarmName;
                    Field_o.FieldName = Field_i.FieldName;

                    LFields_Out.Add(Field_o);
                }
            }

            return LFields_Out;
        }
        
        /// <summary>
        /// Same filter for feature sets. Each output set keeps the geometry type and EPSG of its
        /// source and holds only the features that pass for at least one selected allowed area.
        /// </summary>
        internal static List<Featureset> AllowedAreas(List<Featureset> LFeaturesets)
        {
            List<List<Tecgraf.FieldData.Point>> LAREAS_ALLOWED = AGENGINE.AGE_ALLOWED_LIMITS_SELECTED;

            List<Featureset> LFs_Out = new List<Featureset>();

            foreach (Featureset Fs in LFeaturesets)
            {
                Featureset Fs_Out = new Featureset(Fs.GeometryType);

                Fs_Out.EPSG = Fs.EPSG;

                List<NetTopologySuite.Features.Feature> Features = Fs.To_NTS_Featureset();

                for (int i = 0; i < Features.Count; ++i)
                {
                    NetTopologySuite.Features.Feature Feature_i = Features[i];

                    bool bResult = false;

                    foreach (List<Tecgraf.FieldData.Point> Area_i in LAREAS_ALLOWED)
                    {
                        // The fourth argument depends on the geometry type: 0.5 for lines and 0.8
                        // for the others. Lines also pass false as the fifth argument, as polygons
                        // do, while points and features use the default. Any other geometry type
                        // leaves bResult false, so its features are never kept.
                        switch (Fs.GeometryType)
                        {
                            case Tecgraf.GeoAPI.GeometryType.GeometryType_Polygon:
                                bResult = AGENGINE.AGE_CHECK(Area_i.ToCoordinateList_NTS(), Feature_i.Geometry.Coordinates.ToList(), 1, 0.8, false);
                                break;
                            case Tecgraf.GeoAPI.GeometryType.GeometryType_Line:
                                bResult = AGENGINE.AGE_CHECK(Area_i.ToCoordinateList_NTS(), Feature_i.Geometry.Coordinates.ToList(), 1, 0.5, false);
                                break;
                            case Tecgraf.GeoAPI.GeometryType.GeometryType_Point:
                                bResult = AGENGINE.AGE_CHECK(Area_i.ToCoordinateList_NTS(), Feature_i.Geometry.Coordinates.ToList(), 1, 0.8);
                                break;
                            case Tecgraf.GeoAPI.GeometryType.GeometryType_Feature:
                                bResult = AGENGINE.AGE_CHECK(Area_i.ToCoordinateList_NTS(), Feature_i.Geometry.Coordinates.ToList(), 1, 0.8);
                                break;
                        }

                        if (bResult)
                        {
                            // Each passing feature is converted back to the Tecgraf type and added
                            // once. The break skips the remaining areas.
                            Fs_Out.AddFeature(Feature_i.To_Tecgraf_Feature());
                            break;
                        }
                    }
                }

                // Sets with no remaining features are left out of the result.
                if (Fs_Out.Features.Count > 0)
                {
                    LFs_Out.Add( Fs_Out);
                }
            }

            return LFs_Out;
        }

        /// <summary>
        /// Registers the outer boundaries of the given fields as new areas in the EPSG_IN
        /// coordinate system. Returns true only when at least one boundary was sent and the
        /// registration reports success.
        /// </summary>
        internal static bool RegisterAreas(List<Field> LFields,int EPSG_IN)
        {
            bool bResult = false;

            List<string> LNames = new List<string>();
            List<List<Tecgraf.FieldData.Point>> LAREAS = new List<List<Tecgraf.FieldData.Point>>();

            foreach (Field Field_i in LFields)
            {
                foreach (Boundary Bnd_i in Field_i.Boundaries)
                {
                    if(Bnd_i.Type == Boundary.BoundaryType.Outer)
                    {
                        // Fewer than three points cannot form a polygon, so such boundaries are
                        // skipped. A null point list is skipped the same way.
                        if (Bnd_i.Points != null && Bnd_i.Points.Count >= 3)
                        {
                            // The name has the form "[client][farm][field]". A field with two
                            // outer boundaries gives the same name twice. LNames and LAREAS are
                            // filled together, so entries at the same index belong together.
                            string sName = $"[{Field_i.ClientName}][{Field_i.FarmName}][{Field_i.FieldName}]";

                            LNames.Add(sName);

                            LAREAS.Add(Bnd_i.Points);
                        }
                    }
                }
            }

            // Nothing is registered when no outer boundary qualifies, and the method returns
            // false.
            if(LAREAS.Count>0)
            {
                bool bResult_Reg = AREAS.AddNewArea_CRM(LAREAS, LNames, EPSG_IN, true);

                if(bResult_Reg)
                {
                    bResult = true;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Reads the fields from a JSON export and registers their outer boundaries as WGS 84 (EPSG
        /// 4326) areas, returning the registration's result. A missing file returns false at once.
        /// </summary>
        public static bool RegisterAreas(string jsonFile = @"C:\Tecgraf\AgroCAD\Data\agkexport.json")
        {
            if (!File.Exists(jsonFile))
            {
                return false;
            }

            // Encoding.Default is the system ANSI code page, so the file is read with the
            // machine's regional encoding rather than UTF-8.
            string Json = File.ReadAllText(jsonFile, System.Text.Encoding.Default);
            List<Tecgraf.FieldData.Field> LFields = JsonConvert.DeserializeObject<List<Tecgraf.FieldData.Field>>(Json);
            try
            {
                // The work runs on a thread-pool thread and the method waits for its result, so
                // exceptions thrown inside the task reach the catch block below.
                var task = Task.Run(() =>
                {
                    // When no allowed limits are loaded yet, they are fetched from the server
                    // before registering.
                    if (AGENGINE.AGE_ALLOWED_LIMITS == null || AGENGINE.AGE_ALLOWED_LIMITS.Count == 0)
                    {
                        AREAS a = new AGAreaManager.AREAS("AREAS_KEY_PLACEHOLDER", "ha");

                        a.GetAreasFromServer();
                    }

                    return AGInterfaces.AllowOrBlockAreas.RegisterAreas(LFields, 4326);
                });
                return task.Result;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }

            return false;
        }
    }
}
