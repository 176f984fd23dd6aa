/*
 * Answers how far one rigid part can slide in a given direction before it touches any other part,
 * and keeps a uniform grid index for quick box queries over polygons. Bumping owns the parts; each
 * BumpPart keeps its edges in their first coordinates and builds up later moves in a matrix. Bump
 * moves every relevant edge into a frame where the motion runs along +x and cuts arcs into
 * y-monotone pieces as BumpEdges. It then pairs the moving part's edges with the other parts'
 * edges, and BumpRight returns the free distance for each pair. The smallest distance wins,
 * together with the contact tangent.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
    /// <summary>
    /// Uniform grid over a fixed box with xcnt by ycnt cells; each cell lists the polygons whose
    /// extents reach into it, so one polygon can sit in many cells.
    /// </summary>
    public class AccelerationGrid
    {
        /// <summary>
        /// Builds new cell lists holding the same entries as g, so adding to one grid later does
        /// not change the other's cells.
        /// </summary>
        public AccelerationGrid(AccelerationGrid g)
        {
            this.box = g.box;
            this.xcnt = g.xcnt;
            this.ycnt = g.ycnt;
            this.grid = new List<ExactPoly>[xcnt, ycnt];
            for (int i = 0; i < xcnt; i++)
            {
                for (int j = 0; j < ycnt; j++)
                {
                    this.grid[i, j] = new List<ExactPoly>(g.grid[i, j]);
                }
            }

        }
        public AccelerationGrid(Extents2d box, int xcnt, int ycnt)
        {
            this.box = box;
            this.xcnt = xcnt;
            this.ycnt = ycnt;
            this.grid = new List<ExactPoly>[xcnt, ycnt];
            for (int i = 0; i < xcnt; i++)
            {
                for (int j = 0; j < ycnt; j++)
                {
                    this.grid[i, j] = new List<ExactPoly>();
                }
            }

        }

        /// <summary>
        /// Turns the polygon's extents into cell indices by scaling along the box, for example box
        /// Left 0, Width 100, xcnt 10 and extents 25..47 give columns 2..4; out-of-box parts are
        /// clamped into the border cells.
        /// </summary>
        public void Add(ExactPoly pl)
        {
            int left = (int)((pl.Extents.Left - this.box.Left) / this.box.Width * xcnt);
            int right = (int)((pl.Extents.Right - this.box.Left) / this.box.Width * xcnt);
            int bottom = (int)((pl.Extents.Bottom - this.box.Bottom) / this.box.Height * ycnt);
            int top = (int)((pl.Extents.Top - this.box.Bottom) / this.box.Height * ycnt);
            int li = Calc.Clamp(left, 0, xcnt - 1);
            int ri = Calc.Clamp(right, 0, xcnt - 1);
            int bi = Calc.Clamp(bottom, 0, ycnt - 1);
            int ti = Calc.Clamp(top, 0, ycnt - 1);
            for (int i = li; i <= ri; i++)
            {
                for (int j = bi; j <= ti; j++)
                {
                    this.grid[i, j].Add(pl);
                }
            }
        }

        /// <summary>
        /// Visits only the cells that bb covers and keeps the polygons whose own extents overlap
        /// bb, since a cell hit alone can be a false match.
        /// </summary>
        public List<ExactPoly> Collect(Extents2d bb)
        {
            int left = (int)((bb.Left - this.box.Left) / this.box.Width * xcnt);
            int right = (int)((bb.Right - this.box.Left) / this.box.Width * xcnt);
            int bottom = (int)((bb.Bottom - this.box.Bottom) / this.box.Height * ycnt);
            int top = (int)((bb.Top - this.box.Bottom) / this.box.Height * ycnt);
            int li = Calc.Clamp(left, 0, xcnt - 1);
            int ri = Calc.Clamp(right, 0, xcnt - 1);
            int bi = Calc.Clamp(bottom, 0, ycnt - 1);
            int ti = Calc.Clamp(top, 0, ycnt - 1);
            // A polygon stored in several visited cells would show up more than once, so the set
            // removes duplicates before the list is built.
            Set<ExactPoly> res = new Set<ExactPoly>();
            for (int i = li; i <= ri; i++)
            {
                for (int j = bi; j <= ti; j++)
                {
                    foreach (ExactPoly pl in this.grid[i, j])
                    {
                        if (bb.Overlaps(pl.Extents))
                            res.Add(pl);
                    }
                }
            }
            List<ExactPoly> resL = new List<ExactPoly>();
            foreach (ExactPoly pl in res)
            {
                resL.Add(pl);
            }
            return resL;
        }

        /// <summary>
        /// Returns every stored polygon once, however many cells it covers.
        /// </summary>
        public List<ExactPoly> CollectAll()
        {
            Set<ExactPoly> res = new Set<ExactPoly>();
            for (int i = 0; i < xcnt; i++)
            {
                for (int j = 0; j < ycnt; j++)
                {
                    foreach (ExactPoly pl in this.grid[i, j])
                    {
                        res.Add(pl);
                    }
                }
            }
            List<ExactPoly> resL = new List<ExactPoly>();
            foreach (ExactPoly pl in res)
            {
                resL.Add(pl);
            }
            return resL;
        }

        /// <summary>
        /// grid[i, j] is column i counted from box.Left and row j counted from box.Bottom.
        /// </summary>
        List<ExactPoly>[,] grid;

        Extents2d box;
        int xcnt;
        int ycnt;
    }

    /// <summary>
    /// One y-monotone line or arc piece, so GetX gives one x for each y in its range; it is used in
    /// a frame where the motion runs along +x.
    /// </summary>
    public class BumpEdge
    {
        public Point2d p1;
        public Point2d p2;
        public Point2d c;
        public double r;
        public Direction dir;
        public Extents2d box;
        public bool line;
        /// <summary>
        /// Which side of the center the arc piece lies on; GetX uses it to pick the left or right
        /// half of the circle.
        /// </summary>
        public bool bulge_left;
        /// <summary>
        /// True when the piece runs downward (start above end); it stays false for pieces whose
        /// ends have equal y.
        /// </summary>
        public bool left;
        /// <summary>
        /// Direction of a straight piece from p1 to p2; it is used as the contact tangent.
        /// </summary>
        public double angle;

        public BumpEdge(Arc2d a)
        {
            this.p1 = new Point2d(a.Start);
            this.p2 = new Point2d(a.End);
            this.c = a.Center;
            this.r = a.Radius;
            this.dir = a.Direction;
            this.box = a.Extents;
            this.line = a.Linear;
            if (line)
            {
                this.angle = p1.Angle(p2);
            }

            this.bulge_left = a.SideYMonotone() == Side.Left;

            if (!Calc.Equals(p1.y, p2.y))
            {
                this.left = p1.Y > p2.Y;
            }
        }


        // elmozgatom 'e'-t, hogy ne utkozzon 'this'-vel, finom, ne ugorjon
        // p2 - p1  (p1 a kezdopont , ez a p2 a vegpont )
        // e.p1 - e.p2

        public double BumpRight(BumpEdge e, double maxt, ref double tangent)
        {

            // Works out how far 'this' can move in +x before it hits e, capped at maxt. 'this'
            // runs upward from p1 to p2 and e runs downward, so their shared y band lies between
            // the higher bottom and the lower top. The nearest gap is checked first at both ends
            // of that band, then at one interior tangency point. Gaps just under zero (within eps)
            // count as touching; larger negative gaps are ignored.
            double eps = 1e-6;
            double t = maxt;
            double g = 0.0;
            double tg = 0.0;

            // Bottom of the shared band: if this starts higher, measure from p1 to e at that y,
            // else from this to e's lowest point e.p2. Example: this (0,0)-(0,10), e (5,12)-(5,-2)
            // gives ex 5 and gap 5.
            if (p1.y >= e.p2.y)
            {
                double ex = e.GetX(p1.y);
                g = ex - p1.x;
                tg = e.Tangent(ex, p1.y);
            }
            else
            {
                double ex = GetX(e.p2.y);
                g = e.p2.x - ex;
                tg = Tangent(ex, e.p2.y);
            }
            if ((g < 0.0) && (g > -eps))
                g = 0.0;
            if ((g >= 0.0) && (g < t))
            {
                tangent = tg;
                t = g;
            }
            if (t <= eps)
                return t;

            // Top of the shared band, measured the same way with p2 and e.p1.
            if (p2.y <= e.p1.y)
            {
                double ex = e.GetX(p2.y);
                g = ex - p2.x;
                tg = e.Tangent(ex, p2.y);
            }
            else
            {
                double ex = GetX(e.p1.y);
                g = e.p1.x - ex;
                tg = Tangent(ex, e.p1.y);
            }
            if ((g < 0.0) && (g > -eps))
                g = 0.0;
            if ((g >= 0.0) && (g < t))
            {
                tangent = tg;
                t = g;
            }
            if (t <= eps)
                return t;

            // The gap between two straight pieces changes linearly along y, so its minimum is at a
            // band end, already checked.
            if (line && e.line)
                return t;

            // A line can touch an arc inside the band only when the arc bulges toward the line;
            // the tangency y is the arc point nearest the line.
            if (line || e.line)
            {
                double ty = double.MaxValue;
                if (line && e.bulge_left)
                {
                    ty = GetTangentY(this, e);
                    tg = angle;
                }
                else if (e.line && !bulge_left)
                {
                    ty = GetTangentY(e, this);
                    tg = e.angle;
                }
                // The candidate y must lie strictly inside both pieces' y ranges; otherwise the
                // endpoint checks already cover it.
                if ((ty > p1.Y) && (ty < p2.Y) && (ty > e.p2.Y) && (ty < e.p1.Y))
                {
                    g = e.GetX(ty) - GetX(ty);
                    if ((g < 0.0) && (g > -eps))
                        g = 0.0;
                    if ((g >= 0.0) && (g < t))
                    {
                        t = g;
                        tangent = tg;
                    }
                }
                return t;
            }

            // eddig line-line eset
            // mostmar a nem line - nem line esetre

            double ty2 = double.MaxValue;

            // This bulges left and e bulges right, so they curve away from each other and the
            // closest approach is at a band end.
            if (bulge_left && !e.bulge_left)
                return t;

            // Both bulge left: the closest y is where both circles have the same normal, which
            // solves e.r(y - c.y) = r(y - e.c.y); with r <= e.r no interior point counts.
            if (bulge_left && e.bulge_left)
            {
                if (r <= e.r)
                    return t;
                double z = r - e.r;
                double dy = c.y - e.c.y;
                double dx = r * dy / z;
                ty2 = c.Y - dx;
            }

            // Opposite bulges facing each other: the normals point opposite ways, giving y = c.y -
            // r(c.y - e.c.y)/(r + e.r); for example c (0,0), e.c (10,4), both radii 2 give y 2.
            if (!bulge_left && e.bulge_left)
            {
                double z = r + e.r;
                double dy = c.y - e.c.y;
                double dx = r * dy / z;
                ty2 = c.Y - dx;
            }
            else
            {
                // Both bulge right: same-normal solution worked from e's center; it applies only
                // when r < e.r, and otherwise ty2 stays at MaxValue and the range test below drops
                // it.
                if (!bulge_left)
                {
                    if (r < e.r)
                    {
                        double h = e.r - r;
                        double l = e.c.y - c.y;
                        double ma = e.r * l / h;
                        ty2 = e.c.Y - ma;

                    }
                    // else rossz eset nem valid megoldas
                }
            }

            // The interior candidate takes its tangent from e's circle at the contact point.
            if ((ty2 > p1.Y) && (ty2 < p2.Y) && (ty2 > e.p2.Y) && (ty2 < e.p1.Y))
            {
                double x = e.GetX(ty2);
                tg = e.Tangent(x, ty2);
                g = x - GetX(ty2);
                if ((g < 0.0) && (g > -eps))
                    g = 0.0;
                if ((g >= 0.0) && (g < t))
                {
                    t = g;
                    tangent = tg;
                }
            }

            return t;
        }

        /// <summary>
        /// Projects the arc center onto the infinite line and steps one radius from the center
        /// toward that foot; that point's y is the arc's closest approach to the line.
        /// </summary>
        double GetTangentY(BumpEdge l, BumpEdge a)
        {
            var ll = new Line2d(l.p1, l.p2);
            Point2d near = ll.ClosestPointInfinite(a.c);
            return a.c.Polar(a.c.Angle(near), a.r).Y;
        }


        /// <summary>
        /// For an arc, the angle of the radius at (x, y), moved into [0, 2π) and turned a quarter
        /// turn, so the result lies in [π/2, 5π/2).
        /// </summary>
        double Tangent(double x, double y)
        {
            if (line)
                return angle;
            double a = Math.Atan2(y - c.y, x - c.x);
            if (a < 0)
                a += 2.0 * Math.PI;
            return a + Math.PI / 2.0;
        }

        /// <summary>
        /// Solves for x at height y on the piece; for example line (0,0)-(2,4) at y 2 gives 1, and
        /// circle center (0,0), r 5 at y 3 gives 4 on the right half.
        /// </summary>
        public double GetX(double y)
        {
            if (line)
            {
                double a = p2.x - p1.x;
                double b = p2.y - p1.y;
                // A vertical line (a is 0) has the same x at every y.
                if (a != 0.0)
                    return (y - p1.y) / (b / a) + p1.x;
                else
                    return p1.x;
            }

            // Circle x is c.X ± sqrt(r² - (c.y - y)²); the half is chosen by bulge_left.
            double aa = c.y - y;
            double bb = Math.Sqrt(r * r - aa * aa);
            if (!bulge_left)
                return c.X + bb;
            else
                return c.X - bb;
        }

        /// <summary>
        /// Splits an arc at the top and bottom points of its circle when they lie on it, so each
        /// piece only rises or only falls; straight pieces come back unchanged.
        /// </summary>
        public static List<Arc2d> MakYMonotone(Arc2d a)
        {
            List<Arc2d> list = new List<Arc2d>();
            if (a.Linear)
            {
                list.Add(a);
                return list;
            }
            Point2d cp = a.Center;
            double cr = a.Radius;
            Point2d cp_max = new Point2d(cp.x, cp.y + cr);
            Point2d cp_min = new Point2d(cp.x, cp.y - cr);
            List<double> dlist = new List<double>();
            if (a.IsCirclePointOnArc(cp_max))
            {
                dlist.Add(a.Param(cp_max));
            }
            if (a.IsCirclePointOnArc(cp_min))
            {
                dlist.Add(a.Param(cp_min));
            }
            foreach (Arc2d piece in a.Split(dlist))
            {
                // Splitting at a point near an end can leave tiny slivers; pieces no longer than
                // 1e-6 are dropped.
                if (piece.Length > 1e-6)
                {
                    list.Add(piece);
                }
            }
            return list;
        }

        /// <summary>
        /// Moves the end points, the center and the box by the same offset.
        /// </summary>
        public void Translate(double dx, double dy)
        {
            this.p1.Translate(dx, dy);
            this.p2.Translate(dx, dy);
            this.c.Translate(dx, dy);
            this.box.Translate(dx, dy);
        }
    }

    /// <summary>
    /// A part for collision tests: a copy of the region, its outline edges longer than 1e-6, and
    /// their boxes at matching indices, so Edges[j] goes with Boxes[j].
    /// </summary>
    public class BumpPart
    {
        public Extents2d Extents;
        public Region2d reg;
        public List<Arc2d> Edges = new List<Arc2d>();
        public List<Extents2d> Boxes = new List<Extents2d>();

        public BumpPart(Region2d r)
        {
            this.reg = new Region2d(r);
            this.Extents = r.Extents;
            foreach (Poly2d p in r)
            {
                foreach (Arc2d a in p)
                {
                    if (a.Length > 1e-6)
                    {
                        this.Edges.Add(a);
                        this.Boxes.Add(a.Extents);
                    }
                }
            }
        }

        /// <summary>
        /// Edges stay in their first coordinates and the move is only added to mat, which Bump
        /// applies later; Extents and Boxes are shifted right away so box tests stay in the current
        /// place.
        /// </summary>
        public void Translate(double dx, double dy)
        {
            this.mat = this.mat * Matrix2d.CreateTranslation(dx, dy);
            this.Extents.Translate(dx, dy);
            foreach (Extents2d box in Boxes)
            {
                box.Translate(dx, dy);
            }
        }
        public Matrix2d mat = new Matrix2d();
    }

    /// <summary>
    /// Holds the parts; the index returned by Add is how callers pick a part for Translate and
    /// Bump.
    /// </summary>
    public class Bumping
    {
        public int Count
        {
            get
            {
                return Parts.Count;
            }
        }
        public int Add(BumpPart p)
        {
            Parts.Add(p);
            return Parts.Count - 1;
        }

        /// <summary>
        /// Moves the part a distance t in the direction ang, where the offset is the point at that
        /// angle and distance from the origin.
        /// </summary>
        public void TranslateV(int idx, double ang, double t)
        {
            Point2d va = Point2d.Origo.Polar(ang, t);
            Translate(idx, va.x, va.y);
        }

        public void Translate(int idx, double dx, double dy)
        {
            this.Parts[idx].Translate(dx, dy);
        }

        /// <summary>
        /// Returns the free travel of part idx along angle, capped at maxt, and sets tangent to the
        /// contact direction in world terms; when nothing is hit it returns maxt and leaves tangent
        /// alone.
        /// </summary>
        public double Bump(int idx, double angle, double maxt, ref double tangent)
        {
            double t = maxt;

            // Swept box: the part's extents at the start joined with its extents after a full maxt
            // move; only other parts and edges that touch it are tested.
            Extents2d a = new Extents2d(this.Parts[idx].Extents);
            Point2d va = Point2d.Origo.Polar(angle, t);
            a.Translate(va.x, va.y);
            a.Append(this.Parts[idx].Extents);
            // Rotating by -angle turns the motion direction into +x, which is what BumpRight
            // expects; edges first get the part's own built-up mat.
            Matrix2d mat = Matrix2d.CreateRotation(-angle);
            List<BumpEdge> left = new List<BumpEdge>();
            foreach (Arc2d aa in this.Parts[idx].Edges)
            {
                Arc2d arc = new Arc2d(aa);
                arc.Transform(Parts[idx].mat * mat);
                foreach (Arc2d ar_m in BumpEdge.MakYMonotone((arc)))
                {
                    BumpEdge e = new BumpEdge(ar_m);
                    // The moving part gives only pieces that are not downward, and the other parts
                    // give only downward pieces, matching the roles BumpRight expects for 'this'
                    // and e.
                    if (!e.left)
                        left.Add(e);
                }
            }
            // right a jobboldali oldaleleket tartalmazza
            List<BumpEdge> right = new List<BumpEdge>();
            for (int i = 0; i < Parts.Count; i++)
            {
                if ((i != idx) && (Parts[i].Extents.Overlaps(a)))
                {
                    for (int j = 0; j < Parts[i].Edges.Count; j++)
                    {
                        if (Parts[i].Boxes[j].Overlaps(a))
                        {
                            Arc2d aa = new Arc2d(Parts[i].Edges[j]);
                            aa.Transform(Parts[i].mat * mat);
                            foreach (Arc2d ar_s in BumpEdge.MakYMonotone(aa))
                            {
                                BumpEdge e = new BumpEdge(ar_s);
                                if (e.left)
                                    right.Add(e);
                            }
                        }
                    }
                }
            }
            // Obstacles sorted by left x ascending, so once one starts at least t past a moving
            // edge's right x, all later ones do too.
            right.Sort(delegate (BumpEdge a1, BumpEdge a2)
            {
                return a1.box.Left.CompareTo(a2.box.Left);
            });
            // Moving edges are sorted by right x descending.
            left.Sort(delegate (BumpEdge a1, BumpEdge a2)
            {
                return a2.box.Right.CompareTo(a1.box.Right);
            });

            foreach (BumpEdge l in left)
            {
                foreach (BumpEdge r in right)
                {
                    // Pairs whose y ranges do not overlap cannot meet in a move along x.
                    if ((l.box.Bottom <= r.box.Top) && (l.box.Top >= r.box.Bottom))
                    {
                        if (r.box.Left - l.box.Right >= t)
                            break;
                        double tg = 0.0;
                        double s = l.BumpRight(r, t, ref tg);
                        if (s < t)
                        {
                            // tg was measured in the rotated frame, so adding angle turns it back
                            // into world terms.
                            tangent = tg + angle;
                            t = s;
                        }
                        // A distance at or under 1e-6 means the parts already touch, so no other
                        // pair can give less.
                        if (t <= 1e-6)
                            break;
                    }
                }
                if (t <= 1e-6)
                    break;
            }
            return t;
        }
        /// <summary>
        /// Each part's position in this list is its index for Add, Translate and Bump.
        /// </summary>
        public List<BumpPart> Parts = new List<BumpPart>();
    }
}
