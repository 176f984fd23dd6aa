// Stand-in for the classic polygon clipper's integer point (namespace Clipper); the clipping on these
// points is handed on to Clipper2 (Point64) by Genamo's ClipperBoolean.
namespace Clipper
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x; Y = y;
        }

        public IntPoint(IntPoint pt)
        {
            X = pt.X; Y = pt.Y;
        }
    }
}
