using System;
using RadialMenu.Controls.AnimationFramework.Groups;

namespace RadialMenu.Controls.AnimationFramework.Control;

/// <summary>
/// Fluent builder interface for creating animation groups.
/// </summary>
public interface IAnimationGroupBuilder
{
    /// <summary>
    /// Adds an animation to the group with configuration.
    /// </summary>
    /// <param name="propertyName">Name of the property to animate.</param>
    /// <param name="configureAnimation">Animation configuration delegate.</param>
    /// <returns>Animation group builder for fluent chaining.</returns>
    IAnimationGroupBuilder Add(string propertyName, Action<IAnimationBuilder> configureAnimation);
    
    /// <summary>
    /// Adds a pre-built animation instance to the group.
    /// </summary>
    /// <param name="animationBuilder">Animation builder instance.</param>
    /// <returns>Animation group builder for fluent chaining.</returns>
    IAnimationGroupBuilder Add(IAnimationBuilder animationBuilder);
    
    /// <summary>
    /// Builds an animation group for parallel execution.
    /// </summary>
    /// <param name="groupId">Group identifier for tracking.</param>
    /// <returns>The built animation group.</returns>
    IAnimationGroup BuildParallel(string? groupId = null);
    
    /// <summary>
    /// Builds an animation group for sequential execution.
    /// </summary>
    /// <param name="groupId">Group identifier for tracking.</param>
    /// <returns>The built animation group.</returns>
    IAnimationGroup BuildSequential(string? groupId = null);
}
