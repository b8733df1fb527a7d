using Eto.Drawing;
using Eto.Forms;
using RadialMenu.Controls.Base.Core;
using RadialMenu.Controls.Base.View;
using RadialMenu.Controls.DropDown.DropdownList.Models;
using RadialMenu.Controls.DropDown.DropdownList.View;
using RadialMenu.Controls.DropDown.DropdownToggle.Models;
using RadialMenu.Controls.DropDown.DropdownToggle.Rendering;
using RadialMenu.Controls.DropDown.DropdownToggle.View;
using RadialMenu.Controls.DropDown.Popup;
using RadialMenu.Controls.DropDown.Shared.Models;
using RadialMenu.Controls.DropDown.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using RadialMenu.Settings;

namespace RadialMenu.Controls.DropDown
{
    // Public composite control that wires together ViewModel ↔ Toggle ↔ Popup.
    public class DropdownControl : PixelLayout
    {
        // ViewModel that manages state and events
        private readonly DropdownViewModel _viewModel;

        // Toggle button control
        private readonly DropdownToggleControl _toggleControl;

        // Popup list window (nullable until layout is loaded)
        private DropDownPopupForm? _popup;

        // Public events
        public event EventHandler<EventArgs>? SelectionChanged;
        public event EventHandler<EventArgs>? Opened;
        public event EventHandler<EventArgs>? Closed;

        // Public properties exposed to callers
        public DropDownTheme Theme
        {
            get => _viewModel.Theme;
            set 
            {
                _viewModel.Theme = value;
                // The popup takes the view model's theme only when _InitDropDownPopup builds it.
                _toggleControl?.SetTheme(value);
            }
        }

        /// <summary>
        /// This is the view model's live list, not a copy.
        /// </summary>
        public List<DropdownItem> Items => _viewModel.Items;

        public DropdownItem? SelectedItem => _viewModel.SelectedItem;

        public int SelectedIndex => _viewModel.SelectedIndex;

        public object? SelectedValue => _viewModel.SelectedValue;

        public object? SelectedKey => _viewModel.SelectedKey;
        public IEnumerable DataStore
        {
            get => _viewModel.DataStore;
            set
            {
                // The view model rebuilds its items first, then a popup that is already loaded
                // gets them. The toggle text is then refreshed, since the selected item's text may
                // differ.
                _viewModel.SetDataStore(value);
                _popup?.SetItems(_viewModel.Items);
                _UpdateToggleText();
            }
        }

        public Func<object, string> ItemTextBinding
        {
            get => _viewModel.ItemTextBinding;
            set
            {
                // A new text binding changes what each item shows, so the items go to the popup
                // again and the toggle text is recomputed.
                _viewModel.ItemTextBinding = value;
                _popup?.SetItems(_viewModel.Items);
                _UpdateToggleText();
            }
        }

        public Func<object, object?> ItemKeyBinding
        {
            get => _viewModel.ItemKeyBinding;
            set
            {
                // A new key binding can change which item SelectedKey resolves to, so the views
                // are refreshed the same way as for text.
                _viewModel.ItemKeyBinding = value;
                _popup?.SetItems(_viewModel.Items);
                _UpdateToggleText();
            }
        }

        // Constructor: control creation and wiring
        private ShadowSettings _shadowSettings = new ShadowSettings();

        /// <summary>
        /// The popup is not built here. It needs the screen, so it waits for LoadComplete.
        /// </summary>
        public DropdownControl()
        {
            // Create ViewModel
            _viewModel = new DropdownViewModel();

            // Create toggle control
                _toggleControl = new DropdownToggleControl(_viewModel.Width, _viewModel.Height, _viewModel.Theme);
                // One settings instance is shared by the toggle and, later, the popup.
                // SetShadowSettings replaces it for both.
                _toggleControl.SetShadowSettings(_shadowSettings);

            // Set control size
            Width = _viewModel.Width;
            // The initial size comes from the view model's defaults. After that, SizeChanged
            // pushes the control size back into the toggle and the view model.
            Height = _viewModel.Height;

            // Add toggle to this layout
            Add(_toggleControl, 0, 0);

            // Wire toggle events
            _toggleControl.Opened += OnToggleControlOpened;
            _toggleControl.Closed += OnToggleControlClosed;

            // Wire ViewModel events
            _viewModel.SelectionChanged += OnViewModelSelectionChanged;
            _viewModel.DropdownOpened += OnViewModelDropdownOpened;
            _viewModel.DropdownClosed += OnViewModelDropdownClosed;

            // Handle resize
            SizeChanged += (s, e) =>
            {
                // Update toggle control size to match this control
                _toggleControl.Height = this.Height;
                _toggleControl.Width = this.Width;

                // Also update ViewModel dimensions (triggers layout for items)
                _viewModel.Height = this.Height;
                _viewModel.Width = this.Width;
            };

            // When layout is loaded, finish initialization (screen-dependent parts)
            LoadComplete += (s, e) => _InitDropDownPopup();
        }

