/*
 * Read-only ring geometry: level count, item count per level, center radius, ring thickness and
 * gap, item gap and corner radius, plus per-level radii and the overall menu size.
 */
using System.Collections.Generic;

namespace RadialMenu.Controls.RadialMenu.Models.Settings
{
    public interface IShapeSettings
    {
        int MaxSubmenuLevels { get; }
        Dictionary<int, int> MenuItemCount { get; }

        int CenterRadius { get; }
        int LevelThickness { get; }
        int LevelGap { get; }
        float MenuItemLinearGap { get; }

        float MenuItemCornerRadius { get; }

        double GetLevelOuterRadius(int level);
        /// <summary>
        /// Submenu subtracts two of these values to compute the distance a ring slides while
        /// opening.
        /// </summary>
        double GetLevelInnerRadius(int level);

        double GetMaxMenuSize();
    }
}
