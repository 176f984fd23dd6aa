/*
 * Geometry helpers and interactive test commands of CommandSelnonia: packing circles of one radius
 * against a right-hand limit, joining and de-overlapping selected lines, drawing a lead segment,
 * and building uniform bevel contours for a part. The commands gather entities through InputSelect
 * or CoreAPI, run one of the helpers and write the results back with CadAPI or into the part
 * definition. The bevel path runs TestUniformBevel, then CalculateUniform, then FixArcs,
 * FixCorners and FixConnections. Node Tags on the top poly hold indices into the bottom poly and
 * must stay valid through each step, including the reversal of clockwise input. Connections come
 * back as (top parameter, bottom parameter) pairs.
 */
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using DORROTRA.CAMTools;

namespace Cam2d2
{
    public partial class CommandSelnonia : IUserCommand
    {
        /// <summary>
        /// Greedily places extra points, one radius apart from the margins, so that circles of the
        /// given radius fit near the right limit without touching, and returns the kept source
        /// points plus the placed ones. Every point's Tag must be a boxed int, because the casts
        /// fail otherwise.
        /// </summary>
        private static List<Point2d> Compress(List<List<Point2d>> res, double width, double height, double radius)
        {
            List<Point2d> cpts = new List<Point2d>();
            List<Circle2d> cps = new List<Circle2d>();

            foreach (List<Point2d> lst in res)
            {
                foreach (Point2d p in lst)
                {
                    // Points tagged 1 or 2 are dropped entirely; all others are kept in the
                    // output.
                    int type = (int)p.Tag;

                    if (type == 1 || type == 2)
                        continue;

                    cpts.Add(p);

                    // Only tag-5 points close to the right edge seed circles. For example, with
                    // width 100 and radius 5, only points with x above 85 qualify.
                    if ((int)p.Tag == 5 && p.x + radius + radius + radius > width)
                    {
                        Circle2d cp = new Circle2d(p, radius);
                        cps.Add(cp);
                    }
                }
            }

            // Candidate centres are taken against this limit, so a placed circle of this radius
            // stays inside the width.
            double hrm = width - radius;
            LinkList<Point2d> trypoints = new LinkList<Point2d>();

            foreach (Circle2d cp in cps)
            {
                // The doubled radius matters: a centre exactly 2r from an existing centre gives a
                // circle of radius r that is tangent to it rather than overlapping it.
                List<Point2d> pts = IntersectCircleRight(cp.Center.x, cp.Center.y, cp.Radius * 2.0, hrm);
                foreach (Point2d pt in pts)
                {
                    // Candidates whose circle would cross the bottom or top margin are discarded.
                    if (pt.y > height - radius || pt.y < 0 + radius)
                        continue;

                    trypoints.AddLast(pt);
                }
            }

            // Candidates are sorted by ascending y, so the lowest free position is always tried
            // first.
            trypoints.Sort((a, b) => a.y.CompareTo(b.y));

            // Each accepted circle yields at most one new candidate, and every rejected candidate
            // is consumed. The queue therefore drains once no new candidate falls inside the
            // height band.
            while (trypoints.First != null)
            {
                Point2d tryp = trypoints.First.Data;
                trypoints.EraseFirst();

                // Candidates that IsValid rejects against all circles placed so far are dropped
                // without producing a follow-up candidate.
                if (IsValid(tryp, radius, cps) == false)
                    continue;

                /* Circle ok */

                Circle2d c = new Circle2d(tryp.x, tryp.y, radius);
                cpts.Add(tryp);
                cps.Add(c);

                // The next candidate is chained from the circle just placed, again at twice its
                // radius.
                Point2d newp = IntersectCircleRight2(c.Center.x, c.Center.y, c.Radius * 2.0, hrm);
                if (newp.y > height - radius)
                    continue;

                if (newp.y < 0 + radius)
                    continue;

                // The new candidate goes in at the first node whose y is at least its own, or at
                // the end when no such node exists or the queue is empty. This keeps the y
                // ordering from the sort.
                LinkListNode<Point2d> iter = trypoints.First;
                if (iter == null)
                    trypoints.AddLast(newp);
                while (iter != null)
                {
                    if (iter.Data.y >= newp.y)
                    {
                        trypoints.Insert(iter, newp);
                        break;
                    }

                    iter = iter.Next;
                    if (iter == null)
                    {
                        trypoints.AddLast(newp);
                    }
                }
            }
            return cpts;
        }

