// Stand-in for the maker's Tecgraf.TRIMBLE library: a Trimble display card, its field folders
// (AgGPS/Data/<client>/<farm>/<field>) and their shapefiles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tecgraf.GeoAPI;
using Tecgraf.Shapefile;

namespace Tecgraf.TRIMBLE
{
    public class TRIMBLE
    {
        private readonly string dataFolder;

        /// <summary>The card in folder; its shapefiles are read into epsg by the caller (ReadSHP).</summary>
        public TRIMBLE(string folder, int epsg)
        {
            dataFolder = Path.Combine(folder, "AgGPS", "Data");
        }

        /// <summary>True when the folder is a display card: it holds AgGPS/Data.</summary>
        public bool InstanciaCartao()
        {
            return Directory.Exists(dataFolder);
        }

        private IEnumerable<string> FieldFolders()
        {
            return Directory.GetDirectories(dataFolder).SelectMany(Directory.GetDirectories).SelectMany(Directory.GetDirectories);
        }

        /// <summary>Writes CFF.txt ("client;farm;field") into each field folder that lacks it.</summary>
        public void CreateMissingCFFInLoggedData()
        {
            foreach (var field in FieldFolders().Where(f => !File.Exists(Path.Combine(f, "CFF.txt"))))
            {
                var farm = Directory.GetParent(field);
                File.WriteAllText(Path.Combine(field, "CFF.txt"), $"{farm.Parent.Name};{farm.Name};{Path.GetFileName(field)}");
            }
        }

        /// <summary>Each field folder of the card with the shapefiles under it.</summary>
        public Dictionary<string, List<string>> summaryR
        {
            get { return FieldFolders().ToDictionary(f => f, f => Directory.GetFiles(f, "*.shp", SearchOption.AllDirectories).ToList()); }
        }

        /// <summary>CLIENTE, FAZENDA and TALHAO from AgGPS/Data/client/farm/field/... in the path.</summary>
        public static Featureset AddCFTAtts(Featureset fs, string file)
        {
            var parts = Path.GetFullPath(file).Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToList();
            int data = Enumerable.Range(1, parts.Count - 1).LastOrDefault(i =>
                parts[i - 1].Equals("AgGPS", StringComparison.OrdinalIgnoreCase) && parts[i].Equals("Data", StringComparison.OrdinalIgnoreCase));
            string Part(int i) => data > 0 && data + i < parts.Count - 1 ? parts[data + i] : "";
            return SHP_IMPORT.SetCFT(fs, Part(1), Part(2), Part(3));
        }
    }
}
