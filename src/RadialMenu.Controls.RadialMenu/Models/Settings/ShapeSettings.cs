using System.Collections.Generic;
using Eto.Drawing;

namespace RadialMenu.Controls.RadialMenu.Models.Settings;

#nullable enable

public class ShapeSettings: IShapeSettings
{
    #region Properties

    /// <summary>
    /// GetMaxMenuSize measures level MaxSubmenuLevels - 1. At 0 it uses level -1, whose outer
    /// radius is 70 - 18 = 52, giving (52 + 10) * 2 = 124.
    /// </summary>
    public int MaxSubmenuLevels { get; set; } = 3;

    public Dictionary<int, int> MenuItemCount { get; set; } =
        new()
        {
                { 0, 7 },
                { 1, 4 },
                { 2, 6 },
        };

    public int CenterRadius { get; set; } = 70; // Radius of the central circle
    public int LevelThickness { get; set; } = 90; // Thickness of each level
    /// <summary>
    /// With the defaults, level 0 spans radius 70 to 160, level 1 spans 178 to 268 and level 2
    /// spans 286 to 376. GetMaxMenuSize then gives (376 + 10) * 2 = 772.
    /// </summary>
    public int LevelGap { get; set; } = 18; // Gap between levels
    public float MenuItemLinearGap { get; set; } = 3.0f;
    public float MenuItemCornerRadius { get; set; } = 20;

    #endregion

    #region Methods - Instance

    /// <summary>
    /// Gets the outer radius of a specific submenu level.
    /// </summary>
    /// <param name="level">Zero-based level index.</param>
    /// <returns>The outer radius in DIP.</returns>
    public double GetLevelOuterRadius(int level) =>
        (CenterRadius + (level + 1) * LevelThickness) + (level * LevelGap);

    /// <summary>
    /// Gets the inner radius of a specific submenu level.
    /// </summary>
    /// <param name="level">Zero-based level index.</param>
    /// <returns>The inner radius in DIP.</returns>
    public double GetLevelInnerRadius(int level) =>
        level == 0 ? CenterRadius : (GetLevelOuterRadius(level - 1) + LevelGap);

    /// <summary>
    /// Gets the maximum total width or height of the radial menu, including the circle and submenus,
    /// with a 10 DIP margin on each side.
    /// </summary>
    /// <returns>The maximum menu size in DIP.</returns>
    public double GetMaxMenuSize() =>
        (GetLevelOuterRadius(MaxSubmenuLevels - 1) + 10) * 2;
    #endregion
}
