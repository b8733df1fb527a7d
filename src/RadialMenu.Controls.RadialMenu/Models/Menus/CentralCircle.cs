using RadialMenu.Controls.AnimationFramework.Control;
using RadialMenu.Controls.AnimationFramework.Core;
using RadialMenu.Controls.RadialMenu.Models.Dragging;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using RadialMenu.Controls.AnimationFramework.Properties;
using RadialMenu.Controls.Base.Rendering.Drawers;
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using System;
using System.Collections.Generic;

namespace RadialMenu.Controls.RadialMenu.Models.Menus
{
    /// <summary>
    /// The centre disc of the menu. It has full-circle geometry and level -1, and it refuses
    /// submenus, drops and drags.
    /// </summary>
    public class CentralCircle : IPositionnedElement, IAnimatedElement
    {
        public int Radius { get; set; }
        public Eto.Drawing.Point Position { get; set; }
        public Guid ID { get; private set; }
        public IContainer Container { get; set; }
        public IContainer Child { get; set; }
        /// <summary>
        /// Always reports itself as non-empty with no original children.
        /// </summary>
        public bool IsEmpty => false;
        public bool HasOriginalChildren => false;

        public void SetSubmenu(IContainer container)
        {
            // Not applicable, as CentralCircle does not manage submenus
        }

        public bool CanAcceptDrop(DragObject source)
        {
            return false; // CentralCircle cannot accept any drop
        }

        public UIElementDragCapability GetDragCapability()
        {
            return UIElementDragCapability.None;
        }

        public int Level => -1;

        private bool _IsHover = false;

        /// <summary>
        /// Indicates if this element is currently being hovered by the mouse.
        /// </summary>
        public bool IsHover
        {
            get { return _IsHover; }
            set
            {
                if (_IsHover != value)
                {
                    _IsHover = value;
                }
            }
        }

        /// <summary>
        /// The settings of the menu.
        /// </summary>
        public RadialMenuSettings Config { get; set; }
        /// <summary>
        /// Spans 0 to 2π radians, the whole circle.
        /// </summary>
        private MenuItemGeometry _Geometry = new MenuItemGeometry { StartAngle = 0, EndAngle = 2 * Math.PI };
        /// <summary>
        /// Gets or sets the geometric bounds of this menu item.
        /// </summary>
        public MenuItemGeometry Geometry
        {
            get { return _Geometry; }
            set { _Geometry = value; }
        }

        /// <summary>
        /// The animation property system for this segment.
        /// </summary>
        private readonly AnimatedPropertyRegistry _PropertySystem = new AnimatedPropertyRegistry();
        public CentralCircle(Guid guid, RadialMenuSettings config)
        {
            ID = guid;
            Config = config;
            // A null config gives radius 0.
            Radius = config?.Shape.CenterRadius ?? 0;
            _InitializeAnimationFramework();
        }
        public static class CentralCircleProperties
        {
            /// <summary>
            /// Property names for GetProperty and SetProperty. Nothing registers them at
            /// construction.
            /// </summary>
            public const string Alpha = "Alpha";
            public const string TextAlpha = "TextAlpha";
        }
        #region Animation Framework Methods
        private void _InitializeAnimationFramework()
        {
            // Obsolete: no property registration needed.
        }

        /// <summary>
        /// Nothing is animated, so this never asks for another frame.
        /// </summary>
        public bool Animate(float deltaTime)
        {
            // No animation logic for CentralCircle
            return false;
        }

        public bool Draw(IDrawer drawer, SkiaSharp.SKCanvas renderTarget)
        {
            // All drawing is delegated to the given drawer.
            return drawer.Draw(renderTarget);
        }

        /// <summary>
        /// Updates the hover state based on mouse coordinates.
        /// Returns TRUE if the mouse is inside the element.
        /// </summary>
        /// <param name="localMousePos"></param>
        /// <param name="hitTestProvider"></param>
        /// <returns></returns>
        public bool HandleMousePosition(Eto.Drawing.PointF localMousePos, IPathBuilderCacheService<IUIElement> hitTestProvider)
        {
            // Check if point is within this segment
            var hitTestable = hitTestProvider.GetHitTestable(this, null, null);
            // A missing hit-testable counts as a miss. The point must be in the element's local
            // coordinates.
            bool isMouseInSegment = hitTestable != null && hitTestable.ContainsPoint(localMousePos.X, localMousePos.Y);

            // If state changed, update hover state directly
            if (isMouseInSegment && !IsHover)
            {
                IsHover = true;
                return isMouseInSegment;
            }
            else
            {
                IsHover = isMouseInSegment;
                return isMouseInSegment;
            }
        }
        #endregion
        #region IClonable
        public IElement Clone(Guid newGuid)
        {
            // Always throws, so the central circle must not be cloned.
            throw new Exception("Not clonable");
        }
        #endregion
        #region IMemento

        /// <summary>
        /// No-op; there is no state to restore.
        /// </summary>
        public void RestoreStateFrom(IElement fromElement)
        {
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
        /// No-op; the element keeps no animation snapshot.
        /// </summary>
        public void UpdateAnimationSnapshot()
        {
        }
        #endregion
    }
}