        private void TestLineDetect()
        {
        }

        /// <summary>
        /// Joins the selected lines end to end where they are collinear, redraws the merged lines
        /// in red and erases the whole selection. Non-line entities are erased too, even though
        /// they are not redrawn.
        /// </summary>
        private void MergeEdgesMidevik()
        {
            InputSelect insel = new InputSelect(ad.ajm.jkm(), null, InputSelectStyle.UseExisting);
            if (insel.Activate() != InputResult.OK)
                return;

            List<Line2d> allok = new List<Line2d>();

            foreach (LinkListNode<Entity> n in insel.SelectedEntites)
                if (n.Data is EntityLine)
                    allok.Add((n.Data as EntityLine).Line);

            // Merged lines shorter than 0.3 are discarded.
            allok = RemoveOverlap(allok, 0.3);

            foreach (Line2d l in allok)
                CadAPI.AddLine(l, CadColor.Red);

            CoreAPI.CurrentDrawing.EraseEntities(insel.SelectedEntites);
        }

        /// <summary>
        /// Draws, in yellow, the outline of each selected entity's extents grown by 0.5, with
        /// shared outline edges removed.
        /// </summary>
        private void MergeEdges()
        {
            InputSelect insel = new InputSelect(ad.ajm.jkm(), null, InputSelectStyle.UseExisting);
            if (insel.Activate() != InputResult.OK)
                return;

            List<Extents2d> exts = new List<Extents2d>();


            foreach (LinkListNode<Entity> n in insel.SelectedEntites)
                exts.Add(n.Data.Extents);

            foreach (Extents2d e in exts)
                e.Offset(0.5);

            List<Line2d> newlines = new List<Line2d>();
            List<Arc2d> newarcs = new List<Arc2d>();
            foreach (Extents2d ext in exts)
            {
                // The edges of each extents outline are rebuilt as straight arcs (bulge 0) from
                // their endpoints, so RemoveExactOverlap compares only straight segments.
                Poly2d arcs = ext.ToPoly();

                foreach (Arc2d l in arcs)
                {
                    newarcs.Add(new Arc2d(l.Start, l.End, 0));
                    newlines.Add(new Line2d(l.Start, l.End));
                }
            }

            newarcs = CommandCleanUp.RemoveExactOverlap(newarcs);

            foreach (Arc2d a in newarcs)
                CadAPI.AddArc(a, CadColor.Yellow);
        }

        /// <summary>
        /// When l2 lies on l1's line within 0.05 and the two overlap, returns the parts that are
        /// covered by only one of them. It returns an empty list when either line is shorter than
        /// 1e-6, when the lines are not collinear, or when they only touch at an endpoint.
        /// </summary>
        private List<Line2d> RomoveOverlapBetweenLines(Line2d l1, Line2d l2)
        {
            List<Line2d> tremove = new List<Line2d>();
            if (l1.Length <= 1e-6 || l2.Length <= 1e-6)
                return tremove;

            double tolerance = 0.05;

            if (l1.DistanceInfinite(l2.Start) > tolerance || l1.DistanceInfinite(l2.End) > tolerance)
                return tremove;

            // t1 and t2 are the positions of l2's endpoints along l1, where 0 is l1.Start and 1 is
            // l1.End. Values within Calc tolerance of 0 or 1 are snapped so that endpoint contact
            // compares exactly.
            double t1 = l1.Param(l2.Start);
            double t2 = l1.Param(l2.End);

            if (Calc.Equals(t1, 0.0))
                t1 = 0.0;

            if (Calc.Equals(t1, 1.0))
                t1 = 1.0;

            if (Calc.Equals(t2, 0.0))
                t2 = 0.0;

            if (Calc.Equals(t2, 1.0))
                t2 = 1.0;

            // This makes t1 <= t2 and lines l2.Start up with t1. l2 is reversed in place, so the
            // caller's line also changes direction.
            if (t2 < t1)
            {
                l2.Reverse();
                Calc.Swap(ref t1, ref t2);
            }

            if (t1 <= 0.0 && t2 <= 0.0)
                return tremove;

            if (t1 >= 1.0 && t2 >= 1.0)
                return tremove;

            // The case where l2 starts before l1 and ends inside it. Example: l1 runs from x 0 to
            // 10 and l2 from -3 to 6, giving t1 = -0.3 and t2 = 0.6. The pieces returned are -3 to
            // 0 and 6 to 10.
            if (t1 < 0.0 && t2 <= 1.0)
            {
                tremove.Add(new Line2d(l2.Start, l1.Start));
                tremove.Add(new Line2d(l2.End, l1.End));

                return tremove;
            }

            if (t1 >= 0.0 && t2 > 1.0)
            {
                tremove.Add(new Line2d(l1.Start, l2.Start));
                tremove.Add(new Line2d(l1.End, l2.End));

                return tremove;
            }

            // l2 lies inside l1, so the two outer parts of l1 remain. A piece can have zero length
            // when t1 or t2 is exactly 0 or 1.
            if (t1 >= 0.0 && t2 <= 1.0)
            {
                tremove.Add(new Line2d(l1.Start, l2.Start));
                tremove.Add(new Line2d(l2.End, l1.End));

                return tremove;
            }

            // l2 covers l1, so the two ends of l2 beyond l1 remain.
            if (t1 <= 0.0 && t2 >= 1.0)
            {
                tremove.Add(new Line2d(l2.Start, l1.Start));
                tremove.Add(new Line2d(l1.End, l2.End));

                return tremove;
            }

            return tremove;
        }

