/*
 * Keeps one path builder per element and usage. The factory creates it on the first request, and
 * it is reused afterwards, so each builder's path cache lasts between frames. Builders sit in a
 * ConditionalWeakTable per usage, so an entry goes away once its element is no longer referenced
 * elsewhere. Each request rebinds the element and reapplies the given context and scale service.
 */
using System;
using System.Collections.Generic;
using RadialMenu.Controls.Base.Utilities;
using System.Runtime.CompilerServices;

namespace RadialMenu.Controls.Base.Rendering.PathBuilders
{
    public class PathBuilderCacheService<TElement> : IPathBuilderCacheService<TElement> where TElement : class
    {
        protected Dictionary<PathUsage, ConditionalWeakTable<TElement, IPathBuilder>> PathBuilderCache = null!;
        // ReSharper disable once InconsistentNaming
        protected IPathBuilderFactory<TElement> PathBuilderFactory = null!;

        public PathBuilderCacheService(IPathBuilderFactory<TElement> factory)
        {
            PathBuilderFactory = factory;
            PathBuilderCache = new();
        }
        
        public IHitTestable GetHitTestable(TElement? element, IDrawContext? context = null, IScreenScaleService? scaleService = null) 
        {
            return _GetPathBuilder(element, PathUsage.HitTest, context, scaleService);
        }

        public IPathBuilder GetPathBuilder(TElement? element, PathUsage usage, IDrawContext? context = null, IScreenScaleService? scaleService = null) 
        {
            return _GetPathBuilder(element, usage, context, scaleService);
        }

        protected IPathBuilder _GetPathBuilder(TElement? element, PathUsage usage, IDrawContext? context, IScreenScaleService? scaleService)
        {
            if (element == null)
            {
                throw new Exception("Element can not be null for PathBuilder");
            }
            
            ConditionalWeakTable<TElement, IPathBuilder>? builders;
            // The table for a usage is created on the first request for that usage.
            PathBuilderCache.TryGetValue(usage, out builders);
                
            if (builders == null)
            {
                builders = new();

                PathBuilderCache.Add(usage, builders);
            }
            
            // The factory runs only when the element has no entry yet; if it returns null, the
            // exception below is thrown.
            IPathBuilder? pathBuilder = builders.GetValue(element, e => PathBuilderFactory.GetBuilder(e, usage));

            if (pathBuilder != null)
            {
                pathBuilder.Element = element;
                // The context is overwritten on every call, even with null, so a request without a
                // context clears the one set earlier.
                pathBuilder.InitializeContext(context, scaleService);
            }
            else
            {
                throw new Exception($"Builder for Element={element.GetType()} doesn't exist");
            }

            return pathBuilder;
        }
    }
}
