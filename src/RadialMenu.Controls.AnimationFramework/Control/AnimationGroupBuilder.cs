/*
 * Gathers per-property animation builders and turns them into one AnimationGroup that plays them
 * in parallel or in sequence. The builders are kept, so each Build call creates fresh instances
 * from the same settings.
 */
using RadialMenu.Controls.AnimationFramework.Groups;
using RadialMenu.Controls.AnimationFramework.Animation;
namespace RadialMenu.Controls.AnimationFramework.Control;

public class AnimationGroupBuilder : IAnimationGroupBuilder
{
  private readonly IAnimationController _Controller;
  private readonly List<IAnimationBuilder> _AnimationBuilders = new();

  public AnimationGroupBuilder(IAnimationController controller)
  {
    this._Controller = controller;
  }

  public IAnimationGroupBuilder Add(string propertyName, Action<IAnimationBuilder> configureAnimation)
  {
    // The configure delegate runs at once, but Build is not called until a group is built, so
    // property errors surface there.
    var builder = new AnimationBuilder(this._Controller, propertyName);
    configureAnimation(builder);
    this._AnimationBuilders.Add(builder);
    return this;
  }

  public IAnimationGroupBuilder Add(IAnimationBuilder animationBuilder)
  {
    this._AnimationBuilders.Add(animationBuilder);
    return this;
  }

  /// <summary>
  /// Instances are added in Add order, which is the play order for a sequential group; without an
  /// id, a new GUID string names the group.
  /// </summary>
  public IAnimationGroup BuildParallel(string? groupId = null)
  {
    var group = new AnimationGroup(groupId ?? Guid.NewGuid().ToString(), AnimationExecutionMode.Parallel, this._Controller.Target);
    
    foreach (var builder in this._AnimationBuilders)
    {
      group.AddAnimation(builder.Build());
    }

    return group;
  }

  public IAnimationGroup BuildSequential(string? groupId = null)
  {
    var group = new AnimationGroup(groupId ?? Guid.NewGuid().ToString(), AnimationExecutionMode.Sequential, this._Controller.Target);

    foreach (var builder in this._AnimationBuilders)
    {
      group.AddAnimation(builder.Build());
    }

    return group;
  }
}
