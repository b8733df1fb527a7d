/*
 * Paints one radial menu item onto a Skia canvas, in this order: the filled segment shape, a
 * triangular marker when the item has a submenu to show, and the item's icon. Each step reads
 * animated alpha and colour values from the element. Each step also clips its output to
 * Context.Mask when a mask is set, after mapping the mask through the inverse of the canvas's
 * current matrix. Indicator and icon sizes scale with the configured level thickness relative to a
 * 90-unit baseline, within fixed bounds. For achromatic icons, a black or white tinted copy is
 * drawn behind the icon, chosen by luminance contrast against the segment's fill.
 */
using System;
using Eto.Drawing;
using NLog;
using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using SkiaSharp;

namespace RadialMenu.Controls.RadialMenu.Rendering.Drawers;

public class SegmentSkiaDrawer : RadialMenuBaseDrawer<MenuItem>
{
    /// <summary>
    /// Equals ShapeSettings' default LevelThickness, so default settings give a scale ratio of
    /// exactly 1.
    /// </summary>
    private const float BaselineLevelThickness = 90f;
    private const float BaselineSubmenuIndicatorSize = 10f;
    private const float MinSubmenuIndicatorSize = 7f;
    private const float MaxSubmenuIndicatorSize = 12f;
    /// <summary>
    /// Together with the two bounds below, this sets how far an icon may shrink or grow relative to
    /// its bitmap size: between 16/24 and 30/24 of it.
    /// </summary>
    private const float BaselineSegmentIconSize = 24f;
    private const float MinSegmentIconSize = 16f;
    private const float MaxSegmentIconSize = 30f;

    /// <summary>
    /// Layers are drawn in order (fill, then indicator, then icon), so each later layer paints over
    /// the earlier ones. The helpers draw on RenderTarget, not on the parameter. The method always
    /// returns true.
    /// </summary>
    public override bool Draw(SKCanvas renderTarget)
    {
        base.Draw(renderTarget);

        var path = GetPath();

        _FillSegment(path);
        _DrawSubMenuIndicator();
        _DrawSegmentIcon();

        return true;
    }

    private void _FillSegment(SKPath path)
    {
        var alpha = Element.GetProperty<float>(MenuItem.AnimationProperties.Alpha);

        // Alpha is a 0 to 1 fraction mapped to a byte. For example, 0.6 becomes 153.
        byte byteLevel = (byte) (alpha * 255);
        var baseColor = Element.GetProperty<Color>(MenuItem.AnimationProperties.FillColor).ToSKColor();
        SKColor color = baseColor.WithAlpha(byteLevel);

        using var paint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            IsAntialias = true,
            Color = color
        };

