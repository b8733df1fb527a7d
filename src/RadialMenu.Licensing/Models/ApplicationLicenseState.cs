using System;

namespace RadialMenu.Licensing.Models;

/// <summary>
/// Represents the application-facing licensing state after combining licence activation and local trial state.
/// </summary>
public sealed class ApplicationLicenseState
{
    /// <summary>
    /// Gets the current application-facing entitlement mode.
    /// </summary>
    public ApplicationLicenseMode Mode { get; init; }

    /// <summary>
    /// Gets the active licence details when <see cref="Mode"/> is <see cref="ApplicationLicenseMode.Licensed"/>.
    /// </summary>
    public LicenseInfo? LicenseInfo { get; init; }

    /// <summary>
    /// Gets the local trial start timestamp when a trial exists on this device.
    /// </summary>
    public DateTimeOffset? TrialStartedAtUtc { get; init; }

    /// <summary>
    /// Gets the local trial end timestamp when a trial exists on this device.
    /// </summary>
    public DateTimeOffset? TrialEndsAtUtc { get; init; }

    /// <summary>
    /// Gets a value indicating whether the application should behave as a full-feature session, including persistent storage.
    /// </summary>
    public bool AllowsPersistentStorage => Mode is ApplicationLicenseMode.Licensed or ApplicationLicenseMode.Trial;
}
