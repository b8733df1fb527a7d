/*
 * Fills the central circle's outline from GetPath, anti-aliased, with the theme's central-circle
 * color after its alpha is replaced by the configured central-circle opacity. Draw stores the
 * canvas before drawing on it.
 */
using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.RadialMenu.Models.Menus;

using SkiaSharp;

namespace RadialMenu.Controls.RadialMenu.Rendering.Drawers;

public class CentraCircleSkiaDrawer : DrawerBase<CentralCircle>
{

    public override bool Draw(SKCanvas renderTarget)
    {
        base.Draw(renderTarget);

        this.RenderTarget = renderTarget;
        this._DrawCircle();

        return true;
    }

    private void _DrawCircle()
    {
        SKPath path = this.GetPath();

        using SKPaint paint = new SKPaint();
        paint.Style = SKPaintStyle.Fill;
        paint.IsAntialias = true;

        paint.Color = this.Element.Config.Theme.CentralCircleColor.ToSKColor();
        paint.Color = paint.Color.WithAlpha((byte)this.Element.Config.Theme.CentralCircleOpacity);

        this.RenderTarget.DrawPath(path, paint);
    }
}
