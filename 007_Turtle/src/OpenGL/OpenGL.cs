using System;
using System.Runtime.InteropServices;

namespace Turtle.OpenGL
{
    // Typed names for the GL constants the OpenGL painter passes; values are OpenGL's own.

    public enum BeginMode
    {
        Points = GL.GL_POINTS, Lines = GL.GL_LINES, LineLoop = GL.GL_LINE_LOOP, LineStrip = GL.GL_LINE_STRIP,
        Triangles = GL.GL_TRIANGLES, TriangleStrip = GL.GL_TRIANGLE_STRIP, TriangleFan = GL.GL_TRIANGLE_FAN,
        Quads = GL.GL_QUADS, QuadStrip = GL.GL_QUAD_STRIP, Polygon = GL.GL_POLYGON,
    }

    public enum EnableCap
    {
        LineSmooth = GL.GL_LINE_SMOOTH, LineStipple = GL.GL_LINE_STIPPLE, PolygonSmooth = GL.GL_POLYGON_SMOOTH,
        PolygonStipple = GL.GL_POLYGON_STIPPLE, DepthTest = GL.GL_DEPTH_TEST, StencilTest = GL.GL_STENCIL_TEST,
        Blend = GL.GL_BLEND, ColorLogicOp = GL.GL_COLOR_LOGIC_OP, ScissorTest = GL.GL_SCISSOR_TEST,
        Texture2D = GL.GL_TEXTURE_2D, Multisample = GL.GL_MULTISAMPLE,
    }

    public enum MatrixMode { Modelview = GL.GL_MODELVIEW, Projection = GL.GL_PROJECTION, Texture = GL.GL_TEXTURE }

    public enum StencilFunction
    {
        Never = GL.GL_NEVER, Less = GL.GL_LESS, Equal = GL.GL_EQUAL, Lequal = GL.GL_LEQUAL,
        Greater = GL.GL_GREATER, Notequal = GL.GL_NOTEQUAL, Gequal = GL.GL_GEQUAL, Always = GL.GL_ALWAYS,
    }

    public enum StencilOp { Zero = 0, Keep = 0x1E00, Replace = GL.GL_REPLACE, Incr = 0x1E02, Decr = 0x1E03, Invert = 0x150A }

    public enum TextureTarget { Texture2D = GL.GL_TEXTURE_2D }

    [System.Flags]
    public enum ClearBufferMask
    {
        DepthBufferBit = GL.GL_DEPTH_BUFFER_BIT, StencilBufferBit = GL.GL_STENCIL_BUFFER_BIT, ColorBufferBit = GL.GL_COLOR_BUFFER_BIT,
    }

    public enum PixelFormat { Rgb = GL.GL_RGB, Rgba = GL.GL_RGBA }

    public enum PixelType { UnsignedByte = GL.GL_UNSIGNED_BYTE }

    public enum BlendingFactorSrc { Zero = 0, One = 1, SrcAlpha = GL.GL_SRC_ALPHA }

    public enum BlendingFactorDest { Zero = 0, One = 1, OneMinusSrcAlpha = GL.GL_ONE_MINUS_SRC_ALPHA }

    public enum HintTarget { LineSmoothHint = 0x0C52, PolygonSmoothHint = 0x0C53 }

    public enum HintMode { DontCare = GL.GL_DONT_CARE, Fastest = GL.GL_FASTEST, Nicest = GL.GL_NICEST }

    public enum DrawBufferMode { Front = 0x0404, Back = 0x0405 }

    public enum ReadBufferMode { Front = 0x0404, Back = 0x0405 }

    public enum StringName { Vendor = GL.GL_VENDOR, Renderer = GL.GL_RENDERER, Version = GL.GL_VERSION, Extensions = GL.GL_EXTENSIONS }
}

namespace Turtle.OpenGL
{
    /// <summary>The opengl32 calls taking the typed names of GLEnums.cs.</summary>
    public static partial class GL
    {
        public static void Begin(BeginMode mode) { Begin((int)mode); }
        public static void Enable(EnableCap cap) { Enable((int)cap); }
        public static void Disable(EnableCap cap) { Disable((int)cap); }
        public static bool IsEnabled(EnableCap cap) { return IsEnabled((int)cap); }
        public static void MatrixMode(MatrixMode mode) { MatrixMode((int)mode); }
        public static void StencilFunc(StencilFunction func, int refval, uint mask) { StencilFunc((int)func, refval, mask); }
        public static void StencilOp(StencilOp fail, StencilOp zfail, StencilOp zpass) { StencilOp((int)fail, (int)zfail, (int)zpass); }
        public static void BindTexture(TextureTarget target, uint texture) { BindTexture((int)target, texture); }
        public static void CopyTexSubImage2D(TextureTarget target, int level, int xoffset, int yoffset, int x, int y, int width, int height)
        {
            CopyTexSubImage2D((int)target, level, xoffset, yoffset, x, y, width, height);
        }
        public static void Clear(ClearBufferMask mask) { Clear((int)mask); }
        public static void ReadPixels(int x, int y, int width, int height, PixelFormat format, PixelType type, ref byte data)
        {
            ReadPixels(x, y, width, height, (int)format, (int)type, ref data);
        }
        public static void BlendFunc(BlendingFactorSrc sfactor, BlendingFactorDest dfactor) { BlendFunc((int)sfactor, (int)dfactor); }
        public static void Hint(HintTarget target, HintMode mode) { Hint((int)target, (int)mode); }
        public static void DrawBuffer(DrawBufferMode mode) { DrawBuffer((int)mode); }
        public static void ReadBuffer(ReadBufferMode mode) { ReadBuffer((int)mode); }
        public static System.IntPtr GetString(StringName name) { return GetString((int)name); }
        /// <summary>The pattern's 16 bits, given as an unsigned literal.</summary>
        public static void LineStipple(int factor, uint pattern) { LineStipple(factor, (ushort)pattern); }
    }
}

namespace Turtle.OpenGL
{
    /// <summary>The Win32 pixel format and WGL context calls GLContextWindows makes.</summary>
    public static class WGL
    {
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

        [DllImport("gdi32.dll")]
        public static extern bool SwapBuffers(IntPtr hdc);

        [DllImport("opengl32.dll")]
        public static extern IntPtr wglCreateContext(IntPtr hdc);

        [DllImport("opengl32.dll")]
        public static extern bool wglDeleteContext(IntPtr hrc);

        [DllImport("opengl32.dll")]
        public static extern bool wglMakeCurrent(IntPtr hdc, IntPtr hrc);

        [DllImport("opengl32.dll")]
        public static extern bool wglDescribeLayerPlane(IntPtr hdc, int format, int layer, uint size, ref LAYERPLANEDESCRIPTOR lpd);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left, Top, Right, Bottom;
    }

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
