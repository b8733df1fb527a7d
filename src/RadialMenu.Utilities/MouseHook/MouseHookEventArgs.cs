/*
 * Holds one captured mouse event: the window handle, screen position, button name and modifier-key
 * flags. A null button name is stored as an empty string. Handled is the only member that can
 * change after construction.
 */
using System;

namespace RadialMenu.Utilities.MouseHook;

public sealed class MouseHookEventArgs : EventArgs
{
    public MouseHookEventArgs(
        nint windowHandle,
        int screenX,
        int screenY,
        string mouseButton,
        bool shift,
        bool control,
        bool alt,
        bool command,
        bool windows)
    {
        WindowHandle = windowHandle;
        ScreenX = screenX;
        ScreenY = screenY;
        MouseButton = mouseButton ?? string.Empty;
        Shift = shift;
        Control = control;
        Alt = alt;
        Command = command;
        Windows = windows;
    }

    public nint WindowHandle { get; }

    public int ScreenX { get; }

    public int ScreenY { get; }

    public string MouseButton { get; }

    public bool Shift { get; }

    public bool Control { get; }

    public bool Alt { get; }

    public bool Command { get; }

    public bool Windows { get; }

    public bool Handled { get; set; }
}
