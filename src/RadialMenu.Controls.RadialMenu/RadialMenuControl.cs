/*
 * Hosts a radial menu on a Skia-drawn composite base control and forwards nearly all behavior to a
 * RadialMenuViewModel created in the constructor. Size changes give the view model a new center,
 * and settings, contents and offsets pass straight through; Invalidate asks for a redraw after
 * offset changes. The public menu events use custom accessors that subscribe on the view model's
 * events, so handlers are stored there, not in this class. Mouse input is routed by
 * EnableGlobalMouseTracking: local move, enter and leave reach the view model only when it is
 * false, the global versions only when it is true, and down and up always pass through.
 */
using Eto.Drawing;
using Eto.Forms;
using RadialMenu.Controls.Base.Core;
using RadialMenu.Controls.Base.Models;
using RadialMenu.Controls.Base.View;
using RadialMenu.Controls.RadialMenu.Models;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using RadialMenu.Controls.RadialMenu.Rendering.Renderer;
using RadialMenu.Controls.RadialMenu.ViewModel;
using RadialMenu.Settings;
using RadialMenu.Utilities;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Controls.RadialMenu;

public class RadialMenuControl : CompositeSkiaCtrl<RadialMenuViewModel, IUIElement, RadialMenuRenderData>, IRadialMenuControl
{
	////////////////////////////////////////////////
	/// Public
	////////////////////////////////////////////////
	#region Public Properties
	/////////////////////////////////////////////

	public PointF DrawingCenterOffset => _ViewModel.DrawingCenterOffset;

	#endregion
	////////////////////////////////////////////////

	#region Public Methods
	/////////////////////////////////////////////

	public RadialMenuControl() : base(new RadialMenuViewModel())
	{
		EnableShadowLayer = false;
	}

	public void UpdateCenterOffset(PointF offset)
	{
		_ViewModel.UpdateCenterOffset(offset);
		// The view model only stores the offset, and Invalidate forces a repaint. Without it the
		// menu stays drawn at the old offset until something else triggers a redraw.
		Invalidate();
	}

	#endregion

	#region ViewModel Proxy
	/////////////////////////////////////////////

	protected override void OnSizeChanged(EventArgs e)
	{
		base.OnSizeChanged(e);
		// Width and Height are integers, so the halves are computed with integer division before
		// they become floats. For example, a width of 301 and a height of 200 give the center
		// (150, 100).
		PointF center = new(Width / 2, Height / 2);
		_ViewModel.UpdateCenter(center);
	}

	#region Properties

	/// <summary>
	/// Reads the hovered item from the view model's mouse handler. It is null when nothing is under
	/// the pointer.
	/// </summary>
	public IElement? CurrentHoveredElement => _ViewModel.MouseEventsHandler.HoveredItem;

	#endregion

	#region Public Methods

	public void SetRadialMenuSettings(RadialMenuSettings settings)
	{
		// A null argument is ignored, so the settings already applied stay in effect.
		if (settings is null) { return; }
		_ViewModel.SetRadialMenuSettings(settings);
	}

	public void SetMenuContents(MenuContents menuContents)
	{
		_ViewModel.SetMenuContents(menuContents);
	}

	public void EnableMouseEvents() => _ViewModel.EnableMouseEvents();

	public void DisableMouseEvents() => _ViewModel.DisableMouseEvents();

	#endregion

	#region Events

