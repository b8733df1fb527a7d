/*
 * Carries the drawing origin, an offset from it and an optional Skia clip mask for one draw pass.
 * Disposing the context disposes the mask, so a mask assigned here is owned by the context.
 */
using System;
using Eto.Drawing;
using SkiaSharp;

namespace RadialMenu.Controls.Base.Rendering
{
    public class DrawContext : IDrawContext, IDisposable
    {
        public PointF Center { get; set; }
        public PointF CenterOffset { get; set; }
        public SKPath? Mask { get; set; }

        public DrawContext()
        {
            Center = new PointF(0, 0);
            CenterOffset = new PointF(0, 0);
            Mask = null;
        }
        
        public DrawContext(PointF center, PointF centerOffset)
        {
            Center = center;
            CenterOffset = centerOffset;
            Mask = null;
        }
        
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            Mask?.Dispose();
        }
    }
}
