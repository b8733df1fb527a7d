/*
 * Identity easing that only clamps, in both directions: 0.4 stays 0.4, 1.3 becomes 1 and −0.2
 * becomes 0.
 */
namespace RadialMenu.Controls.AnimationFramework.Curves;

public class LinearCurve : IAnimationCurve
{
  public string Name => "Linear";
  public bool HasAnalyticalInverse => true;
    
  public float Evaluate(float t)
  {
    return Math.Clamp(t, 0f, 1f);
  }
    
  public float InverseEvaluate(float curveValue)
  {
    return Math.Clamp(curveValue, 0f, 1f);
  }
}