        // The mask is multiplied by the inverse of the canvas's total matrix so it sits in the
        // same local coordinates as the segment path before they are intersected. If the matrix
        // cannot be inverted, nothing is drawn.
        if (Context.Mask != null)
        {
            var total = RenderTarget.TotalMatrix;
            
            if (total.TryInvert(out var inverse))
            {
                var maskPath = new SKPath(Context.Mask);
                
                maskPath.Transform(inverse);

                var newPath = new SKPath();
                
                // Only the part of the segment inside the mask is filled. Both temporary paths are
                // disposed once drawn.
                path.Op(maskPath, SKPathOp.Intersect, newPath);
                
                RenderTarget.DrawPath(newPath, paint);
                
                maskPath.Dispose();
                newPath.Dispose();
            }
        }
        else
        {
            RenderTarget.DrawPath(path, paint);
        }
    }

    /// <summary>
    /// Draws a small triangle at the segment's outer edge along its middle angle. Its tip touches
    /// the outer radius, and its base lies one indicator size further inward and is one indicator
    /// size wide.
    /// </summary>
    private void _DrawSubMenuIndicator()
    {
        if (Element.Child == null)
        {
            return;
        }

        // A temporary child submenu that is closed gets no marker. Any other child, including a
        // non-temporary closed one, does.
        if (Element.Child.IsTemporary && !Element.Child.IsOpen)
        {
            return;
        }

        var alpha = Element.GetProperty<float>(MenuItem.AnimationProperties.TextAlpha);

        // Calculate the position of the indicator along the segment's angle
        var levelOuterRadius = _ScreenScaleService.ScaleValue((float)Element.Config.Shape.GetLevelOuterRadius(Element.Level));

        // The size follows level thickness: at 90 it is 10, at 45 it is 5 raised to 7, and at 150
        // it is about 16.7 cut to 12.
        var indicatorSize = _GetScaledSubmenuIndicatorSize();
        // Midpoint of the start and end angles. These go straight into Math.Cos and Math.Sin, so
        // they are in radians.
        var angle = (Element.Geometry.StartAngle + Element.Geometry.EndAngle) / 2;

        // Adjust indicatorPosition to ensure the triangle is completely inside the radius
        var indicatorInnerRadius = levelOuterRadius - _ScreenScaleService.ScaleValue(indicatorSize);
        // The tip sits exactly on the outer radius, so the triangle never crosses the segment's
        // outer edge.
        var indicatorOuterRadius = levelOuterRadius;

        // Calculate the points for the triangle using trigonometry
        var cosAngle = (float)Math.Cos(angle);
        var sinAngle = (float)Math.Sin(angle);

        var indicatorStart = new SKPoint(
            Center.X + indicatorInnerRadius * cosAngle,
            Center.Y + indicatorInnerRadius * sinAngle
        );

        var indicatorEnd = new SKPoint(
            Center.X + indicatorOuterRadius * cosAngle,
            Center.Y + indicatorOuterRadius * sinAngle
        );

        // Calculate the perpendicular points for the base of the triangle
        var indicatorSizeScaled = _ScreenScaleService.ScaleValue(indicatorSize) / 2;

        // Rotating the middle angle by plus and minus 90 degrees gives the two directions along
        // which the base corners are offset from indicatorStart.
        var perpAngle1 = angle + Math.PI / 2;
        var perpAngle2 = angle - Math.PI / 2;

        var point1 = new SKPoint(
            indicatorStart.X + indicatorSizeScaled * (float)Math.Cos(perpAngle1),
            indicatorStart.Y + indicatorSizeScaled * (float)Math.Sin(perpAngle1)
        );

        var point2 = new SKPoint(
            indicatorStart.X + indicatorSizeScaled * (float)Math.Cos(perpAngle2),
            indicatorStart.Y + indicatorSizeScaled * (float)Math.Sin(perpAngle2)
        );

        // Uses the theme's text colour faded by the animated text alpha, so the marker fades
        // together with the label.
        using var paint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            IsAntialias = true,
            Color = Element.Config.Theme.MenuItemTextColor.ToSKColor().WithAlpha((byte) (255 * alpha))
        };

        using var trianglePath = new SKPath();
        trianglePath.MoveTo(point1);
        trianglePath.LineTo(indicatorEnd);
        trianglePath.LineTo(point2);
        trianglePath.Close();

        // The same mask handling as the segment fill: the mask is brought into local coordinates,
        // intersected with the triangle, and nothing is drawn if the matrix cannot be inverted.
        if (Context.Mask != null)
        {
            var total = RenderTarget.TotalMatrix;
            
            if (total.TryInvert(out var inverse))
            {
                var maskPath = new SKPath(Context.Mask);
                
                maskPath.Transform(inverse);

                var newPath = new SKPath();
                
                trianglePath.Op(maskPath, SKPathOp.Intersect, newPath);
                
                RenderTarget.DrawPath(newPath, paint);
                
                maskPath.Dispose();
                newPath.Dispose();
            }
        }
        else
        {
            RenderTarget.DrawPath(trianglePath, paint);
        }
    }

    /// <summary>
    /// Centres the item's Skia icon halfway between the level's inner and outer radius, at the
    /// segment's middle angle. Its size scales with level thickness.
    /// </summary>
    private void _DrawSegmentIcon()
    {
        // Items without a Skia icon draw nothing here.
        if (Element.Contents?.MenuIconSkia == null)
        {
            return;
        }

        var icon = Element.Contents?.MenuIconSkia;

        var alpha = Element.GetProperty<float>(MenuItem.AnimationProperties.IconAlpha);

        // Calculate the position of the icon along the segment's angle
        var levelOuterRadius = _ScreenScaleService.ScaleValue((float)Element.Config.Shape.GetLevelOuterRadius(Element.Level));
        var levelInnerRadius = _ScreenScaleService.ScaleValue((float)Element.Config.Shape.GetLevelInnerRadius(Element.Level));

        var angle = (Element.Geometry.StartAngle + Element.Geometry.EndAngle) / 2;
        var distance = (levelOuterRadius + levelInnerRadius) / 2;

        // Calculate the center of the bitmap
        var x = (float)(Center.X + distance * Math.Cos(angle));
        var y = (float)(Center.Y + distance * Math.Sin(angle));

        // Width and height are scaled on their own. For a 24-pixel icon, thickness 60 gives 16,
        // and thickness 135 gives 36, cut to 30.
        var scaledWidth = _GetScaledSegmentIconSize(icon.Width);
        var scaledHeight = _GetScaledSegmentIconSize(icon.Height);

        // The rectangle is placed so that its centre lands on the computed point.
        var destinationRect = SKRect.Create(
            x - scaledWidth / 2,
            y - scaledHeight / 2,
            scaledWidth,
            scaledHeight);

        // Set the opacity of the icon
        var opacity = (byte)(alpha * 255);

        // The backdrop is drawn before the icon so the icon sits on top of it. It needs both an
        // achromatic icon and the theme switch to be on.
        if (Element.Contents.MenuIconIsAchromatic && Element.Config.Theme.EnableAdaptiveIconContrast)
        {
            var backgroundColor = Element.GetProperty<Color>(MenuItem.AnimationProperties.FillColor).ToSKColor();
            _DrawAdaptiveIconBackdrop(icon, destinationRect, opacity, backgroundColor);
        }

        // The paint's alpha sets the icon's opacity, from the animated icon alpha.
        using var paint = new SKPaint();
        paint.Color = SKColors.White.WithAlpha(opacity);
        paint.FilterQuality = SKFilterQuality.High;
        paint.IsAntialias = true;

        _DrawBitmapRespectingMask(icon, destinationRect, paint);
    }

    /// <summary>
    /// Draws the icon's silhouette in solid black or white, slightly larger than the icon, as a
    /// contrast halo behind it.
    /// </summary>
    private void _DrawAdaptiveIconBackdrop(SKBitmap icon, SKRect targetRect, byte opacity, SKColor backgroundColor)
    {
        var backdropRect = targetRect;
        var backdropPadding = _GetAdaptiveIconBackdropPadding(targetRect);
        // Inflate grows each side by the padding. A 24 by 24 rectangle gets 1.92 on every side, so
        // it becomes 27.84 square.
        backdropRect.Inflate(backdropPadding, backdropPadding);

        using var paint = new SKPaint
        {
            FilterQuality = SKFilterQuality.High,
            IsAntialias = true,
        };

        // The halo is 78 percent as opaque as the icon. At full opacity 255, that gives 198.
        var tintColor = _GetAdaptiveIconTintColor(backgroundColor)
            .WithAlpha((byte)Math.Clamp(opacity * 0.78f, 0, 255));

        // SrcIn with a constant colour keeps only the bitmap's alpha shape and fills it with the
        // tint colour.
        paint.ColorFilter = SKColorFilter.CreateBlendMode(tintColor, SKBlendMode.SrcIn);

        _DrawBitmapRespectingMask(icon, backdropRect, paint);
    }

    /// <summary>
    /// Draws the bitmap, clipped to the mask when one exists. Save and Restore keep the clip from
    /// affecting later drawing. With a mask but a matrix that cannot be inverted, nothing is drawn.
    /// </summary>
    private void _DrawBitmapRespectingMask(SKBitmap icon, SKRect targetRect, SKPaint paint)
    {
        if (Context.Mask != null)
        {
            var total = RenderTarget.TotalMatrix;
            if (total.TryInvert(out var inverse))
            {
                var maskPath = new SKPath(Context.Mask);
                maskPath.Transform(inverse);

                RenderTarget.Save();
                RenderTarget.ClipPath(maskPath, SKClipOperation.Intersect, true);
                RenderTarget.DrawBitmap(icon, targetRect, paint);
                RenderTarget.Restore();

                maskPath.Dispose();
                return;
            }
        }
        else
        {
            RenderTarget.DrawBitmap(icon, targetRect, paint);
        }
    }

    /// <summary>
    /// The first ratio is white's contrast against the background, and the second is black's.
    /// Whichever is higher wins, and a tie goes to white. The switch-over is at a luminance of
    /// about 0.18: a mid grey of 128 gives 0.216, so about 3.95 against 5.32, and black is chosen.
    /// </summary>
    private static SKColor _GetAdaptiveIconTintColor(SKColor backgroundColor)
    {
        var backgroundLuminance = _GetRelativeLuminance(backgroundColor);
        var blackContrast = (1.05f) / (backgroundLuminance + 0.05f);
        var whiteContrast = (backgroundLuminance + 0.05f) / 0.05f;

        return blackContrast >= whiteContrast
            ? SKColors.White
            : SKColors.Black;
    }

    /// <summary>
    /// Padding is 8 percent of the shorter side, kept between 1.25 and 2.5. A 16-pixel side gives
    /// 1.28, and a 36-pixel side gives 2.88, cut to 2.5.
    /// </summary>
    private static float _GetAdaptiveIconBackdropPadding(SKRect targetRect)
    {
        return Math.Clamp(Math.Min(targetRect.Width, targetRect.Height) * 0.08f, 1.25f, 2.5f);
    }

    /// <summary>
    /// Converts each 8-bit sRGB channel to linear light and weights the channels by the standard
    /// luminance coefficients. Alpha is ignored. The result runs from 0 for black to 1 for white.
    /// </summary>
    private static float _GetRelativeLuminance(SKColor color)
    {
        static float ToLinear(byte component)
        {
            var value = component / 255f;
            return value <= 0.04045f
                ? value / 12.92f
                : (float)Math.Pow((value + 0.055f) / 1.055f, 2.4f);
        }

        var red = ToLinear(color.Red);
        var green = ToLinear(color.Green);
        var blue = ToLinear(color.Blue);

        return (0.2126f * red) + (0.7152f * green) + (0.0722f * blue);
    }

    /// <summary>
    /// Thickness is raised to at least 1 first, so zero or negative settings still give a positive
    /// ratio of at least 1/90.
    /// </summary>
    private float _GetThicknessScaleRatio()
    {
        return Math.Max(1f, Element.Config.Shape.LevelThickness) / BaselineLevelThickness;
    }

    private float _GetScaledSubmenuIndicatorSize()
    {
        var ratio = _GetThicknessScaleRatio();
        return Math.Clamp(BaselineSubmenuIndicatorSize * ratio, MinSubmenuIndicatorSize, MaxSubmenuIndicatorSize);
    }

    private float _GetScaledSegmentIconSize(float sourceBitmapSize)
    {
        var ratio = _GetThicknessScaleRatio();
        const float minFactor = MinSegmentIconSize / BaselineSegmentIconSize;
        const float maxFactor = MaxSegmentIconSize / BaselineSegmentIconSize;

        // The bounds are relative to the bitmap's own size, so a larger bitmap allows larger
        // limits.
        return Math.Clamp(sourceBitmapSize * ratio, sourceBitmapSize * minFactor, sourceBitmapSize * maxFactor);
    }

    /// <summary>
    /// Places the label 20 scaled units outward from the level's inner radius along the segment's
    /// middle angle. The text is centred horizontally on that point and underlined.
    /// </summary>
    private void _DrawSegmentLabel()
    {
        // Skips the label both when it is null and when its text is empty.
        if (Element.Contents?.Label == null || string.IsNullOrEmpty(Element.Contents.Label.ToString()))
        {
            return;
        }

        var label = Element.Contents.Label;

        var alpha = Element.GetProperty<float>(MenuItem.AnimationProperties.TextAlpha);

        // Calculate the position of the label along the segment's angle
        var levelOuterRadius = _ScreenScaleService.ScaleValue((float)Element.Config.Shape.GetLevelOuterRadius(Element.Level));
        var levelInnerRadius = _ScreenScaleService.ScaleValue((float)Element.Config.Shape.GetLevelInnerRadius(Element.Level));

        var angle = (Element.Geometry.StartAngle + Element.Geometry.EndAngle) / 2;
        var distance = levelInnerRadius;

        // Calculate the center of the bitmap
        var centerX = (float)(Center.X + distance * Math.Cos(angle));
        var centerY = (float)(Center.Y + distance * Math.Sin(angle));

        var offsetBelowCenter = _ScreenScaleService.ScaleValue(20);

        var labelX = (float)(centerX + offsetBelowCenter * Math.Cos(angle));
        var labelY = (float)(centerY + offsetBelowCenter * Math.Sin(angle));

        using var paint = new SKPaint();
        paint.Color = Element.Config.Theme.MenuItemTextColor.ToSKColor().WithAlpha((byte)(255 * alpha));
        paint.IsAntialias = true;
        paint.TextSize = _ScreenScaleService.ScaleValue(Element.Config.Theme.MenuItemTextSize); // Set font size
        paint.Typeface = SKTypeface.Default;
        paint.TextAlign = SKTextAlign.Center;

        // Measure the text
        var textWidth = paint.MeasureText(label.ToString());
        var metrics = paint.FontMetrics;
        // Uses the font's own underline offset when the font provides one, otherwise half the
        // descent, then moves it 2 scaled units further down.
        var underlineY = labelY + (metrics.UnderlinePosition ?? (metrics.Descent / 2f)) + _ScreenScaleService.ScaleValue(2f);
        var underlineThickness = metrics.UnderlineThickness ?? 1f;

        // With a mask, the underline and text are clipped to the mask inside a Save and Restore
        // pair, and nothing is drawn if the matrix cannot be inverted.
        if (Context.Mask != null)
        {
            var total = RenderTarget.TotalMatrix;

            if (total.TryInvert(out var inverse))
            {
                var maskPath = new SKPath(Context.Mask);

                maskPath.Transform(inverse);

                RenderTarget.Save();
                RenderTarget.ClipPath(maskPath, SKClipOperation.Intersect, true);
                RenderTarget.DrawLine(
                    labelX - textWidth / 2,
                    underlineY,
                    labelX + textWidth / 2,
                    underlineY,
                    new SKPaint
                    {
                        Color = paint.Color,
                        StrokeWidth = underlineThickness,
                        IsAntialias = true
                    });
                RenderTarget.DrawText(label.ToString(), labelX, labelY, paint);
                RenderTarget.Restore();

                maskPath.Dispose();
            }
        }
        else
        {
            RenderTarget.DrawText(label.ToString(), labelX, labelY, paint);
            RenderTarget.DrawLine(
                labelX - textWidth / 2,
                underlineY,
                labelX + textWidth / 2,
                underlineY,
                new SKPaint
                {
                    Color = paint.Color,
                    StrokeWidth = underlineThickness,
                    IsAntialias = true
                });
        }
    }
}
