using System.Runtime.InteropServices;

namespace CustomControls.OS
{
    /// <summary>
    /// The native RECT: left, top, right, bottom in that order, as NCCALCSIZE_PARAMS lays it out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
