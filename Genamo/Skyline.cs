using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// The skyline of a set of segments: the outline seen from far away in one direction (up,
    /// +y, turned clockwise by angle: angle 0 gives the highest y over x, pi/2 the highest x over
    /// y). Compute gives it as an open polyline across the whole covered span.
    /// </summary>
    public class Skyline
    {
        readonly double angle;
        // Pieces of the envelope in the turned frame as {x0, x1, y0, y1}: x0 < x1, sorted by x, not overlapping.
        readonly List<double[]> pieces = new List<double[]>();

        public Skyline(double angle)
        {
            this.angle = angle;
        }

        void Turn(double x, double y, out double u, out double v)
        {
            double c = Math.Cos(angle), sn = Math.Sin(angle);
            u = x * c - y * sn;
            v = x * sn + y * c;
        }

        public void Add(Line2d l)
        {
            Add(l.Start.x, l.Start.y, l.End.x, l.End.y);
        }

        public void Add(Poly2d p)
        {
            int n = p.Points.Count;
            for (int i = 0; i + 1 < n; i++)
                Add(p.Points[i].x, p.Points[i].y, p.Points[i + 1].x, p.Points[i + 1].y);
            if (p.Closed && n > 2)
                Add(p.Points[n - 1].x, p.Points[n - 1].y, p.Points[0].x, p.Points[0].y);
        }

        void Add(double x1, double y1, double x2, double y2)
        {
            Turn(x1, y1, out double a, out double ay);
            Turn(x2, y2, out double b, out double by);
            if (b < a)
            {
                double t = a; a = b; b = t;
                t = ay; ay = by; by = t;
            }
            if (b - a < 1e-12)
                return;
            Func<double, double> seg = x => ay + (by - ay) * (x - a) / (b - a);
            List<double[]> res = new List<double[]>();
            List<double> cuts = new List<double> { a, b };
            foreach (double[] pc in pieces)
            {
                if (pc[1] <= a || pc[0] >= b)
                {
                    res.Add(pc);
                    continue;
                }
                // The parts of the piece outside [a, b] stay as they are.
                if (pc[0] < a)
                    res.Add(new double[] { pc[0], a, pc[2], At(pc, a) });
                if (pc[1] > b)
                    res.Add(new double[] { b, pc[1], At(pc, b), pc[3] });
                if (pc[0] > a) cuts.Add(pc[0]);
                if (pc[1] < b) cuts.Add(pc[1]);
            }
            cuts.Sort();
            for (int i = 0; i + 1 < cuts.Count; i++)
            {
                double u = cuts[i], w = cuts[i + 1];
                if (w - u < 1e-12)
                    continue;
                double[] old = pieces.Find(pc => pc[0] <= u + 1e-12 && pc[1] >= w - 1e-12);
                double su = seg(u), sw = seg(w);
                if (old == null)
                {
                    res.Add(new double[] { u, w, su, sw });
                    continue;
                }
                double ou = At(old, u), ow = At(old, w);
                double du = su - ou, dw = sw - ow;
                if (du >= 0 && dw >= 0)
                    res.Add(new double[] { u, w, su, sw });
                else if (du <= 0 && dw <= 0)
                    res.Add(new double[] { u, w, ou, ow });
                else
                {
                    // The two cross inside: each is the higher on its own side.
                    double xm = u + (w - u) * du / (du - dw);
                    double ym = seg(xm);
                    res.Add(du > 0 ? new double[] { u, xm, su, ym } : new double[] { u, xm, ou, ym });
                    res.Add(dw > 0 ? new double[] { xm, w, ym, sw } : new double[] { xm, w, ym, ow });
                }
            }
            res.Sort((p1, p2) => p1[0].CompareTo(p2[0]));
            pieces.Clear();
            pieces.AddRange(res);
        }

        static double At(double[] pc, double x)
        {
            return pc[1] - pc[0] < 1e-12 ? pc[2] : pc[2] + (pc[3] - pc[2]) * (x - pc[0]) / (pc[1] - pc[0]);
        }

        /// <summary>
        /// The outline from its one end to the other (empty when nothing was added).
        /// </summary>
        public Poly2d Compute()
        {
            Poly2d res = new Poly2d();
            double c = Math.Cos(-angle), sn = Math.Sin(-angle);
            Action<double, double> add = (u, v) =>
            {
                double x = u * c - v * sn, y = u * sn + v * c;
                if (res.Points.Count > 0)
                {
                    PolyPoint2d last = res.Points[res.Points.Count - 1];
                    if (Math.Abs(last.x - x) < 1e-9 && Math.Abs(last.y - y) < 1e-9)
                        return;
                }
                res.Add(x, y);
            };
            foreach (double[] pc in pieces)
            {
                add(pc[0], pc[2]);
                add(pc[1], pc[3]);
            }
            return res;
        }
    }
}
