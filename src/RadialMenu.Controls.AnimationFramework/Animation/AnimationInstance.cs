using System;
using Eto.Drawing;
using RadialMenu.Controls.AnimationFramework.Curves;
using RadialMenu.Controls.AnimationFramework.Properties;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Controls.AnimationFramework.Animation;

/// <summary>
/// Represents an instance of an animation.
/// </summary>
public class AnimationInstance : IAnimationInstance
{
    /// <summary>
    /// Every interpolated value is written straight to this property. IsAnimating stays true from
    /// Start until Stop, Reset or completion.
    /// </summary>
    private readonly AnimatableProperty _Property;
    private readonly object? _ExplicitStartValue;
    private readonly bool _HasExplicitStartValue;

    /// <summary>
    /// Initializes a new instance of the AnimationInstance class.
    /// </summary>
    /// <param name="propertyName">The name of the property being animated.</param>
    /// <param name="property">The property descriptor.</param>
    /// <param name="startValue">The start value, or null to use the current value.</param>
    /// <param name="targetValue">The target value.</param>
    /// <param name="duration">The duration in milliseconds.</param>
    /// <param name="curve">The animation curve.</param>
    /// <param name="priority">The animation priority.</param>
    /// <param name="animationId">Optional animation ID.</param>
    public AnimationInstance(
        string propertyName,
        AnimatableProperty property,
        object? startValue,
        object targetValue,
        float duration,
        IAnimationCurve curve,
        AnimationPriority priority = AnimationPriority.Normal,
        string? animationId = null)
    {
        PropertyName = propertyName;
        AnimationId = animationId ?? Guid.NewGuid().ToString();
        _Property = property;
        _ExplicitStartValue = startValue;
        // A null start value means "read the property at Start", so null can never be used as an
        // explicit start value.
        _HasExplicitStartValue = startValue != null;
        TargetValue = targetValue;
        Duration = duration;
        Curve = curve;
        Priority = priority;
    }

    /// <summary>
    /// Gets the name of the property being animated.
    /// </summary>
    public string PropertyName { get; private set; }

    /// <summary>
    /// Gets the unique identifier for this animation instance.
    /// </summary>
    public string AnimationId { get; private set; }

    /// <summary>
    /// Gets the current state of the animation.
    /// </summary>
    public AnimationState State { get; private set; } = AnimationState.Stopped;

    /// <summary>
    /// Gets the priority of this animation.
    /// </summary>
    public AnimationPriority Priority { get; private set; }

    /// <summary>
    /// Gets the current progress of the animation (0.0 to 1.0).
    /// </summary>
    public float Progress { get; private set; }

    /// <summary>
    /// Gets the total duration of the animation in milliseconds.
    /// </summary>
    public float Duration { get; private set; }

    /// <summary>
    /// Gets the elapsed time since the animation started in milliseconds.
    /// </summary>
    public float ElapsedTime { get; private set; }

    /// <summary>
    /// Gets the curve used for interpolation.
    /// </summary>
    public IAnimationCurve Curve { get; private set; }

    /// <summary>
    /// Gets the start value of the animation.
    /// </summary>
    public object? StartValue { get; private set; }

    /// <summary>
    /// Gets the target value of the animation.
    /// </summary>
    public object TargetValue { get; private set; }

    /// <summary>
    /// Event triggered when the animation starts.
    /// </summary>
    public event Action<IAnimationInstance>? OnStarted;

    /// <summary>
    /// Event triggered when the animation completes.
    /// </summary>
    public event Action<IAnimationInstance>? OnCompleted;

    /// <summary>
    /// Event triggered when the animation is stopped.
    /// </summary>
    public event Action<IAnimationInstance>? OnStopped;

    /// <summary>
    /// Event triggered when the animation is paused.
    /// </summary>
    public event Action<IAnimationInstance>? OnPaused;

    /// <summary>
    /// Event triggered when the animation is resumed.
    /// </summary>
    public event Action<IAnimationInstance>? OnResumed;

    /// <summary>
    /// Event triggered when the animation is reverted.
    /// </summary>
    public event Action<IAnimationInstance>? OnReverted;

    /// <summary>
    /// Starts the animation.
    /// </summary>
    public void Start()
    {
        // Calling Start while already playing is a no-op and does not re-read the start value.
        if (State == AnimationState.Playing)
        {
            return;
        }

        // Set start value BEFORE changing state to avoid race condition
        if (_HasExplicitStartValue)
        {
            // Use explicitly provided start value and immediately set it on the property
            StartValue = _ExplicitStartValue;
            // Writing the value now makes the property jump to the start value before the first
            // Update.
            _Property.CurrentValue = StartValue; // Immediately set to start value
        }
        else
        {
            // Use current value from property
            StartValue = _Property.CurrentValue;
        }

        State = AnimationState.Playing;
        _Property.IsAnimating = true;

        OnStarted?.Invoke(this);
    }

    /// <summary>
    /// Stops the animation, keeping the current value.
    /// </summary>
    public void Stop()
    {
        // Don't revert to start value when stopping - keep current value
        State = AnimationState.Stopped;
        // The property keeps its current value, while ElapsedTime and Progress return to zero, so
        // a later Start plays from the beginning.
        _Property.IsAnimating = false;
        ElapsedTime = 0;
        Progress = 0;

        OnStopped?.Invoke(this);
    }

