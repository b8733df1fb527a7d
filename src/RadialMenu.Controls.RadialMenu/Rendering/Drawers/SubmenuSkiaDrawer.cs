/*
 * Draws a submenu onto a Skia canvas. Draw runs the base drawer's setup and wraps its work in a
 * canvas Save and Restore pair, and _DrawShadow renders a blurred drop shadow confined to the
 * submenu's own outline, faded by the submenu's animated alpha and clipped to Context.Mask when
 * one is set.
 */
using Eto.Forms;
using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Settings;
using RadialMenu.Utilities;
using SkiaSharp;

namespace RadialMenu.Controls.RadialMenu.Rendering.Drawers;

public class SubmenuSkiaDrawer : RadialMenuBaseDrawer<Submenu>
{
    public override bool Draw(SKCanvas renderTarget)
    {
        base.Draw(renderTarget);

        RenderTarget.Save();

        try
        {
        }
        finally
        {
            RenderTarget.Restore();
        }

        return true;
    }

    /// <summary>
    /// The path and alpha are read before the null check, so they are fetched even when no shadow
    /// settings are given.
    /// </summary>
    private void _DrawShadow(ShadowSettings shadow)
    {
        var path = GetPath();
        var alpha = Element.GetProperty<float>(Submenu.SubmenuProperties.Alpha);

        if (shadow == null)
        {
            return;
        }

        RenderTarget.Save();

        // The canvas is clipped to the submenu path, so only the part of the offset, blurred
        // shadow that falls inside the outline shows.
        RenderTarget.ClipPath(path, SKClipOperation.Intersect, true);

        using (var paint = new SKPaint())
        {
            paint.IsAntialias = true;

            // Shadow-only output draws the blurred offset copy without the shape itself. Its alpha
            // is the shadow opacity times the animated alpha, so opacity 100 at alpha 0.5 gives
            // 50.
            paint.ImageFilter = SKImageFilter.CreateDropShadowOnly(
                _ScreenScaleService.ScaleValue(shadow.OffsetX),
                _ScreenScaleService.ScaleValue(shadow.OffsetY),
                _ScreenScaleService.ScaleValue(shadow.SigmaX), // Blur X
                _ScreenScaleService.ScaleValue(shadow.SigmaY), // Blur Y
                SKColors.Black.WithAlpha((byte)(shadow.Opacity * alpha))
            );

            paint.IsDither = true;
            paint.FilterQuality = SKFilterQuality.High;

            if (Context.Mask != null)
            {
                var total = RenderTarget.TotalMatrix;

                if (total.TryInvert(out var inverse))
                {
                    var maskPath = new SKPath(Context.Mask);
                    maskPath.Transform(inverse);

                    var newPath = new SKPath();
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

        RenderTarget.Restore();
    }
}
