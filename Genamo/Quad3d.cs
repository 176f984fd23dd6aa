using System.IO;

namespace DALVEREX.Genamo
{
    /// <summary>Four corners in order, 0-1-2-3 around the face.</summary>
    public class Quad3d
    {
        private Point3d[] pts = new Point3d[4];

        /// <summary>Free slot for caller data.</summary>
        public object Tag;

        public Quad3d(Point3d p0, Point3d p1, Point3d p2, Point3d p3)
        {
            pts[0] = new Point3d(p0); pts[1] = new Point3d(p1); pts[2] = new Point3d(p2); pts[3] = new Point3d(p3);
        }

        public Quad3d(Quad3d q)
            : this(q.pts[0], q.pts[1], q.pts[2], q.pts[3])
        {
            Tag = q.Tag;
        }

        public Point3d this[int i] { get { return pts[i]; } set { pts[i] = value; } }

        /// <summary>The four corners themselves (moving one moves the quad's corner).</summary>
        public Point3d[] Points { get { return pts; } }

        public Point3d Point(int i)
        {
            return pts[i];
        }

        /// <summary>The edge from corner i to the next one.</summary>
        public Line3d GetEdge(int i)
        {
            return new Line3d(pts[i], pts[(i + 1) % 4]);
        }

        /// <summary>Unit normal from the diagonals (right-hand rule over the corner order).</summary>
        public Vector3d Normal { get { return (pts[2] - pts[0]).Cross(pts[3] - pts[1]).GetNormalized(); } }

        /// <summary>Unit normal of the bilinear surface at (u,v), u along 0-1, v along 0-3.</summary>
        public Vector3d GetNormal(double u, double v)
        {
            Vector3d du = (pts[1] - pts[0]) * (1 - v) + (pts[2] - pts[3]) * v;
            Vector3d dv = (pts[3] - pts[0]) * (1 - u) + (pts[2] - pts[1]) * u;
            return du.Cross(dv).GetNormalized();
        }

        public double Area
        {
            get { return ((pts[1] - pts[0]).Cross(pts[2] - pts[0]).Length + (pts[2] - pts[0]).Cross(pts[3] - pts[0]).Length) / 2; }
        }

        public Extents3d Extents3
        {
            get
            {
                Extents3d e = new Extents3d();
                foreach (Point3d p in pts)
                    e.Append(p);
                return e;
            }
        }

        public void Transform(Matrix3d m)
        {
            foreach (Point3d p in pts)
                p.Transform(m);
        }

        /// <summary>
        /// Distance from p to the quad (its two triangles 0-1-2 and 0-2-3); np gets the closest
        /// point and edge the index of the closest edge.
        /// </summary>
        public double Distance2(Point3d p, out Point3d np, out int edge)
        {
            Point3d a = new Triangle3d(pts[0], pts[1], pts[2]).ClosestPoint(p);
            Point3d b = new Triangle3d(pts[0], pts[2], pts[3]).ClosestPoint(p);
            np = a.SquaredDistance(p) <= b.SquaredDistance(p) ? a : b;
            edge = 0;
            double best = double.MaxValue;
            for (int i = 0; i < 4; i++)
            {
                double d = GetEdge(i).Distance(p);
                if (d < best)
                {
                    best = d;
                    edge = i;
                }
            }
            return np.Distance(p);
        }

        /// <summary>The closest point of the quad.</summary>
        public Point3d ClosetPoint(Point3d p)
        {
            Point3d np;
            int edge;
            Distance2(p, out np, out edge);
            return np;
        }

        /// <summary>Distance from p to the quad when p lies straight above or below it, else -1.</summary>
        public double DistanceSpecial(Point3d p)
        {
            foreach (Triangle3d t in new[] { new Triangle3d(pts[0], pts[1], pts[2]), new Triangle3d(pts[0], pts[2], pts[3]) })
            {
                Plane3d pl = t.Plane;
                Point3d q = pl.ClosestPoint(p);
                if (t.ClosestPoint(q).Distance(q) < 1e-9)
                    return q.Distance(p);
            }
            return -1;
        }

        /// <summary>Writes the quad as an AutoCAD 3DFACE in the given colour.</summary>
        public void WriteAutoCADScript(StreamWriter sw, int color)
        {
            sw.WriteLine("_.COLOR " + color);
            sw.WriteLine("_.3DFACE " + Line3d.Coord(pts[0]) + " " + Line3d.Coord(pts[1]) + " " + Line3d.Coord(pts[2]) + " " + Line3d.Coord(pts[3]) + " ");
        }
    }
}
