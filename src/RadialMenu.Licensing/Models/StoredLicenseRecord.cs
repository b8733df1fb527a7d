using System;

namespace RadialMenu.Licensing.Models;

/// <summary>
/// Represents the normalized local licence record.
/// </summary>
internal sealed class StoredLicenseRecord
{
    /// <summary>
    /// Gets the original licence key.
    /// </summary>
    public string LicenseKey { get; init; } = string.Empty;

    /// <summary>
    /// Gets the normalized licence status.
    /// </summary>
    public required LicenseStatus Status { get; init; }

    /// <summary>
    /// Gets the Lemonsqueezy licence identifier.
    /// </summary>
    public long LicenseKeyId { get; init; }

    /// <summary>
    /// Gets the maximum activations allowed by the licence.
    /// </summary>
    public int? ActivationLimit { get; init; }

    /// <summary>
    /// Gets the current activation usage count.
    /// </summary>
    public int? ActivationUsage { get; init; }

    /// <summary>
    /// Gets the Lemonsqueezy instance identifier.
    /// </summary>
    public string InstanceId { get; init; } = string.Empty;

    /// <summary>
    /// Gets the Lemonsqueezy instance name.
    /// </summary>
    public string InstanceName { get; init; } = string.Empty;

    /// <summary>
    /// Gets the Lemonsqueezy product identifier.
    /// </summary>
    public long ProductId { get; init; }

    /// <summary>
    /// Gets the Lemonsqueezy variant identifier.
    /// </summary>
    public long VariantId { get; init; }

    /// <summary>
    /// Gets the product name.
    /// </summary>
    public string? ProductName { get; init; }

    /// <summary>
    /// Gets the variant name.
    /// </summary>
    public string? VariantName { get; init; }

    /// <summary>
    /// Gets the customer name.
    /// </summary>
    public string? CustomerName { get; init; }

    /// <summary>
    /// Gets the customer email.
    /// </summary>
    public string? CustomerEmail { get; init; }

    /// <summary>
    /// Gets the activation timestamp.
    /// </summary>
    public DateTimeOffset? ActivatedAtUtc { get; init; }

    /// <summary>
    /// Gets the licence expiration timestamp.
    /// </summary>
    public DateTimeOffset? ExpiresAtUtc { get; init; }

    /// <summary>
    /// Gets the last sync timestamp.
    /// </summary>
    public required DateTimeOffset LastSyncedAtUtc { get; init; }
}
