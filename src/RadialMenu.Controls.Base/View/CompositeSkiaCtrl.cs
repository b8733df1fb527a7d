using Eto.Drawing;
using Eto.Forms;
using RadialMenu.Controls.Base.Utilities;
using RadialMenu.Controls.Base.ViewModel;
using SkiaSharp;

namespace RadialMenu.Controls.Base.View
{
    /// <summary>
    /// Eto control that paints a composite view model with SkiaSharp, at the screen scale, and forwards the mouse to it.
    /// </summary>
    public abstract class CompositeSkiaCtrl<TViewModel, TElement, TRenderData> : Drawable
        where TViewModel : CompositeBaseViewModel<TElement, TRenderData>
        where TElement : class
    {
        protected TViewModel _ViewModel;

        /// <summary>
        /// Paints the view model's shadow under its contents.
        /// </summary>
        public bool EnableShadowLayer { get; set; }

        /// <summary>
        /// Takes the mouse from a global hook rather than from the control's own events.
        /// </summary>
        public bool EnableGlobalMouseTracking { get; set; }

        protected CompositeSkiaCtrl(TViewModel viewModel)
        {
            _ViewModel = viewModel;
            Paint += _OnPaint;
            // This virtual call runs from the base constructor, before any derived constructor
            // body. Overrides can rely only on derived field initializers.
            InitMouseEvents();
        }

        /// <summary>
        /// Subscribes the mouse events that the control forwards to its view model (called once, at construction).
        /// </summary>
        protected virtual void InitMouseEvents() { }

        /// <summary>
        /// Animates the view model by the elapsed time and repaints when it changed; -1 rebuilds the snapshot and repaints.
        /// </summary>
        public bool Invalidate(float elapsedTimeMs)
        {
            // A return of false leaves the control as drawn. Only a change asks Eto for a repaint
            // through the parameterless Invalidate.
            bool changed = _ViewModel.Animate(elapsedTimeMs);
            if (changed)
            {
                Invalidate();
            }

            return changed;
        }

        private void _OnPaint(object? sender, PaintEventArgs e)
        {
            float scale = ScreenScaleService.Instance.CurrentScale;
            // The surface is sized in physical pixels. A 100x30 control at scale 1.5 gives a
            // 150x45 surface; the cast truncates fractions.
            var info = new SKImageInfo((int)(Width * scale), (int)(Height * scale));
            // A control that is not laid out yet, or has collapsed, has no pixels to paint, so
            // painting is skipped.
            if (info.Width <= 0 || info.Height <= 0)
            {
                return;
            }

            using var surface = SKSurface.Create(info);
            surface.Canvas.Clear(SKColors.Transparent);
            // The shadow is painted first so the contents cover it.
            if (EnableShadowLayer)
            {
                _ViewModel.RenderShadow(surface.Canvas);
            }

            _ViewModel.Render(surface.Canvas);

            using var image = surface.Snapshot();
            using var png = image.Encode(SKEncodedImageFormat.Png, 100);
            using var bitmap = new Bitmap(png.AsStream());
            // The scaled image is drawn back into the logical size, so on high-DPI screens each
            // device pixel gets one rendered pixel.
            e.Graphics.DrawImage(bitmap, new RectangleF(0, 0, Width, Height));
        }
    }
}
