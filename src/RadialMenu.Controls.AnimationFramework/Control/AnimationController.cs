using System;
using System.Collections.Generic;
using System.Linq;
using RadialMenu.Controls.AnimationFramework.Animation;
using RadialMenu.Controls.AnimationFramework.Core;
using RadialMenu.Controls.AnimationFramework.Curves;
using RadialMenu.Controls.AnimationFramework.Groups;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Controls.AnimationFramework.Control;

/// <summary>
/// Implementation of IAnimationController.
/// </summary>
public class AnimationController : IAnimationController
{
    /// <summary>
    /// Keyed by property name, so each property has at most one animation; lookups by id scan the
    /// values instead.
    /// </summary>
    private readonly IAnimatedElement _Target;
    private readonly Dictionary<string, IAnimationInstance> _ActiveAnimations = new();
    private readonly Dictionary<string, IAnimationGroup> _AnimationGroups = new();
    /// <summary>
    /// Read only while IsBlocked is true; UnblockAnimations resets it to Low.
    /// </summary>
    private AnimationPriority _BlockingPriority;

    /// <summary>
    /// Initializes a new instance of the AnimationController class.
    /// </summary>
    /// <param name="target">The target element for animations.</param>
    public AnimationController(IAnimatedElement target)
    {
        _Target = target;
    }

    /// <summary>
    /// Gets a value indicating whether animations are blocked.
    /// </summary>
    public bool IsBlocked { get; private set; }

    /// <summary>
    /// Gets the current priority of animations.
    /// </summary>
    public AnimationPriority CurrentPriority { get; private set; }

    /// <summary>
    /// Gets the target element for animations.
    /// </summary>
    public IAnimatedElement Target => _Target;

    /// <summary>
    /// Gets a value indicating whether there are any active animations.
    /// </summary>
    public bool HasActiveAnimations => 
        _ActiveAnimations.Any(kvp => kvp.Value.State == AnimationState.Playing) ||
        _AnimationGroups.Any(kvp => kvp.Value.State == AnimationState.Playing);

    /// <summary>
    /// Blocks animations with priority lower than the specified value.
    /// </summary>
    /// <param name="minPriority">The minimum priority for animations to continue.</param>
    public void BlockAnimations(AnimationPriority minPriority)
    {
        // The block applies to single-property animations only; groups are neither stopped nor
        // checked against it.
        IsBlocked = true;
        _BlockingPriority = minPriority;

        // Stop all active animations with lower priority
        foreach (var animation in _ActiveAnimations.Values.Where(a => a.Priority < minPriority).ToList())
        {
            // The list is built before the loop. Stopped animations stay in the map, since only
            // Completed entries are removed in Update or replaced by a new start.
            animation.Stop();
        }
    }

    /// <summary>
    /// Unblocks animations.
    /// </summary>
    public void UnblockAnimations()
    {
        IsBlocked = false;
        // The value is ignored once IsBlocked is false.
        _BlockingPriority = AnimationPriority.Low;
    }

    /// <summary>
    /// Propagates an animation block to child elements.
    /// </summary>
    /// <param name="priority">The priority of the block.</param>
    public void PropagateAnimationBlock(AnimationPriority priority)
    {
        // Block animations on this element
        BlockAnimations(priority);
    }

    /// <summary>
    /// Propagates animation unblock to child elements.
    /// </summary>
    public void PropagateAnimationUnblock()
    {
        // Unblock animations on this element
        UnblockAnimations();
    }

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
    public string? StartAnimation(
        string propertyName,
        object targetValue,
        float duration,
        AnimationPriority priority = AnimationPriority.Normal,
        string curveName = "Linear",
        string? animationId = null,
        object? startValue = null)
    {
        // Check if animations are blocked
        if (IsBlocked && priority < _BlockingPriority)
        {
            // Callers get null, not an exception. Equal priority passes because the test is
            // strict.
            return null;
        }

