namespace Turtle
{
    /// <summary>
    /// Axis-aligned box in drawing coordinates. A new Rectangle2() is empty and grows with
    /// Append; the extents of an empty box are meaningless.
    /// </summary>
    public class Rectangle2
    {
        public double XMin = double.MaxValue, YMin = double.MaxValue;
        public double XMax = double.MinValue, YMax = double.MinValue;

        public Rectangle2()
        {
        }

        public Rectangle2(double xmin, double ymin, double xmax, double ymax)
        {
            Append(xmin, ymin, xmax, ymax);
        }

        public bool Empty
        {
            get { return XMin > XMax || YMin > YMax; }
        }

        public double Width
        {
            get { return Empty ? 0 : XMax - XMin; }
        }

        public double Height
        {
            get { return Empty ? 0 : YMax - YMin; }
        }

        public double Area
        {
            get { return Width * Height; }
        }

        public Point2 Center
        {
            get { return new Point2((XMin + XMax) / 2, (YMin + YMax) / 2); }
        }

        /// <summary>A copy grown by d on every side.</summary>
        public Rectangle2 Offset(double d)
        {
            if (Empty)
                return new Rectangle2();
            return new Rectangle2(XMin - d, YMin - d, XMax + d, YMax + d);
        }

        public void Append(double x, double y)
        {
            if (x < XMin) XMin = x;
            if (x > XMax) XMax = x;
            if (y < YMin) YMin = y;
            if (y > YMax) YMax = y;
        }

        public void Append(double x1, double y1, double x2, double y2)
        {
            Append(x1, y1);
            Append(x2, y2);
        }

        /// <summary>Grows to hold the other rectangle too; an empty one adds nothing.</summary>
        public void Append(Rectangle2 r)
        {
            if (r == null || r.Empty)
                return;
            Append(r.XMin, r.YMin, r.XMax, r.YMax);
        }

        public override string ToString()
        {
            return "[" + XMin + "," + YMin + " - " + XMax + "," + YMax + "]";
        }

        /// <summary>The lower left and the upper right corner.</summary>
        public Point2 CornerMin
        {
            get { return new Point2(XMin, YMin); }
        }

        public Point2 CornerMax
        {
            get { return new Point2(XMax, YMax); }
        }
    }
}
