/*
 * Copies a GDI+ Metafile to the clipboard as an enhanced metafile through user32 and gdi32 calls,
 * so other programs receive a vector picture. On platforms other than Windows NT it renders the
 * metafile into a Bitmap and uses the Windows Forms clipboard instead.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Turtle
{
    /// <summary>
    /// Puts an enhanced metafile on the Windows clipboard (CF_ENHMETAFILE); where there is no
    /// Windows clipboard, the picture goes there as a bitmap.
    /// </summary>
    public static class ClipboardMetafileHelper
    {
        const uint CF_ENHMETAFILE = 14;

        [DllImport("user32.dll")]
        static extern bool OpenClipboard(IntPtr hWndNewOwner);
        [DllImport("user32.dll")]
        static extern bool EmptyClipboard();
        [DllImport("user32.dll")]
        static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);
        [DllImport("user32.dll")]
        static extern bool CloseClipboard();
        [DllImport("gdi32.dll")]
        static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);
        [DllImport("gdi32.dll")]
        static extern bool DeleteEnhMetaFile(IntPtr hemf);

        public static bool PutEnhMetafileOnClipboard(IntPtr hWnd, Metafile mf)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                System.Windows.Forms.Clipboard.SetImage(new Bitmap(mf));
                return true;
            }
            bool res = false;
            // GetHenhmetafile leaves the Metafile object unusable, so this handle is deleted at
            // the end and a separate copy goes to the clipboard.
            IntPtr hemf = mf.GetHenhmetafile();
            if (hemf == IntPtr.Zero)
                return false;
            IntPtr copy = CopyEnhMetaFile(hemf, IntPtr.Zero);
            if (copy != IntPtr.Zero && OpenClipboard(hWnd))
            {
                if (EmptyClipboard())
                    res = SetClipboardData(CF_ENHMETAFILE, copy) == copy;
                CloseClipboard();
            }
            DeleteEnhMetaFile(hemf);
            return res;
        }
    }
}
