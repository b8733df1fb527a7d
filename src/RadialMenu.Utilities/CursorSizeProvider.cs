/*
 * Returns the current macOS cursor image size, falling back to the arrow cursor, with fractional
 * dimensions truncated to integers.
 */
using Eto.Drawing;
using CoreGraphics;
using AppKit;

namespace RadialMenu.Utilities;

public static class CursorSizeProvider
{
    public static Size GetSize()
    {
        // Implementation for macOS to get cursor size
        var nscursor = NSCursor.CurrentSystemCursor ?? NSCursor.ArrowCursor;
        var imageSize = nscursor.Image.Size;
        return new Size((int)imageSize.Width, (int)imageSize.Height);
    }
}
