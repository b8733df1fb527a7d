/*
 * Builds ring-sector (annular wedge) paths around a center point, with angles in radians.
 * BuildSectorPath traces a plain wedge, or a full ring when the angles span one turn.
 * BuildSectorWithGapPath shifts each trimmed side edge sideways by half the gap so neighboring
 * wedges stay a constant distance apart. It then tries rounded corners, then sharp ones, and
 * returns the plain wedge whenever the shifted geometry cannot be formed. Points are computed
 * relative to the origin and placed on the canvas by adding the center.
 */
namespace RadialMenu.Controls.RadialMenu.Rendering.PathBuilders.CommonUtils;

using System;

using SkiaSharp;

internal static class SectorPathBuilderUtils
{
    /// <summary>
    /// An empty path is returned when the sweep is at or below minSweepRadians, so very thin wedges
    /// draw nothing.
    /// </summary>
    public static SKPath BuildSectorPath(
        SKPoint center,
        float innerRadius,
        float outerRadius,
        double startAngle,
        double endAngle,
        double minSweepRadians)
    {
        if (PathBuilderTrigonometryUtils.IsFullCircle(startAngle, endAngle))
        {
            // Two concentric circles under even-odd fill leave the inner disc as a hole, giving a
            // closed ring with no seam.
            SKPath fullRingPath = new SKPath();
            fullRingPath.AddCircle(center.X, center.Y, outerRadius);
            fullRingPath.AddCircle(center.X, center.Y, innerRadius);
            fullRingPath.FillType = SKPathFillType.EvenOdd;
            return fullRingPath;
        }

        double sweep = PathBuilderTrigonometryUtils.NormalizePositiveSweep(startAngle, endAngle);
        if (sweep <= minSweepRadians)
        {
            return new SKPath();
        }

        return BuildSectorPathFromSweep(center, innerRadius, outerRadius, startAngle, sweep);
    }

    /// <summary>
    /// trimStartBoundary and trimEndBoundary choose which side edges are pulled in; an untrimmed
    /// side stays on its radial line.
    /// </summary>
    public static SKPath BuildSectorWithGapPath(
        SKPoint center,
        float innerRadius,
        float outerRadius,
        double startAngle,
        double endAngle,
        float linearGap,
        bool trimStartBoundary,
        bool trimEndBoundary,
        float configuredCornerRadius,
        double minSweepRadians,
        float minRadiusEpsilon)
    {
        if (linearGap <= 0f)
        {
            return BuildSectorPath(center, innerRadius, outerRadius, startAngle, endAngle, minSweepRadians);
        }

        float sideOffset = linearGap * 0.5f;
        // Half the gap has to fit inside both circles, or the shifted edge could not meet the
        // inner circle.
        if (sideOffset <= 0f || sideOffset >= innerRadius - minRadiusEpsilon || sideOffset >= outerRadius - minRadiusEpsilon)
        {
            return BuildSectorPath(center, innerRadius, outerRadius, startAngle, endAngle, minSweepRadians);
        }

        // A positive offset moves the start edge toward increasing angle and a negative one moves
        // the end edge back, so both edges move into the wedge. With gap 10, each side of a shared
        // boundary moves 5, leaving 10 between neighbors.
        float startOffset = trimStartBoundary ? sideOffset : 0f;
        float endOffset = trimEndBoundary ? -sideOffset : 0f;

        if (!TryComputeBoundaryPoints(
                startAngle,
                startOffset,
                innerRadius,
                outerRadius,
                minRadiusEpsilon,
                out SKPoint startOuterLocal,
                out SKPoint startInnerLocal)
            || !TryComputeBoundaryPoints(
                endAngle,
                endOffset,
                innerRadius,
                outerRadius,
                minRadiusEpsilon,
                out SKPoint endOuterLocal,
                out SKPoint endInnerLocal))
        {
            return BuildSectorPath(center, innerRadius, outerRadius, startAngle, endAngle, minSweepRadians);
        }

        // Shifted points no longer lie on one radius, and the same sideways shift spans a wider
        // angle on the inner circle than on the outer, so each of the four corners gets its own
        // angle.
        double startOuterAngle = Math.Atan2(startOuterLocal.Y, startOuterLocal.X);
        double endOuterAngle = Math.Atan2(endOuterLocal.Y, endOuterLocal.X);
        double startInnerAngle = Math.Atan2(startInnerLocal.Y, startInnerLocal.X);
        double endInnerAngle = Math.Atan2(endInnerLocal.Y, endInnerLocal.X);

        double outerSweep = PathBuilderTrigonometryUtils.NormalizePositiveSweep(startOuterAngle, endOuterAngle);
        double innerSweep = PathBuilderTrigonometryUtils.NormalizePositiveSweep(startInnerAngle, endInnerAngle);
        // When the gap uses up the whole sweep on either circle, the wedge is drawn without a gap.
        if (outerSweep <= minSweepRadians || innerSweep <= minSweepRadians)
        {
            return BuildSectorPath(center, innerRadius, outerRadius, startAngle, endAngle, minSweepRadians);
        }

        SKPath? roundedPath = TryBuildRoundedSectorPath(
            center,
            innerRadius,
            outerRadius,
            linearGap,
            configuredCornerRadius,
            minSweepRadians,
            minRadiusEpsilon,
            startOuterLocal,
            startInnerLocal,
            endOuterLocal,
            endInnerLocal,
            startOuterAngle,
            endOuterAngle,
            startInnerAngle,
            endInnerAngle,
            outerSweep,
            innerSweep);
        // null means rounding was off or did not fit; the sharp gapped outline is used then.
        if (roundedPath != null)
        {
            return roundedPath;
        }

        return BuildSectorPathFromBoundaryPoints(
            center,
            innerRadius,
            outerRadius,
            startOuterLocal,
            endOuterLocal,
            endInnerLocal,
            startInnerLocal,
            startOuterAngle,
            endOuterAngle,
            endInnerAngle,
            outerSweep,
            innerSweep);
    }

