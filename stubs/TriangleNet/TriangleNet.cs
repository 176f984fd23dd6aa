// A stand-in for the Triangle.NET library (TriangleNet.Meshing.GenericMesher), which is not
// served here. It triangulates a polygon with holes by ear clipping: each hole is joined to
// its outer ring by a bridge, then ears are cut from the single ring.
using System;
using System.Collections.Generic;
using TriangleNet.Geometry;

namespace TriangleNet.Meshing
{
    public class GenericMesher
    {
        /// <summary>
        /// The Delaunay triangulation of the points (Bowyer-Watson): triangles covering their
        /// convex hull, no point inside any triangle's circumcircle.
        /// </summary>
        public IMesh Triangulate(IList<Vertex> points)
        {
            Mesh mesh = new Mesh();
            if (points.Count < 3)
                return mesh;
            double minx = double.MaxValue, miny = double.MaxValue, maxx = double.MinValue, maxy = double.MinValue;
            foreach (Vertex v in points)
            {
                minx = Math.Min(minx, v.X); miny = Math.Min(miny, v.Y);
                maxx = Math.Max(maxx, v.X); maxy = Math.Max(maxy, v.Y);
            }
            double d = Math.Max(maxx - minx, maxy - miny) * 20 + 1, cx = (minx + maxx) / 2, cy = (miny + maxy) / 2;
            Vertex s1 = new Vertex(cx - d, cy - d), s2 = new Vertex(cx + d, cy - d), s3 = new Vertex(cx, cy + d);
            List<Vertex[]> tris = new List<Vertex[]> { new[] { s1, s2, s3 } };
            foreach (Vertex p in points)
            {
                List<Vertex[]> bad = tris.FindAll(t => InCircle(t, p));
                List<Vertex[]> edges = new List<Vertex[]>();
                foreach (Vertex[] t in bad)
                    for (int i = 0; i < 3; i++)
                    {
                        Vertex a = t[i], b = t[(i + 1) % 3];
                        int shared = bad.FindAll(u => u != t && Contains(u, a) && Contains(u, b)).Count;
                        if (shared == 0)
                            edges.Add(new[] { a, b });
                    }
                tris.RemoveAll(t => bad.Contains(t));
                foreach (Vertex[] e in edges)
                    tris.Add(new[] { e[0], e[1], p });
            }
            foreach (Vertex[] t in tris)
                if (!Contains(t, s1) && !Contains(t, s2) && !Contains(t, s3))
                    mesh.Triangles.Add(new Topology.Triangle(t[0], t[1], t[2]));
            return mesh;
        }

        static bool Contains(Vertex[] t, Vertex v)
        {
            return t[0] == v || t[1] == v || t[2] == v;
        }

