// Stand-in for the maker's licence server client (Tecgraf.Licensing). There is no licence server
// here: it always refuses.
using System;

namespace Tecgraf.Licensing
{
    public static class LicenseProvider
    {
        public static readonly Exception exception = new UnauthorizedAccessException("Licença recusada pelo servidor de licenças.");

        public static void Initialize(string secret, string server)
        {
        }

        public static bool ValidateFeature(string feature)
        {
            return false;
        }
    }
}
