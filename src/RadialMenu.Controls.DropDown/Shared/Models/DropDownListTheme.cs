/*
 * Corner radius and item padding used for the popup list, as plain auto-properties.
 */
using RadialMenu.Controls.Base.Core;

namespace RadialMenu.Controls.DropDown.Shared.Models
{
    public class DropDownListTheme: BasePropertyEventNotifier
    {
        public float ListCornerRadius { get; set; } = 6f;
        public int ItemPadding { get; set; } = 4;

    }
}
