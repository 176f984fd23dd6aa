/*
 * Typed actions for the fail, depth-fail and depth-pass arguments of StencilOp.
 */
namespace Turtle.OpenGL
{
    public enum StencilOp { Zero = 0, Keep = 0x1E00, Replace = GL.GL_REPLACE, Incr = 0x1E02, Decr = 0x1E03, Invert = 0x150A }
}
