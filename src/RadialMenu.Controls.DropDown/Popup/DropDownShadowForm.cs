/*
 * Draws the popup's shadow in a separate click-through window that is larger than the popup by the
 * blur reach on each side. Padding on the left and top is computed first, then used both to size
 * the window and to place the ShadowControl inside it. UpdatePosition shifts the window up and
 * left by the same padding, so the control lies exactly under the popup content. With shadows
 * disabled or zero opacity, the padding is zero and the window matches the content size.
 */
using System;

using Eto.Forms;
using Eto.Drawing;

using RadialMenu.Controls.DropDown.Popup.Shadow;
using RadialMenu.Controls.DropDown.Shared.Models;
using RadialMenu.Settings;

using AppKit;

namespace RadialMenu.Controls.DropDown.Popup
{
    /// <summary>
    /// A borderless, non-interactive form used exclusively to host a ShadowControl.
    /// This form is positioned behind the main DropDownPopupForm.
    /// </summary>
    internal class DropDownShadowForm : Form
    {
        private ShadowControl _shadowControl;
        private PixelLayout _layout;
        private ShadowSettings _shadowSettings;
        private float _shadowPaddingLeft;
        private float _shadowPaddingTop;

        // The style is registered once for the class, so no form is kept by the registry
        static DropDownShadowForm()
        {
            Styles.Add<DropDownShadowForm>("MacOsStyle", _MacOsStyle);
        }

        protected void SetupPlatformSpecificProperties()
        {
            this.Style = "MacOsStyle";
        }

        private static void _MacOsStyle(DropDownShadowForm form)
        {
            form.BackgroundColor = Colors.Transparent;

            var controlObject = form?.ControlObject;
            var transparent = NSColor.FromRgba(0, 0, 0, 0);
            controlObject.GetType().GetProperty("BackgroundColor").SetValue(controlObject, transparent);

            var nsWindow = (NSWindow)form?.Handler.GetType().GetProperty("Control").GetValue(form.Handler);
            nsWindow.HasShadow = false;
            nsWindow.Level = NSWindowLevel.Floating;
            nsWindow.HidesOnDeactivate = false;
            // Mouse events pass through this window to whatever is beneath it.
            nsWindow.IgnoresMouseEvents = true;
        }

        public DropDownShadowForm(int contentWidth, int contentHeight, DropDownTheme theme, ShadowSettings shadowSettings)
        {
            _shadowSettings = shadowSettings ?? new ShadowSettings();

            Title = "radialmenu_dropdownshadow";
            WindowStyle = WindowStyle.None;
            MovableByWindowBackground = false;
            AutoSize = false;
            Resizable = false;
            ShowInTaskbar = false;
            ShowActivated = false;
            Topmost = true;
            // Padding must be set before the size and layout calls below, which read it.
            _UpdateShadowPadding();
            SetupPlatformSpecificProperties();

            _shadowControl = new ShadowControl(contentWidth, contentHeight, theme, _shadowSettings);
            _UpdateFormSize(contentWidth, contentHeight);

            _layout = new PixelLayout();
            _layout.Add(_shadowControl, (int)_shadowPaddingLeft, (int)_shadowPaddingTop);
            Content = _layout;
            Padding = 0;
        }

        public void SetShadowSettings(ShadowSettings shadowSettings)
        {
            _shadowSettings = shadowSettings ?? new ShadowSettings();
            _shadowControl?.SetShadowSettings(_shadowSettings);
            _UpdateShadowPadding();
            _UpdateFormSize(_shadowControl.Width, _shadowControl.Height);
            // New settings may change the padding, so the control is moved to the new left and top
            // inset after resizing.
            _layout?.Move(_shadowControl, (int)_shadowPaddingLeft, (int)_shadowPaddingTop);
        }

        public void SetContentSize(int contentWidth, int contentHeight)
        {
            if (_shadowControl == null)
                return;

            _shadowControl.Width = contentWidth;
            _shadowControl.Height = contentHeight;
            _UpdateFormSize(contentWidth, contentHeight);
            // Only the size changes here; the padding depends on the settings alone, so the
            // control keeps its inset.
            _layout?.Move(_shadowControl, (int)_shadowPaddingLeft, (int)_shadowPaddingTop);
            _shadowControl.Invalidate();
        }

        private void _UpdateShadowPadding()
        {
            if (!_shadowSettings.Enabled || _shadowSettings.Opacity == 0)
            {
                _shadowPaddingLeft = 0;
                _shadowPaddingTop = 0;
                return;
            }

            float blurSigma = Math.Max(_shadowSettings.SigmaX, _shadowSettings.SigmaY);
            // Three sigma covers the visible blur; an offset toward the right or bottom shrinks
            // the far-side padding, never below 0. Sigma 4 with offset (2, 3) gives left 10 and
            // top 9.
            _shadowPaddingLeft = Math.Max(0, blurSigma * 3 - _shadowSettings.OffsetX);
            _shadowPaddingTop = Math.Max(0, blurSigma * 3 - _shadowSettings.OffsetY);
        }

        private void _UpdateFormSize(int contentWidth, int contentHeight)
        {
            if (!_shadowSettings.Enabled || _shadowSettings.Opacity == 0)
            {
                Size = new Size(contentWidth, contentHeight);
                return;
            }

            float blurSigma = Math.Max(_shadowSettings.SigmaX, _shadowSettings.SigmaY);
            // The right and bottom grow by the offset instead; with sigma 4, offset (2, 3) and
            // content of 200 by 100, the form becomes 200+10+14 = 224 by 100+9+15 = 124.
            float shadowPaddingRight = blurSigma * 3 + _shadowSettings.OffsetX;
            float shadowPaddingBottom = blurSigma * 3 + _shadowSettings.OffsetY;
            Size = new Size(
                (int)(contentWidth + _shadowPaddingLeft + shadowPaddingRight),
                (int)(contentHeight + _shadowPaddingTop + shadowPaddingBottom));
        }

        public void UpdatePosition(Point contentLocation)
        {
            // The padding is truncated to whole units, matching the inset used in the layout.
            Location = new Point(
                contentLocation.X - (int)_shadowPaddingLeft,
                contentLocation.Y - (int)_shadowPaddingTop);
        }
    }
}
