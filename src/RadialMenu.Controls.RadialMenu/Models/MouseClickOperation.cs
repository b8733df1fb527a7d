/*
 * Actions a mouse click can lead to, plus Unknown.
 */
namespace RadialMenu.Controls.RadialMenu.Models
{
    public enum MouseClickOperation
    {
        StartDrag,
        ExecuteLeftRhinoCommand,
        ExecuteRightRhinoCommand,
        ShowContextMenu,
        Unknown
    }
}
