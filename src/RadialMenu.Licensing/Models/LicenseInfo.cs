using System;

namespace RadialMenu.Licensing.Models;

/// <summary>
/// Represents the persisted licence state that the application can inspect locally.
/// </summary>
public sealed class LicenseInfo
{
    /// <summary>
    /// Gets the original licence key supplied by the customer.
    /// </summary>
    public string LicenseKey { get; init; } = string.Empty;

    /// <summary>
    /// Gets the licence status reported by Lemonsqueezy.
    /// </summary>
    public required LicenseStatus Status { get; init; }

    /// <summary>
    /// Gets the Lemonsqueezy instance identifier associated with this installation.
    /// </summary>
    public string InstanceId { get; init; } = string.Empty;

    /// <summary>
    /// Gets the human-readable instance name assigned during activation.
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
    /// Gets the product name returned by Lemonsqueezy.
    /// </summary>
    public string? ProductName { get; init; }

    /// <summary>
    /// Gets the variant name returned by Lemonsqueezy.
    /// </summary>
    public string? VariantName { get; init; }

    /// <summary>
    /// Gets the customer name returned by Lemonsqueezy.
    /// </summary>
    public string? CustomerName { get; init; }

    /// <summary>
    /// Gets the customer email returned by Lemonsqueezy.
    /// </summary>
    public string? CustomerEmail { get; init; }

    /// <summary>
    /// Gets the activation timestamp when available.
    /// </summary>
    public DateTimeOffset? ActivatedAtUtc { get; init; }

    /// <summary>
    /// Gets the expiration timestamp when the licence has one.
    /// </summary>
    public DateTimeOffset? ExpiresAtUtc { get; init; }

    /// <summary>
    /// Gets the last successful validation timestamp.
    /// </summary>
    public required DateTimeOffset LastSyncedAtUtc { get; init; }
}
