namespace NativeControl.Platform.Control
{
    /// <summary>
    /// Room kept around a control on each side so that its drop shadow is not clipped.
    /// </summary>
    public readonly record struct ShadowPadding(float Left, float Top, float Right, float Bottom)
    {
        /// <summary>
        /// Zero on every side, for controls drawn without a shadow.
        /// </summary>
        public static ShadowPadding Empty => new(0f, 0f, 0f, 0f);

        public static ShadowPadding Uniform(float padding) => new(padding, padding, padding, padding);
    }
}
