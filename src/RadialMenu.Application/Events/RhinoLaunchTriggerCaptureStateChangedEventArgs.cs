using System;

namespace RadialMenu.Application.Events
{
    // Raised while the user captures a new launch trigger, so that the current one stops firing meanwhile.
    public sealed class RhinoLaunchTriggerCaptureStateChangedEventArgs : EventArgs
    {
        public RhinoLaunchTriggerCaptureStateChangedEventArgs(bool isCapturing)
        {
            IsCapturing = isCapturing;
        }

        /// <summary>
        /// True when capture starts, and false when it ends.
        /// </summary>
        public bool IsCapturing { get; }
    }
}
