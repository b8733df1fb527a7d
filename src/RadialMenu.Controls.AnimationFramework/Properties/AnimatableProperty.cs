/*
 * Holds one named value for the animation system with its default, current and target values and
 * an animating flag; GetValue casts CurrentValue, so asking for the wrong type throws.
 */
namespace RadialMenu.Controls.AnimationFramework.Properties;

public class AnimatableProperty
{
    public string Name { get; set; }
    public PropertyType Type { get; set; }
    public PropertyCategory Category { get; set; }
    public string Description { get; set; }
    public object? DefaultValue { get; set; }
    public object? CurrentValue { get; set; }
    public object? TargetValue { get; set; }
    public bool IsAnimating { get; set; }

    public T GetValue<T>() => (T)CurrentValue!;
    public void SetValue<T>(T value) => CurrentValue = value;
}
