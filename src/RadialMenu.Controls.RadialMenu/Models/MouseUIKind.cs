namespace RadialMenu.Controls.RadialMenu.Models
{
    /// <summary>
    /// is used in the RadialMenuControl class.
    /// </summary>
    public enum MouseUIKind
    {

        /// <summary>
        /// MenuItem is zero, so a default MouseUIKind is MenuItem.
        /// </summary>
        MenuItem,
        UIElement
    }
}