        /// <summary>
        /// Repeatedly joins the first remaining line with any line that AppendLine accepts and puts
        /// the joined line back at the end. A line with no partner moves to the result. Each join
        /// removes one line, so the loop ends. The input list is emptied as a side effect.
        /// </summary>
        private List<Line2d> RemoveOverlap(List<Line2d> lines, double minlength)
        {
            List<Line2d> res = new List<Line2d>();
            while (lines.Count > 0)
            {
                bool foundmatch = false;
                for (int k = 1; k < lines.Count; k++)
                {
                    Line2d test = AppendLine(lines[0], lines[k]);
                    if (test != null)
                    {
                        // Index k is removed before index 0 because k > 0. Removing 0 first would
                        // shift the partner to k - 1.
                        lines.RemoveAt(k);
                        lines.RemoveAt(0);

                        lines.Add(test);
                        foundmatch = true;
                        break;
                    }
                }

                if (foundmatch == false)
                {
                    res.Add(lines[0]);
                    lines.RemoveAt(0);
                }
            }

            List<Line2d> fin = new List<Line2d>();
            foreach (Line2d line in res)
                if (line.Length >= minlength)
                    fin.Add(line);
            return fin;
        }

        /// <summary>
        /// Returns one line spanning both inputs when they share an endpoint within 1e-6 and the
        /// shared point lies within 1e-4 of the spanning line, which means they are collinear.
        /// Otherwise it returns null. Example: (0,0)-(5,0) and (5,0)-(9,0) give (0,0)-(9,0), but
        /// (5,0)-(5,4) is refused because (5,0) is far from (0,0)-(5,4). Only the first coincident
        /// endpoint pair is tried.
        /// </summary>
        private Line2d AppendLine(Line2d l1, Line2d l2)
        {
            if (l1.End.Distance(l2.Start) < 1e-6)
            {
                Line2d add = new Line2d(l1.Start, l2.End);
                if (add.Distance(l1.End) < 0.0001)
                    return add;
            }
            else if (l1.End.Distance(l2.End) < 1e-6)
            {
                Line2d add = new Line2d(l1.Start, l2.Start);
                if (add.Distance(l1.End) < 0.0001)
                    return add;
            }
            else if (l1.Start.Distance(l2.Start) < 1e-6)
            {
                Line2d add = new Line2d(l2.End, l1.End);
                if (add.Distance(l1.Start) < 0.0001)
                    return add;
            }
            else if (l1.Start.Distance(l2.End) < 1e-6)
            {
                Line2d add = new Line2d(l2.Start, l1.End);
                if (add.Distance(l1.Start) < 0.0001)
                    return add;
            }

            return null;
        }


