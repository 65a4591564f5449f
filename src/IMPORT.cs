/*
 * A Windows Forms dialog that lists the importable files of a chosen folder in a tree and reads
 * the checked ones into Featuresets. Picking a folder runs CarregaPasta, whose brand switch fills
 * the tree with nodes keyed by full file path. The Import button runs Importa, whose brand switch
 * calls a reader that walks the expanded top nodes and their checked children. When the source is
 * EPSG 4326, the shapefile, KML and GeoJSON readers pass a file's first coordinate to CS_CHECK,
 * which can stop the read or move EPSG_PROJ to the point's UTM zone. Non-empty sets go into one
 * list, which becomes Importados.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;


using Tecgraf.FieldData;
using Tecgraf.GeoAPI;
using Tecgraf.GeoAPI.GeometryConversionExtensions;
using Tecgraf.TRIMBLE;
using Tecgraf.AGCO;
using Tecgraf.Utils;
using Tecgraf.IO;
using Tecgraf.Shapefile;
using Tecgraf.Licensing;
using AGInterfaces.Models;
using AGK_Translation_Loader;
using static Tecgraf.GeoAPI.CS_Convertion;
using PathC = System.IO.Path;
using LicenseProvider = Tecgraf.Licensing.LicenseProvider;

namespace AGInterfaces
{
    public partial class IMPORT : Form
    {
        /// <summary>
        /// Source EPSG code. A value of 4326 makes the readers check each file's first coordinate
        /// through CS_CHECK; any other value skips the check and marks the coordinate system as
        /// allowed.
        /// </summary>
        private int EPSG_ORI;
        /// <summary>
        /// Target EPSG code. The readers overwrite it with the code CS_CHECK returns, so a zone
        /// found for one file is also used for later files and later imports in the same dialog.
        /// </summary>
        private int EPSG_PROJ;
        // Percentage of the features to keep; every _fator-th feature is kept when it isn't 100.
        private int _percent = 100;
        /// <summary>
        /// Step between kept features, set by Importa as 100 / _percent. For example, 25 percent
        /// gives 4.
        /// </summary>
        private int _fator = 1;
        private Brands.Name _selectedBrand;
        /// <summary>
        /// Set when a checked file yields no features or is not read.
        /// </summary>
        internal bool _anyEmpty;
        private bool _convert2shp;
        private string secret;
        /// <summary>
        /// Holds the reader built by PopulateAgData for the folder last loaded.
        /// </summary>
        private object _impInstance;
        // Set by CS_CHECK: whether the coordinate system was checked, and whether it was allowed.
        internal static bool _CS_ALLOWED;
        internal static bool _CS_CHECKED;

        /// <summary>
        /// What the last import read, for the host program.
        /// </summary>
        public List<Featureset> Importados { get; private set; } = new List<Featureset>();

        /// <summary>
        /// The import dialog for one brand, reading from EPSG epsgOri into epsgProj. With
        /// convert2shp every set read is also written as a shapefile.
        /// </summary>
        public IMPORT(Brands.Name brand, int epsgOri, int epsgProj, string secret, bool convert2shp = false)
        {
            // The brand is appended to the designer's title. The percent combo starts on its first
            // item, which Importa parses as an integer.
            InitializeComponent();
            _selectedBrand = brand;
            EPSG_ORI = epsgOri;
            EPSG_PROJ = epsgProj;
            this.secret = secret;
            _convert2shp = convert2shp;
            // These flags are static, so they are cleared here to keep a result from an earlier
            // dialog from carrying over.
            _CS_ALLOWED = _CS_CHECKED = false;
            cbPercent.SelectedIndex = 0;
            Text += " " + brand;
            Licensing.Initialize(secret);
        }

        private void btnPasta_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    CarregaPasta(dialog.SelectedPath);
            }
        }

        /// <summary>
        /// Fills the tree with the files of the selected folder that the brand reads.
        /// </summary>
        internal void CarregaPasta(string selectedFolder)
        {
            // The tree is cleared before refilling, so choosing a second folder replaces the first
            // folder's list instead of adding to it.
            tree.Nodes.Clear();
            switch (_selectedBrand)
            {
                // Fendt archives are unzipped into a temporary folder, and the tree lists the
                // shapefiles inside them rather than the zips.
                case Brands.Name.FENDT: PopulateFendtZip(selectedFolder, "*.zip"); break;
                case Brands.Name.TRIMBLE: PopulateAgData(selectedFolder); break;
                case Brands.Name.SHP:
                case Brands.Name.VALTRA:
                case Brands.Name.MASSEY: PopulateArquivos(selectedFolder, "*.shp"); break;
                case Brands.Name.KML: PopulateArquivos(selectedFolder, "*.kml", "*.kmz"); break;
                case Brands.Name.GEOJSON: PopulateArquivos(selectedFolder, "*.geojson"); break;
                case Brands.Name.VERION: PopulateArquivos(selectedFolder, "*.txt"); break;
            }
        }

        private void btnImportar_Click(object sender, EventArgs e)
        {
            try
            {
                // Importados is replaced only if Importa finishes. Setting DialogResult then
                // closes the form when it is shown as a modal dialog.
                Importados = Importa();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex) when (ex == LicenseProvider.exception)
            {
                // Only the licence provider's own exception instance is caught here and shown as a
                // warning; any other exception is passed on to the caller.
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Reads the checked files with the brand's reader into a new list. A refused licence
        /// throws the licence provider's exception.
        /// </summary>
        internal List<Featureset> Importa()
        {
            // The percent applies to all files of this import. For example, "50" gives _fator 2,
            // which ReadSHP uses to keep every second feature.
            _percent = int.Parse((string)cbPercent.SelectedItem);
            _fator = 100 / _percent;
            List<Featureset> LFS = new List<Featureset>();
            switch (_selectedBrand)
            {
                case Brands.Name.SHP:
                case Brands.Name.VALTRA:
                case Brands.Name.MASSEY:
                // Trimble data is listed as shapefiles by PopulateAgData, so it goes through the
                // shapefile reader. ReadSHP is called without fix, so the no-auto-fix read is
                // used.
                case Brands.Name.TRIMBLE: ReadSHP(LFS); break;
                case Brands.Name.KML: ReadKML(LFS); break;
                case Brands.Name.GEOJSON: ReadGeoJson(LFS); break;
                case Brands.Name.FENDT: ReadFendtZip(LFS); break;
                case Brands.Name.VERION: ReadVERION(LFS); break;
            }
            // The list holds the sets read before any early return. A refused coordinate system
            // stops a reader, but the sets already read are still returned.
            return LFS;
        }

        /// <summary>
        /// Marks the coordinate system checked. A coordinate that isn't latitude/longitude is
        /// refused; otherwise it is allowed, and a UTM target (WGS 84 or SIRGAS 2000) is moved to
        /// the zone of the same datum that holds the point.
        /// </summary>
        internal static (bool, int) CS_CHECK(double lat, double lon, int epsg)
        {
            // The flags are static and shared with the readers, which test _CS_ALLOWED after this
            // call to decide whether to go on.
            _CS_CHECKED = true;
            _CS_ALLOWED = new Tecgraf.FieldData.Point(lon, lat).IsLatLong();
            if (!_CS_ALLOWED)
                return (false, epsg);

            // The zone and hemisphere come from the given longitude and latitude. Callers pass the
            // first coordinate as (Y, X), so X is taken as the longitude.
            CoordinateSystemConversion.FindUTMZone(lon, lat, out int zone, out string hemisphere);
            // This is the candidate code in the 319xx series. For example, zone 22 with hemisphere
            // "S" gives 31960 + 22 = 31982, and with "N" it gives 31954 + 22 = 31976.
            int sirgas = (hemisphere == "S" ? 31960 : 31954) + zone;
            // Integer division picks out the 326xx and 327xx codes. For example, 32723 with a
            // point in zone 22 S becomes 32700 + 22 = 32722. A 319xx target is switched only when
            // both the old and new codes fall in 31965–31985, so 31983 with zone 22 S becomes
            // 31982. Any other code is returned unchanged.
            if (epsg / 100 == 326 || epsg / 100 == 327)
                epsg = (hemisphere == "S" ? 32700 : 32600) + zone;
            else if (epsg >= 31965 && epsg <= 31985 && sirgas >= 31965 && sirgas <= 31985)
                epsg = sirgas;
            return (true, epsg);
        }

        /// <summary>
        /// Writes fs as a shapefile named after name and its geometry into the data folder, under
        /// the client, farm and field folders that are given.
        /// </summary>
        private void Convert2Shapefile(Featureset fs, string name, string client = null, string farm = null, string field = null)
        {
            // Null folder parts are dropped before combining. For example, client "A", farm null
            // and field "F" give the data folder plus "A\F". The folder is created if it is
            // missing.
            string folder = PathC.Combine(new[] { Utils._DataFolder, client, farm, field }.Where(p => p != null).ToArray());
            Directory.CreateDirectory(folder);
            var features = fs.To_NTS_Featureset();
            // An empty text is written as no value, which a number column also takes.
            foreach (var atts in features.Select(f => f.Attributes))
                foreach (string nome in atts.GetNames().Where(n => "".Equals(atts[n])))
                    atts[nome] = null;
            // The file is named after the bare name of the item plus the geometry type of the
            // first feature. For example, "sub\area.kml" becomes "area_Polygon.shp" for polygons.
            // Callers pass only sets that have at least one feature, which features[0] needs.
            string file = PathC.Combine(folder, PathC.GetFileNameWithoutExtension(name) + "_" + features[0].Geometry.GeometryType + ".shp");
            NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(features, file);
        }

        /// <summary>
        /// One top node for the brand and a child per matching file in the folder or its
        /// subfolders: key the full path, text the path relative to the folder.
        /// </summary>
        private void PopulateArquivos(string selectedFolder, params string[] filters)
        {
            // Each filter runs a recursive search of its own, and the results are joined in filter
            // order, so KML files are listed before KMZ files.
            List<string> files = new List<string>();
            foreach (string filter in filters)
                files.AddRange(Tecgraf.IO.IO.BrowseFiles(selectedFolder, true, filter));

            if (files.Count > 0)
            {
                // The node is added only if some file matched, so an empty folder leaves the tree
                // empty and shows a status message.
                TreeNode primeiroNv = tree.Nodes.Add(_selectedBrand.ToString(), _selectedBrand.ToString());
                foreach (string file in files)
                    primeiroNv.Nodes.Add(file, file.Substring(selectedFolder.Length).TrimStart(PathC.DirectorySeparatorChar));

                tree.Enabled = true;
                tree.ExpandAll();
                // Readers visit only expanded top nodes, so ExpandAll makes every listed file
                // eligible if checked.
                tree.Nodes[0].EnsureVisible();
            }
            else
            {
                lbStatus.Text = "Nenhum arquivo encontrado na pasta";
            }
        }

        /// <summary>
        /// One top node a field folder of the card (client/farm/field) and a child per shapefile
        /// under it: key the full path, text the path relative to the field folder.
        /// </summary>
        private void PopulateTrimble(Dictionary<string, List<string>> summaryR)
        {
            // Each key is a field folder and each value lists its shapefiles. The node text uses
            // the two folders above it. For example, ...\Cli\Faz\Tal shows as "Cli/Faz/Tal".
            foreach (var field in summaryR)
            {
                DirectoryInfo fieldFolder = new DirectoryInfo(field.Key);
                TreeNode fieldNode = tree.Nodes.Add(field.Key, fieldFolder.Parent.Parent.Name + "/" + fieldFolder.Parent.Name + "/" + fieldFolder.Name);
                foreach (string shapeItem in field.Value)
                    fieldNode.Nodes.Add(shapeItem, shapeItem.Substring(field.Key.Length).TrimStart(PathC.DirectorySeparatorChar));
            }
        }

        /// <summary>
        /// Drops the top-level nodes left without children.
        /// </summary>
        private void LimpaNodesVazios(TreeView tree)
        {
            // The matches are copied with ToList before any removal, because removing nodes while
            // enumerating tree.Nodes would break the loop.
            foreach (TreeNode node in tree.Nodes.Cast<TreeNode>().Where(n => n.Nodes.Count == 0).ToList())
                tree.Nodes.Remove(node);
        }

        /// <summary>
        /// With fix set, Reader.ReadSHP is used instead of ReadSHPNoAutoFix. A checked file is
        /// coloured green while being read, blue when read (and then unchecked), red when it yields
        /// nothing, and reset when the coordinate system is refused.
        /// </summary>
        private void ReadSHP(List<Featureset> LFS, bool fix = false)
        {
            if (!Licensing.authorized)
            {
                throw LicenseProvider.exception;
            }
            foreach (TreeNode node in tree.Nodes)
            {
                // A collapsed top node is skipped with all its children, even checked ones.
                if (!node.IsExpanded)
                    continue;

                foreach (TreeNode nodeItem in node.Nodes)
                {
                    if (!nodeItem.Checked)
                        continue;

                    lbStatus.Text = I18n.TXT("@Adapt_lbStatus_Extrair") + ": " + nodeItem.Text + "...";
                    statusStrip.Update();
                    // The node change runs through tree.Invoke and is followed by Update, so the
                    // colour shows before the read blocks.
                    tree.Invoke(new Action(() => {
                        nodeItem.ForeColor = Color.Green;
                        nodeItem.EnsureVisible();
                        tree.Update();
                    }));

                    // This becomes true only when this file's check ran, or when no check was
                    // needed. Without it, the static flags left by an earlier file could let this
                    // file through.
                    var iscs_check = false;

                    if (EPSG_ORI == 4326)
                    {
                        var lfirst = Tecgraf.Shapefile.Reader.ReadSHPFirstCoordinate(nodeItem.Name);
                        if (lfirst.Count == 2)
                            (iscs_check, EPSG_PROJ) = CS_CHECK(lfirst[1], lfirst[0], EPSG_PROJ);
                    }
                    else
                        iscs_check = _CS_ALLOWED = _CS_CHECKED = true;

                    Featureset fs = null;

                    // If the first coordinate could not be read, the flags keep their earlier
                    // values. If none was ever set, fs stays null and the file falls into the
                    // empty branch.
                    if (_CS_ALLOWED || _CS_CHECKED)
                    {
                        if (!_CS_ALLOWED)
                        {
                            tree.Invoke(new Action(() => {
                                nodeItem.ForeColor = Control.DefaultForeColor;
                                tree.Update();
                            }));
                            // A refused coordinate system ends the whole read, not just this file.
                            // Later checked files stay unread, and the sets already added remain
                            // in LFS.
                            return;
                        }

                        if (fix)
                            fs = Tecgraf.Shapefile.Reader.ReadSHP(nodeItem.Name, ckbAtts.Checked, ckbCvtInnerRingsRate.Checked, EPSG_ORI, EPSG_PROJ);
                        else
                            fs = Tecgraf.Shapefile.Reader.ReadSHPNoAutoFix(nodeItem.Name, ckbAtts.Checked, ckbCvtInnerRingsRate.Checked, EPSG_ORI, EPSG_PROJ);
                    }

                    if (iscs_check && fs?.Features.Count > 0)
                    {
                        if (_percent != 100)
                        {
                            Featureset NFS = new Featureset(fs.GeometryType)
                            {
                                CoordinateType = fs.CoordinateType,
                                EPSG = fs.EPSG
                            };
                            // A feature is kept only when its 1-based index i gives i % _fator ==
                            // 1. With _fator 4, i = 1, 5, 9… keep features 0, 4, 8… The new set
                            // copies the geometry type, coordinate type and EPSG.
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
                            // Attributes come from a brand-specific reader that is given the
                            // shapefile path. Valtra and Massey use the Fendt one, and every other
                            // brand uses SHP_IMPORT.
                            if (_selectedBrand == Brands.Name.TRIMBLE)
                                fs = TRIMBLE.AddCFTAtts(fs, nodeItem.Name);
                            else if ((_selectedBrand == Brands.Name.FENDT) || (_selectedBrand == Brands.Name.VALTRA) || (_selectedBrand == Brands.Name.MASSEY))
                                fs = FENDT.AddCFTAtts(fs, nodeItem.Name);
                            else
                                fs = SHP_IMPORT.AddCFTAtts(fs, nodeItem.Name);
                        }
                        
                        tree.Invoke(new Action(() => {
                            // Unchecking means a second Import in the same dialog does not read
                            // this file again.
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

                    // READ_KML gets the EPSG_PROJ current before this file's check. Any zone
                    // change from CS_CHECK below applies to the Reproject step only.
                    KML kml = new KML(secret);
                    List<Featureset> ret = kml.READ_KML(nodeItem.Name, EPSG_PROJ);

                    List<Featureset> lfs = new List<Featureset>();
                    if ((ret != null && ret.Count > 0) && ret[0].Features.Count > 0)
                    {
                        lfs = ret;

                        List<double> lfirst = new List<double>();
                        // The first coordinate is taken from the first feature of the first set:
                        // the point itself, the first line vertex, or the first outer-ring vertex
                        // (of the first polygon for a multipolygon). Other geometry types leave
                        // the list empty, so no check runs for this file.
                        switch (lfs[0].GeometryType)
                        {
                            case Tecgraf.GeoAPI.GeometryType.Point:
                                Tecgraf.FieldData.Point lpp = ((Tecgraf.GeoAPI.Point)(lfs[0].GetFeature(0))).point;
                                lfirst = new List<double> { lpp.X, lpp.Y };
                                break;

                            case Tecgraf.GeoAPI.GeometryType.Line:
                                Tecgraf.FieldData.Point lpl = ((Tecgraf.GeoAPI.Line)lfs[0].GetFeature(0)).Points[0];
                                lfirst = new List<double> { lpl.X, lpl.Y };
                                break;

                            case Tecgraf.GeoAPI.GeometryType.Polygon:
                                Tecgraf.FieldData.Point lpplg = ((Tecgraf.GeoAPI.Polygon)lfs[0].GetFeature(0)).OuterRing[0];
                                lfirst = new List<double> { lpplg.X, lpplg.Y };
                                break;

                            case Tecgraf.GeoAPI.GeometryType.MultiPolygon:
                                Tecgraf.FieldData.Point lpm = ((Tecgraf.GeoAPI.MultiPolygon)lfs[0].GetFeature(0)).Polygons[0].OuterRing[0];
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

                        // Unlike ReadSHP, this tests only _CS_ALLOWED. When no check ran for the
                        // file, the value left by an earlier check or the constructor decides
                        // between stopping and going on.
                        if (!_CS_ALLOWED)
                        {
                            tree.Invoke(new Action(() => {
                                nodeItem.ForeColor = Control.DefaultForeColor;
                                tree.Update();
                            }));
                            return;
                        }

                        // Every set from the file is reprojected from EPSG_ORI to the possibly
                        // updated EPSG_PROJ. The code, coordinate type and geometry type are then
                        // set on the result. Empty results are not added.
                        foreach (Featureset fset in lfs)
                        {
                            Featureset objOut = Reproject(fset, EPSG_ORI, EPSG_PROJ);
                            objOut.EPSG = EPSG_PROJ;
                            objOut.CoordinateType = fset.CoordinateType;
                            objOut.GeometryType = fset.GeometryType;
                            if (iscs_check && objOut.Features.Count > 0)
                            {
                                tree.Invoke(new Action(() => {
                                    nodeItem.Checked = false;
                                    nodeItem.ForeColor = Color.Blue;
                                    tree.Update();
                                }));

                                LFS.Add(objOut);

                                // A shapefile is also written to the data folder when the dialog's
                                // checkbox or the constructor flag asks for it.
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

                    // The whole file is read as text and parsed into one Featureset, so this list
                    // always holds one entry. The checks below follow the same order as ReadKML.
                    List<Featureset> ret = new List<Featureset> { GeoJson.Deserialize(File.ReadAllText(nodeItem.Name)) };

                    List<Featureset> lfs = new List<Featureset>();
                    if ((ret != null && ret.Count > 0) && ret[0].Features.Count > 0)
                    {
                        lfs = ret;

                        List<double> lfirst = new List<double>();
                        switch (lfs[0].GeometryType)
                        {
                            case Tecgraf.GeoAPI.GeometryType.Point:
                                Tecgraf.FieldData.Point lpp = ((Tecgraf.GeoAPI.Point)(lfs[0].GetFeature(0))).point;
                                lfirst = new List<double> { lpp.X, lpp.Y };
                                break;

                            case Tecgraf.GeoAPI.GeometryType.Line:
                                Tecgraf.FieldData.Point lpl = ((Tecgraf.GeoAPI.Line)lfs[0].GetFeature(0)).Points[0];
                                lfirst = new List<double> { lpl.X, lpl.Y };
                                break;

                            case Tecgraf.GeoAPI.GeometryType.Polygon:
                                Tecgraf.FieldData.Point lpplg = ((Tecgraf.GeoAPI.Polygon)lfs[0].GetFeature(0)).OuterRing[0];
                                lfirst = new List<double> { lpplg.X, lpplg.Y };
                                break;

                            case Tecgraf.GeoAPI.GeometryType.MultiPolygon:
                                Tecgraf.FieldData.Point lpm = ((Tecgraf.GeoAPI.MultiPolygon)lfs[0].GetFeature(0)).Polygons[0].OuterRing[0];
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
                                // Attributes are added only for the Trimble brand and the Fendt,
                                // Valtra and Massey brands. The attributes checkbox is not
                                // consulted here.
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

        private void PopulateFendtZip(string selectedFolder, string filter)
        {
            List<string> zipFiles = Tecgraf.IO.IO.BrowseFiles(selectedFolder, false, filter);
            string folderSuffix = "Fendt";
            // Every zip is extracted under a "Fendt" folder in the user's temp path.
            string path = PathC.Combine(PathC.GetTempPath(), folderSuffix);

            // The folder is emptied first so that shapefiles from an earlier listing do not appear
            // again.
            Tecgraf.IO.IO.DeleteFolderRecursively2(path);

            List<string> lShapes = new List<string>();
            foreach (string zipFile in zipFiles)
                lShapes.AddRange(ReadFendtZip(zipFile, folderSuffix));

            if (lShapes.Count > 0)
            {
                TreeNode primeiroNv = tree.Nodes.Add("SHAPEFILES", "SHAPEFILES");
                foreach (string shapeItem in lShapes)
                {
                    // The node text removes the temp-folder prefix, while the key keeps the full
                    // path to the extracted shapefile.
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
        /// Unzips one archive into the named subfolder and lists the shapefiles at its top level
        /// only. Any exception while unzipping or listing gives an empty list, so that archive adds
        /// no nodes.
        /// </summary>
        internal List<string> ReadFendtZip(string zipFile, string specificFolder)
        {
            List<string> lShapesNames = new List<string>();
            try
            {
                var pathZip = Tecgraf.IO.ZIP.Unzip(zipFile, true, specificFolder);
                lShapesNames = Tecgraf.IO.IO.BrowseFiles(pathZip, false, "*.shp");
            }
            catch
            {
            }

            return lShapesNames;
        }

        /// <summary>
        /// Each checked node names an extracted shapefile, which FENDT.ReadFendtZip reads from
        /// EPSG_ORI to EPSG_PROJ. This reader applies no percent sampling and no coordinate check.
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

        private void PopulateAgData(string selectedFolder)
        {
            // The Trimble reader is built on the folder and the current target code, and kept in
            // _impInstance.
            TRIMBLE objTrimble = new TRIMBLE(selectedFolder, EPSG_PROJ);
            _impInstance = objTrimble;

            // When InstanciaCartao reports false, the folder is treated as invalid and the tree
            // stays empty.
            if (objTrimble.InstanciaCartao())
            {
                // The missing files are created before summaryR is used to build the nodes.
                objTrimble.CreateMissingCFFInLoggedData();
                PopulateTrimble(objTrimble.summaryR);
                // Field folders with no shapefiles are removed, so only fields with something to
                // import are shown.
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
