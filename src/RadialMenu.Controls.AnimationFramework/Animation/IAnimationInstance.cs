using System;
using RadialMenu.Controls.AnimationFramework.Curves;

namespace RadialMenu.Controls.AnimationFramework.Animation;

/// <summary>
/// Represents an instance of an animation.
/// </summary>
public interface IAnimationInstance
{
    /// <summary>
    /// Gets the name of the property being animated.
    /// </summary>
    string PropertyName { get; }
    
    /// <summary>
    /// Gets the unique identifier for this animation instance.
    /// </summary>
    string AnimationId { get; }
    
    /// <summary>
    /// Gets the current state of the animation.
    /// </summary>
    AnimationState State { get; }
    
    /// <summary>
    /// Gets the priority of this animation.
    /// </summary>
    AnimationPriority Priority { get; }
    
    /// <summary>
    /// Gets the current progress of the animation (0.0 to 1.0).
    /// </summary>
    float Progress { get; }
    
    /// <summary>
    /// Gets the total duration of the animation in milliseconds.
    /// </summary>
    float Duration { get; }
    
    /// <summary>
    /// Gets the elapsed time since the animation started in milliseconds.
    /// </summary>
    float ElapsedTime { get; }
    
    /// <summary>
    /// Gets the curve used for interpolation.
    /// </summary>
    IAnimationCurve Curve { get; }
    
    /// <summary>
    /// Gets the start value of the animation.
    /// </summary>
    object? StartValue { get; }
    
    /// <summary>
    /// Gets the target value of the animation.
    /// </summary>
    object TargetValue { get; }
    
    /// <summary>
    /// Starts the animation.
    /// </summary>
    void Start();
    
    /// <summary>
    /// Stops the animation, keeping the current value.
    /// </summary>
    void Stop();
    
    /// <summary>
    /// Pauses the animation.
    /// </summary>
    void Pause();
    
    /// <summary>
    /// Resumes a paused animation.
    /// </summary>
    void Resume();
    
    /// <summary>
    /// Reverts the animation to its start value.
    /// </summary>
    void Revert();
    
    /// <summary>
    /// Resets the animation to its start state.
    /// </summary>
    void Reset();
    
    /// <summary>
    /// Updates the animation state based on elapsed time.
    /// </summary>
    /// <param name="deltaTime">Time elapsed since last update in milliseconds.</param>
    /// <returns>True if the animation is still running, false if completed.</returns>
    bool Update(float deltaTime);
    
    /// <summary>
    /// Event triggered when the animation starts.
    /// </summary>
    event Action<IAnimationInstance>? OnStarted;
    
    /// <summary>
    /// Event triggered when the animation completes.
    /// </summary>
    event Action<IAnimationInstance>? OnCompleted;
    
    /// <summary>
    /// Event triggered when the animation is stopped.
    /// </summary>
    event Action<IAnimationInstance>? OnStopped;
    
    /// <summary>
    /// Event triggered when the animation is paused.
    /// </summary>
    event Action<IAnimationInstance>? OnPaused;
    
    /// <summary>
    /// Event triggered when the animation is resumed.
    /// </summary>
    event Action<IAnimationInstance>? OnResumed;
    
    /// <summary>
    /// Event triggered when the animation is reverted.
    /// </summary>
    event Action<IAnimationInstance>? OnReverted;
}