        // Initialize screen-dependent popup setup. Called on LoadComplete.
        private void _InitDropDownPopup()
        {
            // Offset of the popup from the toggle
            var relativeOffset = new PointF(0, 0);

            // Close the popup of an earlier load, then create the popup instance
            _popup?.Close();
            // OnPopupClosed clears whatever _popup holds, so the old form is closed before the
            // field takes the new one.
            _popup = new DropDownPopupForm(
                _viewModel.Items,
                _viewModel.Theme,
                _toggleControl, // used for positioning/hit detection
                relativeOffset,
                _shadowSettings
            );

            // Wire popup events
            _popup.Closed += OnPopupClosed;
            _popup.ItemSelected += OnPopupItemSelected;
            _popup.Hidden += OnPopupHidden;

            // Initially hide popup until dropdown is opened
                _popup.Visible = false;
        }

        // Toggle control was clicked (request open/close)
        private void OnToggleControlOpened(object? sender, EventArgs e)
        {
            // Toggle clicks go through the view model, and its events then show or hide the popup.
            // This keeps a single open state.
            _viewModel.OpenDropdown();
        }

        private void OnToggleControlClosed(object? sender, EventArgs e)
        {
            _viewModel.CloseDropdown();
        }

        // ViewModel signals dropdown opened — show popup
        private void OnViewModelDropdownOpened(object? sender, EventArgs e)
        {
            // Notify external listeners first
            Opened?.Invoke(this, EventArgs.Empty);

            // Show the popup window
            _popup!.Show();
        }

        // ViewModel signals dropdown closed — hide popup
        private void OnViewModelDropdownClosed(object? sender, EventArgs e)
        {
            // The popup is hidden and the toggle reset before listeners hear Closed. Opened, in
            // contrast, is raised before the popup shows.
            _popup?.Hide();
            _toggleControl.Close();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        // ViewModel selection changed — update toggle text and re-raise public event
        private void OnViewModelSelectionChanged(object? sender, EventArgs e)
        {
            _UpdateToggleText();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        // Update toggle control text from ViewModel
        private void _UpdateToggleText()
        {
            _toggleControl?.SetText(_viewModel.ToggleText);
        }

        // Popup lost focus — close dropdown unless toggle is hovered (keep open if hovering toggle)
        private void OnPopupHidden(object? sender, EventArgs e)
        {
            // If user still hovers the toggle, keep open
            if (_toggleControl.IsHovered)
                return;

            // Otherwise close
            _toggleControl.Close();
            // Both the toggle state and the view model state are closed, so the arrow and the
            // popup stay in step.
            _viewModel.CloseDropdown();
        }

        // Popup fully closed — cleanup internal references
        private void OnPopupClosed(object? sender, EventArgs e)
        {
            // After this, _popup is null. Calls through _popup?. do nothing until the next
            // LoadComplete builds a popup.
            if (_popup != null)
            {
                _popup.Closed -= OnPopupClosed;
                _popup.ItemSelected -= OnPopupItemSelected;
                _popup.Hidden -= OnPopupHidden;
                _popup = null;
            }
        }

        // Item selected in popup — update ViewModel and close dropdown
        private void OnPopupItemSelected(object? sender, ItemSelectedEventArgs e)
        {
            // Selection comes before closing, so SelectionChanged and the toggle text update
            // arrive before Closed.
            _viewModel.SelectItem(e.ItemIndex);
            _viewModel.CloseDropdown();
        }

        // Programmatically set items and refresh views
        public void SetItems(List<DropdownItem> items)
        {
            // The view model takes the list, then a loaded popup gets it, and the toggle text
            // follows the current selection.
            _viewModel.Items = items;
            _popup?.SetItems(_viewModel.Items);
            _UpdateToggleText();
        }

        public void SelectItem(int index, bool raiseEvent = true)
        {
            _viewModel.SelectItem(index, raiseEvent);
            // The toggle text otherwise follows OnViewModelSelectionChanged. When no event is
            // raised, the text is refreshed here instead.
            if (!raiseEvent)
                _UpdateToggleText();
        }

        public void SelectItem(string name, bool raiseEvent = true)
        {
            _viewModel.SelectItem(name, raiseEvent);
            if (!raiseEvent)
                _UpdateToggleText();
        }

        public void SelectKey(object key, bool raiseEvent = true)
        {
            _viewModel.SelectItemByKey(key, raiseEvent);
            if (!raiseEvent)
                _UpdateToggleText();
        }

        public void SetShadowSettings(ShadowSettings? settings)
        {
            // A null argument resets to default settings. Both children get the same new instance.
            _shadowSettings = settings ?? new ShadowSettings();
            _toggleControl?.SetShadowSettings(_shadowSettings);
            _popup?.SetShadowSettings(_shadowSettings);
        }

        /// <summary>
        /// Pushes animation ticks through the internal toggle control. Call this from a
        /// host control's animation loop.
        /// </summary>
        public bool Invalidate(float elapsedMs) => _toggleControl?.Invalidate(elapsedMs) ?? false;
    }
}
