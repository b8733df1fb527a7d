/*
 * Bridges a system mouse hook to the menu toggle. Start creates the hook once and subscribes to
 * it. Each press becomes a modifier state that is checked against the trigger in the settings
 * returned by the provider at that moment, so changed settings apply to the next press. Dispose
 * unsubscribes and disposes the hook, after which Start can create a new one.
 */
using System;
using RadialMenu.Settings;
using RadialMenu.Utilities.MouseHook;

namespace RhinoPlugin.Plugin
{
    // Toggles the menu on each mouse-down matching the launch trigger of the current settings, and consumes that click.
    internal sealed class RhinoMenuLaunchInputController : IDisposable
    {
        private readonly Func<GeneralSettings> _generalSettingsProvider;
        private readonly Action _toggleMenu;
        private IMouseHook? _mouseHook;
        private bool _isCaptureActive;

        public RhinoMenuLaunchInputController(Func<GeneralSettings> generalSettingsProvider, Action toggleMenu)
        {
            _generalSettingsProvider = generalSettingsProvider ?? throw new ArgumentNullException(nameof(generalSettingsProvider));
            _toggleMenu = toggleMenu ?? throw new ArgumentNullException(nameof(toggleMenu));
        }

        public void Start()
        {
            // A repeated Start keeps the existing hook, so OnMouseDown is never subscribed twice.
            if (_mouseHook != null)
            {
                return;
            }

            _mouseHook = MouseHookFactory.Create();
            _mouseHook.MouseDown += OnMouseDown;
        }

        // While a new trigger is being captured, its clicks must reach the capture instead of toggling the menu.
        public void SetCaptureActive(bool isCaptureActive)
        {
            _isCaptureActive = isCaptureActive;
        }

        public void Dispose()
        {
            // Dispose before Start, or a second Dispose, does nothing.
            if (_mouseHook == null)
            {
                return;
            }

            _mouseHook.MouseDown -= OnMouseDown;
            _mouseHook.Dispose();
            _mouseHook = null;
        }

        private void OnMouseDown(object? sender, MouseHookEventArgs e)
        {
            RhinoMenuLaunchModifierState modifierState = new RhinoMenuLaunchModifierState
            {
                Shift = e.Shift,
                Control = e.Control,
                Alt = e.Alt,
                Command = e.Command,
                Windows = e.Windows
            };
            // Presses during capture and presses that don't match return without setting Handled,
            // so they reach their window as usual.
            if (_isCaptureActive || !RhinoMenuLaunchTriggerMatcher.IsMatch(_generalSettingsProvider(), e.MouseButton, modifierState))
            {
                return;
            }

            // Setting Handled lets the hook consume the press, so the click that toggles the menu
            // is not also delivered to the window under it.
            e.Handled = true;
            _toggleMenu();
        }
    }
}
