using RadialMenu.Licensing;

namespace RadialMenu.Application.Licensing
{
    internal static class ApplicationLicenseManagerFactory
    {
        // The licence file and, off macOS, the device secrets live under the plug-in's storage root.
        public static LicenseManager Create(string rootStoragePath)
        {
            // Only the root directory is set; other options keep their defaults.
            return new LicenseManager(new LicenseManagerOptions { RootDirectory = rootStoragePath });
        }
    }
}
