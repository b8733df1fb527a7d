/*
 * Describes one slot in a ring. It knows its owning container, may hold a child ring as its
 * submenu and reports whether it is empty. It also decides which drag objects it accepts and
 * reports its drag capability.
 */
using RadialMenu.Controls.RadialMenu.Models.Dragging;

namespace RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces
{
    public interface IElement : IUIElement, IClonable<IElement>
    {
        // Container hierarchy management
        IContainer Container { get; set; }

        IContainer Child { get; set;}

        bool IsEmpty { get; }


        // Menu operations
        void SetSubmenu(IContainer submenu);




        // Original item management
        bool HasOriginalChildren { get; }

        bool CanAcceptDrop(DragObject source);
        UIElementDragCapability GetDragCapability();


    }
}
