namespace RadialMenu.Licensing.Internal;

/// <summary>
/// Stores a per-device secret in the platform secret storage.
/// </summary>
internal interface IDeviceSecretStore
{
    /// <summary>
    /// Gets the stored secret, creating and storing a new one when none exists.
    /// </summary>
    string GetOrCreateSecret();

    /// <summary>
    /// Gets the stored secret, or null when none exists.
    /// </summary>
    string? TryGetSecret();
}
