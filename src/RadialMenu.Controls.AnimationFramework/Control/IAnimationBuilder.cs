using System;
using RadialMenu.Controls.AnimationFramework.Animation;
using RadialMenu.Controls.AnimationFramework.Curves;

namespace RadialMenu.Controls.AnimationFramework.Control;

/// <summary>
/// Fluent builder interface for creating property animations.
/// </summary>
public interface IAnimationBuilder
{
    /// <summary>
    /// Starts a new animation on a property.
    /// </summary>
    /// <param name="propertyName">Name of the property to animate.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder Animate(string propertyName);
    
    /// <summary>
    /// Sets the target value for the animation.
    /// </summary>
    /// <param name="targetValue">Target value to animate to.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder To(object targetValue);
    
    /// <summary>
    /// Sets the start value for the animation.
    /// </summary>
    /// <param name="startValue">Start value to animate from.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder From(object startValue);
    
    /// <summary>
    /// Sets the duration for the animation.
    /// </summary>
    /// <param name="durationMs">Duration in milliseconds.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder Duration(float durationMs);
    
    /// <summary>
    /// Sets the animation curve for interpolation.
    /// </summary>
    /// <param name="curveName">Name of the curve to use.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder Curve(string curveName);
    
    /// <summary>
    /// Sets the animation curve for interpolation.
    /// </summary>
    /// <param name="curve">Curve instance to use.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder Curve(IAnimationCurve curve);
    
    /// <summary>
    /// Sets the animation curve for interpolation.
    /// </summary>
    /// <param name="curve">Enum value of the curve to use.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder Curve(AnimationCurve curve);
    
    /// <summary>
    /// Sets the priority for the animation.
    /// </summary>
    /// <param name="priority">Animation priority.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder Priority(AnimationPriority priority);
    
    /// <summary>
    /// Sets a unique identifier for the animation.
    /// </summary>
    /// <param name="animationId">Animation identifier.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder Id(string animationId);
    
    /// <summary>
    /// Sets a callback to invoke when animation completes.
    /// </summary>
    /// <param name="callback">Callback action.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder OnComplete(Action<IAnimationInstance> callback);
    
    /// <summary>
    /// Sets a callback to invoke when animation starts.
    /// </summary>
    /// <param name="callback">Callback action.</param>
    /// <returns>Animation builder for fluent chaining.</returns>
    IAnimationBuilder OnStart(Action<IAnimationInstance> callback);
    
    /// <summary>
    /// Starts the animation and returns its ID.
    /// </summary>
    /// <returns>The started animation's identifier.</returns>
    string Start();
    
    /// <summary>
    /// Builds the animation instance without starting it.
    /// </summary>
    /// <returns>The built animation instance.</returns>
    IAnimationInstance Build();
}
