/*
 * Typed names for GetString, which returns a pointer to a driver string.
 */
namespace Turtle.OpenGL
{
    public enum StringName { Vendor = GL.GL_VENDOR, Renderer = GL.GL_RENDERER, Version = GL.GL_VERSION, Extensions = GL.GL_EXTENSIONS }
}
