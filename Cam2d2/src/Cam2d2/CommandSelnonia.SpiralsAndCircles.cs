/*
 * Builds spiral toolpaths from nested loops and also hosts a set of interactive geometry test and
 * helper commands. CalcSpiralLevels turns a flat list of LevInfo records into a tree: runs of
 * single-child levels share one node's index list, and each branch point starts new child nodes.
 * The tree overload of CreateSpiral walks that tree depth first. It joins each node's polygons
 * into one closed path and appends it to a shared polyline passed by ref, using
 * SpiralBridgeConnect. SpiralBridgeConnect opens a bridge-sized gap in both polylines near their
 * closest points and links the open ends. The remaining methods each read their own picks or
 * selections and add or erase drawing entities on their own, so they share no state beyond the
 * drawing.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public partial class CommandSelnonia : IUserCommand
    {
        /// <summary>
        /// Recursively appends this node's loops, then its children's, to pl. The caller supplies
        /// pl, which may start empty because SpiralBridgeConnect returns its second argument when
        /// the first has no nodes. tree.val must be non-empty, since both the list overload and the
        /// branch sort index its entries.
        /// </summary>
        private void CreateSpiral(List<Poly2d> polys, NTreeNode<List<int>> tree, int v,
            double bridge, ref Poly2d pl)
        {
            List<Poly2d> subList = new List<Poly2d>();
            foreach (int plIdx in tree.val)
            {
                subList.Add(polys[plIdx]);
            }
            // Parameter 0 keeps the first loop of this node whole before the later loops in
            // tree.val are bridged onto it in order.
            Poly2d sp = CreateSpiral(subList, 0, bridge);
            pl = SpiralBridgeConnect(pl, sp, bridge);
            // Only when there is a branch are the children reordered in place, by the distance
            // from this node's last loop to each child's first loop, so the nearest branch is
            // bridged first; the tree itself is changed by this sort.
            if (tree.children.Count > 1)
            {
                Poly2d lastpl = polys[tree.val[tree.val.Count - 1]];
                // Distances are computed once per child and cached, so the comparison delegate
                // does not recompute a polygon distance on every compare.
                Dictionary<NTreeNode<List<int>>, double> dict =
                    new Dictionary<NTreeNode<List<int>>, double>();
                foreach (NTreeNode<List<int>> tn in tree.children)
                    dict[tn] = Distance2d.PolyPoly(lastpl, polys[tn.val[0]], true);
                tree.children.Sort(
                    delegate(NTreeNode<List<int>> a, NTreeNode<List<int>> b) { return dict[a].CompareTo(dict[b]); });
            }
            // Depth first: each child's whole subtree is appended to pl before its next sibling is
            // visited.
            foreach (NTreeNode<List<int>> tn in tree.children)
            {
                v++;
                CreateSpiral(polys, tn, v, bridge, ref pl);
            }
        }
        /// <summary>
        /// Starts from a copy of pls[0] cut from parameter par with second argument 1.0, then
        /// bridges every further loop onto the running result in list order; pls must hold at least
        /// one polygon.
        /// </summary>
        private Poly2d CreateSpiral(List<Poly2d> pls, int par, double bridge)
        {
            Poly2d pl = new Poly2d();
            pl.Add(pls[0], false);
            pl = pl.SubPoly(par, 1.0);
            pl.Closed = true;
            for (int j = 1; j < pls.Count; j++)
            {
                pl = SpiralBridgeConnect(pl, pls[j], bridge);
            }
            return pl;
        }
        /// <summary>
        /// Works in normalized parameters, which the asserts expect to lie in 0..1. It tries both
        /// sides of each closest point and keeps the shorter pairing of gap ends, so the two
        /// connecting segments cross as little as possible.
        /// </summary>
        private Poly2d SpiralBridgeConnect(Poly2d pl1, Poly2d pl2, double bridge)
        {
            // An empty running polyline is the starting case of a spiral: the second loop simply
            // becomes the result.
            if (pl1.NodeCount <= 0)
                return pl2;
            // Finds the pair of nearest points between the two polylines; the Start of the
            // returned line lies on pl1 and its End on pl2, which the two Param calls below depend
            // on.
            Line2d l12 = ClosestPoints2d.PolyPoly2(pl1, pl2, bridge + (1e-6), bridge * 2.0);
            double par1 = pl1.Param(l12.Start); Debug.Assert(par1 >= 0.0 && par1 <= 1.0);
            double par2 = pl2.Param(l12.End); Debug.Assert(par2 >= 0.0 && par2 <= 1.0);
            // Converts the bridge width into a fraction of each polyline's parameter range,
            // assuming parameter grows with length. Example: bridge 2 on a loop of length 100
            // gives 0.02.
            double dist1 = bridge / pl1.Length;
            double dist2 = bridge / pl2.Length;
            // Four candidate links join the points a gap's width before or after the closest point
            // on pl1 with those on pl2; the shortest decides which side of each closest point the
            // gap is cut on.
            Line2d l1 = new Line2d(pl1.Eval(par1 - dist1), pl2.Eval(par2 - dist2));
            Line2d l2 = new Line2d(pl1.Eval(par1 + dist1), pl2.Eval(par2 + dist2));
            Line2d l3 = new Line2d(pl1.Eval(par1 - dist1), pl2.Eval(par2 + dist2));
            Line2d l4 = new Line2d(pl1.Eval(par1 + dist1), pl2.Eval(par2 - dist2));
            double len1 = l1.Length, len2 = l2.Length, len3 = l3.Length, len4 = l4.Length;
            if (len1 <= len2 && len1 <= len3 && len1 <= len4)
            {
                // Each branch opens the loop at par or par + dist and passes 1.0 - dist as the
                // second SubPoly argument, leaving out a stretch of parametric size dist. The open
                // ends are then the gap ends whose link measured shortest.
                pl1 = pl1.SubPoly(par1, 1.0 - dist1);
                pl2 = pl2.SubPoly(par2, 1.0 - dist2);
            }
            else if (len2 <= len1 && len2 <= len3 && len2 <= len4)
            {
                pl1 = pl1.SubPoly(par1 + dist1, 1.0 - dist1);
                pl2 = pl2.SubPoly(par2 + dist2, 1.0 - dist2);
            }
            else if (len3 <= len1 && len3 <= len2 && len3 <= len4)
            {
                pl1 = pl1.SubPoly(par1, 1.0 - dist1);
                pl2 = pl2.SubPoly(par2 + dist2, 1.0 - dist2);
            }
            else
            {
                pl1 = pl1.SubPoly(par1 + dist1, 1.0 - dist1);
                pl2 = pl2.SubPoly(par2, 1.0 - dist2);
            }
            // Reverses pl2 when its end is nearer to pl1's end, so that pl2 is appended starting
            // from the point nearest where pl1 stops and the first bridge segment stays short.
            if (pl1.End.Distance(pl2.End) < pl1.End.Distance(pl2.Start))
                pl2.Reverse();
            pl1.Add(pl2, false);
            // Closing the joined path adds the second bridge segment, from pl2's last point back
            // to pl1's start.
            pl1.Closed = true;
            return pl1;
        }
        /// <summary>
        /// Adds the level at idx to node n. A level with exactly one child continues in the same
        /// node, so nested single loops become one list. A level with several children gets one new
        /// child node per child. A level with no children ends the recursion.
        /// </summary>
        private void CalcSpiralLevels(List<LevInfo> linfo, int idx, NTreeNode<List<int>> n)
        {
            LevInfo li = linfo[idx];
            n.val.Add(li.Index);
            if (li.Children.Count == 1)
            {
                // Children are searched only after idx, so a child record that appears before its
                // parent in linfo is never found and is silently dropped.
                for (int i = idx + 1; i < linfo.Count; i++)
                    if (linfo[i].Index == li.Children[0])
                    {
                        CalcSpiralLevels(linfo, i, n);
                        // Returning after the first match stops the search; the chain is continued
                        // by the recursive call, not by this loop.
                        return;
                    }
            }
            else if (li.Children.Count > 1)
            {
                foreach (int ch in li.Children)
                {
                    NTreeNode<List<int>> nn = new NTreeNode<List<int>>(new List<int>());
                    n.AddChild(nn);
                    for (int i = idx + 1; i < linfo.Count; i++)
                        if (linfo[i].Index == ch)
                        {
                            CalcSpiralLevels(linfo, i, nn);
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Repeats until any point prompt is not answered OK. Each pair of picks gives a directed
        /// segment, and the biarc runs from the end of the first (p2, heading v1) to the start of
        /// the second (p3, heading v2).
        /// </summary>
        private void TestBiarc()
        {
            Point2d p1, p2, p3, p4;
            while (true)
            {
                if (CoreAPI.GetPoint(out p1, null, TXT.PickPoint)
                    != InputResult.OK
                    || CoreAPI.GetPoint(out p2, null, TXT.EndPoint, null, p1, GetPointFlags.SetLastPoint)
                    != InputResult.OK)
                    break;
                CadAPI.AddLine(p1, p2);
                if (CoreAPI.GetPoint(out p3, null, TXT.PickPoint)
                    != InputResult.OK
                    || CoreAPI.GetPoint(out p4, null, TXT.EndPoint, null, p3, GetPointFlags.SetLastPoint) != InputResult.OK)
                    break;
                CadAPI.AddLine(p3, p4);
                Vector2d v1 = new Vector2d(p1, p2);
                Vector2d v2 = new Vector2d(p3, p4);
                v1.Normalize();
                v2.Normalize();
                Arc2d a1 = default(Arc2d), a2 = default(Arc2d);
                // Arcs are drawn only when Calc.Biarc reports success; the first arc is drawn red
                // and the second blue.
                if (Calc.Biarc(p2, v1, p3, v2, ref a1, ref a2))
                {
                    CadAPI.AddArc(a1, CadColor.Red);
                    CadAPI.AddArc(a2, CadColor.Blue);
                }
            }
        }
        /// <summary>
        /// Segments of the selected polyline enter the grid as straight chords from start to end,
        /// so arc bulges are ignored both when adding and when traversing.
        /// </summary>
        private void TestSegmentGrid()
        {
            Poly2d outer = CamAPI.SelectPoly(TXT.PickPoint);
            SegmentGrid sg = new SegmentGrid(outer.Extents, 50, 100);
            foreach (Arc2d seg in outer)
                sg.Add(new Line2d(seg.Start, seg.End));
            // Draws cell boxes for indices 0..19 in both directions as a fixed overlay,
            // independent of the arguments passed to the SegmentGrid constructor.
            for (int i = 0; i < 20; i++)
                for (int j = 0; j < 20; j++)
                    CadAPI.AddExtents(sg.GetBox(i, j), CadColor.Blue);
            foreach (Arc2d seg in outer)
            {
                Line2d test = new Line2d(seg.Start, seg.End);
                LinkListNode<Entity> n = CadAPI.AddLine(test, CadColor.Red);
                CoreAPI.RedrawHalt();
                // Each cell the chord crosses is shown in yellow, held with RedrawHalt and erased
                // again, so the cells are shown one after another; the red chord is erased after
                // its traversal.
                sg.Traverse(test, delegate (int x, int y)
                {
                    LinkListNode<Entity> n2 = CadAPI.AddExtents(sg.GetBox(x, y), CadColor.Yellow);
                    CoreAPI.RedrawHalt();
                    CoreAPI.CurrentDrawing.EraseEntity(n2);
                });
                CoreAPI.CurrentDrawing.EraseEntity(n);
            }
        }
        /// <summary>
        /// Makes a halftone from the selected image: the image extents are split into cells, each
        /// cell's mean luma gives a circle whose radius shrinks as the cell gets brighter, and the
        /// circles are added as holes or islands to a region that starts as the image rectangle.
        /// </summary>
        private void TestImageCircles()
        {
            LinkListNode<Entity> ne;
            CoreAPI.SelectEntity(out ne, TXT.SelectBitmap);
            if (!(ne.Data is EntityImage))
                return;
            EntityImage ei = (EntityImage)ne.Data;
            Extents2d bb = ei.Extents;
            Turtle.SoftPicture pic = ei.Picture.ToSoftPicture();
            double count = 100.0;
            int count_user = 100;
            CoreAPI.GetInt(ref count_user, TXT.PixelPerWidth);
            count = count_user;

            // Cell width follows the user's count across the width. The row count is rounded, and
            // siz2 stretches cell height so the rows fill the height exactly. Example: width 200,
            // height 105, count 100 gives siz 2, cnt 52 and siz2 about 2.019.
            double siz = bb.Width / count;
            double cnt = Math.Round(bb.Height / siz);
            double scaleX = pic.Width / bb.Width, scaleY = pic.Height / bb.Height;
            double siz2 = bb.Height / cnt;
            // Half the smaller cell side is the largest radius that fits inside a cell.
            double cm = Math.Min(siz, siz2) * 0.5;
            double minDiff = double.MaxValue, maxDiff = double.MinValue;
            Region2d region = new Region2d();
            region.Add(bb.ToPoly());
            for (int i = 0; i < count; i++)
                for (int j = 0; j < (int)cnt; j++)
                {
                    // Cell centres are computed relative to the image's lower-left corner and are
                    // shifted into drawing coordinates only after the pixel lookup.
                    Point2d pt = new Point2d(siz * i + siz * 0.5, siz2 * j + siz2 * 0.5);
                    Extents2d cell = new Extents2d(pt.x - siz * 0.5, pt.y - siz2 * 0.5, pt.x + siz * 0.5, pt.y + siz2 * 0.5);
                    // Cell edges are scaled into pixel indices and clamped to the picture, so Mx
                    // is never below mx and at least one pixel is averaged, which keeps the
                    // division below from dividing by zero.
                    int mx = (int)Math.Round(scaleX * cell.Left), Mx = (int)Math.Round(scaleX * cell.Right), my = (int)Math.Round(scaleY * cell.Bottom), My = (int)Math.Round(scaleY * cell.Top);
                    mx = Calc.Clamp(mx, 0, pic.Width - 1);
                    Mx = Calc.Clamp(Mx, 0, pic.Width - 1);
                    my = Calc.Clamp(my, 0, pic.Height - 1);
                    My = Calc.Clamp(My, 0, pic.Height - 1);
                    double avg = 0.0;
                    int numPx = 0;
                    for (int x = mx; x <= Mx; x++)
                        for (int y = my; y <= My; y++)
                        {
                            int pxl = pic.UnsafeGetPixel(x, y);
                            avg += ColorUtil.Luma2(pxl);
                            numPx++;
                        }
                    avg /= numPx;
                    Color c = Color.FromArgb((int)(avg * 255), (int)(avg * 255), (int)(avg * 255));
                    if (avg < minDiff)
                        minDiff = avg;
                    if (avg > maxDiff)
                        maxDiff = avg;
                    // The radius is (1 - avg) times 90% of the largest fitting radius, so avg 0
                    // gives the full 0.9 * cm and avg 1 gives zero. Example: cm 1 and avg 0.6 give
                    // 0.36.
                    Circle2d ci = new Circle2d(pt, (1.0 - avg) * cm * 0.9);
                    cell.Translate(bb.Left, bb.Bottom);
                    ci.Translate(bb.Left, bb.Bottom);
                    // Radii are rounded to one decimal and circles under 0.5 are skipped. The 0.36
                    // example rounds to 0.4 and is left out, while avg 0.4 gives 0.54, rounds to
                    // 0.5 and is kept.
                    ci.Radius = Math.Round(ci.Radius, 1);
                    if (ci.Radius >= 0.5)
                        region.Add(ci.ToPoly());
                }
            CadAPI.AddSolidRegion(region, 254);
        }
        /// <summary>
        /// Collects circles from the selection. Circle entities are used directly, and any other
        /// entity counts only if its closed polyline passes IsCircular with 0.9. Each circle is
        /// then snapped to one of five radii and replaced by an inserted ring part of that size.
        /// </summary>
        private void DetectCircles()
        {
            InputSelect inpsel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            if (inpsel.Activate() != InputResult.OK)
                return;
            List<Circle2d> circles = new List<Circle2d>();
            List<LinkListNode<Entity>> found = new List<LinkListNode<Entity>>();
            foreach (LinkListNode<Entity> n in inpsel.SelectedEntites)
            {
                if (n.Data is EntityCircle)
                {
                    circles.Add(new Circle2d(((EntityCircle)n.Data).Circle));
                    found.Add(n);
                }
                else
                {
                    Poly2d pl = n.Data.ToPoly();
                    Circle2d ci;
                    if (pl.Closed && pl.IsCircular(out ci, 0.9))
                    {
                        circles.Add(ci);
                        found.Add(n);
                    }
                }
            }
            // Each radius is set to the nearest of 10, 9, 7, 5 and 3; for instance 9.6 becomes 10
            // and 5.8 becomes 5, and any radius not strictly nearest to 10, 9, 7 or 5 ends in the
            // final else as 3.
            foreach (Circle2d ci in circles)
            {
                double diff10 = Math.Abs(10 - ci.Radius);
                double diff9 = Math.Abs(9 - ci.Radius);
                double diff7 = Math.Abs(7 - ci.Radius);
                double diff5 = Math.Abs(5 - ci.Radius);
                double diff3 = Math.Abs(3 - ci.Radius);
                if (diff10 < diff9 && diff10 < diff7 && diff10 < diff5 && diff10 < diff3)
                    ci.Radius = 10;
                else if (diff9 < diff10 && diff9 < diff7 && diff9 < diff5 && diff9 < diff3)
                    ci.Radius = 9;
                else if (diff7 < diff9 && diff7 < diff10 && diff7 < diff5 && diff7 < diff3)
                    ci.Radius = 7;
                else if (diff5 < diff9 && diff5 < diff7 && diff5 < diff10 && diff5 < diff3)
                    ci.Radius = 5;
                else
                    ci.Radius = 3;
            }
            // Sorting by radius makes the parts get inserted grouped by size.
            circles.Sort(delegate(Circle2d c1, Circle2d c2) { return c1.Radius.CompareTo(c2.Radius); });
            // One part definition per size is built up front. Every placement reuses its Part with
            // only a translation to the circle centre, so all rings of one size share a
            // definition.
            EntityPart part10 = CreatePart(10);
            EntityPart part9 = CreatePart(9);
            EntityPart part7 = CreatePart(7);
            EntityPart part5 = CreatePart(5);
            EntityPart part3 = CreatePart(3);
            foreach (Circle2d ci in circles)
            {
                EntityPart part = null;
                if (ci.Radius == 10)
                    part = part10;
                else if (ci.Radius == 9)
                    part = part9;
                else if (ci.Radius == 7)
                    part = part7;
                else if (ci.Radius == 5)
                    part = part5;
                else if (ci.Radius == 3)
                    part = part3;
                if (part != null)
                {
                    Matrix2d m = Matrix2d.CreateTranslation(ci.Center.x, ci.Center.y);
                    EntityPart part2 = new EntityPart(part.Part, m);
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, part2);
                }
            }
            // Only the selected entities that were recognised as circles, and so got a part, are
            // erased.
            CoreAPI.CurrentDrawing.EraseEntities(found);
        }
        /// <summary>
        /// Builds a ring part centred on the origin between radius and radius + 1. The outer loop
        /// is set counter-clockwise and the inner one clockwise, so the region reads as a disc with
        /// a hole. A single contour cut operation with a lead and tool-on-right compensation is
        /// attached.
        /// </summary>
        private EntityPart CreatePart(double radius)
        {
            const double gap = 1.0;
            Circle2d outercircle = new Circle2d(0, 0, radius + gap);
            Circle2d innercircle = new Circle2d(0, 0, radius);
            Poly2d outerpl = outercircle.ToPoly(), innerpl = innercircle.ToPoly();
            outerpl.Direction = Direction.CCW;
            innerpl.Direction = Direction.CW;
            Region2d region = new Region2d { outerpl, innerpl };
            EntityPart result = new EntityPart(new PartDef(region, TXT.TestPartName, 1,
                0.0, ContourFlags.None), new Matrix2d());
            Lead lead = new Lead(TXT.Lead0, 3, 0, 1.7453292519943295, 2, 0, 1.7453292519943295, -0.2, PiercingType.AirStart);
            PrepCut prep = new PrepCut(result.Part.Part, CuttingSource.Contour, 1, 0.0, 1.0, lead,
                Compensation.ToolOnRight, TXT.Owner);
            result.Part.OperationsAdd(prep);
            return result;
        }
        private void OffsetPoly()
        {
            Poly2d pl = CamAPI.SelectPoly(TXT.PickPoint);
            double offset = 0;
            CoreAPI.GetDist(out offset, null, TXT.OffsetDist);
            CadAPI.AddPoly(Offset2d.GetRawOffsetRound(pl, offset), CadColor.Yellow);
        }
        /// <summary>
        /// Marks in red each of the four quadrant points, at angles 0, 90, 180 and 270 degrees on
        /// the arc's circle, that lies within the selected arc's sweep; the command does nothing
        /// unless the selection is an arc.
        /// </summary>
        private void Quadrants()
        {
            LinkListNode<Entity> ne;
            CoreAPI.SelectEntity(out ne, TXT.SelectPolyForTangent);
            EntityArc ea = ne.Data as EntityArc;
            if (ea == null)
                return;
            Arc2d ac = ea.Arc;
            if (ac.IsCirclePointOnArc(ac.Center.Polar(0, ac.Radius)))
                CadAPI.AddPoint(ac.Center.Polar(0, ac.Radius), CadColor.Red);
            if (ac.IsCirclePointOnArc(ac.Center.Polar(Math.PI * 0.5, ac.Radius)))
                CadAPI.AddPoint(ac.Center.Polar(Math.PI * 0.5, ac.Radius), CadColor.Red);
            if (ac.IsCirclePointOnArc(ac.Center.Polar(Math.PI, ac.Radius)))
                CadAPI.AddPoint(ac.Center.Polar(Math.PI, ac.Radius), CadColor.Red);
            if (ac.IsCirclePointOnArc(ac.Center.Polar(Math.PI + Math.PI * 0.5, ac.Radius)))
                CadAPI.AddPoint(ac.Center.Polar(Math.PI + Math.PI * 0.5, ac.Radius), CadColor.Red);
        }
        /// <summary>
        /// Runs only when the feature is licensed and a material and machine are available. It
        /// joins every arc, circle, polyline, line, ellipse and spline in the drawing into one
        /// region, makes a part from it with the default name and customer, and erases the source
        /// curves. It then builds a cut order from the new part entities and processes it.
        /// </summary>
        private void FastForwardParts()
        {
            if (!CoreAPI.LicensedTo(TXT.FeatureResimulateCutorder))
                return;
            Material2 mtl;
            Machine2 mac;
            if (!CamAPI.GetMatMac(out mtl, out mac))
                return;
            List<Entity> objs = new List<Entity>();
            List<LinkListNode<Entity>> todel = new List<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> ient)
            {
                Entity ent = ient.Data;
                if (ent is EntityArc || ent is EntityCircle || ent is EntityPoly
                    || ent is EntityLine || ent is EntityEllipse || ent is EntitySpline)
                {
                    objs.Add(ent);
                    todel.Add(ient);
                }
            });
            CommandCreatePart.JoinEntities je = new CommandCreatePart.JoinEntities();
            Set<Entity> uniq = new Set<Entity>();
            Region2d reg = je.Compute(objs, uniq);
            string name = CamAPI.SystemVariables.DefaultPartName;
            int qty = 1;
            DateTime dt = new DateTime();
            string cust = CamAPI.SystemVariables.DefaultCustomerName;
            int quality_normal;
            int quality_precut;
            int quality_pierce;
            using (UserConfig cfg = new UserConfig(TXT.ParamPatcut, false, false))
            {
                quality_normal = cfg.Int(TXT.CfgQualityCut, 2);
                quality_precut = cfg.Int(TXT.CfgQualityPrepCut, 2);
                quality_pierce = cfg.Int(TXT.CfgQualityPierce, 2);
            }
            bool simulate = true;
            bool curvefit = CamAPI.SystemVariables.CurveFit;
            // The configuration values default to 2 and are decremented by one before being cast
            // to Quality, so that stored default becomes enum value 1.
            --quality_normal; --quality_precut; --quality_pierce;
            List<LinkListNode<Entity>> lst = CreatePartForm.Apply(name, reg, false, mac, qty, simulate,
                cust, dt, curvefit, null, (Quality)quality_normal, (Quality)quality_precut, (Quality)quality_pierce, false, true, false);
            // The source curves are erased only when part creation returned at least one entity,
            // so a failed Apply leaves the drawing unchanged.
            if (lst.Count > 0)
            {
                CoreAPI.CurrentDrawing.EraseEntities(todel);
                LinkListNode<Entity> cuto = CommandCutorder.CreateCutorder(lst);
                if (cuto != null && cuto.Data is EntityCutOrder)
                {
                    CommandProcess2 cp = new CommandProcess2();
                    cp.Apply((EntityCutOrder)cuto.Data, null, null, true);
                }
            }
        }
        /// <summary>
        /// Times 100000 calls of CalcVectorRotation with random rotations. The fixed seed 42 makes
        /// every run use the same inputs, so the printed milliseconds can be compared between runs.
        /// </summary>
        private void TestABVEC()
        {
            Random r = new Random(42);
            Vector3d length = new Vector3d(0.90631, 0, 0.42262);
            Vector3d upvector = new Vector3d(0, 1, 0);
            Stopwatch sw = new Stopwatch(); sw.Start();
            for (int i = 0; i < 100000; i++)
            {
                Vector3d rotation = new Vector3d();
                rotation.x = r.NextDouble();
                rotation.y = r.NextDouble();
                rotation.z = r.NextDouble();
                double[] rot_angles;
                BevelToolSolver2.CalcVectorRotation(length, upvector, rotation, out rot_angles);
            }
            sw.Stop();
            CoreAPI.EchoLine(sw.ElapsedMilliseconds.ToString());
        }
        /// <summary>
        /// Shows the distance between two picked polylines together with the milliseconds the
        /// single PolyPoly call took; it returns quietly if either pick gives null.
        /// </summary>
        private void TestPolyDistance()
        {
            Poly2d p1 = SelectPoly(TXT.AskForPolyP);
            if (p1 == null)
                return;
            Poly2d p2 = SelectPoly(TXT.AskForPolyP2);
            if (p2 == null)
                return;
            Stopwatch sw = Stopwatch.StartNew();
            double d1 = Distance2d.PolyPoly(p1, p2, true);
            long d2 = sw.ElapsedMilliseconds;
            MessageBox.Show(d1.ToString() + Constant.Nl + d2.ToString());
        }
        private void TestMeasure()
        {
            LinkListNode<Entity> ne;
            CoreAPI.SelectEntity(out ne, TXT.SelectCutOrder);
            EntityCutOrder co = ne.Data as EntityCutOrder;
            MeasureBySheet(null, co);
        }
        /// <summary>
        /// Collects the start point and sample points of every contour cut of every part, once per
        /// ghost transform, in drawing coordinates. It then thins them greedily: in
        /// nearest-neighbour order from the first point, a point is kept only if no point kept so
        /// far lies closer than the machine's measuring distance. Each step is shown with temporary
        /// debug entities.
        /// </summary>
        private void MeasureBySheet(StringWriter sw, EntityCutOrder cutorder)
        {
            Material2 mtl;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mtl, out mac);
            double sx = cutorder.ZeroPoint.x, sy = cutorder.ZeroPoint.y;
            List<Point2d> pts = new List<Point2d>();
            Point2d sp = null;
            Extents2d bb = new Extents2d();
            for (int i = 0; i < cutorder.Nodes.Count; i++)
            {
                LinkListNode<Entity> pn = cutorder.Nodes[i].PartNode;
                if (pn == null)
                    continue;
                EntityPart par = pn.Data as EntityPart;
                if (par == null)
                    continue;
                PartInstance inst = par.Part;
                Matrix2d[] gtr = par.Tools.ComputeGhostTransforms().ToArray();
                foreach (Matrix2d m in gtr)
                {
                    List<Point2d> lst = new List<Point2d>();
                    for (int j = 0; j < inst.OperationsCount; j++)
                    {
                        PrepBase pb = inst.OperationsGet(j);
                        if (pb is PrepCut)
                        {
                            Poly2d b1, b2, b3;
                            b1 = ((PrepCut)pb).Cutting(out b2, out b3, 0, 0, true).ToPoly();
                            lst.Add(b1.Start);
                            // Sampling at a tenth of the measuring distance gives candidate points
                            // ten times denser than the final spacing, and the end of each
                            // measured piece becomes one candidate.
                            foreach (Poly2d b in b1.Measure(mac.ZMeasureDist * 0.1))
                                lst.Add(b.End);
                        }
                    }
                    foreach (Point2d p in lst)
                    {
                        // Each point is transformed in place by the part matrix combined with the
                        // ghost transform, then added to the list and to the bounding box the grid
                        // is built on; the first point becomes the start of the nearest-neighbour
                        // sort.
                        p.Transform(par.Matrix * m);
                        pts.Add(p);
                        bb.Append(p);
                        if (sp == null) sp = p;
                    }
                }
            }
            pts = PointSortClosest.Sort(pts, sp);
            double dist = mac.ZMeasureDist;
            GeometryGrid2d<Point2d> grid = new GeometryGrid2d<Point2d>(bb, 20, 20);
            List<LinkListNode<Entity>> dbg = new List<LinkListNode<Entity>>();
            foreach (Point2d p in pts)
            {
                // The query box is the point grown by dist on every side. The grid returns kept
                // points inside that square, and the exact circular test is left to GetMinDist.
                Extents2d bbdist = new Extents2d(p, p);
                bbdist.Offset(dist);
                dbg.Add(CadAPI.AddPoint(p, CadColor.Yellow));
                dbg.Add(CadAPI.AddExtents(bbdist, CadColor.Yellow));
                CoreAPI.RedrawHalt();
                List<Point2d> nearby = grid.Collect(bbdist);
                foreach (Point2d neigh in nearby)
                {
                    dbg.Add(CadAPI.AddPoint(neigh, CadColor.Cyan));
                }
                CoreAPI.RedrawHalt();
                // GetMinDist returns double.MaxValue for an empty neighbour list, so the first
                // point, and any isolated one, is always kept.
                if (GetMinDist(p, nearby) >= dist)
                {
                    grid.Add(p);
                    dbg.Add(CadAPI.AddPoint(p, CadColor.Red));
                    CoreAPI.RedrawHalt();
                }
                // The debug markers of this step are erased before the next point, so only
                // accepted points stay in the grid and none stay drawn.
                CoreAPI.CurrentDrawing.EraseEntities(dbg);
                dbg.Clear();
            }
        }
        /// <summary>
        /// Returns the smallest Euclidean distance from pt to any point in range, or
        /// double.MaxValue when range is empty.
        /// </summary>
        private double GetMinDist(Point2d pt, List<Point2d> range)
        {
            double result = double.MaxValue;
            foreach (Point2d p in range)
            {
                double d = pt.Distance(p);
                if (d < result)
                    result = d;
            }
            return result;
        }
        /// <summary>
        /// Shows a bevel offset in plan. Each angle becomes a sideways offset of thickness times
        /// the tangent, for example thickness 10 at 45 degrees gives 10. The selected polyline is
        /// offset outward and back inward, and inner points are linked to the outer points they
        /// came from.
        /// </summary>
        private void TestUniformBevel2()
        {
            Material2 mtl; Machine2 mch;
            CamAPI.GetMatMac(out mtl, out mch);
            double thc = mtl.Thickness;
            double a1;
            if (CoreAPI.GetAngle(out a1, null, TXT.UniformBevelAngle1, 0.17453292519943295) == InputResult.Cancel)
                return;
            double a2;
            if (CoreAPI.GetAngle(out a2, null, TXT.UniformBevelAngle2, 0.3490658503988659) == InputResult.Cancel)
                return;
            double ofx1 = Math.Abs(thc * Math.Tan(a1));
            double ofx2 = Math.Abs(thc * Math.Tan(a2));
            Poly2d pl = SelectPoly(TXT.SelectCutOrder);
            if (pl == null)
                return;
            foreach (Poly2d pd in pl.OffsetUnion(ofx1, OffsetGapType.Round, 0))
            {
                // The outer loop is forced counter-clockwise, and the inward offset takes its sign
                // from the loop's original direction so it always moves toward the inside.
                bool cw = pd.Direction == Direction.CW;
                pd.Direction = Direction.CCW;
                // Each outer point is tagged with its index, so that inner points which still
                // carry an int tag can be linked back to the outer point with that index.
                for (int i = 0; i < pd.Points.Count; i++)
                    pd.Points[i].Tag = i;
                Region2d inner = PolyClip2d.Union(pd.Offset(cw ? ofx1 : -ofx1, OffsetGapType.Round, 0), false, false);
                if (inner.Count > 0)
                {
                    Poly2d iner = inner[0];
                    FixCorners(pd, pl, Math.Abs(ofx1), ofx2);
                    FixCorners(iner, pl, Math.Abs(ofx1), ofx2);
                    CadAPI.AddPoly(pd, CadColor.Yellow);
                    CadAPI.AddPoly(iner, CadColor.Red);
                    int lastidx = -1;
                    foreach (PolyPoint2d pp in iner.Points)
                    {
                        if (pp.Tag is int)
                        {
                            int idx = (int)pp.Tag;
                            Point2d pt1 = pd[idx];
                            // A repeated index links to the next outer point in magenta. An index
                            // that skips ahead also gets a blue line to the preceding outer point,
                            // so jumps in the correspondence stay visible; ordinary links are
                            // green.
                            if (idx == lastidx)
                                pt1 = pd[idx + 1];
                            if (lastidx >= 0 && idx > lastidx + 1)
                                CadAPI.AddLine(pp, pd[idx - 1], CadColor.Blue);
                            CadAPI.AddLine(pp, pt1, idx == lastidx ? CadColor.Magenta : CadColor.Green);
                            lastidx = idx;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Toggles the docked browser. When the panel is visible the browser is removed, ended,
        /// disposed and nulled before the panel is hidden; otherwise a new browser fills the panel,
        /// the panel is shown and the browser is pointed at the current drawing.
        /// </summary>
        private void TestDockPanel()
        {
            Panel dock = CoreAPI.DockPanel();
            if (dock.Visible)
            {
                dock.Controls.Remove(dockbrowser);
                dockbrowser.End();
                dockbrowser.Dispose(); dockbrowser = null;
                dock.Visible = false;
            }
            else
            {
                dockbrowser = new DockedBrowser();
                dockbrowser.Parent = dock;
                dockbrowser.Dock = DockStyle.Fill;
                dock.Controls.Add(dockbrowser);
                dock.Visible = !dock.Visible;
                dockbrowser.ChangeDrawing();
            }
            CoreAPI.Redraw();
        }
    }
}