    /// <summary>
    /// The first ArcTo traces the outer arc forward. The second, with forceMoveTo false, adds a
    /// straight line to the inner arc's end and runs back by the negative sweep, and Close adds the
    /// start side edge.
    /// </summary>
    private static SKPath BuildSectorPathFromSweep(
        SKPoint center,
        float innerRadius,
        float outerRadius,
        double startAngle,
        double sweep)
    {
        SKPath path = new SKPath();
        double endAngle = startAngle + sweep;

        float startDegrees = PathBuilderTrigonometryUtils.ToDegrees(startAngle);
        float endDegrees = PathBuilderTrigonometryUtils.ToDegrees(endAngle);
        float sweepDegrees = PathBuilderTrigonometryUtils.ToDegrees(sweep);

        float startOuterX = center.X + (float)(outerRadius * System.Math.Cos(startAngle));
        float startOuterY = center.Y + (float)(outerRadius * System.Math.Sin(startAngle));
        path.MoveTo(startOuterX, startOuterY);

        path.ArcTo(
            new SKRect(center.X - outerRadius, center.Y - outerRadius, center.X + outerRadius, center.Y + outerRadius),
            startDegrees,
            sweepDegrees,
            false);

        path.ArcTo(
            new SKRect(center.X - innerRadius, center.Y - innerRadius, center.X + innerRadius, center.Y + innerRadius),
            endDegrees,
            -sweepDegrees,
            false);
        path.Close();

        return path;
    }

    /// <summary>
    /// Follows the plain wedge's order but starts at the shifted outer start point and draws an
    /// explicit line to the shifted inner end, so the side edges follow the gap lines rather than
    /// radii.
    /// </summary>
    private static SKPath BuildSectorPathFromBoundaryPoints(
        SKPoint center,
        float innerRadius,
        float outerRadius,
        SKPoint startOuterLocal,
        SKPoint endOuterLocal,
        SKPoint endInnerLocal,
        SKPoint startInnerLocal,
        double startOuterAngle,
        double endOuterAngle,
        double endInnerAngle,
        double outerSweep,
        double innerSweep)
    {
        SKPath path = new SKPath();
        SKRect outerRect = new SKRect(
            center.X - outerRadius,
            center.Y - outerRadius,
            center.X + outerRadius,
            center.Y + outerRadius);
        SKRect innerRect = new SKRect(
            center.X - innerRadius,
            center.Y - innerRadius,
            center.X + innerRadius,
            center.Y + innerRadius);

        path.MoveTo(ToCanvasPoint(center, startOuterLocal));
        path.ArcTo(
            outerRect,
            PathBuilderTrigonometryUtils.ToDegrees(startOuterAngle),
            PathBuilderTrigonometryUtils.ToDegrees(outerSweep),
            false);
        path.LineTo(ToCanvasPoint(center, endInnerLocal));
        path.ArcTo(
            innerRect,
            PathBuilderTrigonometryUtils.ToDegrees(endInnerAngle),
            -PathBuilderTrigonometryUtils.ToDegrees(innerSweep),
            false);
        path.Close();

        return path;
    }

