namespace Turtle
{
    /// <summary>Immutable 2D vector, the difference of two Point2.</summary>
    public class Vector2
    {
        public readonly double X;
        public readonly double Y;

        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
