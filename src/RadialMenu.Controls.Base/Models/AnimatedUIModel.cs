/*
 * Gives a UI model a small property system and an animation controller. A hover intensity from 0
 * to 1 is animated, and Opacity and FillColor are recomputed from it and the theme.
 * InitializeAnimationFramework must run first: it registers the three properties and creates
 * ComponentAnimationController, which is null until then. UpdateFadeAnimation starts or reverts
 * the hover fade, and UpdateAnimationSnapshot turns the current intensity into the computed
 * values.
 */
using RadialMenu.Controls.AnimationFramework.Animation;
using RadialMenu.Controls.AnimationFramework.Control;
using RadialMenu.Controls.AnimationFramework.Core;
using RadialMenu.Controls.AnimationFramework.Properties;
using System;
using System.Collections.Generic;
using Color = Eto.Drawing.Color;

namespace RadialMenu.Controls.Base.Models
{
    public abstract class AnimatedUIModel : BaseUIModel, IAnimatedElement
    {
        public static class AnimationProperties
        {
            public const string HoverIntensity = "HoverIntensity";
            public const string Opacity = "Opacity";
            public const string FillColor = "FillColor";
        }

        public IAnimationController ComponentAnimationController { get; private set; } = null!;
        
        public T GetProperty<T>(string propertyName)
        {
            return _PropertySystem.GetProperty<T>(propertyName);
        }

        public void SetProperty<T>(string propertyName, T value)
        {
            _PropertySystem.SetProperty(propertyName, value);
        }

        public bool HasProperty(string propertyName)
        {
            return _PropertySystem.HasProperty(propertyName);
        }

        public IEnumerable<string> GetPropertyNames()
        {
            return _PropertySystem.GetPropertyNames();
        }

        public AnimatableProperty? GetPropertyDescriptor(string propertyName)
        {
            return _PropertySystem.GetPropertyDescriptor(propertyName);
        }
        
        public virtual void UpdateAnimationSnapshot() 
        {
            if (Theme == null) return;

            // Calculate opacity
            float hoverIntensity = GetHoverIntensity();
            // Linear blend between the theme opacities. With DefaultOpacity 100, MaxOpacity 200
            // and intensity 0.5 this gives 150. With the theme defaults both values are 200, so
            // hover leaves opacity unchanged.
            float computedOpacity = Theme.DefaultOpacity + 
                (Theme.MaxOpacity - Theme.DefaultOpacity) * hoverIntensity;

            // Update opacity
            this.SetProperty(AnimationProperties.Opacity, computedOpacity);

            // Calculate fill color with hover interpolation
            var baseColor = Theme.BackgroundColor;
            var hoverColor = Theme.HoverBackgroundColor;

            // Eto color channels are floats from 0 to 1. They are scaled to 0-255 integers,
            // truncating, before blending.
            int baseR = (int)(baseColor.R * 255);
            int baseG = (int)(baseColor.G * 255);
            int baseB = (int)(baseColor.B * 255);
            int hoverR = (int)(hoverColor.R * 255);
            int hoverG = (int)(hoverColor.G * 255);
            int hoverB = (int)(hoverColor.B * 255);

            // Each channel moves from the base colour toward the hover colour by the intensity;
            // for example base 100, hover 200 and intensity 0.5 give 150. The clamp holds the
            // result in 0-255 even if the intensity leaves 0-1.
            int r = System.Math.Clamp((int)(baseR + (hoverR - baseR) * hoverIntensity), 0, 255);
            int g = System.Math.Clamp((int)(baseG + (hoverG - baseG) * hoverIntensity), 0, 255);
            int b = System.Math.Clamp((int)(baseB + (hoverB - baseB) * hoverIntensity), 0, 255);

            // The computed opacity, truncated and clamped to 0-255, is passed as the alpha
            // argument, so the fill carries its own transparency.
            var fillColor = Color.FromArgb(r, g, b, System.Math.Clamp((int)computedOpacity, 0, 255));

            // Update fill color
            SetProperty(AnimationProperties.FillColor, fillColor);
        }

        /// <summary>
        /// The default reads the animated property, which is 0 until registration; subclasses can
        /// override it to supply the intensity some other way.
        /// </summary>
        protected virtual float GetHoverIntensity()
        {
            return GetProperty<float>(AnimationProperties.HoverIntensity);
        }

        /// <summary>
        /// Registers HoverIntensity starting at 0, and Opacity and FillColor from the theme (or 200
        /// and white when there is no theme). It then creates the controller and computes a first
        /// snapshot. Registration must come first, because SetProperty ignores names that are not
        /// registered.
        /// </summary>
        protected void InitializeAnimationFramework()
        {
            // Register animatable properties
            float defaultOpacity = Theme?.DefaultOpacity ?? 200;
            var defaultFillColor = Theme?.BackgroundColor ?? Eto.Drawing.Colors.White;

            _PropertySystem.RegisterProperty(
                AnimationProperties.HoverIntensity, 
                0f, 
                PropertyCategory.Animated,
                "Hover animation intensity (0-1)"
            );

            _PropertySystem.RegisterProperty(
                AnimationProperties.Opacity, 
                defaultOpacity, 
                PropertyCategory.Computed,
                "Computed opacity (0-255)"
            );

            _PropertySystem.RegisterProperty(
                AnimationProperties.FillColor, 
                defaultFillColor, 
                PropertyCategory.Computed,
                "Computed fill color with opacity"
            );

            // Create animation controller
            ComponentAnimationController = new AnimationController(this);

            // Initial snapshot
            UpdateAnimationSnapshot();
        }
        
        public virtual void UpdateFadeAnimation()
        {
            if (Theme == null) return;

            // The target is 1 while hovered and 0 otherwise.
            float targetIntensity = IsHovered ? 1f : 0f;
            float currentIntensity = GetProperty<float>(AnimationProperties.HoverIntensity);

            // A difference under 0.01 counts as already arrived, so no animation starts.
            if (Math.Abs(targetIntensity - currentIntensity) < 0.01f) return;

            // Revert a fade animation that is still playing
            var existingAnimation = ComponentAnimationController.GetAnimation("Fade");
            // A fade still playing means the hover changed mid-fade. That animation is reverted,
            // and no second one is started.
            if (existingAnimation != null && existingAnimation.State == AnimationState.Playing)
            {
                existingAnimation.Revert();
                return;
            }

            // Start new fade animation
            ComponentAnimationController.StartAnimation(
                AnimationProperties.HoverIntensity,
                targetIntensity,
                Theme.FadeDuration,
                GetAnimationPriority(),
                "Cubic",
                "Fade"
            );
        }

        /// <summary>
        /// The default is Low; subclasses override this to change how the fade competes with other
        /// animations.
        /// </summary>
        protected virtual AnimationPriority GetAnimationPriority()
        {
            return AnimationPriority.Low;
        }
        
        /// <summary>
        /// A field initializer, so it exists before any constructor body runs; every accessor above
        /// reads and writes through it.
        /// </summary>
        protected readonly AnimatedPropertyRegistry _PropertySystem = new();
    }
}
