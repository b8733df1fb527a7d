namespace RadialMenu.Controls.Base.Rendering.PathBuilders
{
    /// <summary>
    /// Creates the path builder of an element for a given usage.
    /// </summary>
    public interface IPathBuilderFactory<TElement> where TElement : class
    {
        /// <summary>
        /// A null result makes PathBuilderCacheService throw.
        /// </summary>
        IPathBuilder GetBuilder(TElement element, PathUsage usage);
    }
}
