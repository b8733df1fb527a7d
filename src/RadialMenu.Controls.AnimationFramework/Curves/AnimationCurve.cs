namespace RadialMenu.Controls.AnimationFramework.Curves;

/// <summary>
/// Enum for built-in animation curves.
/// </summary>
public enum AnimationCurve
{
    /// <summary>
    /// Linear interpolation (constant speed).
    /// </summary>
    Linear,
    
    /// <summary>
    /// Cubic ease-in-out curve (smooth acceleration and deceleration).
    /// </summary>
    Cubic,
    
    /// <summary>
    /// Ease-in-out curve (slow start and end, fast middle).
    /// </summary>
    EaseInOut,
    
    /// <summary>
    /// Ease-in curve (slow start, fast end).
    /// </summary>
    EaseIn,
    
    /// <summary>
    /// Ease-out curve (fast start, slow end).
    /// </summary>
    EaseOut,
    
    /// <summary>
    /// Bounce curve (overshoots and bounces back).
    /// </summary>
    Bounce
}
