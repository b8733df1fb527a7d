namespace RadialMenu.Licensing.Models;

/// <summary>
/// Describes the result of a licence activation request.
/// </summary>
public sealed class ActivationResult
{
    /// <summary>
    /// Gets a value indicating whether activation succeeded.
    /// </summary>
    public bool Succeeded { get; init; }

    /// <summary>
    /// Gets the failure message when activation fails.
    /// </summary>
    public string? ErrorMessage { get; init; }

    /// <summary>
    /// Gets the activated licence information when activation succeeded.
    /// </summary>
    public LicenseInfo? LicenseInfo { get; init; }

    /// <summary>
    /// Creates a successful activation result.
    /// </summary>
    public static ActivationResult Success(LicenseInfo licenseInfo)
    {
        // A successful result leaves ErrorMessage null. A failed one leaves LicenseInfo null, so
        // callers should check Succeeded first.
        return new ActivationResult
        {
            Succeeded = true,
            LicenseInfo = licenseInfo
        };
    }

    /// <summary>
    /// Creates a failed activation result.
    /// </summary>
    public static ActivationResult Failure(string errorMessage)
    {
        return new ActivationResult
        {
            Succeeded = false,
            ErrorMessage = errorMessage
        };
    }
}
