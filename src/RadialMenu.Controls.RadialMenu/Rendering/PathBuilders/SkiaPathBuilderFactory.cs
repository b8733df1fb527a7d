/*
 * Builds the SkiaSharp outlines of the radial menu's elements, picking a builder class by element
 * type. Each builder's ComputeCacheKey reads the element's shape settings and the draw context,
 * scales them to screen pixels, keeps them in fields and returns them as a tuple key.
 * BuildPathCore then draws from those fields, so it relies on the key having been computed first.
 */
using System;

using RadialMenu.Controls.Base.Rendering;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.Utilities;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Rendering.PathBuilders.CommonUtils;

using SkiaSharp;

namespace RadialMenu.Controls.RadialMenu.Rendering.PathBuilders;

/// <summary>
/// Path builders of the radial menu's elements: a submenu's ring, a menu item's ring sector, the central circle.
/// </summary>
public class SkiaPathBuilderFactory : IPathBuilderFactory<IUIElement>
{
    public IPathBuilder GetBuilder(IUIElement element, PathUsage usage)
    {
        // Any other element type throws an ArgumentException naming the type.
        return element switch
        {
            Submenu _ => new SubmenuPathBuilder(usage),
            MenuItem _ => new MenuItemPathBuilder(usage),
            CentralCircle _ => new CentralCirclePathBuilder(usage),
            _ => throw new ArgumentException("No path builder registered for type " + element.GetType().Name)
        };
    }

    /// <summary>
    /// The item's sector of its level's ring, trimmed by half the item gap on each side, with rounded corners.
    /// </summary>
    private sealed class MenuItemPathBuilder(PathUsage usage) : PathBuilder<MenuItem>(usage)
    {
        private SKPoint _Center;
        private float _InnerRadius;
        private float _OuterRadius;
        private float _LinearGap;
        private float _CornerRadius;

        protected override object ComputeCacheKey()
        {
            this._Center = CenterOf(this.Context!, this.ScaleService!);
            // Both radii come from the element's level, so the items of one level share the same
            // ring.
            this._InnerRadius = this.ScaleService!.ScaleValue((float)this.Element!.Config.Shape.GetLevelInnerRadius(this.Element.Level));
            this._OuterRadius = this.ScaleService.ScaleValue((float)this.Element.Config.Shape.GetLevelOuterRadius(this.Element.Level));
            // A gap or corner radius that is negative after scaling is clamped to zero.
            this._LinearGap = Math.Max(0f, this.ScaleService.ScaleValue(this.Element.Config.Shape.MenuItemLinearGap));
            this._CornerRadius = Math.Max(0f, this.ScaleService.ScaleValue(this.Element.Config.Shape.MenuItemCornerRadius));

            // Every value that shapes the path is in the key, including the unscaled angles, so a
            // change of settings, level, scale, offset or sector gives a new key.
            return (this._Center, this._InnerRadius, this._OuterRadius, this._LinearGap, this._CornerRadius, this.Element.Geometry.StartAngle, this.Element.Geometry.EndAngle);
        }

        protected override SKPath BuildPathCore() => SectorPathBuilderUtils.BuildSectorWithGapPath(
            this._Center, this._InnerRadius, this._OuterRadius, this.Element!.Geometry.StartAngle, this.Element.Geometry.EndAngle,
            this._LinearGap, true, true, this._CornerRadius, 0.0001, 0.001f);
    }

    /// <summary>
    /// A circle of the settings' center radius.
    /// </summary>
    private sealed class CentralCirclePathBuilder(PathUsage usage) : PathBuilder<CentralCircle>(usage)
    {
        private SKPoint _Center;
        private float _Radius;

        protected override object ComputeCacheKey()
        {
            this._Center = CenterOf(this.Context!, this.ScaleService!);
            // With a scale of 1.5, a center radius of 40 becomes 60.
            this._Radius = this.ScaleService!.ScaleValue(this.Element!.Config.Shape.CenterRadius);
            return (this._Center, this._Radius);
        }

        protected override SKPath BuildPathCore()
        {
            SKPath path = new SKPath();
            path.AddCircle(this._Center.X, this._Center.Y, this._Radius);
            return path;
        }
    }

    /// <summary>
    /// The offset is added before scaling: center (200, 200), offset (10, 0) and scale 2 give (420,
    /// 400).
    /// </summary>
    private static SKPoint CenterOf(IDrawContext context, IScreenScaleService scaleService) => new SKPoint(
        scaleService.ScaleValue(context.Center.X + context.CenterOffset.X),
        scaleService.ScaleValue(context.Center.Y + context.CenterOffset.Y));
}
