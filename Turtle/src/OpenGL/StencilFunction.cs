/*
 * Typed comparison functions for StencilFunc, valued as the matching GL constants.
 */
namespace Turtle.OpenGL
{
    public enum StencilFunction
    {
        Never = GL.GL_NEVER, Less = GL.GL_LESS, Equal = GL.GL_EQUAL, Lequal = GL.GL_LEQUAL,
        Greater = GL.GL_GREATER, Notequal = GL.GL_NOTEQUAL, Gequal = GL.GL_GEQUAL, Always = GL.GL_ALWAYS,
    }
}
