/*
 * One segment of a radial menu: it holds its angles, its contents (label, icon, command) and an
 * optional child submenu container, and it drives its look through a registry of named animated
 * properties. Mouse tracking in HandleMousePosition sets IsHover, whose setter starts or reverts a
 * "Hover" animation on HoverIntensity. Animate then advances the controller, and
 * UpdateAnimationSnapshot turns HoverIntensity and the parent's Alpha into the Alpha, TextAlpha,
 * IconAlpha and FillColor values. Assigning Child moves close/open event handlers, so a closing
 * child clears hover. MenuItemContents converts the icon into a Skia bitmap sized for the screen
 * scale and flags icons that are mostly grey.
 */
using RadialMenu.Controls.AnimationFramework.Animation;
using RadialMenu.Controls.AnimationFramework.Control;
using RadialMenu.Controls.AnimationFramework.Core;
using RadialMenu.Controls.RadialMenu.Models.Dragging;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using RadialMenu.Controls.AnimationFramework.Properties;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using RadialMenu.Utilities.Loggers;
using SkiaSharp;

namespace RadialMenu.Controls.RadialMenu.Models.Menus
{
    public class MenuItem : IElement, IAnimatedElement
    {
        public Guid ID { get; private set; }
        private IContainer _Container;
        private IContainer _Child;
        /// <summary>
        /// Level is read from the owning container. An item with no container reports -1, and
        /// CanAcceptDrop compares that value when a branch item is dragged.
        /// </summary>
        public int Level
        {
            get
            {
                if (Container != null)
                {
                    return Container.Level;
                }
                return -1;
            }
        }

        /// <summary>
        /// The animation property system for this segment.
        /// </summary>
        private readonly AnimatedPropertyRegistry _PropertySystem = new AnimatedPropertyRegistry();

        /// <summary>
        /// Backing field. RestoreStateFrom writes it directly so that copying hover state does not
        /// start a fade animation.
        /// </summary>
        private bool _IsHover = false;
        /// <summary>
        /// Indicates if this element is currently being hovered by the mouse.
        /// Uses the animation framework for enhanced visual transitions.
        /// </summary>
        public bool IsHover
        {
            get { return _IsHover; }
            set
            {
                // Only a real change calls UpdateFadeAnimation, so assigning the same value twice
                // neither restarts nor reverts the hover animation.
                if (_IsHover != value)
                {
                    _IsHover = value;
                    UpdateFadeAnimation();
                }
            }
        }

        /// <summary>
        /// The settings of the menu.
        /// </summary>
        public RadialMenuSettings Config { get; set; }
        public bool Animate(float deltaTime)
        {
            // Update animation system
            bool isNeedRedraw = false;
            // A deltaTime of -1 forces a refresh: the controller is not advanced, but the snapshot
            // is rebuilt and true is returned so the item is redrawn.
            if (deltaTime != -1f)
            {
                isNeedRedraw = ComponentAnimationController.Update(deltaTime);
            }
            // The snapshot is also rebuilt while the parent Submenu is animating, because the
            // parent's Alpha feeds this item's alpha. The return value still reports only this
            // item's own animation or a forced refresh. The container is read through a cast to
            // Submenu here.
            if (isNeedRedraw || (Container as Submenu).ComponentAnimationController.HasActiveAnimations || deltaTime == -1)
            { 
                UpdateAnimationSnapshot();
            }
            return isNeedRedraw || deltaTime == -1;
        }

        #region Geometry management
        /// <summary>
        /// Start and end angles of the segment. Both stay at 0 until assigned.
        /// </summary>
        public MenuItemGeometry Geometry { get; set; } = new MenuItemGeometry();

        public MenuItemContents Contents { get; set; } = new MenuItemContents();

        /// <summary>
        /// Config must be non-null with a Theme, because _InitializeAnimationFramework reads
        /// Config.Theme.MenuItemNormalColor as the default FillColor.
        /// </summary>
        public MenuItem(Guid guid, RadialMenuSettings config)
        {
            ID = guid;
            Config = config;
            _InitializeAnimationFramework();
        }

