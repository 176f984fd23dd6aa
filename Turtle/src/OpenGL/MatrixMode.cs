/*
 * Typed matrix stacks that MatrixMode selects, valued as GL constants.
 */
namespace Turtle.OpenGL
{
    public enum MatrixMode { Modelview = GL.GL_MODELVIEW, Projection = GL.GL_PROJECTION, Texture = GL.GL_TEXTURE }
}
