/*
 * Holds the radial menu's contents, its settings and its positioned UI elements (a central
 * circle), and forwards mouse input to a MouseHandler. Each mouse entry point does nothing unless
 * _IsMouseEventsEnabled is set. When it runs, it builds a fresh MouseHandlerContext from the
 * current render data and the pointer translated into menu-local coordinates. The public events
 * pass straight through to the MouseHandler's events. The view model subscribes its own handlers
 * to them, which open a segment's child submenu when the pointer enters the segment and close
 * submenus when it leaves. SetMenuContents and SetRadialMenuSettings may come in either order,
 * because settings reach the menu hierarchy only once both are present.
 */
using System.Diagnostics;
using Eto.Drawing;
using Eto.Forms;
using RadialMenu.Controls.Base.ViewModel;
using RadialMenu.Controls.RadialMenu.Models;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using RadialMenu.Controls.RadialMenu.Rendering.PathBuilders;
using RadialMenu.Controls.RadialMenu.Rendering.Renderer;
using RadialMenu.Controls.RadialMenu.ViewModel.Mouse;
using RadialMenu.Controls.RadialMenu.ViewModel.Mouse.Handlers;
using RadialMenu.Utilities.Loggers;
using SkiaSharp;

namespace RadialMenu.Controls.RadialMenu.ViewModel
{
    /// <summary>
    /// ViewModel for the radial menu for holding all its components and handling user actions.
    /// </summary>
    public class RadialMenuViewModel : CompositeBaseViewModel<IUIElement, RadialMenuRenderData>, IRadialMenuViewModel
    {
        /// <summary>
        /// Uses (-1, -1) to mean no previous move, and OnMouseLeave restores it, so the first move
        /// after re-entry is dispatched unless it lands exactly on (-1, -1).
        /// </summary>
        private PointF _lastMousePosition = new(-1, -1);
        /// <summary>
        /// Guards the compare-and-set of _lastMousePosition in OnMouseMove against the reset in
        /// OnMouseLeave.
        /// </summary>
        private readonly object _mouseLock = new();

        private RadialMenuSettings _RadialMenuSettings;
        private  MenuContents _MenuContents;

        /// <summary>
        /// Holds the most recent context, which SetMenuContents reads to carry over the pointer
        /// coordinates and capture mode.
        /// </summary>
        private IMouseHandlerContext _MouseHandlerContext;
        private bool _IsMouseEventsEnabled;

        #region Mouse management
        public IMouseHandler MouseEventsHandler { get; }

