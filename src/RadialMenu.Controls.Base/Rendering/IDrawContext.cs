/*
 * Shared contract for a drawing origin, its offset and an optional clip mask.
 */
using Eto.Drawing;
using SkiaSharp;

namespace RadialMenu.Controls.Base.Rendering
{
    public interface IDrawContext
    {
        PointF Center { get; set; }
        PointF CenterOffset { get; set; }
        SKPath? Mask { get; set; }
    }
}
