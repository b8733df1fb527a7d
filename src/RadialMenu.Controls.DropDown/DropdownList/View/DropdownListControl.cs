/*
 * Wraps a DropdownListViewModel in a Skia-drawn Eto control. The view model owns the items, size,
 * hover state and hit testing. The control sizes itself from the view model's content size,
 * forwards mouse input to it, and redraws only when the view model reports a visual change. Clicks
 * the view model resolves are raised again as ItemSelected, and changes to the theme's list
 * properties trigger a redraw.
 */
using System;
using RadialMenu.Controls.Base.View;
using RadialMenu.Controls.DropDown.DropdownList.Models;
using RadialMenu.Controls.DropDown.DropdownList.Rendering;
using RadialMenu.Controls.DropDown.DropdownList.ViewModel;
using RadialMenu.Controls.DropDown.Shared.Models;
using RadialMenu.Settings;
using System.Collections.Generic;
using Eto.Forms;
using RadialMenu.Controls.Base.Models;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Controls.DropDown.DropdownList.View;

/// <summary>
/// Payload of ItemSelected, copied field for field from the view model's ItemClickedEventArgs.
/// </summary>
public class ItemSelectedEventArgs : EventArgs
{
    public int ItemIndex { get; set; }
    public DropdownItem Item { get; set; } = default!;
}

public class DropdownListControl : CompositeSkiaCtrl<DropdownListViewModel, IDropdownListElement, DropdownListRenderData>
{
    public event EventHandler<ItemSelectedEventArgs>? ItemSelected;

    public int ContentWidth => _ViewModel.ContentWidth;
    public int ContentHeight => _ViewModel.ContentHeight;

    public DropdownListControl(List<DropdownItem> items,
        DropDownTheme theme,
        int minimumWidth
        )
        : base(new DropdownListViewModel(items, theme, minimumWidth))
    {
        EnableShadowLayer = false;
        
        // The control's size comes from the list model behind the view model, and SetItems repeats
        // this after replacing the items.
        Width = _ViewModel.ContentWidth;
        Height = _ViewModel.ContentHeight;

        _ViewModel.ItemClicked += OnViewModelItemClicked;
        // Subscribes only when the theme has a List section, and any change there just triggers a
        // redraw.
        if (_ViewModel.Theme?.List is { } themeList)
            themeList.PropertyChanged += OnThemePropertyChanged;
    }

    protected override void InitMouseEvents()
    {
        // Forward Mouse events to the ViewModel
        MouseMove += (sender, e) => {
            if(_ViewModel!.OnMouseMove(sender, e)) Invalidate(); // Trigger redraw on hover
        };
        MouseLeave += (sender, e) => {
            if(_ViewModel!.OnMouseLeave(sender, e)) Invalidate();
        };

        // MouseDown's return value is ignored because selection is reported through ItemClicked
        // instead.
        MouseDown += (sender, e) => {
            _ViewModel!.OnMouseDown(sender, e);
        };
    }

    private void OnViewModelItemClicked(object? sender, ItemClickedEventArgs e)
    {
        ItemSelected?.Invoke(this, new ItemSelectedEventArgs { ItemIndex = e.ItemIndex, Item = e.Item });
    }

    private void OnThemePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        Invalidate();
    }

    public void SetItems(List<DropdownItem> items)
    {
        _ViewModel.SetItems(items);
        Width = _ViewModel.ContentWidth;
        Height = _ViewModel.ContentHeight;
        Invalidate(elapsedTimeMs: -1);
    }
}
