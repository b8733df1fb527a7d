/*
 * Base for drawers that paint one element on a Skia canvas. The order of calls is: set
 * ScreenScaleService, then the element and path builder, then InitializeContext to compute the
 * pixel centre, then Draw. GetPath passes the current context, scale service and element to the
 * path builder and returns its path, or null when no builder is set.
 */
using NLog;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.Utilities;
using SkiaSharp;

namespace RadialMenu.Controls.Base.Rendering.Drawers
{
    public abstract class DrawerBase<TElement> : IDrawer<TElement> where TElement : class
    {
        protected IScreenScaleService? _ScreenScaleService;
        protected Eto.Drawing.PointF Center;
        protected SKCanvas? RenderTarget;
        protected IPathBuilder? _PathBuilder;

        public TElement? Element { get; set; }
        object? IDrawer.Element { get => Element; set => Element = (TElement?)value; }
        public IDrawContext Context { get; private set; }
        public IScreenScaleService? ScreenScaleService
        {
            get => _ScreenScaleService;
            set => _ScreenScaleService = value;
        }

        protected DrawerBase() {}

        public virtual void InitializeContext(IDrawContext context)
        {
            this.Context = context;

            // The centre is the scaled context centre plus the scaled offset. For example, centre
            // (50,50) and offset (10,0) at scale 1.5 give (90,75). This throws if the scale
            // service is not yet set.
            this.Center = _ScreenScaleService!.ScalePoint(Context.Center);
            Center.X += _ScreenScaleService.ScaleValue(Context.CenterOffset.X);
            Center.Y += _ScreenScaleService.ScaleValue(Context.CenterOffset.Y);
        }
        
        /// <summary>
        /// The base only stores the canvas; derived drawers call it and then do the painting.
        /// </summary>
        public virtual bool Draw(SKCanvas renderTarget)
        {
            this.RenderTarget = renderTarget;

            return true;
        }
        
        public virtual SKPath? GetPath() 
        {
            if (_PathBuilder != null)
            {
                _PathBuilder.InitializeContext(Context, _ScreenScaleService);
                _PathBuilder.Element = Element;

                return _PathBuilder.BuildPath();
            }

            return null;
        }

        public void SetPathBuilder(IPathBuilder? pathBuilder)
        {
            _PathBuilder = pathBuilder;
        }
    }
}
