using System;

namespace RadialMenu.Licensing.Internal;

/// <summary>
/// Represents the Lemon Squeezy reply to a licence activation request.
/// </summary>
internal sealed class LemonSqueezyActivationResponse
{
    /// <summary>
    /// Read with a snake_case naming policy, so each property maps to its snake_case JSON field,
    /// e.g. LicenseKey from license_key.
    /// </summary>
    public bool Activated { get; init; }

    /// <summary>
    /// The client sets this itself when the reply body deserializes to null, and includes the HTTP
    /// status code in it.
    /// </summary>
    public string? Error { get; init; }

    public LemonSqueezyLicenseKey? LicenseKey { get; init; }

    public LemonSqueezyInstance? Instance { get; init; }

    public LemonSqueezyMeta? Meta { get; init; }
}

/// <summary>
/// Represents the licence key part of an activation reply.
/// </summary>
internal sealed class LemonSqueezyLicenseKey
{
    public long Id { get; init; }

    public string Key { get; init; } = string.Empty;

    public string? Status { get; init; }

    public int? ActivationLimit { get; init; }

    public int? ActivationUsage { get; init; }

    public DateTimeOffset? ExpiresAt { get; init; }
}

/// <summary>
/// Represents the activated instance part of an activation reply.
/// </summary>
internal sealed class LemonSqueezyInstance
{
    public string Id { get; init; } = string.Empty;

    public string Name { get; init; } = string.Empty;

    public DateTimeOffset? CreatedAt { get; init; }
}

/// <summary>
/// Represents the product and customer part of an activation reply.
/// </summary>
internal sealed class LemonSqueezyMeta
{
    public long ProductId { get; init; }

    public long VariantId { get; init; }

    public string? ProductName { get; init; }

    public string? VariantName { get; init; }

    public string? CustomerName { get; init; }

    public string? CustomerEmail { get; init; }
}
