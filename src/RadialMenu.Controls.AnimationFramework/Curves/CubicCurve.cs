/*
 * One-dimensional cubic Bézier in which the four values are control points weighted by Bernstein
 * terms. The defaults 0,0,1,1 reduce to 3t² − 2t³, so t = 0.5 gives 0.5.
 */
namespace RadialMenu.Controls.AnimationFramework.Curves;

public class CubicCurve : IAnimationCurve
{
  private readonly float _P1, _P2, _P3, _P4;
    
  public string Name => "Cubic";
  public bool HasAnalyticalInverse => false;

  public CubicCurve(float p1 = 0f, float p2 = 0f, float p3 = 1f, float p4 = 1f)
  {
    this._P1 = p1;
    this._P2 = p2;
    this._P3 = p3;
    this._P4 = p4;
  }

  public float Evaluate(float t)
  {
    t = Math.Clamp(t, 0f, 1f);
    // Cubic Bezier
    float u = 1 - t;
    return u*u*u*this._P1 + 3*u*u*t*this._P2 + 3*u*t*t*this._P3 + t*t*t*this._P4;
  }

  public float InverseEvaluate(float curveValue)
  {
    // Binary search fallback for complex curves
    float low = 0f, high = 1f;
    const float epsilon = 0.001f;
    const int maxIterations = 50;
        
    // Bisection that follows Evaluate rising with t; because each pass halves the interval, a
    // width of 0.001 is reached after 10 passes, well under the cap of 50.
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
