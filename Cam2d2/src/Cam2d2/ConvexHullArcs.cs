using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace Cam2d2 {

    /// <summary>Determines the minimum enclosing convex polygon of a set of curved polygons</summary>
    public class ConvexHullArcs {

        /// <summary>Determines the minimum enclosing convex polygon of a set of curved polygons</summary>
        public static Poly2d Hull(List<Poly2d> polys) {
            var ch = new ConvexHullArcs();
            return ch.Calculate(polys);
        }



        /// <summary>Returns the min enclosng hull for a set of arc polygons</summary>
        /// <param name="polys">List of arc polygons</param>
        public Poly2d Calculate(List<Poly2d> polys) {

            // Seeds come from the first node of the first polygon, so an empty list or an empty
            // first polygon throws before any work is done.
            Point2d minX = polys[0][0]; // xmin value
            Point2d maxX = polys[0][0]; // xmax value
            Point2d minY = polys[0][0]; // ymin value
            Point2d maxY = polys[0][0]; // ymax value

            foreach (Poly2d pl in polys) {
                for (int i = 0; i < pl.NodeCount; i++) {
                    PolyPoint2d p = pl[i];
                    if (p.x < minX.x) minX = p;
                    if (p.x > maxX.x) maxX = p;
                    if (p.y < minY.y) minY = p;
                    if (p.y > maxY.y) maxY = p;
                }
            }

            List<Arc2d> arcs = new List<Arc2d>();
            List<Point2d> points = new List<Point2d>();

            foreach (Poly2d pl in polys) {
                for (int i = 0; i < pl.NodeCount; i++) {
                    // Internal always returns false, so every node becomes a candidate point and
                    // the bounding values found above do not filter anything.
                    if (!Internal(pl[i], minX, minY, maxX, maxY)) {
                        points.Add(new Point2d(pl[i])); //Create copy
                    }
                    // Only edges whose bulge exceeds TOL0001 are treated as arcs; straight edges
                    // contribute through their end nodes alone.
                    if (Math.Abs(pl[i].Bulge) > Calc.TOL0001) {
                        Arc2d a = new Arc2d(pl.Arc(i)); //Create copy
                        // Arcs are normalised to clockwise so every later tangent and parameter
                        // test sees the same winding.
                        if (a.Direction == Direction.CCW) a.Reverse();
                        Extents2d exa = a.Extents;
                        // An arc is kept as soon as any corner of its extents is outside; the four
                        // checks differ only in which corner trips first.
                        if (!Internal(exa.BottomLeft, minX, minY, maxX, maxY)) {
                            arcs.Add(a);
                            continue;
                        }
                        if (!Internal(exa.BottomRight, minX, minY, maxX, maxY)) {
                            arcs.Add(a);
                            continue;
                        }
                        if (!Internal(exa.TopRight, minX, minY, maxX, maxY)) {
                            arcs.Add(a);
                            continue;
                        }
                        if (!Internal(exa.TopLeft, minX, minY, maxX, maxY)) {
                            arcs.Add(a);
                            continue;
                        }
                        //eliminate this arc it will never be part of hull
                    }
                }
            }
            return Calculate(arcs, points);
        }
        private Poly2d Calculate(List<Arc2d> arcs, List<Point2d> points) {
            int aidx, pidx;
            bool ispoint;
            // Picks the lowest point, or the leftmost among equal y, which is always on the hull,
            // so the walk, which goes clockwise, can start there heading west.
            var start = FindStartPoint(arcs, points, out pidx, out aidx, out ispoint);
            Point2d first = new Point2d(start);
            // When the start lies on an arc, that arc is split at the start so the walk can leave
            // along the copy and later return along the shortened original.
            if (!ispoint) {
                var arcFromNew = new Arc2d(arcs[aidx]); // create a copy
                arcs[aidx].SetEnd(start);               // set end point
                arcFromNew.SetStart(start);             // set copy start point to start
                arcs.Add(arcFromNew);                   // copy becomes a start arc
                // Index 0 of points is always the start, since the walk below marks points[0] and
                // sets pidx to 0.
                points.Insert(0, start);                // Add input point to begining of points list
            } else {
                points.RemoveAt(pidx);
                points.Insert(0, start);
            }

            // The walk always leaves the start as if from a point, whether it was a point or lay
            // on an arc.
            ispoint = true; // continue from the start point
            pidx = 0; //start from the first point in points list
            points[0].Tag = 1; //mark start point as used

            Poly2d hull = new Poly2d();
            hull.Add(first);
            bool addstart = false;
            do {
                if (ispoint) {
                    var p = FromPoint(arcs, points, ref aidx, ref pidx, ref ispoint, hull);
                    if (p == null) break;
                } else {
                    // The arc index is kept because FromArc overwrites aidx; when no exit is found
                    // the rest of that arc closes the outline.
                    var ea = aidx;
                    var p = FromArc(arcs, points, ref aidx, ref pidx, ref ispoint, hull);
                    if (p == null) {
                        var rest = new Arc2d(arcs[ea]); // make a copy so the original is not effected
                        rest.SetStart(hull.End);
                        if (rest.Length > 1e-9) hull.Add(rest);
                        break;
                    }

                }
                if (hull.EdgeCount > 1 && !addstart) {
                    // The start is added back once, after the first edge, so it can be chosen
                    // again to close the loop without being taken on the very first step.
                    points.Add(hull.Start); //if start point is not used we will add it once
                    addstart = true;
                }

                // The loop ends once the outline returns to its first node within TOL0001; a null
                // step from either branch also ends it.
                if (hull.EdgeCount > 1 && (hull.Start.Distance(hull.End)) < Calc.TOL0001) break;
            } while (true);
            // A single node is returned open, since there is nothing to close.
            if (hull.NodeCount > 1)
                hull.Closed = true;
            return hull;
        }

        internal class HLine : IComparable {

            public Line2d l;
            public double par;
            public double ang;

            public HLine(Line2d l, double par, double ang) {
                // Angles within 1e-9 of a full turn count as 0, so the same heading is never
                // ordered at both ends of the range.
                if (Calc.Equals(ang, 2 * Math.PI, 1e-9)) ang = 0;
                this.l = l;
                this.par = par;
                this.ang = ang;
            }
            public int CompareTo(object obj) {
                HLine a = obj as HLine;
                if (Calc.Equals(ang, a.ang, 1e-9)) {
                    // At equal turn angle the longer line sorts first, so collinear points are
                    // skipped and the farthest one becomes the hull vertex.
                    return (a.l.Length).CompareTo(l.Length); // largest length prefered
                } else {
                    return ang.CompareTo(a.ang);
                }
            }
        }

        /// <summary>Validate a line against the hull polygon</summary>
        /// <param name="pl">Partitial outline</param>
        /// <param name="l">Line to validate</param>
        /// <param name="a">Arc to validate</param>
        bool ValidLine(Poly2d pl, Line2d l, Arc2d a) {
            // A zero-length line has no direction, so it is accepted as valid.
            if (l.Length < 1e-9) return true;
            double lang = Math.PI;
            if (pl.EdgeCount > 0) lang = pl.LastEdge.EndTangent;
            // Leaving along an arc, the reference heading is the arc tangent at the line start
            // rather than the heading of the last edge.
            if (a != null) a.Eval(a.Param(l.Start), out lang);
            double lineToCheckAngle = l.Angle;
            if (Calc.Equals(lineToCheckAngle, 2 * Math.PI, 1e-9)) lineToCheckAngle = 0;
            if (Calc.Equals(lang, lineToCheckAngle)) return true;
            // A line is valid only if it turns clockwise by less than half a turn from the
            // reference heading, which keeps the outline convex.
            return Calc.AngularDifferance(lang, lineToCheckAngle, Direction.CW) < Math.PI - Calc.TOL0001;
        }

        /// <summary>Get next point on hull boundary continuing along an arc</summary>
        /// <param name="arcs">List of arcs to search</param>
        /// <param name="points">List of points to search</param>
        /// <param name="aidx">Index to next arc</param>
        /// <param name="pidx">Index to next point</param>
        /// <param name="ispoint">IF index to next point</param>
        /// <param name="pl">Partitial outline</param>
        private Point2d FromArc(List<Arc2d> arcs, List<Point2d> points, ref int aidx, ref int pidx, ref bool ispoint, Poly2d pl) {
            double lastangle = Math.PI;
            if (pl.EdgeCount > 0) lastangle = pl.LastEdge.EndTangent;
            int oidx = aidx;
            Circle2d ci = new Circle2d(arcs[aidx].Center, arcs[aidx].Radius);
            Arc2d a = new Arc2d(arcs[aidx]); // make a copy so the original is not effected
            // The copy starts at the current outline end, which may lie inside the arc body, so
            // that the new edge joins the outline exactly.
            a.SetStart(pl.End); // It could be body of arc but we dont care - we need to link last point exactly
            // When nothing is left of the arc, its end becomes a point and the step is redone from
            // there.
            if (a.Length < 1e-9) {
                points.Add(a.End);
                pidx = points.Count - 1;
                ispoint = true;
                return FromPoint(arcs, points, ref aidx, ref pidx, ref ispoint, pl);
            }
            HLine best = null;
            for (int i = 0; i < points.Count; ++i) {
                if (points[i].Tag == null) {
                    List<HLine> lineset = new List<HLine>(); // Package tag+heading
                    if (a.Distance(points[i]) < 1e-9) {
                        //point on arc - vertical line
                        Line2d lineToCheck = new Line2d(points[i], points[i]);
                        // A point already on the arc is reached along the arc itself, so its exit
                        // heading is the tangent there, the radius angle minus 90 degrees (arcs run CW).
                        double ang = a.Center.Angle(points[i]) - Calc.DEGTORAD90;
                        //ang is angle where tangent line will pop off the arc
                        lineset.Add(new HLine(lineToCheck, a.Param(points[i]), Calc.AngularDifferance(lastangle, ang, Direction.CW)));
                    } else {
                        Point2d pt0 = ci.TangentPoint(points[i], Side.LEFT);
                        Point2d pt1 = ci.TangentPoint(points[i], Side.RIGHT);

                        if (pt0 != null && a.IsCirclePointOnArc(pt0)) {
                            Line2d lineToCheck = new Line2d(pt0, points[i]);
                            if (ValidLine(pl, lineToCheck, a)) {
                                lineset.Add(new HLine(lineToCheck, a.Param(pt0), Calc.AngularDifferance(lastangle, lineToCheck.Angle, Direction.CW)));
                            }
                        }
                        if (pt1 != null && a.IsCirclePointOnArc(pt1)) {
                            Line2d lineToCheck = new Line2d(pt1, points[i]);
                            if (ValidLine(pl, lineToCheck, a)) {
                                lineset.Add(new HLine(lineToCheck, a.Param(pt1), Calc.AngularDifferance(lastangle, lineToCheck.Angle, Direction.CW)));
                            }
                        }
                    }
                    foreach (var l in lineset) if (best == null || l.CompareTo(best) < 0) {
                            best = l;
                            pidx = i;
                            ispoint = true;
                        }
                }
            }
            // Tangent lines to other arcs compete with the point lines above; whichever turns
            // least clockwise from the last heading wins.
            int ostart = -1;
            for (int i = 0; i < arcs.Count; ++i) {
                if (i != aidx) {
                    if (arcs[i].Length < 1e-9) continue;
                    Arc2d ar = arcs[i];
                    Circle2d ci2 = new Circle2d(ar.Center, ar.Radius);
                    var lines = CircleCircleTan(ci, ci2);
                    foreach (var l in lines) {
                        if (a.IsCirclePointOnArc(l.Start) && ar.IsCirclePointOnArc(l.End) && l.Length >= 1e-9 && ValidLine(pl, l, a)) {
                            HLine hl = new HLine(l, a.Param(l.Start), Calc.AngularDifferance(lastangle, l.Angle, Direction.CW)); ;
                            if (best == null || hl.CompareTo(best) < 0) {
                                best = hl;
                                ostart = i;
                                ispoint = false;
                            }
                        }
                    }
                }
            }
            aidx = ostart;
            if (best != null) {
                // Trims the copy to where the chosen line leaves it and adds only non-empty parts,
                // so no zero-length edge gets into the outline.
                a.SetEnd(best.l.Start);
                if (a.Length > 1e-9) pl.Add(a);
                if (best.l.Length > 1e-9) pl.Add(best.l.End);
                // The last node gets bulge 0 because the next edge from it is a straight line.
                pl[pl.NodeCount - 1] = new PolyPoint2d(best.l.End.x, best.l.End.y, 0);
                //replace the the arc we stared with with the residue
                if (arcs[oidx].Start.Distance(a.Start) < 1e-9) {
                    arcs[oidx].SetStart(a.End);
                } else if (arcs[oidx].End.Distance(a.End) < 1e-9) {
                    arcs[oidx].SetEnd(a.Start);
                } else {
                    Arc2d an = new Arc2d(arcs[oidx]);
                    an.SetStart(a.End);
                    arcs.Add(an);
                    arcs[oidx].SetEnd(a.Start);
                }
            }
            if (ispoint && best != null) {
                points[pidx].Tag = 1;
            }
            if (best == null) return null;
            return best.l.End;
        }


        /// <summary>Get next point on hull boundary</summary>
        /// <param name="arcs">List of arcs to search</param>
        /// <param name="points">List of points to search</param>
        /// <param name="aidx">Index to next arc</param>
        /// <param name="pidx">Index to next point</param>
        /// <param name="ispoint">If index to next point</param>
        /// <param name="pl">Partitial outline</param>
        private Point2d FromPoint(List<Arc2d> arcs, List<Point2d> points, ref int aidx, ref int pidx, ref bool ispoint, Poly2d pl) {
            var lastangle = Math.PI;
            if (pl.EdgeCount > 0)
                lastangle = pl.LastEdge.EndTangent;
            HLine best = null;
            int ostart = -1;
            for (int i = 0; i < points.Count; ++i) {
                // Points already used, and the current point, are skipped so the walk cannot stall
                // on its own vertex.
                if (points[i].Tag == null && i != pidx) {
                    Line2d lineToCheck = new Line2d(pl.End, points[i]);
                    if (ValidLine(pl, lineToCheck, null)) {
                        HLine hline = new HLine(lineToCheck, 0, Calc.AngularDifferance(lastangle, lineToCheck.Angle, Direction.CW));
                        if (best == null || hline.CompareTo(best) < 0) {
                            best = hline;
                            ostart = i;
                        }
                    }
                }
            }
            pidx = ostart;
            ispoint = true;
            for (int i = 0; i < arcs.Count; ++i) {
                if (arcs[i].Length < 1e-9) continue;
                Circle2d ci = new Circle2d(arcs[i].Center, arcs[i].Radius);
                List<Point2d> apoints = new List<Point2d>();

                Point2d tanset0 = ci.TangentPoint(pl.End, Side.LEFT);
                Point2d tanset1 = ci.TangentPoint(pl.End, Side.RIGHT);
                if (tanset0 != null && arcs[i].IsCirclePointOnArc(tanset0)) apoints.Add(tanset0);
                if (tanset1 != null && arcs[i].IsCirclePointOnArc(tanset1)) apoints.Add(tanset1);

                //if the continuos pline form from points intersects with arc then one of the tangent points may be wrong
                //That is because it will be found by going from one point to next.
                if (tanset0 == null && tanset1 == null && arcs[i].Distance(pl.End) < 1e-9 && arcs[i].End.Distance(pl.End) > 1e-9)
                    apoints.Add(pl.End);

                //two points not tangent to circle yet formed by an arc
                apoints.Add(arcs[i].Start);
                // An arc end equal to the outline end is left out to avoid a zero-length line back
                // to it.
                if (arcs[i].End.Distance(pl.End) > 1e-9)
                    apoints.Add(arcs[i].End);

                foreach (var p in apoints) {
                    Line2d lineToCheck = new Line2d(pl.End, p);
                    //right now we cannot tell its endpoints reflected like a vertical line so avoid calc
                    double angle = lineToCheck.Angle;
                    HLine hl;
                    // A zero-length candidate means the walk stands on the arc (not at its end); it
                    // gets turn 0 so continuing along the arc beats any other choice.
                    if (lineToCheck.Length < 1e-9) {
                        if (arcs[i].End.Distance(pl.End) <= 1e-9) continue;
                        angle = arcs[i].Center.Angle(lineToCheck.Start) + Calc.DEGTORAD90;
                        hl = new HLine(lineToCheck, 0, 0);
                    } else {
                        if (!ValidLine(pl, lineToCheck, null)) continue;
                        hl = (new HLine(lineToCheck, 0, Calc.AngularDifferance(lastangle, angle, Direction.CW)));
                    }
                    if (best == null || hl.CompareTo(best) < 0) {
                        best = hl;
                        aidx = i;
                        ispoint = false;
                    }
                }
            }
            if (ispoint && best != null) {
                points[pidx].Tag = 1; //mark as searched
            }
            if (best == null) return null;
            if (best.l.Length > 1e-9) pl.Add(best.l.End);
            // The last node gets bulge 0; FromArc adds the arc bulge later when it walks along it.
            pl[pl.NodeCount - 1] = new PolyPoint2d(best.l.End.x, best.l.End.y, 0);
            return best.l.End;
        }


        /// <summary>Find the tangent lines to two arcs</summary>
        /// <param name="ci1">First arc</param>
        /// <param name="ci2">Second arc</param>
        private List<Line2d> CircleCircleTan(Circle2d ci1, Circle2d ci2) {
            List<Line2d> lines = new List<Line2d>();

            int sign1 = 1; //  for external

            Point2d C = ci1.Center;
            Point2d D = ci2.Center;
            double d = C.Distance(D);
            // Concentric circles have no separate tangent direction, so no lines are returned.
            if (d < 0.000001) {
                return lines;
            }
            // Negated radii make the first pass give one outer tangent; flipping both signs after
            // a success gives the other one.
            double r1 = -ci1.Radius; // Need circles going around in opposite direction.
            double r2 = -ci2.Radius;

            double vx = (D.X - C.X) / d; //c to d vector normal
            double vy = (D.Y - C.Y) / d; //C to d vector normal

            for (int i = 0; i < 2; ++i) {

                double h2 = (r2 - r1) / d; // normal of cd with radii factored out
                // A negative value means one circle lies inside the other and has no outer
                // tangent.
                double h22 = 1.0 - h2 * h2; 

                if (h22 >= 0) {
                    h22 = Math.Sqrt(h22);

                    // vx vy is normal vector from c to d.
                    double nx = h2 * vx - sign1 * vy * h22;
                    double ny = h2 * vy + sign1 * vx * h22;

                    Line2d ln = new Line2d(C.X - nx * r1, C.Y - ny * r1, D.X - nx * r2, D.Y - ny * r2);
                    lines.Add(ln);
                    r1 = -r1;
                    r2 = -r2;
                }

            }
            return lines;
        }

        /// <summary>Find the start point for the convex hull</summary>
        /// <param name="arcs">List of arcs to search for starting point</param>
        /// <param name="points">List of points to search for starting point</param>
        /// <param name="pidx">Set to point index of the starting point</param>
        /// <param name="aidx">Set to arc index of the starting point</param>
        /// <param name="ispoint">If a point set to true</param>
        private Point2d FindStartPoint(List<Arc2d> arcs, List<Point2d> points, out int pidx, out int aidx, out bool ispoint) {
            Point2d start = null;
            aidx = -1;
            pidx = -1;
            ispoint = false;
            // Sorting points moves them, so the pidx returned by this method always refers to the
            // sorted order.
            points.Sort((a, b) => a.CompareTo(b));
            for (int i = 0; i < points.Count; ++i) {
                Point2d p = points[i];
                p.Tag = null; //mark as unused
                if (start == null || (Calc.Equals(p.y, start.y, 1e-9) && p.x < start.x) || p.y < start.y - 1e-9) {
                    pidx = i;
                    ispoint = true;
                    start = p;
                }
            }
            for (int i = 0; i < arcs.Count; ++i) {
                Point2d p = arcs[i].Start;
                if (start == null || (Calc.Equals(p.y, start.y, 1e-9) && p.x < start.x) || p.y < start.y - 1e-9) {
                    aidx = i;
                    ispoint = false;
                    start = p;
                }
                p = arcs[i].End;
                if (start == null || (Calc.Equals(p.y, start.y, 1e-9) && p.x < start.x) || p.y < start.y - 1e-9) {
                    aidx = i;
                    ispoint = false;
                    start = p;
                }
                // The lowest point of the full circle is tested too, since an arc body can reach
                // lower than both of its ends.
                p = new Point2d(arcs[i].Center.x, arcs[i].Center.y - arcs[i].Radius);
                if (arcs[i].IsCirclePointOnArc(p)) {
                    if (start == null || (Calc.Equals(p.y, start.y, 1e-9) && p.x < start.x) || p.y < start.y - 1e-9) {
                        aidx = i;
                        ispoint = false;
                        start = p;
                    }
                }

            }
            return start;
        }

        /// <summary>Always treats the point as outside the rectangle formed by four points</summary>
        private bool Internal(Point2d pt, Point2d p1, Point2d p2, Point2d p3, Point2d p4) {
            return false;
        }
    }
}
