/*
 * Typed hint modes for Hint, valued as the matching GL constants.
 */
namespace Turtle.OpenGL
{
    public enum HintMode { DontCare = GL.GL_DONT_CARE, Fastest = GL.GL_FASTEST, Nicest = GL.GL_NICEST }
}
