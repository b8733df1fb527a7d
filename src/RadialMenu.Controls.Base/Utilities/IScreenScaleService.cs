using System;
using Eto.Drawing;

namespace RadialMenu.Controls.Base.Utilities
{
    /// <summary>
    /// Provides the current screen scale factor and scales values, points and sizes by it.
    /// </summary>
    public interface IScreenScaleService
    {
        /// <summary>
        /// PathBuilder and ControlRendererBase multiply logical values by this, e.g. 10 at scale
        /// 1.5 gives 15 pixels.
        /// </summary>
        float CurrentScale { get; }
        float UpdateScale();
        float ScaleValue(float value);
        PointF ScalePoint(PointF point);
        SizeF ScaleSize(SizeF size);
        event EventHandler<float>? ScaleChanged;
    }
}
