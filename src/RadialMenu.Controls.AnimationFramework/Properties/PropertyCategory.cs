namespace RadialMenu.Controls.AnimationFramework.Properties;

/// <summary>
/// What an animatable property is for: animated directly, or computed from others.
/// </summary>
public enum PropertyCategory
{
    Animated,
    /// <summary>
    /// Computed properties are written from others, such as Opacity from HoverIntensity.
    /// </summary>
    Computed,
    Rotation,
    Layout,
    Visual,
    Geometry
}
