/*
 * Mouse arguments with one extra flag, IsFromGlobalTracking, which is true unless the caller
 * passes false.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RadialMenu.Controls.Base.Core
{
    public class GlobalMouseEventArgs : MouseEventArgs
    {
        public bool IsFromGlobalTracking { get; set; }

        public GlobalMouseEventArgs(MouseButtons buttons, Keys modifiers, PointF location, bool isFromGlobalTracking = true)
            : base(buttons, modifiers, location)
        {
            IsFromGlobalTracking = isFromGlobalTracking;
        }
    }
}
