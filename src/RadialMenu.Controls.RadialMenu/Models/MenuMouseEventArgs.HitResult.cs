/*
 * Event data for mouse events, holding the mouse point, the draw context and the hit-test result.
 * Each constructor fills either a menu element or a container and sets UiKind to match: MenuItem
 * for an element, UIElement for a container. The member the constructor does not fill keeps its
 * null initializer.
 */
using Eto.Drawing;
using RadialMenu.Controls.Base.Rendering;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using System;

namespace RadialMenu.Controls.RadialMenu.Models
{
    /// <summary>
    /// stores the result of the hit-test and the mouse position
    /// </summary>
    public partial class MenuMouseEventArgs : EventArgs
    {
        /// <summary>
        /// Read this only when UiKind is MenuItem, and MenuContainer only when UiKind is UIElement;
        /// the other one is null.
        /// </summary>
        public IElement MenuElement { get; } = null;

        public IContainer MenuContainer { get; } = null;


        public PointF MousePoint { get; }

        public MouseUIKind UiKind { get; }

        public IDrawContext DrawContext { get; }


        // Constructor for MenuItem interactions
        public MenuMouseEventArgs(PointF mousePoint, IDrawContext drawContext, IElement menuElement)
        {
            UiKind = MouseUIKind.MenuItem;
            MousePoint = mousePoint;
            DrawContext = drawContext;
            MenuElement = menuElement;
        }

        // Constructor for SubMenu interactions
        public MenuMouseEventArgs(PointF mousePoint, IDrawContext drawContext, IContainer menuContainer)
        {
            UiKind = MouseUIKind.UIElement;
            MousePoint = mousePoint;
            DrawContext = drawContext;
            MenuContainer = menuContainer;
        }
    }
}
