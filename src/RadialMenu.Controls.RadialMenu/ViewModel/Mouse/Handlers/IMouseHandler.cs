/*
 * Defines how the control's Eto mouse events reach the menu. Each of the five handler methods
 * takes the raw event together with a context that holds the menu as drawn and the mouse position
 * in the menu's own coordinates, and returns a bool. The handler raises enter, leave and move
 * events for three kinds of target, plus down and up events for two of them.
 */
using System;
using Eto.Forms;
using RadialMenu.Controls.RadialMenu.Models;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;

namespace RadialMenu.Controls.RadialMenu.ViewModel.Mouse.Handlers
{
    /// <summary>
    /// Turns the control's mouse events into the menu's events: enter, leave and move of submenus, menu items and UI elements, and their clicks.
    /// </summary>
    public interface IMouseHandler
    {
        IElement HoveredItem { get; }

        /// <summary>
        /// The context is passed on every call rather than stored, so each call hit-tests against
        /// the render data current at that call.
        /// </summary>
        bool OnMouseEnterHandler(object sender, MouseEventArgs e, IMouseHandlerContext context);
        bool OnMouseMoveHandler(object sender, MouseEventArgs e, IMouseHandlerContext context);
        bool OnMouseLeaveHandler(object sender, MouseEventArgs e, IMouseHandlerContext context);
        bool OnMouseDownHandler(object sender, MouseEventArgs e, IMouseHandlerContext context);
        bool OnMouseUpHandler(object sender, MouseEventArgs e, IMouseHandlerContext context);

        /// <summary>
        /// Submenus have only enter, leave and move events plus a separate leave-all event; no down
        /// or up event is declared for them.
        /// </summary>
        event EventHandler<MenuMouseEventArgs> OnSubMenuEnter;
        event EventHandler<MenuMouseEventArgs> OnSubMenuLeave;
        event EventHandler<MenuMouseEventArgs> OnSubMenuMove;
        event EventHandler<MenuMouseEventArgs> OnLeaveAllSubMenus;

        /// <summary>
        /// Menu items get the full set of five events, one for each handler method.
        /// </summary>
        event EventHandler<MenuMouseEventArgs> OnMenuItemEnter;
        event EventHandler<MenuMouseEventArgs> OnMenuItemLeave;
        event EventHandler<MenuMouseEventArgs> OnMenuItemMove;
        event EventHandler<MenuMouseEventArgs> OnMenuItemMouseDown;
        event EventHandler<MenuMouseEventArgs> OnMenuItemMouseUp;

        /// <summary>
        /// UI elements mirror the menu items' five events.
        /// </summary>
        event EventHandler<MenuMouseEventArgs> OnUIElementEnter;
        event EventHandler<MenuMouseEventArgs> OnUIElementLeave;
        event EventHandler<MenuMouseEventArgs> OnUIElementMove;
        event EventHandler<MenuMouseEventArgs> OnUIElementMouseDown;
        event EventHandler<MenuMouseEventArgs> OnUIElementMouseUp;
    }
}
