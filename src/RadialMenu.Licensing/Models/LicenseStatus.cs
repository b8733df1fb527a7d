namespace RadialMenu.Licensing.Models;

/// <summary>
/// Normalized licence status reported by Lemonsqueezy.
/// </summary>
public enum LicenseStatus
{
    /// <summary>
    /// Active is 0, so it is the default value of this enum.
    /// </summary>
    Active,
    Inactive,
    Expired,
    Disabled,
    Invalid
}
