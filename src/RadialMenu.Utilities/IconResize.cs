using System;
using System.Collections.Generic;

using RadialMenu.Utilities.Loggers;

using Eto.Drawing;

namespace RadialMenu.Utilities;

public static class IconResize
{
    /// <summary>
    /// Resizes an icon to the specified target size.
    /// Preserves all original frames and frame scales, resizing each frame's pixel dimensions.
    /// The final frames have scales that are the same as the original scale.
    /// Used to adjust the icon to the cursor to match the current macOS cursor size.
    /// </summary>
    /// <param name="originalIcon">The original Eto.Drawing Icon to resize.</param>
    /// <param name="targetSize">The cursor size to base the target on.</param>
    /// <param name="screenScale">The current screen scale; each frame's own scale is used for the pixel size.</param>
    /// <returns>An Eto Icon with all frames resized to match the target cursor size (in pixels).</returns>
    public static Icon? ResizeToTargetSize(Icon? originalIcon, Size targetSize, float screenScale = 0.0f)
    {
        if (originalIcon == null)
        {
            return null;
        }

        try
        {
            var resizedFrames = new List<IconFrame>();

            foreach (var frame in originalIcon.Frames)
            {
                // Each frame keeps its own scale, with 1 if non-positive, and gets pixels of
                // targetSize times that scale.
                var resizedBitmap = _ResizeFrame(frame, targetSize, screenScale);
                var resizedFrame = new IconFrame(
                    frame.Scale > 0.0f ? frame.Scale : 1.0f,
                    resizedBitmap
                );
                resizedFrames.Add(resizedFrame);
            }

            return new Icon(resizedFrames.ToArray());
        }
        catch (Exception ex)
        {
            LoggersManager.GetLogger(LoggerType.APP_LOG).Error("Error resizing icon: " + ex.Message);
            // On failure the original icon comes back unchanged, so callers still get a usable
            // icon rather than null.
            return originalIcon;
        }
    }
    
    private static Bitmap _ResizeFrame(IconFrame frame, Size targetSize, float screenScale)
    {
        var originalBitmap = frame.Bitmap;
        var frameScale = frame.Scale > 0.0f ? frame.Scale : 1.0f;
        // Example: a 24 x 32 target at frame scale 2 gives 48 x 64 pixels. Rounding, then a floor
        // of 1, keeps a zero or tiny target drawable.
        var frameTargetWidth = (float)Math.Max(1, (int)Math.Round(targetSize.Width * frameScale));
        var frameTargetHeight = (float)Math.Max(1, (int)Math.Round(targetSize.Height * frameScale));
        var frameTargetSize = new SizeF(frameTargetWidth, frameTargetHeight);
        var frameTargetPixelSize = new Size(frameTargetSize);

        using var resizedBitmap = new Bitmap(frameTargetPixelSize, PixelFormat.Format32bppRgba);
        using (var graphics = new Graphics(resizedBitmap))
        {
            graphics.ImageInterpolation = ImageInterpolation.High;
            // A half-pixel offset aligns pixel centres when the bitmap is drawn scaled.
            graphics.PixelOffsetMode = PixelOffsetMode.Half;
            graphics.DrawImage(originalBitmap, new RectangleF(0, 0, frameTargetPixelSize.Width, frameTargetPixelSize.Height));
        }

        // A new bitmap is built from the drawn one, because the drawn one is disposed by its using
        // when this returns.
        return new Bitmap(resizedBitmap);
    }
}
