namespace RadialMenu.Licensing.Models;

/// <summary>
/// Represents the signed local record written to disk.
/// </summary>
internal sealed class SignedLicenseEnvelope
{
    /// <summary>
    /// Gets the current schema version used for trial signing and downgrade detection.
    /// </summary>
    public int SchemaVersion { get; init; } = 2;

    /// <summary>
    /// Gets the optional licence payload.
    /// </summary>
    public StoredLicenseRecord? Payload { get; init; }

    /// <summary>
    /// Gets the optional trial policy record.
    /// </summary>
    public StoredTrialRecord? Trial { get; init; }

    /// <summary>
    /// Gets the HMAC signature for the serialized payload.
    /// </summary>
    public string Signature { get; init; } = string.Empty;
}
