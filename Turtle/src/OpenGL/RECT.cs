/*
 * Sequential layout matches the native RECT that GetClientRect fills.
 */
using System.Runtime.InteropServices;

namespace Turtle.OpenGL
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left, Top, Right, Bottom;
    }
}
