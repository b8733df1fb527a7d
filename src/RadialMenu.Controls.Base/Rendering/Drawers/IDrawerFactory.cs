namespace RadialMenu.Controls.Base.Rendering.Drawers
{
    /// <summary>
    /// Creates the drawer of an element, or null when it has none.
    /// </summary>
    public interface IDrawerFactory<TElement> where TElement : class
    {
        /// <summary>
        /// A null result makes ControlRendererBase skip the element and cache nothing for its type.
        /// </summary>
        IDrawer? GetDrawer(TElement element);
    }
}
