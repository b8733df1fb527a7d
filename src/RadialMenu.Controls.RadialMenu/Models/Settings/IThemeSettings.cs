/*
 * Read-only visual theme: item and central-circle colors, opacities and text sizes, item text
 * color, and icon sizes for segments, drag and drop, and the drag cursor. It also has a switch for
 * adaptive icon contrast. Several of its members share their names with members of
 * IAnimationSettings and IShapeSettings.
 */
using Eto.Drawing;

namespace RadialMenu.Controls.RadialMenu.Models.Settings
{
    public interface IThemeSettings
    {

        // Item Colors
        int MenuItemDefaultOpacity { get; }
        int MenuItemMaxOpacity { get; }

        float MenuItemLinearGap { get; }
        int LevelThickness { get; }
        int LevelGap { get; }

        // Central Circle
        int CentralCircleOpacity { get; }
        int CentralCircleTextSize { get; }

        Color MenuItemNormalColor { get; }
        Color MenuItemHoverColor { get; }
        Color CentralCircleColor { get; }

        int MenuItemTextSize { get; }
        Color MenuItemTextColor { get; }

        bool EnableAdaptiveIconContrast { get; }

        Size DragDropIconSize { get; }

        Size SegmentIconSize { get; }

        Size DragMouseIconSize { get; }
    }
}