        /// <summary>
        /// Uses the same parameter cases as RomoveOverlapBetweenLines, with a tighter 0.005
        /// collinearity tolerance, but returns the union as a single line. Example: l1 from 0 to 10
        /// and l2 from -3 to 6 give one line from -3 to 10. l2 can be reversed in place here as
        /// well.
        /// </summary>
        private List<Line2d> MergeTwoLines(Line2d l1, Line2d l2)
        {
            List<Line2d> tremove = new List<Line2d>();
            if (l1.Length <= 1e-6 || l2.Length <= 1e-6)
                return tremove;

            double tolerance = 0.005;

            if (l1.DistanceInfinite(l2.Start) > tolerance || l1.DistanceInfinite(l2.End) > tolerance)
                return tremove;

            double t1 = l1.Param(l2.Start);
            double t2 = l1.Param(l2.End);

            if (Calc.Equals(t1, 0.0))
                t1 = 0.0;

            if (Calc.Equals(t1, 1.0))
                t1 = 1.0;

            if (Calc.Equals(t2, 0.0))
                t2 = 0.0;

            if (Calc.Equals(t2, 1.0))
                t2 = 1.0;

            if (t2 < t1)
            {
                l2.Reverse();
                Calc.Swap(ref t1, ref t2);
            }

            if (t1 <= 0.0 && t2 <= 0.0)
                return tremove;

            if (t1 >= 1.0 && t2 >= 1.0)
                return tremove;

            if (t1 < 0.0 && t2 <= 1.0)
            {
                tremove.Add(new Line2d(l2.Start, l1.End));
                return tremove;
            }

            if (t1 >= 0.0 && t2 > 1.0)
            {
                tremove.Add(new Line2d(l1.Start, l2.End));
                return tremove;
            }

            if (t1 >= 0.0 && t2 <= 1.0)
            {
                tremove.Add(new Line2d(l1.Start, l1.End));
                return tremove;
            }

            if (t1 <= 0.0 && t2 >= 1.0)
            {
                tremove.Add(new Line2d(l2.Start, l2.End));
                return tremove;
            }

            return tremove;
        }

        /// <summary>
        /// Draws the selected part's geometry polys in yellow, in part coordinates; the entity's
        /// matrix is not applied.
        /// </summary>
        private void PlotGeometry()
        {
            PartDef def;
            LinkListNode<Entity> e;
            e = CamAPI.SelectPart();
            def = (e.Data as EntityPart).Part.Part;

            foreach(PartPoly l in def.Geometry)
            {
                CadAPI.AddPoly(l.ToPoly(),CadColor.Yellow);
            }
        }




        /// <summary>
        /// Appends to snappts the snap points that the entity offers for trytype, but only when
        /// trytype is part of the allconcidered mask.
        /// </summary>
        private void TrySnapEntity(LinkListNode<Entity> entit, Point2d pos, ObjectSnapType allconcidered, ObjectSnapType trytype, List<Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>> snappts)
        {
            Point2d sp = null;

            if ((allconcidered & trytype) != 0)
            {
                // Grip snapping ignores pos and adds every grip point of the entity.
                if (trytype == ObjectSnapType.Grip)
                {
                    List<Grip> l = new List<Grip>();
                    entit.Data.GetGripPoints(l);
                    foreach (Grip r in l)
                        snappts.Add(new Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>(entit, trytype, new Point2d(r.x, r.y)));
                    return;
                }

                // pos is passed as both positions. A point is recorded only when ResolveSnap
                // succeeds and produces a non-null point.
                if (entit.Data.ResolveSnap(trytype, pos, pos, ref sp))
                {
                    if (sp != null)
                        snappts.Add(new Tripple<LinkListNode<Entity>, ObjectSnapType, Point2d>(entit, trytype, sp));
                }
            }
        }



