// Stand-in for the maker's Tecgraf.AGCO library: the shapefiles unzipped from Fendt exports
// (also used for Valtra and Massey Ferguson), named <client>_<farm>_<field>.shp.
using System.Collections.Generic;
using System.IO;
using Tecgraf.GeoAPI;
using Tecgraf.Shapefile;

namespace Tecgraf.AGCO
{
    public static class FENDT
    {
        /// <summary>CLIENTE, FAZENDA and TALHAO from the parts of the file name split by '_'.</summary>
        public static Featureset AddCFTAtts(Featureset fs, string file)
        {
            var parts = Path.GetFileNameWithoutExtension(file).Split('_');
            string Part(int i) => i < parts.Length ? parts[i] : "";
            return SHP_IMPORT.SetCFT(fs, Part(0), Part(1), Part(2));
        }

        /// <summary>The unzipped shapefile's set with its attributes; empty when it has no features.</summary>
        public static List<Featureset> ReadFendtZip(string shpFile, int epsgOri, int epsgProj)
        {
            var fs = Reader.ReadSHP(shpFile, true, false, epsgOri, epsgProj);
            return fs.Features.Count > 0 ? new List<Featureset> { AddCFTAtts(fs, shpFile) } : new List<Featureset>();
        }
    }
}
