/*
 * Shows a dropdown list in its own borderless, topmost window just below an anchor control, with a
 * separate DropDownShadowForm kept behind it. The first Show call hooks the parent window's moves,
 * the popup's close and its focus loss; later calls only reposition and reveal it. Every resize or
 * move also repositions the shadow window, and Hide hides both windows and raises Hidden. Item
 * picks from the list are re-raised as this form's ItemSelected, and closing the form disposes the
 * shadow window and drops its event handlers.
 */
using System;
using System.Collections.Generic;

using Eto.Forms;
using Eto.Drawing;

using RadialMenu.Controls.DropDown.DropdownList.Models;
using RadialMenu.Controls.DropDown.DropdownList.View;
using RadialMenu.Controls.DropDown.Shared.Models;

using AppKit;

namespace RadialMenu.Controls.DropDown.Popup
{
    internal class DropDownPopupForm : Form
    {
        DropdownListControl _listControl;
        DropDownShadowForm _shadowForm;
        Control _anchorControl;
        Form _parentForm;
        DropDownTheme _theme;
        Settings.ShadowSettings _shadowSettings;
        PointF _relativeOffset;
        bool _isShown;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler Hidden;

        public DropDownPopupForm(List<DropdownItem> items, DropDownTheme theme, Control anchorControl, PointF relativeOffset, Settings.ShadowSettings shadowSettings)
        {
            _theme = theme;
            _anchorControl = anchorControl;
            _relativeOffset = relativeOffset;
            _shadowSettings = shadowSettings ?? new Settings.ShadowSettings();
            
            Title = "radialmenu_dropdownlist";
            WindowStyle = WindowStyle.None;
            MovableByWindowBackground = false;
            AutoSize = false;
            Resizable = false;
            ShowInTaskbar = false;
            ShowActivated = true;
            Topmost = true;
            SetupPlatformSpecificProperties();
            // The list is built with the anchor's width, and the form takes the list's content
            // size, so the shadow window below can be sized from the same numbers.
            _listControl = new DropdownListControl(items, theme, anchorControl.Width);
            _listControl.ItemSelected += OnListControlItemSelected;
            Size = new Size(_listControl.ContentWidth, _listControl.ContentHeight);
            
            Content = _listControl;
            Padding = 0;
            _shadowForm = new DropDownShadowForm(_listControl.ContentWidth, _listControl.ContentHeight, theme, _shadowSettings);
        }

        private void OnListControlItemSelected(object sender, ItemSelectedEventArgs e)
        {
            ItemSelected?.Invoke(this, e);
        }

        public void Show()
        {
            // The flag makes the event hookups and the native Show happen once; repeated Show
            // calls after Hide only make the form visible again.
            if (!_isShown)
            {
                _isShown = true;
                _parentForm = _anchorControl.ParentWindow as Form;
                if (_parentForm != null)
                {
                    _parentForm.LocationChanged += OnParentFormLocationChanged;
                }
                
                this.Closed += OnPopupClosed;
                // Losing focus, such as a click elsewhere, hides the popup rather than closing it,
                // so it can be shown again with the same list.
                this.LostFocus += (s, e) => Hide();
                base.Show();
            }

            // Positioning comes before the windows are made visible; the shadow appears only when
            // shadows are enabled with non-zero opacity.
            UpdatePosition();
            if (_shadowForm != null)
            {
                _shadowForm.Visible = _shadowSettings.Enabled && _shadowSettings.Opacity > 0;
            }
            Visible = true;
            _listControl?.Invalidate();
        }

        public void Hide()
        {
            Visible = false;
            if (_shadowForm != null)
            {
                _shadowForm.Visible = false;
            }
            Hidden?.Invoke(this, EventArgs.Empty);
        }

        public void UpdatePosition()
        {
            if (_anchorControl == null)
                return;

            PointF anchorScreenPos = _anchorControl.PointToScreen(PointF.Empty);
            // The popup sits 2 units under the anchor's bottom edge plus the offset; an anchor at
            // (100, 200) with height 30 and offset (5, 0) puts the popup at (105, 232).
            PointF popupScreenPos = new PointF(anchorScreenPos.X + _relativeOffset.X, anchorScreenPos.Y + _anchorControl.Height + 2 + _relativeOffset.Y);
            Location = new Point((int)popupScreenPos.X, (int)popupScreenPos.Y);
            // The shadow window is placed from the truncated integer location, so both windows
            // move together.
            _shadowForm?.UpdatePosition(Location);
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            if (_shadowForm != null)
            {
                _shadowForm.Dispose();
                _shadowForm = null;
            }
            if (_parentForm != null)
            {
                _parentForm.LocationChanged -= OnParentFormLocationChanged;
                _parentForm.GotFocus -= OnParentFormGotFocus;
                _parentForm = null;
            }
            if (_listControl != null)
            {
                _listControl.ItemSelected -= OnListControlItemSelected;
            }
        }
        
        private void OnParentFormLocationChanged(object sender, EventArgs e)
        {
            UpdatePosition();
        }

        private void OnParentFormGotFocus(object sender, EventArgs e)
        {
            Hide();
        }
        
        public void SetShadowSettings(Settings.ShadowSettings shadowSettings)
        {
            _shadowSettings = shadowSettings ?? new Settings.ShadowSettings();
            _shadowForm?.SetShadowSettings(_shadowSettings);
            if (_shadowForm != null)
            {
                // The shadow is revealed only if the popup itself is visible.
                _shadowForm.Visible = Visible && _shadowSettings.Enabled && _shadowSettings.Opacity > 0;
            }
            UpdatePosition();
        }

        public void SetItems(List<DropdownItem> items)
        {
            if (_listControl == null)
                return;

            _listControl.SetItems(items);
            int newWidth = _listControl.ContentWidth;
            int newHeight = _listControl.ContentHeight;
            // New items can change both dimensions, so the popup and shadow windows are resized
            // and then repositioned.
            Size = new Size(newWidth, newHeight);
            _shadowForm?.SetContentSize(newWidth, newHeight);
            UpdatePosition();
        }

        // The style is registered once for the class, so no form is kept by the registry
        static DropDownPopupForm()
        {
            Styles.Add<DropDownPopupForm>("DropDownPopupFormStyle", _MacOsStyle);
        }

        protected void SetupPlatformSpecificProperties()
        {
            this.Style = "DropDownPopupFormStyle";
        }

        private static void _MacOsStyle(DropDownPopupForm form)
        {
            form.BackgroundColor = Colors.Transparent;

            var controlObject = form?.ControlObject;
            var transparent = NSColor.FromRgba(0, 0, 0, 0);
            // Besides the Eto background, the native control object's BackgroundColor is set by
            // reflection to a fully clear NSColor, and the NSWindow is read from the handler's
            // Control property.
            controlObject.GetType().GetProperty("BackgroundColor").SetValue(controlObject, transparent);

            var nsWindow = (NSWindow)form?.Handler.GetType().GetProperty("Control").GetValue(form.Handler);
            // The native window shadow is off because DropDownShadowForm draws the shadow; the
            // floating level and HidesOnDeactivate false keep the popup above normal windows and
            // visible when the app loses activation.
            nsWindow.HasShadow = false;
            nsWindow.Level = NSWindowLevel.Floating;
            nsWindow.HidesOnDeactivate = false;
        }
    }
}
