namespace RadialMenu.Controls.AnimationFramework.Animation;

/// <summary>
/// Defines the priority levels for animations.
/// Higher values indicate higher priority.
/// </summary>
public enum AnimationPriority
{
    /// <summary>
    /// Low priority animations (e.g., background effects).
    /// </summary>
    Low = 0,
    
    /// <summary>
    /// Normal priority animations (e.g., standard transitions).
    /// </summary>
    Normal = 1,
    
    /// <summary>
    /// High priority animations (e.g., user interactions).
    /// </summary>
    High = 2,
    
    /// <summary>
    /// Critical priority animations (e.g., system animations).
    /// </summary>
    Critical = 3
}
