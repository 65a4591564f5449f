// Stand-in for the maker's Tecgraf.IO library: file listing, folder removal and zip/KMZ
// extraction through System.IO.Compression.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Tecgraf.IO
{
    public static class IO
    {
        /// <summary>Full paths of the files matching filter, in subfolders too when recursive.</summary>
        public static List<string> BrowseFiles(string folder, bool recursive, string filter)
        {
            return Directory.GetFiles(folder, filter, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).ToList();
        }

        public static void DeleteFolderRecursively2(string folder)
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    public static class ZIP
    {
        /// <summary>
        /// Extracts the zip into temp/specificFolder/zip name, replacing files already there when
        /// overwrite, and returns that folder.
        /// </summary>
        public static string Unzip(string zip, bool overwrite, string specificFolder)
        {
            string folder = Path.Combine(Path.GetTempPath(), specificFolder, Path.GetFileNameWithoutExtension(zip));
            using (var archive = ZipFile.OpenRead(zip))
                foreach (var entry in archive.Entries.Where(e => e.Name != ""))
                {
                    string target = Path.Combine(folder, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    if (overwrite || !File.Exists(target))
                        entry.ExtractToFile(target, true);
                }
            return folder;
        }

        /// <summary>(true, the extracted .kml) or (false, "") when the KMZ holds none or can't be read.</summary>
        public static (bool, string) Extract_KMZ(string kmz)
        {
            try
            {
                string kml = IO.BrowseFiles(Unzip(kmz, true, "KMZ"), true, "*.kml").FirstOrDefault();
                return (kml != null, kml ?? "");
            }
            catch (InvalidDataException)
            {
                return (false, "");
            }
        }
    }
}
