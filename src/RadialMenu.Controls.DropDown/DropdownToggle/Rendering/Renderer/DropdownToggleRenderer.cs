using NativeControl.Platform.Control;
using RadialMenu.Controls.Base.Rendering;
using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.Rendering.Renderers;
using RadialMenu.Controls.Base.Utilities;
using RadialMenu.Controls.DropDown.DropdownToggle.Models;
using SkiaSharp;

using System;

namespace RadialMenu.Controls.DropDown.DropdownToggle.Rendering.Renderer
{
    /// <summary>
    /// Provides rendering capabilities for a dropdown toggle (DropdownToggleElement) using the data-driven pattern.
    /// 
    /// This renderer:
    /// - Renders the toggle through its drawer (background, border, text and arrow)
    /// - Draws a shadow effect from the element's path
    /// - Supports animation of the toggle via the Animate method
    /// </summary>
    /// <param name="screenScaleService">Provides screen scale for HiDPI display handling</param>
    /// <param name="drawerFactory">Factory to create the appropriate drawer for this element</param>
    /// <param name="pathBuilderService">Service for building paths for hit testing and masks</param>
    internal class DropdownToggleRenderer(
        IScreenScaleService screenScaleService,
        IDrawerFactory<DropdownToggleElement> drawerFactory,
        IPathBuilderCacheService<DropdownToggleElement> pathBuilderService)
        : ControlRendererBase<DropdownToggleElement, DropdownToggleRenderData>(screenScaleService, drawerFactory, pathBuilderService)
    {
        /// <inheritdoc/>
        public override bool Animate(float elapsedMs, DropdownToggleRenderData renderData)
        {
            // -1 is a sentinel. It skips the controller update, forces a snapshot rebuild and
            // reports a change. The short-circuit keeps -1 away from Update.
            var hasUpdate = elapsedMs != -1 && renderData.Toggle.ComponentAnimationController.Update(elapsedMs);
            if (hasUpdate || elapsedMs == -1)
            {
                // The snapshot is rebuilt only when something changed, so unchanged ticks keep the
                // last one.
                renderData.Toggle.UpdateAnimationSnapshot();
            }
            return hasUpdate || elapsedMs == -1;
        }

        /// <inheritdoc/>
        public override bool Render(DropdownToggleRenderData renderData, IDrawContext context, SKCanvas canvas)
        {
            DrawElement(renderData.Toggle, context, canvas);
            return true;
        }

        /// <inheritdoc/>
        public override bool DrawShadow(
            DropdownToggleRenderData renderData,
            IDrawContext context,
            SKCanvas canvas)
        {
            var shadowSettings = renderData?.ShadowSettings;
            // A missing, disabled or fully transparent shadow, or a missing path service, draws
            // nothing and returns false.
            if (shadowSettings is null || !shadowSettings.Enabled || shadowSettings.Opacity == 0 || PathBuilderService is null)
            {
                return false;
            }

            // The toggle's drawing path is reused as the shadow shape, so the shadow follows its
            // rounded corners.
            var path = PathBuilderService.GetPathBuilder(renderData.Toggle, PathUsage.Drawing, context, ScreenScaleService)?.BuildPath();
            if (path is null)
            {
                return false;
            }

            // One blur sigma is used for both axes: the larger of the two. For example, sigmas of
            // 3 and 5 give 5.
            float blurSigma = Math.Max(shadowSettings.SigmaX, shadowSettings.SigmaY);
            // Opacity becomes the alpha of black.
            return DrawShadowFromPath(path, shadowSettings.OffsetX, shadowSettings.OffsetY, blurSigma,
                SKColors.Black.WithAlpha(shadowSettings.Opacity), canvas);
        }

        /// <inheritdoc/>
        public override ShadowPadding GetShadowPadding(DropdownToggleRenderData renderData, IDrawContext context)
        {
            var shadowSettings = renderData?.ShadowSettings;
            // These are the same checks as DrawShadow apart from the path service, so a
            // switched-off shadow reserves no space.
            if (shadowSettings is null || !shadowSettings.Enabled || shadowSettings.Opacity == 0)
            {
                return ShadowPadding.Empty;
            }

            float blurSigma = Math.Max(shadowSettings.SigmaX, shadowSettings.SigmaY);
            return BuildUniformShadowPadding(shadowSettings.OffsetX, shadowSettings.OffsetY, blurSigma);
        }

        /// <inheritdoc/>
        protected override void PrepareMaskForElement(DropdownToggleElement element, IDrawContext context)
        {
        }
    }
}
