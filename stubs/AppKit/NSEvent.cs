// Stand-in for AppKit's NSEvent (macOS only, not available here): mouse-down events with their button and modifier
// flags, seen by the local and global event monitors. The host posts them.
using CoreGraphics;

namespace AppKit;

[Flags]
public enum NSEventMask : ulong
{
    LeftMouseDown = 1UL << 1,
    RightMouseDown = 1UL << 3,
    OtherMouseDown = 1UL << 25
}

[Flags]
public enum NSEventModifierMask : ulong
{
    ShiftKeyMask = 1UL << 17,
    ControlKeyMask = 1UL << 18,
    AlternateKeyMask = 1UL << 19,
    CommandKeyMask = 1UL << 20
}

public sealed class NSEvent
{
    private sealed record Monitor(NSEventMask Mask, Func<NSEvent, NSEvent?>? Local, Action<NSEvent>? Global);

    private static readonly List<Monitor> _monitors = new();
    private readonly NSEventMask _type;

    private NSEvent(nint buttonNumber, NSEventModifierMask modifierFlags)
    {
        ButtonNumber = buttonNumber;
        ModifierFlags = modifierFlags;
        _type = buttonNumber switch { 0 => NSEventMask.LeftMouseDown, 1 => NSEventMask.RightMouseDown, _ => NSEventMask.OtherMouseDown };
    }

    /// <summary>0 left, 1 right, 2 middle, 3 and 4 the side buttons.</summary>
    public nint ButtonNumber { get; }

    public NSEventModifierMask ModifierFlags { get; }

    /// <summary>Where the mouse is, in screen points.</summary>
    public static CGPoint CurrentMouseLocation { get; private set; }

    /// <summary>The handler sees the events of the mask sent to this application; returning null consumes one.</summary>
    public static object AddLocalMonitorForEventsMatchingMask(NSEventMask mask, Func<NSEvent, NSEvent?> handler)
        => Add(new Monitor(mask, handler, null));

    /// <summary>The handler sees the events of the mask sent to other applications; it cannot consume them.</summary>
    public static object AddGlobalMonitorForEventsMatchingMask(NSEventMask mask, Action<NSEvent> handler)
        => Add(new Monitor(mask, null, handler));

    public static void RemoveMonitor(object eventMonitor) => _monitors.Remove((Monitor)eventMonitor);

    /// <summary>Host: a mouse button goes down at that screen point, over this application's windows (local monitors
    /// see it) or, with <paramref name="otherApplication"/>, elsewhere (global monitors see it). True when a local
    /// monitor consumed it.</summary>
    public static bool PostMouseDown(nint buttonNumber, NSEventModifierMask modifierFlags, CGPoint location, bool otherApplication = false)
    {
        CurrentMouseLocation = location;
        NSEvent? nsEvent = new NSEvent(buttonNumber, modifierFlags);
        foreach (Monitor monitor in _monitors.ToArray())
        {
            if ((monitor.Mask & nsEvent._type) == 0 || (monitor.Global != null) != otherApplication)
            {
                continue;
            }

            if (monitor.Global != null)
            {
                monitor.Global(nsEvent);
            }
            else if ((nsEvent = monitor.Local!(nsEvent)) == null)
            {
                return true;
            }
        }

        return false;
    }

    private static object Add(Monitor monitor)
    {
        _monitors.Add(monitor);
        return monitor;
    }
}
