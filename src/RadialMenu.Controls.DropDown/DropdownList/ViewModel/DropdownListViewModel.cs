/*
 * Holds the dropdown's items and a list background model, builds render data on each pass, and
 * turns mouse positions into hover and click state. Hit testing asks each item's hit-testable
 * shape whether it contains the point, and the first match yields that item's Index. Hover flags
 * live on the items, and _LastHoveredIndex remembers the previous result so the handlers can
 * report whether a redraw is needed.
 */
using NativeControl.Platform.Control;
using RadialMenu.Controls.Base.Rendering;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.ViewModel;
using RadialMenu.Controls.DropDown.DropdownList.Models;
using RadialMenu.Controls.DropDown.DropdownList.Rendering;
using RadialMenu.Controls.DropDown.DropdownList.Rendering.Drawers;
using RadialMenu.Controls.DropDown.DropdownList.Rendering.Renderer;
using RadialMenu.Controls.DropDown.DropdownList.Rendering.PathBuilders;
using RadialMenu.Controls.DropDown.Shared.Models;
using RadialMenu.Settings;
using SkiaSharp;
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Controls.DropDown.DropdownList.ViewModel;

public class ItemClickedEventArgs : EventArgs
{
    public int ItemIndex { get; set; }
    public DropdownItem Item { get; set; } = default!;
}

public class DropdownListViewModel :
    CompositeBaseViewModel<IDropdownListElement, DropdownListRenderData>
{
    private readonly DropdownListModel _ListBackground;
    private ShadowSettings? _ShadowSettings;

    /// <summary>
    /// -1 means no item is hovered, and both SetItems and OnMouseLeave reset it to that.
    /// </summary>
    private int _LastHoveredIndex = -1;
    public List<DropdownItem> Items { get; }

    public event EventHandler<ItemClickedEventArgs>? ItemClicked;

    // Required inputs
    public int ContentWidth => _ListBackground.Width;
    public int ContentHeight => _ListBackground.Height;
    public DropDownTheme Theme => _ListBackground.DropDownTheme;

    public DropdownListViewModel(
        List<DropdownItem> items,
        DropDownTheme theme,
        int minimumWidth)
        : base(new DropdownListPathBuilderFactory())
    {
        Items = items;
        _Renderer = new DropdownListRenderer(_ScreenScaleService, new DropdownListDrawerFactory(), this);
        _ListBackground = new DropdownListModel(items, theme, minimumWidth);

        // Every item gets the list's width and theme so they all lay out at one width, but Index
        // is assigned only in SetItems.
        foreach (var item in items)
        {
            item.Width = _ListBackground.Width;
            item.DropDownTheme = theme;
        }
    }

    public void SetItems(List<DropdownItem> items)
    {
        // When the caller passes the view model's own list, the copy is skipped, since clearing
        // first would empty the source. A null list leaves Items empty.
        if (!ReferenceEquals(Items, items))
        {
            Items.Clear();
            if (items is not null) Items.AddRange(items);
        }

        // Renumbering keeps Index equal to list position, which OnMouseDown relies on when it
        // looks up Items[selectedIndex].
        for (var index = 0; index < Items.Count; index++)
        {
            Items[index].Index = index;
            Items[index].Width = _ListBackground.Width;
            Items[index].DropDownTheme = Theme;
        }

        _LastHoveredIndex = -1;
    }

    public void SetShadowSettings(ShadowSettings? settings)
    {
        _ShadowSettings = settings ?? new ShadowSettings();
    }

    public override bool Animate(float elapsedTime)
    {
        var renderData = new DropdownListRenderData(_ListBackground, Items, _ShadowSettings);
        return _Renderer.Animate(elapsedTime, renderData); // Pass time to your drawers
    }

    public override bool Render(SKCanvas canvas)
    {
        // Render data is rebuilt on every pass so the base class always sees the current items and
        // shadow settings.
        RenderData = new DropdownListRenderData(_ListBackground, Items, _ShadowSettings);
        return base.Render(canvas);
    }

    public override bool RenderShadow(SKCanvas canvas)
    {
        RenderData = new DropdownListRenderData(_ListBackground, Items, _ShadowSettings);
        return base.RenderShadow(canvas);
    }

    public override ShadowPadding GetShadowPadding()
    {
        RenderData = new DropdownListRenderData(_ListBackground, Items, _ShadowSettings);
        return base.GetShadowPadding();
    }

    // --- MOUSE HANDLERS ---
    public override bool OnMouseEnter(object? sender, MouseEventArgs e) => false;

    public override bool OnMouseMove(object? sender, MouseEventArgs e)
    {
        var hoveredIndex = GetItemIndexAtPosition(e.Location);
        var previousHoveredIndex = _LastHoveredIndex;
        
        // Update Model State
        for (int i = 0; i < Items.Count; i++)
        {
            // Every item's flag is rewritten, so at most one item is hovered, and a miss (-1)
            // clears them all.
            Items[i].IsHovered = (i == hoveredIndex);
        }
        _LastHoveredIndex = hoveredIndex;

        // Returns true only when the hovered item changed. Moving within item 2 compares 2 with 2
        // and gives no redraw, while moving into a gap compares -1 with 2 and gives a redraw.
        return previousHoveredIndex != _LastHoveredIndex;
    }

    public override bool OnMouseLeave(object? sender, MouseEventArgs e)
    {
        foreach (var item in Items) item.IsHovered = false;
        _LastHoveredIndex = -1;
        // Always reports a change, so leaving the control redraws even when nothing was hovered.
        return true;
    }

    public override bool OnMouseDown(object? sender, MouseEventArgs e)
    {
        var selectedIndex = GetItemIndexAtPosition(e.Location);
        // Only a hit raises ItemClicked. A press outside every item returns false and does
        // nothing.
        if (selectedIndex != -1) {
            ItemClicked?.Invoke(this, new ItemClickedEventArgs { ItemIndex = selectedIndex, Item = Items[selectedIndex] });
            return true; 
        }
        return false; 
    }

    public override bool OnMouseUp(object? sender, MouseEventArgs e) => false;

    private int GetItemIndexAtPosition(PointF pos)
    {
        foreach (DropdownItem item in Items)
        {
            // Items are tested in list order and the first one containing the point wins, so
            // overlapping shapes resolve to the earlier item.
            if (_ItemContainsPoint(item, pos)) return item.Index;
        }
        return -1;
    }
    
    private bool _ItemContainsPoint(IDropdownListElement item, PointF pos)
    {
        // A missing hit tester counts as a miss.
        var hitTester = GetHitTestable(item, _DrawContext, _ScreenScaleService);
        if (hitTester is not null && hitTester.ContainsPoint(pos.X, pos.Y))
        {
            return true;
        }

        return false;
    }
}
