/*
 * Builds the shape of one submenu level as a ring sector around the scaled menu center.
 * InitializeContext sets the center; ComputeCacheKey then scales the level radii, item gap and
 * corner radius into fields and returns them with the angles as a key. BuildPathCore reads those
 * fields, so it relies on ComputeCacheKey having run for the current element and usage. Drawing
 * and hit-test usages get one wedge for the whole submenu; any other usage gets the per-item
 * wedges, separated by gaps, in one path.
 */
using System.Collections.Generic;
using System.Linq;

using RadialMenu.Controls.Base.Rendering;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.Base.Utilities;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Rendering.PathBuilders.CommonUtils;
using RadialMenu.Utilities.Loggers;

using SkiaSharp;

namespace RadialMenu.Controls.RadialMenu.Rendering.PathBuilders;

public class SubmenuPathBuilder : PathBuilder<Submenu>
{
    private const double MinSweepRadians = 0.0001;
    private Eto.Drawing.PointF Center;
    private const float MinRadiusEpsilon = 0.001f;
    private float _LevelInnerRadius;
    private float _LevelOuterRadius;
    private float _MenuItemLinearGap;
    private float _MenuItemCornerRadius;

    public SubmenuPathBuilder(PathUsage usage)
        : base(usage)
    {
    }

    protected override object ComputeCacheKey()
    {
        this._LevelOuterRadius = this.ScaleService.ScaleValue((float)this.Element.Config.Shape.GetLevelOuterRadius(this.Element.Level));
        this._LevelInnerRadius = this.ScaleService.ScaleValue((float)this.Element.Config.Shape.GetLevelInnerRadius(this.Element.Level));
        // A negative scaled gap or corner radius is treated as 0.
        this._MenuItemLinearGap = System.Math.Max(0f, this.ScaleService.ScaleValue(this.Element.Config.Shape.MenuItemLinearGap));
        this._MenuItemCornerRadius = System.Math.Max(0f, this.ScaleService.ScaleValue(this.Element.Config.Shape.MenuItemCornerRadius));

        // To map correctly the rendered path to the angle math, we need to shift the inner
        // border of the submenu by the LevelGap.
        if (this.Usage == PathUsage.DrawingPath && this.Element.Level != 0)
        {
            this._LevelInnerRadius -= this.ScaleService.ScaleValue(this.Element.Config.Shape.LevelGap);
        }

        // Every input the path depends on goes into a value tuple, so equal inputs give equal
        // keys; the last three values sit in a nested tuple.
        return (
            this.Center.X,
            this.Center.Y,
            this.ScaleService.CurrentScale,
            this.Element.Level,
            this.Element.Geometry.StartAngle,
            this.Element.Geometry.EndAngle,
            this._LevelInnerRadius,
            (this._LevelOuterRadius, this._MenuItemLinearGap, this._MenuItemCornerRadius));
    }

    /// <inheritdoc/>
    public override void InitializeContext(IDrawContext context, IScreenScaleService screenScaleService)
    {
        base.InitializeContext(context, screenScaleService);

        // The context center is scaled first, then the scaled offset is added to it.
        this.Center = this.ScaleService.ScalePoint(this.Context.Center);
        this.Center.X += this.ScaleService.ScaleValue(this.Context.CenterOffset.X);
        this.Center.Y += this.ScaleService.ScaleValue(this.Context.CenterOffset.Y);
    }

    protected override SKPath BuildPathCore()
    {
        LoggersManager.GetLogger(LoggerType.SubmenuPathBuilder).Debug($"Build path for Element={this.Element.GetType()}, Level={this.Element.Level}, Path Usage={this.Usage}");

        if (this.Usage == PathUsage.DrawingPath || this.Usage == PathUsage.HitTestPath)
        {
            return this._BuildGlobalSubmenuPath();
        }

        return this._BuildCompositePathFromMenuItems();
    }

    private SKPath _BuildGlobalSubmenuPath()
    {
        return SectorPathBuilderUtils.BuildSectorPath(
            new SKPoint(this.Center.X, this.Center.Y),
            this._LevelInnerRadius,
            this._LevelOuterRadius,
            this.Element.Geometry.StartAngle,
            this.Element.Geometry.EndAngle,
            MinSweepRadians);
    }

    private SKPath _BuildCompositePathFromMenuItems()
    {
        SKPath compositePath = new SKPath();

        // Only MenuItem children produce wedges; with none the composite path stays empty.
        List<MenuItem> menuItems = this.Element.Items.OfType<MenuItem>().ToList();
        if (menuItems.Count == 0)
        {
            return compositePath;
        }

        // MinSweepRadians serves as the tolerance here, tighter than the default epsilon.
        bool fullCircle = PathBuilderTrigonometryUtils.IsFullCircle(
            this.Element.Geometry.StartAngle,
            this.Element.Geometry.EndAngle,
            MinSweepRadians);

        for (int i = 0; i < menuItems.Count; i++)
        {
            MenuItem item = menuItems[i];

            // Always trim internal boundaries between adjacent items.
            bool trimStart = fullCircle || i > 0;
            bool trimEnd = fullCircle || i < menuItems.Count - 1;

            using SKPath sectorPath = SectorPathBuilderUtils.BuildSectorWithGapPath(
                new SKPoint(this.Center.X, this.Center.Y),
                this._LevelInnerRadius,
                this._LevelOuterRadius,
                item.Geometry.StartAngle,
                item.Geometry.EndAngle,
                this._MenuItemLinearGap,
                trimStart,
                trimEnd,
                this._MenuItemCornerRadius,
                MinSweepRadians,
                MinRadiusEpsilon);

            compositePath.AddPath(sectorPath, SKPathAddMode.Append);
        }

        return compositePath;
    }
}
