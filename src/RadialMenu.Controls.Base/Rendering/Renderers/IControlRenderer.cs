/*
 * Contract a composite view model renders through: it hands its render data and draw context to
 * Animate, Render, DrawShadow and GetShadowPadding, and the Skia control draws the shadow layer
 * before the contents.
 */
using NativeControl.Platform.Control;
using RadialMenu.Controls.Base.Utilities;
using SkiaSharp;

namespace RadialMenu.Controls.Base.Rendering.Renderers
{
    /// <summary>
    /// Animates and renders a control's elements from its render data.
    /// </summary>
    public interface IControlRenderer<TElement, TRenderData> where TElement : class
    {
        bool Animate(float elapsedMs, TRenderData renderData);
        bool Render(TRenderData renderData, IDrawContext context, SKCanvas canvas);
        void SetScreenScale(IScreenScaleService service);
        bool DrawShadow(TRenderData renderData, IDrawContext context, SKCanvas canvas);
        ShadowPadding GetShadowPadding(TRenderData renderData, IDrawContext context);
    }
}
