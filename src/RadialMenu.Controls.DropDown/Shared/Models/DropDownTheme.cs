/*
 * Groups the border settings, whose setters go through SetField, with separate toggle, list and
 * item sub-themes. DropdownToggleControl attaches to the Toggle object's PropertyChanged only when
 * a theme is assigned, so replacing Toggle on a live theme goes unobserved.
 */
using System.Collections.Generic;
using Eto.Drawing;
using RadialMenu.Controls.Base.Core;
using RadialMenu.Controls.Base.Models;

namespace RadialMenu.Controls.DropDown.Shared.Models
{
    public class DropDownTheme: BaseUITheme
    {
        private Color _borderColor = Color.Parse("rgba(0, 0, 0, 0.58)");
        private float _borderWidth = 0f;

        public Color BorderColor { get => _borderColor; set => SetField(ref _borderColor, value); }
        public float BorderWidth { get => _borderWidth; set => SetField(ref _borderWidth, value); }
        public DropDownToggleTheme Toggle { get; set; } = new DropDownToggleTheme();
        public DropDownListTheme List { get; set; } = new DropDownListTheme();
        public DropDownItemTheme Item { get; set; } = new DropDownItemTheme();

    }
}
