// Stand-in for the screen under Eto.Forms (Eto is not served here): the host's side of the desktop.
// It knows the visible windows, moves the mouse and presses buttons at screen points (posting each press to the
// AppKit stand-in's monitors first, then raising the events of the control under the point, in its own
// coordinates), runs started UITimers and queued AsyncInvoke actions while the host runs the UI loop, and paints
// the visible windows into one PNG through SkiaSharp.
using System.Collections.Concurrent;
using System.Diagnostics;
using AppKit;
using CoreGraphics;
using Eto.Drawing;
using SkiaSharp;

namespace Eto.Forms;

public static class Desktop
{
    private static readonly List<Window> _windows = new();
    private static readonly Stopwatch _clock = Stopwatch.StartNew();
    private static Control? _hovered;
    private static Window? _hoveredWindow;
    private static MouseButtons _pressed, _swallowed;

    internal static readonly List<UITimer> Timers = new();
    internal static readonly ConcurrentQueue<Action> Queue = new();
    internal static TimeSpan Now => _clock.Elapsed;

    /// <summary>The screen's size; SaveScreenshot covers it from (0, 0).</summary>
    public static Size ScreenSize { get; set; } = new(1440, 900);

    /// <summary>The visible windows, bottom to top as last shown (topmost ones above the others when drawn and hit).</summary>
    public static IReadOnlyList<Window> Windows => _windows;

    internal static void Show(Window window)
    {
        _windows.Remove(window);
        _windows.Add(window);
    }

    internal static void Hide(Window window) => _windows.Remove(window);

    /// <summary>Moves the mouse to a screen point: MouseLeave/MouseEnter when the control under it changes, then MouseMove.</summary>
    public static void MoveMouse(PointF screenPoint)
    {
        Mouse.Position = screenPoint;
        var (window, control) = _Hit(screenPoint);
        if (control != _hovered)
        {
            _hovered?.OnMouseLeave(_Args(_hoveredWindow!, screenPoint));
            (_hovered, _hoveredWindow) = (control, window);
            control?.OnMouseEnter(_Args(window!, screenPoint));
        }
        control?.OnMouseMove(_Args(window!, screenPoint));
    }

    /// <summary>
    /// Presses a button at a screen point (moving the mouse there first): it is posted to AppKit's mouse-down monitors
    /// (as another application's press when no window is under it), then, unless a monitor consumed it or it went down
    /// on no window (press and release), MouseDown is raised on the control that was under it.
    /// </summary>
    public static void Press(PointF screenPoint, MouseButtons button, Keys modifiers)
    {
        if (screenPoint != Mouse.Position) MoveMouse(screenPoint);
        var flags = (modifiers.HasFlag(Keys.Shift) ? NSEventModifierMask.ShiftKeyMask : 0) | (modifiers.HasFlag(Keys.Control) ? NSEventModifierMask.ControlKeyMask : 0)
            | (modifiers.HasFlag(Keys.Alt) ? NSEventModifierMask.AlternateKeyMask : 0) | (modifiers.HasFlag(Keys.Application) ? NSEventModifierMask.CommandKeyMask : 0);
        var (window, control) = _Hit(screenPoint);
        if (NSEvent.PostMouseDown(button == MouseButtons.Primary ? 0 : button == MouseButtons.Alternate ? 1 : 2, flags,
            new CGPoint(screenPoint.X, screenPoint.Y), window == null) || control == null)
        {
            _swallowed |= button;
            return;
        }
        _pressed |= button;
        control.OnMouseDown(new MouseEventArgs(button, modifiers, _Local(window!, screenPoint)));
    }

    /// <summary>Releases a button at a screen point (moving the mouse there first): MouseUp on the control under it.</summary>
    public static void Release(PointF screenPoint, MouseButtons button, Keys modifiers)
    {
        if (screenPoint != Mouse.Position) MoveMouse(screenPoint);
        if ((_swallowed & button) != 0)
        {
            _swallowed &= ~button;
            return;
        }
        _pressed &= ~button;
        var (window, control) = _Hit(screenPoint);
        control?.OnMouseUp(new MouseEventArgs(button, modifiers, _Local(window!, screenPoint)));
    }

    /// <summary>Runs the UI loop in real time for that long: queued AsyncInvoke actions and the started UITimers that are due.</summary>
    public static void RunUiLoop(int milliseconds)
    {
        var end = Now + TimeSpan.FromMilliseconds(milliseconds);
        do
        {
            while (Queue.TryDequeue(out var action)) action();
            foreach (var timer in Timers.ToArray()) timer.Tick(Now);
            Thread.Sleep(1);
        } while (Now < end);
    }

    /// <summary>Paints every visible window (its Paint, then its contents') and composes them at their screen locations.</summary>
    public static SKBitmap Capture()
    {
        var screen = new SKBitmap(ScreenSize.Width, ScreenSize.Height);
        using var canvas = new SKCanvas(screen);
        canvas.Clear(new SKColor(0x40, 0x44, 0x4B));
        foreach (var window in _ZOrder())
        {
            if (window.Width <= 0 || window.Height <= 0) continue;
            using var image = new Bitmap(window.Size, PixelFormat.Format32bppRgba);
            using (var graphics = new Graphics(image))
            {
                var args = new PaintEventArgs(graphics, new RectangleF(0, 0, window.Width, window.Height));
                for (Control? c = window; c != null && c.Visible; c = (c as Panel)?.Content)
                    c.OnPaint(args);
            }
            canvas.DrawBitmap(image.Pixels, window.Location.X, window.Location.Y);
        }
        return screen;
    }

    /// <summary>Saves what the visible windows show as a PNG of the screen.</summary>
    public static void SaveScreenshot(string pngPath)
    {
        using var screen = Capture();
        using var data = screen.Encode(SKEncodedImageFormat.Png, 100);
        using var file = File.Create(pngPath);
        data.SaveTo(file);
    }

    /// <summary>Hides every window and forgets timers, queued actions, hover and pressed buttons (between tests).</summary>
    public static void Reset()
    {
        _windows.Clear();
        foreach (var timer in Timers.ToArray()) timer.Stop();
        Queue.Clear();
        (_hovered, _hoveredWindow, _pressed, _swallowed) = (null, null, MouseButtons.None, MouseButtons.None);
        Mouse.Position = default;
    }

    private static IEnumerable<Window> _ZOrder() => _windows.OrderBy(w => w.Topmost).ToList();

    private static (Window?, Control?) _Hit(PointF p)
    {
        foreach (var window in _ZOrder().Reverse())
        {
            if (!new RectangleF(window.Location.X, window.Location.Y, window.Width, window.Height).Contains(p)) continue;
            Control control = window;
            while (control is Panel { Content.Visible: true } panel) control = panel.Content;
            return (window, control);
        }
        return (null, null);
    }

    private static PointF _Local(Window window, PointF p) => new(p.X - window.Location.X, p.Y - window.Location.Y);

    private static MouseEventArgs _Args(Window window, PointF p) => new(_pressed, Keys.None, _Local(window, p));
}
