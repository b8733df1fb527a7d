/*
 * Builds a Skia path for an element and a given usage and, as an IHitTestable, tests points
 * against it. The context and scale are supplied before building.
 */
using RadialMenu.Controls.Base.Utilities;
using SkiaSharp;

namespace RadialMenu.Controls.Base.Rendering.PathBuilders
{
    public interface IPathBuilder : IHitTestable
    {
        public PathUsage Usage { get; }
        object? Element { get; set; }

        void InitializeContext(IDrawContext? context, IScreenScaleService? screenScaleService);
        SKPath? BuildPath();
    }

    public interface IPathBuilder<TElement> : IPathBuilder where TElement : class
    {
        new TElement? Element { get; set; }
    }
}
