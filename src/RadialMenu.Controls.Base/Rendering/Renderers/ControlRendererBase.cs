using System;
using System.Collections.Generic;
using NativeControl.Platform.Control;
using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.Utilities;
using SkiaSharp;

namespace RadialMenu.Controls.Base.Rendering.Renderers
{
    /// <summary>
    /// Base class for control renderers that handles common rendering functionality.
    /// </summary>
    /// <typeparam name="TElement">The type of element being rendered</typeparam>
    /// <typeparam name="TRenderData">The type of render data for the control</typeparam>
    public abstract class ControlRendererBase<TElement, TRenderData> : IControlRenderer<TElement, TRenderData> where TElement : class
    {
        /// <summary>
        /// Gets or sets the drawer factory for creating element-specific drawers.
        /// </summary>
        protected IDrawerFactory<TElement>? DrawerFactory { get; set; }
        
        /// <summary>
        /// Gets or sets the path builder cache service for creating element paths.
        /// </summary>
        protected IPathBuilderCacheService<TElement>? PathBuilderService { get; set; }
        
        /// <summary>
        /// Gets or sets the screen scale service.
        /// </summary>
        protected IScreenScaleService? ScreenScaleService { get; set; }
        
        /// <summary>
        /// Cache of drawers by type
        /// </summary>
        // ReSharper disable once InconsistentNaming
        protected Dictionary<Type, IDrawer> DrawerCache { get; } = new();
        
        /// <summary>
        /// Cache of mask drawers by type
        /// </summary>
        // ReSharper disable once InconsistentNaming
        protected Dictionary<Type, IDrawer> MaskDrawerCache { get; } = new();

        /// <summary>
        /// Initializes a new instance of the ControlRendererBase class.
        /// </summary>
        /// <param name="screenScaleService">The screen scale service to use</param>
        /// <param name="drawerFactory">The drawer factory to use</param>
        /// <param name="pathBuilderService">The path builder cache service to use</param>
        protected ControlRendererBase(IScreenScaleService screenScaleService, IDrawerFactory<TElement> drawerFactory, IPathBuilderCacheService<TElement> pathBuilderService)
        {
            DrawerFactory = drawerFactory;
            ScreenScaleService = screenScaleService;
            PathBuilderService = pathBuilderService;
        }

        /// <summary>
        /// Prepares the mask used when drawing the given element.
        /// </summary>
        /// <param name="element">The element to prepare the mask for</param>
        /// <param name="context">The draw context to prepare the mask in</param>
        protected abstract void PrepareMaskForElement(TElement element, IDrawContext context);

        /// <summary>
        /// Updates any time-based animations for the renderer.
        /// </summary>
        /// <param name="elapsedMs">Time elapsed in milliseconds</param>
        /// <param name="renderData">Current render data state</param>
        /// <returns>True if a redraw is needed, false otherwise</returns>
        public abstract bool Animate(float elapsedMs, TRenderData renderData);

        /// <summary>
        /// Performs the actual rendering of the control using the provided render data and graphics context.
        /// </summary>
        /// <param name="renderData">The data containing the rendering state and configuration</param>
        /// <param name="context">The draw context containing transformations</param>
        /// <param name="canvas">The SKCanvas to render on</param>
        /// <returns>True if rendering was successful, false otherwise</returns>
        public abstract bool Render(TRenderData renderData, IDrawContext context, SKCanvas canvas);

        /// <summary>
        /// Gets or creates a drawer for the given element.
        /// </summary>
        /// <param name="element">The element to get a drawer for</param>
        /// <returns>The drawer instance</returns>
        protected virtual IDrawer? GetOrCreateDrawer(TElement? element, bool forMask = false) 
        {
            // A missing element or factory yields no drawer rather than an exception.
            if (element == null || DrawerFactory == null)
            {
                return null;
            }

            IDrawer? drawer;
            // Drawers are cached by the element's runtime type. One drawer instance serves every
            // element of that type and holds only the element it was last given.
            Dictionary<Type, IDrawer> cache = forMask ? MaskDrawerCache : DrawerCache;
            
            // Try to get cached drawer
            if (cache.TryGetValue(element.GetType(), out var cachedDrawer))
            {
                // Element and scale service are reassigned on each lookup, because the cached
                // drawer may last have served another element.
                cachedDrawer.Element = element;
                cachedDrawer.ScreenScaleService = ScreenScaleService;
                drawer = cachedDrawer;
            }
            else
            {
                // Create new drawer
                drawer = DrawerFactory.GetDrawer(element);
                if (drawer != null)
                {
                    drawer.Element = element;
                    drawer.ScreenScaleService = ScreenScaleService;
                    cache[element.GetType()] = drawer;
                }
            }
            
            return drawer;
        }

