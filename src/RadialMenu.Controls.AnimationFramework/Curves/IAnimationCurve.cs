namespace RadialMenu.Controls.AnimationFramework.Curves;

/// <summary>
/// Interface for animation curves.
/// </summary>
public interface IAnimationCurve
{
    /// <summary>
    /// Name of the curve.
    /// </summary>
    string Name { get; }
    
    /// <summary>
    /// Evaluates the curve at a given time.
    /// </summary>
    /// <param name="t">Normalized time (0 to 1).</param>
    /// <returns>The curve value at the given time.</returns>
    float Evaluate(float t);
    
    /// <summary>
    /// Calculates the normalized time (0-1) that corresponds to a given curve value.
    /// This is the inverse operation of Evaluate().
    /// </summary>
    /// <param name="curveValue">The curve value to find the time for.</param>
    /// <returns>The normalized time (0-1) that produces the given curve value.</returns>
    float InverseEvaluate(float curveValue);
    
    /// <summary>
    /// Whether this curve supports analytical inverse calculation.
    /// </summary>
    bool HasAnalyticalInverse { get; }
}