        /// <summary>
        /// Interactive check of GetLead. The picked polyline is forced counter-clockwise, and the
        /// lead is built at the polyline's closest point to a picked location. A rubber line to
        /// that closest point is drawn while picking.
        /// </summary>
        private void TestGetLead()
        {
            LinkListNode<Entity> e;
            CoreAPI.SelectEntity(out e, ad.ajm.rym());
            DALVEREX.Genamo.Poly2d pl = (e.Data as EntityPoly).Poly;

            pl.Direction = DALVEREX.Genamo.Direction.CCW;

            Point2d pt;
            CoreAPI.GetPoint(out pt, null,
                ad.ajm.lpw(),
                delegate(XORDrawer xorDraw)
                {
                    xorDraw.DrawWorldLine(xorDraw.TrackingPoint,  pl.ClosestPoint(xorDraw.TrackingPoint));
                }, null, GetPointFlags.SetLastPoint);

            Point2d hrm = pl.ClosestPoint(pt);

            double par = pl.Param(hrm);

            Arc2d arc;
            // With radius 0, the lead comes out as a straight segment of length 5 at angle π/10.
            Poly2d res = GetLead(pl, par, false, 0, Math.PI / 10.0, 5, out arc);
            CadAPI.AddPoly(res, CadColor.Red);
            CadAPI.AddArc(arc,CadColor.Yellow);
        }

        /// <summary>
        /// Builds a two-point lead poly at parameter par of a copy of srcpoly, and returns the
        /// segment at that position through arc. The sign of radius picks the turning side (0
        /// counts as positive), and reversed mirrors both that side and par. par is therefore
        /// expected to run from 0 to 1.
        /// </summary>
        private Poly2d GetLead(Poly2d srcpoly, double par, bool reversed, double radius, double angle, double length, out Arc2d arc)
        {
            int dir = radius < 0 ? -1 : 1;
            Poly2d pl = new Poly2d(srcpoly);

            if (reversed)
            {
                pl.Reverse();
                dir = -dir;
                par = 1.0 - par;
            }

            double normal;

            arc = Lead.GetSegment(pl, par, out normal);

            double rad = Math.Abs(radius);

            // temp is offset sideways from the segment start by |radius|, and temp2 lies on the
            // circle about temp. temp3 then runs length units back along normal + π, turned by
            // angle. Example: with radius 0, normal 0 and angle π/10, temp and temp2 equal
            // arc.Start and temp3 is arc.Start + (-4.76, -1.55).
            Point2d temp = arc.Start.Polar(normal - Math.PI / 2.0 * dir, rad);
            CadAPI.AddPoint(temp, CadColor.Green);

            Point2d temp2 = temp.Polar(normal + Math.PI + angle * dir - Math.PI / 2.0 * dir, rad);
            CadAPI.AddPoint(temp2, CadColor.Cyan);

            Point2d temp3 = temp2.Polar(normal + Math.PI + angle * dir, length);
            CadAPI.AddPoint(temp3, CadColor.Blue);

            // The returned lead runs from its far end (temp3) to temp2. The coloured points are
            // only drawn as markers.
            Poly2d res = new Poly2d();
            res.Add(temp3);
            res.Add(temp2);
            return res;
        }




        /// <summary>
        /// Asks for a part and two angles (defaults 10° and 20°). Each geometry contour is replaced
        /// with the top contour from CalculateUniform, and the matching bottom contour is stored in
        /// OtherObjects. An AdvancedBevel holding the connection list links the two.
        /// </summary>
        private void TestUniformBevel()
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMac(out mat, out mac);

            LinkListNode<Entity> e0;
            if (CoreAPI.SelectEntity(out e0, LTF.SelectPart, null,
                delegate(Entity s) { return s is EntityPart; }) != InputResult.OK)
                return;
            EntityPart ep = e0.Data as EntityPart;
            PartDef pd = ep.Part.Part;

            List<Region2d> cps = new List<Region2d>();
            Dictionary<Region2d, int> ids = new Dictionary<Region2d, int>();
            // The regions are only used as keys to recover each geometry index. An empty part
            // returns before any prompt.
            for (int i = 0; i < pd.Geometry.Count; i++)
            {
                Region2d cp = new Region2d(new Poly2d[] { pd.Geometry[i].ToPoly() });
                cp.Transform(ep.Matrix);
                cps.Add(cp);
                ids.Add(cp, i);
            }

            if (cps.Count <= 0)
                return;

            double rel, rel2;
            if (CoreAPI.GetAngle(out  rel, null,
                ad.ajm.rxz(), 10.0 / 180.0 * Math.PI) == InputResult.Cancel)
                return;

            if (CoreAPI.GetAngle(out  rel2, null,
                ad.ajm.rya(), 20.0 / 180.0 * Math.PI) == InputResult.Cancel)
                return;





