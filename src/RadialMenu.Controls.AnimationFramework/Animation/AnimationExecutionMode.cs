namespace RadialMenu.Controls.AnimationFramework.Animation;

/// <summary>
/// Defines how animations are executed within a group.
/// </summary>
public enum AnimationExecutionMode
{
    /// <summary>
    /// Animations are executed in parallel.
    /// </summary>
    Parallel,
    
    /// <summary>
    /// Animations are executed sequentially.
    /// </summary>
    Sequential
}
