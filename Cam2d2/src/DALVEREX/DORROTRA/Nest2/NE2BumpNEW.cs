/*
 * Moves a part, called the core, toward a target point until it touches stator geometry kept in a
 * spatial grid, sliding along the touching edges to get closer. Stator contours are added to the
 * grid first. The public Bump then collects the core arcs and the nearby stator arcs, and on each
 * trial asks the private Bump how far the core can travel along a direction before contact. That
 * routine rotates all arcs so the direction points along +x, reduces them to straight chords, and
 * tests facing edge pairs with CalcDistLines, which also returns the edge directions at the
 * contact. Each accepted step translates the core arcs and the centre point, CalcNewDirs2 chooses
 * the next directions, and the total movement of the centre is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.Nest2
{
    using DALVEREX.DORROTRA.CAD;
    using DALVEREX.Genamo;

    internal class NE2BumpNEW
    {
        /// <summary>
        /// Pairs a straight chord with a box built from its two endpoints, so the contact search
        /// can filter and sort edges by left, right, bottom and top without recomputing them.
        /// </summary>
        internal class NE2BumpNewEdge
        {
            public Line2d l;
            public Extents2d bb;

            public NE2BumpNewEdge(Line2d l)
            {
                this.l = l;
                bb = new Extents2d(l.X1, l.Y1, l.X2, l.Y2);
            }
        }

        /// <summary>
        /// Spatial index of stator arcs; filled by Add and queried by box in Collect and Plot.
        /// </summary>
        GeometryGrid2d<Arc2d> grid;

        public NE2BumpNEW(NE2BumpNEW b)
        {
            grid = new GeometryGrid2d<Arc2d>(b.grid);
        }

        /// <summary>
        /// Splits the sheet into cells of about 200 units, but never fewer than 10 columns or rows:
        /// a 3000 x 1200 sheet gets 15 x 10 cells, because 1200/200 = 6 is raised to 10.
        /// </summary>
        public NE2BumpNEW(Extents2d sheet)
        {
            var col = (int) (sheet.Width/200.0);
            var row = (int) (sheet.Height/200.0);

            if (col < 10)
                col = 10;
            if (row < 10)
                row = 10;

            grid = new GeometryGrid2d<Arc2d>(sheet, col, row);
        }

        public void Add(Region2d r)
        {
            foreach (Poly2d p in r)
                Add(p);
        }

        /// <summary>
        /// Arcs of length 1e-06 or less are left out, the same threshold Collect uses for the core,
        /// so degenerate segments never reach the contact search.
        /// </summary>
        public void Add(Poly2d pl)
        {
            foreach (var arc in pl)
                if (arc.Length > 1e-06)
                    grid.Add(arc);
        }

        /// <summary>
        /// Queries the grid with its own full extents to get all stored arcs, and passes col to
        /// CadAPI.AddArc for each one, returning the created entity nodes.
        /// </summary>
        public List<LinkListNode<Entity>> Plot(int col)
        {
            var plines = new List<LinkListNode<Entity>>();
            var list = grid.Collect(grid.Extents);

            foreach (var be in list)
                plines.Add(CadAPI.AddArc(be, col));
            
            return plines;
        }

        /// <summary>
        /// Returns how far the centre moved from cg0 toward pt; trials caps the number of steps,
        /// and the loop stops earlier as soon as no direction gives a move.
        /// </summary>
        public Vector2d Bump(Region2d regm, Point2d cg0, Point2d pt, int trials = 5)
        {
            Point2d cg = new Point2d(cg0);
            List<Arc2d> archm;
            List<Arc2d> list;
            Vector2d dir = pt - cg; //each iteration will drive the core cg closer to the mouse pt
            // Stator arcs are gathered once, around the core's box grown by the distance to pt,
            // and all later steps test against this same list.
            Collect(regm, dir, out list, out archm); //archm = all core arcs
            // firstit lets a step be accepted even when it moves nothing, so the contact
            // directions found at the start position are still taken up.
            bool firstit = true;
            Point2d before = new Point2d(cg);
            List<Vector2d> angles = new List<Vector2d>(); //angles to fit line segment with moved core near stator

            angles.Add(pt - cg);

            for (int i = 0; i < trials; i++)
            {
                bool trym = true; //only go forward if LAST iteration moved a dir successfully

                // Directions are tried in order; the first that gives a move, or any direction
                // while firstit is set, is used and the rest are dropped.
                foreach (var v in angles)
                {
                    List<Vector2d> newangles = new List<Vector2d>();
                    double len = Bump(archm, list, v, newangles); //newangles = the angles connected to the closest core element

                    if (len > 1e-06 | firstit)
                    {
                        firstit = false;
                        // Shortens the trial direction to the free travel len, which is at most
                        // its own length, before the core arcs and cg are translated by it.
                        v.Length = len;
                        foreach (var a in archm)
                            a.Translate(v); //core temporarily moved
                        cg.Translate(v);
                        // The next trial uses the contact-edge directions from the distance
                        // search, already sorted most downward first; when there were none,
                        // CalcNewDirs2 aims straight at pt again and sets firstit.
                        angles = CalcNewDirs2(pt, cg, newangles, ref firstit);
                        trym = false;
                        break;
                    }
                }
                if (trym) break; //no bump adjustments so the loop can stop and settle for the best answer so far
            }
            // Only cg, a new point built from cg0, was translated, so this is the net displacement
            // from the start.
            return new Vector2d(cg.x - before.x, cg.y - before.y);
        }

        /// <summary>
        /// Puts the moving region's arcs longer than 1e-06 into m and merges their boxes; that box
        /// is offset by the travel length before the grid query, so stator arcs ahead along dir are
        /// included in s.
        /// </summary>
        void Collect(Region2d reg, Vector2d dir, out List<Arc2d> s, out List<Arc2d> m)
        {
            Extents2d bb = new Extents2d();
            m = new List<Arc2d>(); //core arcs

            foreach (Poly2d pl in reg)
                foreach (Arc2d ar in pl)
                    if (ar.Length > 1e-06)
                    {
                        m.Add(ar);
                        bb.Append(ar.Extents);
                    }
            bb.Offset(dir.Length);

            s = grid.Collect(bb); //stator arcs
        }

        public Vector2d BumpOnce(Region2d regs, Region2d regm, Vector2d dir)
        {
            List<Arc2d> mm = new List<Arc2d>();
            List<Arc2d> ss = new List<Arc2d>();

            foreach (Poly2d pl in regm)
                foreach (Arc2d ar in pl)
                    if (ar.Length > 1e-06)
                        mm.Add(ar);

            foreach (Poly2d pl in regs)
                foreach (Arc2d ar in pl)
                    if (ar.Length > 1e-06)
                        ss.Add(ar);

            List<double> angles = new List<double>();
            double len = 0;

            dir.Length = len; //move directions vector by len

            return dir;
        }

        public Vector2d Bump(Region2d reg, Vector2d dir, List<double> angles)
        {
            angles.Clear();

            List<Arc2d> ar;
            List<Arc2d> list;
            Collect(reg, dir, out list, out ar);

            if (list.Count <= 0)
                return dir;

            var len = 0.0;

            dir.Length = len;

            return dir;
        }

        /// <summary>
        /// Keeps the contact directions when there are any. With none, returns the single direction
        /// from cg to pt and sets first so the caller accepts the next step even at zero length;
        /// once cg is within 1e-06 of pt the list is empty and the caller's loop ends.
        /// </summary>
        public List<Vector2d> CalcNewDirs2(Point2d pt, Point2d cg, List<Vector2d> angles, ref bool first)
        {
            List<Vector2d> newangles = new List<Vector2d>();
            if (angles.Count <= 0)
            {
                if ((pt - cg).Length > 1e-06)
                {
                    newangles.Add(pt - cg);
                    first = true;
                }
                return newangles;
            }

            return angles;
        }

        /// <summary>
        /// Each angle gives a unit line through cg via Polar, and pt is projected onto that line;
        /// the offsets from cg, minus any shorter than 1e-06, are returned shortest first. Example:
        /// cg (0,0), pt (3,4) and angle 0 give (3,0).
        /// </summary>
        public List<Vector2d> CalcNewDirs(Point2d pt, Point2d cg, List<double> angles)
        {
            List<Vector2d> newangles = new List<Vector2d>();
            if (angles.Count <= 0)
            {
                if ((pt - cg).Length > 1e-06)
                {
                    newangles.Add(pt - cg);
                }
                return newangles;
            }

            foreach (var a in angles)
            {
                Line2d l = new Line2d(cg, cg.Polar(a, 1.0));
                Point2d xpt = l.ClosestPointInfinite(pt);

                if ((xpt - cg).Length > 1e-06)
                    newangles.Add(xpt - cg);
            }

            newangles.Sort(delegate(Vector2d a, Vector2d b)
            {
                return a.Length.CompareTo(b.Length);
            });

            return newangles;
        }

        /// <summary>
        /// Returns how far the moving chords from mm can travel along dir before touching a chord
        /// from ss, capped at dir's length, and fills angles with the world-frame edge directions
        /// at the nearest contact. All arcs are rotated by minus dir's angle so the motion becomes
        /// +x; for dir (0,-10) the rotation is +90 degrees and dir maps to (10,0).
        /// </summary>
        double Bump(List<Arc2d> mm, List<Arc2d> ss, Vector2d dir, List<Vector2d> angles)
        {
            double len = dir.Length;
            double ca = Math.Cos(-dir.Angle);
            double sa = Math.Sin(-dir.Angle);
            Extents2d mer;
            Extents2d ster;
            var me = Rotate(mm, ca, sa, out mer);
            var se = Rotate(ss, ca, sa, out ster);

            // Quick exit when the boxes cannot meet: the moving box, even shifted by len, stays
            // left of the stator box, or it already lies wholly to its right.
            if (mer.Right + len <= ster.Left - 1e-06 || mer.Left >= ster.Right + 1e-06) return len;

            // Shared vertical band of both boxes, widened by 1e-06; with no shared band nothing
            // can be hit by moving horizontally.
            double ylimit = Math.Min(mer.Top, ster.Top) + 1e-06;
            double ymin = Math.Max(mer.Bottom, ster.Bottom) - 1e-06;

            if (ylimit < ymin) return len;

            // x1 is the smallest right bound a moving chord may have and still reach the stator
            // box within len; x2 is the matching bound for the left side of stator chords.
            double x1 = ster.Left - len - 1e-06;
            double x2 = mer.Right + len + 1e-06;

            List<NE2BumpNewEdge> cme = new List<NE2BumpNewEdge>();
            List<NE2BumpNewEdge> cse = new List<NE2BumpNewEdge>();
            foreach (var c in me)
            {
                // Only upward moving chords and downward stator chords are kept, which drops
                // horizontal ones. If contours wind counter-clockwise these are the right side of
                // the moving shape and the left side of the stator shapes, the faces that meet
                // when moving in +x.
                if (c.bb.Right > x1 && c.bb.Bottom < ylimit && c.bb.Top > ymin && c.l.Y2 > c.l.Y1 + 1e-06)
                    cme.Add(c);
            }
            foreach (var c in se)
            {
                if (c.bb.Left < x2 && c.bb.Bottom < ylimit && c.bb.Top > ymin && c.l.Y2 < c.l.Y1 - 1e-06)
                    cse.Add(c);
            }

            if (cse.Count <= 0 || cme.Count <= 0) return len;

            // Stator chords are ordered leftmost first and moving chords rightmost first, so the
            // loops below can stop at the first pair whose gap is already len or more.
            cse.Sort(delegate(NE2BumpNewEdge s1, NE2BumpNewEdge s2)
            {
                return s1.bb.Left.CompareTo(s2.bb.Left);
            });
            cme.Sort(delegate(NE2BumpNewEdge s1, NE2BumpNewEdge s2)
            {
                return s2.bb.Right.CompareTo(s1.bb.Right);
            });

            foreach (var ce in cme)
            {
                // If even the leftmost stator chord is len away from this moving chord, every
                // later moving chord lies further left, so the search ends.
                if (cse[0].bb.Left - ce.bb.Right >= len + 1e-06)
                    break;

                foreach (var cs in cse)
                {
                    if (cs.bb.Left - ce.bb.Right >= len + 1e-06) break;
                    // cs runs down from Y1 at its top to Y2 at its bottom and ce runs up from Y1
                    // to Y2, so these two tests skip pairs whose heights do not overlap.
                    if (ce.l.Y1 > cs.l.Y1) continue;
                    if (ce.l.Y2 < cs.l.Y2) continue;

                    List<Vector2d> newangles = new List<Vector2d>();
                    double newlen = CalcDistLines(ce, cs, newangles);

                    // Tiny gaps and the slight overlaps CalcDistLines lets through, down to
                    // -1e-03, count as touching at zero.
                    if (newlen < 1e-06)
                        newlen = 0.0;

                    // A tie with the current minimum adds its directions and a smaller gap
                    // replaces them, so angles ends with the directions from every pair at the
                    // nearest contact.
                    if (Calc.Equals(newlen, len))
                        angles.AddRange(newangles);
                    else if (newlen < len)
                    {
                        angles.Clear();
                        angles.AddRange(newangles);
                        len = newlen;
                    }
                }
            }
            // Directions are turned back to the world frame and flipped to point downward; those
            // whose y is not below -1e-05 are dropped, and sorting by y puts the most downward
            // first so Bump tries it first.
            List<Vector2d> anglesx = new List<Vector2d>();
            for (int i = 0; i < angles.Count; i++)
            {
                var a = angles[i];
                //rotate a back to original orientation
                a.Rotate(dir.Angle);
                if (a.y > 0) a = -a;
                if (a.y < -1e-05) anglesx.Add(a);
            }

            anglesx.Sort((Vector2d a, Vector2d b) => { return a.y.CompareTo(b.y); });

            angles.Clear();
            angles.AddRange(anglesx);

            return len;
        }

        /// <summary>
        /// Horizontal gap in the rotated frame from an upward moving chord me to a downward stator
        /// chord se, plus the directions to slide along once they touch. Both are straight, so the
        /// gap changes linearly with y and is smallest at one end of their shared height; only the
        /// bottom and top of that band are checked. Example: me (0,0)-(0,10) and se (8,12)-(4,2)
        /// give 4 at y=2 and 7.2 at y=10, so 4 is returned with directions (0,-2) and (0,8) along
        /// me from (0,2).
        /// </summary>
        double CalcDistLines(NE2BumpNewEdge me, NE2BumpNewEdge se, List<Vector2d> angles)
        {
            // A gap down to -epsilon, a slight overlap, is still accepted; a more negative gap
            // means the stator chord is behind the moving one at that height, and that end is
            // ignored.
            double epsilon = 1e-03;
            double len = double.MaxValue;
            // Heights that meet at only a single y, one chord's top level with the other's bottom,
            // count as no contact and return double.MaxValue.
            if (Calc.Equals(me.l.Y2, se.l.Y2) || Calc.Equals(me.l.Y1, se.l.Y1)) return len;

            // Both chords start at the bottom of the band, so the gap is between their bottom
            // endpoints and the directions run up each chord from the contact.
            if (Calc.Equals(me.l.Y1, se.l.Y2))
            {
                double len0 = se.l.X2 - me.l.X1;
                if (len0 < len && len0 > -epsilon)
                {
                    Point2d ipt = new Point2d(se.l.X2, me.l.Y1);
                    angles.Add(me.l.End - ipt);
                    angles.Add(se.l.Start - ipt);
                    len = len0;
                }
            }
            else if (me.l.Y1 > se.l.Y2)
            {
                // The stator chord reaches lower: the gap is measured at the moving chord's bottom
                // end, and the slide directions run both ways along the stator chord.
                double x = se.l.GetX(me.l.Y1);
                double len0 = x - me.l.X1;
                if (len0 < len && len0 > -epsilon)
                {
                    Point2d ipt = new Point2d(x, me.l.Y1);
                    angles.Add(se.l.Start - ipt);
                    angles.Add(se.l.End - ipt);
                    len = len0;
                }
            }
            else
            {
                // The moving chord reaches lower: the gap is measured at the stator chord's bottom
                // end, with directions both ways along the moving chord.
                double x = me.l.GetX(se.l.Y2);
                double len0 = se.l.X2 - x;
                if (len0 < len && len0 > -epsilon)
                {
                    Point2d ipt = new Point2d(x, se.l.Y2);
                    angles.Add(me.l.Start - ipt);
                    angles.Add(me.l.End - ipt);
                    len = len0;
                }
            }

            // The top of the band is handled with the same three cases; only a strictly smaller
            // gap clears the bottom's directions, and an equal one keeps them.
            if (Calc.Equals(me.l.Y2, se.l.Y1))
            {
                double len0 = se.l.X1 - me.l.X2;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    Point2d ipt = new Point2d(se.l.X1, me.l.Y2);
                    angles.Add(me.l.Start - ipt);
                    angles.Add(se.l.End - ipt);
                    len = len0;
                }
            }
            else if (me.l.Y2 < se.l.Y1)
            {
                double x = se.l.GetX(me.l.Y2);
                double len0 = x - me.l.X2;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    Point2d ipt = new Point2d(x, me.l.Y2);
                    angles.Add(se.l.Start - ipt);
                    angles.Add(se.l.End - ipt);
                    len = len0;
                }
            }
            else
            {
                double x = me.l.GetX(se.l.Y1);
                double len0 = se.l.X1 - x;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    Point2d ipt = new Point2d(x, se.l.Y1);
                    angles.Add(me.l.Start - ipt);
                    angles.Add(me.l.End - ipt);
                    len = len0;
                }
            }

            return len;
        }

        double CalcDist(Arc2d me, Arc2d se, List<double> angles)
        {
            double epsilon = 1e-03;
            double len = double.MaxValue;
            double arc = Math.PI / 180.0;

            if (Calc.Equals(me.Y2, se.Y2) || Calc.Equals(me.Y1, se.Y1)) return len;

            if (Calc.Equals(me.Y1, se.Y2))
            {
                double len0 = se.X2 - me.X1;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Add(me.StartTangent);
                    angles.Add(se.EndTangent);
                    angles.Add(me.StartTangent + arc);
                    angles.Add(se.EndTangent + arc);
                    angles.Add(me.StartTangent - arc);
                    angles.Add(se.EndTangent - arc);
                    len = len0;
                }
            }
            else if (me.Y1 > se.Y2)
            {
                double x = se.GetX(me.Y1);
                double len0 = x - me.X1;
                if (len0 < len && len0 > -epsilon)
                {
                    if (se.Linear)
                    {
                        angles.Add(se.StartTangent);
                        angles.Add(se.StartTangent + arc);
                        angles.Add(se.StartTangent - arc);
                    }
                    else
                    {
                        angles.Add(se.Center.Angle(new Point2d(x, me.Y1)) - Math.PI / 2);
                        angles.Add(se.Center.Angle(new Point2d(x, me.Y1)) - Math.PI / 2 + arc);
                        angles.Add(se.Center.Angle(new Point2d(x, me.Y1)) - Math.PI / 2 - arc);
                    }
                    len = len0;
                }
            }
            else
            {
                double x = me.GetX(se.Y2);
                double len0 = se.X2 - x;
                if (len0 < len && len0 > -epsilon)
                {
                    if (me.Linear)
                    {
                        angles.Add(me.StartTangent);
                        angles.Add(me.StartTangent + arc);
                        angles.Add(me.StartTangent - arc);
                    }
                    else
                    {
                        angles.Add(me.Center.Angle(new Point2d(x, se.Y2)) - Math.PI / 2);
                        angles.Add(me.Center.Angle(new Point2d(x, se.Y2)) - Math.PI / 2 + arc);
                        angles.Add(me.Center.Angle(new Point2d(x, se.Y2)) - Math.PI / 2 - arc);
                    }
                    len = len0;
                }
            }

            if (Calc.Equals(me.Y2, se.Y1))
            {
                double len0 = se.X1 - me.X2;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    angles.Add(me.StartTangent);
                    angles.Add(se.EndTangent);
                    angles.Add(me.StartTangent + arc);
                    angles.Add(se.EndTangent + arc);
                    angles.Add(me.StartTangent - arc);
                    angles.Add(se.EndTangent - arc);
                    len = len0;
                }
            }
            else if (me.Y2 < se.Y1)
            {
                double x = se.GetX(me.Y2);
                double len0 = x - me.X2;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    if (se.Linear)
                    {
                        angles.Add(se.StartTangent);
                        angles.Add(se.StartTangent + arc);
                        angles.Add(se.StartTangent - arc);
                    }
                    else
                    {
                        angles.Add(se.Center.Angle(new Point2d(x, me.Y2)) - Math.PI / 2);
                        angles.Add(se.Center.Angle(new Point2d(x, me.Y2)) - Math.PI / 2 + arc);
                        angles.Add(se.Center.Angle(new Point2d(x, me.Y2)) - Math.PI / 2 - arc);
                    }
                    len = len0;
                }
            }
            else
            {
                double x = me.GetX(se.Y1);
                double len0 = se.X1 - x;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    if (me.Linear)
                    {
                        angles.Add(me.StartTangent);
                        angles.Add(me.StartTangent + arc);
                        angles.Add(me.StartTangent - arc);
                    }
                    else
                    {
                        angles.Add(me.Center.Angle(new Point2d(x, se.Y1)) - Math.PI / 2);
                        angles.Add(me.Center.Angle(new Point2d(x, se.Y1)) - Math.PI / 2 + arc);
                        angles.Add(me.Center.Angle(new Point2d(x, se.Y1)) - Math.PI / 2 - arc);
                    }
                    len = len0;
                }
            }

            if (me.Linear && se.Linear)
                return len;

            var meleft = me.SideYMonotone() == Side.Left;
            var seleft = se.SideYMonotone() == Side.Left;
            double y = double.MaxValue;

            if (me.Linear || se.Linear)
            {
                if (me.Linear & seleft)
                    y = GetTangentY(me, se);
                else if (se.Linear && !meleft)
                    y = GetTangentY(se, me);
            }
            else
            {
                if (meleft && !seleft) //left curve vs right curve
                    return len;

                if (meleft & seleft && me.Radius > se.Radius) //left curve
                {
                    double dr = me.Radius - se.Radius;
                    double dy = me.Center.y - se.Center.y;
                    double r = me.Radius * dy / dr;
                    y = me.Center.y - r;
                }
                else if (!meleft & seleft) //push tangent inside both arcs
                {
                    double dr = me.Radius + se.Radius;
                    double dy = me.Center.y - se.Center.y;
                    double r = me.Radius * dy / dr;
                    y = me.Center.y - r;
                }
                else if (!meleft && !seleft && me.Radius < se.Radius)  //outer curve to the right
                {
                    double dr = se.Radius - me.Radius;
                    double dy = se.Center.y - me.Center.y;
                    double r = se.Radius * dy / dr;
                    y = se.Center.y - r;
                }
            }
            //check: Y value is within both arc's Y range
            if (y > me.Y1 && y < me.Y2 && y > se.Y2 && y < se.Y1)
            {
                double x = me.GetX(y);
                double xr = se.GetX(y);

                double lenr = xr - x;
                if (lenr < len && lenr > -epsilon)
                {
                    len = lenr;
                    angles.Clear();

                    double angle = 0.0;
                    if (!se.Linear)
                        angle = se.Center.Angle(new Point2d(xr, y)) - Math.PI / 2;
                    else
                        angle = me.Center.Angle(new Point2d(x, y)) - Math.PI / 2;

                    angles.Add(angle);
                    angles.Add(angle + arc);
                    angles.Add(angle - arc);
                }
            }
            return len;
        }

        double GetTangentY(Arc2d l, Arc2d a)
        {
            Line2d ll = new Line2d(l.Start, l.End);
            var pt = ll.ClosestPointInfinite(a.Center);
            return a.Center.Polar(a.Center.Angle(pt), a.Radius).Y;
        }

        double CalcDistOLD(Arc2d me, Arc2d se, double maxt, List<double> angles)
        {
            double epsilon = 0.001;
            double len = double.MaxValue;
            double mea = me.Start.Angle(me.End);
            double sea = se.End.Angle(se.Start);

            if (Calc.Equals(me.Y2, se.Y2) || Calc.Equals(me.Y1, se.Y1)) return len;

            if (Calc.Equals(me.Y1, se.Y2))
            {
                double len0 = se.X2 - me.X1;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    angles.Add(mea);
                    angles.Add(sea);
                    len = len0;
                }
            }
            else if (me.Y1 > se.Y2)
            {
                double len0 = Calc.GetX(se.Start, se.End, me.Y1) - me.X1;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    angles.Add(sea);
                    len = len0;
                }
            }
            else
            {
                double len0 = se.X2 - Calc.GetX(me.Start, me.End, se.Y2);
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    angles.Add(mea);
                    len = len0;
                }
            }

            if (Calc.Equals(me.Y2, se.Y1))
            {
                double len0 = se.X1 - me.X2;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    angles.Add(mea);
                    angles.Add(sea);
                    len = len0;
                }
            }
            else if (me.Y2 < se.Y1)
            {
                double len0 = Calc.GetX(se.Start, se.End, me.Y2) - me.X2;
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    angles.Add(sea);
                    len = len0;
                }
            }
            else
            {
                double len0 = se.X1 - Calc.GetX(me.Start, me.End, se.Y1);
                if (len0 < len && len0 > -epsilon)
                {
                    angles.Clear();
                    angles.Add(mea);
                    len = len0;
                }
            }

            if (len <= 1e-06)
                return 0.0;

            return len;
        }

        /// <summary>
        /// Rotates both endpoints of each arc by the angle whose cosine and sine are given, which
        /// turns every arc into a straight chord, and returns the chords' joint box through bb.
        /// </summary>
        List<NE2BumpNewEdge> Rotate(List<Arc2d> arcs, double cosa, double sina, out Extents2d bb)
        {
            bb = new Extents2d();
            var ne = new List<NE2BumpNewEdge>();
            foreach (var c in arcs)
            {
                var e = new NE2BumpNewEdge(new Line2d(c.X1 * cosa - c.Y1 * sina, c.Y1 * cosa + c.X1 * sina,
                    c.X2 * cosa - c.Y2 * sina, c.Y2 * cosa + c.X2 * sina));
                ne.Add(e);
                bb.Append(e.bb);
            }
            return ne;
        }
    }
}
