/*
 * Geometry helpers and interactive test routines for one command. Two recursive routines take a
 * top contour arc at height 0 and its matching bottom arc at depth -thick. They halve both arcs
 * together at parameter 0.5 until each piece pair meets a tolerance. OffsetDivideArc returns
 * offset arc pairs, and SplitArcs appends tool points with tilt vectors to a PartPoly. The
 * remaining routines prompt for a selection, run a library computation (hull, grid dilation,
 * clustering, line duality, shape similarity, offsets) and draw or echo the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using LTF = DALVEREX.DORROTRA.LTF;

using Path = System.IO.Path;

using DALVEREX.Genamo;
using Genamo = DALVEREX.Genamo;

using Activator = DALVEREX.DORROTRA.Activator;
using System.Windows;
using Newtonsoft.Json;
using System.Windows.Forms;
using DALVEREX.DORROTRA.Nest2;


namespace Cam2d2
{
	public partial class CommandSelnonia : IUserCommand
    {
        /// <summary>
        /// Treats a1 as the top contour and a2 as the bottom one, both sampled at start, end, mid,
        /// quarter and three-quarter. Each top sample is moved by GetEllipseCenter, and its bottom
        /// partner is moved by the same 3D vector, so the tilt between them is kept. Arcs through
        /// the moved start, mid and end points are accepted when the quarter samples lie within acc
        /// of them. Otherwise both arcs are halved and recursed, so pairs come out in order from
        /// start to end. minlen is only passed on to the recursive calls.
        /// </summary>
        private List<Genamo.Pair<Arc2d, Arc2d>> OffsetDivideArc(Genamo.Arc2d a1, Genamo.Arc2d a2, double off, double thick, double acc, double minlen)
        {
            List<Genamo.Pair<Arc2d, Arc2d>> result = new List<Pair<Arc2d, Arc2d>>();

            // The out values are tangent directions at those parameters, used as the dir argument
            // of GetEllipseCenter in the same way as StartTangent and EndTangent.
            double v1t, v1m, v1b;
            Point2d v1c1 = a1.Eval(0.5, out v1t);
            Point2d v1c2 = a1.Eval(0.25, out v1m);
            Point2d v1c3 = a1.Eval(0.75, out v1b);
            Point2d v2c1 = a2.Eval(0.25);
            Point2d v2c2 = a2.Eval(0.75);

            Point2d top0 = GetEllipseCenter(a1.Start, a2.Start, a1.StartTangent, off, thick);
            Point2d top1 = GetEllipseCenter(a1.End, a2.End, a1.EndTangent, off, thick);
            Point2d top2 = GetEllipseCenter(a1.MidPoint, a2.MidPoint, v1t, off, thick);
            Point2d top3 = GetEllipseCenter(v1c2, v2c1, v1m, off, thick);
            Point2d top4 = GetEllipseCenter(v1c3, v2c2, v1b, off, thick);

            // Top samples sit at z 0 and bottom samples at z -thick, so each dc vector is the 3D
            // line from a top point down to its bottom point.
            Point3d pc1 = new Point3d(a1.Start.x, a1.Start.y, 0);
            Point3d pc2 = new Point3d(a1.End.x, a1.End.y, 0);
            Point3d pc3 = new Point3d(a1.MidPoint.x, a1.MidPoint.y, 0);
            Point3d pc4 = new Point3d(v1c2.x, v1c2.y, 0);
            Point3d pc5 = new Point3d(v1c3.x, v1c3.y, 0);
            Point3d qc1 = new Point3d(a2.Start.x, a2.Start.y, -thick);
            Point3d qc2 = new Point3d(a2.End.x, a2.End.y, -thick);
            Point3d qc3 = new Point3d(a2.MidPoint.x, a2.MidPoint.y, -thick);
            Point3d qc4 = new Point3d(v2c1.x, v2c1.y, -thick);
            Point3d qc5 = new Point3d(v2c2.x, v2c2.y, -thick);

            Vector3d dc1 = qc1 - pc1;
            Vector3d dc2 = qc2 - pc2;
            Vector3d dc3 = qc3 - pc3;
            Vector3d dc4 = qc4 - pc4;
            Vector3d dc5 = qc5 - pc5;

            // The top points are replaced by their offset positions, and the unchanged dc vectors
            // carry them down, giving offset bottom points with the original slope.
            pc1 = new Point3d(top0.x, top0.y, 0);
            pc2 = new Point3d(top1.x, top1.y, 0);
            pc3 = new Point3d(top2.x, top2.y, 0);
            pc4 = new Point3d(top3.x, top3.y, 0);
            pc5 = new Point3d(top4.x, top4.y, 0);
            qc1 = pc1 + dc1;
            qc2 = pc2 + dc2;
            qc3 = pc3 + dc3;
            qc4 = pc4 + dc4;
            qc5 = pc5 + dc5;

            Genamo.Point2d p1 = new Point2d(qc1.x, qc1.y);
            Genamo.Point2d p2 = new Point2d(qc2.x, qc2.y);
            Genamo.Point2d p3 = new Point2d(qc3.x, qc3.y);
            Genamo.Point2d p4 = new Point2d(qc4.x, qc4.y);
            Genamo.Point2d p5 = new Point2d(qc5.x, qc5.y);

            // Start, mid and end define each candidate arc; the quarter points are held back as
            // independent checks.
            Genamo.Arc2d narc1 = Arc2d.Create3p(top0, top2, top1);
            Genamo.Arc2d narc2 = Arc2d.Create3p(p1, p3, p2);
            // All four checks must fall below acc. If any one fails, the span is halved.
            if (narc1.Distance(top3) < acc && narc1.Distance(top4) < acc 
                && narc2.Distance(p4) < acc && narc2.Distance(p5) < acc)
            {//good enough
                result.Add(new Pair<Arc2d, Arc2d>(narc1, narc2));
                return result;
            }
            else
            {//divide
                // Both arcs split at 0.5 so that index 0 and index 1 remain matching halves.
                List<Arc2d> aa1 = a1.Split(new double[] { 0.5 });
                List<Arc2d> aa2 = a2.Split(new double[] { 0.5 });
                result.AddRange(OffsetDivideArc(aa1[0], aa2[0], off, thick, acc, minlen));
                result.AddRange(OffsetDivideArc(aa1[1], aa2[1], off, thick, acc, minlen));
            }
            return result;
        }

        /// <summary>
        /// Finds the centre of an ellipse whose semi-axes are a (offset stretched by the tilt) and
        /// off. The ellipse is placed so that its extreme point across dir lies at top. dist is the
        /// plan gap between top and bot, and ang is the tilt from vertical. For example, dist 3,
        /// height 4 and off 1 give ang ≈ 0.6435, cos 0.8 and a = 1.25. c points from bot away
        /// through top.
        /// </summary>
        private Point2d GetEllipseCenter(Point2d top, Point2d bot, double dir, double off, double height)
        {
            double dist = top.Distance(bot);
            double ang = Math.Atan(dist / height);
            double a = off / Math.Cos(ang);
            double c = top.Angle(bot) + Math.PI;
            // A vertical edge has no plan direction, so the contour direction is used instead.
            if (dist <= 0.001)
                c = dir;

            // When the tilt runs along the contour, the ellipse would be degenerate in this frame,
            // so the point is moved off straight at 90° clockwise from c.
            if (Math.Abs(c - dir) <= 0.001)
                return top.Polar(c - Math.PI / 2, off);

            // pd starts at distance a along c, then is rotated by -dir so the contour direction
            // lies along x while the extremes are found.
            Point2d pd = top.Polar(c, a);
            pd.Rotate(-dir);
            // Setting the y-derivative of Eval to zero gives tan(param) = off / (a·tan(c−dir)), so
            // d and d+π are the parameters of lowest and highest y.
            double d = Math.Atan(off / (a * Math.Tan(c - dir)));
            Point2d x1 = Eval(pd, a, off, c - dir, d + Math.PI);
            Point2d x2 = Eval(pd, a, off, c - dir, d);
            Point2d x = x1.y < x2.y ? x1 : x2;
            // This assignment decides the outcome: x ends as the point with the larger y of the
            // two.
            x = x1.y < x2.y ? x2 : x1;
            // After rotating back, the shift that brings the extreme point x onto top is applied
            // to the centre.
            x.Rotate(dir);
            Vector2d delta = top - x;
            pd.Rotate(dir);
            pd.Translate(delta.x, delta.y);
            return pd;
        }

        /// <summary>
        /// Standard parametric ellipse centred at c, with semi-axis a along the given angle and b
        /// across it, evaluated at eccentric parameter param.
        /// </summary>
        private Point2d Eval(Point2d c, double a, double b, double angle, double param)
        {
            double ca = Math.Cos(angle);
            double sa = Math.Sin(angle);
            double ce = Math.Cos(param);
            double se = Math.Sin(param);
            return new Point2d(c.x + ce * a * ca - se * b * sa, c.y + se * b * ca + ce * a * sa);
        }

        /// <summary>
        /// Draws, in plan, the segment from the point back along ToolDir scaled by fac, so the
        /// segment shows the tilt direction.
        /// </summary>
        private void PlotVector(PartPoint pp, int col, double fac = 1)
        {
            Genamo.Vector3d v = new Vector3d(pp.ToolDir);
            v *= fac;
            Point3d pt = new Point3d(pp.x, pp.y, 0);
            Point3d st = pt - v;
            Point2d pt2 = new Point2d(pt.x, pt.y);
            Point2d st2 = new Point2d(st.x, st.y);
            CadAPI.AddLine(new Line2d(pt2, st2), col);
        }
        /// <summary>
        /// Compares a top arc at z 0 with its bottom arc at z -thick. dt is the average of the two
        /// end tool vectors, rescaled so that its z part is exactly -thick. Example: if both end
        /// vectors are (0,0,-thick), medb lies straight below the top midpoint. The errors are the
        /// largest angle between dt and either end vector, the top arc's bulge from its chord, and
        /// medb's distance from the bottom chord and from the bottom arc. The refs only raise
        /// angerr and accerr and only lower minl, so the caller's starting values act as the
        /// baseline.
        /// </summary>
        private void SplitArcs(Arc2d top, Arc2d bot, double acc, double angdiff, double thick, double minlen,
                               ref double angerr, ref double accerr, ref double minl, PartPoly res)
        {
            Point3d top1 = new Point3d(top.Start.x, top.Start.y, 0);
            Point3d top2 = new Point3d(top.End.x, top.End.y, 0);
            Point3d bot1 = new Point3d(bot.Start.x, bot.Start.y, -thick);
            Point3d bot2 = new Point3d(bot.End.x, bot.End.y, -thick);
            Vector3d dt1 = bot1 - top1;
            Vector3d dt2 = bot2 - top2;
            Point3d median = new Point3d(top.MidPoint.x, top.MidPoint.y, 0);
            Vector3d dt = (dt1 + dt2) * 0.5;
            // dt points downwards, so ang exceeds 90° and th is negative. Math.Abs keeps the
            // length positive while the normalised direction supplies the negative z.
            double ang = dt.Angle(Vector3d.ZAxis);
            double th = thick / Math.Cos(ang);
            dt = dt.GetNormalized() * Math.Abs(th);
            Point3d medb = median + dt;
            Point2d m2 = top.MidPoint;
            Point2d m1 = new Point2d(medb.x, medb.y);
            Line2d lt = new Line2d(top.Start, top.End);
            Line2d lb = new Line2d(bot.Start, bot.End);
            double dl1 = lt.Length;
            double dl2 = lb.Length;
            double ad = Math.Max(dt.Angle(dt1), dt.Angle(dt2));
            double ang1 = lt.DistanceInfinite(m2);
            double ang2 = lb.DistanceInfinite(m1);
            double ang3 = bot.Distance(m1);
            double minl1 = top.Start.Distance(top.MidPoint);
            double minl2 = bot.Start.Distance(bot.MidPoint);
            // Pieces whose start-to-midpoint distances are both at or below minlen are accepted
            // even when out of tolerance, and this is what ends the recursion.
            if (minl1 > minlen || minl2 > minlen)
                if (ad > angdiff || ang1 > acc || ang2 > acc || ang3 > acc)
                {// devide
                    List<Arc2d> sub1 = top.Split(new double[] { 0.5 });
                    List<Arc2d> sub2 = bot.Split(new double[] { 0.5 });
                    SplitArcs(sub1[0], sub2[0], acc, angdiff, thick, minlen, ref angerr, ref accerr, ref minl, res);
                    SplitArcs(sub1[1], sub2[1], acc, angdiff, thick, minlen, ref angerr, ref accerr, ref minl, res);
                    return;
                }
            if (ad > angerr)
                angerr = ad;
            if (ang1 > accerr)
                accerr = ang1;
            if (ang2 > accerr)
                accerr = ang2;
            if (ang3 > accerr)
                accerr = ang3;
            if (dl1 < minl)
                minl = dl1;
            if (dl2 < minl)
                minl = dl2;
            // Tool directions are reversed end vectors, pointing from bottom up to top.
            PartPoint p1 = new PartPoint(lt.Start);
            PartPoint p2 = new PartPoint(lt.End);
            p1.ToolDir = -dt1;
            p2.ToolDir = -dt2;
            // Halves are processed left to right, so the last node is the previous piece's end, at
            // this piece's start. It is overwritten to take this piece's tool direction, and only
            // the new end is appended.
            if (res.NodeCount > 0)
                res[res.NodeCount - 1] = p1;
            else
                res.Add(p1);
            res.Add(p2);
        }

        /// <summary>
        /// Returns the cumulative length fraction at each edge end, starting with 0. For example,
        /// edge lengths 2, 3 and 5 give 0, 0.2, 0.5 and 1.0.
        /// </summary>
        private List<double> GetParsPoly(Poly2d p)
        {
            List<double> result = new List<double>();
            double len = p.Length;	
            double calc = 0;		// Length add up so far
            result.Add(0.0);		//Start of the first arc at 0%
            for (int i = 0; i < p.EdgeCount; i++)
            {
                Arc2d a = p.Arc(i);
                calc += a.Length;
                result.Add(calc / len);
            }
            return result;
        }

        /// <summary>
        /// Builds one arc-capable convex hull around all selected entities, cleans it and draws it
        /// in cyan.
        /// </summary>
        private void ConvexHull()
        {
            InputSelect isel = new InputSelect(LTF.SelectObject, CapturePointDelegate, InputSelectStyle.Reselect);
            if (isel.Activate() != InputResult.OK)
                return;
            List<Poly2d> org = new List<Poly2d>();
            foreach (LinkListNode<Entity> ent in isel.SelectedEntites)
                org.Add(ent.Data.ToPoly());
            Poly2d ps = ConvexHullArcs.Hull(org);
            ps.Clean();
            CadAPI.AddPoly(ps, CadColor.Cyan);
        }

        #region Utils
        /// <summary>
        /// Does nothing unless exactly two entities are selected.
        /// </summary>
        private void PairValue()
        {
            InputSelect isel = new InputSelect(LTF.SelectObject, CapturePointDelegate, InputSelectStyle.Reselect);
            if (isel.Activate() != InputResult.OK)
                return;
            List<Region2d> org = new List<Region2d>();
            foreach (LinkListNode<Entity> ent in isel.SelectedEntites)
                org.Add(ent.Data.ToRegion());
            if (org.Count != 2)
                return;
            SpanGrid2.CalcPairUtil(org[0], org[1], 300);
        }

        /// <summary>
        /// Uses part outlines moved by their placement matrices, and only the first two. The grid
        /// cell is the larger height over 50; heights 100 and 80 give a cell of 2. Only the
        /// dilation is timed.
        /// </summary>
        private void TestBGrid()
        {
            IList<LinkListNode<Entity>> selectedEntity = CamAPI.SelectParts();
            List<Region2d> org = new List<Region2d>();
            foreach (LinkListNode<Entity> ent in selectedEntity)
            {
                EntityPart entp = ent.Data as EntityPart;
                Region2d poly = new Region2d(entp.Part.Part.Original);
                poly.Transform(entp.Matrix);
                org.Add(poly);
            }

            if (org.Count < 2)
                return;
            double gres = Math.Max(org[0].Extents.Height, org[1].Extents.Height) / 50.0;
            SpanGrid2 sg1 = SpanGrid2.Create(org[0], gres, false);
            SpanGrid2 sg2 = SpanGrid2.Create(org[1], gres, false);
            BGrid b1 = new BGrid(sg1);
            BGrid b2 = new BGrid(sg2);
            Stopwatch sw = new Stopwatch();
            sw.Start();
            BGrid bd = b1.Dilate(b2);
            sw.Stop();
            CoreAPI.TemporaryInfoText = sw.ElapsedMilliseconds.ToString() + "ms";
            // The canvas is widened by b2's size on each side and b1 is blitted at that offset, so
            // b1 lines up with the dilation result drawn next to it.
            BGrid bp = new BGrid(b1.w + b2.w * 2, b1.h + b2.h * 2);
            bp.Blit(b1, b2.w, b2.h);
            CadAPI.AddRegion(bp.Boundary(), CadColor.Yellow);
            CadAPI.AddRegion(bd.Boundary(), CadColor.Yellow);
        }
        /// <summary>
        /// Pairs the first part with each other part at two orientations. org[0] is turned by π
        /// after each try and once more after each part. Each pair is placed to the right of
        /// everything drawn so far, with a gap of 5·d, and labelled with its value d below.
        /// </summary>
        private void Cluster()
        {
            IList<LinkListNode<Entity>> selectedEntity = CamAPI.SelectParts();
            List<Region2d> org = new List<Region2d>();
            foreach (LinkListNode<Entity> ent in selectedEntity)
            {
                EntityPart entp = ent.Data as EntityPart;
                Region2d poly = new Region2d(entp.Part.Part.Original);
                poly.Transform(entp.Matrix);
                org.Add(poly);
            }
            if (org.Count < 2)
                return;
            // tval starts at -1, so the first value above -1 becomes the best. Ties keep the
            // earlier pair.
            double tval = -1;
            Region2d tres = null;
            double pval;

            Extents2d exts = org[0].Extents;
            double d = exts.Height * 0.1;

            for (int i = 1; i < org.Count; i++)
            {
                for (int c = 0; c < 2; c++)
                {
                    Region2d pair = Cluster(org[0], org[i], out pval);
                    Extents2d extb = pair.Extents;
                    pair.Translate(-extb.Left, -extb.Bottom);
                    pair.Translate(exts.Right + 5 * d, exts.Bottom);
                    extb = pair.Extents;
                    CadAPI.AddRegion(pair, CadColor.Yellow);
                    CadAPI.AddText(Format.RealToString(pval, 4, true),
                                   new Point2d(extb.Left, extb.Bottom - d), d, CadColor.Green);
                    // exts grows with each drawn pair, so the next pair lands further right.
                    exts.Append(extb);
                    if (pval > tval)
                    {
                        tres = pair;
                        tval = pval;
                    }
                    org[0].Rotate(Math.PI);
                }
                org[0].Rotate(Math.PI);

            }
            CadAPI.AddRegion(tres, CadColor.Magenta);
            CoreAPI.EchoLine(tval.ToString());

        }
        /// <summary>
        /// The translation is computed on r1 and r2 at resolution 150 but applied to the copy tr2.
        /// The score is computed at resolution 300, and the copies are merged into tr1, which is
        /// returned.
        /// </summary>
        private Region2d Cluster(Region2d r1, Region2d r2, out double val)
        {
            Stopwatch st = new Stopwatch();
            st.Start();
            Region2d tr1 = new Region2d(r1);
            Region2d tr2 = new Region2d(r2);
            tr2.Translate(SpanGrid2.Cluster(r1, r2, 150));
            val = SpanGrid2.CalcPairUtil(tr1, tr2, 300);
            CoreAPI.EchoLine(st.ElapsedMilliseconds.ToString() + "ms");
            tr1.Add(tr2);

            return tr1;
        }
        /// <summary>
        /// Maps each selected line to its dual point, draws their convex hull in red, then maps
        /// each hull edge back to a point to form the green polygon.
        /// </summary>
        private void TestDual()
        {
            InputSelect insel = new InputSelect(Activator.EditLineText, CapturePointDelegate, InputSelectStyle.Reselect);
            insel.Activate();
            List<Line2d> lines = new List<Line2d>();
            foreach (LinkListNode<Entity> elem in insel.SelectedEntites)
            {
                lines.Add((elem.Data as EntityLine).Line);
            }
            List<Point2d> verts = new List<Point2d>();
            foreach (Line2d l in lines)
            {
                verts.Add(DualOfLine(l.Start, l.End));
                CadAPI.AddPoint(verts[verts.Count - 1], CadColor.Yellow);
            }
            Poly2d dual = new Poly2d(ConvexHull2d.GrahamScan(verts)) { Closed = true };
            CadAPI.AddPoly(dual, CadColor.Red);
            List<Point2d> verts2 = new List<Point2d>();
            foreach (Arc2d a in dual)
                verts2.Add(DualOfLine(a.Start, a.End));
            CadAPI.AddPoly(new Poly2d(verts2) { Closed = true }, CadColor.Green);
        }

        /// <summary>
        /// Returns (a, b) such that the line through p1 and p2 satisfies a·X + b·Y = 1. For
        /// example, (1,0) and (1,2) give (1,0), the line X = 1. A line through the origin makes the
        /// denominator zero.
        /// </summary>
        private Point2d DualOfLine(Point2d p1, Point2d p2)
        {
            double x = (p1.y - p2.y) / (p2.x * p1.y - p1.x * p2.y);
            double y = -(p1.x - p2.x) / (p2.x * p1.y - p1.x * p2.y);
            return new Point2d(x, y);
        }
        #endregion
        /// <summary>
        /// Both shapes are flattened at 0.1, closed and set CCW so that ShapeSimilarity compares
        /// like with like. The candidate with the lowest score wins, and s is turned by that
        /// candidate's angle about its own centroid.
        /// </summary>
        private void FindBestMatch()
        {
            LinkListNode<Entity> snode;
            CoreAPI.SelectEntity(out snode, LTF.SelectObject);
            if (snode == null)
                return;
            Poly2d s = snode.Data.ToPoly();
            s = s.Flatten(0.1, FlattenMode.Hard);
            s.Closed = true;
            s.Direction = Direction.CCW;
            InputSelect isel = new InputSelect(LTF.EditTextBox, CapturePointDelegate, InputSelectStyle.Reselect);
            if (isel.Activate() != InputResult.OK)
                return;
            List<Poly2d> others = new List<Poly2d>();
            foreach (LinkListNode<Entity> ent in isel.SelectedEntites)
            {
                Poly2d p = ent.Data.ToPoly();
                p = p.Flatten(0.1, FlattenMode.Hard);
                p.Closed = true;
                p.Direction = Direction.CCW;
                others.Add(p);
            }
            int ind = 0;
            double min = double.MaxValue;
            double ang = 0;
            for (int i = 0; i < others.Count; i++)
            {
                double a;
                double d = ShapeSimilarity.Calculate(s, others[i], out a);
                if (d < min)
                {
                    ind = i;
                    min = d;
                    ang = a;
                }
            }
            Poly2d best = others[ind];
            s.Rotate(ang, s.Centroid);
            CadAPI.AddPoly(s, CadColor.Red);
        }

        /// <summary>
        /// Echoes the similarity score and the angle in degrees, then rotates the first shape by
        /// that angle and moves its centroid onto the second shape's centroid.
        /// </summary>
        private void TurnGraph()
        {
            LinkListNode<Entity> snode;
            CoreAPI.SelectEntity(out snode, LTF.SelectObject);
            if (snode == null)
                return;
            Poly2d s = snode.Data.ToPoly();
            s = s.Flatten(0.1, FlattenMode.Hard);
            s.Closed = true;
            s.Direction = Direction.CCW;
            CoreAPI.SelectEntity(out snode, LTF.SelectObject);
            if (snode == null)
                return;
            Poly2d d = snode.Data.ToPoly();
            d = d.Flatten(0.1, FlattenMode.Hard);
            d.Closed = true;
            d.Direction = Direction.CCW;
            double ar;
            CoreAPI.EchoLine(Format.RealToString(ShapeSimilarity.Calculate(s, d, out ar), 2, true) +
                             LTF.Offset + Format.RealToString(ar * (180 / Math.PI), 2, true));
            s.Rotate(ar, s.Centroid);
            s.Translate(d.Centroid - s.Centroid);

            CadAPI.AddPoly(s, CadColor.Yellow);
        }

        /// <summary>
        /// Change of direction at the joint, from a1's end tangent to a2's start tangent, as given
        /// by DifferentialAngle. A missing arc counts as no turn.
        /// </summary>
        internal static double TurnAngle(Arc2d a1, Arc2d a2)
        {
            if (a1 == null || a2 == null)
                return 0;
            double v1 = Vector2d.CreateFromAngle(a1.EndTangent).DifferentialAngle(Vector2d.CreateFromAngle(a2.StartTangent));
            return v1;
        }

        /// <summary>
        /// Because &amp;&amp; binds before ||, a closed poly is kept when it is CCW or has area
        /// above minarea. Open polys are always kept. With a positive off, the kept polys are
        /// square-offset and unioned, and pieces of area 1e-6 or less are dropped.
        /// </summary>
        private Region2d CreateGeometry(Region2d r2, double off, double minarea)
        {
            Region2d result = new Region2d();
            Region2d select = new Region2d();
            foreach (Poly2d p in r2)
            {
                if (p.Closed && p.Direction == Direction.CCW || p.Area > minarea)
                {
                    Poly2d np = new Poly2d(p);
                    select.Add(np);
                }
                else if (!p.Closed)
                    select.Add(new Poly2d(p));
            }
            select.Clean(0.0001);
            if (off > 0)
            {
                Region2d comp = PolyClip2d.Union(select.Offset(off, OffsetGapType.Square, 0), false, false);
                select.Clear();
                foreach (Poly2d p in comp)
                {
                    if (p.Area > (1.0 / 1000000))
                    {
                        bool d = p.Closed;
                        select.Add(p);
                    }
                }
            }
            foreach (Poly2d p in select)
                result.Add(new Poly2d(p));

            return result;
        }

        /// <summary>
        /// Closed polys get a round offset and open polys are swelled by twice dist, at least 0.1.
        /// For example, dist 0.03 gives 0.1 and dist 2 gives 4. Results are added raw, without
        /// union.
        /// </summary>
        public Region2d PSOffset(Region2d r, double dist)
        {
            Region2d res = new Region2d();
            foreach (Poly2d p in r.Polys)
                if (p.Closed)
                    res.AddRaw(p.OffsetRound(dist));
                else
                    res.AddRaw(p.Swell(Math.Max(0.1, dist * 2)));
            return res;
        }
    }
}
