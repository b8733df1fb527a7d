/*
 * Shadow preferences with defaults. Opacity is a byte, so its range is 0 to 255, and the default
 * of 120 is about 47 percent.
 */
namespace RadialMenu.Settings;

public class ShadowSettings
{
    #region Properties

    public bool Enabled { get; set; } = true;
    public float OffsetX { get; set; } = 6f;
    public float OffsetY { get; set; } = 8f;
    public float SigmaX { get; set; } = 10f;
    public float SigmaY { get; set; } = 10f;
    public byte Opacity { get; set; } = 120;

    #endregion
}
