using System;
using System.Linq;
using Eto.Drawing;
using RadialMenu.Controls.Base.Rendering;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.Rendering.Renderers;
using RadialMenu.Controls.Base.Utilities;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Rendering.Drawers;
using SkiaSharp;

namespace RadialMenu.Controls.RadialMenu.Rendering.Renderer;

/// <summary>
/// Animates and draws the radial menu: its visible submenus level by level, each with its animated scale and position
/// and masked by its items' final shapes, then the central circle.
/// </summary>
public class RadialMenuRenderer(
    IScreenScaleService screenScaleService,
    SkiaDrawerFactory drawerFactory,
    IPathBuilderCacheService<IUIElement> pathBuilderService)
    : ControlRendererBase<IUIElement, RadialMenuRenderData>(screenScaleService, drawerFactory, pathBuilderService)
{
    /// <summary>
    /// Every submenu animates, whether visible or not. The method returns true if anything changed.
    /// </summary>
    public override bool Animate(float elapsedMs, RadialMenuRenderData renderData)
    {
        bool changed = false;
        // A null Menu is treated as empty.
        foreach (Submenu submenu in (renderData.Menu ?? new MenuContents()).SelectMany(level => level.Value))
        {
            changed |= submenu.Animate(elapsedMs);
        }

        foreach (IPositionnedElement element in renderData.UIElements)
        {
            changed |= element.Animate(elapsedMs);
        }

        return changed;
    }

    public override bool Render(RadialMenuRenderData renderData, IDrawContext context, SKCanvas canvas)
    {
        PointF center = ScreenScaleService!.ScalePoint(new PointF(context.Center.X + context.CenterOffset.X, context.Center.Y + context.CenterOffset.Y));

        // Levels are drawn in ascending key order, so higher levels paint over lower ones.
        foreach (var level in (renderData.Menu ?? new MenuContents()).OrderBy(level => level.Key))
        {
            foreach (Submenu submenu in level.Value.Where(submenu => submenu.IsVisible))
            {
                // The submenu slides along its middle angle and grows from the menu's center
                float position = ScreenScaleService.ScaleValue(submenu.GetProperty<float>(Submenu.SubmenuProperties.Position));
                float scale = submenu.GetProperty<float>(Submenu.SubmenuProperties.Scale);
                double angle = (submenu.Geometry.StartAngle + submenu.Geometry.EndAngle) / 2;

                // The mask is built before the transforms are applied. The drawers map it into
                // local space through the inverse canvas matrix.
                PrepareMaskForElement(submenu, context);
                ApplyTransforms(canvas, center.X + position * (float)Math.Cos(angle), center.Y + position * (float)Math.Sin(angle), 0f, scale, scale);
                // Translating back by the center makes the scale act about the menu's center. For
                // example, at scale 0.5 a point 100 units from the center lands 50 units from the
                // slid center.
                canvas.Translate(-center.X, -center.Y);

                foreach (IElement item in submenu.Items)
                {
                    DrawElement(item, context, canvas);
                }

                RestoreTransforms(canvas);
                // Clearing the mask keeps the UI elements drawn below from being clipped.
                context.Mask = null;
            }
        }

        // UI elements are drawn after every level, so they sit on top.
        foreach (IPositionnedElement element in renderData.UIElements)
        {
            DrawElement(element, context, canvas);
        }

        return true;
    }

    /// <summary>
    /// The drawers clip a submenu's items to the shapes they have once the submenu is open.
    /// </summary>
    protected override void PrepareMaskForElement(IUIElement element, IDrawContext context)
    {
        context.Mask = PathBuilderService!.GetPathBuilder(element, PathUsage.Mask, context, ScreenScaleService).BuildPath();
    }
}