	public event EventHandler<MenuMouseEventArgs> OnSubMenuEnter
	{
		add { _ViewModel.OnSubMenuEnter += value; }
		remove { _ViewModel.OnSubMenuEnter -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnSubMenuLeave
	{
		add { _ViewModel.OnSubMenuLeave += value; }
		remove { _ViewModel.OnSubMenuLeave -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnSubMenuMove
	{
		add { _ViewModel.OnSubMenuMove += value; }
		remove { _ViewModel.OnSubMenuMove -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnLeaveAllSubMenus
	{
		add { _ViewModel.OnLeaveAllSubMenus += value; }
		remove { _ViewModel.OnLeaveAllSubMenus -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnMenuItemEnter
	{
		add { _ViewModel.OnMenuItemEnter += value; }
		remove { _ViewModel.OnMenuItemEnter -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnMenuItemLeave
	{
		add { _ViewModel.OnMenuItemLeave += value; }
		remove { _ViewModel.OnMenuItemLeave -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnMenuItemMove
	{
		add { _ViewModel.OnMenuItemMove += value; }
		remove { _ViewModel.OnMenuItemMove -= value; }
	}

	/// <summary>
	/// The public menu-item names map to the view model's segment events. Subscribers to
	/// OnMenuItemMouseDown and OnMenuItemMouseUp therefore receive segment presses and releases.
	/// </summary>
	public event EventHandler<MenuMouseEventArgs> OnMenuItemMouseDown
	{
		add { _ViewModel.OnSegmentMouseDown += value; }
		remove { _ViewModel.OnSegmentMouseDown -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnMenuItemMouseUp
	{
		add { _ViewModel.OnSegmentMouseUp += value; }
		remove { _ViewModel.OnSegmentMouseUp -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnUIElementEnter
	{
		add { _ViewModel.OnUIElementEnter += value; }
		remove { _ViewModel.OnUIElementEnter -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnUIElementLeave
	{
		add { _ViewModel.OnUIElementLeave += value; }
		remove { _ViewModel.OnUIElementLeave -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnUIElementMove
	{
		add { _ViewModel.OnUIElementMove += value; }
		remove { _ViewModel.OnUIElementMove -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnUIElementMouseDown
	{
		add { _ViewModel.OnUIElementMouseDown += value; }
		remove { _ViewModel.OnUIElementMouseDown -= value; }
	}

	public event EventHandler<MenuMouseEventArgs> OnUIElementMouseUp
	{
		add { _ViewModel.OnUIElementMouseUp += value; }
		remove { _ViewModel.OnUIElementMouseUp -= value; }
	}

	#endregion
	#endregion

	////////////////////////////////////////////
	#region Mouse Event Handler

	protected override void InitMouseEvents()
	{
		// Subscribes the local handlers on the base control's events. Move, enter and leave are
		// filtered by the tracking mode, while down and up are not.
		base.MouseMove += PerformMouseMoved;
		base.MouseEnter += PerformMouseEnter;
		base.MouseLeave += PerformMouseLeave;
		base.MouseDown += PerformMouseDown;
		base.MouseUp += PerformMouseUp;
	}

	private void PerformMouseMoved(object? s, MouseEventArgs e)
	{
		// While global tracking is on, local move, enter and leave events are dropped. The global
		// handlers deliver the same calls then, so the view model does not see each movement
		// twice.
		if (EnableGlobalMouseTracking is false)
			_ViewModel.OnMouseMove(s, e);
	}

	private void PerformMouseEnter(object? s, MouseEventArgs e)
	{
		if (EnableGlobalMouseTracking is false)
			_ViewModel.OnMouseEnter(s, e);
	}

	private void PerformMouseLeave(object? s, MouseEventArgs e)
	{
		if (EnableGlobalMouseTracking is false)
			_ViewModel.OnMouseLeave(s, e);
	}

	private void PerformMouseDown(object? s, MouseEventArgs e)
	{
		// Presses and releases are forwarded in both tracking modes, because only the local
		// control raises them here.
		_ViewModel.OnMouseDown(s, e);
	}

	private void PerformMouseUp(object? s, MouseEventArgs e)
	{
		_ViewModel.OnMouseUp(s, e);
	}

	private void PerformGlobalMouseMove(object? s, GlobalMouseEventArgs e)
	{
		if (EnableGlobalMouseTracking)
		{
			// Logs each global move at debug level before forwarding it, which can produce many
			// log entries during tracking.
			LoggersManager.GetLogger(LoggerType.Window).Debug("Global mouse tracker event 'mouse move'");
			_ViewModel.OnMouseMove(s, e);
		}
	}

	private void PerformGlobalMouseEnter(object? s, GlobalMouseEventArgs e)
	{
		if (EnableGlobalMouseTracking)
		{
			_ViewModel.OnMouseEnter(s, e);
		}
	}

	private void PerformGlobalMouseLeave(object? s, GlobalMouseEventArgs e)
	{
		if (EnableGlobalMouseTracking)
		{
			_ViewModel.OnMouseLeave(s, e);
		}
	}

	private void OnDragMove(object? s, Eto.Forms.DragEventArgs e)
	{
		LoggersManager.GetLogger(LoggerType.Debug).Debug("Drag move handler : call view model mouse move");
		// Turns the drag position into an ordinary mouse event so the view model's hover logic
		// keeps running while something is dragged over the menu. The wheel delta is null and the
		// pressure is fixed at 1.
		MouseEventArgs evt = new(
					e.Buttons,
					e.Modifiers,
					e.Location,
					null,
					1);
		// Accepts copy, move and link drops, so the drag source can use any of these effects over
		// the menu.
		e.Effects = DragEffects.Copy | DragEffects.Move | DragEffects.Link;
		_ViewModel.OnMouseMove(s, evt);
	}


	#endregion
}
