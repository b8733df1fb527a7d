using System;
using Eto.Forms;
using RadialMenu.Controls.Base.View;
using RadialMenu.Controls.DropDown.DropdownToggle.Models;
using RadialMenu.Controls.DropDown.DropdownToggle.ViewModel;
using RadialMenu.Controls.DropDown.Shared.Models;
using RadialMenu.Settings;

namespace RadialMenu.Controls.DropDown.DropdownToggle.View
{
    // Toggle control that hosts the toggle ViewModel.
    internal class DropdownToggleControl : MonoShapeSkiaCtrl<DropdownToggleViewModel, DropdownToggleElement, RadialMenu.Controls.DropDown.DropdownToggle.Rendering.DropdownToggleRenderData>
    {
        // Event forwarder: Notify outer control when ViewModel opens/closes via toggle
        public event EventHandler? Opened;
        public event EventHandler? Closed;

        // Hover-check - used by parent DropdownControl to keep popup open while hovering
        public bool IsHovered => _ViewModel.IsHovered;

        // Public constructor that creates a toggle ViewModel from the provided theme
        public DropdownToggleControl(int width, int height, DropDownTheme theme)
            : base(new DropdownToggleViewModel(theme))
        {
            // The flag must be set before UpdateShadowConfiguration, which does nothing while the
            // shadow layer is disabled. Default ShadowSettings decide the starting state.
            EnableShadowLayer = _ShouldEnableShadowLayer(new ShadowSettings());
            Width = width;
            Height = height;
            // Width and Height are assigned first so the shadow is configured for the real size.
            UpdateShadowConfiguration();

            // Listen for ViewModel open/close events (user or programmatic)
            _ViewModel.Opened += OnViewModelOpened;
            _ViewModel.Closed += OnViewModelClosed;

            // The subscription only exists when the theme has a Toggle; SetTheme removes it before
            // swapping themes.
            if (_ViewModel.Theme?.Toggle is not null)
            {
                _ViewModel.Theme.Toggle.PropertyChanged += OnThemePropertyChanged;
            }

            // Keep ViewModel dimensions synced with control size
            SizeChanged += (s, e) =>
            {
                _ViewModel.Width = Width;
                _ViewModel.Height = Height;
                UpdateShadowConfiguration();
                Invalidate();
            };
        }

        // Set toggle label text
        public void SetText(string text)
        {
            _ViewModel.Text = text;
            Invalidate();
        }

        // Update theme properties at runtime (exposed to outer control)
        public void SetTheme(DropDownTheme theme)
        {
            // Detach from the old toggle theme first, so its later changes no longer repaint this
            // control.
            if (_ViewModel.Theme?.Toggle is not null)
            {
                _ViewModel.Theme.Toggle.PropertyChanged -= OnThemePropertyChanged;
            }

            _ViewModel.Theme = theme;

            if (theme?.Toggle is not null)
            {
                theme.Toggle.PropertyChanged += OnThemePropertyChanged;
            }

            UpdateShadowConfiguration();
            Invalidate();
        }

        // Update shadow settings and refresh rendering
        public void SetShadowSettings(ShadowSettings? settings)
        {
            var nextSettings = settings ?? new ShadowSettings();

            _ViewModel.SetShadowSettings(nextSettings);
            // Recompute the flag before UpdateShadowConfiguration, because a disabled layer skips
            // configuration entirely.
            EnableShadowLayer = _ShouldEnableShadowLayer(nextSettings);
            UpdateShadowConfiguration();
            Invalidate();
        }

        // Expose Open/Close so outer control can control state programmatically
        public void Open(bool fireEvent = false)
        {
            _ViewModel.Open(fireEvent);
        }

        public void Close(bool fireEvent = false)
        {
            _ViewModel.Close(fireEvent);
            Invalidate();
        }

        // Forward mouse events to ViewModel and invalidate canvas when toggles are clicked
        protected override void InitMouseEvents()
        {
            MouseEnter += (sender, e) =>
            {
                if (_ViewModel.OnMouseEnter(sender, e)) Invalidate();
            };
            MouseLeave += (sender, e) =>
            {
                if (_ViewModel.OnMouseLeave(sender, e)) Invalidate();
            };
            MouseDown += (sender, e) =>
            {
                // Mark the event handled only when the ViewModel reports a change.
                if (_ViewModel.OnMouseDown(sender, e))
                {
                    Invalidate();
                    e.Handled = true;
                }
            };
            MouseMove += (sender, e) =>
            {
                if (_ViewModel.OnMouseMove(sender, e))
                {
                    Invalidate();
                    e.Handled = true;
                }
            };
        }

        private void OnViewModelOpened(object? sender, EventArgs e)
        {
            // Re-raised with this control as sender, so listeners never see the ViewModel.
            Opened?.Invoke(this, EventArgs.Empty);
        }

        private void OnViewModelClosed(object? sender, EventArgs e)
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }

        private void OnThemePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only CornerRadius changes the shadow outline; every other property just needs a
            // repaint.
            if (e.PropertyName == nameof(DropDownToggleTheme.CornerRadius))
            {
                UpdateShadowConfiguration();
            }

            Invalidate();
        }

        private void UpdateShadowConfiguration()
        {
            if (!EnableShadowLayer)
                return;

            ConfigureShadow();
        }

        /// <summary>
        /// The shadow is on only when enabled with positive opacity, e.g. Enabled with Opacity 0
        /// stays off.
        /// </summary>
        private static bool _ShouldEnableShadowLayer(ShadowSettings? settings) =>
            settings?.Enabled == true && settings.Opacity > 0;
    }
}