        /// <summary>
        /// Updates the hover state based on mouse coordinates.
        /// Keeps the hover state while an open child submenu is hovered.
        /// Returns TRUE if the mouse is inside the segment or its hovered submenu.
        /// </summary>
        /// <param name="localMousePos"></param>
        /// <param name="hitTestProvider"></param>
        /// <returns></returns>
        public bool HandleMousePosition(Eto.Drawing.PointF localMousePos, IPathBuilderCacheService<IUIElement> hitTestProvider)
        {
            // Check if point is within this segment
            IPathBuilder pathBuilder = hitTestProvider.GetPathBuilder(this, PathUsage.HitTest, null, null);
            // A missing hit-test path builder is raised as an error rather than being treated as
            // "mouse outside".
            if (pathBuilder == null)
            {
                throw new Exception("No hit test provider");
            }
            var isMouseInSegment = pathBuilder.ContainsPoint(localMousePos.X, localMousePos.Y);

            // If state changed, update hover state directly
            if (isMouseInSegment)
            {
                if (!IsHover)
                {
                    IsHover = true;
                }            
            }
            else
            {
                // When the pointer has left the segment but the open child submenu is hovered, the
                // item returns true and keeps its highlight. Moving from a segment into its
                // submenu therefore does not fade the segment out.
                if (Child != null && Child.IsHover && Child.IsOpen)
                {
                    LoggersManager.GetLogger(LoggerType.Default).Debug($"Segment is not in mouse position, but a child submenu is hover => Keep hover state"); 
                    return true;
                }
                if (IsHover)
                {
                    IsHover = false;
                }
            }
            // Returns the raw hit result. Only the child-submenu case above reports true for a
            // point outside the segment.
            return isMouseInSegment;
        }
        #endregion
        #region IAnimatedElement Members
        /// <summary>
        /// The animation controller responsible for managing animations on this segment.
        /// </summary>
        public IAnimationController ComponentAnimationController { get; private set; }

        /// <summary>
        /// Gets an animatable property by name.
        /// </summary>
        /// <typeparam name="T">Expected type of the property.</typeparam>
        /// <param name="propertyName">Name of the property to get.</param>
        /// <returns>Property value or default(T) if property not found.</returns>
        public T GetProperty<T>(string propertyName)
        {
            return _PropertySystem.GetProperty<T>(propertyName);
        }

        /// <summary>
        /// Sets an animatable property by name.
        /// </summary>
        /// <typeparam name="T">Type of the property value.</typeparam>
        /// <param name="propertyName">Name of the property to set.</param>
        /// <param name="value">New value for the property.</param>
        public void SetProperty<T>(string propertyName, T value)
        {
            _PropertySystem.SetProperty<T>(propertyName, value);
        }

        /// <summary>
        /// Checks if a property exists.
        /// </summary>
        /// <param name="propertyName">Name of the property to check.</param>
        /// <returns>True if the property exists, false otherwise.</returns>
        public bool HasProperty(string propertyName)
        {
            return _PropertySystem.HasProperty(propertyName);
        }

        /// <summary>
        /// Gets all property names registered with this element.
        /// </summary>
        /// <returns>Collection of property names.</returns>
        public IEnumerable<string> GetPropertyNames()
        {
            return _PropertySystem.GetPropertyNames();
        }

        /// <summary>
        /// Gets metadata about a property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Descriptor for the requested property.</returns>
        public AnimatableProperty GetPropertyDescriptor(string propertyName)
        {
            return _PropertySystem.GetPropertyDescriptor(propertyName);
        }

