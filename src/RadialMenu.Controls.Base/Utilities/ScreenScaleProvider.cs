/*
 * Reads the screen's horizontal DPI through Win32 GDI and returns it as a scale relative to 96
 * DPI; on other systems it always returns 1. The monitoring methods do nothing, so callers must
 * call GetScreenScale again to see changes.
 */
using System;
using System.Runtime.InteropServices;

namespace RadialMenu.Controls.Base.Utilities
{
    public class ScreenScaleProvider : IScreenScaleProvider
    {
        private const int LOGPIXELSX = 88;
        
        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public float GetScreenScale()
        {
            if (!OperatingSystem.IsWindows()) return 1f;
            IntPtr hdc = GetDC(IntPtr.Zero);
            try
            {
                var dpiX = (float)GetDeviceCaps(hdc, LOGPIXELSX);
                // For example, 144 DPI gives 1.5 and 120 DPI gives 1.25.
                return dpiX / 96f; // 96 DPI is considered 100% scaling
            }
            finally
            {
                // The screen device context is released even if the query throws.
                ReleaseDC(IntPtr.Zero, hdc);
            }
        }

        public bool SupportsAutoUpdate => true;
        
        public void StartMonitoring()
        {
        }

        public void StopMonitoring()
        {
        }
    }
}
