// Stand-in for Eto.Forms (Eto is not served here): mouse values, controls, windows, UITimer and Application.
// Windows and controls keep their state and raise their events for real; the Desktop class (Desktop.cs)
// plays the screen: it shows windows, delivers the mouse, runs timers and paints through the Paint events.
using System.ComponentModel;
using Eto.Drawing;

namespace Eto.Forms;

[Flags]
public enum MouseButtons { None = 0, Primary = 1, Alternate = 2, Middle = 4 }

[Flags]
public enum Keys { None = 0, Shift = 1, Control = 2, Alt = 4, Application = 8 }

[Flags]
public enum DragEffects { None = 0, Copy = 1, Move = 2, Link = 4 }

public enum WindowStyle { Default, None }

public class MouseEventArgs : EventArgs
{
    public MouseEventArgs(MouseButtons buttons, Keys modifiers, PointF location, SizeF? delta = null, float pressure = 1f)
    {
        Buttons = buttons;
        Modifiers = modifiers;
        Location = location;
    }

    public MouseButtons Buttons { get; }
    public Keys Modifiers { get; }
    /// <summary>Where the mouse is, in the coordinates of the control raising the event.</summary>
    public PointF Location { get; }
    public bool Handled { get; set; }
}

public class DragEventArgs(MouseButtons buttons, Keys modifiers, PointF location) : EventArgs
{
    public MouseButtons Buttons => buttons;
    public Keys Modifiers => modifiers;
    public PointF Location => location;
    public DragEffects Effects { get; set; }
}

public class PaintEventArgs(Graphics graphics, RectangleF clipRectangle) : EventArgs
{
    public Graphics Graphics => graphics;
    public RectangleF ClipRectangle => clipRectangle;
}

public static class Mouse
{
    /// <summary>The pointer's screen position; Desktop.MoveMouse/Press/Release move it.</summary>
    public static PointF Position { get; set; }
}

public class Control
{
    private static Control? _focused;
    private Size _size;

    public Size Size
    {
        get => _size;
        set
        {
            if (_size == value) return;
            _size = value;
            OnSizeChanged(EventArgs.Empty);
        }
    }

    public int Width { get => Size.Width; set => Size = new(value, Height); }
    public int Height { get => Size.Height; set => Size = new(Width, value); }
    public virtual bool Visible { get; set; } = true;
    public bool HasFocus => _focused == this;

    public void Focus() => _focused = this;

    /// <summary>Marks the control for repainting; the Desktop paints every visible window when it captures the screen.</summary>
    public void Invalidate() { }

    public event EventHandler<EventArgs>? SizeChanged;
    public event EventHandler<PaintEventArgs>? Paint;
    public event EventHandler<MouseEventArgs>? MouseMove;
    public event EventHandler<MouseEventArgs>? MouseEnter;
    public event EventHandler<MouseEventArgs>? MouseLeave;
    public event EventHandler<MouseEventArgs>? MouseDown;
    public event EventHandler<MouseEventArgs>? MouseUp;

    protected virtual void OnSizeChanged(EventArgs e) => SizeChanged?.Invoke(this, e);
    protected internal virtual void OnPaint(PaintEventArgs e) => Paint?.Invoke(this, e);
    protected internal virtual void OnMouseMove(MouseEventArgs e) => MouseMove?.Invoke(this, e);
    protected internal virtual void OnMouseEnter(MouseEventArgs e) => MouseEnter?.Invoke(this, e);
    protected internal virtual void OnMouseLeave(MouseEventArgs e) => MouseLeave?.Invoke(this, e);
    protected internal virtual void OnMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
    protected internal virtual void OnMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
}

public class Drawable : Control { }

/// <summary>A control showing one Content that fills it; with no size of its own it takes the content's size.</summary>
public class Panel : Control
{
    private Control? _content;

    public Control? Content
    {
        get => _content;
        set
        {
            _content = value;
            if (value == null) return;
            if (Size == default) Size = value.Size;
            else value.Size = Size;
        }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        if (_content != null) _content.Size = Size;
    }
}

/// <summary>A window on the Desktop; it has no frame, so its client area is its whole size.</summary>
public class Window : Panel
{
    public Point Location { get; set; }
    public Size ClientSize { get => Size; set => Size = value; }
    public bool Topmost { get; set; }
    public WindowStyle WindowStyle { get; set; }
    public Window? Owner { get; set; }

    /// <summary>True while the window is on the Desktop.</summary>
    public override bool Visible
    {
        get => Desktop.Windows.Contains(this);
        set
        {
            if (value) Desktop.Show(this);
            else Desktop.Hide(this);
        }
    }

    public void BringToFront()
    {
        if (Visible) Desktop.Show(this);
    }

    public void Close()
    {
        var closing = new CancelEventArgs();
        OnClosing(closing);
        if (closing.Cancel) return;
        Visible = false;
        OnClosed(EventArgs.Empty);
    }

    public event EventHandler<CancelEventArgs>? Closing;
    public event EventHandler<EventArgs>? Closed;

    protected virtual void OnClosing(CancelEventArgs e) => Closing?.Invoke(this, e);
    protected virtual void OnClosed(EventArgs e) => Closed?.Invoke(this, e);
}

public class Form : Window
{
    public void Show() => Visible = true;
}

/// <summary>Raises Elapsed every Interval seconds while started and the host runs Desktop.RunUiLoop.</summary>
public class UITimer : IDisposable
{
    private TimeSpan _due;

    public double Interval { get; set; } = 1;
    public bool Started { get; private set; }
    public event EventHandler<EventArgs>? Elapsed;

    public void Start()
    {
        Started = true;
        _due = Desktop.Now + TimeSpan.FromSeconds(Interval);
        Desktop.Timers.Add(this);
    }

    public void Stop()
    {
        Started = false;
        Desktop.Timers.Remove(this);
    }

    public void Dispose() => Stop();

    internal void Tick(TimeSpan now)
    {
        if (!Started || now < _due) return;
        _due = now + TimeSpan.FromSeconds(Interval);
        OnElapsed(EventArgs.Empty);
    }

    protected virtual void OnElapsed(EventArgs e) => Elapsed?.Invoke(this, e);
}

public class Application
{
    private Application() { }

    public static Application Instance { get; } = new();

    /// <summary>Runs the action now (the stand-in has one UI thread: the caller's).</summary>
    public void Invoke(Action action) => action();

    /// <summary>Queues the action for the next Desktop.RunUiLoop.</summary>
    public void AsyncInvoke(Action action) => Desktop.Queue.Enqueue(action);
}
