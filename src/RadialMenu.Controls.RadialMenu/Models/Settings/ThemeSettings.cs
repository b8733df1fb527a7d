/*
 * Holds the visual settings for drawing the menu: opacities, colours taken from
 * CustomDefaultColors, text sizes, icon sizes, and whether achromatic icons get a contrast
 * backdrop. LevelThickness and LevelGap repeat values that ShapeSettings also holds, and
 * RadialMenuSettings.CopyFrom overwrites both from the shape group after copying.
 */
using Eto.Drawing;

namespace RadialMenu.Controls.RadialMenu.Models.Settings;

#nullable enable

public class ThemeSettings: IThemeSettings
{
    #region Properties

    public int MenuItemDefaultOpacity { get; set; } = 150;
    public int MenuItemMaxOpacity { get; set; } = 210;
    public float MenuItemLinearGap { get; set; } = 3.0f;
    public int LevelThickness { get; set; } = 90; // Thickness of each level
    public int LevelGap { get; set; } = 18; // Gap between levels
    public int CentralCircleOpacity { get; set; } = 200;
    public int CentralCircleTextSize { get; set; } = 10;
    public Color MenuItemNormalColor { get; set; } = CustomDefaultColors.DarkGrey;
    public Color MenuItemHoverColor { get; set; } = CustomDefaultColors.Yellow;
    public Color CentralCircleColor { get; set; } = CustomDefaultColors.LightGrey;
    public int MenuItemTextSize { get; set; } = 12;
    public Color MenuItemTextColor { get; set; } = CustomDefaultColors.White;
    /// <summary>
    /// SegmentSkiaDrawer draws a black or white halo behind an achromatic icon only when this is
    /// true.
    /// </summary>
    public bool EnableAdaptiveIconContrast { get; set; } = true;
    public Size DragDropIconSize { get; set; } = new Size(24, 24);
    public Size SegmentIconSize { get; set; } = new Size(24, 24);
    public Size DragMouseIconSize { get; set; } = new Size(24, 24);

    #endregion
}
