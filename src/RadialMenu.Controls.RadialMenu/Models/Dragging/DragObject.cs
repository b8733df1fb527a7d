/*
 * Holds what is being dragged: its source kind, the menu element and the rhinoItem contents
 * involved.
 */
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;

namespace RadialMenu.Controls.RadialMenu.Models.Dragging
{
    public class DragObject
    {
        public DragSourceType DragObjectType { get; set; }
        public IElement MenuItem { get; set; }
        public MenuItemContents RhinoItem { get; set; }
    }
}
