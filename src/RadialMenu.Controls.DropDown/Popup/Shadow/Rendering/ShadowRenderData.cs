/*
 * Bundles the shadow model with the settings used to draw its shadow.
 */
using RadialMenu.Controls.DropDown.Popup.Shadow.Models;
using RadialMenu.Settings;

namespace RadialMenu.Controls.DropDown.Popup.Shadow.Rendering;

internal record ShadowRenderData(
    ShadowModel Shadow,
    ShadowSettings ShadowSettings
);
