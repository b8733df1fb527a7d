/*
 * Drives the dropdown toggle button: it keeps a DropdownToggleElement as its model, hit-tests
 * mouse input against the drawn shape to update hover and open state, and builds fresh render data
 * from the model and the latest shadow settings before animating, rendering, drawing the shadow or
 * measuring padding. A click inside the shape flips the open flag and raises Opened or Closed,
 * which DropdownToggleControl forwards outward; Open and Close called from code stay silent unless
 * fireEvent is true.
 */
using System;
using RadialMenu.Controls.Base.ViewModel;
using RadialMenu.Controls.DropDown.DropdownToggle.Models;
using RadialMenu.Controls.DropDown.DropdownToggle.Rendering;
using RadialMenu.Controls.DropDown.DropdownToggle.Rendering.Drawers;
using RadialMenu.Controls.DropDown.DropdownToggle.Rendering.Renderer.PathBuilders;
using RadialMenu.Controls.DropDown.Shared.Models;
using Eto.Forms;
using SkiaSharp;
using RadialMenu.Settings;

namespace RadialMenu.Controls.DropDown.DropdownToggle.ViewModel
{
    // ViewModel for DropdownToggleControl.
    // Wraps a DropdownToggleElement to render the toggle + text.
    internal class DropdownToggleViewModel : MonoShapeBaseViewModel<DropdownToggleElement, DropdownToggleRenderData>
    {

        // Events forwarded from ViewModel for the outer DropdownControl to consume
        public event EventHandler? Opened;
        public event EventHandler? Closed;

        // Public state exposed from the model
        public bool IsHovered => Model.IsHovered;
        public string Text
        {
            get => Model.Text;
            set => Model.Text = value;
        }
        public bool IsOpen
        {
            get => Model.IsOpen;
            set => Model.IsOpen = value;
        }
        public DropDownTheme Theme
        {
            get => Model.DropdownTheme;
            set => Model.DropdownTheme = value;
        }
        public int Width
        {
            get => Model.Width;
            set => Model.Width = value;
        }
        public int Height
        {
            get => Model.Height;
            set => Model.Height = value;
        }
        private ShadowSettings? _ShadowSettings;

        // Constructor - create the embedded DropdownToggleElement from a DropDownTheme.
        public DropdownToggleViewModel(DropDownTheme theme)
            : base(new DropDownTogglePathBuilderFactory())
        {

            // Built after the base constructor has run, so _ScreenScaleService from the base is
            // available; the renderer also receives this view model.
            _Renderer = new Rendering.Renderer.DropdownToggleRenderer(
                _ScreenScaleService,
                new DropdownToggleDrawerFactory(),
                this
            );

            // The model starts at 0×0; DropdownToggleControl assigns the real size right after
            // construction and keeps it synced on resize. The placeholder matches
            // DropdownViewModel.ToggleText's fallback until SetText replaces it.
            Model = new DropdownToggleElement
            {
                Width = 0,
                Height = 0,
                DropdownTheme = theme,
                Text = "Select..."
            };
        }

        public void SetShadowSettings(ShadowSettings? settings)
        {
            // Null becomes default settings; before the first call the field is null and render
            // data is built with null.
            _ShadowSettings = settings ?? new ShadowSettings();
        }

        /// <summary>
        /// A new object on each call, so the renderer sees the model's current state and the latest
        /// shadow settings.
        /// </summary>
        private DropdownToggleRenderData _CreateRenderData()
        {
            return new DropdownToggleRenderData(Model, _ShadowSettings);
        }

        public override bool Animate(float elapsedTime)
        {
            var renderData = _CreateRenderData();
            return _Renderer.Animate(elapsedTime, renderData);
        }

        public override bool Render(SKCanvas canvas)
        {
            // RenderData is rebuilt before the base draws, so the frame reflects changes made
            // since the last paint.
            RenderData = _CreateRenderData();
            return base.Render(canvas);
        }

        public override bool RenderShadow(SKCanvas canvas)
        {
            RenderData = _CreateRenderData();
            return base.RenderShadow(canvas);
        }

        public override NativeControl.Platform.Control.ShadowPadding GetShadowPadding()
        {
            RenderData = _CreateRenderData();
            return base.GetShadowPadding();
        }

        public override bool OnMouseEnter(object? sender, MouseEventArgs e)
        {
            // Entering the control outside the drawn shape sets no hover; OnMouseMove picks it up
            // once the pointer reaches the shape.
            if (_IsPointInShape(e.Location.X, e.Location.Y))
            {
                Model.IsHovered = true;
                Model.UpdateFadeAnimation();
                return true;
            }
            return false;
        }

        public override bool OnMouseMove(object? sender, MouseEventArgs e)
        {
            if (_IsPointInShape(e.Location.X, e.Location.Y))
            {
                // Reports a change only when hover flips on, so a repaint happens once per entry
                // rather than on every move. Moving off the shape while still inside the control
                // does not clear hover; only OnMouseLeave does.
                if (!Model.IsHovered)
                {
                    Model.IsHovered = true;
                    Model.UpdateFadeAnimation();
                    return true;
                }
            }
            return false;
        }

        public override bool OnMouseLeave(object? sender, MouseEventArgs e)
        {
            // Cleared without a hit test and always reports a change, so leaving always repaints.
            Model.IsHovered = false;
            Model.UpdateFadeAnimation();
            return true;
        }

        public override bool OnMouseDown(object? sender, MouseEventArgs e)
        {
            if (_IsPointInShape(e.Location.X, e.Location.Y))
            {
                // User clicks fire the events, which DropdownControl turns into OpenDropdown or
                // CloseDropdown on its own view model.
                if (IsOpen)
                    Close(fireEvent: true);
                else
                    Open(fireEvent: true);
                return true;
            }
            return false;
        }

        public override bool OnMouseUp(object? sender, MouseEventArgs e)
        {
            return false;
        }

        // Public methods used by DropdownControl to drive open/close

        public void Open(bool fireEvent = false)
        {
            // Only the flag is set here; the fade animation is updated on Close and on hover
            // changes.
            IsOpen = true;
            if (fireEvent)
                Opened?.Invoke(this, EventArgs.Empty);
        }

        public void Close(bool fireEvent = false)
        {
            IsOpen = false;
            Model.UpdateFadeAnimation();
            if (fireEvent)
                Closed?.Invoke(this, EventArgs.Empty);
        }

        private bool _IsPointInShape(float x, float y)
        {
            // The hit-testable shape is rebuilt on every call from the current model, draw context
            // and screen scale; a null result counts as a miss.
            var hitTestable = GetHitTestable(Model, _DrawContext, _ScreenScaleService);
            if (hitTestable != null && hitTestable.ContainsPoint(x, y))
            {
                return true;
            }

            return false;
        }
    }
}
