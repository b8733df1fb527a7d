/*
 * Holds the state of a dropdown toggle button and animates its arrow between a closed angle of -90
 * and an open angle of 0 degrees. Setting IsOpen to a new value starts, or reverts, a 150 ms
 * rotation on the ArrowRotation property, which the drawer reads on each frame. While open, the
 * toggle keeps full hover intensity and skips its fade animation.
 */
using Eto.Drawing;

using RadialMenu.Controls.AnimationFramework.Animation;
using RadialMenu.Controls.AnimationFramework.Properties;
using RadialMenu.Controls.Base.Models;
using RadialMenu.Controls.DropDown.Shared.Models;

using System;

namespace RadialMenu.Controls.DropDown.DropdownToggle.Models
{
    public class DropdownToggleElement : AnimatedUIModel
    {
        public string Text { get; set; }
        private bool _isOpen;
        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                // Only a real change triggers the rotation, so setting the same value twice starts
                // no animation.
                if (_isOpen != value)
                {
                    _isOpen = value;
                    UpdateArrowRotationAnimation();
                }
            }
        }
        protected override BaseUITheme Theme => DropdownTheme;

        // Theme
        public DropDownTheme DropdownTheme { get; set; } = new DropDownTheme();

        public DropdownToggleElement()
        {
            InitializeAnimationFramework();
            InitializeArrowRotation();
        }

        private void InitializeArrowRotation()
        {
            // The start value of -90 matches the closed state, so a new toggle draws its arrow
            // turned without animating.
            _PropertySystem.RegisterProperty(
                ArrowAnimationProperties.ArrowRotation,
                -90f,
                PropertyCategory.Rotation,
                "Rotation animation (0-180)");
        }

        protected override float GetHoverIntensity()
        {
            // An open toggle stays fully highlighted even when the pointer leaves it.
            return IsOpen ? 1.0f : base.GetHoverIntensity();
        }

        public override void UpdateFadeAnimation()
        {
            // For toggle button, we want to disable fade animation if it is open
            if (IsOpen)
                return;

            // Otherwise, delegate to base implementation
            base.UpdateFadeAnimation();
        }

        protected override AnimationPriority GetAnimationPriority()
        {
            return AnimationPriority.High;
        }

        private void UpdateArrowRotationAnimation()
        {
            if (Theme is null) return;
            float targetRotation = IsOpen ? 0 : -90;
            float currentRotation = GetProperty<float>(ArrowAnimationProperties.ArrowRotation);
            // Being within one degree of the target counts as already there; for example, a
            // current -89.5 against a target of -90 starts nothing.
            if (Math.Abs(targetRotation - currentRotation) < 1.0f) return;
            var existingAnimation = ComponentAnimationController.GetAnimation(ArrowAnimationProperties.ArrowRotation);
            // If a rotation on this property is still running, it is reverted instead of a second
            // animation being stacked on the same property.
            if (existingAnimation?.State == AnimationState.Playing)
            {
                existingAnimation.Revert();
                return;
            }
            ComponentAnimationController.StartAnimation(
                ArrowAnimationProperties.ArrowRotation,
                targetRotation,
                150, // Duration
                AnimationPriority.High,
                "Cubic",
                ArrowAnimationProperties.ArrowRotation);
        }

        // Animation property name constants
        public static class ArrowAnimationProperties
        {
            public const string ArrowRotation = nameof(ArrowRotation);
        }
    }
}
