/*
 * Creates a new Skia drawer for a radial-menu element, chosen by its runtime type.
 */
using System;

using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;

namespace RadialMenu.Controls.RadialMenu.Rendering.Drawers;

public class SkiaDrawerFactory
    : IDrawerFactory<IUIElement>
{
    public IDrawer GetDrawer(IUIElement element)
    {
        // Patterns are tried top to bottom, so an element matching more than one gets the first
        // drawer; any other type throws ArgumentException.
        return element switch
        {
            Submenu _ => new SubmenuSkiaDrawer(),
            MenuItem _ => new SegmentSkiaDrawer(),
            CentralCircle _ => new CentraCircleSkiaDrawer(),
            _ => throw new ArgumentException("No drawer registered for type " + element.GetType().Name)
        };
    }
}
