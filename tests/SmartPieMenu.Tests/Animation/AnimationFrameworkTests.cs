/*
 * Tests the animation controller of an AnimatedUIModel with a small model of two floats and one
 * colour: each test starts single animations or sequential and parallel groups, advances time with
 * Update calls of given milliseconds and reads values and states back. With the linear curve a
 * value is its start plus (target − start) × elapsed / duration, stopping at the target. Without
 * From, the start is the property's current value.
 */
using RadialMenu.Controls.AnimationFramework.Animation;
using RadialMenu.Controls.AnimationFramework.Control;
using RadialMenu.Controls.AnimationFramework.Curves;
using RadialMenu.Controls.AnimationFramework.Groups;
using RadialMenu.Controls.Base.Models;
using Xunit;
using Color = Eto.Drawing.Color;

namespace SmartPieMenu.Tests.Animation;

public class AnimationFrameworkTests
{
    /// <summary>
    /// Gives every animation a known start: A and B at 0 and C at transparent black, all registered
    /// before InitializeAnimationFramework is called.
    /// </summary>
    private sealed class Model : AnimatedUIModel
    {
        protected override BaseUITheme Theme => null!;

        public Model()
        {
            _PropertySystem.RegisterProperty("A", 0f);
            _PropertySystem.RegisterProperty("B", 0f);
            _PropertySystem.RegisterProperty("C", Color.FromArgb(0, 0, 0, 0));
            InitializeAnimationFramework();
        }
    }

    [Fact]
    public void PropertyReachesTargetAlongItsCurveAndCompletes()
    {
        var model = new Model();
        var controller = model.ComponentAnimationController;
        controller.StartAnimation("A", 10f, 100f, AnimationPriority.Normal, "Linear");

        // Over 100 ms from 0, 50 ms gives 10 × 50/100 = 5; the next 60 ms would reach 110 ms, and
        // the value stops at 10.
        Assert.True(controller.Update(50f));
        Assert.Equal(5f, model.GetProperty<float>("A"), 3);
        controller.Update(60f);
        Assert.Equal(10f, model.GetProperty<float>("A"));
        Assert.Equal(AnimationState.Completed, controller.GetAnimation("A")!.State);
        // A finished animation is still found, Completed, until the next Update, which returns
        // false with nothing running and removes it.
        Assert.False(controller.Update(0f));
        Assert.Null(controller.GetAnimation("A"));
    }

    [Fact]
    public void ColorAnimationKeepsItsChannels()
    {
        var model = new Model();
        // No priority or curve is given; after the full 100 ms each byte channel must come out as
        // given, none swapped or rescaled.
        model.ComponentAnimationController.StartAnimation("C", Color.FromArgb(200, 100, 50, 250), 100f);
        model.ComponentAnimationController.Update(100f);

        var color = model.GetProperty<Color>("C");
        Assert.Equal((200, 100, 50, 250), (color.Rb, color.Gb, color.Bb, color.Ab));
    }

    [Fact]
    public void SequentialGroupRunsOneAfterAnotherAndParallelTogether()
    {
        var model = new Model();
        var controller = model.ComponentAnimationController;
        var completed = new List<string>();
        var sequential = controller.StartSequential("seq",
            b => b.Animate("A").To(1f).Duration(100f),
            b => b.Animate("B").To(1f).Duration(100f));
        sequential.OnCompleted += g => completed.Add(g.GroupId);

        // After two 100 ms steps A is done but B has not moved; the third step runs B, yet
        // OnCompleted waits for the fourth, zero-length Update, after which the group is gone.
        controller.Update(100f);
        controller.Update(100f);
        Assert.Equal((1f, 0f), (model.GetProperty<float>("A"), model.GetProperty<float>("B")));
        controller.Update(100f);
        Assert.Empty(completed);
        controller.Update(0f);
        Assert.Equal(1f, model.GetProperty<float>("B"));
        Assert.Equal(new[] { "seq" }, completed);
        Assert.Null(controller.GetAnimationGroup("seq"));

        // Each runs from its current value 1: after 100 ms, A (100 ms) is at 0 and B (200 ms) is
        // halfway, at 0.5.
        var parallel = controller.StartParallel("par",
            b => b.Animate("A").To(0f).Duration(100f),
            b => b.Animate("B").To(0f).Duration(200f));
        parallel.OnCompleted += g => completed.Add(g.GroupId);
        controller.Update(100f);
        Assert.Equal((0f, 0.5f), (model.GetProperty<float>("A"), model.GetProperty<float>("B")));
        controller.Update(100f);
        controller.Update(0f);
        Assert.Equal(new[] { "seq", "par" }, completed);
    }