            foreach (Region2d r in cps)
            {
                // Transforming by the matrix and then by its inverse leaves the contour in part
                // coordinates. This happens before the small-edge Clean.
                Poly2d c = pd.Geometry[ids[r]].ToPoly();
                c.Transform(ep.Matrix);
                c.Transform(ep.Matrix.Inverse);
                c.Clean(0.001);

                Poly2d pl2;
                Poly2d pl3;
                List<Pair<double, double>> cons;
                CalculateUniform(c, mat.Thickness, rel, rel2, out pl2, out pl3, out cons);

                pd.FixAdvanced(ids[r]);
                // Each bevel refers to the geometry index and to the position of the bottom
                // contour just appended, so OtherObjects must not be reordered in between.
                pd.Geometry[ids[r]] = new PartPoly(pl2, null);
                pd.OtherObjects.Add(new PartPoly(pl3, null));

                AdvancedBevel adv2 = new AdvancedBevel(ids[r], pd.OtherObjects.Count - 1, 0, 0, 1, 1, true);
                adv2.con = cons;
                pd.Advanced.Add(adv2);
            }

            ep.Part.Part.Uncache();

            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }

        /// <summary>
        /// Produces a bottom contour offset by thick·tan(ang) and a top contour offset back from
        /// it, along with their connection pairs. Example: thick 10 and ang 10° give offset 1.763,
        /// and maxang 20° gives offset2 3.64.
        /// </summary>
        private void CalculateUniform(Poly2d pl, double thick, double ang, double maxang, out Poly2d top, out Poly2d bot, out List<Pair<double, double>> cons)
        {
            double offset = Math.Abs(Math.Tan(ang) * thick);
            double offset2 = Math.Abs(Math.Tan(maxang) * thick);

            // Clockwise input is reversed and the offset negated, so the ruled offset is always
            // computed on a counter-clockwise contour. pl is reversed back later, so the caller
            // sees its original direction.
            bool flip = pl.Direction == Direction.CW;
            if (flip)
            {
                pl.Reverse();
                offset = -offset;
            }

            // Only the first region of the union is kept. Cleaning before and after FixArcs
            // settles nodes so that arc pairs can be compared and any duplicates FixArcs leaves
            // can be removed.
            Region2d r = PolyClip2d.Union(OffsetRuled(pl, offset, false), false, false);
            bot = r[0];
            bot.Clean(0.0001);
            FixArcs(bot);
            bot.Clean();

            // top is offset from bot rather than from pl. Its node Tags then hold indices of the
            // bot nodes they came from, and FixConnections relies on these.
            top = OffsetRuled(bot, -offset, false);

            r = PolyClip2d.Union(top, false, false);
            top = r[0];

            top.Clean(0.0001);
            FixArcs(top);
            top.Clean();

            if (flip)
            {

                // Tags are saved before the reversal because reversing all three polys renumbers
                // the nodes.
                Dictionary<int, int> ids = new Dictionary<int, int>();

                for (int i = 0; i < top.NodeCount; i++)
                {
                    if (top[i].Tag != null)
                        ids[i] = (int)top[i].Tag;
                }

                pl.Reverse();
                bot.Reverse();
                top.Reverse();

                for (int i = 0; i < top.NodeCount; i++)
                {
                    top[i].Tag = null;

                    // This remap takes old index j to (N - j) % N. For example, with 4 nodes, 0
                    // stays 0, 1 and 3 swap, and 2 stays. The same rule is applied to the stored
                    // bot index.
                    int other = (top.NodeCount - i) % top.NodeCount;
                    if (ids.ContainsKey(other))
                        top[i].Tag = (bot.NodeCount - ids[other]) % bot.NodeCount;
                }
            }

            FixCorners(top, pl, Math.Abs(offset), offset2);
            FixCorners(bot, pl, Math.Abs(offset), offset2);

            // bot and top are replaced by the re-started versions from FixConnections.
            cons = FixConnections(ref bot, ref top, bot.Start);
        }

