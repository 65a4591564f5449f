using Tecgraf.Licensing;

namespace AGInterfaces
{
    /// <summary>
    /// The plug-in's licence to import: taken from the licence provider when the dialog starts,
    /// and set nowhere else.
    /// </summary>
    internal static class Licensing
    {
        internal static bool authorized;

        internal static void Initialize(string secret)
        {
            LicenseProvider.Initialize(secret, "");
            authorized = LicenseProvider.ValidateFeature("IMPORT");
        }
    }
}
