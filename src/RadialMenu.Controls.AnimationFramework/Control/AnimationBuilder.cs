/*
 * Collects the settings for one property animation through chained calls that all return the same
 * builder. Nothing is checked until one of the two final calls. Start hands the settings to the
 * controller and attaches the callbacks to the instance the controller reports under the returned
 * id. Build creates a standalone AnimationInstance instead. Both throw when the property name is
 * empty, and Build also throws when the controller's target has no descriptor for that property.
 */
using RadialMenu.Controls.AnimationFramework.Curves;
using RadialMenu.Controls.AnimationFramework.Animation;

namespace RadialMenu.Controls.AnimationFramework.Control;

public class AnimationBuilder : IAnimationBuilder
{
  private readonly IAnimationController _Controller;
  private string _PropertyName;
  private object _FromValue;
  private object _ToValue;
  /// <summary>
  /// Defaults that apply when not overridden: 300 ms, the Linear curve and Normal priority.
  /// </summary>
  private float _Duration = 300.0f;
  private string? _CurveName = "Linear";
  private IAnimationCurve? _Curve;
  private AnimationPriority _Priority = AnimationPriority.Normal;
  private string? _AnimationId;
  /// <summary>
  /// Set only by From; without From, null is passed as the start value to both the controller and
  /// AnimationInstance.
  /// </summary>
  private bool _HasExplicitFrom = false;
  private Action<IAnimationInstance>? _OnComplete;
  private Action<IAnimationInstance>? _OnStart;

  public AnimationBuilder(IAnimationController controller, string propertyName)
  {
    this._Controller = controller;
    this._PropertyName = propertyName;
  }

  /// <summary>
  /// Replaces the property but keeps every other setting, so one builder can be reused for a second
  /// property with the same timing and curve.
  /// </summary>
  public IAnimationBuilder Animate(string propertyName)
  {
    this._PropertyName = propertyName;
    return this;
  }

  public IAnimationBuilder To(object targetValue)
  {
    this._ToValue = targetValue;
    return this;
  }

  public IAnimationBuilder From(object startValue)
  {
    this._FromValue = startValue;
    this._HasExplicitFrom = true;
    return this;
  }

  public IAnimationBuilder Duration(float durationMs)
  {
    this._Duration = durationMs;
    return this;
  }

  /// <summary>
  /// Each Curve overload clears the other form, so only a name or an object is in effect. Build
  /// prefers the object, while Start prefers the name and passes only the object's Name to the
  /// controller.
  /// </summary>
  public IAnimationBuilder Curve(string curveName)
  {
    this._CurveName = curveName;
    this._Curve = null;
    return this;
  }
  
  public IAnimationBuilder Curve(IAnimationCurve curve)
  {
    this._Curve = curve;
    this._CurveName = null;
    return this;
  }
  
  public IAnimationBuilder Curve(AnimationCurve curve)
  {
    // The enum member's name becomes the lookup key, so it resolves only if a curve is registered
    // under exactly that text; otherwise AnimationCurves.Get falls back to Linear.
    this._CurveName = curve.ToString();
    this._Curve = null;
    return this;
  }

  public IAnimationBuilder Priority(AnimationPriority priority)
  {
    this._Priority = priority;
    return this;
  }

  public IAnimationBuilder Id(string animationId)
  {
    this._AnimationId = animationId;
    return this;
  }

  public IAnimationBuilder OnComplete(Action<IAnimationInstance> callback)
  {
    this._OnComplete = callback;
    return this;
  }

  public IAnimationBuilder OnStart(Action<IAnimationInstance> callback)
  {
    this._OnStart = callback;
    return this;
  }

  public string Start()
  {
    if (string.IsNullOrEmpty(this._PropertyName))
    {
      throw new InvalidOperationException("Property name must be set before starting animation");
    }

    // Run first so that an unknown property throws ArgumentException here, before the controller
    // is asked to start anything.
    this.Build();
    
    // StartAnimation creates its own instance, so callbacks are attached afterwards
    string animationId = this._Controller.StartAnimation(
      this._PropertyName,
      this._ToValue,
      this._Duration,
      this._Priority,
      this._CurveName ?? this._Curve?.Name ?? "Linear",
      this._AnimationId,
      this._HasExplicitFrom ? this._FromValue : null
    );
    
    // If we have callbacks, get the actual instance from the queue and set them
    if (this._OnStart != null || this._OnComplete != null)
    {
      // If the controller returns null for this id, the callbacks are dropped without an error.
      var instance = this._Controller.GetAnimationById(animationId);
      if (instance != null)
      {
        if (this._OnStart != null)
          instance.OnStarted += this._OnStart;
        if (this._OnComplete != null)
          instance.OnCompleted += this._OnComplete;
      }
    }
    
    return animationId;
  }

  public IAnimationInstance Build()
  {
    if (string.IsNullOrEmpty(this._PropertyName))
    {
      throw new InvalidOperationException("Property name must be set before building animation");
    }

    var property = this._Controller.Target.GetPropertyDescriptor(this._PropertyName);
    if (property == null)
    {
      throw new ArgumentException($"Property '{this._PropertyName}' not found on target element");
    }

    // A curve object wins; otherwise the name is looked up in the registry, where an unknown or
    // missing name yields Linear.
    IAnimationCurve curve = this._Curve ?? AnimationCurves.Get(this._CurveName ?? "Linear");
    var instance = new AnimationInstance(
      this._PropertyName,
      property,
      this._HasExplicitFrom ? this._FromValue : null,
      this._ToValue,
      this._Duration,
      curve,
      this._Priority,
      this._AnimationId
    );

    // Callbacks are attached directly to this new instance; calling Build again gives a separate
    // instance with the same delegates attached.
    if (this._OnStart != null)
      instance.OnStarted += this._OnStart;
    if (this._OnComplete != null)
      instance.OnCompleted += this._OnComplete;

    return instance;
  }
  
  internal void SetPropertyName(string propertyName)
  {
    this._PropertyName = propertyName;
  }
}
