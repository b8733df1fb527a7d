using Eto.Forms;
using NativeControl.Platform.Control;
using RadialMenu.Controls.Base.Rendering;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.Rendering.Renderers;
using RadialMenu.Controls.Base.Utilities;
using SkiaSharp;

namespace RadialMenu.Controls.Base.ViewModel
{
    /// <summary>
    /// View model of a control made of several elements: it owns their path builders, the renderer and the draw context,
    /// and takes the control's mouse events. Path builders asked for without a context or scale service get its own.
    /// </summary>
    public abstract class CompositeBaseViewModel<TElement, TRenderData> : IPathBuilderCacheService<TElement> where TElement : class
    {
        /// <summary>
        /// GetPathBuilder and GetHitTestable share this cache, which is built from the factory
        /// given by the derived class.
        /// </summary>
        private readonly PathBuilderCacheService<TElement> _PathBuilderCache;

        /// <summary>
        /// Derived constructors must assign this before Animate, Render or the shadow calls run.
        /// </summary>
        protected IControlRenderer<TElement, TRenderData> _Renderer = null!;
        /// <summary>
        /// Derived classes pass this to their renderer in the constructor, so any replacement must
        /// happen before that.
        /// </summary>
        protected IScreenScaleService _ScreenScaleService = ScreenScaleService.Instance;
        protected IDrawContext _DrawContext = new DrawContext();

        /// <summary>
        /// This holds default until a derived class assigns it. The base render calls pass whatever
        /// was assigned last.
        /// </summary>
        public TRenderData RenderData { get; protected set; } = default!;

        public bool MouseCaptureModeEnabled { get; set; }

        protected CompositeBaseViewModel(IPathBuilderFactory<TElement> pathBuilderFactory)
        {
            _PathBuilderCache = new PathBuilderCacheService<TElement>(pathBuilderFactory);
        }

        /// <summary>
        /// A null context or scale service falls back to this view model's own, so callers outside
        /// rendering get the same paths as drawing.
        /// </summary>
        public IPathBuilder GetPathBuilder(TElement element, PathUsage usage, IDrawContext? context = null, IScreenScaleService? scaleService = null) =>
            _PathBuilderCache.GetPathBuilder(element, usage, context ?? _DrawContext, scaleService ?? _ScreenScaleService);

        public IHitTestable GetHitTestable(TElement element, IDrawContext? context = null, IScreenScaleService? scaleService = null) =>
            _PathBuilderCache.GetHitTestable(element, context ?? _DrawContext, scaleService ?? _ScreenScaleService);

        /// <summary>
        /// Advances the animations by the elapsed time (-1 rebuilds the animation snapshot); true when a repaint is needed.
        /// </summary>
        public abstract bool Animate(float elapsedTime);

        /// <summary>
        /// This draws from RenderData as it stands. Overrides that rebuild RenderData must do so
        /// before calling this.
        /// </summary>
        public virtual bool Render(SKCanvas canvas) => _Renderer.Render(RenderData, _DrawContext, canvas);

        public virtual bool RenderShadow(SKCanvas canvas) => _Renderer.DrawShadow(RenderData, _DrawContext, canvas);

        public virtual ShadowPadding GetShadowPadding() => _Renderer.GetShadowPadding(RenderData, _DrawContext);

        /// <summary>
        /// Each handler returns a bool that the derived class sets. The list view model returns
        /// true when hover or selection state changed.
        /// </summary>
        public abstract bool OnMouseEnter(object? sender, MouseEventArgs e);
        public abstract bool OnMouseMove(object? sender, MouseEventArgs e);
        public abstract bool OnMouseLeave(object? sender, MouseEventArgs e);
        public abstract bool OnMouseDown(object? sender, MouseEventArgs e);
        public abstract bool OnMouseUp(object? sender, MouseEventArgs e);
    }
}