        /// <summary>
        /// Updates the animation snapshot with current configuration values.
        /// </summary>
        public void UpdateAnimationSnapshot()
        {
            // Update animated properties from configuration
            float hoverIntensity = this.GetProperty<float>(AnimationProperties.HoverIntensity);
            // Parent opacity comes from the container's Alpha when the container is an animated
            // element. Otherwise it is 1.0, which means fully visible.
            float parentOpacity = (Container as IAnimatedElement)?.GetProperty<float>(Submenu.SubmenuProperties.Alpha) ?? 1.0F;
            
            // Calculate final alpha from hover intensity and parent opacity for smooth rendering
            // This allows hover animations to work even when parent has reduced opacity
            float finalAlpha = (Config.Animation.MenuItemDefaultOpacity + (Config.Animation.MenuItemMaxOpacity - Config.Animation.MenuItemDefaultOpacity) * hoverIntensity) / 255f * parentOpacity;
            // finalAlpha interpolates between MenuItemDefaultOpacity and MenuItemMaxOpacity
            // (0..255 units) by hover intensity, scales the result to 0..1 and multiplies it by
            // parent opacity. For example, default 100, max 200, intensity 0.5 and parent 1 give
            // 150/255 ≈ 0.59.
            this.SetProperty(AnimationProperties.Alpha, finalAlpha);
            // Text follows only the parent's opacity and ignores hover.
            this.SetProperty(AnimationProperties.TextAlpha, parentOpacity);
            float normalAlpha = Config.Animation.MenuItemDefaultOpacity / 255f;
            // IconAlpha is finalAlpha relative to the resting alpha, capped at 1. At rest with
            // parent 1 it is 1, at rest with parent 0.5 it is 0.5, and hovering above the resting
            // alpha is clamped back to 1.
            float iconAlpha = Math.Min(1f, finalAlpha / normalAlpha);
            this.SetProperty(AnimationProperties.IconAlpha, iconAlpha);

            // Colors reflect the animated mix between normal and hover states.
            Eto.Drawing.Color normalColor = Config.Theme.MenuItemNormalColor;
            Eto.Drawing.Color hoverColor = Config.Theme.MenuItemHoverColor;

            // Eto colors store channels as floats in 0..1, so they are scaled to 0..255 integers
            // before blending.
            int normalR = (int)(normalColor.R * 255);
            int normalG = (int)(normalColor.G * 255);
            int normalB = (int)(normalColor.B * 255);

            int hoverR = (int)(hoverColor.R * 255);
            int hoverG = (int)(hoverColor.G * 255);
            int hoverB = (int)(hoverColor.B * 255);

            // Linear blend per channel, truncated toward zero. For example, a normal R of 0, a
            // hover R of 1.0 (255) and intensity 0.25 give 63.
            int currentR = (int)(normalR + (hoverR - normalR) * hoverIntensity);
            int currentG = (int)(normalG + (hoverG - normalG) * hoverIntensity);
            int currentB = (int)(normalB + (hoverB - normalB) * hoverIntensity);

            // Clamping keeps each channel within 0..255 if hoverIntensity falls outside 0..1.
            currentR = Math.Max(0, Math.Min(255, currentR));
            currentG = Math.Max(0, Math.Min(255, currentG));
            currentB = Math.Max(0, Math.Min(255, currentB));

            // The fill color carries finalAlpha converted back to 0..255 as its alpha channel,
            // clamped the same way.
            Eto.Drawing.Color currentColor = Eto.Drawing.Color.FromArgb(
                currentR, currentG, currentB,
                Math.Max(0, Math.Min(255, (int)(finalAlpha * 255f))));
            
            this.SetProperty(AnimationProperties.FillColor, currentColor);
        }
        #endregion
        #region Disposition
        public IContainer Container { get { return _Container; } set { _Container = value; } }
        /// <summary>
        /// Handlers are moved from the old child to the new one before the field is replaced, so
        /// only the current child's close/open events reach this item.
        /// </summary>
        public IContainer Child { get { return _Child; } set { AttachMenuEvents(_Child, value); _Child = value; } }
        #endregion

        /// <summary>
        /// A temporary child does not count, so such an item drags as a leaf and is not limited to
        /// its own level.
        /// </summary>
        public bool HasOriginalChildren => Child != null && !Child.IsTemporary;
        /// <summary>
        /// Empty only when there is no child and the contents are null or empty.
        /// </summary>
        public bool IsEmpty { get { bool childEmpty = Child == null; bool contentsEmpty = (Contents == null || Contents.IsEmpty); return childEmpty && contentsEmpty; } }
        public bool CanAcceptDrop(DragObject source)
        {
            if (source == null) return false;
            // rhinoItem drops are accepted whatever this item's level or contents.
            if(source.DragObjectType == DragSourceType.rhinoItem)
            {
                return true; // Rhino items can be dropped on any segment
            }
            // A dragged leaf may go onto any item. A dragged branch only goes onto an item of the
            // same level, so a level-1 branch onto a level-2 item is refused. Any other source
            // type, or a missing MenuItem, falls through to false.
            if(source.DragObjectType == DragSourceType.radialMenuItem && source.MenuItem != null)
            {
                // Segments with their own submenu can only be reordered within the same level
                return !source.MenuItem.HasOriginalChildren || Level == source.MenuItem.Level;
            }
            return false;
        }
        /// <summary>
        /// Empty items cannot be dragged. Items with an original child drag as branches. All other
        /// items drag as leaves.
        /// </summary>
        public UIElementDragCapability GetDragCapability()
        {
            if (IsEmpty)
            {
                return UIElementDragCapability.None;
            }else
            {
                if (!HasOriginalChildren)
                {
                    return UIElementDragCapability.LeafElement;
                } else
                {
                    return UIElementDragCapability.BranchElement;
                }
            }
        }
        #region Animation Framework Methods

