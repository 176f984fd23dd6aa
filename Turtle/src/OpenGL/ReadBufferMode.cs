/*
 * Typed choice of the front or back buffer that ReadPixels reads.
 */
namespace Turtle.OpenGL
{
    public enum ReadBufferMode { Front = 0x0404, Back = 0x0405 }
}
