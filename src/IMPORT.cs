using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


using RestSharp;
using Teltano.CNH;
using Teltano.FieldData;
using Teltano.GeoAPI;
using Teltano.GeoJson;
using Teltano.JACTO;
using Teltano.JD;
using Teltano.ISOXML;
using Teltano.STARA;
using Teltano.TRIMBLE;
using Teltano.TRIMBLE.AgAPI;
using Teltano.AGCO;
using Teltano.Utils;
using Teltano.IO;
using Teltano.Shapefile;
using Teltano.Licensing;
using Teltano.PrecisionPlanting;
using Teltano.Topcon;
using AGInterfaces.Models;
using AGK_Translation_Loader;
using static Teltano.GeoAPI.CS_Convertion;
using PathC = System.IO.Path;

namespace AGInterfaces
{
    public partial class IMPORT : Form
    {
        /// <summary>
        /// Reads each checked shapefile into LFS. Depending on the settings it thins the features
        /// and adds brand attributes. fix selects the reader that applies automatic geometry fixes.
        /// </summary>
        private void ReadSHP(List<Featureset> LFS, bool fix = false)
        {
            if (!Licensing.authorized)
            {
                throw LicenseProvider.exception;
            }
            // Only children of expanded top-level nodes are visited. Checked files under a
            // collapsed node are skipped.
            foreach (TreeNode node in tree.Nodes)
            {
                if (!node.IsExpanded)
                    continue;

                foreach (TreeNode nodeItem in node.Nodes)
                {
                    if (!nodeItem.Checked)
                        continue;

                    lbStatus.Text = I18n.TXT("@Adapt_lbStatus_Extrair") + ": " + nodeItem.Text + "...";
                    statusStrip.Update();
                    // The tree is updated through Invoke so this also works when the method runs
                    // off the UI thread.
                    tree.Invoke(new Action(() => {
                        nodeItem.ForeColor = Color.Green;
                        nodeItem.EnsureVisible();
                        tree.Update();
                    }));

                    var iscs_check = false;

                    // The coordinate-system check runs only when the source is geographic WGS84
                    // (4326). Any other source is taken as allowed, and the three flags are forced
                    // true so later steps go ahead.
                    if (EPSG_ORI == 4326)
                    {
                        // The first coordinate arrives as X then Y. CS_CHECK is passed Y first
                        // (index 1), then X. CS_CHECK may also replace EPSG_PROJ, and that new
                        // target stays in place for every file read after this one.
                        var lfirst = Teltano.Shapefile.Reader.ReadSHPFirstCoordinate(nodeItem.Name);
                        if (lfirst.Count == 2)
                            (iscs_check, EPSG_PROJ) = CS_CHECK(lfirst[1], lfirst[0], EPSG_PROJ);
                    }
                    else
                        iscs_check = _CS_ALLOWED = _CS_CHECKED = true;

                    Featureset fs = null;

                    // If neither flag is set, fs stays null. The null-conditional test below then
                    // sends the file to the red "empty" branch.
                    if (_CS_ALLOWED || _CS_CHECKED)
                    {
                        // A refused coordinate system resets this entry's colour and leaves the
                        // whole method. Every checked file after it stays unread and still
                        // checked.
                        if (!_CS_ALLOWED)
                        {
                            tree.Invoke(new Action(() => {
                                nodeItem.ForeColor = Control.DefaultForeColor;
                                tree.Update();
                            }));
                            return;
                        }

                        if (fix)
                            fs = Teltano.Shapefile.Reader.ReadSHP(nodeItem.Name, ckbAtts.Checked, ckbCvtInnerRingsRate.Checked, EPSG_ORI, EPSG_PROJ);
                        else
                            fs = Teltano.Shapefile.Reader.ReadSHPNoAutoFix(nodeItem.Name, ckbAtts.Checked, ckbCvtInnerRingsRate.Checked, EPSG_ORI, EPSG_PROJ);
                    }

                    // A file is accepted only when the coordinate check passed and at least one
                    // feature was read. Anything else is marked red and sets _anyEmpty.
                    if (iscs_check && fs?.Features.Count > 0)
                    {
                        if (_percent != 100)
                        {
                            Featureset NFS = new Featureset(fs.GeometryType)
                            {
                                CoordinateType = fs.CoordinateType,
                                EPSG = fs.EPSG
                            };
                            // Keeps every feature whose 1-based position leaves remainder 1 when
                            // divided by _fator. With _fator = 3 and 7 features, positions 1, 4
                            // and 7 are kept, which are list indices 0, 3 and 6.
                            for (int i = 1; i <= fs.Features.Count; i++)
                            {
                                var rest = i % _fator;
                                if (rest != 0 && rest <= 1)
                                {
                                    NFS.Features.Add(fs.Features[i - 1]);
                                }
                            }
                            fs = NFS;
                        }

                        if (ckbAtts.Checked)
                        {
                            // Trimble has its own attribute builder. Fendt, Valtra and Massey
                            // share the FENDT one, and every other brand uses the generic
                            // shapefile one.
                            if (_selectedBrand == Brands.Name.TRIMBLE)
                                fs = TRIMBLE.AddCFTAtts(fs, nodeItem.Name);
                            else if ((_selectedBrand == Brands.Name.FENDT) || (_selectedBrand == Brands.Name.VALTRA) || (_selectedBrand == Brands.Name.MASSEY))
                                fs = FENDT.AddCFTAtts(fs, nodeItem.Name);
                            else
                                fs = SHP_IMPORT.AddCFTAtts(fs, nodeItem.Name);
                        }
                        
                        // Unchecking a finished entry keeps a later pass from reading it again.
                        // Blue marks success, red marks empty or rejected, green marks in
                        // progress, and the default colour marks a refused coordinate system.
                        tree.Invoke(new Action(() => {
                            nodeItem.Checked = false;
                            nodeItem.ForeColor = Color.Blue;
                            tree.Update();
                        }));

                        LFS.Add(fs);
                    }
                    else
                    {
                        _anyEmpty = true;
                        tree.Invoke(new Action(() => {
                            nodeItem.ForeColor = Color.Red;
                            tree.Update();
                        }));
                        lbStatus.Text = I18n.TXT("@Adapt_lbStatus_Vazio");
                        statusStrip.Update();
                    }
                }
                node.EnsureVisible();
            }
        }