        /// <summary>
        /// Animation property names for easier access and reference.
        /// </summary>
        public static class AnimationProperties
        {
            /// <summary>
            /// These names are keys into the property registry. _RestoreAnimatedProperties switches
            /// on them to choose float or Color copies.
            /// </summary>
            public const string HoverIntensity = "HoverIntensity";
            public const string Alpha = "Alpha";
            public const string TextAlpha = "TextAlpha";
            public const string IconAlpha = "IconAlpha";

            public const string FillColor = "FillColor";
        }

        /// <summary>
        /// Registers the standard animation properties for this segment.
        /// </summary>
        private void _InitializeAnimationFramework()
        {
            // Register animation properties if not already registered
            _PropertySystem.RegisterProperty(AnimationProperties.HoverIntensity, 0f, PropertyCategory.Layout, "Raw hover animation value (0-1). Animated by hover system.");
            _PropertySystem.RegisterProperty(AnimationProperties.Alpha, 0f, PropertyCategory.Visual, "Final alpha for rendering, combining hover and parent visibility.");
            _PropertySystem.RegisterProperty(AnimationProperties.FillColor, Config.Theme.MenuItemNormalColor, PropertyCategory.Visual, "");
            
            _PropertySystem.RegisterProperty(AnimationProperties.TextAlpha, 0f, PropertyCategory.Visual, "");
            _PropertySystem.RegisterProperty(AnimationProperties.IconAlpha, 0f, PropertyCategory.Visual, "");
            // Initialize animation controller
            ComponentAnimationController = new AnimationController(this);
            var logger = LoggersManager.GetLogger( LoggerType.Animation);
            logger.Debug($"Animation framework initialized for segment {ID}");
        }
        #endregion
        #region Submenus

