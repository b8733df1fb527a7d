/*
 * Describes a ring of elements that can open and close and tracks hover. It owns its Items list
 * and its Parent element and raises open and close events.
 */
using System;
using System.Collections.Generic;

namespace RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces
{
    public interface IContainer : IUIElement, IClonable<IContainer>
    {
        // Container hierarchy management
        IElement Parent { get; set; }

        bool IsOpen { get;  }

        bool IsTemporary { get; set; }

        bool IsCloned { get; set; }

        bool IsVisible { get; }

        bool IsEmpty { get; }

        IElement LastHoveredElement { get; }

        List<IElement> Items { get; }



        // Events
        event EventHandler OnMenuOpen;
        event EventHandler OnMenuClose;


        // Hierarchy methods
        void SetChildren(List<IElement> children);

        /// <summary>
        /// Gives the angular span covered by the container's items.
        /// </summary>
        void GetAngles(out double startAngle, out double endAngle);

        void ResetSegmentState();

        // Menu operations
        void Open(bool skipAnimation = false);
        void Close();

    }
}
