/*
 * Converts an Eto colour to a SkiaSharp SKColor through its 0-255 byte channels, keeping alpha.
 */
using Eto.Drawing;
using SkiaSharp;

namespace RadialMenu.Controls.Base.Rendering.Drawers
{
    public static class ColorExtensions
    {
        public static SKColor ToSKColor(this Color color) => 
            new(
                (byte)color.Rb, 
                (byte)color.Gb, 
                (byte)color.Bb, 
                (byte)color.Ab
            );
    }
}
