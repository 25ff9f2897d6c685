// Stand-in for Syncfusion.Licensing (SyncfusionLicenseProvider): keeps the key the app registers. It validates
// nothing, so no key is ever treated as valid.
namespace Syncfusion.Licensing
{
    /// <summary>
    /// Takes the licence key an app registers at start-up.
    /// </summary>
    public static class SyncfusionLicenseProvider
    {
        private static string _licenseKey;

        /// <summary>Keeps the key; nothing checks it.</summary>
        public static void RegisterLicense(string licenseKey)
        {
            _licenseKey = licenseKey;
        }
    }
}
