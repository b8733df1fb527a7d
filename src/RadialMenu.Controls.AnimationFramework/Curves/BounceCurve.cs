/*
 * Bounce easing built from four parabolic segments joined at t = 1/2.75, 2/2.75 and 2.5/2.75. The
 * value reaches 1 at the first join, since 7.5625·(1/2.75)² = 1, and Evaluate(1) also gives 1.
 */
namespace RadialMenu.Controls.AnimationFramework.Curves;

public class BounceCurve : IAnimationCurve
{
  public string Name => "Bounce";
  public bool HasAnalyticalInverse => false; // Bounce is complex

  public float Evaluate(float t)
  {
    t = Math.Clamp(t, 0f, 1f);
    const float n1 = 7.5625f;
    const float d1 = 2.75f;

    if (t < 1 / d1)
    {
      return n1 * t * t;
    }

    if (t < 2 / d1)
    {
      // The assignment inside the parentheses runs before the trailing t is read, so each branch
      // computes n1·(t − offset)² + base.
      return n1 * (t -= 1.5f / d1) * t + 0.75f;
    }

    if (t < 2.5f / d1)
    {
      return n1 * (t -= 2.25f / d1) * t + 0.9375f;
    }

    return n1 * (t -= 2.625f / d1) * t + 0.984375f;
  }

  public float InverseEvaluate(float curveValue)
  {
    // Binary search for complex curve
    float low = 0f, high = 1f;
    const float epsilon = 0.001f;
    const int maxIterations = 50;

    // Each pass halves the search interval and moves toward the t whose Evaluate matches
    // curveValue.
    for (int i = 0; i < maxIterations && (high - low) > epsilon; i++)
    {
      float mid = (low + high) / 2f;
      if (this.Evaluate(mid) < curveValue)
        low = mid;
      else
        high = mid;
    }

    return (low + high) / 2f;
  }
}
