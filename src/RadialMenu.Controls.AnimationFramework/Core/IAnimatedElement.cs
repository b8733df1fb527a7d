using System.Collections.Generic;
using RadialMenu.Controls.AnimationFramework.Control;
using RadialMenu.Controls.AnimationFramework.Properties;

namespace RadialMenu.Controls.AnimationFramework.Core;

/// <summary>
/// Interface for UI elements that can be animated.
/// </summary>
public interface IAnimatedElement
{
    /// <summary>
    /// Gets the current value of a property.
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="propertyName">The name of the property.</param>
    /// <returns>The current value of the property.</returns>
    T GetProperty<T>(string propertyName);

    /// <summary>
    /// Sets the value of a property.
    /// </summary>
    /// <typeparam name="T">The type of the property.</typeparam>
    /// <param name="propertyName">The name of the property.</param>
    /// <param name="value">The new value of the property.</param>
    void SetProperty<T>(string propertyName, T value);

    /// <summary>
    /// Checks if a property exists on this element.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <returns>True if the property exists, false otherwise.</returns>
    bool HasProperty(string propertyName);

    /// <summary>
    /// Gets all animatable property names.
    /// </summary>
    /// <returns>An enumerable of property names that can be animated.</returns>
    IEnumerable<string> GetPropertyNames();

    /// <summary>
    /// Gets the property descriptor for a property.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    /// <returns>The property descriptor, or null if not found.</returns>
    AnimatableProperty? GetPropertyDescriptor(string propertyName);

    /// <summary>
    /// Gets the animation controller for this element.
    /// </summary>
    IAnimationController ComponentAnimationController { get; }
    
    /// <summary>
    /// Updates the animation snapshot to current property values.
    /// Should be called after each animation step completion.
    /// </summary>
    void UpdateAnimationSnapshot();
}
