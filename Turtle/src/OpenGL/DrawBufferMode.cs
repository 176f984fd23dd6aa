/*
 * Typed choice of the front or back buffer for drawing.
 */
namespace Turtle.OpenGL
{
    public enum DrawBufferMode { Front = 0x0404, Back = 0x0405 }
}
