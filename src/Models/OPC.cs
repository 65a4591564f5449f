/*
 * Launches a fixed external executable in read or write mode and reads back a list of shapefile
 * paths kept in a control file. The two methods share controlFile: read mode deletes it before
 * launching, and GetImportedSHPs resolves each of its lines under the data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using static AGK_Translation_Loader.I18n;

using Tecgraf.Utils;

namespace AGInterfaces.Models
{
    internal class OPC
    {
        internal static string controlFile = Path.Combine(Utils._DataFolder, "OPC.txt");
        internal static List<string> GetImportedSHPs()
        {
            List<string> _SHPs = new List<string>();
            if (File.Exists(controlFile))
            {
                string[] _lines = File.ReadAllLines(controlFile, Encoding.UTF8);
                foreach (var item in _lines)
                {
                    // Each line is taken as a path relative to the data folder. A missing control
                    // file gives an empty list.
                    _SHPs.Add(Path.Combine(Utils._DataFolder, item));
                }
            }
            return _SHPs;
        }

        internal static int OpenEXE(string TIPO, string _defaultGS3Folder = null)
        {
            string ARGS = null;
            if (TIPO.Equals("r", StringComparison.OrdinalIgnoreCase))
            {
                // Removing the file first means GetImportedSHPs finds nothing unless the file is
                // written again.
                File.Delete(controlFile);
                ARGS = $"/r {language}";
            }
            else if (TIPO.Equals("w", StringComparison.OrdinalIgnoreCase))
            {
                ARGS = $"/w {language} /a \"{_defaultGS3Folder}\"";
            }
            else
            {
                // Any mode other than r or w, in either case, returns -1 without launching
                // anything.
                return -1;
            }
            // Otherwise the result of the launch call is passed back unchanged.
            return TecgrafIO.OpenEXE("C:\\Tecgraf\\AgroCAD\\ADAPT\\OpsCenter.exe", ARGS, true);
        }
    }
}