        /// <summary>
        /// Re-starts both closed contours at a connected pair close to start and returns connection
        /// parameters as (parameter on pl3, parameter on pl2). The list always begins with (0,0)
        /// and (1,1). pl3 must carry Tags that index nodes of pl2.
        /// </summary>
        private List<Pair<double, double>> FixConnections(ref Poly2d pl2, ref Poly2d pl3, Point2d start)
        {
            List<Pair<double, double>> cons;
            List<Pair<Point2d, Point2d>> conpoints = new List<Pair<Point2d, Point2d>>();

            int bestind = 0;
            double bestdist = double.MaxValue;
            // The pair whose pl2 node lies nearest start becomes the common starting point.
            for (int i = 0; i < pl3.NodeCount; i++)
            {
                if (pl3[i].Tag != null)
                {
                    int n = (int)pl3[i].Tag;
                    conpoints.Add(new Pair<Point2d, Point2d>(pl3[i], pl2[n]));

                    double d = pl2[n].Distance(start);
                    if (d < bestdist)
                    {
                        bestdist = d;
                        bestind = conpoints.Count - 1;
                    }

                    // When a neighbouring pl2 node is as far from the pl3 node as the tagged one
                    // (within 1e-4), it is connected too, so one top node can fan out to several
                    // bottom nodes.
                    if (Calc.Equals(pl3[i].Distance(pl2[n]), pl3[i].Distance(pl2[n - 1]), 0.0001))
                    {
                        conpoints.Add(new Pair<Point2d, Point2d>(pl3[i], pl2[n - 1]));
                    }

                    if (Calc.Equals(pl3[i].Distance(pl2[n]), pl3[i].Distance(pl2[n + 1]), 0.0001))
                    {
                        conpoints.Add(new Pair<Point2d, Point2d>(pl3[i], pl2[n + 1]));
                    }
                }
            }

            //Find best start in two polys
            Point2d startpt = conpoints[bestind].First;
            Point2d startpt2 = conpoints[bestind].Second;

            // Splitting at the chosen pair and keeping the first piece moves each contour's start
            // to that point before it is closed again.
            pl3 = pl3.Split(startpt)[0];
            pl2 = pl2.Split(startpt2)[0];

            pl2.Closed = true;
            pl3.Closed = true;

            pl3.Clean();
            pl2.Clean();

            PartPoly _pl2 = new PartPoly(pl3);
            PartPoly _pl3 = new PartPoly(pl2);

            PartPoly pphase2 = _pl2.SubPoly(0, 1);
            PartPoly pphase3 = _pl3.SubPoly(0, 1);

            pl3 = pphase2.ToPoly();
            pl3.Closed = true;
            pl2 = pphase3.ToPoly();
            pl2.Closed = true;

            cons = new List<Pair<double, double>>();
            cons.Add(new Pair<double, double>(0, 0));
            cons.Add(new Pair<double, double>(1, 1));

            /* Fix connection */

            foreach (Pair<Point2d, Point2d> pa in conpoints)
            {
                double p2 = pl3.Param(pa.First);
                double p3 = pl2.Param(pa.Second);

                // A bottom point found at the seam (parameter 0) while its top partner lies past
                // the middle is treated as the seam's end, parameter 1, and the same rule applies
                // with the roles swapped. Pairs that equal the fixed (0,0) or (1,1) entries are
                // skipped.
                if (p3 == 0 && p2 > 0.5)
                    p3 = 1;

                if (p2 == 0 && p3 == 0)
                    continue;

                if (p2 < 0.000001 && p3 > 0.5)
                    p2 = 1;

                if (p2 == 1 && p3 == 1)
                    continue;


                cons.Add(new Pair<double, double>(p2, p3));
            }



            // Sorting by the top parameter, with ties (within Calc tolerance) broken by the bottom
            // parameter, lets connections be walked in order along the top contour.
            cons.Sort((aa, bb) =>
            {
                if (!Calc.Equals(aa.First, bb.First))
                    return aa.First.CompareTo(bb.First);
                else
                    return aa.Second.CompareTo(bb.Second);
            });

            return cons;
        }

        /// <summary>
        /// Runs RuledBevelUniform with fixed angles of 15° and 45° on a selected object, draws both
        /// contours, and draws each connection in magenta from pl2 at First to pl3 at Second.
        /// </summary>
        private void TestAdvBevel()
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMac(out mat, out mac);
            LinkListNode<Entity> e;
            CoreAPI.SelectEntity(out e, LTF.SelectObject);
            Poly2d pl2;
            Poly2d pl3;
            List<Pair<double, double>> l;
            RuledBevelUniform.Calculate(e.Data.ToPoly(), mat.Thickness, Math.PI / 180.0 * 15, Math.PI / 180.0 * 45, out pl2, out pl3, out l);
            CadAPI.AddPoly(pl3, CadColor.Red);
            CadAPI.AddPoly(pl2, CadColor.Green);

