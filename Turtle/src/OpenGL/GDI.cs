/*
 * Imports the user32 and gdi32 calls that get and release a window's device context, select
 * objects into it, read the client rectangle and query device capabilities. DeviceCap supplies the
 * logical pixels-per-inch indices that GetDeviceCaps accepts.
 */
using System;
using System.Runtime.InteropServices;

namespace Turtle.OpenGL
{
    /// <summary>The window and device-context calls GLContextWindows makes.</summary>
    public static class GDI
    {
        public enum DeviceCap
        {
            LOGPIXELSX = 88,
            LOGPIXELSY = 90,
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(IntPtr hwnd, out RECT rect);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, DeviceCap index);
    }
}
