using Eto.Drawing;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using System;

namespace RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces
{
    public interface IUIElement
    {
        Guid ID { get; }
        /// <summary>
        /// MenuItem reports its container's level, or -1 while it has no container.
        /// </summary>
        int Level { get; }

        /// <summary>is the mouse on the element ?</summary>
        bool IsHover { get; set; }

        /// <summary>
        /// the radial menu settings
        /// </summary>
        RadialMenuSettings Config { get; set; }  // in IUIElement because needed by the Animation Framework



        /// <summary>
        /// Geometry triangle to apply on the top shape in order to draw the final shape.
        /// Only use seems to be with mouse hit test
        /// Can happen on element as well
        /// </summary>
        MenuItemGeometry Geometry { get; set; }


        /// <summary>
        /// Returns true when the element must be redrawn. MenuItem treats a deltaTime of -1 as a
        /// forced refresh that does not advance time.
        /// </summary>
        bool Animate(float deltaTime);


        /// <summary>
        /// Update the hover state of the element
        /// </summary>
        /// <param name="mousePos">Location of the mouse</param>
        bool HandleMousePosition(PointF mousePos, IPathBuilderCacheService<IUIElement> hitTestProvider);
    }
}
