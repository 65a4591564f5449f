// Stand-in for the maker's Tecgraf.Utils library: the data folder setting and starting an
// outside program.
using System;
using System.Diagnostics;
using System.IO;

namespace Tecgraf.Utils
{
    public static class Utils
    {
        /// <summary>The AG_DATA_FOLDER environment variable, else AgData in the user's local application data.</summary>
        public static string _DataFolder = Environment.GetEnvironmentVariable("AG_DATA_FOLDER")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AgData");
    }

    public static class TecgrafIO
    {
        /// <summary>The program's exit code (0 when not waited for); -1 when it is not on this machine.</summary>
        public static int OpenEXE(string exe, string args, bool wait)
        {
            if (!File.Exists(exe))
                return -1;
            using (var process = Process.Start(exe, args))
            {
                if (!wait)
                    return 0;
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
