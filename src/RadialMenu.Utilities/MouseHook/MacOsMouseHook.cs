/*
 * Turns left, right and other mouse-downs seen by AppKit into IMouseHook MouseDown events. Both
 * monitor callbacks feed _RaiseMouseDown, which names the button, reads the screen position and
 * modifier flags, raises MouseDown and reports Handled. Only the local callback acts on that
 * result, by returning null to consume the press; the global callback drops it. Dispose removes
 * both monitors and drops the subscribers.
 */
using System;
using AppKit;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Utilities.MouseHook
{
    internal sealed class MacOsMouseHook : IMouseHook
    {
        /// <summary>
        /// OtherMouseDown covers every button beyond left and right, and GetMouseButton tells these
        /// apart by button number.
        /// </summary>
        private const NSEventMask MouseDownMask =
            NSEventMask.LeftMouseDown | NSEventMask.RightMouseDown | NSEventMask.OtherMouseDown;

        /// <summary>
        /// These are opaque tokens from AppKit, kept only to hand back to RemoveMonitor.
        /// </summary>
        private object? _localMonitor;
        private object? _globalMonitor;

        public MacOsMouseHook()
        {
            // The local monitor sees the clicks on Rhino's own windows and can consume them; the global one sees the rest.
            _localMonitor = NSEvent.AddLocalMonitorForEventsMatchingMask(MouseDownMask, LocalMonitorCallback);
            _globalMonitor = NSEvent.AddGlobalMonitorForEventsMatchingMask(MouseDownMask, GlobalMonitorCallback);
        }

        public event EventHandler<MouseHookEventArgs>? MouseDown;

        public void Dispose()
        {
            // Each token is nulled after it is removed, so a second Dispose does nothing.
            if (_localMonitor != null)
            {
                NSEvent.RemoveMonitor(_localMonitor);
                _localMonitor = null;
            }

            if (_globalMonitor != null)
            {
                NSEvent.RemoveMonitor(_globalMonitor);
                _globalMonitor = null;
            }

            MouseDown = null;
        }

        private NSEvent? LocalMonitorCallback(NSEvent nsEvent)
        {
            // A press with an unnamed button, or one whose handling threw, comes back false and is
            // passed on unchanged.
            return _RaiseMouseDown(nsEvent) ? null : nsEvent;
        }

        private void GlobalMonitorCallback(NSEvent nsEvent)
        {
            _RaiseMouseDown(nsEvent);
        }

        private bool _RaiseMouseDown(NSEvent nsEvent)
        {
            try
            {
                var button = GetMouseButton(nsEvent.ButtonNumber);
                if (string.IsNullOrWhiteSpace(button))
                {
                    // Button numbers outside 0 to 4 map to an empty name and are not reported.
                    return false;
                }

                // The location is in screen points and is truncated by the int casts, so 812.7
                // becomes 812.
                var location = NSEvent.CurrentMouseLocation;
                var modifierFlags = nsEvent.ModifierFlags;
                var eventArgs = new MouseHookEventArgs(
                    IntPtr.Zero,
                    (int)location.X,
                    (int)location.Y,
                    button,
                    modifierFlags.HasFlag(NSEventModifierMask.ShiftKeyMask),
                    modifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask),
                    modifierFlags.HasFlag(NSEventModifierMask.AlternateKeyMask),
                    modifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask),
                    false);

                MouseDown?.Invoke(this, eventArgs);
                // Handled is read after every subscriber has run, so any one of them can consume
                // the press.
                return eventArgs.Handled;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the press counts as not handled, so a failure lets
                // the click through.
                LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Unable to process SmartPieMenu macOS mouse hook event. " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Maps AppKit button numbers 0 to 4 onto the names in
        /// RhinoMenuLaunchTriggerOptions.MouseButtons.
        /// </summary>
        private static string GetMouseButton(nint buttonNumber)
        {
            switch (buttonNumber)
            {
                case 0:
                    return "Left";
                case 1:
                    return "Right";
                case 2:
                    return "Middle";
                case 3:
                    return "Button4";
                case 4:
                    return "Button5";
                default:
                    return string.Empty;
            }
        }
    }
}