    /// <summary>
    /// Pauses the animation.
    /// </summary>
    public void Pause()
    {
        // Pausing only works from Playing; in any other state the call is ignored and no event
        // fires.
        if (State == AnimationState.Playing)
        {
            State = AnimationState.Paused;
            OnPaused?.Invoke(this);
        }
    }

    /// <summary>
    /// Resumes a paused animation.
    /// </summary>
    public void Resume()
    {
        // Resuming only works from Paused; Stopped or Completed animations need Start.
        if (State == AnimationState.Paused)
        {
            State = AnimationState.Playing;
            OnResumed?.Invoke(this);
        }
    }

    /// <summary>
    /// Reverts the animation to its start value.
    /// </summary>
    public void Revert()
    {
        // Store current values
        var originalTarget = TargetValue;
        // Example: start 0, target 100, Progress 0.3 and a linear curve give the value 30. After
        // the swap, start is 100, target is 0 and Progress is 0.7, and 100 + (0 − 100) × 0.7 = 30.
        var originalStart = StartValue;

        // The reversed animation continues from the mirrored progress
        var newProgress = 1.0f - Progress;

        // Swap start and target values, so the mirrored progress lands on the current value
        StartValue = originalTarget;
        TargetValue = originalStart!;

        Progress = newProgress;
        // ElapsedTime is rebuilt from the progress, so with Duration 400 it becomes 280.
        ElapsedTime = newProgress * Duration;

        // OnReverted handlers see Reversed. The state then becomes Playing even if the animation
        // was paused or stopped before.
        State = AnimationState.Reversed;
        OnReverted?.Invoke(this);

        // Immediately set to playing state so animation continues
        State = AnimationState.Playing;
    }

    /// <summary>
    /// Resets the animation to its start state.
    /// </summary>
    public void Reset()
    {
        ElapsedTime = 0;
        Progress = 0;
        State = AnimationState.Stopped;
        // Unlike Stop, this writes StartValue back to the property.
        _Property.CurrentValue = StartValue;
        _Property.IsAnimating = false;
    }

    /// <summary>
    /// Updates the animation state based on elapsed time.
    /// </summary>
    /// <param name="deltaTime">Time elapsed since last update in milliseconds.</param>
    /// <returns>True if the animation is still running, false if completed.</returns>
    public bool Update(float deltaTime)
    {
        // When not Playing, the property is left untouched and the call returns false.
        if (State != AnimationState.Playing)
        {
            return false;
        }

        // This is captured before adding the delta, so completion fires only on the update that
        // first reaches 1.
        var wasCompletedBefore = Progress >= 1.0f;
        
        ElapsedTime += deltaTime;
        
        // Example: 150 ms elapsed of 300 gives 0.5. Any overshoot past Duration is clamped to 1.
        Progress = Math.Clamp(ElapsedTime / Duration, 0, 1);

        // The curve reshapes the linear progress, and interpolation uses the reshaped value.
        var curvedProgress = Curve.Evaluate(Progress);
        var interpolatedValue = InterpolateValue(StartValue!, TargetValue, curvedProgress);

        _Property.CurrentValue = interpolatedValue;

        // The completing update returns true; later calls return false because State is no longer
        // Playing.
        if (Progress >= 1.0f && !wasCompletedBefore)
        {
            LoggersManager.GetLogger(LoggerType.Debug).Debug($"Animation ID={AnimationId} COMPLETED");
            State = AnimationState.Completed;
            _Property.IsAnimating = false;
            OnCompleted?.Invoke(this);
            return true;
        }

        LoggersManager.GetLogger(LoggerType.Debug).Debug($"Animation ID={AnimationId} RUNNING, Property={_Property.Name}, Value={_Property.CurrentValue}");
        return Progress < 1.0f;
    }

    private object InterpolateValue(object start, object target, float t)
    {
        // Types without an interpolator do not blend: they switch from start to target at t = 0.5.
        return _Property.Type switch
        {
            PropertyType.Float => Lerp((float)start, (float)target, t),
            PropertyType.Color => LerpColor((Color)start, (Color)target, t),
            PropertyType.Point => LerpPoint((PointF)start, (PointF)target, t),
            PropertyType.Size => LerpSize((SizeF)start, (SizeF)target, t),
            _ => t < 0.5f ? start : target
        };
    }

    private static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    private static Color LerpColor(Color a, Color b, float t)
    {
        // The casts truncate, so a channel going from 0 to 255 at t = 0.5 gives 127, not 128.
        return Color.FromArgb(
            (int)(a.Rb + (b.Rb - a.Rb) * t),
            (int)(a.Gb + (b.Gb - a.Gb) * t),
            (int)(a.Bb + (b.Bb - a.Bb) * t),
            (int)(a.Ab + (b.Ab - a.Ab) * t)
        );
    }

    private static PointF LerpPoint(PointF a, PointF b, float t)
    {
        return new PointF(
            Lerp(a.X, b.X, t),
            Lerp(a.Y, b.Y, t)
        );
    }

    private static SizeF LerpSize(SizeF a, SizeF b, float t)
    {
        return new SizeF(
            Lerp(a.Width, b.Width, t),
            Lerp(a.Height, b.Height, t)
        );
    }
}