        // Check if there's already an animation with higher priority for this property
        if (_ActiveAnimations.TryGetValue(propertyName, out var existingAnimation))
        {
            // Only a higher-priority animation that is still Playing wins. Equal priority, or a
            // paused or stopped higher one, is replaced.
            if (existingAnimation.Priority > priority && existingAnimation.State == AnimationState.Playing)
            {
                // Existing animation is playing with higher priority, don't start new one
                return null;
            }

            // This runs before the descriptor check. If the property is unknown, the old animation
            // is stopped and left in the map.
            existingAnimation.Stop();
        }

        // Get the property descriptor
        var propertyDescriptor = _Target.GetPropertyDescriptor(propertyName);
        if (propertyDescriptor == null)
        {
            // An unknown property gives null, the same result as a blocked or outranked request.
            return null;
        }

        // Get the animation curve
        var curve = AnimationCurves.Get(curveName);

        // Create the animation
        var animation = new AnimationInstance(
            propertyName,
            propertyDescriptor,
            startValue, // Null uses the current value as start value
            targetValue,
            duration,
            curve,
            priority,
            animationId);

        // Start the animation
        _ActiveAnimations[propertyName] = animation;
        // Registered before Start, overwriting the entry for this property. CurrentPriority below
        // only ever rises here and is lowered in Update.
        animation.Start();

        // Update current priority
        CurrentPriority = (AnimationPriority)Math.Max((int)CurrentPriority, (int)priority);

        // This id is what the *ById methods search for.
        return animation.AnimationId;
    }

    /// <summary>
    /// Stops an animation on a property.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    public void StopAnimationByProperty(string propertyName)
    {
        if (_ActiveAnimations.TryGetValue(propertyName, out var animation))
        {
            animation.Stop();
            _ActiveAnimations.Remove(propertyName);
        }
    }

    /// <summary>
    /// Stops an animation by its ID.
    /// </summary>
    /// <param name="animationId">The ID of the animation.</param>
    public void StopAnimationById(string animationId)
    {
        // A linear scan. Ids are not forced to be unique, so the first match wins.
        var animation = _ActiveAnimations.Values.FirstOrDefault(a => a.AnimationId == animationId);
        if (animation != null)
        {
            animation.Stop();
            // Removal uses PropertyName as the key, which relies on the entry having been stored
            // under its own property name.
            _ActiveAnimations.Remove(animation.PropertyName);
        }
    }

    /// <summary>
    /// Stops all animations.
    /// </summary>
    public void StopAllAnimations()
    {
        foreach (var animation in _ActiveAnimations.Values)
        {
            animation.Stop();
        }

        // Clearing follows the stop loop because removing entries while enumerating a Dictionary
        // throws.
        _ActiveAnimations.Clear();

        foreach (var group in _AnimationGroups.Values)
        {
            group.Stop();
        }

        _AnimationGroups.Clear();
    }

    /// <summary>
    /// Pauses an animation on a property.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    public void PauseAnimationByProperty(string propertyName)
    {
        if (_ActiveAnimations.TryGetValue(propertyName, out var animation))
        {
            // The entry stays in the map, so IsAnimating reports false until it is resumed.
            animation.Pause();
        }
    }

    /// <summary>
    /// Pauses an animation by its ID.
    /// </summary>
    /// <param name="animationId">The ID of the animation.</param>
    public void PauseAnimationById(string animationId)
    {
        var animation = _ActiveAnimations.Values.FirstOrDefault(a => a.AnimationId == animationId);
        animation?.Pause();
    }

    /// <summary>
    /// Pauses all animations.
    /// </summary>
    public void PauseAllAnimations()
    {
        foreach (var animation in _ActiveAnimations.Values)
        {
            animation.Pause();
        }

        foreach (var group in _AnimationGroups.Values)
        {
            group.Pause();
        }
    }

