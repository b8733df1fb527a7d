/*
 * Installs a mouse hook scoped to the creating thread and turns left, right, middle and X
 * button-down messages into MouseDown events carrying the cursor position, target window, button
 * name and modifier key state. Each callback reads the hook struct behind lParam, names the
 * button, raises MouseDown and swallows the message when a handler sets Handled; otherwise the
 * message goes on to the next hook. Dispose unhooks once, but clearing handlers and freeing the
 * GCHandle waits until no callback is running, tracked by a shared counter.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Utilities.MouseHook
{
    internal sealed class WindowsMouseHook : IMouseHook
    {
        private const int WhMouse = 7;
        private const int HcAction = 0;

        private const int WmLButtonDown = 0x0201;
        private const int WmRButtonDown = 0x0204;
        private const int WmMButtonDown = 0x0207;
        private const int WmXButtonDown = 0x020B;

        private const int VkShift = 0x10;
        private const int VkControl = 0x11;
        private const int VkMenu = 0x12;
        private const int VkLWin = 0x5B;
        private const int VkRWin = 0x5C;

        private const ushort XButton1 = 0x0001;
        private const ushort XButton2 = 0x0002;

        /// <summary>
        /// Holding the delegate in a field keeps it from being garbage collected while native code
        /// still calls through the pointer made from it.
        /// </summary>
        private readonly MouseProc _mouseProc;
        /// <summary>
        /// Keeps this instance reachable until _TryFinalizeDispose frees the handle.
        /// </summary>
        private GCHandle _selfHandle;
        private IntPtr _hookHandle;
        /// <summary>
        /// Ints rather than bools so they can be used with Interlocked and Volatile.
        /// </summary>
        private int _activeCallbackCount;
        private int _disposeRequested;
        private int _disposeCompleted;

        public WindowsMouseHook()
        {
            _mouseProc = HookCallback;
            _selfHandle = GCHandle.Alloc(this);

            // A zero module handle with the current thread id installs a hook for this thread
            // only.
            _hookHandle = SetWindowsHookEx(WhMouse, _mouseProc, IntPtr.Zero, GetCurrentThreadId());
            // Failure is only logged; the instance still exists but never raises MouseDown.
            if (_hookHandle == IntPtr.Zero)
            {
                LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Unable to install SmartPieMenu Windows mouse hook.");
            }

            Console.WriteLine("Windows mouse hook installed");
        }

        public event EventHandler<MouseHookEventArgs>? MouseDown;

        public void Dispose()
        {
            // Exchange lets only the first call proceed; later calls return at once.
            if (Interlocked.Exchange(ref _disposeRequested, 1) != 0)
            {
                return;
            }

            // Clearing the field atomically ensures the handle is unhooked at most once.
            var hookHandle = Interlocked.Exchange(ref _hookHandle, IntPtr.Zero);
            if (hookHandle != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hookHandle);
            }

            // If a callback is running, cleanup is skipped here and finished by that callback's
            // finally block.
            _TryFinalizeDispose();
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Incrementing before the dispose check means either this callback sees the request
            // and passes through, or _TryFinalizeDispose sees a nonzero count and waits.
            Interlocked.Increment(ref _activeCallbackCount);
            try
            {
                // Codes other than HC_ACTION go straight to the next hook, and no events are
                // raised once disposal is requested.
                if (nCode != HcAction || Volatile.Read(in _disposeRequested) != 0)
                {
                    return _CallNext(nCode, wParam, lParam);
                }

                var mouseHookStruct = Marshal.PtrToStructure<MouseHookStruct>(lParam);
                var button = GetMouseButton((int)wParam, lParam);
                // Other messages, and X-button messages with unknown data, produce an empty name
                // and pass through unchanged.
                if (string.IsNullOrWhiteSpace(button))
                {
                    return _CallNext(nCode, wParam, lParam);
                }

                var eventArgs = new MouseHookEventArgs(
                    mouseHookStruct.hwnd,
                    mouseHookStruct.pt.X,
                    mouseHookStruct.pt.Y,
                    button,
                    IsKeyDown(VkShift),
                    IsKeyDown(VkControl),
                    IsKeyDown(VkMenu),
                    false,
                    IsKeyDown(VkLWin) || IsKeyDown(VkRWin));

                MouseDown?.Invoke(this, eventArgs);
                // A nonzero return keeps the message from reaching its target window; otherwise
                // the chain continues.
                return eventArgs.Handled ? new IntPtr(1) : _CallNext(nCode, wParam, lParam);
            }
            catch (Exception ex)
            {
                LoggersManager.GetLogger(LoggerType.APP_LOG).Warn("Unable to process SmartPieMenu Windows mouse hook event. " + ex.Message);
                return _CallNext(nCode, wParam, lParam);
            }
            finally
            {
                Interlocked.Decrement(ref _activeCallbackCount);
                // The last callback to leave after Dispose performs the deferred cleanup.
                _TryFinalizeDispose();
            }
        }

        private static IntPtr _CallNext(int nCode, IntPtr wParam, IntPtr lParam)
        {
            return CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
        }

        private void _TryFinalizeDispose()
        {
            // Cleanup needs a dispose request and no active callbacks, and the exchange on
            // _disposeCompleted lets only one caller run it.
            if (Volatile.Read(in _disposeRequested) == 0 ||
                Volatile.Read(in _activeCallbackCount) != 0 ||
                Interlocked.Exchange(ref _disposeCompleted, 1) != 0)
            {
                return;
            }

            // Dropping handlers releases references held by subscribers.
            MouseDown = null;

            if (_selfHandle.IsAllocated)
            {
                _selfHandle.Free();
            }
        }

        private static string GetMouseButton(int message, IntPtr lParam)
        {
            switch (message)
            {
                case WmLButtonDown:
                    return "Left";
                case WmRButtonDown:
                    return "Right";
                case WmMButtonDown:
                    return "Middle";
                case WmXButtonDown:
                    {
                        var hookEx = Marshal.PtrToStructure<MouseHookStructEx>(lParam);
                        // The X button number sits in the high word of mouseData; for example
                        // 0x00020000 shifts to 2 and yields "Button5".
                        var xButton = (ushort)((hookEx.mouseData >> 16) & 0xffff);
                        return xButton switch
                        {
                            XButton1 => "Button4",
                            XButton2 => "Button5",
                            _ => string.Empty
                        };
                    }
                default:
                    return string.Empty;
            }
        }

        private static bool IsKeyDown(int virtualKey)
        {
            // The high bit of the returned short marks the key as held down; the low bit, which
            // reports toggle state, is ignored.
            return (GetKeyState(virtualKey) & 0x8000) != 0;
        }

        private delegate IntPtr MouseProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct Point
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MouseHookStruct
        {
            public Point pt;
            public IntPtr hwnd;
            public uint wHitTestCode;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MouseHookStructEx
        {
            public Point pt;
            public IntPtr hwnd;
            public uint wHitTestCode;
            public IntPtr dwExtraInfo;
            public uint mouseData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, MouseProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);
    }
}
