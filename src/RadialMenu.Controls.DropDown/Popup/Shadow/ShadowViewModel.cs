/*
 * Feeds the shadow renderer by owning the ShadowModel, keeping the current shadow settings, and
 * building fresh render data before each shadow pass or padding request. The normal render and
 * animation passes and all mouse handlers return false, so only the shadow layer produces output.
 */
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.ViewModel;
using RadialMenu.Controls.DropDown.Popup.Shadow.Models;
using RadialMenu.Controls.DropDown.Popup.Shadow.Rendering;
using RadialMenu.Controls.DropDown.Popup.Shadow.Rendering.PathBuilders;
using RadialMenu.Controls.DropDown.Shared.Models;
using RadialMenu.Settings;

namespace RadialMenu.Controls.DropDown.Popup.Shadow;

internal class ShadowViewModel : MonoShapeBaseViewModel<ShadowModel, ShadowRenderData>
{
    private ShadowSettings? _ShadowSettings;

    /// <summary>
    /// Proxies the model's theme, so setting it changes what the path builder reads for the corner
    /// radius.
    /// </summary>
    public DropDownTheme Theme
    {
        get => Model.ShadowTheme;
        set => Model.ShadowTheme = value;
    }

    public ShadowViewModel(DropDownTheme theme)
        : base(new ShadowPathBuilderFactory())
    {
        Model = new ShadowModel { ShadowTheme = theme };
        // The view model itself serves as the renderer's path builder cache service, and no drawer
        // factory is given.
        _Renderer = new ShadowRenderer(_ScreenScaleService, pathBuilderService: this);
    }

    public void SetShadowSettings(ShadowSettings? settings)
    {
        _ShadowSettings = settings ?? new ShadowSettings();
    }

    private ShadowRenderData _CreateRenderData()
    {
        return new ShadowRenderData(Model, _ShadowSettings);
    }

    public override bool RenderShadow(SkiaSharp.SKCanvas canvas)
    {
        // Rebuilding here keeps the render data in step with any settings changed since the last
        // pass.
        RenderData = _CreateRenderData();
        return base.RenderShadow(canvas);
    }

    public override NativeControl.Platform.Control.ShadowPadding GetShadowPadding()
    {
        RenderData = _CreateRenderData();
        return base.GetShadowPadding();
    }

    public override bool Animate(float elapsedMs) => false;

    public override bool Render(SkiaSharp.SKCanvas canvas) => false;

    public override bool OnMouseEnter(object? sender, Eto.Forms.MouseEventArgs e) => false;
    public override bool OnMouseMove(object? sender, Eto.Forms.MouseEventArgs e) => false;
    public override bool OnMouseLeave(object? sender, Eto.Forms.MouseEventArgs e) => false;
    public override bool OnMouseDown(object? sender, Eto.Forms.MouseEventArgs e) => false;
    public override bool OnMouseUp(object? sender, Eto.Forms.MouseEventArgs e) => false;
}
