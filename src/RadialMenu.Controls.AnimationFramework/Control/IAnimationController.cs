using System;
using System.Collections.Generic;
using RadialMenu.Controls.AnimationFramework.Animation;
using RadialMenu.Controls.AnimationFramework.Core;
using RadialMenu.Controls.AnimationFramework.Curves;
using RadialMenu.Controls.AnimationFramework.Groups;

namespace RadialMenu.Controls.AnimationFramework.Control;

/// <summary>
/// Interface for controlling animations on an animated element.
/// </summary>
public interface IAnimationController
{
    /// <summary>
    /// Gets the target element for animations.
    /// </summary>
    IAnimatedElement Target { get; }
    
    /// <summary>
    /// Gets a value indicating whether animations are blocked.
    /// </summary>
    bool IsBlocked { get; }
    
    /// <summary>
    /// Gets the current priority of animations.
    /// </summary>
    AnimationPriority CurrentPriority { get; }
    
    /// <summary>
    /// Blocks animations with priority lower than the specified value.
    /// </summary>
    /// <param name="minPriority">The minimum priority for animations to continue.</param>
    void BlockAnimations(AnimationPriority minPriority);
    
    /// <summary>
    /// Unblocks animations.
    /// </summary>
    void UnblockAnimations();
    
    /// <summary>
    /// Propagates an animation block to child elements.
    /// </summary>
    /// <param name="priority">The priority of the block.</param>
    void PropagateAnimationBlock(AnimationPriority priority);
    
    /// <summary>
    /// Propagates animation unblock to child elements.
    /// </summary>
    void PropagateAnimationUnblock();
    
    /// <summary>
    /// Starts an animation on a property.
    /// </summary>
    /// <param name="propertyName">The name of the property to animate.</param>
    /// <param name="targetValue">The target value.</param>
    /// <param name="duration">The duration of the animation in milliseconds.</param>
    /// <param name="priority">The priority of the animation.</param>
    /// <param name="curveName">The name of the curve to use.</param>
    /// <param name="animationId">Optional ID for the animation.</param>
    /// <param name="startValue">The start value, or null to use the current value.</param>
    /// <returns>The ID of the started animation.</returns>
    string? StartAnimation(
        string propertyName, 
        object targetValue, 
        float duration, 
        AnimationPriority priority = AnimationPriority.Normal,
        string curveName = "Linear",
        string? animationId = null,
        object? startValue = null);
    
    /// <summary>
    /// Stops an animation on a property.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    void StopAnimationByProperty(string propertyName);
    
    /// <summary>
    /// Stops an animation by its ID.
    /// </summary>
    /// <param name="animationId">The ID of the animation.</param>
    void StopAnimationById(string animationId);
    
    /// <summary>
    /// Stops all animations.
    /// </summary>
    void StopAllAnimations();
    
    /// <summary>
    /// Pauses an animation on a property.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    void PauseAnimationByProperty(string propertyName);
    
    /// <summary>
    /// Pauses an animation by its ID.
    /// </summary>
    /// <param name="animationId">The ID of the animation.</param>
    void PauseAnimationById(string animationId);
    
    /// <summary>
    /// Pauses all animations.
    /// </summary>
    void PauseAllAnimations();
    
    /// <summary>
    /// Resumes an animation on a property.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    void ResumeAnimationByProperty(string propertyName);
    
    /// <summary>
    /// Resumes an animation by its ID.
    /// </summary>
    /// <param name="animationId">The ID of the animation.</param>
    void ResumeAnimationById(string animationId);
    
    /// <summary>
    /// Resumes all animations.
    /// </summary>
    void ResumeAllAnimations();
    
    /// <summary>
    /// Reverts an animation on a property to its start value.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    void RevertAnimationByProperty(string propertyName);
    
    /// <summary>
    /// Reverts an animation by its ID to its start value.
    /// </summary>
    /// <param name="animationId">The ID of the animation.</param>
    void RevertAnimationById(string animationId);
    
    /// <summary>
    /// Starts a group of animations in parallel.
    /// </summary>
    /// <param name="groupId">The ID of the animation group. If null, a new GUID will be generated.</param>
    /// <param name="animations">The animations to run in parallel as configuration delegates.</param>
    /// <returns>The animation group.</returns>
    IAnimationGroup StartParallel(string? groupId, params Action<IAnimationBuilder>[] animations);
    
    /// <summary>
    /// Starts a group of animations sequentially.
    /// </summary>
    /// <param name="groupId">The ID of the animation group. If null, a new GUID will be generated.</param>
    /// <param name="animations">The animations to run sequentially as configuration delegates.</param>
    /// <returns>The animation group.</returns>
    IAnimationGroup StartSequential(string? groupId, params Action<IAnimationBuilder>[] animations);
    
    /// <summary>
    /// Creates an animation group builder for complex animation choreography.
    /// </summary>
    /// <returns>An animation group builder.</returns>
    IAnimationGroupBuilder CreateAnimationGroup();
    
    /// <summary>
    /// Stops an animation group by its ID.
    /// </summary>
    /// <param name="groupId">The ID of the animation group.</param>
    void StopAnimationGroup(string groupId);
    
    /// <summary>
    /// Stops all animation groups.
    /// </summary>
    void StopAllAnimationGroups();
    
    /// <summary>
    /// Checks if a property is currently being animated.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <returns>True if the property is being animated, false otherwise.</returns>
    bool IsAnimating(string propertyName);
    
    /// <summary>
    /// Gets a value indicating whether there are any active animations.
    /// </summary>
    bool HasActiveAnimations { get; }
    
    /// <summary>
    /// Gets the animation instance for a property.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <returns>The animation instance, or null if none exists.</returns>
    IAnimationInstance? GetAnimation(string propertyName);
    
    /// <summary>
    /// Gets the animation instance by its ID.
    /// </summary>
    /// <param name="animationId">The ID of the animation.</param>
    /// <returns>The animation instance, or null if none exists.</returns>
    IAnimationInstance? GetAnimationById(string animationId);
    
    /// <summary>
    /// Gets all active animations.
    /// </summary>
    /// <returns>A collection of all active animations.</returns>
    IEnumerable<IAnimationInstance> GetAllAnimations();
    
    /// <summary>
    /// Gets an animation group by its ID.
    /// </summary>
    /// <param name="groupId">The ID of the animation group.</param>
    /// <returns>The animation group, or null if none exists.</returns>
    IAnimationGroup? GetAnimationGroup(string groupId);
    
    /// <summary>
    /// Gets all animation groups.
    /// </summary>
    /// <returns>A collection of all animation groups.</returns>
    IEnumerable<IAnimationGroup> GetAllAnimationGroups();
    
    /// <summary>
    /// Updates all animations.
    /// </summary>
    /// <param name="deltaTime">Time elapsed since last update in milliseconds.</param>
    /// <returns>True if any animations are still playing, false if all are completed.</returns>
    bool Update(float deltaTime);
    
    /// <summary>
    /// Creates an animation builder for a property.
    /// </summary>
    /// <param name="propertyName">Name of the property to animate.</param>
    /// <returns>Animation builder for fluent API usage.</returns>
    IAnimationBuilder Animate(string propertyName);
}