        /// <summary>
        /// Draws a single element using its specific drawer.
        /// </summary>
        /// <param name="element">The element to draw</param>
        /// <param name="context">The draw context containing transformations</param>
        /// <param name="canvas">The SKCanvas to draw on</param>
        protected virtual void DrawElement(TElement? element, IDrawContext context, SKCanvas? canvas)
        {
            if (element == null || canvas == null)
            {
                return;
            }

            IDrawer? elementDrawer = GetOrCreateDrawer(element);
            
            if (elementDrawer == null)
            {
                return;
            }

            // Get and set path builder
            var pathBuilder = PathBuilderService?.GetPathBuilder(element, PathUsage.Shape);
            
            // Path builder and context must be set before Draw, which uses them.
            elementDrawer.SetPathBuilder(pathBuilder);
            
            elementDrawer.InitializeContext(context);

            // Let the drawer handle all the drawing logic
            elementDrawer.Draw(canvas);
        }

        /// <summary>
        /// Applies common transformations to the canvas.
        /// </summary>
        /// <param name="canvas">The canvas to transform</param>
        /// <param name="translateX">X translation</param>
        /// <param name="translateY">Y translation</param>
        /// <param name="rotation">Rotation in radians</param>
        /// <param name="scaleX">X scale factor</param>
        /// <param name="scaleY">Y scale factor</param>
        protected virtual void ApplyTransforms(SKCanvas? canvas, 
            float translateX, float translateY, 
            float rotation = 0f, float scaleX = 1f, float scaleY = 1f)
        {
            if (canvas == null)
            {
                return;
            }

            // Save runs even when no transform applies. Each call must be paired with
            // RestoreTransforms, or the canvas save stack drifts.
            canvas.Save();

            // Order matters: translate, then rotate about the new origin, then scale in the
            // rotated axes.
            if (translateX != 0 || translateY != 0)
            {
                canvas.Translate(translateX, translateY);
            }

            if (rotation != 0)
            {
                canvas.RotateRadians(rotation);
            }

            if (scaleX != 1f || scaleY != 1f)
            {
                canvas.Scale(scaleX, scaleY);
            }
        }

        /// <summary>
        /// Restores canvas state to the saved state.
        /// </summary>
        /// <param name="canvas">The canvas to restore</param>
        protected virtual void RestoreTransforms(SKCanvas? canvas)
        {
            canvas?.Restore();
        }

        /// <summary>
        /// Clears the cached drawers.
        /// </summary>
        protected virtual void ClearDrawerCache()
        {
            DrawerCache.Clear();
            MaskDrawerCache.Clear();
        }

        public virtual void SetScreenScale(IScreenScaleService service) => ScreenScaleService = service;
        
        public virtual bool DrawShadow(TRenderData renderData, IDrawContext context, SKCanvas canvas)
        {
            return false;
        }

        public virtual ShadowPadding GetShadowPadding(TRenderData renderData, IDrawContext context)
        {
            return ShadowPadding.Empty;
        }

        /// <summary>
        /// Offsets and blur are logical units and are multiplied by the screen scale, which is 1
        /// when no service is set. Returns false when there is no path or canvas.
        /// </summary>
        protected bool DrawShadowFromPath(SKPath? contentPath, float offsetX, float offsetY, float blur, SKColor color, SKCanvas? canvas)
        {
            if (contentPath == null || canvas == null)
            {
                return false;
            }

            float padding = ComputeShadowPadding(offsetX, offsetY, blur);

            float scale = ScreenScaleService?.CurrentScale ?? 1f;
            
            using SKPath paddedContentPath = new SKPath(contentPath);
            // Shifts the path by the shadow padding in pixels, so the shadow is drawn at the same
            // padding offset.
            paddedContentPath.Transform(SKMatrix.CreateTranslation(
                padding * scale,
                padding * scale
            ));
            
            canvas.Save();
            // The Difference clip leaves the shape's own area untouched, so the shadow shows only
            // outside it.
            canvas.ClipPath(paddedContentPath, SKClipOperation.Difference, antialias: true);

            // CreateDropShadowOnly paints the shadow without the path's fill.
            using (SKPaint shadowPaint = new SKPaint
            {
                       IsAntialias = true,
                       FilterQuality = SKFilterQuality.High,
                       ImageFilter = SKImageFilter.CreateDropShadowOnly(
                offsetX * scale, 
                offsetY * scale, 
                blur * scale, 
                blur * scale, 
                color)
                   }
            )
            {
                canvas.DrawPath(paddedContentPath, shadowPaint);
            }

            // Drops the clip so later drawing is not limited by it.
            canvas.Restore();

            return true;
        }

        /// <summary>
        /// The largest extent either way, e.g. offsets (4, 6) and blur 5 give max(14, 16) = 16.
        /// </summary>
        protected float ComputeShadowPadding(float offsetX, float offsetY, float blur)
        {
            float dx = Math.Abs(offsetX) + blur * 2;
            float dy = Math.Abs(offsetY) + blur * 2;
            return Math.Max(dx, dy);
        }

        protected ShadowPadding BuildUniformShadowPadding(float offsetX, float offsetY, float blur)
        {
            return ShadowPadding.Uniform(ComputeShadowPadding(offsetX, offsetY, blur));
        }
    }
}