        /// <summary>
        /// The old child's Parent is cleared first. Assigning Child then moves the event handlers,
        /// and the new container's Parent is pointed at this item. Passing null removes the submenu
        /// without attaching anything.
        /// </summary>
        public void SetSubmenu(IContainer submenuContainer)
        {
            // Clean up old submenu
            if (Child != null)
            {
                Child.Parent = null;
            }
            
            // Set new submenu container
            Child = submenuContainer;
            // Update container reference
            if (submenuContainer != null)
            {
                submenuContainer.Parent = this;
            }
        }
        protected void AttachMenuEvents(IContainer oldChild, IContainer newChild)
        {
            if (oldChild != null)
            {
                oldChild.OnMenuClose -= OnMenuClose;
                oldChild.OnMenuOpen -= OnMenuOpen;
            }
            if (newChild != null)
            {
                newChild.OnMenuClose += OnMenuClose;
                newChild.OnMenuOpen += OnMenuOpen;
            }
        }
        /// <summary>
        /// Only the current child closing clears hover, and through the IsHover setter this starts
        /// the fade-out. Events from other containers are ignored.
        /// </summary>
        protected void OnMenuClose(object sender, EventArgs e)
        {
            if (sender is IContainer)
            {
                if ((IContainer)sender == Child)
                {
                    IsHover = false;
                }
            }
        }
        protected void OnMenuOpen(object sender, EventArgs e)
        {
        }
        #endregion
        #region Utilities
        protected void UpdateFadeAnimation()
        {
            // While the controller is blocked, IsHover still changes but no animation starts, so
            // HoverIntensity stays at its current value.
            if (ComponentAnimationController.IsBlocked)
            {
                return;
            }

            float targetIntensity = IsHover ? 1.0f : 0.0f;

            // Revert a running hover animation, otherwise start a new one
            IAnimationInstance existingAnimation = ComponentAnimationController.GetAnimation("Hover");
            // A hover animation that is still playing is reverted instead of a second one being
            // started. Otherwise a new animation drives HoverIntensity toward 1 or 0 over
            // MenuItemAnimationDurationMs with "Cubic" easing.
            if (existingAnimation != null && existingAnimation.State == AnimationState.Playing)
            {
                existingAnimation.Revert();
            }else
            {
                ComponentAnimationController.StartAnimation(
                    AnimationProperties.HoverIntensity,
                    targetIntensity,
                    Config.Animation.MenuItemAnimationDurationMs,
                    AnimationPriority.Normal,
                    "Cubic",
                    null);
                       
            }
        }
        #endregion
        #region IClonable
        /// <summary>
        /// The clone gets a new id, the same Config and copied angles. Contents are rebuilt through
        /// SetContents, which copies the icon frames and shares the command object. Container and
        /// Child are not copied, and IsHover is assigned through the setter, which may start a
        /// hover animation on the clone.
        /// </summary>
        public IElement Clone(Guid newGuid)
        {
            var clone = new MenuItem(newGuid, Config);
            clone.Geometry = new MenuItemGeometry
            {
                StartAngle = this.Geometry.StartAngle,
                EndAngle = this.Geometry.EndAngle
            };
            if (Contents != null)
            {
                clone.Contents = new MenuItemContents();
                clone.Contents.SetContents(Contents);
            }
            _RestoreAnimatedProperties(this, clone);
            clone.IsHover = this.IsHover;
            return clone;
        }
        #endregion

        #region IMemento
        /// <summary>
        /// Restore state from memento
        /// </summary>
        /// <param name="fromElement">Memento</param>
        public void RestoreStateFrom(IElement fromElement)
        {            
            // Restore animatable properties
            _RestoreAnimatedProperties(fromElement, this);
            // Assigned through the field so that restoring does not trigger UpdateFadeAnimation.
            _IsHover = fromElement.IsHover;
        }
        /// <summary>
        /// Copies only when both source and target are MenuItem instances. It walks this item's
        /// registered names, copying float values for the intensity and alphas and a Color for
        /// FillColor, and skips any other name. In Clone "this" is the source, and in
        /// RestoreStateFrom it is the target; both register the same names.
        /// </summary>
        private void _RestoreAnimatedProperties(IElement source, IElement target)
        {
            var originalSegment = source as MenuItem;
            if (originalSegment != null)
            {
                var cloneSegment = target as MenuItem;
                if (cloneSegment != null)
                {
                    foreach (string propertyName in this.GetPropertyNames())
                    {
                        switch (propertyName)
                        {
                            case AnimationProperties.HoverIntensity:
                            case AnimationProperties.Alpha:
                            case AnimationProperties.TextAlpha:
                            case AnimationProperties.IconAlpha:

                                cloneSegment.SetProperty(propertyName, originalSegment.GetProperty<float>(propertyName));
                                break;
                            case AnimationProperties.FillColor:
                                cloneSegment.SetProperty(propertyName, originalSegment.GetProperty<Eto.Drawing.Color>(propertyName));
                                break;
                        }
                    }
                }
            }
        }
		#endregion
		#region IDrawable
		public bool Draw(Base.Rendering.Drawers.IDrawer drawer, SkiaSharp.SKCanvas renderTarget)
        {
            // Drawing is left entirely to the drawer, which must already know what to draw because
            // the item passes it nothing.
            return drawer.Draw(renderTarget);
        }

        #endregion
    }

    /// <summary>
    /// Holds what a segment shows and runs. It owns its Icon and Skia bitmap and disposes them
    /// whenever they are replaced or cleared.
    /// </summary>
    [Serializable]
    public class MenuItemContents
    {
        /// <summary>
        /// Pixels with alpha at or below 32 are ignored by the grey test.
        /// </summary>
        private const byte OpaquePixelAlphaThreshold = 32;
        /// <summary>
        /// A pixel counts as colored when its largest and smallest RGB channels differ by more than
        /// 18.
        /// </summary>
        private const int MaxNeutralChannelDelta = 18;
        /// <summary>
        /// An icon is treated as achromatic when at most 8% of its counted pixels are colored.
        /// </summary>
        private const float MaxChromaticPixelRatio = 0.08f;

