/*
 * Imports every checked file node that sits under an expanded top-level tree node into a
 * featureset and appends the non-empty results to the caller's list. Form settings are copied into
 * the model's static fields before any file is read. Each node is coloured to show progress: green
 * while importing, blue when features were found, red when none were. Results can also be written
 * out as shapefiles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Tecgraf.GeoAPI;
using AGK_Translation_Loader;

namespace AGInterfaces
{
    public partial class IMPORT : Form
    {
        /// <summary>
        /// Results are added to LFS in place. Checked nodes under a collapsed parent are skipped.
        /// </summary>
        private void ReadVERION(List<Featureset> LFS)
        {
            if (!Licensing.authorized)
            {
                throw Tecgraf.Licensing.LicenseProvider.exception;
            }

            // These static values must be set before ImportVerion runs, because the import reads
            // them from the model rather than taking them as arguments.
            AGInterfaces.Models.VERION.ckbAtts = ckbAtts.Checked;
            AGInterfaces.Models.VERION._percent = _percent;
            AGInterfaces.Models.VERION._fator = _fator;
            foreach (TreeNode dirType in tree.Nodes)
            {
                if (dirType.IsExpanded)
                {
                    foreach (TreeNode nodeItem in dirType.Nodes)
                    {
                        if (nodeItem.Checked)
                        {
                            lbStatus.Text = I18n.TXT("@Adapt_lbStatus_Extrair") + ": " + nodeItem.Text + "...";
                            statusStrip.Update();
                            // The colour change is posted through the tree's Invoke so that it
                            // runs on the control's thread.
                            tree.Invoke(new Action(() =>
                            {
                                nodeItem.ForeColor = Color.Green;
                                tree.Update();
                            }));
                            // When converting, the import is forced to EPSG 4326 and the previous
                            // code is then restored. For example, a value of 31983 imports as 4326
                            // and is afterwards back at 31983.
                            int old_EPSG = EPSG_PROJ;
                            if (_convert2shp) EPSG_PROJ = 4326;
                            // Only the second item of the returned tuple is used.
                            Featureset FS = AGInterfaces.Models.VERION.ImportVerion(nodeItem.Name, EPSG_PROJ).Item2;
                            EPSG_PROJ = old_EPSG;

                            if (FS.Features.Count > 0)
                            {
                                tree.Invoke(new Action(() =>
                                {
                                    // Unchecking a node that succeeded means a later pass over
                                    // checked nodes will skip it.
                                    nodeItem.Checked = false;
                                    nodeItem.ForeColor = Color.Blue;
                                    tree.Update();
                                }));
                                LFS.Add(FS);
                                if (ckbGenerateSHP.Checked || _convert2shp)
                                {
                                    // The subfolder joins the parent folder name with the bare
                                    // file name, so "data\area1\lot.ext" becomes "area1_lot".
                                    string sub_dir = new DirectoryInfo(nodeItem.Name).Parent.Name + "_" + Path.GetFileNameWithoutExtension(nodeItem.Name);
                                    Convert2Shapefile(FS, sub_dir, null, null, null);
                                }
                            }
                            else
                            {
                                // An empty result is not added to LFS, and this flag records that
                                // at least one selection produced nothing.
                                _anyEmpty = true;
                                tree.Invoke(new Action(() =>
                                {
                                    nodeItem.ForeColor = Color.Red;
                                    tree.Update();
                                }));
                                lbStatus.Text = I18n.TXT("@Adapt_lbStatus_Vazio");
                                statusStrip.Update();
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only when disposing is true, and only if the designer
            // created them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
