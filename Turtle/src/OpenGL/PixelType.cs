/*
 * Typed component type for ReadPixels; only unsigned bytes are offered.
 */
namespace Turtle.OpenGL
{
    public enum PixelType { UnsignedByte = GL.GL_UNSIGNED_BYTE }
}