            foreach (Pair<double, double> lol in l)
            {
                CadAPI.AddLine(new Line2d(pl2.Eval(lol.First), pl3.Eval(lol.Second)), CadColor.Magenta);
            }
        }

        /// <summary>
        /// Returns every node index whose distance to pt is within 1e-4 of the smallest distance
        /// seen so far, and an empty list for a poly with no nodes. The tie test uses the current
        /// minimum, so distances 5, 5.00005 and 3 give [0, 1] and then [2].
        /// </summary>
        public List<int> ClosestNode(Poly2d pl, Point2d pt)
        {
            List<int> closest = new List<int>();
            double closestdist = -1;
            for (int k = 0; k < pl.NodeCount; k++)
            {
                double dist = pt.Distance(pl[k]);
                if (closestdist < 0)
                {
                    closestdist = dist;
                    closest.Clear();
                    closest.Add(k);
                }
                else if (Calc.Equals(dist, closestdist, 0.0001))
                    closest.Add(k);
                else if (dist < closestdist)
                {
                    closestdist = dist;
                    closest.Clear();
                    closest.Add(k);
                }
            }

            return closest;
        }

        /// <summary>
        /// The same tie rule as ClosestNode, applied to each edge's arc distance instead of node
        /// distance.
        /// </summary>
        public List<int> ClosestEdges(Poly2d pl, Point2d pt)
        {
            List<int> closest = new List<int>();
            double closestdist = -1;
            for (int k = 0; k < pl.EdgeCount; k++)
            {
                double dist = pl.Arc(k).Distance(pt);
                if (closestdist < 0)
                {
                    closestdist = dist;
                    closest.Clear();
                    closest.Add(k);
                }
                else if (Calc.Equals(dist, closestdist, 0.0001))
                    closest.Add(k);
                else if (dist < closestdist)
                {
                    closestdist = dist;
                    closest.Clear();
                    closest.Add(k);
                }
            }

            return closest;
        }

        /// <summary>
        /// Merges two consecutive arcs into one when they lie on the same circle, both start nodes
        /// carry the same non-negative Tag, and the first arc ends at the top or bottom point of
        /// its circle.
        /// </summary>
        private void FixArcs(Poly2d pl3)
        {
            for (int i = 0; i < pl3.EdgeCount; i++)
            {
                Arc2d a1 = pl3.Arc(i);
                Arc2d a2 = pl3.Arc(i + 1);
                if (a1.Linear == false && a2.Linear == false)
                {
                    // A missing Tag counts as -1, so untagged nodes are never merged.
                    int p1 = pl3[i].Tag == null ? -1 : (int)pl3[i].Tag;
                    int p2 = pl3[i + 1].Tag == null ? -1 : (int)pl3[i + 1].Tag;

                    Point2d top = new Point2d(a1.Center.x, a1.Center.y + a1.Radius);
                    Point2d bot = new Point2d(a1.Center.x, a1.Center.y - a1.Radius);

                    // The arc through a1.Start, a1.End and a2.End must pass within 1e-3 of both
                    // midpoints. This confirms that the two arcs share a circle before they are
                    // replaced.
                    Arc2d a3 = Arc2d.Create3p(a1.Start, a1.End, a2.End);

                    if (top.Distance(a1.End) < 1e-3 || bot.Distance(a1.End) < 1e-3)
                        if (p1 >= 0 && p1 == p2 && a3.Distance(a1.MidPoint) < 1e-3 && a3.Distance(a2.MidPoint) < 1e-3)
                        {
                            pl3[i].Bulge = a3.Bulge;

                            // Node i + 1 becomes a straight, untagged copy of node i + 2, and a
                            // zero-length edge remains for the Clean that CalculateUniform runs
                            // afterwards.
                            pl3[i + 1] = new PolyPoint2d(pl3[i + 2]);
                            pl3[i + 1].Tag = null;
                            pl3[i + 1].Bulge = 0;
                        }
                }
            }
        }
    }
}
