namespace RadialMenu.Licensing.Models;

/// <summary>
/// Application-facing entitlement mode combining licence activation and local trial state.
/// </summary>
public enum ApplicationLicenseMode
{
    /// <summary>
    /// Licensed is 0, so it is the default value of this enum.
    /// </summary>
    Licensed,
    Trial,
    TrialExpired,
    Demo
}