        public char Label
        {
            get; set;
        }
        public Icon MenuIcon { get; private set; }
        public SKBitmap MenuIconSkia { get; private set; }
        public bool MenuIconIsAchromatic { get; private set; }
        /// <summary>
        /// Public field. SetContents shares this reference between items instead of copying it.
        /// </summary>
        public RhinoCommandDescription RhinoCommand;
        public MenuItemContents()
        {
            Label = ' ';
            RhinoCommand = new RhinoCommandDescription();
            MenuIcon = null; // Initialize contents with default values
        }

        /// <summary>
        /// Pour le clonage de segment...
        /// On initialise des nouvelles données
        /// </summary>
        /// <param name="content"></param>
        public void SetContents(MenuItemContents content)
        {
            // A null source resets these contents to their defaults.
            if (content == null)
            {
                Clear();
                return;
            }
            Label = content.Label;
            RhinoCommand = content.RhinoCommand; // Shallow copy is intentional here.
            if (content.MenuIcon != null)
            {
                // A temporary Icon built from the source frames is handed to SetMenuIcon, which
                // builds its own Icon from the frames. The temporary can therefore be disposed
                // here, and the source keeps its own icon.
                using(Icon ic = new Icon(content.MenuIcon.Frames))
                {
                    this.SetMenuIcon(ic);
                }                
            }
            else
            {
                this.SetMenuIcon(null);
            }
        }

        public void SetMenuIcon(Icon menuIcon)
        {
            // Previous icons are disposed first, so passing null simply clears them.
            ClearIcons();
            if (menuIcon == null)
            {
                return;
            }
            MenuIcon = new Eto.Drawing.Icon(menuIcon.Frames);
            // The bitmap is converted before the grey test because the test reads it. If
            // conversion fails the bitmap is null and MenuIconIsAchromatic stays false.
            MenuIconSkia = _ConvertBestFrameToSkia();
            MenuIconIsAchromatic = _IsAchromaticBitmap(MenuIconSkia);
        }

        public void Clear()
        {
            ClearIcons();
            Label = ' ';
            RhinoCommand = new RhinoCommandDescription();
        }

        public bool IsEmpty
        {
            get
            {
                // A Label alone does not make contents non-empty. An icon, a non-empty command
                // guid, or any macro script or tooltip does.
                if (MenuIcon != null) return false;
                if (RhinoCommand != null)
                {
                    if (RhinoCommand.CommandGuid != Guid.Empty) { return false; }
                    if (!string.IsNullOrEmpty(RhinoCommand.LeftMacro?.Script)) { return false; }
                    if (!string.IsNullOrEmpty(RhinoCommand.RightMacro?.Script)) { return false; }
                    if (!string.IsNullOrEmpty(RhinoCommand.LeftMacro?.Tooltip)) { return false; }
                    if (!string.IsNullOrEmpty(RhinoCommand.RightMacro?.Tooltip)) { return false; }
                }
                return true;
            }
        }

        private void ClearIcons()
        {
            MenuIconSkia?.Dispose();
            MenuIconSkia = null;
            MenuIconIsAchromatic = false;
            if (MenuIcon != null)
            {
                MenuIcon.Dispose();
                MenuIcon = null;
            }
        }

        #region Icon Stuff

        private void _ReleaseBitmapData()
        {
            MenuIconSkia?.Dispose();
            MenuIconSkia = null;
        }

