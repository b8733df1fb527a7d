using System;
using Eto.Drawing;
using NLog;

namespace RadialMenu.Controls.Base.Utilities
{
    /// <summary>
    /// Service that provides screen scaling functionality with support for updating scale values.
    /// </summary>
    public class ScreenScaleService : IScreenScaleService
    {
        /// <summary>
        /// Gets the singleton instance of the screen scale service.
        /// </summary>
        public static IScreenScaleService Instance => _instance.Value;

        /// <summary>
        /// Gets the current screen scale factor.
        /// </summary>
        public float CurrentScale => UpdateScale();

        // ReSharper disable once InconsistentNaming
        // ReSharper disable once PropertyCanBeMadeInitOnly.Local
        private ScreenScaleProvider _ScreenScaleProvider = null!;
        
        /// <summary>
        /// Creates a new instance of ScreenScaleService.
        /// </summary>
        public ScreenScaleService()
        {
            _ScreenScaleProvider = new ScreenScaleProvider();
        }

        /// <summary>
        /// Forces an update of the current scale value and raises the ScaleChanged event if the scale has changed.
        /// </summary>
        /// <returns>The updated scale factor</returns>
        public float UpdateScale()
        {
            // Runs on every CurrentScale read, so each scaling call queries the provider and may
            // raise ScaleChanged partway through.
            float newScale = _ScreenScaleProvider.GetScreenScale();
            // Exact float comparison: any difference raises the event. The start value is 1, so a
            // first reading of 1 raises nothing.
            if (newScale != _currentScale)
            {
                _currentScale = newScale;
                // The field is updated before the event, so handlers see the new value.
                ScaleChanged?.Invoke(this, newScale);
            }

            return _currentScale;
        }

        /// <summary>
        /// Scales a single float value by the current scale factor.
        /// </summary>
        /// <param name="value">The value to scale</param>
        /// <returns>The scaled value</returns>
        public float ScaleValue(float value) => value * CurrentScale;

        /// <summary>
        /// Scales a PointF by the current scale factor.
        /// </summary>
        /// <param name="point">The point to scale</param>
        /// <returns>A new PointF with scaled coordinates</returns>
        public PointF ScalePoint(PointF point) =>
            new(point.X * CurrentScale, point.Y * CurrentScale);

        /// <summary>
        /// Scales a SizeF by the current scale factor.
        /// </summary>
        /// <param name="size">The size to scale</param>
        /// <returns>A new SizeF with scaled dimensions</returns>
        public SizeF ScaleSize(SizeF size) =>
            new(size.Width * CurrentScale, size.Height * CurrentScale);

        /// <summary>
        /// Occurs when the screen scale factor changes.
        /// </summary>
        public event EventHandler<float>? ScaleChanged;

        /// <summary>
        /// Serves only as the baseline for change detection, because every read queries the
        /// provider first.
        /// </summary>
        private float _currentScale = 1f;

        /// <summary>
        /// Lazy's default thread-safe mode creates the shared instance once even under concurrent
        /// first access. The public constructor still allows separate instances.
        /// </summary>
        private static readonly Lazy<ScreenScaleService> _instance =
            new(() => new ScreenScaleService());
    }
}
