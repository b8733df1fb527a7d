using System;

namespace RadialMenu.Utilities.MouseHook;

/// <summary>
/// A system-wide mouse hook raising an event for each mouse button pressed.
/// </summary>
public interface IMouseHook : IDisposable
{
    /// <summary>
    /// Raised when a mouse button goes down anywhere on screen. Setting Handled consumes the click.
    /// </summary>
    event EventHandler<MouseHookEventArgs>? MouseDown;
}
