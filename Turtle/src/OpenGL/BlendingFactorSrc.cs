/*
 * Typed source blend factors, each valued as the matching GL constant.
 */
namespace Turtle.OpenGL
{
    public enum BlendingFactorSrc { Zero = 0, One = 1, SrcAlpha = GL.GL_SRC_ALPHA }
}
