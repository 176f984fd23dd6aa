using System.Runtime.InteropServices;

namespace CustomControls.OS
{
    /// <summary>The native rectangle: edges in pixels, in this order.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
