/*
 * Holds the dropdown's state (items, selected index, open flag, size, theme) and raises the events
 * DropdownControl turns into toggle text and popup visibility. Items arrive directly through Items
 * or through SetDataStore, which copies the source and rebuilds DropdownItems with the text and
 * key bindings; every assignment to Items restamps each item. Selecting by index, text or key all
 * ends in SelectItem(int), the only place SelectionChanged is raised.
 */
using RadialMenu.Controls.DropDown.DropdownList.Models;
using RadialMenu.Controls.DropDown.Popup;
using RadialMenu.Controls.DropDown.Shared.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RadialMenu.Controls.DropDown.ViewModels
{
    // ViewModel for DropdownControl.
    // Responsible for managing state and notifying view of changes.
    internal class DropdownViewModel
    {
        // Event raised when selection changes (index or text updated)
        public event EventHandler<EventArgs>? SelectionChanged;

        // Event raised when dropdown opens
        public event EventHandler<EventArgs>? DropdownOpened;

        // Event raised when dropdown closes
        public event EventHandler<EventArgs>? DropdownClosed;

        // Dropdown items and state
        private List<DropdownItem> _Items = new List<DropdownItem>();
        /// <summary>
        /// Own copy of the source entries; changes to the caller's collection are not seen until
        /// SetDataStore runs again.
        /// </summary>
        private readonly List<object> _DataStore = new List<object>();
        /// <summary>
        /// -1 means no selection; SelectedItem is then null and ToggleText falls back to the
        /// placeholder.
        /// </summary>
        private int _SelectedIndex = -1;
        private DropDownTheme _Theme = new DropDownTheme();
        private int _Width = 200;
        private int _ToggleHeight = 35;
        private bool _IsOpen = false;
        private Func<object, string> _ItemTextBinding = item => item?.ToString() ?? string.Empty;
        /// <summary>
        /// By default an entry is its own key, so SelectItemByKey compares with Equals against the
        /// source object.
        /// </summary>
        private Func<object, object?> _ItemKeyBinding = item => item;
        public List<DropdownItem> Items
        {
            get => _Items;
            set
            {
                // A null list becomes empty. The caller's list object itself is kept, so items
                // added to it later skip the restamping.
                _Items = value ?? new List<DropdownItem>();
                _ApplyItemsMetadataAndValidateSelection();   
            }
        }
        public IReadOnlyList<object> DataStore => _DataStore;
        public int SelectedIndex { get => _SelectedIndex; private set => _SelectedIndex = value; }
        public DropdownItem? SelectedItem => _SelectedIndex >= 0 && _SelectedIndex < _Items.Count ? _Items[_SelectedIndex] : null;
        public object? SelectedValue => SelectedItem?.Value;
        public object? SelectedKey => SelectedItem?.Key;
        public DropDownTheme Theme
        {
            get => _Theme;
            set
            {
                _Theme = value;
                // Update theme reference for all items (Layout should be called after)
                foreach (var item in _Items)
                    item.DropDownTheme = value;
            }
        }
        public int Width
        {
            get => _Width;
            set
            {
                _Width = value;
                // Update width for all items
                foreach (var item in _Items)
                    item.Width = value;
            }
        }

        public int Height
        {
            get => _ToggleHeight;
            set
            {
                _ToggleHeight = value;
                // Layout not needed - items have fixed heights
            }
        }
        public bool IsOpen { get => _IsOpen; private set => _IsOpen = value; }
        public string ToggleText => SelectedItem?.Text ?? "Select...";

        public Func<object, string> ItemTextBinding
        {
            get => _ItemTextBinding;
            set
            {
                // Null restores the default. Rebuilding replaces Items with items made from the
                // data store, so a list assigned directly through Items is replaced too, by an
                // empty one when no data store was set.
                _ItemTextBinding = value ?? (item => item?.ToString() ?? string.Empty);
                _RebuildItemsFromDataStore();
            }
        }

        public Func<object, object?> ItemKeyBinding
        {
            get => _ItemKeyBinding;
            set
            {
                _ItemKeyBinding = value ?? (item => item);
                _RebuildItemsFromDataStore();
            }
        }

        public void SetDataStore(IEnumerable? dataStore)
        {
            // Captured before the rebuild replaces the items, so the selection can follow the same
            // key into the new list.
            var previousSelectedKey = SelectedKey;

            _DataStore.Clear();
            if (dataStore != null)
            {
                foreach (var item in dataStore)
                    _DataStore.Add(item);
            }

            _RebuildItemsFromDataStore();

            // Selection is cleared and then looked up by key, silently. Example: key "b" was
            // selected and the new store lacks it, so the index ends at -1 with no event.
            if (previousSelectedKey != null)
            {
                SelectItem(-1, raiseEvent: false);
                SelectItemByKey(previousSelectedKey, raiseEvent: false);
                return;
            }

            if (_SelectedIndex >= _Items.Count)
            {
                SelectItem(_Items.Count > 0 ? 0 : -1, raiseEvent: false);
            }
        }

        // Public method to select an item programmatically
        public void SelectItem(int index, bool raiseEvent = true)
        {
            // Accept 0..Count-1 or -1 to clear selection
            if (index < -1 || index >= _Items.Count) return;

            // Update selection state on items
            foreach (var it in _Items) it.IsSelected = false;

            // Only -1..Count-1 get here; out-of-range calls return with no change and no event.
            // Re-selecting the current index still raises SelectionChanged.
            _SelectedIndex = index;
            if (_SelectedIndex >= 0)
                _Items[_SelectedIndex].IsSelected = true;

            // Notify that selection changed so the view can update
            if (raiseEvent)
                SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Selects item by display text (retains backward compatibility).
        /// </summary>
        public void SelectItem(string text, bool raiseEvent = true)
        {
            // FindIndex gives -1 when no text matches, which clears the selection; with duplicate
            // texts the first wins.
            SelectItem(_Items.FindIndex(x => x.Text == text), raiseEvent);
        }

        public void SelectItemByKey(object key, bool raiseEvent = true)
        {
            for (var i = 0; i < _Items.Count; i++)
            {
                // Static Equals tolerates null keys; the first match wins, and no match leaves the
                // selection untouched with no event.
                if (Equals(_Items[i].Key, key))
                {
                    SelectItem(i, raiseEvent);
                    return;
                }
            }
        }

        // Request to open the dropdown
        public void OpenDropdown()
        {
            if (_Items.Count == 0) return; // nothing to show
            if (_IsOpen) return;
            _IsOpen = true;
            DropdownOpened?.Invoke(this, EventArgs.Empty);
        }

        // Request to close the dropdown
        public void CloseDropdown()
        {
            // The guard turns repeated close requests from the popup and toggle paths into no-ops,
            // so DropdownClosed fires once per open.
            if (!_IsOpen) return;
            _IsOpen = false;
            DropdownClosed?.Invoke(this, EventArgs.Empty);
        }

        public void ToggleDropdown()
        {
            if (_IsOpen)
                CloseDropdown();
            else
                OpenDropdown();
        }

        private void _ApplyItemsMetadataAndValidateSelection()
        {
            for (var i = 0; i < _Items.Count; i++)
            {
                _Items[i].Index = i;
                _Items[i].DropDownTheme = _Theme;
                _Items[i].Width = _Width;
                // Selection flags are recomputed from the index, so flags carried over on reused
                // items do not linger.
                _Items[i].IsSelected = i == _SelectedIndex;
            }

            // Clamp after the list shrinks: index 4 with a new two-item list becomes 0, an empty
            // list gives -1, both without an event.
            if (_SelectedIndex >= _Items.Count)
            {
                SelectItem(_Items.Count > 0 ? 0 : -1, raiseEvent: false);
            }
        }

        private void _RebuildItemsFromDataStore()
        {
            var items = new List<DropdownItem>(_DataStore.Count);
            foreach (var item in _DataStore)
            {
                var text = _ItemTextBinding?.Invoke(item) ?? string.Empty;
                // A null key from the binding falls back to the source entry.
                var key = _ItemKeyBinding?.Invoke(item) ?? item;
                items.Add(new DropdownItem(text, item) { Key = key });
            }

            Items = items;
        }
    }
}