    [Fact]
    public void LowerPriorityAndBlockedAnimationsAreRefused()
    {
        var controller = new Model().ComponentAnimationController;
        Assert.NotNull(controller.StartAnimation("A", 1f, 100f, AnimationPriority.High));
        // A Low request is refused on a property already animating at High.
        Assert.Null(controller.StartAnimation("A", 0f, 100f, AnimationPriority.Low));

        // Blocking at Critical stops the running animation and refuses new High ones until
        // UnblockAnimations.
        controller.BlockAnimations(AnimationPriority.Critical);
        Assert.Equal(AnimationState.Stopped, controller.GetAnimation("A")!.State);
        Assert.Null(controller.StartAnimation("B", 1f, 100f, AnimationPriority.High));
        controller.UnblockAnimations();
        Assert.NotNull(controller.StartAnimation("B", 1f, 100f, AnimationPriority.High));
    }

    [Fact]
    public void StoppedGroupStopsAndRevertedAnimationReturnsToItsStart()
    {
        var model = new Model();
        var controller = model.ComponentAnimationController;
        IAnimationGroup? stopped = null;
        var group = controller.StartParallel("g", b => b.Animate("A").To(1f).Duration(100f));
        group.OnStopped += g => stopped = g;
        controller.StopAnimationGroup("g");
        Assert.Same(group, stopped);
        Assert.Equal(AnimationState.Stopped, group.State);
        Assert.False(controller.HasActiveAnimations);

        controller.StartAnimation("B", 10f, 100f);
        controller.Update(40f);
        // B stands at 4 after 40 ms; reverted, it retraces those 40 ms, so it is at 3 after 10 ms
        // and at 0 after 30 more.
        controller.GetAnimation("B")!.Revert();
        controller.Update(10f);
        Assert.Equal(3f, model.GetProperty<float>("B"), 3);
        controller.Update(30f);
        Assert.Equal(0f, model.GetProperty<float>("B"));
        Assert.Equal(AnimationState.Completed, controller.GetAnimation("B")!.State);
    }

    [Fact]
    public void RevertedSequentialGroupReturnsFromWhereItStandsAndSkipsWhatNeverRan()
    {
        var model = new Model();
        var controller = model.ComponentAnimationController;
        var group = controller.StartSequential("seq",
            b => b.Animate("A").To(1f).Duration(100f),
            b => b.Animate("B").To(1f).Duration(100f));
        controller.Update(50f);

        // Reverting does not jump: A keeps 0.5, then returns to 0 over a full 100 ms, so 50 ms
        // later it is 0.5 − 0.5 × 50/100 = 0.25.
        group.Revert();
        Assert.Equal(0.5f, model.GetProperty<float>("A"), 3);
        controller.Update(50f);
        Assert.Equal(0.25f, model.GetProperty<float>("A"), 3);
        // A reaches 0 within these 200 ms, and B, which never started, stays at 0.
        for (int i = 0; i < 4; i++) controller.Update(50f);
        Assert.Equal((0f, 0f), (model.GetProperty<float>("A"), model.GetProperty<float>("B")));
        Assert.Equal(AnimationState.Completed, group.State);
    }

    [Fact]
    public void BuilderStartsFromItsExplicitStartValue()
    {
        var model = new Model();
        // From replaces the current value 0: halfway gives 5 + (10 − 5) × 0.5 = 7.5.
        model.ComponentAnimationController.Animate("A").From(5f).To(10f).Duration(100f).Start();
        model.ComponentAnimationController.Update(50f);
        Assert.Equal(7.5f, model.GetProperty<float>("A"), 3);
    }

    [Fact]
    public void UnknownCurveNameFallsBackToLinear()
    {
        // Linear maps 0.25 to 0.25; EaseIn is only checked to differ from it.
        Assert.Equal(0.25f, AnimationCurves.Get("NoSuchCurve").Evaluate(0.25f), 3);
        Assert.NotEqual(0.25f, AnimationCurves.Get(AnimationCurve.EaseIn).Evaluate(0.25f), 3);
    }
}
