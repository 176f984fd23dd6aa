/*
 * Flag set of the buffers Clear resets; the bits combine with or.
 */
namespace Turtle.OpenGL
{
    [System.Flags]
    public enum ClearBufferMask
    {
        DepthBufferBit = GL.GL_DEPTH_BUFFER_BIT, StencilBufferBit = GL.GL_STENCIL_BUFFER_BIT, ColorBufferBit = GL.GL_COLOR_BUFFER_BIT,
    }
}