        /// <summary>
        /// These accessors only forward subscriptions to MouseEventsHandler, so the view model
        /// keeps no invocation list of its own, and subscribing before MouseEventsHandler is
        /// assigned would throw.
        /// </summary>
        public event EventHandler<MenuMouseEventArgs> OnSubMenuEnter { add { MouseEventsHandler.OnSubMenuEnter += value; } remove { MouseEventsHandler.OnSubMenuEnter -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnSubMenuLeave { add { MouseEventsHandler.OnSubMenuLeave += value; } remove { MouseEventsHandler.OnSubMenuLeave -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnSubMenuMove { add { MouseEventsHandler.OnSubMenuMove += value; } remove { MouseEventsHandler.OnSubMenuMove -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnLeaveAllSubMenus { add { MouseEventsHandler.OnLeaveAllSubMenus += value; } remove { MouseEventsHandler.OnLeaveAllSubMenus -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnMenuItemEnter { add { MouseEventsHandler.OnMenuItemEnter += value; } remove { MouseEventsHandler.OnMenuItemEnter -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnMenuItemLeave { add { MouseEventsHandler.OnMenuItemLeave += value; } remove { MouseEventsHandler.OnMenuItemLeave -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnMenuItemMove { add { MouseEventsHandler.OnMenuItemMove += value; } remove { MouseEventsHandler.OnMenuItemMove -= value; } }

        /// <summary>
        /// The public name differs from the handler event it maps to: segment down/up subscribes to
        /// OnMenuItemMouseDown/OnMenuItemMouseUp.
        /// </summary>
        public event EventHandler<MenuMouseEventArgs> OnSegmentMouseDown { add { MouseEventsHandler.OnMenuItemMouseDown += value; } remove { MouseEventsHandler.OnMenuItemMouseDown -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnSegmentMouseUp { add { MouseEventsHandler.OnMenuItemMouseUp += value; } remove { MouseEventsHandler.OnMenuItemMouseUp -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnUIElementEnter { add { MouseEventsHandler.OnUIElementEnter += value; } remove { MouseEventsHandler.OnUIElementEnter -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnUIElementLeave { add { MouseEventsHandler.OnUIElementLeave += value; } remove { MouseEventsHandler.OnUIElementLeave -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnUIElementMove { add { MouseEventsHandler.OnUIElementMove += value; } remove { MouseEventsHandler.OnUIElementMove -= value; } }

        public event EventHandler<MenuMouseEventArgs> OnUIElementMouseDown { add { MouseEventsHandler.OnUIElementMouseDown += value; } remove { MouseEventsHandler.OnUIElementMouseDown -= value; } }
        public event EventHandler<MenuMouseEventArgs> OnUIElementMouseUp { add { MouseEventsHandler.OnUIElementMouseUp += value; } remove { MouseEventsHandler.OnUIElementMouseUp -= value; } }

        /// <summary>
        /// Has to run after MouseEventsHandler is assigned, because each += goes through the
        /// forwarding accessors above.
        /// </summary>
        private void _InitMenuEvents()
        {
            OnMenuItemEnter += _OnMenuItemEnter;
            OnMenuItemLeave += _OnMenuItemLeave;
            OnMenuItemMove += _OnMenuItemMove;

            OnSubMenuEnter += _OnSubMenuEnter;
            OnSubMenuMove += _OnSubMenuMove;
            OnSubMenuLeave += _OnSubMenuLeave;

            OnLeaveAllSubMenus += _OnLeaveAllSubMenus;
        }

        #region Mouse
        /// <summary>
        /// The &amp;&amp; short-circuits: while disabled, the handler is not called, the context is
        /// not rebuilt, and the result is false.
        /// </summary>
        public override bool OnMouseEnter(object sender, MouseEventArgs e) => _IsMouseEventsEnabled && MouseEventsHandler.OnMouseEnterHandler(sender, e, _UpdateMouseContext(e.Location));

        public override bool OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_IsMouseEventsEnabled)
            {
                lock (_mouseLock)
                {
                    // Repeat moves to the exact same position are dropped, and false is returned
                    // without rebuilding the context or calling the handler; for example, two
                    // moves at (50, 50) dispatch once.
                    if (e.Location == _lastMousePosition)
                    {
                        var logger = LoggersManager.GetLogger(LoggerType.Perf);
                        logger.Debug($"OnMouseMove coalesced: same position ({e.Location.X}, {e.Location.Y})");

                        return false;
                    }

                    // Only the position bookkeeping happens under the lock, and the handler call
                    // below runs outside it.
                    _lastMousePosition = e.Location;
                }

                return MouseEventsHandler.OnMouseMoveHandler(sender, e, _UpdateMouseContext(e.Location));
            }

            return false;
        }

        public override bool OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (_IsMouseEventsEnabled)
            {
                lock (_mouseLock)
                {
                    // Resetting the sentinel means the next move after the pointer re-enters is
                    // never coalesced with the last move before it left.
                    _lastMousePosition = new PointF(-1, -1);
                }

                return MouseEventsHandler.OnMouseLeaveHandler(sender, e, _UpdateMouseContext(e.Location));
            }

            return false;
        }

        public override bool OnMouseDown(object sender, MouseEventArgs e) => _IsMouseEventsEnabled && MouseEventsHandler.OnMouseDownHandler(sender, e, _UpdateMouseContext(e.Location));

        public override bool OnMouseUp(object sender, MouseEventArgs e) => _IsMouseEventsEnabled && MouseEventsHandler.OnMouseUpHandler(sender, e, _UpdateMouseContext(e.Location));

        #endregion


        #region Menu Events Implementation

        /// <summary>
        /// Entering a segment opens that segment's child submenu, if it has one.
        /// </summary>
        private void _OnMenuItemEnter(object sender, MenuMouseEventArgs e)
        {
            if (e.Destination.segment.Child != null)
            {
                e.Destination.segment.Child.Open(false);
            }
        }

        private void _OnMenuItemMove(object sender, MenuMouseEventArgs e)
        {
        }
        private void _OnMenuItemLeave(object sender, MenuMouseEventArgs e)
        {
            // Closes the source segment's open child unless the pointer moved into that child, so
            // sliding from a segment into its own submenu keeps the submenu open.
            if (e.Source.segment.Child != null && e.Source.segment.Child.IsOpen && e.Destination.container != e.Source.segment.Child)
            {
                e.Source.segment.Child.Close();
            }
        }

        private void _OnSubMenuEnter(object sender, MenuMouseEventArgs e)
        {
        }

        private void _OnSubMenuMove(object sender, MenuMouseEventArgs e)
        {
        }

        private void _OnSubMenuLeave(object sender, MenuMouseEventArgs e)
        {
            // The root submenu (level 0) never closes itself on leave.
            if (((Submenu)sender).Level == 0)
            {
                return;
            }

            Submenu currentSubMenu = (Submenu)sender;
            IContainer dest = e.Destination.container;

            Submenu destSubmenu = null;

            // A null destination means the pointer left every container, so the current submenu
            // closes, and the check further down is skipped.
            if (dest is null)
            {
                currentSubMenu?.Close();
            }
            else
            {
                // On a move to a deeper level, the submenu that counts is the container of the
                // segment that owns the destination. For example, leaving level-1 A into its own
                // level-2 child resolves to A, so A stays open.
                if (dest.Level > currentSubMenu.Level)
                {
                    destSubmenu = dest?.Parent?.Container as Submenu;
                }
                else
                {
                    // On a move to the same or a shallower level, the submenu that counts is the
                    // destination segment's child. For example, leaving level-2 B back onto the
                    // level-1 segment that owns B resolves to B, so B stays open.
                    destSubmenu = e.Destination.segment?.Child as Submenu;
                }
            }

            if (dest is not null && currentSubMenu != destSubmenu)
            {
                // The current submenu closes when the resolved submenu differs from it, including
                // when none was resolved (null != 0 holds), except when the resolved one is the
                // root.
                if (destSubmenu?.Level != 0)
                    currentSubMenu?.Close();
            }
        }

        private void _OnLeaveAllSubMenus(object sender, MenuMouseEventArgs e)
        {
            // Closes every open submenu at level 1 or deeper, deepest level first, then clears the
            // root's segment state.
            _CloseSubmenuRecursive(1);
            _MenuContents.Root.ResetSegmentState();
        }
        #endregion

        private IMouseHandlerContext _UpdateMouseContext(PointF mouseControlCoordinates)
        {
            // Replaces the stored context on every event, so handlers always see render data built
            // from the current contents and elements.
            _MouseHandlerContext = new MouseHandlerContext(_BuildRenderData(), TransformToLocalCoordinates(mouseControlCoordinates), MouseCaptureModeEnabled);
            return _MouseHandlerContext;
        }

        /// <summary>
        /// Transforms the mouse coordinates from the control's coordinates to the menu's local coordinates where the center is aligned with DrawContext's one. 
        /// </summary>
        /// <param name="controlMousePos">Mouse coordinates expressed in the control's coordinates system</param>
        private PointF TransformToLocalCoordinates(PointF controlMousePos) => new(controlMousePos.X - _DrawContext.Center.X - _DrawContext.CenterOffset.X, controlMousePos.Y - _DrawContext.Center.Y - _DrawContext.CenterOffset.Y);
        #endregion

        public PointF DrawingCenterOffset => _DrawContext.CenterOffset;

        /// <summary>
        /// Contains a copy of all the components of the menu under the form of shape path builders + info about drawing
        /// </summary>
        public UIElements UIPositionnedElements { get; private set; } = new();

        private RadialMenuRenderData _BuildRenderData()
        {
            // ToList hands the render data its own list of elements, and the shadow is null while
            // no settings are set.
            return new(_MenuContents, UIPositionnedElements.ToList(), _RadialMenuSettings?.Shadow);
        }

        public RadialMenuViewModel() : base(new SkiaPathBuilderFactory())
        {
            // Runs before any settings exist, so the central circle starts with a null config
            // until SetRadialMenuSettings supplies one.
            _CreateUIElements();

            _Renderer = new RadialMenuRenderer(_ScreenScaleService, new Rendering.Drawers.SkiaDrawerFactory(), this);

            MouseEventsHandler = new MouseHandler(this);

            // The initial context has default coordinates (0, 0), capture off, and no menu
            // contents yet.
            _MouseHandlerContext = new MouseHandlerContext(_BuildRenderData());

            _InitMenuEvents();
        }

        public void SetRadialMenuSettings(RadialMenuSettings settings)
        {
            // A null argument is ignored and the previous settings stay in effect.
            if (settings is null)
            {
                return;
            }

            _RadialMenuSettings = settings;

            // Pushing to the hierarchy does nothing until contents exist; the UI elements are
            // updated either way.
            _ApplyRadialSettingsToMenuHierarchy();
            _ApplyRadialSettingsToUiElements();
        }

        public void SetMenuContents(MenuContents menuContents)
        {
            _MenuContents = menuContents;

            _ApplyRadialSettingsToMenuHierarchy();
            // Key 0 holds the root level, which is opened only when present.
            if (_MenuContents.ContainsKey(0)) _MenuContents.Root.Open();

            // Keeps the previous pointer coordinates and capture mode but rebuilds the render data
            // so later handlers see the new contents.
            _MouseHandlerContext = new MouseHandlerContext(_BuildRenderData(), _MouseHandlerContext.ControlLocalCoordinates, _MouseHandlerContext.CaptureModeEnabled);
        }

        public override bool Animate(float elapsedTime)
        {
            // Animate, Render, RenderShadow and GetShadowPadding each rebuild RenderData first, so
            // the renderer and base class work from current state.
            RenderData = _BuildRenderData();
            return _Renderer.Animate(elapsedTime, RenderData);
        }

        public override bool Render(SKCanvas canvas)
        {
            RenderData = _BuildRenderData();
            return base.Render(canvas);
        }

        public override bool RenderShadow(SKCanvas canvas)
        {
            RenderData = _BuildRenderData();
            return base.RenderShadow(canvas);
        }

        public override NativeControl.Platform.Control.ShadowPadding GetShadowPadding()
        {
            RenderData = _BuildRenderData();
            return base.GetShadowPadding();
        }

        /// <summary>
        /// Moves the draw center. Coordinates of the elements are extracted from this point
        /// </summary>
        public void UpdateCenterOffset(PointF offset) => _DrawContext.CenterOffset = offset;

        /// <summary>
        /// Moves the central circle center to the given screen coordinates
        /// </summary>
        /// <param name="center">New center of the central circle</param>
        public void UpdateCenter(PointF center)
        {
            // Only Center moves the central circle; UpdateCenterOffset changes the offset without
            // touching the circle's position.
            _DrawContext.Center = center;
            _UpdateCentralCirclePos();
        }

        /// <summary>
        /// The flag is read at the start of each mouse entry point, so toggling it affects the next
        /// event only.
        /// </summary>
        public void EnableMouseEvents() => _IsMouseEventsEnabled = true;

        public void DisableMouseEvents() => _IsMouseEventsEnabled = false;

        private void _CreateUIElements()
        {
            CentralCircle center = new(Guid.NewGuid(), _RadialMenuSettings);
            UIPositionnedElements.Add(center);

            _UpdateCentralCirclePos();
        }

        private void _ApplyRadialSettingsToMenuHierarchy()
        {
            if (_MenuContents is null || _RadialMenuSettings is null) return;
            // Each entry pairs a level key with that level's submenus, and both every submenu and
            // every item in it receive the same settings object.
            foreach (var submenus in _MenuContents)
            {
                foreach (Submenu submenu in submenus.Value)
                {

                    submenu.Config = _RadialMenuSettings;

                    foreach (IElement element in submenu.Items)
                    {
                        element.Config = _RadialMenuSettings;
                    }
                }
            }
        }

        private void _ApplyRadialSettingsToUiElements()
        {
            // Every positioned element, including the central circle, shares the one settings
            // instance.
            foreach (IPositionnedElement item in UIPositionnedElements)
            {
                item.Config = _RadialMenuSettings;
            }
        }

        private void _UpdateCentralCirclePos()
        {
            //Updates the Central circle position
            IPositionnedElement central = UIPositionnedElements.FirstOrDefault(el => el is CentralCircle);

            if (central != null)
            {
                // The float center is truncated to ints, so (10.7, 5.2) becomes (10, 5).
                central.Position = new Point((int)_DrawContext.Center.X, (int)_DrawContext.Center.Y);
            }
        }

        private void _CloseSubmenuRecursive(int level, IContainer excludeSubmenu = null)
        {
            // ToList takes a snapshot of the levels, and OrderByDescending closes the deepest
            // levels before their parents.
            foreach (var item in _MenuContents.Where(l => l.Key >= level).OrderByDescending(l => l.Key).ToList())
            {
                foreach (Submenu sub in item.Value.Where(m => m.IsOpen))
                {
                    // Skips only the submenu passed as excludeSubmenu; with null, every open
                    // submenu at or above the level closes.
                    if (excludeSubmenu == null || sub != excludeSubmenu)
                    {
                        _CloseSubmenu(sub);
                    }
                }
            }
        }

        private void _CloseSubmenu(Submenu submenu)
        {
            submenu.Close();
            // Removing then adding keeps at most one subscription per submenu across repeated
            // closes, and since it is attached after Close(), it only sees OnMenuClose raised
            // after that call.
            submenu.OnMenuClose -= OnSubmenuCloseComplete;
            submenu.OnMenuClose += OnSubmenuCloseComplete;
        }

        private void OnSubmenuCloseComplete(object sender, EventArgs e)
        {
            // Handle the closing completion here
            if (sender is Submenu closedMenu)
            {
                LoggersManager.GetLogger(LoggerType.All).Debug($"Submenu ID={closedMenu.ID}, Level={closedMenu.Level} will try to delete submenu if 'On-Demand' submenu");
            }
        }
    }
}