        static bool InCircle(Vertex[] t, Vertex p)
        {
            Vertex a = t[0], b = t[1], c = t[2];
            double ax = a.X - p.X, ay = a.Y - p.Y, bx = b.X - p.X, by = b.Y - p.Y, cx = c.X - p.X, cy = c.Y - p.Y;
            double det = (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay);
            double orient = (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
            return orient > 0 ? det > 0 : det < 0;
        }

        /// <summary>
        /// Triangle.NET meshes a polygon into a constrained Delaunay triangulation; this stub cuts
        /// its triangles by ear clipping instead. They cover the same region, bounded by the
        /// contours and without the holes, but they are not Delaunay, so their shapes and count can
        /// differ from the library's.
        /// </summary>
        public IMesh Triangulate(IPolygon input)
        {
            Polygon poly = (Polygon)input;
            Mesh mesh = new Mesh();
            foreach (Contour outer in poly.Outer)
            {
                List<Vertex> ring = Oriented(outer.Points, true);
                // Holes inside this ring, rightmost first, as the bridging needs.
                List<List<Vertex>> holes = new List<List<Vertex>>();
                foreach (Contour h in poly.Holes)
                    if (h.Points.Count >= 3 && Inside(ring, h.Points[0]))
                        holes.Add(Oriented(h.Points, false));
                holes.Sort((a, b) => MaxX(b).CompareTo(MaxX(a)));
                foreach (List<Vertex> hole in holes)
                    ring = Bridge(ring, hole);
                EarClip(ring, mesh);
            }
            return mesh;
        }

        static double Area(List<Vertex> r)
        {
            double a = 0;
            for (int i = 0, j = r.Count - 1; i < r.Count; j = i++)
                a += (r[j].X - r[i].X) * (r[j].Y + r[i].Y);
            return a / 2;
        }

        static List<Vertex> Oriented(List<Vertex> pts, bool ccw)
        {
            List<Vertex> r = new List<Vertex>(pts);
            if (r.Count > 1 && r[0].X == r[r.Count - 1].X && r[0].Y == r[r.Count - 1].Y)
                r.RemoveAt(r.Count - 1);
            if ((Area(r) > 0) != ccw)
                r.Reverse();
            return r;
        }

        static double MaxX(List<Vertex> r)
        {
            double m = double.MinValue;
            foreach (Vertex v in r) m = Math.Max(m, v.X);
            return m;
        }

        static bool Inside(List<Vertex> r, Vertex p)
        {
            bool c = false;
            for (int i = 0, j = r.Count - 1; i < r.Count; j = i++)
                if ((r[i].Y > p.Y) != (r[j].Y > p.Y) &&
                    p.X < (r[j].X - r[i].X) * (p.Y - r[i].Y) / (r[j].Y - r[i].Y) + r[i].X)
                    c = !c;
            return c;
        }

        static double Cross(Vertex a, Vertex b, Vertex c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }

        static bool SegmentsCross(Vertex a, Vertex b, Vertex c, Vertex d)
        {
            double d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        /// <summary>
        /// Joins the hole to the ring at the hole's rightmost vertex and the nearest ring vertex
        /// that can be seen from it without crossing an edge.
        /// </summary>
        static List<Vertex> Bridge(List<Vertex> ring, List<Vertex> hole)
        {
            int hi = 0;
            for (int i = 1; i < hole.Count; i++)
                if (hole[i].X > hole[hi].X) hi = i;
            Vertex h = hole[hi];
            int best = -1;
            double bestd = double.MaxValue;
            for (int i = 0; i < ring.Count; i++)
            {
                double dx = ring[i].X - h.X, dy = ring[i].Y - h.Y, d = dx * dx + dy * dy;
                if (d >= bestd || !Visible(ring, hole, h, ring[i]) ||
                    !LocallyInside(ring[(i + ring.Count - 1) % ring.Count], ring[i], ring[(i + 1) % ring.Count], h))
                    continue;
                best = i;
                bestd = d;
            }
            if (best < 0)
                best = 0;
            List<Vertex> r = new List<Vertex>();
            for (int i = 0; i <= best; i++) r.Add(ring[i]);
            for (int k = 0; k <= hole.Count; k++) r.Add(hole[(hi + k) % hole.Count]);
            r.Add(ring[best]);
            for (int i = best + 1; i < ring.Count; i++) r.Add(ring[i]);
            return r;
        }

        /// <summary>
        /// Whether h lies in the ring's interior angle at v (prev p, next n), so a bridge from v
        /// to h starts inside the ring; this picks the right copy of a vertex already bridged.
        /// </summary>
        static bool LocallyInside(Vertex p, Vertex v, Vertex n, Vertex h)
        {
            if (Cross(p, v, n) > 0)
                return Cross(p, v, h) > 0 && Cross(v, n, h) > 0;
            return Cross(p, v, h) > 0 || Cross(v, n, h) > 0;
        }

        static bool Visible(List<Vertex> ring, List<Vertex> hole, Vertex a, Vertex b)
        {
            foreach (List<Vertex> r in new[] { ring, hole })
                for (int i = 0, j = r.Count - 1; i < r.Count; j = i++)
                    if (SegmentsCross(a, b, r[j], r[i]))
                        return false;
            return true;
        }

        static bool PointInTriangle(Vertex p, Vertex a, Vertex b, Vertex c)
        {
            return Cross(a, b, p) > 0 && Cross(b, c, p) > 0 && Cross(c, a, p) > 0;
        }

        static void EarClip(List<Vertex> ring, Mesh mesh)
        {
            List<Vertex> r = new List<Vertex>(ring);
            int guard = 0;
            while (r.Count > 3 && guard < r.Count * r.Count + 10)
            {
                guard++;
                bool cut = false;
                for (int i = 0; i < r.Count; i++)
                {
                    Vertex a = r[(i + r.Count - 1) % r.Count], b = r[i], c = r[(i + 1) % r.Count];
                    if (Cross(a, b, c) <= 0)
                        continue;
                    bool empty = true;
                    foreach (Vertex p in r)
                        if (p != a && p != b && p != c && !(p.X == b.X && p.Y == b.Y) && PointInTriangle(p, a, b, c)
                            && !(p.X == a.X && p.Y == a.Y) && !(p.X == c.X && p.Y == c.Y))
                        {
                            empty = false;
                            break;
                        }
                    if (!empty)
                        continue;
                    mesh.Triangles.Add(new Topology.Triangle(a, b, c));
                    r.RemoveAt(i);
                    cut = true;
                    break;
                }
                if (!cut)
                {
                    // Only degenerate (collinear) corners are left: drop one and go on.
                    r.RemoveAt(0);
                }
            }
            if (r.Count == 3 && Cross(r[0], r[1], r[2]) > 0)
                mesh.Triangles.Add(new Topology.Triangle(r[0], r[1], r[2]));
        }
    }
}

// A stand-in for the Triangle.NET library (TriangleNet.Geometry), which is not served here:
// only the members the project calls.
namespace TriangleNet.Geometry
{
    public class Vertex
    {
        public double X, Y;

        public Vertex(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>A closed ring of vertices.</summary>
    public class Contour
    {
        public List<Vertex> Points;

        public Contour(IEnumerable<Vertex> points)
        {
            Points = new List<Vertex>(points);
        }
    }

    public interface IPolygon
    {
    }

    /// <summary>Outer rings and holes; Add(contour, true) adds a hole.</summary>
    public class Polygon : IPolygon
    {
        internal readonly List<Contour> Outer = new List<Contour>();
        internal readonly List<Contour> Holes = new List<Contour>();

        public void Add(Contour contour, bool hole)
        {
            (hole ? Holes : Outer).Add(contour);
        }
    }
}

// A stand-in for the Triangle.NET library (TriangleNet.Mesh, TriangleNet.Topology), which is
// not served here: only the members the project calls.
namespace TriangleNet.Topology
{
    public class Triangle
    {
        private readonly Vertex[] v;

        public Triangle(Vertex a, Vertex b, Vertex c)
        {
            v = new[] { a, b, c };
        }

        public Vertex GetVertex(int index)
        {
            return v[index];
        }
    }
}

namespace TriangleNet.Meshing
{
    public interface IMesh
    {
    }
}

namespace TriangleNet
{
    public class Mesh : Meshing.IMesh
    {
        public readonly List<Topology.Triangle> Triangles = new List<Topology.Triangle>();
    }
}
