using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A polyline of points in space, open or Closed. Parameters run 0 at the start to 1 at the end
    /// by length along the poly (the closing edge included when Closed).
    /// </summary>
    public class Poly3d : IEnumerable<Line3d>
    {
        public List<Point3d> Points = new List<Point3d>();
        public bool Closed;

        public Poly3d() { }

        public Poly3d(Point3d[] pts)
        {
            foreach (Point3d p in pts)
                Points.Add(new Point3d(p));
        }

        public Poly3d(List<Point3d> pts)
            : this(pts.ToArray())
        {
        }

        public Poly3d(Poly3d p)
            : this(p.Points.ToArray())
        {
            Closed = p.Closed;
        }

        /// <summary>
        /// The index wraps round as Poly2d's: -1 is the last node, NodeCount the first.
        /// </summary>
        public Point3d this[int i] { get { return Points[Wrap(i)]; } set { Points[Wrap(i)] = value; } }

        private int Wrap(int i)
        {
            return Points.Count > 0 ? Calc.Mod(i, Points.Count) : i;
        }

        public int NodeCount { get { return Points.Count; } }

        public int EdgeCount { get { return Points.Count < 2 ? 0 : (Closed ? Points.Count : Points.Count - 1); } }

        public Point3d Start { get { return Points[0]; } }

        public Point3d End { get { return Points[Points.Count - 1]; } }

        public void Add(Point3d p)
        {
            Points.Add(p);
        }

        public void Add(double x, double y, double z)
        {
            Points.Add(new Point3d(x, y, z));
        }

        /// <summary>Appends the line, its start only when the poly does not already end there.</summary>
        public void Add(Line3d l)
        {
            if (Points.Count == 0 || End.Distance(l.Start) > 1e-9)
                Points.Add(new Point3d(l.Start));
            Points.Add(new Point3d(l.End));
        }

        /// <summary>Appends the points of p (back to front when reversed), skipping a first one equal to the end.</summary>
        public void Add(Poly3d p, bool reversed)
        {
            List<Point3d> pts = new List<Point3d>(p.Points);
            if (reversed)
                pts.Reverse();
            foreach (Point3d pt in pts)
                if (Points.Count == 0 || End.Distance(pt) > 1e-9)
                    Points.Add(new Point3d(pt));
        }

        public Line3d Segment(int i)
        {
            return new Line3d(Points[i], Points[(i + 1) % Points.Count]);
        }

        /// <summary>The edges in order.</summary>
        public IEnumerator<Line3d> GetEnumerator()
        {
            for (int i = 0; i < EdgeCount; i++)
                yield return Segment(i);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public double Length
        {
            get
            {
                double l = 0;
                for (int i = 0; i < EdgeCount; i++)
                    l += Segment(i).Length;
                return l;
            }
        }

        /// <summary>The point at parameter t (0..1 by length).</summary>
        public Point3d Eval(double t)
        {
            double total = Length, want = t * total;
            for (int i = 0; i < EdgeCount; i++)
            {
                Line3d s = Segment(i);
                double l = s.Length;
                if (want <= l || i == EdgeCount - 1)
                    return s.Eval(l == 0 ? 0 : want / l);
                want -= l;
            }
            return new Point3d(Points[0]);
        }

        /// <summary>Unit direction of the edge at parameter t.</summary>
        public Vector3d Tangent(double t)
        {
            double total = Length, want = t * total;
            for (int i = 0; i < EdgeCount; i++)
            {
                Line3d s = Segment(i);
                if (want <= s.Length || i == EdgeCount - 1)
                    return s.DirectionNormalized;
                want -= s.Length;
            }
            return new Vector3d();
        }

        /// <summary>Parameter of the point's projection on the closest edge.</summary>
        public double Param(Point3d p)
        {
            double total = Length, run = 0, best = double.MaxValue, res = 0;
            for (int i = 0; i < EdgeCount; i++)
            {
                Line3d s = Segment(i);
                Point3d c = s.ClosestPoint(p);
                double d = c.SquaredDistance(p);
                if (d < best)
                {
                    best = d;
                    res = run + s.Start.Distance(c);
                }
                run += s.Length;
            }
            return total == 0 ? 0 : res / total;
        }

        public Point3d ClosestPoint(Point3d p)
        {
            Point3d best = null;
            for (int i = 0; i < EdgeCount; i++)
            {
                Point3d c = Segment(i).ClosestPoint(p);
                if (best == null || c.SquaredDistance(p) < best.SquaredDistance(p))
                    best = c;
            }
            return best ?? new Point3d(Points[0]);
        }

        /// <summary>The open piece from parameter start, length (as a parameter) long; clipped to 0..1.</summary>
        public Poly3d SubPoly(double start, double length)
        {
            double t1 = Math.Max(0, start), t2 = Math.Min(1, start + length);
            Poly3d res = new Poly3d();
            double total = Length, run = 0;
            res.Add(Eval(t1));
            for (int i = 0; i < EdgeCount; i++)
            {
                run += Segment(i).Length;
                double t = total == 0 ? 0 : run / total;
                if (t > t1 && t < t2)
                    res.Add(new Point3d(Segment(i).End));
            }
            res.Add(Eval(t2));
            return res;
        }

        /// <summary>Drops points closer than tol to the previous one.</summary>
        public void Clean(double tol)
        {
            for (int i = Points.Count - 1; i > 0; i--)
                if (Points[i].Distance(Points[i - 1]) < tol)
                    Points.RemoveAt(i);
            if (Closed && Points.Count > 1 && End.Distance(Start) < tol)
                Points.RemoveAt(Points.Count - 1);
        }

        /// <summary>When the ends meet within tol the last point is dropped and the poly closed.</summary>
        public void TryClose(double tol)
        {
            if (Points.Count > 2 && End.Distance(Start) <= tol)
            {
                Points.RemoveAt(Points.Count - 1);
                Closed = true;
            }
        }

        public void Reverse()
        {
            Points.Reverse();
        }

        public void Transform(Matrix3d m)
        {
            foreach (Point3d p in Points)
                p.Transform(m);
        }

        /// <summary>Newell normal of the loop (not normalized); zero for a degenerate poly.</summary>
        private Vector3d NewellNormal()
        {
            Vector3d n = new Vector3d();
            for (int i = 0; i < Points.Count; i++)
            {
                Point3d a = Points[i], b = Points[(i + 1) % Points.Count];
                n.x += (a.y - b.y) * (a.z + b.z);
                n.y += (a.z - b.z) * (a.x + b.x);
                n.z += (a.x - b.x) * (a.y + b.y);
            }
            return n;
        }

        public bool HasValidPlane()
        {
            return Points.Count >= 3 && NewellNormal().Length > 1e-12;
        }

        /// <summary>The plane through the first point with the loop's (Newell) normal.</summary>
        public Plane3d Plane { get { return new Plane3d(Points[0], NewellNormal()); } }

        /// <summary>The poly seen from above (Z dropped).</summary>
        public Poly2d ToPoly2d()
        {
            Poly2d p = new Poly2d();
            foreach (Point3d pt in Points)
                p.Add(pt.x, pt.y);
            p.Closed = Closed;
            return p;
        }

        /// <summary>Writes the poly as an AutoCAD 3DPOLY in the given colour.</summary>
        public void WriteAutoCadScript(StreamWriter sw, int color)
        {
            sw.WriteLine("_.COLOR " + color);
            string s = "_.3DPOLY";
            foreach (Point3d p in Points)
                s += " " + Line3d.Coord(p);
            sw.WriteLine(s + (Closed ? " _C" : " "));
        }
    }
}
