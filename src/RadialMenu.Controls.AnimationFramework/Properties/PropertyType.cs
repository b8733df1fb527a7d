namespace RadialMenu.Controls.AnimationFramework.Properties;

/// <summary>
/// The value kind of an animatable property, which decides how it is interpolated.
/// </summary>
public enum PropertyType
{
    Float,
    Color,
    Point,
    Size,
    /// <summary>
    /// Custom is for value kinds that the other members do not cover.
    /// </summary>
    Custom
}
