/*
 * Turns raw Eto mouse events on the radial menu into higher-level enter, leave, move, down and up
 * events for positioned UI elements, submenus and menu items. Each move hit-tests through
 * GetElementAt, then compares the hovered elements with those from the previous call to decide
 * which events to raise. Hover state is kept in paired current and previous fields between calls.
 * The event arguments are built from these fields, so they must be updated in the right order
 * around each raise. In capture mode, hit-testing is skipped and moves go to the element that was
 * last hovered.
 */
using System;
using System.Linq;
using Eto.Forms;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.RadialMenu.Models;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Utilities;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Controls.RadialMenu.ViewModel.Mouse.Handlers
{
    public class MouseHandler : IMouseHandler
    {
        /// <summary>
        /// Current and previous hover state kept between calls. The previous submenu and item are
        /// overwritten at the start of every non-capture move. The previous positioned item changes
        /// only when a positioned enter or leave is raised.
        /// </summary>
        private IContainer _HoveredSubMenu { get; set; }
        private IContainer _PreviousHoveredSubMenu { get; set; }
        private IElement _HoveredMenuItem { get; set; }
        private IElement _PreviousHoveredMenuItem { get; set; }
        private IElement _HoveredPositionnedItem { get; set; }
        private IElement _PreviousHoveredPositionnedItem { get; set; }

        /// <summary>
        /// A hovered menu item takes precedence over a hovered positioned element. The result is
        /// null when neither is set.
        /// </summary>
        public IElement HoveredItem
        {
            get
            {
                if (_HoveredMenuItem != null) return _HoveredMenuItem;
                if (_HoveredPositionnedItem != null) return _HoveredPositionnedItem;

                return null;
            }
        }

        /// <summary>
        /// Passed to every HandleMousePosition call during hit-testing. The parameterless
        /// constructor leaves it null until it is assigned.
        /// </summary>
        public IPathBuilderCacheService<IUIElement> HitTestProvider { get; set; }

        public MouseHandler() { }
        public MouseHandler(IPathBuilderCacheService<IUIElement> hitTestProvider)
        {
            HitTestProvider = hitTestProvider;
        }

        /// <summary>
        /// Enter and leave are virtual no-ops that report the event as unhandled.
        /// </summary>
        public virtual bool OnMouseEnterHandler(object sender, MouseEventArgs e, IMouseHandlerContext context) => false;
        /// <summary>
        /// Returns true only when capture mode routed the move. The normal path always returns
        /// false, even when it has raised events.
        /// </summary>
        public virtual bool OnMouseMoveHandler(object sender, MouseEventArgs e, IMouseHandlerContext context)
        {
            LoggersManager.GetLogger(LoggerType.UserInterface).Debug($"Handle mouse move event X={e.Location.X}, Y={e.Location.Y}");

            #region Click auto handling

            /*
             If user drop element during double click process, RadialMenu will trigger drop event instead of next click event
             Override mouse position also prevents UI from tracking incorrect item
            */
            if (context.CaptureModeEnabled)
            {
                // Hover fields are not refreshed here, so the element hovered when capture began
                // keeps receiving moves. A positioned element wins over a menu item.
                var element = _HoveredPositionnedItem ?? _HoveredMenuItem;

                // With nothing suitable hovered, the method returns false without running the
                // normal hit-test below.
                if      (element is IPositionnedElement)    RaiseUIElementMove(element, CreateUIElementEventArgs(e));
                else if (element is MenuItem)               RaiseMenuItemMove(element, CreateRadialMenuEventArgs(e));
                else return false;

                return true;
            }

            #endregion

            // Get clicked UI element and subtype
            var clicked = GetElementAt(context);

            #region Handle UI element

            // Positioned elements follow three cases. The same element as last time gets a move. A
            // different one gets leave on the old element, then enter on the new one. An element
            // after none gets enter only.
            if (clicked is IPositionnedElement positionned)
            {
                if (positionned != null)
                {
                    _HoveredPositionnedItem = positionned;
                    if (_PreviousHoveredPositionnedItem != null)
                    {
                        if (_PreviousHoveredPositionnedItem == _HoveredPositionnedItem)
                        {
                            // Do not Leave then Enter document area on each menu item event
                            // Raise MouseMove event
                            RaiseUIElementMove(_HoveredPositionnedItem, CreateUIElementEventArgs(e));
                        }
                        else
                        {
                            // Raise MouseLeave & Mouse Enter event
                            RaiseUIElementLeave(_PreviousHoveredPositionnedItem, CreateUIElementEventArgs(e));
                            // The previous field is updated only after both events, so their
                            // arguments still carry the old element as the source.
                            RaiseUIElementEnter(_HoveredPositionnedItem, CreateUIElementEventArgs(e));

                            _PreviousHoveredPositionnedItem = _HoveredPositionnedItem;
                        }
                    }
                    else
                    {
                        // Raise MouseEnter event
                        RaiseUIElementEnter(_HoveredPositionnedItem, CreateUIElementEventArgs(e));

                        _PreviousHoveredPositionnedItem = _HoveredPositionnedItem;
                    }
                }
            }
            else
            {
                // Leave is raised once and the previous field is cleared, so the next hover over
                // any element raises enter again.
                _HoveredPositionnedItem = null;
                if (_PreviousHoveredPositionnedItem != null)
                {
                    RaiseUIElementLeave(_PreviousHoveredPositionnedItem, CreateUIElementEventArgs(e));
                    _PreviousHoveredPositionnedItem = null;
                }
            }

            #endregion

            #region Handle Menus

            // A positioned element counts as being outside every submenu, so hovering one triggers
            // submenu leave, or leave-all. A menu item maps to its container, and a submenu maps
            // to itself.
            var subMenu = clicked is IPositionnedElement
                ? null
                : clicked is MenuItem item ?
                    item.Container
                    : clicked is Submenu ? (IContainer)clicked
                    : null;

            // The old state is saved before it is overwritten, so the event arguments built below
            // carry both the old and the new submenu and item.
            _PreviousHoveredSubMenu = _HoveredSubMenu;
            _PreviousHoveredMenuItem = _HoveredMenuItem;

            _HoveredSubMenu = subMenu;
            // The item comes from the submenu's LastHoveredElement, not from the hit-test result.
            // It is null whenever no submenu is hovered.
            _HoveredMenuItem = subMenu?.LastHoveredElement;

            // On a submenu change, the old submenu's leave fires before its item's leave. The new
            // submenu's enter then fires before its item's enter. If no submenu is hovered now,
            // leave-all is raised instead.
            if (_PreviousHoveredSubMenu != _HoveredSubMenu)
            {
                if (_PreviousHoveredSubMenu != null)
                {
                    LoggersManager.GetLogger(LoggerType.Event).Debug($"Raise event <Leave Menu>, submenu Level={_PreviousHoveredSubMenu.Level}, ID={_PreviousHoveredSubMenu.ID}, Previous ID={_PreviousHoveredSubMenu.ID}");
                    RaiseSubMenuLeave(_PreviousHoveredSubMenu, CreateRadialMenuEventArgs(e));

                    if (_PreviousHoveredMenuItem != null)
                    {
                        LoggersManager.GetLogger(LoggerType.Event).Debug($"Raise event <Segment leave>, segment ID={_PreviousHoveredMenuItem.ID}");
                        RaiseMenuItemLeave(_PreviousHoveredMenuItem, CreateRadialMenuEventArgs(e));
                    }
                }

                if (_HoveredSubMenu != null)
                {
                    LoggersManager.GetLogger(LoggerType.Event).Debug($"Raise event <Menu enter>, submenu Level={_HoveredSubMenu.Level}, ID={_HoveredSubMenu.ID}, Segment ID={_HoveredMenuItem?.ID.ToString() ?? "-"}");
                    RaiseSubMenuEnter(_HoveredSubMenu, CreateRadialMenuEventArgs(e));

                    if (_HoveredMenuItem != null)
                    {
                        LoggersManager.GetLogger(LoggerType.Event).Debug($"Raise event <Segment enter>, segment ID={_HoveredMenuItem.ID}");
                        RaiseMenuItemEnter(_HoveredMenuItem, CreateRadialMenuEventArgs(e));
                    }
                }
                else
                {
                    LoggersManager.GetLogger(LoggerType.Event).Debug($"Raise event <outside all>");
                    // Leave-all is raised with a null sender. Its arguments still hold the submenu
                    // and item just left.
                    RaiseLeaveAllMenus(null, CreateRadialMenuEventArgs(e));
                }
            }
            else if (_PreviousHoveredSubMenu != null && _HoveredSubMenu != null)
            {
                LoggersManager.GetLogger(LoggerType.Event).Debug($"Raise event <Menu over>, menu Level={_HoveredSubMenu.Level}, ID={_HoveredSubMenu.ID}");
                RaiseSubMenuMove(_HoveredSubMenu, CreateRadialMenuEventArgs(e));

                if (_PreviousHoveredMenuItem != _HoveredMenuItem)
                {
                    if (_PreviousHoveredMenuItem != null)
                    {
                        LoggersManager.GetLogger(LoggerType.Event).Debug($"Raise event <Segment leave>, segment ID={_PreviousHoveredMenuItem.ID}");
                        RaiseMenuItemLeave(_PreviousHoveredMenuItem, CreateRadialMenuEventArgs(e));
                    }

                    if (_HoveredMenuItem != null)
                    {
                        LoggersManager.GetLogger(LoggerType.Event).Debug($"Raise event <Segment enter>, segment ID={_HoveredMenuItem.ID}");
                        RaiseMenuItemEnter(_HoveredMenuItem, CreateRadialMenuEventArgs(e));
                    }
                }
                else if (_HoveredMenuItem != null)
                {
                    LoggersManager.GetLogger(LoggerType.Event).Debug($"Raise event <Segment move>, segment ID={_HoveredMenuItem.ID}");
                    RaiseMenuItemMove(_HoveredMenuItem, CreateRadialMenuEventArgs(e));
                }
            }

            #endregion

            return false;
        }
        public virtual bool OnMouseLeaveHandler(object sender, MouseEventArgs e, IMouseHandlerContext context) => false;
        /// <summary>
        /// Only a CentralCircle or a MenuItem raises an event. The return value is still true for
        /// any hit, including a submenu or another positioned element that raised nothing.
        /// </summary>
        public virtual bool OnMouseDownHandler(object sender, MouseEventArgs e, IMouseHandlerContext context)
        {
            // Get clicked UI element and subtype
            var clicked = GetElementAt(context);

            // Raise appropriated event
            switch (clicked)
            {
                case CentralCircle element: RaiseUIElementMouseDown(element, CreateUIElementEventArgs(e)); break;
                case MenuItem item: RaiseMenuItemMouseDown(item, CreateRadialMenuEventArgs(e)); break;
                default: break;
            }

            return clicked != null;
        }

        public virtual bool OnMouseUpHandler(object sender, MouseEventArgs e, IMouseHandlerContext context)
        {
            // Get clicked UI element and subtype
            var clicked = GetElementAt(context);

            // Raise appropriated event
            switch (clicked)
            {
                case CentralCircle element: RaiseUIElementMouseUp(element, CreateUIElementEventArgs(e)); break;
                case MenuItem item: RaiseMenuItemMouseUp(item, CreateRadialMenuEventArgs(e)); break;
                default: break;
            }

            return clicked != null;
        }

        /// <summary>
        /// Positioned elements are checked first, and the first match wins. The result falls back
        /// to the matched submenu's LastHoveredElement, then to the submenu itself, then to null.
        /// </summary>
        private IUIElement GetElementAt(IMouseHandlerContext context)
        {
            #region Check Whether user clicked on a UI element

            IPositionnedElement element = null;
            foreach (var positionnedElement in context.RenderData.UIElements.OfType<IPositionnedElement>())
            {
                // The loop stops at the first positive hit, so later positioned elements are not
                // tested.
                if (positionnedElement.HandleMousePosition(context.ControlLocalCoordinates, HitTestProvider))
                {
                    element = positionnedElement;
                    break;
                }
            }

            #endregion

            #region Check whether user has clicked on a Container

            Submenu submenu = null;
            // There is no early exit here. HandleMousePosition runs on every open submenu in every
            // group, and the last match in enumeration order is the one kept.
            foreach (var groupKvp in context.RenderData.Menu)
            {
                bool matched = false;
                foreach (var openSubmenu in groupKvp.Value.Where(m => m.IsOpen))
                {
                    matched = openSubmenu.HandleMousePosition(context.ControlLocalCoordinates, HitTestProvider);
                    if (matched)
                    {
                        submenu = openSubmenu;
                        matched = false;
                    }
                }
            }

            #endregion

            // Example: a pointer over an open submenu whose LastHoveredElement is an item returns
            // that item. Over a submenu gap, it returns the submenu. Over the central circle, the
            // positioned element wins.
            return element != null ? (IUIElement)element : submenu?.LastHoveredElement != null ? submenu.LastHoveredElement : submenu;
        }

        #region Events

        /// <summary>
        /// Submenu and menu item events use the submenu or item as sender. UI element events use
        /// the positioned element, and leave-all uses null.
        /// </summary>
        public event EventHandler<MenuMouseEventArgs> OnSubMenuEnter;
        public event EventHandler<MenuMouseEventArgs> OnSubMenuLeave;
        public event EventHandler<MenuMouseEventArgs> OnSubMenuMove;
        public event EventHandler<MenuMouseEventArgs> OnLeaveAllSubMenus;

        public event EventHandler<MenuMouseEventArgs> OnMenuItemEnter;
        public event EventHandler<MenuMouseEventArgs> OnMenuItemLeave;
        public event EventHandler<MenuMouseEventArgs> OnMenuItemMove;
        public event EventHandler<MenuMouseEventArgs> OnMenuItemMouseDown;
        public event EventHandler<MenuMouseEventArgs> OnMenuItemMouseUp;

        public event EventHandler<MenuMouseEventArgs> OnUIElementEnter;
        public event EventHandler<MenuMouseEventArgs> OnUIElementLeave;
        public event EventHandler<MenuMouseEventArgs> OnUIElementMove;
        public event EventHandler<MenuMouseEventArgs> OnUIElementMouseDown;
        public event EventHandler<MenuMouseEventArgs> OnUIElementMouseUp;

        protected void RaiseSubMenuEnter(object sender, MenuMouseEventArgs args) => OnSubMenuEnter?.Invoke(sender, args);
        protected void RaiseSubMenuLeave(object sender, MenuMouseEventArgs args) => OnSubMenuLeave?.Invoke(sender, args);
        protected void RaiseSubMenuMove(object sender, MenuMouseEventArgs args) => OnSubMenuMove?.Invoke(sender, args);

        protected void RaiseMenuItemEnter(object sender, MenuMouseEventArgs args)
        {
            // The logged ID comes from the destination pair, which is the currently hovered item,
            // and not necessarily the sender.
            LoggersManager.GetLogger(LoggerType.UserInterface).Debug($"Raise menu item enter event, Item={args.Destination.segment?.ID}, X={args.OriginalMouseEvent.Location.X},Y={args.OriginalMouseEvent.Location.Y}");
            OnMenuItemEnter?.Invoke(sender, args);
        }
        protected void RaiseMenuItemLeave(object sender, MenuMouseEventArgs args)
        {
            LoggersManager.GetLogger(LoggerType.UserInterface).Debug($"Raise menu item leave event, Item={args.Destination.segment?.ID}, X={args.OriginalMouseEvent.Location.X},Y={args.OriginalMouseEvent.Location.Y}");
            OnMenuItemLeave?.Invoke(sender, args);
        }
        protected void RaiseMenuItemMove(object sender, MenuMouseEventArgs args)
        {
            LoggersManager.GetLogger(LoggerType.UserInterface).Debug($"Raise menu item move event, Item={args.Destination.segment?.ID}, X={args.OriginalMouseEvent.Location.X},Y={args.OriginalMouseEvent.Location.Y}");
            OnMenuItemMove?.Invoke(sender, args);
        }
        protected void RaiseLeaveAllMenus(object sender, MenuMouseEventArgs args) => OnLeaveAllSubMenus?.Invoke(sender, args);

        protected void RaiseMenuItemMouseDown(object sender, MenuMouseEventArgs args) => OnMenuItemMouseDown?.Invoke(sender, args);
        protected void RaiseMenuItemMouseUp(object sender, MenuMouseEventArgs args) => OnMenuItemMouseUp?.Invoke(sender, args);

        protected void RaiseUIElementEnter(object sender, MenuMouseEventArgs args) => OnUIElementEnter?.Invoke(sender, args);
        protected void RaiseUIElementLeave(object sender, MenuMouseEventArgs args) => OnUIElementLeave?.Invoke(sender, args);
        protected void RaiseUIElementMove(object sender, MenuMouseEventArgs args) => OnUIElementMove?.Invoke(sender, args);
        protected void RaiseUIElementMouseDown(object sender, MenuMouseEventArgs args) => OnUIElementMouseDown?.Invoke(sender, args);
        protected void RaiseUIElementMouseUp(object sender, MenuMouseEventArgs args) => OnUIElementMouseUp?.Invoke(sender, args);

        /// <summary>
        /// Reads the hover fields at the moment of the call. In the move handler it runs after the
        /// fields are reassigned, so the source is the previous pair and the destination is the
        /// current one.
        /// </summary>
        private MenuMouseEventArgs CreateRadialMenuEventArgs(MouseEventArgs e) => new(
            (_PreviousHoveredSubMenu, _PreviousHoveredMenuItem),
            (_HoveredSubMenu, _HoveredMenuItem),
            e);
        /// <summary>
        /// The submenu slots are null. Only the previous and current positioned elements are
        /// carried, read at the moment of the call.
        /// </summary>
        private MenuMouseEventArgs CreateUIElementEventArgs(MouseEventArgs e) => new(
            (null, _PreviousHoveredPositionnedItem),
            (null, _HoveredPositionnedItem),
            e);
        #endregion
    }
}
