/*
 * An immutable pixel position whose ToString writes x and y joined by a comma, such as 3,-4.
 */
namespace Turtle
{
    /// <summary>Immutable integer (pixel) point.</summary>
    public class Point2i
    {
        public readonly int X;
        public readonly int Y;

        public Point2i(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return X + "," + Y;
        }
    }
}
