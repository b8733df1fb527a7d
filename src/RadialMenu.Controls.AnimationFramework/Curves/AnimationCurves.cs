/*
 * Process-wide registry that maps curve names to shared curve instances, which the builders
 * resolve by name. Lookups are exact and case-sensitive because the dictionary uses the default
 * string comparer.
 */
namespace RadialMenu.Controls.AnimationFramework.Curves;

public static class AnimationCurves
{
  private static readonly Dictionary<string, IAnimationCurve> _Curves = new()
  {
    ["Linear"] = new LinearCurve(),
    ["Cubic"] = new CubicCurve(0.0f, 0.0f, 1.0f, 1.0f),
    ["EaseInOut"] = new EaseInOutCurve(),
    ["EaseIn"] = new EaseInCurve(),
    ["EaseOut"] = new EaseOutCurve(),
    ["Bounce"] = new BounceCurve()
  };

  public static IAnimationCurve Get(string name)
  {
    // An unregistered name returns the Linear instance rather than throwing.
    return _Curves.GetValueOrDefault(name, _Curves["Linear"]);
  }

  public static IAnimationCurve Get(AnimationCurve curve)
  {
    return Get(curve.ToString());
  }

  /// <summary>
  /// Overwrites any existing entry, built-ins included; only Unregister refuses the six built-in
  /// names.
  /// </summary>
  public static void Register(string name, IAnimationCurve curve)
  {
    _Curves[name] = curve;
  }

  public static IEnumerable<string> GetAvailableCurves()
  {
    return _Curves.Keys;
  }

  public static bool HasCurve(string name)
  {
    return _Curves.ContainsKey(name);
  }

  public static bool Unregister(string name)
  {
    // Don't allow removal of built-in curves
    if (new[] {"Linear", "Cubic", "EaseInOut", "EaseIn", "EaseOut", "Bounce"}.Contains(name))
    {
      return false;
    }

    return _Curves.Remove(name);
  }
}
