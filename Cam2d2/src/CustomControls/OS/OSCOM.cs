/*
 * Native Win32 interop definitions: sequential-layout structs that mirror the notification header,
 * the non-client size parameters and the file-dialog notification, plus window style bits and the
 * special z-order handle values.
 */
using System;
using System.Runtime.InteropServices;

namespace CustomControls.OS
{
    [StructLayout(LayoutKind.Sequential)]        
    public struct NMHDR
    {
        public IntPtr hwndFrom; 
        public IntPtr idFrom; 
        public uint code;         // NM_ code
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct NCCALCSIZE_PARAMS
    {
        public  RECT rgrc1;
        public RECT rgrc2;
        public RECT rgrc3;
        public IntPtr lppos;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct OFNOTIFY
    {
        /// <summary>
        /// Embedded by value as the first field, so a pointer to this struct can also be read as an
        /// NMHDR.
        /// </summary>
        public NMHDR hdr;
        public IntPtr OPENFILENAME;
        public IntPtr fileNameShareViolation;
    }
    /// <summary>
    /// Backed by long because WS_POPUP (0x80000000) exceeds int's range. WS_OVERLAPPEDWINDOW ORs to
    /// 0x00CF0000. WS_MINIMIZEBOX and WS_MAXIMIZEBOX share values with WS_GROUP and WS_TABSTOP.
    /// </summary>
    public enum WindowStyles : long
    {
        WS_OVERLAPPED = 0x00000000L,
        WS_POPUP = 0x80000000L,
        WS_CHILD = 0x40000000L,
        WS_MINIMIZE = 0x20000000L,
        WS_VISIBLE = 0x10000000L,
        WS_DISABLED = 0x08000000L,
        WS_CLIPSIBLINGS = 0x04000000L,
        WS_CLIPCHILDREN = 0x02000000L,
        WS_MAXIMIZE = 0x01000000L,
        WS_CAPTION = 0x00C00000L,
        WS_BORDER = 0x00800000L,
        WS_DLGFRAME = 0x00400000L,
        WS_VSCROLL = 0x00200000L,
        WS_HSCROLL = 0x00100000L,
        WS_SYSMENU = 0x00080000L,
        WS_THICKFRAME = 0x00040000L,
        WS_GROUP = 0x00020000L,
        WS_TABSTOP = 0x00010000L,
        WS_MINIMIZEBOX = 0x20000L,
        WS_MAXIMIZEBOX = 0x10000L,
        WS_TILED = WS_OVERLAPPED,
        WS_ICONIC = WS_MINIMIZE,
        WS_SIZEBOX = WS_THICKFRAME,
        WS_POPUPWINDOW = WS_POPUP | WS_BORDER | WS_SYSMENU,
        WS_OVERLAPPEDWINDOW = (WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX),
        WS_TILEDWINDOW = WS_OVERLAPPEDWINDOW,
        WS_CHILDWINDOW = WS_CHILD
    }
    /// <summary>
    /// Values match the Win32 pseudo-handles that SetWindowPos accepts as the insert-after window;
    /// the negative ones set or clear topmost.
    /// </summary>
    public enum ZOrderPos
    {
        HWND_TOP = 0,
        HWND_BOTTOM = 1,
        HWND_TOPMOST = -1,
        HWND_NOTOPMOST = -2
    }
}
