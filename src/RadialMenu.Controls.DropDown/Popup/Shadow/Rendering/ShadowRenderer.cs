/*
 * Draws only the shadow for the popup shadow, because the normal render pass draws nothing.
 * DrawShadow fetches the model's mask path and blurs it using the settings' offset, sigma and
 * opacity. GetShadowPadding applies the same enable test, so padding is reserved only when a
 * shadow will actually be drawn.
 */
using NativeControl.Platform.Control;
using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.Rendering.Renderers;
using RadialMenu.Controls.Base.Rendering;
using RadialMenu.Controls.Base.Utilities;
using RadialMenu.Controls.DropDown.Popup.Shadow.Models;
using RadialMenu.Controls.DropDown.Popup.Shadow.Rendering.PathBuilders;
using SkiaSharp;
using System;

namespace RadialMenu.Controls.DropDown.Popup.Shadow.Rendering;

internal class ShadowRenderer(
    IScreenScaleService screenScaleService,
    IDrawerFactory<ShadowModel>? drawerFactory = null,
    IPathBuilderCacheService<ShadowModel>? pathBuilderService = null)
    : ControlRendererBase<ShadowModel, ShadowRenderData>(
        screenScaleService,
        drawerFactory,
        pathBuilderService)
{
    public override bool Animate(float elapsedMs, ShadowRenderData renderData) => true;

    public override bool Render(ShadowRenderData renderData, IDrawContext context, SKCanvas canvas) => false;

    public override bool DrawShadow(ShadowRenderData renderData, IDrawContext context, SKCanvas canvas)
    {
        var shadowSettings = renderData?.ShadowSettings;
        // Null, disabled or zero-opacity settings draw nothing, and so does a renderer built
        // without a path builder service.
        if (shadowSettings is not { Enabled: true, Opacity: > 0 } || PathBuilderService == null)
            return false;

        var shadowPath = PathBuilderService
            .GetPathBuilder(renderData!.Shadow, PathUsage.Mask, context, ScreenScaleService)
            ?.BuildPath();

        if (shadowPath == null)
            return false;

        float sigma = Math.Max(shadowSettings.SigmaX, shadowSettings.SigmaY);
        // One blur radius covers both axes, so SigmaX 4 and SigmaY 6 give sigma 6. Opacity becomes
        // the alpha of a black shadow colour.
        return DrawShadowFromPath(
            shadowPath,
            shadowSettings.OffsetX,
            shadowSettings.OffsetY,
            sigma,
            SKColors.Black.WithAlpha(shadowSettings.Opacity),
            canvas);
    }

    public override ShadowPadding GetShadowPadding(ShadowRenderData renderData, IDrawContext context)
    {
        var shadowSettings = renderData?.ShadowSettings;
        if (shadowSettings is not { Enabled: true, Opacity: > 0 })
            return ShadowPadding.Empty;

        // Padding uses the same larger sigma as drawing, so the reserved space matches the drawn
        // blur.
        float sigma = Math.Max(shadowSettings.SigmaX, shadowSettings.SigmaY);
        return BuildUniformShadowPadding(shadowSettings.OffsetX, shadowSettings.OffsetY, sigma);
    }

    protected override void PrepareMaskForElement(ShadowModel element, IDrawContext context)
    {
        // Shadow mask is just a simple rect with blur, no internal control logic.
    }
}