        /// <summary>
        /// Reads each checked KML file. Every featureset it yields is reprojected to EPSG_PROJ,
        /// added to LFS, and converted to shapefile when that is requested.
        /// </summary>
        private void ReadKML(List<Featureset> LFS)
        {
            if (!Licensing.authorized)
            {
                throw LicenseProvider.exception;
            }

            foreach (TreeNode node in tree.Nodes)
            {
                if (!node.IsExpanded)
                    continue;

                foreach (TreeNode nodeItem in node.Nodes)
                {
                    if (!nodeItem.Checked)
                        continue;

                    lbStatus.Text = I18n.TXT("@Adapt_lbStatus_Extrair") + ": " + nodeItem.Text + "...";
                    statusStrip.Update();
                    tree.Invoke(new Action(() => {
                        nodeItem.ForeColor = Color.Green;
                        tree.Update();
                    }));

                    string fileName = nodeItem.Name;

                    KML kml = new KML(secret);
                    List<Featureset> ret = kml.READ_KML(fileName, EPSG_PROJ);

                    List<Featureset> lfs = new List<Featureset>();
                    // A result counts as non-empty only when the first featureset has features.
                    // Later featuresets are not looked at for this test.
                    if ((ret != null && ret.Count > 0) && ret[0].Features.Count > 0)
                    {
                        lfs = ret;

                        List<double> lfirst = new List<double>();
                        // The sample coordinate for the check is taken from the first vertex of
                        // the first feature. Any other geometry type leaves lfirst empty, so with
                        // a 4326 source iscs_check stays false and no set is added.
                        switch (lfs[0].GeometryType)
                        {
                            case Teltano.GeoAPI.GeometryType.Point:
                                Teltano.FieldData.Point lpp = ((Teltano.GeoAPI.Point)(lfs[0].GetFeature(0))).point;
                                lfirst = new List<double> { lpp.X, lpp.Y };
                                break;

                            case Teltano.GeoAPI.GeometryType.Line:
                                Teltano.FieldData.Point lpl = ((Teltano.GeoAPI.Line)lfs[0].GetFeature(0)).Points[0];
                                lfirst = new List<double> { lpl.X, lpl.Y };
                                break;

                            case Teltano.GeoAPI.GeometryType.Polygon:
                                Teltano.FieldData.Point lpplg = ((Teltano.GeoAPI.Polygon)lfs[0].GetFeature(0)).OuterRing[0];
                                lfirst = new List<double> { lpplg.X, lpplg.Y };
                                break;

                            case Teltano.GeoAPI.GeometryType.MultiPolygon:
                                Teltano.FieldData.Point lpm = ((Teltano.GeoAPI.MultiPolygon)lfs[0].GetFeature(0)).Polygons[0].OuterRing[0];
                                lfirst = new List<double> { lpm.X, lpm.Y };
                                break;

                            default:
                                break;
                        }

                        var iscs_check = false;

                        if (EPSG_ORI == 4326)
                        {
                            if (lfirst.Count == 2)
                                (iscs_check, EPSG_PROJ) = CS_CHECK(lfirst[1], lfirst[0], EPSG_PROJ);
                        }
                        else
                            iscs_check = _CS_ALLOWED = _CS_CHECKED = true;

                        // Same early exit as for shapefiles. A refusal stops all remaining checked
                        // files.
                        if (!_CS_ALLOWED)
                        {
                            tree.Invoke(new Action(() => {
                                nodeItem.ForeColor = Control.DefaultForeColor;
                                tree.Update();
                            }));
                            return;
                        }

                        foreach (Featureset fset in lfs)
                        {
                            // Reproject builds a new set. EPSG, coordinate type and geometry type
                            // are then copied onto it from the target and the source.
                            Featureset objOut = Reproject(fset, EPSG_ORI, EPSG_PROJ);
                            objOut.EPSG = EPSG_PROJ;
                            objOut.CoordinateType = fset.CoordinateType;
                            objOut.GeometryType = fset.GeometryType;
                            // An entry can turn blue and be unchecked as soon as one of its
                            // featuresets qualifies.
                            if (iscs_check && objOut.Features.Count > 0)
                            {
                                tree.Invoke(new Action(() => {
                                    nodeItem.Checked = false;
                                    nodeItem.ForeColor = Color.Blue;
                                    tree.Update();
                                }));

                                LFS.Add(objOut);

                                if (ckbGenerateSHP.Checked || _convert2shp)
                                    Convert2Shapefile(objOut, nodeItem.Text);
                            }
                        }
                    }
                    else
                    {
                        _anyEmpty = true;
                        tree.Invoke(new Action(() => {
                            nodeItem.ForeColor = Color.Red;
                            tree.Update();
                        }));
                        lbStatus.Text = I18n.TXT("@Adapt_lbStatus_Vazio");
                        statusStrip.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ReadKML, except each checked file holds one GeoJSON featureset.
        /// </summary>
        private void ReadGeoJson(List<Featureset> LFS)
        {
            if (!Licensing.authorized)
            {
                throw LicenseProvider.exception;
            }

            foreach (TreeNode node in tree.Nodes)
            {
                if (!node.IsExpanded)
                    continue;

                foreach (TreeNode nodeItem in node.Nodes)
                {
                    if (!nodeItem.Checked)
                        continue;

                    lbStatus.Text = I18n.TXT("@Adapt_lbStatus_Extrair") + ": " + nodeItem.Text + "...";
                    statusStrip.Update();
                    tree.Invoke(new Action(() => {
                        nodeItem.ForeColor = Color.Green;
                        tree.Update();
                    }));

                    // The file is read whole into memory before deserializing.
                    Featureset returned = GeoJson.Deserialize(File.ReadAllText(nodeItem.Name));
                    List<Featureset> ret = new List<Featureset> { returned };

                    List<Featureset> lfs = new List<Featureset>();
                    if ((ret != null && ret.Count > 0) && ret[0].Features.Count > 0)
                    {
                        lfs = ret;

                        List<double> lfirst = new List<double>();
                        switch (lfs[0].GeometryType)
                        {
                            case Teltano.GeoAPI.GeometryType.Point:
                                Teltano.FieldData.Point lpp = ((Teltano.GeoAPI.Point)(lfs[0].GetFeature(0))).point;
                                lfirst = new List<double> { lpp.X, lpp.Y };
                                break;

                            case Teltano.GeoAPI.GeometryType.Line:
                                Teltano.FieldData.Point lpl = ((Teltano.GeoAPI.Line)lfs[0].GetFeature(0)).Points[0];
                                lfirst = new List<double> { lpl.X, lpl.Y };
                                break;

                            case Teltano.GeoAPI.GeometryType.Polygon:
                                Teltano.FieldData.Point lpplg = ((Teltano.GeoAPI.Polygon)lfs[0].GetFeature(0)).OuterRing[0];
                                lfirst = new List<double> { lpplg.X, lpplg.Y };
                                break;

                            case Teltano.GeoAPI.GeometryType.MultiPolygon:
                                Teltano.FieldData.Point lpm = ((Teltano.GeoAPI.MultiPolygon)lfs[0].GetFeature(0)).Polygons[0].OuterRing[0];
                                lfirst = new List<double> { lpm.X, lpm.Y };
                                break;

                            default:
                                break;
                        }

                        var iscs_check = false;

                        if (EPSG_ORI == 4326)
                        {
                            if (lfirst.Count == 2)
                                (iscs_check, EPSG_PROJ) = CS_CHECK(lfirst[1], lfirst[0], EPSG_PROJ);
                        }
                        else
                            iscs_check = _CS_ALLOWED = _CS_CHECKED = true;

                        if (!_CS_ALLOWED)
                        {
                            tree.Invoke(new Action(() => {
                                nodeItem.ForeColor = Control.DefaultForeColor;
                                tree.Update();
                            }));
                            return;
                        }

                        foreach (Featureset fset in lfs)
                        {
                            Featureset objOut = Reproject(fset, EPSG_ORI, EPSG_PROJ);
                            objOut.EPSG = EPSG_PROJ;
                            objOut.CoordinateType = fset.CoordinateType;
                            objOut.GeometryType = fset.GeometryType;
                            if (iscs_check && objOut.Features.Count > 0)
                            {
                                // Brand attributes here are added without looking at ckbAtts, and
                                // only for the Trimble and Fendt-family brands. Other brands get
                                // no extra attributes.
                                if (_selectedBrand == Brands.Name.TRIMBLE)
                                    objOut = TRIMBLE.AddCFTAtts(objOut, nodeItem.Name);
                                else if ((_selectedBrand == Brands.Name.FENDT) || (_selectedBrand == Brands.Name.VALTRA) || (_selectedBrand == Brands.Name.MASSEY))
                                    objOut = FENDT.AddCFTAtts(objOut, nodeItem.Name);

                                tree.Invoke(new Action(() => {
                                    nodeItem.Checked = false;
                                    nodeItem.ForeColor = Color.Blue;
                                    tree.Update();
                                }));

                                LFS.Add(objOut);

                                if (ckbGenerateSHP.Checked || _convert2shp)
                                    Convert2Shapefile(objOut, nodeItem.Text);
                            }
                        }
                    }
                    else
                    {
                        _anyEmpty = true;
                        tree.Invoke(new Action(() => {
                            nodeItem.ForeColor = Color.Red;
                            tree.Update();
                        }));
                        lbStatus.Text = I18n.TXT("@Adapt_lbStatus_Vazio");
                        statusStrip.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Unzips every zip matching filter into one shared temp subfolder and lists the shapefiles
        /// found under a single SHAPEFILES node.
        /// </summary>
        private void PopulateFendtZip(string selectedFolder, string filter)
        {
            List<string> zipFiles = Teltano.IO.IO.BrowseFiles(selectedFolder, false, filter);
            string folderSufix = "Fendt";
            string path = PathC.Combine(PathC.GetTempPath(), folderSufix);

            // The shared folder is cleared first so shapefiles from an earlier run don't show up
            // in the list.
            Teltano.IO.IO.DeleteFolderRecursively2(path);

            List<string> lShapes = new List<string>();
            foreach (string zipFile in zipFiles)
                lShapes.AddRange(ReadFendtZip(zipFile, folderSufix));

            if (lShapes.Count > 0)
            {
                // The node is added only when at least one shapefile was found, so the tree is
                // never enabled for an empty result.
                TreeNode primeiroNv = tree.Nodes.Add("SHAPEFILES", "SHAPEFILES");
                foreach (string shapeItem in lShapes)
                {
                    // Each node key keeps the full path for reading later. The shown text drops
                    // the temp folder prefix.
                    string resText = shapeItem.Replace(path, "");
                    primeiroNv.Nodes.Add(shapeItem, resText);
                }

                if (tree.Nodes.Count > 0)
                {
                    tree.Enabled = true;
                    tree.ExpandAll();
                    tree.Nodes[0].EnsureVisible();
                }
            }
            else
            {
                lbStatus.Text = "Nenhum arquivo encontrado na pasta";
            }
        }

        /// <summary>
        /// Returns the .shp files unzipped from one archive. An archive that fails to unzip or
        /// browse gives an empty list, not an exception.
        /// </summary>
        internal List<string> ReadFendtZip(string zipFile, string specificFolder)
        {
            List<string> lShapesNames = new List<string>();
            try
            {
                var pathZip = Teltano.IO.ZIP.Unzip(zipFile, true, specificFolder);
                lShapesNames = Teltano.IO.IO.BrowseFiles(pathZip, false, "*.shp");
            }
            catch
            {
            }

            return lShapesNames;
        }

        /// <summary>
        /// Reads each checked unzipped shapefile through FENDT.ReadFendtZip. An empty result marks
        /// the entry red and leaves it checked.
        /// </summary>
        private void ReadFendtZip(List<Featureset> LFS)
        {
            foreach (TreeNode node in tree.Nodes)
            {
                if (!node.IsExpanded)
                    continue;

                foreach (TreeNode nodeItem in node.Nodes)
                {
                    if (!nodeItem.Checked)
                        continue;

                    List<Featureset> lfs = FENDT.ReadFendtZip(nodeItem.Name, EPSG_ORI, EPSG_PROJ);

                    if (lfs.Count > 0)
                    {
                        tree.Invoke(new Action(() => {
                            nodeItem.Checked = false;
                            nodeItem.ForeColor = Color.Blue;
                            tree.Update();
                        }));
                        LFS.AddRange(lfs);
                    }
                    else
                    {
                        tree.Invoke(new Action(() => {
                            nodeItem.ForeColor = Color.Red;
                            tree.Update();
                        }));
                        lbStatus.Text = I18n.TXT("@Adapt_lbStatus_Vazio");
                        statusStrip.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Loads a Trimble card folder. The TRIMBLE instance is kept in _impInstance for later
        /// steps.
        /// </summary>
        private void PopulateAgData(string selectedFolder)
        {
            TRIMBLE objTrimble;
            
            objTrimble = new TRIMBLE(selectedFolder, EPSG_PROJ);
            _impInstance = objTrimble;

            // A folder that the card cannot be set up from only updates the status text. The tree
            // is left unchanged.
            if (objTrimble.InstanciaCartao())
            {
                // Missing CFF files are created before the summary is read, so the tree reflects
                // the completed data.
                objTrimble.CreateMissingCFFInLoggedData();
                PopulateTrimble(objTrimble.summaryR);
                // Empty nodes are pruned before the tree is enabled. The count test below then
                // reflects only entries that have content.
                LimpaNodesVazios(tree);

                if (tree.Nodes.Count > 0)
                {
                    tree.Enabled = true;
                    tree.ExpandAll();
                    tree.Nodes[0].EnsureVisible();
                }
            }
            else
            {
                lbStatus.Text = I18n.TXT("@InvalidFolder");
                statusStrip.Update();
            }
        }
    }
}
