/*
 * Keeps an axis-aligned 3D box as two corner points, min and max. An empty box holds inverted
 * sentinels, with MinPoint at double.MaxValue and MaxPoint at double.MinValue, so the first Append
 * sets both corners at once. Every Append overload funnels into the coordinate overload, which
 * widens each axis on its own. The measures, corner lists, overlap and containment all read the
 * two corners directly, and Clear restores the sentinels.
 */
using System;
using System.Collections.Generic;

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

        /// <summary>
        /// Point order does not matter: (3,1,0) then (1,2,5) gives MinPoint (1,1,0) and MaxPoint
        /// (3,2,5).
        /// </summary>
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

        /// <summary>The cube of half-size radius around center.</summary>
        public Extents3d(Point3d center, double radius)
            : this(center.x - radius, center.y - radius, center.z - radius, center.x + radius, center.y + radius, center.z + radius)
        {
        }

        public Extents3d(Extents3d e)
        {
            MinPoint = new Point3d(e.MinPoint);
            MaxPoint = new Point3d(e.MaxPoint);
        }

        /// <summary>
        /// Append widens all three axes together and Clear resets them together, so the x axis
        /// alone tells an empty box from a filled one.
        /// </summary>
        public bool Valid { get { return MinPoint.x <= MaxPoint.x; } }

        public double DX { get { return MaxPoint.x - MinPoint.x; } }
        public double DY { get { return MaxPoint.y - MinPoint.y; } }
        public double DZ { get { return MaxPoint.z - MinPoint.z; } }

        public double Diagonal { get { return MinPoint.Distance(MaxPoint); } }

        public double ZMin { get { return MinPoint.z; } }
        public double ZMax { get { return MaxPoint.z; } }

        /// <summary>The twelve edges of the box.</summary>
        public List<Line3d> Edges
        {
            get
            {
                List<Point3d> p = Points;
                List<Line3d> res = new List<Line3d>();
                // Points lists the bottom face as indices 0 to 3 and the top face as 4 to 7, with
                // index i under index 4+i. Each pass adds one bottom edge, one top edge and one
                // vertical edge, which gives 12 lines over the four passes.
                for (int i = 0; i < 4; i++)
                {
                    res.Add(new Line3d(p[i], p[(i + 1) % 4]));
                    res.Add(new Line3d(p[4 + i], p[4 + (i + 1) % 4]));
                    res.Add(new Line3d(p[i], p[4 + i]));
                }
                return res;
            }
        }

        /// <summary>
        /// On an empty box DX is double.MinValue minus double.MaxValue, which overflows to negative
        /// infinity, so Volume checks Valid first.
        /// </summary>
        public double Volume { get { return Valid ? DX * DY * DZ : 0; } }

        /// <summary>Bottom face (min Z) counter-clockwise from MinPoint, then the top face in the same order.</summary>
        public List<Point3d> Points
        {
            get
            {
                Point3d a = MinPoint, b = MaxPoint;
                return new List<Point3d> { new Point3d(a.x, a.y, a.z), new Point3d(b.x, a.y, a.z), new Point3d(b.x, b.y, a.z), new Point3d(a.x, b.y, a.z),
                    new Point3d(a.x, a.y, b.z), new Point3d(b.x, a.y, b.z), new Point3d(b.x, b.y, b.z), new Point3d(a.x, b.y, b.z) };
            }
        }

        public void Translate(double dx, double dy, double dz)
        {
            // Skipping an empty box keeps the sentinels in place, so a later Append still sets
            // both corners.
            if (!Valid)
                return;
            MinPoint.x += dx; MinPoint.y += dy; MinPoint.z += dz;
            MaxPoint.x += dx; MaxPoint.y += dy; MaxPoint.z += dz;
        }

        public void Clear()
        {
            MinPoint = new Point3d(double.MaxValue, double.MaxValue, double.MaxValue);
            MaxPoint = new Point3d(double.MinValue, double.MinValue, double.MinValue);
        }

        /// <summary>The common part; empty when the boxes do not overlap.</summary>
        public Extents3d GetOverlap(Extents3d e)
        {
            Extents3d r = new Extents3d();
            // Overlaps counts touching boxes, so boxes spanning 0..2 and 2..4 in x yield a flat
            // box from 2 to 2 that is still Valid.
            if (Valid && e.Valid && Overlaps(e))
            {
                r.Append(Math.Max(MinPoint.x, e.MinPoint.x), Math.Max(MinPoint.y, e.MinPoint.y), Math.Max(MinPoint.z, e.MinPoint.z));
                r.Append(Math.Min(MaxPoint.x, e.MaxPoint.x), Math.Min(MaxPoint.y, e.MaxPoint.y), Math.Min(MaxPoint.z, e.MaxPoint.z));
            }
            return r;
        }

        public Point3d Center
        {
            get { return new Point3d((MinPoint.x + MaxPoint.x) / 2, (MinPoint.y + MaxPoint.y) / 2, (MinPoint.z + MaxPoint.z) / 2); }
        }

        /// <summary>
        /// Returns this box itself, not a copy, so a caller that changes the result changes this
        /// box.
        /// </summary>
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

        /// <summary>
        /// Appending an empty box's corners would push MaxPoint up to double.MaxValue and MinPoint
        /// down to double.MinValue, so empty input is ignored.
        /// </summary>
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
            // A negative d shrinks the box; once -d exceeds half of DX, MinPoint.x passes
            // MaxPoint.x and Valid reads false.
            if (!Valid)
                return;
            MinPoint.x -= d; MinPoint.y -= d; MinPoint.z -= d;
            MaxPoint.x += d; MaxPoint.y += d; MaxPoint.z += d;
        }

        /// <summary>True when the boxes share any point (touching counts).</summary>
        public bool Overlaps(Extents3d e)
        {
            // Overlaps does not test Valid. An empty box usually fails here because its MinPoint
            // sits at double.MaxValue.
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
