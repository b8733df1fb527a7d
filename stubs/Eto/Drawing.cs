// Stand-in for Eto.Drawing (Eto is not served here): the colours, geometry values and images this code uses.
// Value types do real arithmetic; Bitmap, Icon, IconFrame and Graphics hand the pixel work to SkiaSharp.
using System.Globalization;
using SkiaSharp;

namespace Eto.Drawing;

/// <summary>RGBA colour with 0..1 float channels.</summary>
public readonly record struct Color(float R, float G, float B, float A)
{
    public int Rb => (int)(R * 255);
    public int Gb => (int)(G * 255);
    public int Bb => (int)(B * 255);
    public int Ab => (int)(A * 255);

    public static Color FromArgb(int red, int green, int blue, int alpha = 255) =>
        new(red / 255f, green / 255f, blue / 255f, alpha / 255f);

    public static Color FromArgb(int argb) =>
        FromArgb((argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF, (argb >> 24) & 0xFF);

    public int ToArgb() => (Ab << 24) | (Rb << 16) | (Gb << 8) | Bb;

    /// <summary>Parses <c>rgba(r, g, b, a)</c> (a from 0 to 1), <c>#AARRGGBB</c> or <c>#RRGGBB</c>.</summary>
    public static Color Parse(string value)
    {
        var s = value.Trim();
        if (s.StartsWith("rgba(", StringComparison.OrdinalIgnoreCase) && s.EndsWith(')'))
        {
            var p = s[5..^1].Split(',').Select(x => float.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
            if (p.Length == 4)
                return new(p[0] / 255f, p[1] / 255f, p[2] / 255f, p[3]);
        }
        else if (s.StartsWith('#') && (s.Length == 7 || s.Length == 9))
        {
            var argb = Convert.ToUInt32(s[1..], 16);
            return FromArgb((int)(s.Length == 7 ? 0xFF000000 | argb : argb));
        }
        throw new FormatException("Cannot parse colour: " + value);
    }
}

public static class Colors
{
    public static Color Black => Color.FromArgb(0, 0, 0);
    public static Color White => Color.FromArgb(255, 255, 255);
}

public record struct Point(int X, int Y);

public record struct PointF(float X, float Y);

public record struct Size(int Width, int Height)
{
    public Size(SizeF size) : this((int)size.Width, (int)size.Height) { }
}

public record struct SizeF(float Width, float Height);

public record struct RectangleF(float X, float Y, float Width, float Height)
{
    public bool Contains(PointF p) => p.X >= X && p.Y >= Y && p.X < X + Width && p.Y < Y + Height;
}

public enum ImageFormat { Png }

public enum PixelFormat { Format32bppRgba }

public enum ImageInterpolation { High }

public enum PixelOffsetMode { Half }

public abstract class Image : IDisposable
{
    /// <summary>The pixels that are drawn when this image is drawn.</summary>
    internal abstract SKBitmap Pixels { get; }

    public virtual void Dispose() { }
}

public class Bitmap : Image
{
    private readonly SKBitmap _bitmap;

    internal Bitmap(SKBitmap bitmap) => _bitmap = bitmap;

    public Bitmap(Size size, PixelFormat format) : this(new SKBitmap(new SKImageInfo(size.Width, size.Height)))
        => _bitmap.Erase(SKColors.Transparent);

    public Bitmap(Bitmap other) : this(other._bitmap.Copy()) { }

    public Bitmap(Stream stream) : this(SKBitmap.Decode(stream) ?? throw new ArgumentException("Not a readable image")) { }

    internal override SKBitmap Pixels => _bitmap;

    public Size Size => new(_bitmap.Width, _bitmap.Height);

    public void Save(Stream stream, ImageFormat format)
    {
        using var image = SKImage.FromBitmap(_bitmap);
        using var data = image.Encode(SKEncodedImageFormat.Png, 100);
        data.SaveTo(stream);
    }

    public void Save(string fileName, ImageFormat format)
    {
        using var stream = File.Create(fileName);
        Save(stream, format);
    }

    public override void Dispose() => _bitmap.Dispose();
}

public class IconFrame
{
    public IconFrame(float scale, Bitmap bitmap)
    {
        Scale = scale;
        Bitmap = bitmap;
    }

    public float Scale { get; }
    public Bitmap Bitmap { get; }
    public Size PixelSize => Bitmap.Size;
}

/// <summary>An image made of frames for several screen scales; frames may be shared between icons, so disposing an icon leaves them alone.</summary>
public class Icon : Image
{
    public Icon(IEnumerable<IconFrame> frames) => Frames = frames.ToList();

    public IEnumerable<IconFrame> Frames { get; }

    internal override SKBitmap Pixels => Frames.OrderBy(f => Math.Abs(f.Scale - 1f)).First().Bitmap.Pixels;
}

/// <summary>Draws onto a Bitmap through an SKCanvas.</summary>
public class Graphics : IDisposable
{
    private readonly SKCanvas _canvas;

    public Graphics(Bitmap image) => _canvas = new SKCanvas(image.Pixels);

    public ImageInterpolation ImageInterpolation { get; set; }
    public PixelOffsetMode PixelOffsetMode { get; set; }

    public void DrawImage(Image image, RectangleF destination)
    {
        // Always filters with high quality and ignores the ImageInterpolation property, unlike
        // Eto, where that property sets how drawn images are scaled.
        using var paint = new SKPaint { FilterQuality = SKFilterQuality.High };
        _canvas.DrawBitmap(image.Pixels, new SKRect(destination.X, destination.Y, destination.X + destination.Width, destination.Y + destination.Height), paint);
    }

    public void Dispose()
    {
        _canvas.Flush();
        _canvas.Dispose();
    }
}
