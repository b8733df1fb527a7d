/*
 * Abstract base for drawers of radial-menu elements; its GetPath override returns the DrawerBase
 * path unchanged.
 */
using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;

using SkiaSharp;

namespace RadialMenu.Controls.RadialMenu.Rendering.Drawers;

public abstract class RadialMenuBaseDrawer<TElement> : DrawerBase<TElement>
    where TElement : class, IUIElement
{

    public override SKPath GetPath()
    {
        return base.GetPath();
    }
}
