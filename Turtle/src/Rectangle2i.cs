namespace Turtle
{
    /// <summary>
    /// Immutable pixel rectangle from (XMin,YMin) to (XMax,YMax), the max edge exclusive, so
    /// Width is XMax - XMin.
    /// </summary>
    public class Rectangle2i
    {
        public static readonly Rectangle2i Empty = new Rectangle2i(0, 0, 0, 0);

        public readonly int XMin, YMin, XMax, YMax;

        public Rectangle2i(int xmin, int ymin, int xmax, int ymax)
        {
            XMin = xmin;
            YMin = ymin;
            XMax = xmax;
            YMax = ymax;
        }

        public int Width
        {
            get { return XMax - XMin; }
        }

        public int Height
        {
            get { return YMax - YMin; }
        }

        public override string ToString()
        {
            return "[" + XMin + "," + YMin + " - " + XMax + "," + YMax + "]";
        }
    }
}
