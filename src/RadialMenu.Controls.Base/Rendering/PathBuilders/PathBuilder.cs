/*
 * Base path builder that caches its last path. BuildPath asks the subclass for a cache key and
 * calls BuildPathCore only when no path exists yet or the key differs from the last one, disposing
 * the old path first. The returned path stays owned by the builder and may be returned again.
 */
using SkiaSharp;
using System;
using RadialMenu.Controls.Base.Utilities;

namespace RadialMenu.Controls.Base.Rendering.PathBuilders
{
    public abstract class PathBuilder<TElement> : IPathBuilder<TElement> where TElement : class 
    {
        public PathUsage Usage { get; }
        object? IPathBuilder.Element 
        { 
            get => Element;
            // Assigning an element of another type throws InvalidCastException.
            set { Element = (TElement)value!; }
        }
        public TElement? Element { get; set; } = default!;

        protected IDrawContext? Context;
        protected IScreenScaleService? ScaleService;
        
        protected SKPath? CachedPath;
        private object? _lastCacheKey;

        public PathBuilder(PathUsage usage) 
        {
            Usage = usage;
        }

        public virtual void InitializeContext(IDrawContext? context, IScreenScaleService? screenScaleService)
        {
            Context = context;
            ScaleService = screenScaleService;
        }

        public SKPath? BuildPath()
        {
            object newCacheKey = ComputeCacheKey();

            // Keys are compared with Equals, so a key type without value equality never matches,
            // and the path is rebuilt on every call.
            if (CachedPath != null && newCacheKey.Equals(_lastCacheKey))
                return CachedPath;
            
            CachedPath?.Dispose();
            CachedPath = BuildPathCore();
            
            _lastCacheKey = newCacheKey;
            
            return CachedPath;
        }

        public virtual bool ContainsPoint(float x, float y)
        {
            SKPath? path = BuildPath();

            if (path == null)
            {
                throw new Exception("Path is null");
            }
            
            // The point is shifted by the centre and offset in logical units, then scaled to
            // pixels. For example, x 5, centre 100, offset 0 and scale 2 give pixel 210. Context
            // and ScaleService must already be set.
            int pixelX = (int)((x + Context!.Center.X + Context.CenterOffset.X) * ScaleService!.CurrentScale);
            int pixelY = (int)((y + Context.Center.Y + Context.CenterOffset.Y) * ScaleService.CurrentScale);
            
            return path.Contains(pixelX, pixelY);
        }
        
        protected abstract object ComputeCacheKey();
        protected abstract SKPath? BuildPathCore();
    }
}
