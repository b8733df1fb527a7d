/*
 * The non-generic contract lets drawers for different element types share one collection. The
 * generic form narrows Element to the element type.
 */
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.Utilities;
using SkiaSharp;

namespace RadialMenu.Controls.Base.Rendering.Drawers
{
    public interface IDrawer
    {
        public object? Element { get; set; }
        public IDrawContext Context { get; }
        public IScreenScaleService? ScreenScaleService { get; set; }
        void InitializeContext(IDrawContext context);
        bool Draw(SKCanvas renderTarget);
        SKPath? GetPath();
        
        public void SetPathBuilder(IPathBuilder? pathBuilder);
    }
    
    public interface IDrawer<TElement> : IDrawer where TElement : class
    {
        new TElement? Element { get; set; }
    }
}
