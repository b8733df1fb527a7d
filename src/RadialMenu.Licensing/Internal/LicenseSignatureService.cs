using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using RadialMenu.Licensing.Models;

namespace RadialMenu.Licensing.Internal;

/// <summary>
/// Signs the local licence record with HMAC-SHA256 over its schema version, payload and trial.
/// </summary>
internal sealed class LicenseSignatureService
{
    /// <summary>
    /// Creates a signed envelope for the given licence payload and trial record.
    /// </summary>
    public SignedLicenseEnvelope CreateEnvelope(StoredLicenseRecord? payload, StoredTrialRecord? trial, string secret)
    {
        // This envelope exists only to supply the default SchemaVersion for signing. The returned
        // envelope then carries the same version its signature covers.
        var envelope = new SignedLicenseEnvelope { Payload = payload, Trial = trial };
        return new SignedLicenseEnvelope
        {
            SchemaVersion = envelope.SchemaVersion,
            Payload = payload,
            Trial = trial,
            Signature = ComputeSignature(envelope, secret)
        };
    }

    /// <summary>
    /// Gets a value indicating whether the envelope's signature matches its content for the given secret.
    /// </summary>
    public bool IsSignatureValid(SignedLicenseEnvelope envelope, string secret)
    {
        // FixedTimeEquals takes the same time whatever the content. Byte arrays of different
        // lengths give false.
        return CryptographicOperations.FixedTimeEquals(
            Encoding.UTF8.GetBytes(ComputeSignature(envelope, secret)),
            Encoding.UTF8.GetBytes(envelope.Signature));
    }

    private static string ComputeSignature(SignedLicenseEnvelope envelope, string secret)
    {
        // The signature covers the default JSON of these three properties. Renaming or reordering
        // them, or changing how they serialize, changes every signature and rejects existing
        // files.
        var content = JsonSerializer.Serialize(new { envelope.SchemaVersion, envelope.Payload, envelope.Trial });
        return Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes(content)));
    }
}
