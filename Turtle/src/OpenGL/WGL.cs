/*
 * Declares the Win32 pixel-format structures, flags and entry points that the OpenGL window
 * context calls through P/Invoke. A caller fills a PIXELFORMATDESCRIPTOR, picks a format with
 * ChoosePixelFormat or by walking DescribePixelFormat, fixes it on the device context with
 * SetPixelFormat, and only then creates a context with wglCreateContext and binds it with
 * wglMakeCurrent. SwapBuffers then presents each frame on that device context.
 */
using System;
using System.Runtime.InteropServices;

namespace Turtle.OpenGL
{
    /// <summary>The Win32 pixel format and WGL calls that GLContextWindows and GL's buffer calls make.</summary>
    public static class WGL
    {
        /// <summary>
        /// Each member is a single bit, so flags are combined with | and tested one at a time with
        /// &amp; against zero.
        /// </summary>
        [Flags]
        public enum PFD_FLAGS : uint
        {
            PFD_DOUBLEBUFFER = 0x00000001,
            PFD_STEREO = 0x00000002,
            PFD_DRAW_TO_WINDOW = 0x00000004,
            PFD_DRAW_TO_BITMAP = 0x00000008,
            PFD_SUPPORT_GDI = 0x00000010,
            PFD_SUPPORT_OPENGL = 0x00000020,
            PFD_SWAP_LAYER_BUFFERS = 0x00000800,
        }

        /// <summary>
        /// Byte-backed so the field takes exactly one byte in the marshalled structure.
        /// </summary>
        public enum PFD_PIXEL_TYPE : byte
        {
            PFD_TYPE_RGBA = 0,
            PFD_TYPE_COLORINDEX = 1,
        }

        public enum PFD_LAYER_TYPES : byte
        {
            PFD_MAIN_PLANE = 0,
            PFD_OVERLAY_PLANE = 1,
            PFD_UNDERLAY_PLANE = 0xFF,
        }

        /// <summary>
        /// Sequential layout keeps field order and sizes in line with the native structure; the
        /// caller must set nSize to Marshal.SizeOf of the struct before passing it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PIXELFORMATDESCRIPTOR
        {
            public ushort nSize;
            public ushort nVersion;
            public PFD_FLAGS dwFlags;
            public PFD_PIXEL_TYPE iPixelType;
            public byte cColorBits;
            public byte cRedBits, cRedShift, cGreenBits, cGreenShift, cBlueBits, cBlueShift;
            public byte cAlphaBits, cAlphaShift;
            public byte cAccumBits, cAccumRedBits, cAccumGreenBits, cAccumBlueBits, cAccumAlphaBits;
            public byte cDepthBits, cStencilBits, cAuxBuffers;
            public PFD_LAYER_TYPES iLayerType;
            public byte bReserved;
            public uint dwLayerMask, dwVisibleMask, dwDamageMask;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct LAYERPLANEDESCRIPTOR
        {
            public ushort nSize;
            public ushort nVersion;
            public uint dwFlags;
            public byte iPixelType;
            public byte cColorBits;
            public byte cRedBits, cRedShift, cGreenBits, cGreenShift, cBlueBits, cBlueShift;
            public byte cAlphaBits, cAlphaShift;
            public byte cAccumBits, cAccumRedBits, cAccumGreenBits, cAccumBlueBits, cAccumAlphaBits;
            public byte cDepthBits, cStencilBits, cAuxBuffers;
            public byte iLayerPlane;
            public byte bReserved;
            public uint crTransparent;
        }

        [DllImport("gdi32.dll")]
        public static extern int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR pfd);

        [DllImport("gdi32.dll")]
        public static extern bool SetPixelFormat(IntPtr hdc, int format, ref PIXELFORMATDESCRIPTOR pfd);

        [DllImport("gdi32.dll")]
        public static extern int DescribePixelFormat(IntPtr hdc, int format, int size, ref PIXELFORMATDESCRIPTOR pfd);

        /// <summary>
        /// Presents the back buffer; it only has an effect for double-buffered formats.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool SwapBuffers(IntPtr hdc);

        /// <summary>
        /// Fails with IntPtr.Zero unless a pixel format has already been set on the device context.
        /// </summary>
        [DllImport("opengl32.dll")]
        public static extern IntPtr wglCreateContext(IntPtr hdc);

        [DllImport("opengl32.dll")]
        public static extern bool wglDeleteContext(IntPtr hrc);

        /// <summary>
        /// Passing IntPtr.Zero as hrc unbinds the calling thread's current context.
        /// </summary>
        [DllImport("opengl32.dll")]
        public static extern bool wglMakeCurrent(IntPtr hdc, IntPtr hrc);

        /// <summary>Zero for a name the current context's driver does not have.</summary>
        [DllImport("opengl32.dll")]
        public static extern IntPtr wglGetProcAddress(string name);

        /// <summary>
        /// A positive layer number names an overlay plane and a negative one an underlay plane, so
        /// 1 is the first overlay.
        /// </summary>
        [DllImport("opengl32.dll")]
        public static extern bool wglDescribeLayerPlane(IntPtr hdc, int format, int layer, uint size, ref LAYERPLANEDESCRIPTOR lpd);
    }
}