    /// <summary>
    /// Resumes an animation on a property.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    public void ResumeAnimationByProperty(string propertyName)
    {
        if (_ActiveAnimations.TryGetValue(propertyName, out var animation))
        {
            animation.Resume();
        }
    }

    /// <summary>
    /// Resumes an animation by its ID.
    /// </summary>
    /// <param name="animationId">The ID of the animation.</param>
    public void ResumeAnimationById(string animationId)
    {
        var animation = _ActiveAnimations.Values.FirstOrDefault(a => a.AnimationId == animationId);
        animation?.Resume();
    }

    /// <summary>
    /// Resumes all animations.
    /// </summary>
    public void ResumeAllAnimations()
    {
        foreach (var animation in _ActiveAnimations.Values)
        {
            animation.Resume();
        }

        foreach (var group in _AnimationGroups.Values)
        {
            group.Resume();
        }
    }

    /// <summary>
    /// Reverts an animation on a property to its start value.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    public void RevertAnimationByProperty(string propertyName)
    {
        if (_ActiveAnimations.TryGetValue(propertyName, out var animation))
        {
            // The entry stays registered after reverting.
            animation.Revert();
        }
    }

    /// <summary>
    /// Reverts an animation by its ID to its start value.
    /// </summary>
    /// <param name="animationId">The ID of the animation.</param>
    public void RevertAnimationById(string animationId)
    {
        var animation = _ActiveAnimations.Values.FirstOrDefault(a => a.AnimationId == animationId);
        animation?.Revert();
    }

    /// <summary>
    /// Starts a group of animations in parallel.
    /// </summary>
    /// <param name="groupId">The ID of the animation group. If null, a new GUID will be generated.</param>
    /// <param name="animations">The animations to run in parallel as configuration delegates.</param>
    /// <returns>The animation group.</returns>
    public IAnimationGroup StartParallel(string? groupId, params Action<IAnimationBuilder>[] animations)
    {
        // A null id gets a fresh GUID. A caller-supplied id that is already in use overwrites the
        // old group in the map, and that group is no longer stopped or updated here.
        var group = new AnimationGroup(groupId ?? Guid.NewGuid().ToString(), AnimationExecutionMode.Parallel, _Target);

        foreach (var configAction in animations)
        {
            // Use controller's AnimationBuilder with immediate target
            var builder = new AnimationBuilder(this, "");
            configAction(builder);
            // Each delegate runs and is built at once, so an exception in one leaves the group
            // unregistered and unstarted.
            group.AddAnimation(builder.Build());
        }

        _AnimationGroups[group.GroupId] = group;
        // Registered before Start so the next Update picks it up.
        group.Start();

        return group;
    }

    /// <summary>
    /// Starts a group of animations sequentially.
    /// </summary>
    /// <param name="groupId">The ID of the animation group. If null, a new GUID will be generated.</param>
    /// <param name="animations">The animations to run sequentially as configuration delegates.</param>
    /// <returns>The animation group.</returns>
    public IAnimationGroup StartSequential(string? groupId, params Action<IAnimationBuilder>[] animations)
    {
        // A null id gets a fresh GUID. An id already in use replaces the old group in the map
        // without stopping it.
        var group = new AnimationGroup(groupId ?? Guid.NewGuid().ToString(), AnimationExecutionMode.Sequential, _Target);

        foreach (var configAction in animations)
        {
            // Use controller's AnimationBuilder with immediate target
            var builder = new AnimationBuilder(this, "");
            configAction(builder);
            group.AddAnimation(builder.Build());
        }

        _AnimationGroups[group.GroupId] = group;
        group.Start();

        return group;
    }

    /// <summary>
    /// Creates an animation group builder for complex animation choreography.
    /// </summary>
    /// <returns>An animation group builder.</returns>
    public IAnimationGroupBuilder CreateAnimationGroup()
    {
        // Groups built from this builder are not added to _AnimationGroups, so Update here does
        // not advance them.
        return new AnimationGroupBuilder(this);
    }

