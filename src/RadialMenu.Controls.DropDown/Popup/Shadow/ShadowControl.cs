/*
 * Skia control that draws only the popup shadow. It turns its shadow layer on when the settings
 * are enabled with positive opacity, and it reconfigures the layer after every settings change.
 */
using RadialMenu.Settings;
using RadialMenu.Controls.Base.View;
using RadialMenu.Controls.DropDown.Popup.Shadow.Models;
using RadialMenu.Controls.DropDown.Popup.Shadow.Rendering;
using RadialMenu.Controls.DropDown.Shared.Models;

namespace RadialMenu.Controls.DropDown.Popup.Shadow;

internal class ShadowControl
    : MonoShapeSkiaCtrl<ShadowViewModel, ShadowModel, ShadowRenderData>
{
    public ShadowControl(
        int width,
        int height,
        DropDownTheme theme,
        ShadowSettings? shadowSettings)
        : base(new ShadowViewModel(theme))
    {
        // UpdateShadowConfiguration reads EnableShadowLayer, so the flag must be set first. Null
        // settings fall back to a default ShadowSettings.
        EnableShadowLayer = _ShouldEnableShadowLayer(shadowSettings);
        Width = width;
        Height = height;
        _ViewModel.SetShadowSettings(shadowSettings ?? new ShadowSettings());
        UpdateShadowConfiguration();
    }

    public void SetShadowSettings(ShadowSettings? settings)
    {
        ShadowSettings resolvedSettings = settings ?? new ShadowSettings();

        _ViewModel.SetShadowSettings(resolvedSettings);
        EnableShadowLayer = _ShouldEnableShadowLayer(resolvedSettings);
        UpdateShadowConfiguration();
        Invalidate();
    }

    private void UpdateShadowConfiguration()
    {
        if (!EnableShadowLayer)
            return;

        ConfigureShadow();
    }

    /// <summary>
    /// Null settings, Enabled set to false, or Opacity of zero or less all disable the layer.
    /// </summary>
    private static bool _ShouldEnableShadowLayer(ShadowSettings? settings) =>
        settings?.Enabled == true && settings.Opacity > 0;

    protected override void InitMouseEvents() { /* No mouse events for shadow */ }
}
