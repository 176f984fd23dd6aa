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
