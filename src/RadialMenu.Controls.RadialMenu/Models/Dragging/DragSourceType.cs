/*
 * Kinds of drag source: radial menu item, rhinoItem, forbidden or unknown.
 */
namespace RadialMenu.Controls.RadialMenu.Models.Dragging
{
    public enum DragSourceType
    {
        radialMenuItem,
        rhinoItem,
        Forbidden,     // inner radius
        unknown
    }
}
