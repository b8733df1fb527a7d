/*
 * Models one ring of the radial menu as a container of elements, animated through its own
 * controller. Open and Close flip IsOpen at once and start a named "open" or "close" animation
 * group over the registered Alpha, Position and Scale values. Each call stops the other group and
 * detaches its handler, and OnMenuOpen or OnMenuClose fires only when a group completes. Animate
 * advances the controller and then every child, while HandleMousePosition hit-tests the ring and
 * records the hovered child. Clone and RestoreStateFrom copy the animated values and the open and
 * hover flags to or from a copy used during drags.
 */
using Eto.Drawing;
using NLog;
using RadialMenu.Controls.AnimationFramework.Animation;
using RadialMenu.Controls.AnimationFramework.Control;
using RadialMenu.Controls.AnimationFramework.Core;
using RadialMenu.Controls.AnimationFramework.Curves;
using RadialMenu.Controls.AnimationFramework.Groups;
using RadialMenu.Controls.AnimationFramework.Properties;
using RadialMenu.Controls.Base.Rendering;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.RadialMenu.Models.Dragging;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using RadialMenu.Controls.RadialMenu.Utilities;
using RadialMenu.Utilities.Loggers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RadialMenu.Controls.RadialMenu.Models.Menus
{
    public class Submenu : IContainer, IAnimatedElement
    {
        /// <summary>
        /// Registry to manage animatable properties.
        /// </summary>
        private readonly AnimatedPropertyRegistry _PropertySystem = new AnimatedPropertyRegistry();


        /// <summary>
        /// Level and Config are set before the animation framework is set up because the starting
        /// Position value is computed from both. Above level 0, a null Config throws there.
        /// </summary>
        public Submenu(Guid guid, RadialMenuSettings config, int level = 0)
        {
            ID = guid;
            Level = level;
            Config = config;

            _InitializeAnimationFramework();
        }

        public Guid ID { get; private set; }

        public int Level { get; }

        /// <summary>
        /// used to mark elements as "clones" created during some drags operations
        /// </summary>
        /// <remarks>
        /// most operations on elements with this flag are skipped because they are temporary elements to facilitate dragging actions
        /// </remarks>
        public bool IsTemporary { get; set; } = false;

        /// <summary>
        /// used to mark elements as "clones" created during some drags operations
        ///  it is not a flag that say that this element is clonable by its own...
        /// </summary>
        /// <remarks>
        /// most operations on elements with this flag are skipped because they are temporary elements to facilitate dragging actions
        /// </remarks>
        public bool IsCloned { get; set; } = false;


        /// <summary>
        /// Whether this submenu is open.
        /// </summary>
        public bool IsOpen { get; private set; } = false;

        /// <summary>
        /// A ring whose slots all report IsEmpty counts as empty, just like a ring with no items.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (Items.Count == 0) return true;
                return Items.All(s => s.IsEmpty);
            }
        }

        public bool IsHover { get; set; } = false;

        /// <summary>
        /// Stays true after Close while the close fade is playing, so the ring keeps being animated
        /// until its alpha reaches 0. Any playing animation or group on the controller counts.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (IsOpen) return true;

                // Check open and close animations
                if (ComponentAnimationController.GetAllAnimations().Any(animation => animation.State == AnimationState.Playing)) return true;

                if (ComponentAnimationController.GetAllAnimationGroups().Any(animation => animation.State == AnimationState.Playing)) return true;

                return false;
            }
        }

        public IElement LastHoveredElement { get; private set; } = null;

        public List<IElement> Items { get; private set; } = new List<IElement>();

        public IElement Parent { get; set; } = null;

        public RadialMenuSettings Config { get; set; } // Configs which contains global settings for animation (ex: fade/ease) to apply when open/close submenu

        public IDrawContext DrawContext { get; private set; }

        /// <summary>
        /// Cached object reused by the Geometry getter.
        /// </summary>
        protected MenuItemGeometry _Geometry = null;

        /// <summary>
        /// The getter rebuilds the span on each read from the first item's StartAngle and the last
        /// item's EndAngle, so Items must be in angular order, and it throws when there are none.
        /// Items spanning 0–60, 60–120 and 120–180 give 0 to 180. A value passed to the setter only
        /// supplies the object whose angles get overwritten.
        /// </summary>
        public MenuItemGeometry Geometry {
            get
            {
                if (_Geometry == null)
                {
                    _Geometry = new MenuItemGeometry();
                }


                if (Items.Count == 0)
                {
                    throw new Exception("Menu has no segments");
                }
                var firstSegment = Items[0];
                var lastSegment = Items[Items.Count - 1];

                double minAngle = firstSegment.Geometry.StartAngle;
                double maxAngle = lastSegment.Geometry.EndAngle;

                _Geometry.StartAngle = minAngle;
                _Geometry.EndAngle = maxAngle;

                return _Geometry;
            }
            set 
            {
                _Geometry = value;
            }
        }

        public event EventHandler OnMenuOpen;

        public event EventHandler OnMenuClose;



        #region Animation Methods


        /// <summary>
        /// A deltaTime of -1f forces a refresh: the visibility check is skipped, the controller is
        /// not advanced, a snapshot is logged, every child gets -1f, and the call always reports an
        /// update. With any other delta, a ring that is neither open nor animating returns false at
        /// once.
        /// </summary>
        public bool Animate(float deltaTime)
        {
            // Quick test for closed elements
            if (!IsVisible && deltaTime != -1f) return false;

            // animate the submenu itself (only if delta time not -1f)
            var submenuHasUpdate = deltaTime != -1f && ComponentAnimationController.Update(deltaTime);

            if (submenuHasUpdate || deltaTime == -1f)
            {
                UpdateAnimationSnapshot();
            }

            // animate children
            bool childMenuHasUpdate = false;
            foreach (var child in Items)
            {
                // The child is animated before its result is combined, so every child still runs
                // after an earlier one has reported an update.
                var hasUpdate = child.Animate(deltaTime);
                childMenuHasUpdate = childMenuHasUpdate || hasUpdate;
            }

            return submenuHasUpdate || childMenuHasUpdate || deltaTime == -1f; // if the animation is in running state, give an update ! 
        }

        #endregion Animation Methods


        #region Mouse interaction Methods

        /// <summary>
        /// Detect if inside the submenu, and if so, then send the detect position to the segments
        /// </summary>
        /// <param name="mousePos">The position of the mouse</param>
        public bool HandleMousePosition(PointF mousePos, IPathBuilderCacheService<IUIElement> hitTestProvider)
        {
            IElement subSegment = null;

            // A closed ring skips hit-testing: LastHoveredElement is cleared and the previous
            // IsHover is returned unchanged, which Close has already set to false.
            if (IsOpen)
            {
                if (_IsMouseInSubmenu(mousePos, hitTestProvider)) // Mouse is inside of submenu or one of its segments ? 
                {
                    IsHover = true;
                    subSegment = _GetHoveredSegment(mousePos, hitTestProvider);
                }
                else
                {
                    IsHover = false;
                    // Mouse is outside of the segment, keeps open in case the mouse will move quickly across two sub menus
                    subSegment = LastHoveredElement;
                }
            }

            LastHoveredElement = subSegment;

            return IsHover;
        }

        public IAnimationController ComponentAnimationController { get; private set; }


        private bool _IsMouseInSubmenu(PointF localMousePos, IPathBuilderCacheService<IUIElement> hitTestProvider)
        {
            // A missing hit-test shape throws instead of treating the mouse as outside.
            var hitTester = hitTestProvider.GetHitTestable(this, null, null);

            if(hitTester != null)
            {
                return hitTester.ContainsPoint(localMousePos.X, localMousePos.Y);
            }
            else
            {
                throw new Exception("No hit test provider available");
            }
        }


        private IElement _GetHoveredSegment(PointF mousePos, IPathBuilderCacheService<IUIElement> hitTestProvider)
        {
            IElement subSegment = null;

            // Every segment is asked, so each one updates its own hover state; if several report a
            // hit, the last one in Items wins.
            foreach (var segment in this.Items)
            {
                if (segment.HandleMousePosition(mousePos, hitTestProvider))
                {
                    subSegment = segment;
                }
            }

            if (subSegment != null)
            {
                Logger logger = LoggersManager.GetLogger(LoggerType.HitTest);
                logger.Debug($"Mouse hover submenu and segment is hovered: Submenu ID={this.ID}, Level={this.Level}, Hover Segment={subSegment.ID}");
            }
            else
            {
                Logger logger = LoggersManager.GetLogger(LoggerType.HitTest);
                logger.Debug($"Mouse hover submenu but no segment is hovered: Submenu ID={this.ID}, Level={this.Level}");            
            }

            return subSegment;
        }

        private void _MouseLeave(IDrawContext context)
        {
        }

        #endregion Mouse interaction Methods


        #region Menu visibility 

        /// <summary>
        /// Unlike Geometry, this takes the smallest StartAngle and the largest EndAngle over all
        /// items, so item order does not matter, and then normalizes both. Items 90–150 and 30–90
        /// give 30 and 150 before normalization. With no items, the starting values double.MaxValue
        /// and double.MinValue are what gets normalized.
        /// </summary>
        public void GetAngles(out double startAngle, out double endAngle)
        {
            startAngle = double.MaxValue;
            endAngle = double.MinValue;

            foreach (var segment in Items)
            {
                startAngle = Math.Min(startAngle, segment.Geometry.StartAngle);
                endAngle = Math.Max(endAngle, segment.Geometry.EndAngle);
            }

            startAngle = Trigonometry.NormalizeAngle(startAngle);
            endAngle = Trigonometry.NormalizeAngle(endAngle);
        }    
        
        /// <summary>
        /// Clears only the direct items' hover flags; child rings keep theirs.
        /// </summary>
        public void ResetSegmentState()
        {
            foreach (var pathElement in Items)
            {
                pathElement.IsHover = false;
            }
        }


        #endregion Menu visibility


        #region Menu open/close (+animations)

        /// <summary>
        /// IsOpen turns false at once, but OnMenuClose waits for the fade to complete. The hover
        /// state and the remembered segment are cleared so a fading ring reports nothing hovered.
        /// </summary>
        public void Close()
        {
            if (!IsOpen)
            {
                return;
            }

            IsOpen = false;
            IsHover = false;

            if (LastHoveredElement != null)
            {
                IsHover = false;
                LastHoveredElement = null;
            }


            // Stop any ongoing open animation before start close animation
            ComponentAnimationController.StopAnimationGroup("open");

            // Item hover flags are cleared before the fade starts so no segment stays hovered
            // while the ring disappears.
            ResetSegmentState();


            // Only Alpha is faded, with ease-in-out over SubmenuCloseDurationMs, so position and
            // scale hold still during close.
            float totalDuration = Config.Animation.SubmenuCloseDurationMs;

            float offset = _GetPositionPropertyOffset();


            var animationsClose = new List<Action<IAnimationBuilder>>()
            {
                (builder =>
                {
                    // alpha animation
                    builder.Animate(SubmenuProperties.Alpha)
                                .To(0f) // Target value
                                .Duration(totalDuration) // Total animation time in ms
                                .Curve(AnimationCurve.EaseInOut); // Easing curve
                }                 
                )
            };

            // Stored under the name "close" so Open can find and stop it.
            var ag = ComponentAnimationController.StartParallel("close", animationsClose.ToArray());

            ag.OnCompleted += OnCloseAnimationComplete;
            // If the group is stopped early, for example by Open, the completion handler is
            // removed so OnMenuClose does not fire for a ring that reopened.
            ag.OnStopped += (group) => { group.OnCompleted -= OnCloseAnimationComplete; };


            Logger logger = LoggersManager.GetLogger(LoggerType.Animation);
            logger.Debug($"Close submenu ID={this.ID}, Parent={this.Parent?.ID}, Level={this.Level}, IsTemporary={this.IsTemporary}");
        }



        /// <summary>
        /// Opening a ring that is already open only logs. OnMenuOpen is raised from the open
        /// group's completion, so the skipAnimation path sets IsOpen without raising it.
        /// </summary>
        public void Open(bool skipAnimation = false)
        {
            if (IsOpen)
            {
                Logger logger = LoggersManager.GetLogger(LoggerType.Animation);
                logger.Debug($"Cancel opening submenu ID={this.ID}, Parent={this.Parent?.ID}, Level={this.Level}, IsTemporary={this.IsTemporary}");
                return;
            }

            IsOpen = true;


            // Needs to stop and detach an ongoing close animation before starting open one
            var close_ag = ComponentAnimationController.GetAnimationGroup("close");
            // Without this detach, a close group that completed would still raise OnMenuClose
            // after the ring reopened.
            if (close_ag != null)
            {
                close_ag.OnCompleted -= OnCloseAnimationComplete;
                ComponentAnimationController.StopAnimationGroup("close"); // Stop and detach any ongoing close animation before open
            }


            if (skipAnimation)
            {
                // Technically, the animation controler already provide the possibility to skip the transition.
                // But if will warp forward the animation in OpenAnimation.

                this.SetProperty(SubmenuProperties.Alpha, 1.0f);
                // Position 0 means no offset from the drawing center and Scale 1 means full size,
                // the same end values the open animation targets.
                this.SetProperty(SubmenuProperties.Position, 0.0f);
                this.SetProperty(SubmenuProperties.Scale, 1.0f);

                foreach (var submenu in this.Items)
                {
                    // A delta of -1 makes each item take its forced-refresh path right away
                    // without advancing time.
                    submenu.Animate(-1.0f);
                }



                Logger logger = LoggersManager.GetLogger(LoggerType.Animation);
                logger.Debug($"Open submenu instantly (no animation) ID={this.ID}, Parent={this.Parent?.ID}, Level={this.Level}, IsTemporary={this.IsTemporary}");
                return;
            }

            _StartOpenAnimation();

            Logger logger2 = LoggersManager.GetLogger(LoggerType.Animation);
            logger2.Debug($"Open submenu with animation ID={this.ID}, Parent={this.Parent?.ID}, Level={this.Level}, IsTemporary={this.IsTemporary}");

        }


        /// <summary>
        /// Gives the distance a ring starts from its resting place: the inner radius of the level
        /// below minus this level's inner radius. With inner radii 80 for level 0 and 140 for level
        /// 1, a level 1 ring gets -60. Level 0 and below get 0, so the root ring never slides.
        /// </summary>
        private float _GetPositionPropertyOffset()
        {
            if (this.Level > 0)
            {
                var innerCircleRadius = Config.Shape.GetLevelInnerRadius(Level - 1);
                var outerCircleRadius = Config.Shape.GetLevelInnerRadius(Level);

                var levelThickness = Config.Shape.LevelThickness;
                var levelGap = Config.Shape.LevelGap;

                return (float)innerCircleRadius - (float)outerCircleRadius;      
            }
            return 0;
        }




        #endregion Menu open/close (+animations)


        #region Animation Methods

            /// <summary>
            /// Called when close animation completes.
            /// </summary>
            /// <param name="groupCompleted">Animation group that completed.</param>
        protected void OnCloseAnimationComplete(IAnimationGroup groupCompleted)
        {
            Logger logger = LoggersManager.GetLogger(LoggerType.UIInteractions);
            logger.Debug($"Submenu ID=ID={this.ID} : Close animation COMPLETED");
            // Detaching here makes the handler run once for this group.
            groupCompleted.OnCompleted -= OnCloseAnimationComplete;
            // Listeners learn the ring has closed only now, after the fade, although IsOpen
            // already turned false in Close.
            OnMenuClose?.Invoke(this, new EventArgs());
        }

        protected void OnOpenAnimationComplete(IAnimationGroup groupCompleted)
        {
            Logger logger = LoggersManager.GetLogger(LoggerType.UIInteractions);
            logger.Debug($"Submenu ID=ID={this.ID} : Open animation COMPLETED");
            groupCompleted.OnCompleted -= OnOpenAnimationComplete;

            // Raised only after every animation in the open group finishes; the logged alpha and
            // position show the values it settled on.
            OnMenuOpen?.Invoke(this, new EventArgs());

            float alpha = this.GetProperty<float>(SubmenuProperties.Alpha);
            float position = this.GetProperty<float>(SubmenuProperties.Position);
            Logger logger2 = LoggersManager.GetLogger(LoggerType.Animation);
            logger2.Debug($"Open submenu animation completed ID={this.ID}, Alpha={alpha}, position={position}");
        }


        #endregion Animation Methods


        /// <summary>
        /// The given list itself becomes Items, not a copy, so the caller's later changes to it
        /// show here. Each child gets this ring as its Container. A null list throws when iterated.
        /// </summary>
        public void SetChildren(List<IElement> children)
        {
            Items = children;

            foreach (var child in Items)
            {
                child.Container = this;
            }
        }

        #region Serialization Methods

        /// <summary>
        /// Looks only one level down: returns the first item's child ring that is open, or null if
        /// this ring is closed or no child ring is open.
        /// </summary>
        public IContainer GetOpenedContainer()
        {
            if (!IsOpen)
            {
                return null;
            }

            var segment = Items.Where(s => s.Child != null && s.Child.IsOpen).FirstOrDefault();
            if (segment != null)
            {
                return segment.Child;
            }


            return null;
        }




        #endregion Serialization Methods

        #region SubmenuProperties

        /// <summary>
        /// Keys into the property registry; Clone and RestoreStateFrom copy values under exactly
        /// these three names.
        /// </summary>
        public static class SubmenuProperties
        {
            public const string Alpha = "Alpha";
            public const string Position = "Position";
            public const string Scale = "Scale";
        }

        /// <summary>
        /// Registers all animatable properties with appropriate ranges and categories.
        /// </summary>
        private void _InitializeAnimationFramework()
        {
            // Alpha (opacity 0-1)
            _PropertySystem.RegisterProperty(
                SubmenuProperties.Alpha,
                0f, // Start transparent (submenu opens with fade)
                PropertyCategory.Visual,
                "For fade animations, the alpha of submenu (0-1)"
            );

            // Starts at the level offset, so a ring that has never opened sits displaced until the
            // open animation or the skipAnimation path sets it to 0.
            _PropertySystem.RegisterProperty(
                SubmenuProperties.Position,
                _GetPositionPropertyOffset(),
                PropertyCategory.Visual,
                "For ease animations, represent the offset from drawing center"
            );

            // Scale starts at 1; only the open animation of levels above 0 moves it, starting from
            // 0.6.
            _PropertySystem.RegisterProperty(
                SubmenuProperties.Scale,
                1.0f,
                PropertyCategory.Visual,
                "Scaling of the submenu"
            );

            // Initialize specialized controller
            ComponentAnimationController = new AnimationController(this);

            // The controller was just created with all three properties already registered;
            // Animate, IsVisible, Open and Close all go through it.
            Logger logger = LoggersManager.GetLogger(LoggerType.UIInteractions);
            logger.Debug($"Animation framework initialized for submenu {ID}");
        }

        #endregion SubmenuProperties


        #region Animation properties ---> heritage from IAnimatedElement
        /// <summary>
        /// These members forward to the private registry, so property values are stored only there.
        /// </summary>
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

        public AnimatableProperty GetPropertyDescriptor(string propertyName)
        {
            return _PropertySystem.GetPropertyDescriptor(propertyName);
        }

        /// <summary>
        /// Logs the current values of the animated properties.
        /// </summary>
        public void UpdateAnimationSnapshot()
        {

            // Only reads and logs the three values at Info level and changes no state. Animate
            // calls it whenever the controller reports an update or the delta is -1f.
            float alpha = this.GetProperty<float>(SubmenuProperties.Alpha);
            float position = this.GetProperty<float>(SubmenuProperties.Position);
            float scale = this.GetProperty<float>(SubmenuProperties.Scale);

            Logger logger = LoggersManager.GetLogger(LoggerType.UIInteractions);

            logger.Info($"Submenu snapshot updated: ID={this.ID}, Level={this.Level}, Temporary={this.IsTemporary}, Cloned={this.IsCloned}, Alpha={alpha:F2}, Position={position:F2}, Scale={scale:F2}");
        }



        #endregion Animation properties ---> heritage from IAnimatedElement


        #region AnimationFramework Integration

        /// <summary>
        /// Initiates open animation using ComponentAnimationController and AnimationFramework.
        /// </summary>
        private void _StartOpenAnimation()
        {
            // For the root ring, offset and scaleStart stay 0 and only appear in the log.
            float offset = 0f;
            float scaleStart = 0f;
            float totalDuration = Config.Animation.SubmenuOpenDurationMs;

            var animations = new List<Action<IAnimationBuilder>>();


            // The root ring only fades in, from alpha 0 to 1, linearly.
            if (this.Level == 0)
            {
                animations.Add(builder =>
                {
                    builder.Animate(SubmenuProperties.Alpha)
                           .From(0f)
                           .To(1f)
                           .Duration(totalDuration)
                           .Curve(AnimationCurve.Linear);
                });
            }

            // Rings above the root show at full alpha at once. They slide linearly from the level
            // offset to 0 and grow from 0.6 to 1 with ease-out, in parallel over
            // SubmenuOpenDurationMs. With an offset of -60, the position is -30 halfway through.
            if (Level > 0)
            {
                // Animate level 1 and more
                this.SetProperty(SubmenuProperties.Alpha, 1f); // For open animation

                offset = _GetPositionPropertyOffset();
                scaleStart = 0.6f;

                // Animate position
                animations.Add(builder =>
                {
                    builder.Animate(SubmenuProperties.Position)
                           .From(offset)
                           .To(0f)
                           .Duration(totalDuration)
                           .Curve(AnimationCurve.Linear);
                });


                // Animate Scale
                animations.Add(builder =>
                {
                    builder.Animate(SubmenuProperties.Scale)
                           .From(scaleStart)
                           .To(1f)
                           .Duration(totalDuration)
                           .Curve(AnimationCurve.EaseOut);
                });
            }

            Logger logger = LoggersManager.GetLogger(LoggerType.Animation);
            logger.Debug($"Will start open submenu animation ID={this.ID}, Offset={offset}, scaleStart={scaleStart}");

            // Named "open" so Close can stop it. An early stop removes the completion handler, so
            // OnMenuOpen is not raised for a ring that closed partway through.
            var ag = ComponentAnimationController.StartParallel("open", animations.ToArray());

            ag.OnCompleted += OnOpenAnimationComplete;
            ag.OnStopped += (group) => { group.OnCompleted -= OnOpenAnimationComplete; };
        }




        #endregion AnimationFramework Integration



        #region Menu items cloning (for drag operations)

        /// <summary>
        /// Creates a 'soft clone' of this Submenu:
        /// - same settings and level, but new ID and no children.
        /// - copies animation framework properties and open/hover state
        /// </summary>
        public IContainer Clone(Guid newGuid)
        {
            // create a new Submenu with the same settings and level
            var clone = new Submenu(newGuid, this.Config, this.Level);

            // Copy all animation properties directly from values
            foreach (var propName in this.GetPropertyNames())
            {
                var property = this.GetPropertyDescriptor(propName);

                // Copy properties
                if (property.Category == PropertyCategory.Visual || property.Category == PropertyCategory.Geometry)
                {
                    // The clone's constructor registered the same three names, so only their float
                    // values need copying.
                    if (propName == SubmenuProperties.Alpha ||
                        propName == SubmenuProperties.Position ||
                        propName == SubmenuProperties.Scale)
                    {
                        clone.SetProperty(propName, this.GetProperty<float>(propName));
                    }
                }
            }


            // Copy open/hover states
            clone.IsOpen = this.IsOpen;
            // Flags are set directly instead of through Open, so no animation runs and no event
            // fires on the clone. Its Items, Parent, IsTemporary and IsCloned keep their defaults,
            // and its new controller has no running groups.
            clone.IsHover = this.IsHover;

            return clone;
        }






        /// <summary>
        /// Applies state from 'original' to 'this' (the clone)
        /// This modifications keep this dependencies (Config, etc.)
        /// </summary>
        public void RestoreStateFrom(IContainer original)
        {
            foreach (var propName in this.GetPropertyNames())
            {
                if (propName == SubmenuProperties.Alpha ||
                    propName == SubmenuProperties.Position ||
                        propName == SubmenuProperties.Scale)
                {
                    // Values are read by casting to Submenu, so another IContainer implementation
                    // throws InvalidCastException.
                    this.SetProperty(propName, ((Submenu)original).GetProperty<float>(propName));
                }
            }

            // The flags are copied without calling Open or Close, so no events fire and this
            // object's running groups are left as they are.
            this.IsOpen = original.IsOpen;
            this.IsHover = original.IsHover;
        }

        #endregion Menu items cloning (for drag operations)
    }
}
