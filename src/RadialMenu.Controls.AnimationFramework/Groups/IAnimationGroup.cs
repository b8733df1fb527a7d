using RadialMenu.Controls.AnimationFramework.Animation;

namespace RadialMenu.Controls.AnimationFramework.Groups;

/// <summary>
/// A set of animations run together (parallel) or one after another (sequential).
/// </summary>
public interface IAnimationGroup
{
  string GroupId { get; }
  /// <summary>
  /// Update advances the group only while this is Playing.
  /// </summary>
  AnimationState State { get; }

  event Action<IAnimationGroup> OnCompleted;
  event Action<IAnimationGroup> OnStarted;
  event Action<IAnimationGroup> OnStopped;

  void Start();
  void Stop();
  void Pause();
  void Resume();
  /// <summary>
  /// Turns the animations back toward their start values and may replace the group's animations.
  /// </summary>
  void Revert();

  /// <summary>
  /// Advances the group by deltaTime milliseconds; false once it is no longer active.
  /// </summary>
  bool Update(float deltaTime);
}