    /// <summary>
    /// Returns null whenever the rounding cannot fit, leaving the caller to draw sharp corners.
    /// </summary>
    private static SKPath? TryBuildRoundedSectorPath(
        SKPoint center,
        float innerRadius,
        float outerRadius,
        float linearGap,
        float configuredCornerRadius,
        double minSweepRadians,
        float minRadiusEpsilon,
        SKPoint startOuterLocal,
        SKPoint startInnerLocal,
        SKPoint endOuterLocal,
        SKPoint endInnerLocal,
        double startOuterAngle,
        double endOuterAngle,
        double startInnerAngle,
        double endInnerAngle,
        double outerSweep,
        double innerSweep)
    {
        float effectiveRadius = PathBuilderTrigonometryUtils.ComputeEffectiveCornerRadius(
            configuredCornerRadius,
            innerRadius,
            outerRadius,
            linearGap,
            minRadiusEpsilon);
        if (effectiveRadius <= 0f)
        {
            return null;
        }

        // Further caps the radius just under half the shorter side edge and half of each arc's
        // length, so the two roundings on one edge never overlap.
        float startSideLength = Distance(startOuterLocal, startInnerLocal);
        float endSideLength = Distance(endOuterLocal, endInnerLocal);
        float sideMargin = System.Math.Max(0f, (System.Math.Min(startSideLength, endSideLength) * 0.5f) - minRadiusEpsilon);
        float outerArcMargin = System.Math.Max(0f, ((float)(outerRadius * outerSweep) * 0.5f) - minRadiusEpsilon);
        float innerArcMargin = System.Math.Max(0f, ((float)(innerRadius * innerSweep) * 0.5f) - minRadiusEpsilon);
        effectiveRadius = System.Math.Min(effectiveRadius, System.Math.Min(sideMargin, System.Math.Min(outerArcMargin, innerArcMargin)));
        if (effectiveRadius <= 0f)
        {
            return null;
        }

        // Converts the rounding length into an angle along each arc as length over radius, e.g. 4
        // on radius 80 gives 0.05 radians cut from each end of the outer arc.
        float outerArcTravel = effectiveRadius / outerRadius;
        float innerArcTravel = effectiveRadius / innerRadius;
        if (outerArcTravel <= 0f || innerArcTravel <= 0f)
        {
            return null;
        }

        double outerStartAdjusted = startOuterAngle + outerArcTravel;
        double outerEndAdjusted = endOuterAngle - outerArcTravel;
        double innerStartAdjusted = startInnerAngle + innerArcTravel;
        double innerEndAdjusted = endInnerAngle - innerArcTravel;
        double adjustedOuterSweep = PathBuilderTrigonometryUtils.NormalizePositiveSweep(outerStartAdjusted, outerEndAdjusted);
        double adjustedInnerSweep = PathBuilderTrigonometryUtils.NormalizePositiveSweep(innerStartAdjusted, innerEndAdjusted);
        if (adjustedOuterSweep <= minSweepRadians || adjustedInnerSweep <= minSweepRadians)
        {
            return null;
        }

        // outerStartLocal and innerEndLocal are where the shortened arcs begin; the four edge
        // points sit effectiveRadius along each side edge from its sharp corner.
        SKPoint outerStartLocal = PathBuilderTrigonometryUtils.GetRadialPointLocal(outerStartAdjusted, outerRadius);
        SKPoint innerEndLocal = PathBuilderTrigonometryUtils.GetRadialPointLocal(innerEndAdjusted, innerRadius);
        SKPoint startOuterEdge = MoveTowards(startOuterLocal, startInnerLocal, effectiveRadius, minRadiusEpsilon);
        SKPoint startInnerEdge = MoveTowards(startInnerLocal, startOuterLocal, effectiveRadius, minRadiusEpsilon);
        SKPoint endOuterEdge = MoveTowards(endOuterLocal, endInnerLocal, effectiveRadius, minRadiusEpsilon);
        SKPoint endInnerEdge = MoveTowards(endInnerLocal, endOuterLocal, effectiveRadius, minRadiusEpsilon);

        SKRect outerRect = new SKRect(
            center.X - outerRadius,
            center.Y - outerRadius,
            center.X + outerRadius,
            center.Y + outerRadius);
        SKRect innerRect = new SKRect(
            center.X - innerRadius,
            center.Y - innerRadius,
            center.X + innerRadius,
            center.Y + innerRadius);

        // Each corner is a quadratic curve whose control point is the sharp corner, running
        // between the shortened arc end and the side-edge point. The order is outer arc forward,
        // end side with its two corners, inner arc backward, then start side with its two corners,
        // finishing where it began.
        SKPath roundedPath = new SKPath();
        roundedPath.MoveTo(ToCanvasPoint(center, outerStartLocal));
        roundedPath.ArcTo(
            outerRect,
            PathBuilderTrigonometryUtils.ToDegrees(outerStartAdjusted),
            PathBuilderTrigonometryUtils.ToDegrees(adjustedOuterSweep),
            false);
        roundedPath.QuadTo(ToCanvasPoint(center, endOuterLocal), ToCanvasPoint(center, endOuterEdge));
        roundedPath.LineTo(ToCanvasPoint(center, endInnerEdge));
        // Ending this curve on innerEndLocal leaves the pen where the inner arc starts, so the
        // following ArcTo adds no connecting line.
        roundedPath.QuadTo(ToCanvasPoint(center, endInnerLocal), ToCanvasPoint(center, innerEndLocal));
        roundedPath.ArcTo(
            innerRect,
            PathBuilderTrigonometryUtils.ToDegrees(innerEndAdjusted),
            -PathBuilderTrigonometryUtils.ToDegrees(adjustedInnerSweep),
            false);
        roundedPath.QuadTo(ToCanvasPoint(center, startInnerLocal), ToCanvasPoint(center, startInnerEdge));
        roundedPath.LineTo(ToCanvasPoint(center, startOuterEdge));
        roundedPath.QuadTo(ToCanvasPoint(center, startOuterLocal), ToCanvasPoint(center, outerStartLocal));
        roundedPath.Close();

        return roundedPath;
    }

