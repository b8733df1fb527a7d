/*
 * Default colors and sizes for popup list rows: height, text size, horizontal padding and corner
 * radius. These are plain auto-properties, so unlike the toggle theme they do not go through
 * SetField when changed.
 */
using Eto.Drawing;
using RadialMenu.Controls.Base.Core;

namespace RadialMenu.Controls.DropDown.Shared.Models
{
    public class DropDownItemTheme: BasePropertyEventNotifier
    {
        public Color ItemHoverBackground { get; set; } = Color.Parse("rgba(41, 105, 178, 0.73)");
        public Color ItemSelectedBackground { get; set; } = Color.Parse("rgba(252, 178, 18, 0.62)");
        public Color ItemSelectedTextColor { get; set; } = Colors.Black;
        public int ItemHeight { get; set; } = 20;
        public int ItemTextSize { get; set; } = 10;
        public int ItemPaddingHorizontal { get; set; } = 10;
        public int ItemCornerRadius { get; set; } = 4;
    }
}
