namespace RadialMenu.Controls.RadialMenu.Rendering.Drawers;

using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Rendering.PathBuilders.Factories;
using RadialMenu.Settings.Theme.Interfaces;

using SkiaSharp;

public abstract class RadialMenuBaseDrawer<TElement> : DrawerBase<TElement>
    where TElement : class, IUIElement
{

    public override SKPath GetPath()
    {
        return base.GetPath();
    }
}
