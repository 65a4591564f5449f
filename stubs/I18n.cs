// Stand-in for the maker's AGK_Translation_Loader: reads the translation table that ships with
// the plug-in (Traducoes/<language>.txt beside the assembly, one key=text a line).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AGK_Translation_Loader
{
    public static class I18n
    {
        public static string language = "pt-BR";

        private static Dictionary<string, string> table;
        private static string tableLanguage;

        /// <summary>The text of key in the current language; a missing key comes back as the key.</summary>
        public static string TXT(string key)
        {
            if (tableLanguage != language)
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Traducoes", language + ".txt");
                table = File.Exists(file)
                    ? File.ReadAllLines(file).Where(l => l.Contains("=")).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
                    : new Dictionary<string, string>();
                tableLanguage = language;
            }
            return table.TryGetValue(key, out string text) ? text : key;
        }
    }
}
