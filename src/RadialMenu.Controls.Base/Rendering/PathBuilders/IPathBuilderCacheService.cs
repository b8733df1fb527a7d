/*
 * Hands out path builders per element and usage, already given a context and scale; GetHitTestable
 * returns the hit-testing one.
 */
using RadialMenu.Controls.Base.Utilities;

namespace RadialMenu.Controls.Base.Rendering.PathBuilders
{
    public interface IPathBuilderCacheService<TElement> where TElement : class
    {
        public IPathBuilder GetPathBuilder(TElement element, PathUsage usage, IDrawContext? context = null, IScreenScaleService? scaleService = null);
        public IHitTestable GetHitTestable(TElement element, IDrawContext? context = null, IScreenScaleService? scaleService = null);
    }
}