        private SKBitmap _ConvertBestFrameToSkia()
        {
            float screenScale = Base.Utilities.ScreenScaleService.Instance.CurrentScale;
            // Picks the frame whose Scale is nearest the screen scale. At scale 1.5 with frames 1
            // and 2 both are 0.5 away, and the stable OrderBy keeps the first one listed.
            IconFrame bestFrame = MenuIcon.Frames.OrderBy(f => Math.Abs(f.Scale - screenScale)).First();

            var logger = LoggersManager.GetLogger( LoggerType.Rendering);
            logger.Debug($"Selected frame: {bestFrame.PixelSize.Width}x{bestFrame.PixelSize.Height}, Scale: {bestFrame.Scale} for screen scale {screenScale}");

            try
            {
                _ReleaseBitmapData();

                Bitmap etoBitmap = bestFrame.Bitmap;
                using (var stream = new System.IO.MemoryStream())
                {
                    // The Eto bitmap is written as PNG into memory and rewound so Skia can decode
                    // it from the start.
                    etoBitmap.Save(stream, ImageFormat.Png);
                    stream.Position = 0;

                    SKBitmap skBitmap = SKBitmap.Decode(stream);
                    if (skBitmap == null)
                    {
                        LoggersManager.GetLogger(LoggerType.Default).Error("Failed to decode PNG stream with Skia");
                        return null;
                    }
                    var logger2 = LoggersManager.GetLogger( LoggerType.Rendering);
                    logger2.Debug($"Decoded PNG: {skBitmap.Width}x{skBitmap.Height}");

                    Size segmentIconSize = RadialMenuSettings.Instance.Theme.SegmentIconSize;
                    // Convert logical size to physical for HiDPI support
                    // This ensures icons are drawn at correct physical resolution on all monitors
                    float scale = screenScale > 0 ? screenScale : 1.0f;
                    int targetWidth = (int)(segmentIconSize.Width * scale);
                    int targetHeight = (int)(segmentIconSize.Height * scale);

                    // Resizes only when the decoded size differs from the target, disposing the
                    // decoded bitmap afterwards. Any failure is logged and returns null rather
                    // than throwing.
                    if (skBitmap.Width != targetWidth || skBitmap.Height != targetHeight)
                    {
                        SKImageInfo resizeInfo = new SKImageInfo(targetWidth, targetHeight, skBitmap.ColorType, skBitmap.AlphaType);
                        SKBitmap resizedBitmap = skBitmap.Resize(resizeInfo, SKFilterQuality.High);
                        skBitmap.Dispose();

                        if (resizedBitmap == null)
                        {
                            LoggersManager.GetLogger(LoggerType.Default).Error("Failed to resize SKBitmap");
                            return null;
                        }

                        var logger3 = LoggersManager.GetLogger( LoggerType.Rendering);
                        logger3.Debug($"Resized to: {resizedBitmap.Width}x{resizedBitmap.Height} (scale: {scale})");
                        return resizedBitmap;
                    }
                    else
                    {
                        var logger4 = LoggersManager.GetLogger( LoggerType.Rendering);
                        logger4.Debug($"No resize needed: {skBitmap.Width}x{skBitmap.Height}");
                        return skBitmap;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggersManager.GetLogger(LoggerType.Default).Error($"Failed to convert icon to SKBitmap via PNG: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// A null bitmap, or one with no pixel above the alpha threshold, is not achromatic. With
        /// 100 counted pixels, 8 colored ones give a ratio of 0.08 and pass, while 9 do not.
        /// </summary>
        private static bool _IsAchromaticBitmap(SKBitmap bitmap)
        {
            if (bitmap == null)
            {
                return false;
            }

            int opaquePixelCount = 0;
            int chromaticPixelCount = 0;

            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    SKColor pixel = bitmap.GetPixel(x, y);
                    if (pixel.Alpha <= OpaquePixelAlphaThreshold)
                    {
                        continue;
                    }

                    opaquePixelCount++;
                    byte maxChannel = Math.Max(pixel.Red, Math.Max(pixel.Green, pixel.Blue));
                    byte minChannel = Math.Min(pixel.Red, Math.Min(pixel.Green, pixel.Blue));
                    if (maxChannel - minChannel > MaxNeutralChannelDelta)
                    {
                        chromaticPixelCount++;
                    }
                }
            }

            if (opaquePixelCount == 0)
            {
                return false;
            }

            double chromaticRatio = (float)chromaticPixelCount / opaquePixelCount;
            return chromaticRatio <= MaxChromaticPixelRatio;
        }
        #endregion
    }
    [Serializable]
    public class MenuItemGeometry : ElementGeometry
    {
        /// <summary>
        /// Starts with both angles at 0 and adds no members of its own.
        /// </summary>
        public MenuItemGeometry(): base(0, 0)
        {
        }

    }
}
