namespace RadialMenu.Controls.AnimationFramework.Animation;

/// <summary>
/// Defines the possible states of an animation.
/// </summary>
public enum AnimationState
{
    /// <summary>
    /// Animation is stopped.
    /// </summary>
    Stopped,
    
    /// <summary>
    /// Animation is playing.
    /// </summary>
    Playing,
    
    /// <summary>
    /// Animation is paused.
    /// </summary>
    Paused,
    
    /// <summary>
    /// Animation has completed.
    /// </summary>
    Completed,
    
    /// <summary>
    /// Animation is being reversed.
    /// </summary>
    Reversed
}
