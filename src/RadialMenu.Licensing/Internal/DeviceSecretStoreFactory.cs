using System;
using System.IO;
using RadialMenu.Licensing.Platforms.macOS;

namespace RadialMenu.Licensing.Internal;

/// <summary>
/// Creates the secret stores for the current platform: the macOS Keychain, elsewhere the Unix secret storage under the root directory.
/// </summary>
internal static class DeviceSecretStoreFactory
{
    /// <summary>
    /// Creates the store holding the device secret.
    /// </summary>
    public static IDeviceSecretStore Create(LicenseManagerOptions options)
    {
        // Device secret and trial token use the same store kind under separate entry names from
        // the options.
        return Create(options, options.SecretEntryName);
    }

    /// <summary>
    /// Creates the store holding the trial signing token.
    /// </summary>
    public static IDeviceSecretStore CreateTrialTokenStore(LicenseManagerOptions options)
    {
        return Create(options, options.TrialTokenEntryName);
    }

    private static IDeviceSecretStore Create(LicenseManagerOptions options, string entryName)
    {
        // On macOS the entry name keys a Keychain item. Elsewhere it names a file under
        // RootDirectory.
        return OperatingSystem.IsMacOS()
            ? new KeychainSecretStore(entryName)
            : new UnixFileSecretStore(Path.Combine(options.RootDirectory, entryName));
    }
}
