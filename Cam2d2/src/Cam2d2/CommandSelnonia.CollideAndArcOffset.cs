/*
 * Runs interactive geometry experiments for one command class: limiting an arc sweep by collision,
 * testing convex bodies for overlap and depenetration, plotting tabulated bending data, wrapping
 * an ellipse onto a circular arc, and pairing and offsetting two selected polylines as arc pairs.
 * Selected entities become regions, which CreateBody triangulates into rigid bodies. These are
 * tested against copies that follow the cursor inside GetPoint tracking callbacks, and those
 * callbacks move bodies in place on every update. The arc-offset path runs TestArcOffset, then arc
 * splitting by shared parameters, then OffsetArcs, then SplitArcs, and writes its results into the
 * drawing through CadAPI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public partial class CommandSelnonia : IUserCommand
    {
        /// <summary>
        /// Finds how far the moving polygons can rotate about cp in direction dir before a
        /// qualifying node meets a static polygon edge. On entry ang is the requested sweep; on
        /// exit it is the reduced limit, and it is only ever lowered. Only nodes inside bb and away
        /// from the pivot take part. pnt may be null, and then nothing is drawn.
        /// </summary>
        private void ShootArc(List<Poly2d> stat, List<Poly2d> mov, Point2d cp, Direction dir, ref double ang, Painter pnt, Extents2d bb)
        {
            if(pnt != null)
                pnt.DrawMarkT(cp.x, cp.y, MarkType.Cross, 3);

            CoreAPI.TemporaryInfoText = ad.ajm.dkb();
            
            foreach(Poly2d m in mov)
            {
                for(int i = 0; i < m.NodeCount; i++)
                {
                    Point2d bt = m[i];

                    // A node closer than 0.0001 to the pivot would have a near-zero-radius path
                    // circle, so it is skipped; nodes outside bb are skipped too.
                    if(!bb.Contains(bt) || bt.Distance(cp) < 0.0001)
                        continue;

                    Point2d pv = m[i - 1];
                    Point2d nx = m[i + 1];
                    
                    // The neighbours feed a side test that keeps only nodes lying on the LINKS
                    // side of the line pv–nx, within 1e-6.
                    if(bt.Side(pv, nx, 1e-6) != Side.LINKS)
                        continue;

                    // The swept arc's box, padded by 1e-6, acts as a broad filter: a static edge
                    // whose box misses it cannot be reached during this rotation.
                    Extents2d ext = Arc2d.CreateCSA(cp, bt, ang, dir).Extents;
                    ext.Offset(1e-6);
                    // Every position of the node during the rotation lies on this circle, so
                    // contacts are where the circle meets a static edge.
                    Circle2d c = new Circle2d(cp, cp.Distance(bt));

                    foreach(Poly2d s in stat)
                    {
                        foreach(Arc2d a in s)
                        {
                            if(!ext.Overlaps(a.Extents))
                                continue;

                            // Each static segment is treated as the chord line from
                            // Line2d.CreateFromArc, and only crossings within that chord's length
                            // come back.
                            List<Point2d> isms = IntersectCircleLine(Line2d.CreateFromArc(a), c);

                            if(isms.Count > 0)
                            {
                                // With two crossings, the arc from bt to the nearer one (the
                                // shorter Length) is kept, because the node reaches it first.
                                Arc2d star = Arc2d.CreateCSE(cp, bt, isms[0], dir);
                                
                                if(isms.Count > 1)
                                {
                                    Arc2d enderstar = Arc2d.CreateCSE(cp, bt, isms[1], dir);
                                    if(enderstar.Length < star.Length)
                                        star = enderstar;
                                }

                                // oang is the node's travel direction at the hit point: the radial
                                // angle from cp turned a quarter turn, minus for CW and plus
                                // otherwise.
                                double oang = cp.Angle(star.End);

                                if(dir == Direction.CW)
                                    oang -= Math.PI / 2;
                                else
                                    oang += Math.PI / 2;
                                
                                // A hit counts only when that travel direction falls in the
                                // half-turn taken clockwise from the edge's reversed direction to
                                // its forward direction, so only approaches from one side of the
                                // edge limit the rotation. The sweep must also be smaller than the
                                // current limit.
                                if(Calc.IsAngleBetween(oang, a.End.Angle(a.Start), a.Start.Angle(a.End), Direction.CW) && star.SweepAngle < ang)
                                {
                                    ang = star.SweepAngle;
     
                                    // A limit of zero or less means the node already touches the
                                    // edge; the box mark shows where.
                                    if(ang <= 0 && pnt != null)
                                        pnt.DrawMarkT(star.End.x, star.End.y, MarkType.Box, 2);
                                }
                            }

                            // Once ang is zero or below no rotation is left, so the search ends
                            // early.
                            if(ang <= 0)
                                return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0, 1 or 2 points where circle c meets segment l, using the parametric roots from
        /// Intersect2d and keeping roots in [0,1] widened by 1e-6. For a segment from (0,0) to
        /// (10,0) and a circle of radius 5 at (5,0), (10t−5)² = 25 gives t = 0 and t = 1, and both
        /// end points are kept.
        /// </summary>
        private List<Point2d> IntersectCircleLine(Line2d l, Circle2d c)
        {
            int cnt = Intersect2d.CircleLineParametric(c, l, out double star, out double ender);
            List<Point2d> rtn = new List<Point2d>();

            if(cnt > 0 && star > -1e-6 && star < 1 + 1e-6)
                rtn.Add(new Point2d(l.X1 + l.DX * star, l.Y1 + l.DY * star));

            // The second root is read only when the count says it exists.
            if(cnt > 1 && ender > -1e-6 && ender < 1 + 1e-6)
                rtn.Add(new Point2d(l.X1 + l.DX * ender, l.Y1 + l.DY * ender));

            return rtn;
        }

        /// <summary>
        /// Moves the moving bodies, region rm and point cg by cursor − cg, then reports whether any
        /// moved body overlaps a body stored in grid. The bodies and rm stay moved after the call,
        /// so the cg passed in must match where they currently are. It follows the same
        /// broad-to-narrow order as the tracking callback in Overlap.
        /// </summary>
        private bool CheckOverlap(Region2d rm, ExtentsGrid2d<MPR.RigidBody> grid, List<MPR.RigidBody> mov, Point2d cg, Point2d cursor, Extents2d bbs)
        {
            double ddx = cursor.x - cg.x, ddy = cursor.y - cg.y;
            Extents2d mc = new Extents2d();

            foreach(MPR.RigidBody rb in mov)
            {
                rb.Translate(new Vector2d(ddx, ddy));
                // mc collects the union of the moved bodies' boxes, which serves as the
                // broad-phase box for the whole moving set.
                mc.Append(rb.Extents);
            }

            cg.Translate(ddx, ddy);
            rm.Translate(ddx, ddy);

            // Only the part of that box inside bbs, the static set's box, can hold contacts; an
            // invalid overlap means the two sets are apart, and the result is false.
            Extents2d los = mc.GetOverlap(bbs);

            if(los.Valid)
            {
                // grid narrows the static bodies to those whose cells meet los; an empty set ends
                // the test.
                Set<MPR.RigidBody> lap = grid.FindOverlapping(los);

                if(lap.Count > 0)
                {
                    foreach(MPR.RigidBody s in mov)
                    {
                        if(s.Extents.Overlaps(los))
                        {
                            foreach(MPR.RigidBody rb in lap)
                            {
                                // The cheap box test runs before MPR.Mpr.Overlaps with its 0.01
                                // and 20 arguments, and the first confirmed pair returns true.
                                if(s.Extents.Overlaps(rb.Extents) &&
                                    MPR.Mpr.Overlaps(s, rb, 0.01, 20))
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs a depenetration demo. The first selection becomes static triangulated bodies drawn
        /// in yellow, and a second pick gives one polygon that follows the cursor. Each tracking
        /// update draws the contact point and vector for every static body the polygon collides
        /// with. After the final pick, the polygon and its Minkowski difference with each colliding
        /// body are added to the drawing.
        /// </summary>
        private void Collide()
        {
            InputSelect star = new InputSelect(ad.ajm.jkm(), ad.ajm.dkb(), InputSelectStyle.Reselect);

            if(star.Activate() != InputResult.OK)
                return;

            Region2d rm = new Region2d();

            foreach(LinkListNode<Entity> es in star.SelectedEntites)
                rm.Add(es.Data.ToRegion());

            // The bodies are triangles from CreateBody, so drawing each pl shows the
            // decomposition.
            List<MPR.RigidBody> stat = CreateBody(rm);

            foreach(MPR.RigidBody rb in stat)
                CadAPI.AddPoly(rb.pl, CadColor.Yellow);

            CoreAPI.Redraw();

            // Select static polygon
            CoreAPI.SelectEntity(out LinkListNode<Entity> ender, ad.ajm.rzs());
            Poly2d ps = ender.Data.ToPoly();
            // Closing, forcing clockwise order and flattening with 0.1 give a polygon of straight
            // edges with one winding before it becomes a rigid body.
            ps.Closed = true;
            ps.Direction = Direction.CW;
            ps = ps.Flatten(0.1);
            
            MPR.RigidBody bm = new MPR.RigidBody(ps);

            // Select point
            Stopwatch sw = new Stopwatch();
            CoreAPI.GetPoint(out Point2d p, null, LTF.SpecifyCorner, s =>
            {
                // The delta is measured from bm's current center, so bm is re-centred on the
                // cursor at every update, however far it moved before.
                double ddx = s.TrackingPoint.x - bm.Center.x, ddy = s.TrackingPoint.y - bm.Center.y;

                bm.Translate(new Vector2d(ddx, ddy));

                Vector2d v = new Vector2d();
                Vector2d pt, nor;
                Painter pnt = s.GetPainter();

                sw.Restart();

                pnt.DrawPathT(DirectDrawUtil.ToPath(bm.pl));

                // Found max poi and max nor
                List<Pair<Vector2d, Vector2d>> max = new List<Pair<Vector2d, Vector2d>>();

                foreach(MPR.RigidBody s1 in stat)
                {
                    // v is created once before the loop and passed by ref, so each call starts
                    // from whatever the previous call left in it. Only bodies reported as
                    // colliding add their (v, pt) pair.
                    if(MPR.Mpr.collideAndFindPoint(s1, bm, ref v, out pt, out nor, pnt))
                        max.Add(new Pair<Vector2d, Vector2d>(v, pt));
                }

                sw.Stop();

                // Sort max by biggest length
                max.Sort((m1, m2) => {return m2.First.Length.CompareTo(m1.First.Length);});

                // Draw depenetration vectors
                foreach(Pair<Vector2d, Vector2d> m in max)
                {
                    v = m.First;
                    pt = m.Second;
                    pnt.DrawMarkT(pt.x, pt.y, MarkType.Triangle, 3);
                    pnt.DrawLineT(pt.x, pt.y, pt.x + v.x, pt.y + v.y); // Draw depenetration
                }
            }, null, GetPointFlags.SetLastPoint);
            // Centring bm on the picked point fixes its final position independently of the last
            // tracking update.
            bm.Translate(new Vector2d(p.x - bm.Center.x, p.y - bm.Center.y));

            // Add polygons to db
            CadAPI.AddPoly(bm.pl, CadColor.Yellow);

            foreach(MPR.RigidBody s in stat)
            {
                Vector2d v = new Vector2d();
                Vector2d pt, nor; // pt = point on minkowski difference surface, nor = surface normal

                if(!MPR.Mpr.collideAndFindPoint(s, bm, ref v, out pt, out nor, null))
                    continue;

                // Mink is built only for bodies that collide with bm at its final position.
                Poly2d mink = MPR.Mpr.Mink(bm, s);

                CadAPI.AddPoly(mink);
            }
        }

        /// <summary>
        /// Times a broad and narrow overlap test while a second selection follows the cursor over
        /// the first. The first selection is triangulated into stationary bodies stored in a grid,
        /// and the second into moving bodies translated about their centroid. Each update draws the
        /// moving box, the static box and their overlap, and draws the moving region in another
        /// colour when an overlap is found. The slowest update, in milliseconds, is echoed at the
        /// end.
        /// </summary>
        private void Overlap()
        {
            InputSelect star = new InputSelect(ad.ajm.ryr(), ad.ajm.dkb(), InputSelectStyle.Reselect);

            if(star.Activate() != InputResult.OK)
                return;

            Region2d reg = new Region2d();

            foreach(LinkListNode<Entity> es in star.SelectedEntites)
                reg.Add(es.Data.ToRegion());

            // bbs is taken before reg is reused for the second selection, so it keeps the static
            // set's box.
            Extents2d bbs = reg.Extents;

            List<MPR.RigidBody> stationary = CreateBody(reg);

            // The cell size is the larger side of the static box divided by the number of selected
            // entities; a 100 by 40 box from 5 entities gives cells of 20.
            ExtentsGrid2d<MPR.RigidBody> grid = new ExtentsGrid2d<MPR.RigidBody>(Math.Max(reg.Extents.Width, reg.Extents.Height) / (double)star.SelectedEntites.Count);

            foreach(MPR.RigidBody rb in stationary)
                grid.Add(rb);
            
            star = new InputSelect(ad.ajm.rzj(), ad.ajm.dkb(), InputSelectStyle.Reselect);

            if(star.Activate() != InputResult.OK)
                return;

            reg = new Region2d();

            foreach(LinkListNode<Entity> es in star.SelectedEntites)
                reg.Add(es.Data.ToRegion());

            List<MPR.RigidBody> mov = CreateBody(reg);
            // cg is the moving set's centroid. The callback captures it and moves it with the
            // bodies, so each delta is measured from the current position.
            Point2d cg = reg.Centroid;

            double max = 0;

            CoreAPI.GetPoint(out Point2d p, null, LTF.SpecifyCorner, s =>
            {
                double ddx = s.TrackingPoint.x - cg.x, ddy = s.TrackingPoint.y - cg.y;
                Extents2d mc = new Extents2d();

                foreach(MPR.RigidBody rb in mov)
                {
                    rb.Translate(new Vector2d(ddx, ddy));
                    mc.Append(rb.Extents);
                }

                // reg moves with the bodies because it is what gets drawn at the end of the
                // update.
                reg.Translate(ddx, ddy);
                cg.Translate(ddx, ddy);

                // Draw
                Painter pnt = s.GetPainter();

                pnt.Color = 32768;

                // This is the same broad phase as in CheckOverlap: the moving box clipped to the
                // static box.
                Extents2d los = mc.GetOverlap(bbs);

                pnt.Color = 16776960;

                pnt.DrawRectangleT(mc.Left, mc.Bottom, mc.Right, mc.Top);
                pnt.DrawRectangleT(bbs.Left, bbs.Bottom, bbs.Right, bbs.Top);

                pnt.Color = 255;

                pnt.DrawRectangleT(los.Left, los.Bottom, los.Right, los.Top);

                pnt.Color = 32768;

                Stopwatch sw = new Stopwatch();

                sw.Start();

                if(los.Valid)
                {
                    Set<MPR.RigidBody> lap = grid.FindOverlapping(los);

                    if(lap.Count > 0)
                    {
                        bool over = false;

                        // Breaking out of both loops on the first hit keeps the colour set for the
                        // overlap and stops the timed work as soon as one contact is confirmed.
                        foreach(MPR.RigidBody s1 in mov)
                        {
                            if(s1.Extents.Overlaps(los))
                            {
                                foreach(MPR.RigidBody rb in lap)
                                {
                                    if(s1.Extents.Overlaps(rb.Extents) &&
                                        MPR.Mpr.Overlaps(s1, rb, 0.01, 20))
                                    {
                                        pnt.Color = 16711680;
                                        over = true;
                                        break;
                                    }
                                }
                            }
                            if(over)
                                break;
                        }
                    }
                }

                sw.Stop();

                // max keeps the largest update time seen, and it is echoed after the pick.
                if(sw.ElapsedMilliseconds > max)
                    max = sw.ElapsedMilliseconds;

                CoreAPI.TemporaryInfoText = sw.ElapsedMilliseconds + ad.ajm.ryt();

                pnt.DrawPathT(DirectDrawUtil.ToPath(reg));
            }, null, GetPointFlags.SetLastPoint);

            CoreAPI.EchoLine(max + ad.ajm.ryt());
        }

        // Split all intersecting polygons into convex bodies
        private List<MPR.RigidBody> CreateBody(Region2d r)
        {
            List<MPR.RigidBody> rtn = new List<MPR.RigidBody>();

            // r is reassigned to the triangulated result, and each of its polygons, a triangle,
            // becomes one rigid body.
            r = new Decompose2d().Triangulate(r);

            foreach(Poly2d pl in r)
                rtn.Add(new MPR.RigidBody(pl));

            return rtn;
        }

        /// <summary>
        /// Plots four polylines against the tabulated lengths on x: bend angle, ratio, mat divided
        /// by bend, and mat divided by ratio. The lists are matched by index, so all of them must
        /// keep the same count.
        /// </summary>
        private void Curves()
        {
            // m
            List<double> len = new List<double>();
            len.Add(10);
            len.Add(20);
            len.Add(30);
            len.Add(40);
            len.Add(50);
            len.Add(100);

            // degrees
            List<double> bend = new List<double>();
            bend.Add(1.3); // 10mm
            bend.Add(2.9); // 20mm
            bend.Add(5.4); // 30mm
            bend.Add(8.9); // 40mm
            bend.Add(11.8); // 50mm
            bend.Add(25); // 100mm

            // m/m
            List<double> ratio = new List<double>();
            // 0.2494e3 is 249.4; the e3 factor scales every ratio value by a thousand.
            ratio.Add(0.2494e3); // 10mm
            ratio.Add(0.1036e3); // 20mm
            ratio.Add(0.0596e3); // 30mm
            ratio.Add(0.0396e3); // 40mm
            ratio.Add(0.0285e3); // 50mm
            ratio.Add(0.0097e3); // 100mm

            double mat = 210;

            Poly2d lengr = new Poly2d();
            Poly2d jour = new Poly2d();
            Poly2d bendr = new Poly2d();
            Poly2d rath = new Poly2d();

            for(int i = 0; i < len.Count; i++)
            {
                lengr.Add(new Point2d(len[i], bend[i]));
                jour.Add(new Point2d(len[i], ratio[i]));
                // For length 10 and bend 1.3 this gives 1 / 1.3 × 210 ≈ 161.5.
                double cirm = 1 / bend[i] * mat;
                bendr.Add(new Point2d(len[i], cirm));
                // For length 10 this gives 210 / 249.4 ≈ 0.842.
                rath.Add(new Point2d(len[i], mat / ratio[i]));
            }

            CadAPI.AddPoly(lengr);
            CadAPI.AddPoly(jour, CadColor.Yellow);
            CadAPI.AddPoly(bendr, CadColor.Green);
            CadAPI.AddPoly(rath, CadColor.Cyan);
        }

        /// <summary>
        /// Wraps a selected ellipse around a selected circle. The ellipse's x position maps to an
        /// angle along an arc whose length is twice the major radius, and its y position maps to a
        /// radial distance inward from the circle radius plus the minor radius. The result is a
        /// closed, arc-fitted polyline drawn in green, and the guide arc is drawn in yellow.
        /// </summary>
        private void BendEllipse()
        {
            // Select ellipse
            CoreAPI.SelectEntity(out LinkListNode<Entity> ann, ad.ajm.mqt());

            // Select circle
            CoreAPI.SelectEntity(out LinkListNode<Entity> arn, ad.ajm.mml());
            // The picks must be an ellipse and then a circle; with any other entity the as cast
            // yields null.
            Ellipse2d el = (ann.Data as EntityEllipse).Ellipse;
            Circle2d otus = (arn.Data as EntityCircle).Circle;

            double major = el.MajorRadius, minor = el.MinorRadius;

            // The guide arc starts straight above the centre at the circle radius plus the minor
            // radius. Its length equals the full major axis, so the ellipse's axis line keeps its
            // length along that outer radius.
            Arc2d tw = Arc2d.CreateCSL(otus.Center, otus.Center.Polar(Math.PI / 2, otus.Radius + el.MinorRadius), el.MajorRadius * 2);
            CadAPI.AddArc(tw, CadColor.Yellow);

            double maxR = otus.Radius + el.MinorRadius;
            double maxC = el.MajorRadius * 2;

            Point2d ab = otus.Center;
            Poly2d plt = new Poly2d();
            
            for(int i = 0; i <= 1000; i++)
            {
                // There are 1001 samples from 0 to 2π, and the last one repeats the first.
                double tc = i / 1000.0 * 2 * Math.PI;

                double x = major * Math.Cos(tc);
                double y = minor * Math.Sin(tc);

                // tc = 0 gives x = major and y = 0, so r = maxR and c = 1, the arc's end angle; tc
                // = π gives c = 0, the start angle. tc = π/2 gives y = minor, so r equals the
                // circle's radius and that edge of the ellipse lies on the circle.
                double r = maxR - y;
                double c = (x + el.MajorRadius) / maxC;

                c = tw.StartAngle + c * tw.SweepAngle;
                
                Point2d pt = ab.Polar(c, r);
                plt.Add(pt);
            }
            
            plt.Closed = true;
            plt = plt.ArcFit(0.001);
            CadAPI.AddPoly(plt, CadColor.Green);
        }

        /// <summary>
        /// Prompts for tolerance, angle, minimum length and offset. It then pairs two selected
        /// polylines by a shared set of parameter breaks, fits one arc per interval on each,
        /// offsets the pairs and feeds them to SplitArcs to build a PartPoly. The settings and the
        /// values SplitArcs returns in ank, fin and tnf are echoed at the end.
        /// </summary>
        private void TestArcOffset()
        {
            Material2 mater;
            Machine2 mav;
            CamAPI.GetMatMac(out mater, out mav);

            // thick comes from the current material. theta is entered in degrees, converted before
            // use and converted back for the echo.
            double min = 0.01, theta = 1, thick = mater.Thickness, den = 0.2, off = 1;

            CoreAPI.GetDouble(ref min, ad.ajm.jag(), null, null, ad.ajm.dkb());
            CoreAPI.GetDouble(ref theta, ad.ajm.rxz(), null, null, ad.ajm.dkb());
            CoreAPI.GetDouble(ref den, ad.ajm.mvu(), null, null, ad.ajm.dkb());
            CoreAPI.GetDouble(ref off, ad.ajm.jco(), null, null, ad.ajm.dkb());

            theta *= Calc.DEG2RAD;
            InputSelect ac = new InputSelect(ad.ajm.jkm(), ad.ajm.dkb(), InputSelectStyle.Reselect);

            if(ac.Activate() != InputResult.OK)
                return;

            // Exactly two entities are required; any other count ends the command without a
            // message.
            if(ac.SelectedEntites.Count != 2)
                return;
            
            List<Poly2d> polys = new List<Poly2d>();

            foreach(LinkListNode<Entity> n in ac.SelectedEntites)
                polys.Add(n.Data.ToPoly());

            Poly2d p0 = polys[0];
            Poly2d p1 = polys[1];
            
            // Find arc lengths
            List<double> lengs = GetParsPoly(p0);
            // Parameters from GetParsPoly for both polylines are merged, sorted and de-duplicated
            // within 1e-6, so every interval lies between consecutive breaks of either curve.
            lengs.AddRange(GetParsPoly(p1));
            lengs.Sort();
            lengs = Calc.Unique(lengs, 1e-6);

            // Split arcs along the parameter lines
            List<Pair<Arc2d, Arc2d>> arcs = new List<Pair<Arc2d, Arc2d>>();

            for(int i = 1; i < lengs.Count; i++)
            {
                double pile = lengs[i - 1];
                double tree = lengs[i];
                double loaf = 0.5 * (pile + tree);

                // Each interval gives one three-point arc per polyline, through its start, its
                // midpoint parameter and its end.
                Arc2d rabbit = Arc2d.Create3p(p0.Eval(pile), p0.Eval(loaf), p0.Eval(tree));
                Arc2d bird = Arc2d.Create3p(p1.Eval(pile), p1.Eval(loaf), p1.Eval(tree));

                // When both arcs are shorter than den, the interval is merged into the next one by
                // pulling lengs[i] back to the interval's start. With breaks 0, 0.1 and 5, if both
                // arcs over 0–0.1 are shorter than den, the next interval runs from 0 to 5. A
                // short interval at the very end is not added.
                if(rabbit.Length < den && bird.Length < den)
                    lengs[i] = lengs[i - 1];
                else
                    arcs.Add(new Pair<Arc2d, Arc2d>(rabbit, bird));
            }

            // Offset
            arcs = OffsetArcs(arcs, off, min, theta, thick, den);

            // Create part polygon
            PartPoly ring = new PartPoly();
            // ank and fin start at zero and tnf at double.MaxValue; SplitArcs updates all three by
            // ref over every pair.
            double ank = 0;
            double fin = 0;
            double tnf = double.MaxValue;

            for(int i = 0; i < arcs.Count; i++)
                SplitArcs(arcs[i].First, arcs[i].Second, min, theta, thick, den, ref ank, ref fin, ref tnf, ring);

            CadAPI.AddPoly(ring.ToPoly());

            // Each node of the result is plotted with PlotVector in yellow.
            for(int i = 0; i < ring.NodeCount; i++)
                PlotVector(ring[i], CadColor.Yellow, 1);

            theta *= Calc.RAD2DEG;
            ank *= Calc.RAD2DEG;

            CoreAPI.EchoLine(theta + ad.ajm.dkl() + min + ad.ajm.dkl() + den);
            CoreAPI.EchoLine(ad.ajm.rzt() + ank + ad.ajm.rzu() + fin + ad.ajm.rzv() + tnf);
        }

        /// <summary>
        /// Replaces each arc pair with the pieces from OffsetDivideArc, inserts bridging pieces
        /// wherever consecutive results do not meet, draws all pieces and marks where pieces cross.
        /// Offsets below 1e-4 return the input list unchanged.
        /// </summary>
        private List<Pair<Arc2d, Arc2d>> OffsetArcs(List<Pair<Arc2d, Arc2d>> arcs, double off, double acc, double angdiff, double thick, double minlen)
        {
            if(off < 1e-4)
                return arcs;

            List<List<Pair<Arc2d, Arc2d>>> all = new List<List<Pair<Arc2d, Arc2d>>>();

            for(int i = 0; i < arcs.Count; i++)
                all.Add(OffsetDivideArc(arcs[i].First, arcs[i].Second, off, thick, acc, minlen));

            List<Pair<Arc2d, Arc2d>> slacker = new List<Pair<Arc2d, Arc2d>>();

            for(int i = 0; i < all.Count; i++)
            {
                // Check continuity
                if(i > 0)
                {
                    // The end of the previous pair's last piece is compared with the start of the
                    // current pair's first piece on both curves; a gap over 1e-6 on either curve
                    // calls for a bridge.
                    Point2d pb0 = all[i - 1][all[i - 1].Count - 1].First.End;
                    Point2d pb1 = all[i - 1][all[i - 1].Count - 1].Second.End;
                    
                    Point2d c0 = all[i][0].First.Start;
                    Point2d c1 = all[i][0].Second.Start;

                    if(pb0.Distance(c0) > 1e-6 || pb1.Distance(c1) > 1e-6)
                    {
                        Arc2d pa0 = arcs[i - 1].First;
                        Arc2d a0 = arcs[i].First;
                        Arc2d pa1 = arcs[i - 1].Second;

                        // Calculate angle differance and reverse if needed
                        double opang = pa0.EndTangent;
                        double ang = a0.StartTangent;
                        double ttm = Calc.AngularDifferance(opang, ang, Direction.CW);

                        if(ttm > Math.PI)
                            Calc.Swap(ref opang, ref ang);

                        if(ang < opang)
                            ang += 2 * Math.PI;
                    
                        Poly2d ringer = new Poly2d();
                        Poly2d lue = new Poly2d();

                        // ec steps by 0.1 up to 1.01, so floating-point accumulation still lets
                        // the step near 1.0 run, giving 11 samples from opang to ang.
                        for(double ec = 0; ec <= 1.01; ec += 0.1)
                        {
                            double ctc = opang + (ang - opang) * ec;

                            // Find corner of new arc + line from pa0 end to pa1 end
                            Point2d circ = GetEllipseCenter(pa0.End, pa1.End, ctc, off, thick);
                            
                            var by = new Point3d(pa0.End.x, pa0.End.y, 0);
                            var ty = new Point3d(pa1.End.x, pa1.End.y, -thick);

                            // pans runs from pa0's end at height 0 to pa1's end at height −thick.
                            // Adding it to circ and dropping z shifts circ by pa1.End − pa0.End,
                            // so the second bridge is the first one moved by the same offset as
                            // the previous pair's ends.
                            Vector3d pans = ty - by;

                            var ind = new Point3d(circ.x, circ.y, 0) + pans;
                            Point2d cop = new Point2d(ind.x, ind.y);

                            ringer.Add(circ);
                            lue.Add(cop);
                        }
                        
                        // In the swapped case the samples ran from the far end, so both bridges
                        // are reversed back into travel order.
                        if(ttm > Math.PI)
                        {
                            ringer.Reverse();
                            lue.Reverse();
                        }

                        CadAPI.AddPoly(ringer, CadColor.Yellow);
                        CadAPI.AddPoly(lue, CadColor.Cyan);

                        // Each edge of the bridges becomes a pair, with the same index on both
                        // curves, so the pairs stay aligned. The bridges enter slacker before the
                        // current pair's pieces.
                        for(int q = 0; q < ringer.EdgeCount; q++)
                            slacker.Add(new Pair<Arc2d, Arc2d>(ringer.Arc(q), lue.Arc(q)));
                    }

                }

                for(int q = 0; q < all[i].Count; q++)
                {
                    CadAPI.AddArc(all[i][q].First, CadColor.Yellow);
                    CadAPI.AddArc(all[i][q].Second, CadColor.Cyan);

                    slacker.Add(all[i][q]);
                }
            }

            // Find intersections between parts => elongation
            for(int i = 0; i < slacker.Count; i++)
            {
                // Every pair with i < j is compared on both curves, and only the first
                // intersection point from ArcArc is examined.
                Arc2d pas0 = slacker[i].First;
                Arc2d pas1 = slacker[i].Second;

                for(int j = i + 1; j < slacker.Count; j++)
                {
                    Arc2d pa0 = slacker[j].First;
                    Arc2d pa1 = slacker[j].Second;

                    List<Point2d> arc = Intersect2d.ArcArc(pas0, pa0);
                    List<Point2d> lar = Intersect2d.ArcArc(pas1, pa1);

                    if(arc.Count > 0)
                    {
                        Point2d isect = arc[0];
                        double e0 = pas0.Start.Distance(isect);
                        double e1 = pas0.End.Distance(isect);

                        double p0 = pa0.Start.Distance(isect);
                        double p1 = pa0.End.Distance(isect);

                        // A point is added only if it lies more than 1e-6 from both ends of at
                        // least one of the two arcs, so adjacent pieces meeting end to end are not
                        // marked.
                        if((e0 > 1e-6 && e1 > 1e-6) || (p0 > 1e-6 && p1 > 1e-6))
                            CadAPI.AddPoint(isect);
                    }

                    if(lar.Count > 0)
                    {
                        Point2d isect = lar[0];
                        double e0 = pas1.Start.Distance(isect);
                        double e1 = pas1.End.Distance(isect);

                        double p0 = pa1.Start.Distance(isect);
                        double p1 = pa1.End.Distance(isect);

                        if((e0 > 1e-6 && e1 > 1e-6) || (p0 > 1e-6 && p1 > 1e-6))
                            CadAPI.AddPoint(isect);
                    }
                }
            }
            // The returned list holds bridges and offset pieces in order; the marked points go
            // only into the drawing and do not change the list.
            return slacker;
        }
    }
}
