namespace RadialMenu.Licensing.Models;

/// <summary>
/// Describes the result of an attempt to start the one-time trial.
/// </summary>
public sealed class TrialStartResult
{
    /// <summary>
    /// Gets a value indicating whether the trial was started successfully.
    /// </summary>
    public bool Succeeded { get; init; }

    /// <summary>
    /// Gets the updated application-wide licensing state.
    /// </summary>
    public ApplicationLicenseState State { get; init; } = new();

    /// <summary>
    /// Gets the failure reason when the trial could not be started.
    /// </summary>
    public string ErrorMessage { get; init; } = string.Empty;

    /// <summary>
    /// Creates a successful trial-start result.
    /// </summary>
    public static TrialStartResult Success(ApplicationLicenseState state)
    {
        // State is never null. A null state is replaced by an empty one whose Mode is the enum
        // default. ErrorMessage stays empty on success.
        return new TrialStartResult
        {
            Succeeded = true,
            State = state ?? new ApplicationLicenseState()
        };
    }

    /// <summary>
    /// Creates a failed trial-start result.
    /// </summary>
    public static TrialStartResult Failure(string errorMessage, ApplicationLicenseState state)
    {
        // A null message becomes an empty string, so ErrorMessage is never null.
        return new TrialStartResult
        {
            Succeeded = false,
            ErrorMessage = errorMessage ?? string.Empty,
            State = state ?? new ApplicationLicenseState()
        };
    }
}
