/*
 * Typed destination blend factors, each valued as the matching GL constant.
 */
namespace Turtle.OpenGL
{
    public enum BlendingFactorDest { Zero = 0, One = 1, OneMinusSrcAlpha = GL.GL_ONE_MINUS_SRC_ALPHA }
}
