namespace RadialMenu.Controls.Base.Rendering.PathBuilders
{
    /// <summary>
    /// Something that tells whether a point (relative to the control's center) falls in its shape.
    /// </summary>
    public interface IHitTestable
    {
        /// <summary>
        /// x and y are relative to the control's center. PathBuilder converts them to pixels before
        /// testing.
        /// </summary>
        bool ContainsPoint(float x, float y);
    }
}
