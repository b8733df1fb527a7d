namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// A service that can switch between the demo and the file-system storage at runtime.
    /// </summary>
    public interface IRuntimeStorageModeAware
    {
        /// <summary>
        /// Demo is the read-only embedded storage; FileSystem uses the user's files.
        /// </summary>
        RuntimeStorageMode CurrentStorageMode { get; }
        void SetStorageMode(RuntimeStorageMode storageMode);
    }
}
