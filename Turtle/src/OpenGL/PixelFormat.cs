/*
 * Typed channel layouts for ReadPixels: RGB or RGBA.
 */
namespace Turtle.OpenGL
{
    public enum PixelFormat { Rgb = GL.GL_RGB, Rgba = GL.GL_RGBA }
}
