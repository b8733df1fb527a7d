/*
 * Keeps animatable properties in a dictionary keyed by name. RegisterProperty creates each entry
 * with its default also copied into the current and target values, and tags it with a type derived
 * from T. The getters and setters then read and write the current value by name. Unknown names are
 * ignored on set and give default(T) on get.
 */
using System.Collections.Generic;

namespace RadialMenu.Controls.AnimationFramework.Properties;

public class AnimatedPropertyRegistry
{
    private readonly Dictionary<string, AnimatableProperty> _properties = new();
    private readonly Dictionary<string, PropertyType> _registeredTypes = new();

    public void RegisterProperty<T>(string name, T defaultValue,
        PropertyCategory category = PropertyCategory.Animated,
        string description = "")
    {
        var propertyType = _GetPropertyType<T>();
        _registeredTypes[name] = propertyType;

        var property = new AnimatableProperty
        {
            Name = name,
            Type = propertyType,
            Category = category,
            Description = description,
            DefaultValue = defaultValue,
            CurrentValue = defaultValue,
            TargetValue = defaultValue,
            IsAnimating = false
        };

        // Registering a name again replaces the earlier entry and drops its current value.
        _properties[name] = property;
    }

    public T GetProperty<T>(string name)
    {
        if (_properties.TryGetValue(name, out var property))
            return property.GetValue<T>();
        // A missing name yields default(T) (for example 0f for float) instead of throwing.
        return default!;
    }

    public void SetProperty<T>(string name, T value)
    {
        if (_properties.TryGetValue(name, out var property))
            property.SetValue(value);
    }

    public bool HasProperty(string name) => _properties.ContainsKey(name);

    public IEnumerable<string> GetPropertyNames() => _properties.Keys;

    public AnimatableProperty? GetPropertyDescriptor(string name)
    {
        return _properties.TryGetValue(name, out var property) ? property : null;
    }

    /// <summary>
    /// Matches T exactly, so any other type, including double or int, becomes Custom.
    /// </summary>
    private PropertyType _GetPropertyType<T>()
    {
        var type = typeof(T);
        if (type == typeof(float)) return PropertyType.Float;
        if (type == typeof(Eto.Drawing.Color)) return PropertyType.Color;
        if (type == typeof(Eto.Drawing.PointF)) return PropertyType.Point;
        if (type == typeof(Eto.Drawing.SizeF)) return PropertyType.Size;
        return PropertyType.Custom;
    }
}
