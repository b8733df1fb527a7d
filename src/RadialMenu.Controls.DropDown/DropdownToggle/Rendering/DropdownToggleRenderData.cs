using RadialMenu.Controls.DropDown.DropdownToggle.Models;
using RadialMenu.Settings;

namespace RadialMenu.Controls.DropDown.DropdownToggle.Rendering
{
    /// <summary>
    /// Data class containing all render information for a DropdownToggleElement.
    /// This decouples rendering logic from the ViewModel.
    /// </summary>
    /// <param name="Toggle">The dropdown toggle element containing all visual properties.</param>
    /// <param name="ShadowSettings">Shadow effect configuration.</param>
    internal record DropdownToggleRenderData(
        DropdownToggleElement Toggle,
        ShadowSettings ShadowSettings);
}
