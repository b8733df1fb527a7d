namespace RadialMenu.Controls.Base.Utilities
{
    /// <summary>
    /// Reads the screen scale factor from the platform.
    /// </summary>
    public interface IScreenScaleProvider
    {
        /// <summary>
        /// The factor from logical units to pixels, e.g. 2 at 200% display scaling.
        /// </summary>
        float GetScreenScale();
        bool SupportsAutoUpdate { get; }
        void StartMonitoring();
        void StopMonitoring();
    }
}
