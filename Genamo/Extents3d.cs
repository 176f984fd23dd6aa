using System;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// An axis-aligned box; a new one is empty (Valid false) until something is appended.
    /// </summary>
    public class Extents3d : IExtents3d
    {
        public Point3d MinPoint = new Point3d(double.MaxValue, double.MaxValue, double.MaxValue);
        public Point3d MaxPoint = new Point3d(double.MinValue, double.MinValue, double.MinValue);

        public Extents3d() { }

        public Extents3d(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            Append(x1, y1, z1);
            Append(x2, y2, z2);
        }

        public Extents3d(Point3d p1, Point3d p2)
        {
            Append(p1);
            Append(p2);
        }

        public Extents3d(Extents3d e)
        {
            MinPoint = new Point3d(e.MinPoint);
            MaxPoint = new Point3d(e.MaxPoint);
        }

        public bool Valid { get { return MinPoint.x <= MaxPoint.x; } }

        public double DX { get { return MaxPoint.x - MinPoint.x; } }
        public double DY { get { return MaxPoint.y - MinPoint.y; } }
        public double DZ { get { return MaxPoint.z - MinPoint.z; } }

        public Point3d Center
        {
            get { return new Point3d((MinPoint.x + MaxPoint.x) / 2, (MinPoint.y + MaxPoint.y) / 2, (MinPoint.z + MaxPoint.z) / 2); }
        }

        Extents3d IExtents3d.Extents { get { return this; } }

        public void Append(double x, double y, double z)
        {
            if (x < MinPoint.x) MinPoint.x = x;
            if (y < MinPoint.y) MinPoint.y = y;
            if (z < MinPoint.z) MinPoint.z = z;
            if (x > MaxPoint.x) MaxPoint.x = x;
            if (y > MaxPoint.y) MaxPoint.y = y;
            if (z > MaxPoint.z) MaxPoint.z = z;
        }

        public void Append(Point3d p)
        {
            Append(p.x, p.y, p.z);
        }

        public void Append(Extents3d e)
        {
            if (!e.Valid)
                return;
            Append(e.MinPoint);
            Append(e.MaxPoint);
        }

        /// <summary>Grows the box by d on every side.</summary>
        public void Offset(double d)
        {
            MinPoint.x -= d; MinPoint.y -= d; MinPoint.z -= d;
            MaxPoint.x += d; MaxPoint.y += d; MaxPoint.z += d;
        }

        /// <summary>True when the boxes share any point (touching counts).</summary>
        public bool Overlaps(Extents3d e)
        {
            return MinPoint.x <= e.MaxPoint.x && e.MinPoint.x <= MaxPoint.x
                && MinPoint.y <= e.MaxPoint.y && e.MinPoint.y <= MaxPoint.y
                && MinPoint.z <= e.MaxPoint.z && e.MinPoint.z <= MaxPoint.z;
        }

        public bool Contains(Point3d p)
        {
            return p.x >= MinPoint.x && p.x <= MaxPoint.x && p.y >= MinPoint.y && p.y <= MaxPoint.y && p.z >= MinPoint.z && p.z <= MaxPoint.z;
        }
    }
}
