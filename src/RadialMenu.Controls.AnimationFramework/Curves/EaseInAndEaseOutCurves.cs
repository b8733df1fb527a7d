/*
 * Control values 0,0,0,1 give t³, and 0,1,1,1 give 1 − (1 − t)³. Re-listing IAnimationCurve makes
 * interface calls see the new Name.
 */
namespace RadialMenu.Controls.AnimationFramework.Curves;

public class EaseInCurve : CubicCurve, IAnimationCurve
{
  public EaseInCurve() : base(0.0f, 0.0f, 0.0f, 1.0f)
  { }

  public new string Name => "EaseIn";
}

public class EaseOutCurve : CubicCurve, IAnimationCurve
{
  public EaseOutCurve() : base(0.0f, 1.0f, 1.0f, 1.0f)
  { }

  public new string Name => "EaseOut";
}
