namespace Turtle.OpenGL
{
    // Typed names for the GL constants the OpenGL painter passes; values are OpenGL's own.

    public enum BeginMode
    {
        Points = GL.GL_POINTS, Lines = GL.GL_LINES, LineLoop = GL.GL_LINE_LOOP, LineStrip = GL.GL_LINE_STRIP,
        Triangles = GL.GL_TRIANGLES, TriangleStrip = GL.GL_TRIANGLE_STRIP, TriangleFan = GL.GL_TRIANGLE_FAN,
        Quads = GL.GL_QUADS, QuadStrip = GL.GL_QUAD_STRIP, Polygon = GL.GL_POLYGON,
    }
}
