namespace RadialMenu.Controls.AnimationFramework.Curves;

public class EaseInOutCurve : IAnimationCurve
{
  public string Name => "EaseInOut";
  public bool HasAnalyticalInverse => true;

  public float Evaluate(float t)
  {
    t = Math.Clamp(t, 0f, 1f);
    // Smooth in-out quadratic
    return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
  }

  public float InverseEvaluate(float curveValue)
  {
    // Analytical inverse of the first half
    curveValue = Math.Clamp(curveValue, 0f, 1f);
    if (curveValue < 0.5f)
    {
      // Inverts 2t² directly, e.g. 0.32 → sqrt(0.16) = 0.4.
      return (float)Math.Sqrt(curveValue / 2);
    }

    // For the second half, use numerical inversion
    return _InverseEvaluateNumerical(curveValue);
  }

  private float _InverseEvaluateNumerical(float curveValue)
  {
    // Binary search for second half
    float low = 0f, high = 1f;
    const float epsilon = 0.001f;

    // No iteration cap; input is clamped and the interval halves, so about 10 passes reach 0.001.
    while ((high - low) > epsilon)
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
