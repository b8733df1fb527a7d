/*
 * Defines what a radial menu control offers to its callers. It raises MenuMouseEventArgs events
 * when the mouse enters, moves over or leaves submenus, menu items and UI elements, and when it
 * leaves all submenus. It also raises events on mouse down and up over menu items and UI elements.
 * Callers give it settings and menu contents, shift its drawing center, read the hovered element,
 * switch mouse handling on or off, and call Invalidate with elapsed milliseconds, which returns a
 * bool.
 */
using Eto.Drawing;
using RadialMenu.Controls.RadialMenu.Models;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using System;

namespace RadialMenu.Controls.RadialMenu
{
    public interface IRadialMenuControl
    {
        #region Events

        event EventHandler<MenuMouseEventArgs> OnSubMenuEnter;
        event EventHandler<MenuMouseEventArgs> OnSubMenuLeave;
        event EventHandler<MenuMouseEventArgs> OnSubMenuMove;

        event EventHandler<MenuMouseEventArgs> OnLeaveAllSubMenus;

        event EventHandler<MenuMouseEventArgs> OnMenuItemEnter;
        event EventHandler<MenuMouseEventArgs> OnMenuItemLeave;
        event EventHandler<MenuMouseEventArgs> OnMenuItemMove;


        event EventHandler<MenuMouseEventArgs> OnMenuItemMouseDown;
        event EventHandler<MenuMouseEventArgs> OnMenuItemMouseUp;

        event EventHandler<MenuMouseEventArgs> OnUIElementEnter;
        event EventHandler<MenuMouseEventArgs> OnUIElementLeave;
        event EventHandler<MenuMouseEventArgs> OnUIElementMove;


        event EventHandler<MenuMouseEventArgs> OnUIElementMouseDown;
        event EventHandler<MenuMouseEventArgs> OnUIElementMouseUp;

        #endregion Events


        bool Invalidate(float elapsedMs);

        void UpdateCenterOffset(PointF offset);

        PointF DrawingCenterOffset { get; }

        IElement CurrentHoveredElement { get; }

        void SetRadialMenuSettings(RadialMenuSettings settings);

        void SetMenuContents(MenuContents menuContents);

        void EnableMouseEvents();
        void DisableMouseEvents();
    }
}