    /// <summary>
    /// Stops an animation group by its ID.
    /// </summary>
    /// <param name="groupId">The ID of the animation group.</param>
    public void StopAnimationGroup(string groupId)
    {
        if (_AnimationGroups.TryGetValue(groupId, out var group))
        {
            group.Stop();
            _AnimationGroups.Remove(groupId);
        }
    }

    /// <summary>
    /// Stops all animation groups.
    /// </summary>
    public void StopAllAnimationGroups()
    {
        foreach (var group in _AnimationGroups.Values)
        {
            group.Stop();
        }

        _AnimationGroups.Clear();
    }

    /// <summary>
    /// Checks if a property is currently being animated.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <returns>True if the property is being animated, false otherwise.</returns>
    public bool IsAnimating(string propertyName)
    {
        // Paused, stopped or completed-but-not-yet-removed animations report false.
        return _ActiveAnimations.TryGetValue(propertyName, out var animation) &&
               animation.State == AnimationState.Playing;
    }

    /// <summary>
    /// Gets the animation instance for a property.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <returns>The animation instance, or null if none exists.</returns>
    public IAnimationInstance? GetAnimation(string propertyName)
    {
        // This may return a stopped or paused instance, because those stay in the map.
        return _ActiveAnimations.GetValueOrDefault(propertyName);
    }

    /// <summary>
    /// Gets the animation instance by its ID.
    /// </summary>
    /// <param name="animationId">The ID of the animation.</param>
    /// <returns>The animation instance, or null if none exists.</returns>
    public IAnimationInstance? GetAnimationById(string animationId)
    {
        return _ActiveAnimations.Values.FirstOrDefault(a => a.AnimationId == animationId);
    }

    /// <summary>
    /// Gets all active animations.
    /// </summary>
    /// <returns>A collection of all active animations.</returns>
    public IEnumerable<IAnimationInstance> GetAllAnimations()
    {
        // This is a live view of the dictionary. Enumerating it while a start, stop or Update
        // changes the map throws InvalidOperationException.
        return _ActiveAnimations.Values;
    }

    /// <summary>
    /// Gets an animation group by its ID.
    /// </summary>
    /// <param name="groupId">The ID of the animation group.</param>
    /// <returns>The animation group, or null if none exists.</returns>
    public IAnimationGroup? GetAnimationGroup(string groupId)
    {
        return _AnimationGroups.GetValueOrDefault(groupId);
    }

    /// <summary>
    /// Gets all animation groups.
    /// </summary>
    /// <returns>A collection of all animation groups.</returns>
    public IEnumerable<IAnimationGroup> GetAllAnimationGroups()
    {
        return _AnimationGroups.Values;
    }

    /// <summary>
    /// Updates all animations.
    /// </summary>
    /// <param name="deltaTime">Time elapsed since last update in milliseconds.</param>
    /// <returns>True if any animations are still playing, false if all are completed.</returns>
    public bool Update(float deltaTime)
    {
        bool stillAnimating = false;
        // Keys are collected during the loop and removed afterward, because changing the
        // dictionary inside foreach throws.
        var completedAnimations = new List<string>();

        // Update individual property animations
        foreach (var animation in _ActiveAnimations)
        {
            // Only animations in the Completed state are removed. Paused or stopped ones stay
            // registered.
            if (animation.Value.Update(deltaTime))
            {
                stillAnimating = true;
            }
            else if (animation.Value.State == AnimationState.Completed)
            {
                completedAnimations.Add(animation.Key);
            }
        }

        // Remove completed animations
        foreach (var propertyName in completedAnimations)
        {
            // CurrentPriority is then recomputed from the animations that are still playing,
            // falling back to Low when none are. Groups do not count toward it.
            _ActiveAnimations.Remove(propertyName);
        }

        // The current priority is that of the animations still playing
        CurrentPriority = _ActiveAnimations.Values.Where(a => a.State == AnimationState.Playing)
            .Select(a => a.Priority).DefaultIfEmpty(AnimationPriority.Low).Max();

        // Update animation groups
        var completedGroups = new List<string>();
        foreach (var group in _AnimationGroups)
        {
            // Groups follow the same rule: only Completed ones are dropped.
            if (group.Value.Update(deltaTime))
            {
                stillAnimating = true;
            }
            else if (group.Value.State == AnimationState.Completed)
            {
                LoggersManager.GetLogger(LoggerType.Debug).Debug($"Animation group COMPLETED ID={group.Value.GroupId}");
                completedGroups.Add(group.Key);
            }
        }

        // Remove completed groups
        foreach (var groupId in completedGroups)
        {
            _AnimationGroups.Remove(groupId);
        }

        // True if any single animation or group returned true this frame.
        return stillAnimating;
    }