    /// <summary>
    /// A zero offset keeps the plain radial points; otherwise both circles must be reached, or the
    /// caller falls back to the plain wedge.
    /// </summary>
    private static bool TryComputeBoundaryPoints(
        double angle,
        float sideOffset,
        float innerRadius,
        float outerRadius,
        float minRadiusEpsilon,
        out SKPoint outerLocal,
        out SKPoint innerLocal)
    {
        if (Math.Abs(sideOffset) <= float.Epsilon)
        {
            outerLocal = PathBuilderTrigonometryUtils.GetRadialPointLocal(angle, outerRadius);
            innerLocal = PathBuilderTrigonometryUtils.GetRadialPointLocal(angle, innerRadius);
            return true;
        }

        bool outerSuccess = PathBuilderTrigonometryUtils.TryComputeOffsetBoundaryPoint(
            angle,
            sideOffset,
            outerRadius,
            minRadiusEpsilon,
            out outerLocal);
        bool innerSuccess = PathBuilderTrigonometryUtils.TryComputeOffsetBoundaryPoint(
            angle,
            sideOffset,
            innerRadius,
            minRadiusEpsilon,
            out innerLocal);
        return outerSuccess && innerSuccess;
    }

    /// <summary>
    /// Steps distance along the segment from from toward to, stopping at to because the ratio is
    /// capped at 1; a near-zero segment or a non-positive distance returns from unchanged.
    /// </summary>
    private static SKPoint MoveTowards(SKPoint from, SKPoint to, float distance, float minRadiusEpsilon)
    {
        float dx = to.X - from.X;
        float dy = to.Y - from.Y;
        float length = MathF.Sqrt((dx * dx) + (dy * dy));
        if (length <= minRadiusEpsilon || distance <= 0f)
        {
            return from;
        }

        float ratio = MathF.Min(1f, distance / length);
        return new SKPoint(
            from.X + (dx * ratio),
            from.Y + (dy * ratio));
    }

    private static float Distance(SKPoint a, SKPoint b)
    {
        float dx = b.X - a.X;
        float dy = b.Y - a.Y;
        return MathF.Sqrt((dx * dx) + (dy * dy));
    }

    /// <summary>
    /// Local points are relative to the origin, so adding the center places them on the canvas.
    /// </summary>
    private static SKPoint ToCanvasPoint(SKPoint center, SKPoint localPoint)
    {
        return new SKPoint(center.X + localPoint.X, center.Y + localPoint.Y);
    }
}
