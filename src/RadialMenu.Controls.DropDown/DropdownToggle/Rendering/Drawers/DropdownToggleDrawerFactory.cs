/*
 * Hands out a fresh DropdownToggleDrawer for every non-null toggle element; a null element raises
 * an ArgumentException whose message names the type as "null".
 */
using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.DropDown.DropdownToggle.Models;

using System;

namespace RadialMenu.Controls.DropDown.DropdownToggle.Rendering.Drawers
{
    internal class DropdownToggleDrawerFactory : IDrawerFactory<DropdownToggleElement>
    {
        public Base.Rendering.Drawers.IDrawer GetDrawer(DropdownToggleElement element)
        {
            if (element is not null)
            {
                return new DropdownToggleDrawer();
            }
            throw new ArgumentException("No drawer registered for type " + (element?.GetType().Name ?? "null"));
        }
    }
}