    #region IAnimationController Interface Implementation

    /// <summary>
    /// Creates an animation builder for a property.
    /// </summary>
    /// <param name="propertyName">Name of the property to animate.</param>
    /// <returns>Animation builder for fluent API usage.</returns>
    public IAnimationBuilder Animate(string propertyName)
    {
        return new AnimationBuilder(this, propertyName);
    }

    #endregion

    /// <summary>
    /// Static utility methods for animation state management.
    /// </summary>
    public static class AnimationUtilities
    {
        /// <summary>
        /// Calculates the remaining duration for a partially completed animation based on actual curve progress.
        /// </summary>
        /// <param name="originalFrom">The original animation start value.</param>
        /// <param name="originalTo">The original animation end value.</param>
        /// <param name="originalDuration">The original animation duration.</param>
        /// <param name="curveName">The name of the curve used for the animation.</param>
        /// <param name="currentValue">The current actual value of the animated property.</param>
        /// <returns>The calculated remaining duration in milliseconds.</returns>
        public static float CalculateRemainingDuration(
            float originalFrom,
            float originalTo, 
            float originalDuration, 
            string curveName, 
            float currentValue)
        {
            var curve = AnimationCurves.Get(curveName);
            if (curve == null)
            {
                // An unknown curve name throws rather than falling back.
                throw new ArgumentException($"Animation curve '{curveName}' not found", nameof(curveName));
            }

            // Calculate the total value change that was planned
            var totalValueChange = originalTo - originalFrom;
            
            // If no change was planned, no time remains
            if (Math.Abs(totalValueChange) < 0.001f)
            {
                // An absolute tolerance of 0.001 in value units, independent of the range. This
                // path returns 0, bypassing the 50 ms floor below.
                return 0; // No animation needed
            }

            // Calculate actual progress based on current value using linear interpolation
            var actualLinearProgress = (currentValue - originalFrom) / totalValueChange;
            // Clamped to 0..1 so values before the start or past the target do not give a negative
            // or over-full progress.
            actualLinearProgress = Math.Max(0, Math.Min(1, actualLinearProgress));

            // Use inverse curve evaluation to get equivalent time
            var equivalentTime = curve.InverseEvaluate(actualLinearProgress);

            // Calculate remaining percentage
            var remainingPercentage = 1.0f - equivalentTime;
            
            // Apply percentage to original duration
            var calculatedDuration = originalDuration * remainingPercentage;
            
            // Ensure minimum duration for very small remaining changes
            return Math.Max(50f, calculatedDuration); // Minimum 50ms
        }

        /// <summary>
        /// Generic version using AnimationCurve enum directly.
        /// </summary>
        public static float CalculateRemainingDuration(
            float originalFrom,
            float originalTo, 
            float originalDuration, 
            AnimationCurve curve, 
            float currentValue)
        {
            // The enum member's name is used as the curve lookup key, so it must match a
            // registered name or the overload above throws.
            return CalculateRemainingDuration(originalFrom, originalTo, originalDuration, curve.ToString(), currentValue);
        }
    }
}
