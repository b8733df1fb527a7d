/*
 * Runs a set of animation instances as one unit, either all at once or one after another, driven
 * by a caller that invokes Update each tick with the elapsed time. Start, Pause, Resume and Stop
 * set the group's State and forward the call to the instances. Update advances the instances and
 * raises OnCompleted once nothing is left running. Sequential mode tracks the running instance by
 * index, and Revert rebuilds the list as reverse instances so the same Update loop plays the undo.
 */
using RadialMenu.Controls.AnimationFramework.Core;
using RadialMenu.Controls.AnimationFramework.Animation;

namespace RadialMenu.Controls.AnimationFramework.Groups;

public class AnimationGroup : IAnimationGroup
{
  public string GroupId { get; private set; }
  public AnimationExecutionMode Mode { get; private set; }
  public AnimationState State { get; private set; }
  public IList<IAnimationInstance> Animations { get; private set; } = new List<IAnimationInstance>();
    
  public event Action<IAnimationGroup> OnCompleted;
  public event Action<IAnimationGroup> OnStarted;
  public event Action<IAnimationGroup> OnStopped;
    
  /// <summary>
  /// Position of the running instance in sequential mode; it equals Animations.Count once the last
  /// instance finishes, and only sequential paths read it.
  /// </summary>
  private int _CurrentSequentialIndex;
  /// <summary>
  /// Used only to fetch property descriptors when building reversed instances.
  /// </summary>
  private readonly IAnimatedElement _Target;

  public AnimationGroup(string groupId, AnimationExecutionMode mode, IAnimatedElement target)
  {
    this.GroupId = groupId;
    this.Mode = mode;
    this._Target = target;
  }

  public void AddAnimation(IAnimationInstance animation)
  {
    this.Animations.Add(animation);
  }

  public void Start()
  {
    this.State = AnimationState.Playing;
    // Resetting the index lets a finished sequential group play again from its first instance.
    this._CurrentSequentialIndex = 0;
        
    if (this.Mode == AnimationExecutionMode.Parallel)
    {
      // Start all animations simultaneously
      foreach (var animation in this.Animations)
      {
        animation.Start();
      }
    }
    else
    {
      // Start first animation only
      if (this.Animations.Count > 0)
      {
        // Later instances are started one at a time by _UpdateSequential as each predecessor
        // finishes.
        this.Animations[0].Start();
      }
    }
        
    this.OnStarted?.Invoke(this);
  }

  public void Stop()
  {
    this.State = AnimationState.Stopped;
        
    // Every instance is stopped regardless of mode, including sequential ones that have not
    // started yet.
    foreach (var animation in this.Animations)
    {
      animation.Stop();
    }
        
    this.OnStopped?.Invoke(this);
  }

  public void Pause()
  {
    // Only a playing group pauses; calling this while paused, stopped or completed does nothing.
    if (this.State == AnimationState.Playing)
    {
      this.State = AnimationState.Paused;
      foreach (var animation in this.Animations)
      {
        animation.Pause();
      }
    }
  }

  public void Resume()
  {
    if (this.State == AnimationState.Paused)
    {
      this.State = AnimationState.Playing;
      if (this.Mode == AnimationExecutionMode.Parallel)
      {
        foreach (var animation in this.Animations)
        {
          animation.Resume();
        }
      }
      else
      {
        // Only the current instance was running, so only it resumes; the guard skips a group whose
        // last instance has already finished.
        if (this._CurrentSequentialIndex < this.Animations.Count)
        {
          this.Animations[this._CurrentSequentialIndex].Resume();
        }
      }
    }
  }

  public void Revert()
  {
    if (this.Mode == AnimationExecutionMode.Parallel)
    {
      this._RevertParallel();
    }
    else
    {
      this._RevertSequential();
    }
  }

  public bool Update(float deltaTime)
  {
    // Groups that are not playing are not advanced, which also keeps OnCompleted from firing more
    // than once per run.
    if (this.State != AnimationState.Playing)
    {
      return false;
    }

    if (this.Mode == AnimationExecutionMode.Parallel)
    {
      return this._UpdateParallel(deltaTime);
    }
    else
    {
      return this._UpdateSequential(deltaTime);
    }
  }
    
