using System;

namespace RadialMenu.Licensing;

/// <summary>
/// Configures local storage and Lemon Squeezy activation behaviour for the licensing engine.
/// </summary>
public sealed class LicenseManagerOptions
{
    /// <summary>
    /// Known SmartPieMenu product ID from Lemon Squeezy.
    /// </summary>
    public const long DefaultAcceptedProductId = 934650;

    /// <summary>
    /// Gets the filesystem root used for licence persistence and Unix secret storage.
    /// Consumers should usually pass an application-specific location under LocalApplicationData.
    /// </summary>
    public string RootDirectory { get; init; } = string.Empty;

    /// <summary>
    /// Gets the accepted Lemon Squeezy product identifier for this application.
    /// Leave this at 0 to disable product-id validation.
    /// </summary>
    public long AcceptedProductId { get; init; } = DefaultAcceptedProductId;

    /// <summary>
    /// Gets the optional accepted variant identifier. Leave this at 0 to disable variant validation.
    /// </summary>
    public long AcceptedVariantId { get; init; }

    /// <summary>
    /// Gets the Lemonsqueezy API base URL.
    /// </summary>
    public Uri ApiBaseUrl { get; init; } = new("https://api.lemonsqueezy.com");

    /// <summary>
    /// Gets the generic credential store service name used on Windows and Linux.
    /// </summary>
    public string SecretEntryName { get; init; } = "RadialMenu.Licensing.DeviceSecret";

    /// <summary>
    /// Gets the secure-store service name used for the trial signing token.
    /// </summary>
    public string TrialTokenEntryName { get; init; } = "RadialMenu.Licensing.TrialToken";

    /// <summary>
    /// Gets the prefix used for Lemon Squeezy instance names generated from the local device secret.
    /// </summary>
    public string InstanceNamePrefix { get; init; } = "RadialMenu";

    /// <summary>
    /// Called by the LicenseManager constructor. It throws on the first failing rule. IDs of 0 are
    /// allowed and turn their checks off; negative IDs are rejected.
    /// </summary>
    internal void Validate()
    {
        // The default is empty, so every caller must set a root directory.
        if (string.IsNullOrWhiteSpace(RootDirectory))
        {
            throw new ArgumentException("RootDirectory is required.", nameof(RootDirectory));
        }

        if (AcceptedProductId < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(AcceptedProductId), "AcceptedProductId cannot be negative.");
        }

        if (AcceptedVariantId < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(AcceptedVariantId), "AcceptedVariantId cannot be negative.");
        }

        // Relative URIs are rejected. Only an absolute base address passes.
        if (!ApiBaseUrl.IsAbsoluteUri)
        {
            throw new ArgumentException("ApiBaseUrl must be an absolute URI.", nameof(ApiBaseUrl));
        }

        // The two entry names are checked separately. Both must be non-blank even if only one
        // store is used on a platform.
        if (string.IsNullOrWhiteSpace(SecretEntryName))
        {
            throw new ArgumentException("SecretEntryName is required.", nameof(SecretEntryName));
        }

        if (string.IsNullOrWhiteSpace(TrialTokenEntryName))
        {
            throw new ArgumentException("TrialTokenEntryName is required.", nameof(TrialTokenEntryName));
        }

        if (string.IsNullOrWhiteSpace(InstanceNamePrefix))
        {
            throw new ArgumentException("InstanceNamePrefix is required.", nameof(InstanceNamePrefix));
        }
    }
}
