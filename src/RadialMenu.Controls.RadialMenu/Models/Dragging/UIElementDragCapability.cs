namespace RadialMenu.Controls.RadialMenu.Models.Dragging
{
    /// <summary>
    /// Describes what kind of UI element is currently hovered
    /// in terms of drag/drop capacity. Not all drag sources can
    /// drop on all element kinds.
    /// </summary>
    public enum UIElementDragCapability
    {
        /// <summary>
        /// None is zero, so a default value reports no drop capability.
        /// </summary>
        None,
        LeafElement,   // e.g. a Segment whose Child == null and Config
        BranchElement, // e.g. a Submenu for submenu hovering
    }
}
