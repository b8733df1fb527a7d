namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// Where the runtime storage lives: the read-only embedded demo, or the user's files.
    /// </summary>
    public enum RuntimeStorageMode
    {
        Demo,
        /// <summary>
        /// The user's own files; Demo, being embedded, is read-only.
        /// </summary>
        FileSystem
    }
}
