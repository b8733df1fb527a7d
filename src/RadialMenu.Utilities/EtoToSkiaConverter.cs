using System;
using System.IO;
using System.Linq;

using Eto.Drawing;

using SkiaSharp;

namespace RadialMenu.Utilities;

/// <summary>
/// Converts by round-tripping through PNG in memory. Each call returns a new SKBitmap, or null on
/// any failure.
/// </summary>
public static class EtoToSkiaConverter
{
    /// <summary>
    /// Converts an Eto.Drawing Icon or Bitmap to an SKBitmap
    /// </summary>
    /// <param name="etoImage">Eto.Drawing Image containing image data</param>
    /// <param name="targetWidth">Width to resize to (0 = no resize)</param>
    /// <param name="targetHeight">Height to resize to (0 = no resize)</param>
    /// <param name="screenScale">The current screen device pixel ratio</param>
    /// <returns>SKBitmap representation of the image or null if conversion fails</returns>
    public static SKBitmap? ConvertToSkBitmap(Image? etoImage, int targetWidth = 0, int targetHeight = 0, float screenScale = 1.0f)
    {
        if (etoImage == null)
        {
            return null;
        }
        
        // Check the type and convert appropriately
        switch (etoImage)
        {
            case Icon icon:
                return ConvertIconToSkBitmap(icon, targetWidth, targetHeight, screenScale);
                
            case Bitmap bitmap:
                return ConvertBitmapToSkBitmap(bitmap, targetWidth, targetHeight, screenScale);
                
            default:
                // For other Image types, we don't have a generic conversion method
                return null;
        }
    }
    
    private static SKBitmap? ConvertBitmapToSkBitmap(Bitmap etoBitmap, int targetWidth = 0, int targetHeight = 0, float screenScale = 1.0f)
    {
        if (etoBitmap == null)
        {
            return null;
        }

        try
        {
            using var memoryStream = new MemoryStream();
            etoBitmap.Save(memoryStream, ImageFormat.Png);
            // Rewind before decoding, because Save leaves the position at the end.
            memoryStream.Position = 0;

            var skBitmap = SKBitmap.Decode(memoryStream);

            // Decode returns null for data it cannot read.
            if (skBitmap == null)
            {
                return null;
            }

            // If target dimensions are provided, resize the bitmap
            if (targetWidth > 0 && targetHeight > 0)
            {
                // The target is in logical units, e.g. 24 x 24 at scale 2 gives 48 x 48 pixels. A
                // non-positive scale counts as 1, and the product is truncated. A zero or negative
                // target width or height skips resizing.
                var actualScale = screenScale > 0 ? screenScale : 1.0f;
                var actualTargetWidth = (int)(targetWidth * actualScale);
                var actualTargetHeight = (int)(targetHeight * actualScale);

                if (skBitmap.Width != actualTargetWidth || skBitmap.Height != actualTargetHeight)
                {
                    var resizeInfo = new SKImageInfo(
                        actualTargetWidth,
                        actualTargetHeight,
                        skBitmap.ColorType,
                        skBitmap.AlphaType);

                    var resizedBitmap = skBitmap.Resize(resizeInfo, SKFilterQuality.High);
                    // The decoded bitmap is disposed once the resized one exists, so only one
                    // bitmap reaches the caller.
                    skBitmap.Dispose();

                    return resizedBitmap;
                }
            }

            return skBitmap;
        }
        catch (Exception)
        {
            // Any exception, including from Save or Decode, becomes null instead of propagating.
            return null;
        }
    }

    public static SKBitmap? ConvertIconToSkBitmap(Icon icon, int targetWidth = 0, int targetHeight = 0, float screenScale = 1.0f)
    {
        if (icon == null)
        {
            return null;
        }

        try
        {
            // Select the frame closest to the current screen scale to preserve Retina fidelity.
            var frame = icon.Frames
                .OrderBy(f => Math.Abs(f.Scale - screenScale))
                .First();
            // This is the frame nearest the screen scale. On a tie OrderBy keeps the earlier
            // frame. An icon with no frames throws in First, which the catch turns into null.
            var bitmap = frame.Bitmap;

            using var memoryStream = new MemoryStream();
            bitmap.Save(memoryStream, ImageFormat.Png);
            memoryStream.Position = 0;

            var skBitmap = SKBitmap.Decode(memoryStream);

            if (skBitmap == null)
            {
                return null;
            }

            // If target dimensions are provided, resize the bitmap
            if (targetWidth > 0 && targetHeight > 0)
            {
                var actualScale = screenScale > 0 ? screenScale : 1.0f;
                var actualTargetWidth = (int)(targetWidth * actualScale);
                var actualTargetHeight = (int)(targetHeight * actualScale);

                if (skBitmap.Width != actualTargetWidth || skBitmap.Height != actualTargetHeight)
                {
                    var resizeInfo = new SKImageInfo(
                        actualTargetWidth,
                        actualTargetHeight,
                        skBitmap.ColorType,
                        skBitmap.AlphaType);

                    var resizedBitmap = skBitmap.Resize(resizeInfo, SKFilterQuality.High);
                    skBitmap.Dispose();

                    return resizedBitmap;
                }
            }

            return skBitmap;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
