/*
 * Model for the popup shadow shape, whose theme is the assigned DropDownTheme.
 */
using RadialMenu.Controls.Base.Models;
using RadialMenu.Controls.DropDown.Shared.Models;

namespace RadialMenu.Controls.DropDown.Popup.Shadow.Models;

internal class ShadowModel() : BaseUIModel
{
    public DropDownTheme ShadowTheme { get; set; } = null!;

    protected override BaseUITheme Theme => ShadowTheme;
}
