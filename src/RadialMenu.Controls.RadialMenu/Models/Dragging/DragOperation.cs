/*
 * Result of a drop attempt: forbidden, a drop, or unknown.
 */
namespace RadialMenu.Controls.RadialMenu.Models.Dragging
{
    public enum DragOperation
    {
        forbidden,
        drop,
        unknown
    }
}
