/*
 * Angle and radius helpers for building sector paths, working in radians with points relative to
 * the origin. Callers combine them to wrap angles into one turn, tell full rings from partial
 * sweeps, find where a sideways-shifted boundary line meets a circle, and cap corner rounding so
 * it fits both the ring band and the gap.
 */
namespace RadialMenu.Controls.RadialMenu.Rendering.PathBuilders.CommonUtils;

using SkiaSharp;

internal static class PathBuilderTrigonometryUtils
{
    /// <summary>
    /// True when the two angles are one full turn apart within epsilon, e.g. 0 and 2π; 0 and 4π
    /// gives false.
    /// </summary>
    public static bool IsFullCircle(double startAngle, double endAngle, double epsilon = 1e-4)
    {
        double delta = System.Math.Abs(endAngle - startAngle);
        return System.Math.Abs(delta - (System.Math.PI * 2)) < epsilon;
    }

    /// <summary>
    /// Wraps end minus start into [0, 2π), e.g. start 3π/2 and end π/2 give −π, then π. An exact
    /// full turn becomes 0, so callers test IsFullCircle first.
    /// </summary>
    public static double NormalizePositiveSweep(double startAngle, double endAngle)
    {
        double sweep = endAngle - startAngle;
        while (sweep < 0)
        {
            sweep += System.Math.PI * 2;
        }

        while (sweep >= System.Math.PI * 2)
        {
            sweep -= System.Math.PI * 2;
        }

        return sweep;
    }

    public static bool AreAnglesEquivalent(double angleA, double angleB, double epsilon = 1e-4)
    {
        double normalizedA = NormalizeAngle(angleA);
        double normalizedB = NormalizeAngle(angleB);
        double diff = System.Math.Abs(normalizedA - normalizedB);
        // Takes the shorter way around the circle, so angles just above 0 and just below 2π count
        // as equal.
        double circularDiff = System.Math.Min(diff, (System.Math.PI * 2) - diff);
        return circularDiff <= epsilon;
    }

    public static double NormalizeAngle(double angle)
    {
        while (angle < 0)
        {
            angle += System.Math.PI * 2;
        }

        while (angle >= System.Math.PI * 2)
        {
            angle -= System.Math.PI * 2;
        }

        return angle;
    }

    public static float ToDegrees(double radians)
    {
        return (float)(radians * 180.0 / System.Math.PI);
    }

    public static SKPoint GetRadialPointLocal(double angle, float radius)
    {
        return new SKPoint(
            (float)(radius * System.Math.Cos(angle)),
            (float)(radius * System.Math.Sin(angle)));
    }

    /// <summary>
    /// Finds t &gt; 0 where the line through tangentOffset, running along the radial direction,
    /// meets the circle. Tangent and radial are perpendicular, so b is 0 and t = √(r² − offset²);
    /// e.g. radius 10 and offset 6 give t = 8. Fails when |offset| ≥ radius.
    /// </summary>
    public static bool TryComputeOffsetBoundaryPoint(
        double angle,
        float sideOffset,
        float radius,
        float minRadiusEpsilon,
        out SKPoint localPoint)
    {
        localPoint = default;

        if (radius <= minRadiusEpsilon)
        {
            return false;
        }

        float cX = (float)System.Math.Cos(angle);
        float cY = (float)System.Math.Sin(angle);

        var radial = new SKPoint(cX, cY);
        var tangent = new SKPoint(-cY, cX);
        var tangentOffset = new SKPoint(tangent.X * sideOffset, tangent.Y * sideOffset);

        float b = (tangentOffset.X * radial.X) + (tangentOffset.Y * radial.Y);
        float c = (tangentOffset.X * tangentOffset.X) + (tangentOffset.Y * tangentOffset.Y) - (radius * radius);
        float discriminant = (b * b) - c;

        if (discriminant <= 0f)
        {
            return false;
        }

        float sqrt = (float)System.Math.Sqrt(discriminant);
        float t1 = -b + sqrt;
        float t2 = -b - sqrt;
        float t = System.Math.Max(t1, t2);

        if (t <= 0f)
        {
            return false;
        }

        localPoint = new SKPoint(
            tangentOffset.X + (radial.X * t),
            tangentOffset.Y + (radial.Y * t));
        return true;
    }

    /// <summary>
    /// Caps the rounding just under half the ring band and half the gap, e.g. band 30, gap 10,
    /// configured 12, epsilon 0.001 give 4.999; with no gap only the band limits it.
    /// </summary>
    public static float ComputeEffectiveCornerRadius(
        float configuredRadius,
        float innerRadius,
        float outerRadius,
        float linearGap,
        float epsilon = 0.001f)
    {
        if (configuredRadius <= 0f)
        {
            return 0f;
        }

        float levelBand = System.Math.Max(0f, outerRadius - innerRadius);
        float radialMargin = System.Math.Max(0f, (levelBand * 0.5f) - epsilon);
        float gapMargin = linearGap > 0f
            ? System.Math.Max(0f, (linearGap * 0.5f) - epsilon)
            : radialMargin;
        float geometricMargin = System.Math.Max(0f, System.Math.Min(radialMargin, gapMargin));
        return System.Math.Clamp(configuredRadius, 0f, geometricMargin);
    }
}