  /// <summary>
  /// Each instance reverts in place, and State is forced to Playing even from Completed, so Update
  /// drives the instances again.
  /// </summary>
  private void _RevertParallel()
  {
    foreach (var animation in this.Animations)
    {
      animation.Revert();
    }
    
    // Set state after reverting animations so they start properly
    this.State = AnimationState.Playing;
  }
  
  /// <summary>
  /// Example: four instances A–D with C running (index 2) become [C′, B′, A′], and D′ joins only if
  /// D has a StartValue. C′ starts at once, and Update then plays B′ and A′ in turn.
  /// </summary>
  private void _RevertSequential()
  {
    // Create reversed animations in reverse order
    var reversedAnimations = new List<IAnimationInstance>();
    
    // First, stop all current animations and create reversed versions
    if (this._CurrentSequentialIndex < this.Animations.Count)
    {
      // Revert current animation
      var currentAnimation = this.Animations[this._CurrentSequentialIndex];
      var reversedCurrent = this._CreateReversedAnimation(currentAnimation);
      reversedAnimations.Add(reversedCurrent);
      
      // Stop the current animation
      currentAnimation.Stop();
    }
    
    // Then revert all previous animations in reverse order
    for (int i = this._CurrentSequentialIndex - 1; i >= 0; i--)
    {
      var animation = this.Animations[i];
      var reversedAnimation = this._CreateReversedAnimation(animation);
      reversedAnimations.Add(reversedAnimation);
    }

    // Finally, revert all future animations in reverse order; one that never started changed nothing
    for (int i = this.Animations.Count -1; i > this._CurrentSequentialIndex; i--)
    {
      var animation = this.Animations[i];
      if (animation.StartValue == null) continue;
      var reversedAnimation = this._CreateReversedAnimation(animation);
      reversedAnimations.Add(reversedAnimation);
    }

    // Replace the animations list with reversed animations
    this.Animations = reversedAnimations;
    // Reset so that _UpdateSequential walks the new list from its head; if the list is empty,
    // State is left as it was.
    this._CurrentSequentialIndex = 0;
    
    // Start the first reversed animation immediately
    if (reversedAnimations.Count > 0)
    {
      reversedAnimations[0].Start();
      this.State = AnimationState.Playing;
    }
  }
  
  /// <summary>
  /// Reuses the original's duration, curve and priority and adds a _reversed suffix to its id, so
  /// an id of fade becomes fade_reversed.
  /// </summary>
  private IAnimationInstance _CreateReversedAnimation(IAnimationInstance original)
  {
    var property = this._Target.GetPropertyDescriptor(original.PropertyName);
    return new AnimationInstance(
      original.PropertyName,
      property,
      null,                  // Start from the current value: where the animation stands, or the target it reached
      original.StartValue,   // Swap: original start becomes new target  
      original.Duration,
      original.Curve,
      original.Priority,
      original.AnimationId + "_reversed"
    );
  }

  private bool _UpdateParallel(float deltaTime)
  {
    bool anyActive = false;
        
    foreach (var animation in this.Animations)
    {
      // Every instance is updated on each tick even after others finish, so parallel members end
      // independently.
      if (animation.Update(deltaTime))
      {
        anyActive = true;
      }
    }

    // Completion comes on the first tick in which no instance reports itself active, which for an
    // empty group is the very first Update.
    if (!anyActive)
    {
      this.State = AnimationState.Completed;
      this.OnCompleted?.Invoke(this);
    }

    return anyActive;
  }

  private bool _UpdateSequential(float deltaTime)
  {
    // Reached when the list is empty or the index has already run past its end.
    if (this._CurrentSequentialIndex >= this.Animations.Count)
    {
      this.State = AnimationState.Completed;
      this.OnCompleted?.Invoke(this);
      return false;
    }

    var currentAnimation = this.Animations[this._CurrentSequentialIndex];
    bool stillActive = currentAnimation.Update(deltaTime);
        
    if (!stillActive)
    {
      // The next instance starts in this same tick but gets its first Update on the following one;
      // returning true keeps the group reported as active.
      this._CurrentSequentialIndex++;
      if (this._CurrentSequentialIndex < this.Animations.Count)
      {
        // Start next animation
        this.Animations[this._CurrentSequentialIndex].Start();
        return true;
      }
      else
      {
        this.State = AnimationState.Completed;
        this.OnCompleted?.Invoke(this);
        return false;
      }
    }

    return stillActive;
  }
}
