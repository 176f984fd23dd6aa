/*
 * Interactive CAD and CAM commands that work on the current drawing. Most methods get entities
 * from InputSelect, CamAPI.SelectPart or CoreAPI.TraverseEntities, turn them into Poly2d, Region2d
 * or part operations, compute new geometry, and write it back with CadAPI.Add*,
 * CoreAPI.ReplaceEntity or EraseEntities. The geometry commands split curves at endpoints, fit
 * circles, run a brush-style circle selection with a rapid-move preview, and chain nested inward
 * offsets into one path. The part commands copy an EntityPart and its operations before editing
 * it, merge cut operations into chained contours, or remap cut parameters after a contour changes
 * shape. UpdateCutting relies on RemapPar and GetParams, and ComputeStretchPolyFromGrips rewrites
 * poly nodes in place from grip IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Turtle;
using System.Diagnostics;
using FenlatraRectNest = Fenlatra.Nest.FenlatraRectNest;
using Ionic.Zip;

namespace Cam2d2
{
    public partial class CommandSelnonia : IUserCommand
    {
        /// <summary>
        /// Splits each selected curve wherever another selected curve starts or ends on it, adds
        /// the pieces (or the unchanged curve) as new entities, and then erases the originals.
        /// </summary>
        void TestSplitAtEndpoints() {
            InputSelect inp = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
            if (inp.Activate() == InputResult.Cancel) {
                return;
            }
            List<Poly2d> selected = new List<Poly2d>();
            foreach (LinkListNode<Entity> ient in inp.SelectedEntites) {
                selected.Add(ient.Data.ToPoly());
            }

            
            // There is one split list per curve, in the same order as selected. A point counts
            // only if it lies within 1e-6 of curve i and is more than 1e-6 from both ends of curve
            // i, so curves that only meet end to end are never split. Example: a line from (0,0)
            // to (10,0) and a curve starting at (4,0) give the split point (4,0) for the line
            // only.
            List<List<Point2d>> intersactions = new List<List<Point2d>>();
            for (int i = 0; i < selected.Count; i++) {
                List<Point2d> splits = new List<Point2d>();
                for (int j = 0; j < selected.Count; j++) {
                    if (i != j) {
                        if (selected[i].Distance(selected[j].Start) < 1e-6 && 
                            selected[i].Start.Distance(selected[j].Start) > 1e-6 &&
                            selected[i].End.Distance(selected[j].Start) > 1e-6) {
                            splits.Add(selected[j].Start);
                        }
                        if (selected[i].Distance(selected[j].End) < 1e-6 && 
                            selected[i].Start.Distance(selected[j].End) > 1e-6 &&
                            selected[i].End.Distance(selected[j].End) > 1e-6) {
                            splits.Add(selected[j].End);
                        }
                    }
                }
                intersactions.Add(splits);
            }
            // Curves with no split points are added back unchanged, so every selected curve is
            // replaced by new entities.
            for (int i = 0; i < selected.Count; i++) {
                if (intersactions[i].Count > 0) {
                    foreach (Poly2d p in selected[i].Split(intersactions[i])) {
                        CadAPI.AddPoly(p, CadColor.Foreground);
                    }
                }
                else {
                    CadAPI.AddPoly(selected[i], CadColor.Foreground);
                }
            }
            // The originals are erased only after all their replacements have been added.
            CoreAPI.CurrentDrawing.EraseEntities(inp.SelectedEntites);
        }

        /// <summary>
        /// Builds the convex hull of all selected curves, arc-fits it, draws the hull in yellow,
        /// and draws a red circle for the longest curved arc on the fitted hull.
        /// </summary>
        void TestCircleFromConvexHull() {
            InputSelect inp = new InputSelect(Language.SelectObjects, null, InputSelectStyle.UseExisting);
            if (inp.Activate() == InputResult.Cancel) {
                return;
            }

            Region2d reg = new Region2d();
            foreach (LinkListNode<Entity> ient in inp.SelectedEntites) {
                reg.Add(ient.Data.ToPoly());
            }
            // Curves are flattened with a tolerance of 0.001 before GrahamScan runs on the region.
            reg = reg.Flatten(0.001, FlattenMode.LeastVertex);

            Stopwatch st = new Stopwatch();
            st.Start();
            Poly2d conv = ConvexHull2d.GrahamScan(reg);
            // The message box shows only the time taken by the hull computation. It blocks until
            // closed, and arc fitting is not timed.
            MessageBox.Show(st.ElapsedMilliseconds.ToString());
            Poly2d arcfitted = conv.ArcFit(0.1);
            CadAPI.AddPoly(arcfitted, CadColor.Yellow);
            // Starts from the first segment, which may be straight. The loop replaces a straight
            // pick with the first curved arc, and after that it keeps the curved arc with the
            // greatest length, not the greatest radius. If every segment is straight, no circle is
            // drawn.
            Arc2d maxradarc = arcfitted.Arc(0);
            foreach (Arc2d arc in arcfitted) {
                if (arc.Linear == false && maxradarc.Linear == true) {
                    maxradarc = arc;
                }
                else if (arc.Linear == false && maxradarc.Linear == false && arc.Length > maxradarc.Length) {
                    maxradarc = arc;
                }
            }
            if(maxradarc.Linear == false)
                CadAPI.AddCircle(new Circle2d(maxradarc.Center, maxradarc.Radius), CadColor.Red);
        }

        /// <summary>
        /// Collects the vertices of all selected curves and draws the least-squares circle fitted
        /// to them in red.
        /// </summary>
        void TestCircleFit() {
            InputSelect inp = new InputSelect(Language.SelectObjects, null, InputSelectStyle.UseExisting);
            if (inp.Activate() == InputResult.Cancel) {
                return;
            }

            List<Poly2d> selected = new List<Poly2d>();
            foreach (LinkListNode<Entity> ient in inp.SelectedEntites) {
                selected.Add(ient.Data.ToPoly());
            }

            List<Point2d> points = new List<Point2d>();
            foreach (Poly2d poly in selected) {
                points.AddRange(poly.ToPoints());
            }
            Circle2d bob = Circle2d.LeastSquareFit(points, 256, 1e-6);
            CadAPI.AddCircle(bob, CadColor.Red);
        }

        /// <summary>
        /// While the user picks a point, a circle of radius rr follows the cursor. Curves within rr
        /// of it are added to the selection, or removed if Ctrl is held. The selection and the
        /// rapid moves between the selected curves are redrawn on each tracking update.
        /// </summary>
        void TestCircleSelect() {
            List<Poly2d> polys = new List<Poly2d>();
            // bb collects the extents of every entity, so the grid covers the whole drawing.
            Extents2d bb = new Extents2d();
            CoreAPI.TraverseEntities(
              delegate(LinkListNode<Entity> ient) {
                  Poly2d pol = ient.Data.ToPoly();
                  bb.Append(pol.Extents);
                  polys.Add(pol);
              }
            );
            // The 20 by 20 grid lets each tracking update test only the polys in cells that
            // overlap the circle's extents.
            GeometryGrid2d<Poly2d> grid = new GeometryGrid2d<Poly2d>(bb, 20, 20);
            foreach (Poly2d pol in polys) {
                grid.Add(pol);
            }

            double rr = 10;
            List<GFXPath> selected = new List<GFXPath>();
            // Poly2d.Tag marks selection: null means not selected and 1 means selected. dict maps
            // each poly to its cached GFXPath so that path can be removed again, and order keeps
            // the pick order for DrawRapids.
            Dictionary<Poly2d, GFXPath> dict = new Dictionary<Poly2d, GFXPath>();
            List<Poly2d> order = new List<Poly2d>();
            Point2d res;
            CoreAPI.GetPoint(out res, null, Language.Point, delegate(XORDrawer xdr) {
                Point2d pnt = xdr.TrackingPoint;
                Painter gr = xdr.GetPainter();
                Circle2d circ = new Circle2d(pnt, rr);
                gr.DrawCircleT(pnt.x, pnt.y, rr);
                foreach (Poly2d pol in grid.Collect(circ.Extents)) {
                    if (CoreAPI.IsControlDown()) {
                        // grid.Collect returns candidates by cell, so the exact distance test is
                        // still needed both to add and to remove a poly.
                        if (pol.Tag != null && pol.Distance(pnt) <= rr) {
                            pol.Tag = null;
                            selected.Remove(dict[pol]);
                            order.Remove(pol);
                        }
                    }
                    else {
                        if (pol.Tag == null && pol.Distance(pnt) <= rr) {
                            pol.Tag = 1;
                            GFXPath gfx = DirectDrawUtil.ToPath(pol);
                            selected.Add(gfx);
                            dict[pol] = gfx;
                            order.Add(pol);
                        }
                    }
                }

                // Rapid moves are drawn first as thin dashed red lines, and the selected paths are
                // drawn over them as thick yellow lines.
                gr.LineWidth = 1;
                gr.Color = 0xFF0000;
                gr.LineStyle = LineStyle.Dash;
                DrawRapids(gr, order);

                gr.LineWidth = 3;
                gr.Color = 0xFFFF00;
                gr.LineStyle = LineStyle.Continuous;
                foreach (GFXPath pa in selected) {
                    gr.DrawPathT(pa);
                }
            }, null, GetPointFlags.SetLastPoint);
        }

        /// <summary>
        /// Draws connecting lines between consecutive polys in order. At each step it goes to
        /// whichever end of the next poly is nearer the current position and continues from that
        /// poly's other end.
        /// </summary>
        void DrawRapids(Painter pnt, List<Poly2d> order) {
            if(order.Count < 2) {
                return;
            }
            // The starting point on the first poly is chosen from the four squared distances
            // between the ends of the first two polys.
            Point2d curr = null;
            double dist1 = order[0].Start.SquaredDistance(order[1].Start);
            double dist2 = order[0].Start.SquaredDistance(order[1].End);
            double dist3 = order[0].End.SquaredDistance(order[1].Start);
            double dist4 = order[0].End.SquaredDistance(order[1].End);
            if(dist1 <= dist2 && dist1 <= dist3 && dist1 <= dist4) {
                curr = order[0].Start;
            }
            else if(dist2 <= dist1 && dist2 <= dist3 && dist2 <= dist4) {
                curr = order[0].Start;
            }
            else {
                curr = order[0].End;
            }
            // Example: curr is (0,0) and the next poly runs from (5,0) to (1,0). Then dist1 is 25
            // and dist2 is 1, so a line is drawn to (1,0) and curr becomes (5,0). Equal distances
            // go to the End branch.
            for(int i = 1; i < order.Count; i++) {
                dist1 = curr.SquaredDistance(order[i].Start);
                dist2 = curr.SquaredDistance(order[i].End);
                if(dist1 < dist2) {
                    pnt.DrawLineT(curr.x, curr.y, order[i].Start.x, order[i].Start.y);
                    curr = order[i].End;
                }
                else {
                    pnt.DrawLineT(curr.x, curr.y, order[i].End.x, order[i].End.y);
                    curr = order[i].Start;
                }
            }
        }

        /// <summary>
        /// Replaces each selected EntityPoly with the result of LineFit, using a tolerance of a
        /// tenth of its shortest segment capped at 0.001. Example: a shortest segment of 0.005
        /// gives 0.0005, and a shortest segment of 1 gives 0.001. Entities of other types are left
        /// unchanged.
        /// </summary>
        void SpecialArcfit() {
            InputSelect inp = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            if (inp.Activate() == InputResult.Cancel) {
                return;
            }
            foreach (LinkListNode<Entity> ient in inp.SelectedEntites) {
                if (ient.Data is DALVEREX.DORROTRA.CAD.EntityPoly) {
                    Poly2d poly = (ient.Data as DALVEREX.DORROTRA.CAD.EntityPoly).Poly;
                    double ss = poly.ShortestSeg();
                    EntityPoly ep = new EntityPoly(poly.LineFit(Math.Min(0.001, ss * 0.1)));
                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ient, ep);
                }
            }
        }

		void InstanceSort() {
			SortInstanceForm.Apply(CamAPI.SelectPart());
		}

        /// <summary>
        /// Offsets the selected polygon region inward in steps of 2.0 and draws the linked rings.
        /// </summary>
        void TestRegionOffset() {
			Region2d poly = SelectRegion (Language.SelectPolygon);
            poly.Normalize();
            OffReg(poly, 2.0);
        }

        /// <summary>
        /// Builds inward offsets of r at growing multiples of offset until nothing remains. It
        /// orders all rings, including r, with LevSort.SortFromInToOut, starts each ring near the
        /// previous ring's start, and draws the rings with green connectors.
        /// </summary>
        List<Poly2d> OffReg(Region2d r, double offset) {
            double delta = offset;
            // eps is half the step. Example: with an offset of 2.0, the first round shrinks by 3
            // and grows back by 1, a net inward offset of 2, and this removes features narrower
            // than about 2*eps.
            double eps = offset * 0.5;
            Region2d collect = new Region2d();
            collect.Add(r);
            while (true) {
                Region2d res = r.Offset(-(delta + eps), OffsetGapType.Extended, 10).Union();
                // If the deeper shrink leaves nothing, a plain offset by delta is tried, so thin
                // leftovers still give one last ring before the loop ends.
                if (res.Count <= 0) {
                    res = r.Offset(-delta, OffsetGapType.Extended, 10).Union();
                }
                else {
                    res = res.Offset(eps, OffsetGapType.Extended, 100).Union();
                }
                if (res.Count <= 0) {
                    break;
                }
                collect.Add(res);
                // delta goes 2, 4, 6 and so on for an offset of 2, and the loop stops at the first
                // empty result.
                delta += offset;
            }
            List<Poly2d> ord = LevSort.SortFromInToOut(collect.Polys);
            for (int i = 0; i < ord.Count; i++) {
                Poly2d poly = ord[i];
                if (i > 0) {
                    // Each ring after the first is reopened at its point closest to the previous
                    // ring's start. SubPoly from that parameter with length 1.0 walks the ring
                    // once, starting there.
                    Point2d clo = poly.ClosestPoint(ord[i - 1].Start);
                    Poly2d spoly = poly.SubPoly(poly.Param(clo), 1.0);
                    spoly.Closed = true;
                    ord[i] = spoly;
                }
            }
            for (int i = 0; i < ord.Count; i++) {
                Poly2d poly = ord[i];
                if(i > 0) {
                    // The connector joins the rotated starts of consecutive rings, which is why
                    // rotation is finished in the loop above first.
                    CadAPI.AddLine(ord[i - 1].Start, ord[i].Start, CadColor.Green);
                }
                CadAPI.AddPoly(poly, CadColor.Yellow);
                CoreAPI.RedrawHalt();
            }
            return ord;
        }

        /// <summary>
        /// Replaces each selected image entity with a copy resampled to the pixel size it currently
        /// covers on screen. The copy keeps the same corner position, rotation, Z and DepositName_0
        /// attribute.
        /// </summary>
        void ResizeImage() {
            InputSelect inp = new InputSelect(LTF.SelectImages, null, InputSelectStyle.UseExisting);
            inp.Filter += delegate(Entity e) {
			                  return e is EntityImage;
			};
            // Any result other than OK stops the command here, not just Cancel.
            if (inp.Activate() != InputResult.OK) {
                return;
            }
            foreach (LinkListNode<Entity> ient in inp.SelectedEntites) {
                EntityImage enim = ient.Data as EntityImage;
                if (enim != null) {
                    // The using block disposes only the GDI+ wrapper. The new bitmap is passed to
                    // the replacement entity and is not disposed here.
                    using (PictureGDIPlus soft = new PictureGDIPlus(enim.Picture.ToSoftPicture())) {
                        Rectangle2i scr = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, enim.Extents);
                        Bitmap bmp = ResizeImage(soft.Image, scr.Width, scr.Height);
                        Point2d ll, lr, ur, ul;
                        enim.GetCorners(out ll, out lr, out ur, out ul, null);
                        // Scale is world units per new pixel, so the resampled bitmap spans the
                        // same corners. Example: an image 100 units wide shown 400 px wide gives
                        // scalex = 0.25.
                        double scalex = ll.Distance(lr) / scr.Width;
                        double scaley = ll.Distance(ul) / scr.Height;
                        // The angle of the edge from ll to lr keeps the image's rotation.
                        EntityImage eni = new EntityImage(bmp, ll.x, ll.y, ll.Angle(lr), scalex, scaley);
                        eni.Z = enim.Z;
						object prop = enim.GetAttribute(Language.DepositName_0);
						if(prop != null) {
							eni.SetAttribute(Language.DepositName_0, prop);
						}
                        CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ient, eni);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the whole source image into a new bitmap of width by height using high-quality
        /// bicubic settings, and copies the source DPI. The caller owns the returned bitmap and
        /// must dispose it.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height) {
            Rectangle destRect = new Rectangle(0, 0, width, height);
            Bitmap destImage = new Bitmap(width, height);
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (Graphics graphics = Graphics.FromImage(destImage)) {
                // SourceCopy writes source pixels, including alpha, directly instead of blending
                // them with the empty target.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                using (ImageAttributes wrapMode = new ImageAttributes()) {
                    // TileFlipXY mirrors the image at its edges, so interpolation near the border
                    // samples mirrored pixels instead of blending in transparent ones.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }
            return destImage;
        }

        /// <summary>
        /// Builds a copy of the part entity with a new PartInstance and copied operations, puts it
        /// in the drawing in place of the old node, and returns the new node.
        /// </summary>
        DALVEREX.Genamo.LinkListNode<Entity> ReplacePart(DALVEREX.Genamo.LinkListNode<Entity> n) {
            EntityPart part = n.Data as EntityPart;
            EntityPart p = new EntityPart(part);
            // Unlike FullCopyPart, this does not copy the PartDef, so p.Part.Part is whatever the
            // PartInstance constructor sets.
            p.Part = new PartInstance(part.Part, true);
            p.Part.OperationsClear();
            foreach (PrepBase prep in part.Part.Operations) {
                PrepBase cpop = prep.Copy();
                p.Part.OperationsAdd(cpop);
                // Each copied operation is pointed at the copy's part definition after it is
                // added.
                cpop.Part = p.Part.Part;
            }
            return CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, n, p);
        }

        /// <summary>
        /// Rebuilds the selected part's cut operations as chained contours. Consecutive cut polys
        /// whose gap is at most maxdist are joined into one PartPoly, the joining move uses
        /// rapidfeed, and each chain is added to the part geometry with one new whole-poly contour
        /// cut.
        /// </summary>
        void ConvertRapids(double cutfeed, double rapidfeed, double maxdist) {
            LinkListNode<Entity> n = CamAPI.SelectPart();
            if (n == null) {
                return;
            }
            // The part is replaced by a copy first, so the operations changed below belong only to
            // the new entity.
            n = ReplacePart(n);
            EntityPart part = n.Data as EntityPart;
            List<PartPoly> ps = new List<PartPoly>();
            PartPoly lp = new PartPoly();
            for (int i = 0; i < part.Part.OperationsCount; ++i) {
                PrepCut prep = part.Part.OperationsGet(i) as PrepCut;
                if (prep == null) {
                    continue;
                }
                PartPoly p = new PartPoly(prep.GetPoly(), true);
                // A negative ParametricLength means the cut runs backwards, so the poly is
                // reversed to follow the cutting direction.
                if (prep.ParametricLength < 0) {
                    p.Reverse();
                }
                // A gap larger than maxdist closes the current chain. Example with maxdist 5: a
                // chain ending at (0,0) and a next start at (3,4) are 5 apart and stay chained,
                // while a next start at (6,8) is 10 apart and starts a new chain.
                if (lp.NodeCount > 0 && lp.End.Distance(p.Start) > maxdist) {
                    ps.Add(lp);
                    lp = new PartPoly();
                }
                if (i > 0 && lp.NodeCount > 0) {
                    // The chain's last node gets rapidfeed, so the move from it to the next poly's
                    // first node is a rapid. A chain that was just started has no nodes and gets
                    // no rapid.
                    lp[lp.NodeCount - 1].Feed = lp[lp.NodeCount - 1].Feed2 = rapidfeed;
                }
                foreach (PartPoint ppo in p) {
                    ppo.Feed = ppo.Feed2 = cutfeed;
                }
				lp.Add(p);
            }
            if (lp.NodeCount > 0) {
                ps.Add(lp);
            }
            // The lead of the first operation is read before OperationsClear and reused for every
            // new cut.
            Lead lead = (part.Part.OperationsGet(0) as PrepCut).Lead;
            part.Part.OperationsClear();
            foreach (PartPoly pp in ps) {
                part.Part.Part.Geometry.Add(pp);
                // Index Geometry.Count-1 is the chain added just above. Start 0 and length 1 cover
                // the whole poly, and compensation is off.
                PrepCut cut = new PrepCut(part.Part.Part, CuttingSource.Contour, part.Part.Part.Geometry.Count-1, 0, 1, lead, Compensation.Off, Language.WholePoly_0);
                cut.AWJRamping = false;
                part.Part.OperationsAdd(cut);
            }
            // Uncache drops cached data so it is rebuilt from the new operations.
            part.Part.Uncache();
        }

		void NewLicenseSystem() {
            Licensing.InsertEvalCode(
                Activation.Generate(true));
		}

        /// <summary>
        /// Turns every closed curve in the drawing into sheets and parts. NormalizeSplit groups the
        /// curves into regions, the first poly of each region becomes a sheet and each later poly
        /// becomes a part, and then common-line cuts are applied to those parts.
        /// </summary>
        void DXFCreateParts() {
            Region2d single = new Region2d();
            List<LinkListNode<Entity>> todel = new List<LinkListNode<Entity>>();
            bool warn = false;
            CoreAPI.TraverseEntities(
                delegate(LinkListNode<Entity> ient) {
                    Poly2d poly = ient.Data.ToPoly();
                    if (poly.Closed == true) {
                        todel.Add(ient);
                        single.Add(poly);
                    }
                    else {
                        // Open curves stay in the drawing and trigger a single warning at the end.
                        warn = true;
                    }
                }
                );
            foreach (Region2d r in single.NormalizeSplit()) {
                CamAPI.CreateSheet(r[0], 0, Color.Blue);
                List<LinkListNode<Entity>> parts = new List<LinkListNode<Entity>>();
                for (int i = 1; i < r.Count; ++i) {
                    parts.Add(CamAPI.CreatePart(r[i], 1, Color.Blue));
                }
                CommandCommonCutline.CommonPartwise(parts, 0, 4.0, PiercingType.Stationary, 0, false, 0, false);
            }
            // Only the closed source entities are erased, after all sheets and parts exist.
            CoreAPI.CurrentDrawing.EraseEntities(todel);
            if (warn == true) {
                MessageBox.Show(Language._Only_closed_polys_are);
            }
        }

        void TestBertNest() {
            FenlatraRectNest.Test();
        }

        /// <summary>
        /// Computes a no-fit placement map for one part against the selected parts, on a temporary
        /// sheet made from the drawing extents grown by 1000. The map's rings are drawn in yellow,
        /// shifted by the chosen part's zero point.
        /// </summary>
        void TestNFPMelbelia() {
            List<LinkListNode<Entity>> sell = CamAPI.SelectParts();
            LinkListNode<Entity> seltonest = CamAPI.SelectPart();
            if (seltonest == null) {
                return;
            }
			CNS.Order order = CNS.NewLaunchingOrder();
			List<CNS.Part> parts = new List<CNS.Part>();
			foreach (LinkListNode<Entity> wp in sell) {
				NestCNSMelbelia.PartProperties words = new NestCNSMelbelia.PartProperties(wp, 1, Color.Red);
				words.AddPartToOrder(order, false, NestCNSMelbelia.MirrorPartEnum.byPart);
				parts.Add(words.cnspart);
			}
            // The chosen part's zero point is read before the order is built. It is used to shift
            // every map point.
            Point2d point = new Point2d((seltonest.Data as EntityPart).ZeroPoint);
            NestCNSMelbelia.PartProperties toplace = new NestCNSMelbelia.PartProperties(seltonest, 1, Color.Red);
			toplace.AddPartToOrder(order, false, NestCNSMelbelia.MirrorPartEnum.byPart);
			CNS.Part partinql = toplace.cnspart;
			Extents2d ext = DirectDrawUtil.ExtentsAll(false, false);
			ext.Offset(1000);
            NestCNSMelbelia.SheetProperties shprop = new NestCNSMelbelia.SheetProperties(CamAPI.CreateSheet(ext.ToPoly(), 0, Color.Blue), null);
            CNS.Sheet inqsh = shprop.AddSheetToOrder(order, 0, 0, 0, false);
			CNS.SetInterpartGap(order, 0);
			CNS.NoFitContext context = CNS.NewNoFitContext(order);
			CNS.NoFitNesting nesting = CNS.NewNoFitNesting(inqsh);
			foreach (CNS.Part p in parts) {
				CNS.NoFitAddNestedPart(nesting, p, 0, 0, 0, 0);
			}
			Stopwatch watch = new Stopwatch();
			watch.Start();
			CNS.NoFitGeometry geometry = CNS.GetNoFitPlacementMap(context, nesting, partinql, 0, 0);
            CoreAPI.EchoLine(watch.ElapsedMilliseconds.ToString());
			{
				// Each map polygon has nih holes plus one more ring, so j runs from 0 to nih
				// inclusive, and every ring is drawn as a closed poly.
				int nop = CNS.NoFitGetNumberOfPolygons(geometry);
				for(int i = 0; i != nop; ++i) {
					int nih = CNS.NoFitGetNumberOfHoles(geometry, i);
					for(int j = 0; j != nih + 1; ++j) {
						int nops = CNS.NoFitGetNumberOfPoints(geometry, i, j);
						Poly2d polly = new Poly2d();
						for(int k = 0; k != nops; ++k) {
							double x = 0;
							double y = 0;
							CNS.NoFitGetPoint(geometry, i, j, k, ref x, ref y);
							polly.Add(new Point2d(x + point.x, y + point.y));
						}
                        polly.Closed = true;
						CadAPI.AddPoly(polly, CadColor.Yellow);
					}
				}
			}
			// The native CNS objects are freed in the reverse of the order they were created:
			// geometry, nesting, context, then order.
			CNS.DeleteNoFitGeometry(geometry);
			CNS.DeleteNoFitNesting(nesting);
			CNS.DeleteNoFitContext(context);
			CNS.DeleteLaunchingOrder(order);
        }

        void AB5X() {
            AB5XForm.Apply();
        }

        /// <summary>
        /// After contour idx of a part changes from old to pp, remaps each contour cut on it. The
        /// start is always mapped with RemapPar. For partial cuts the end is mapped too, and the
        /// length is recomputed with GetParams in the cut's direction.
        /// </summary>
        void UpdateCutting(EntityPart prt, PartPoly old, PartPoly pp, int idx) {
            PartInstance instance = prt.Part;
            for (int i = 0; i < instance.OperationsCount; ++i) {
                PrepBase prep = instance.OperationsGet(i);
                if (prep is PrepCut && prep.Source == CuttingSource.Contour && prep.Index == idx) {
                    PrepCut cut = prep as PrepCut;
                    // The end is moved into 0..1 by whole turns. Example: start 0.8 and length 0.5
                    // give an end of 1.3, which becomes 0.3.
                    double end = cut.Start + cut.ParametricLength;
                    for (; end < 0; ++end) { }
                    for (; end > 1; --end) { }
                    cut.Start = RemapPar(cut.Start, old, pp);
                    // A cut with length exactly 1 or -1 covers the full loop and keeps its length;
                    // only its start moves.
                    if (Math.Abs(cut.ParametricLength) != 1) {
                        end = RemapPar(end, old, pp);
                        double pl = GetParams(cut.Start, cut.ParametricLength > 0, end);
                        // GetParams returns at most one turn, so a cut longer than one turn gets
                        // the extra turn back. Example: a length of 1.2 remapped to 0.2 becomes
                        // 1.2.
                        if (cut.ParametricLength > 1 && pl < 1) {
                            pl++;
                        }
                        else if (cut.ParametricLength < -1 && pl > -1) {
                            pl--;
                        }
                        cut.ParametricLength = pl;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds each cut's bevelinfo so it has one entry per edge of the cut's sub-poly, with
        /// First set to that edge's parameter.
        /// </summary>
        void UpdateBevelInfo(EntityPart part) {
            for (int i = 0; i < part.Part.OperationsCount; ++i) {
                PrepBase prep = part.Part.OperationsGet(i);
                if (prep is PrepCut) {
                    PrepCut cut = prep as PrepCut;
                    // The cut's bevel mode gives the default kind, and any other mode maps to
                    // None.
                    BevelEnum bev = BevelEnum.None;
                    if (cut.bevel == BevelMode.NormalBevel) {
                        bev = BevelEnum.Straight;
                    }
                    else if (cut.bevel == BevelMode.DeprecatedTop) {
                        bev = BevelEnum.Top;
                    }
                    else if (cut.bevel == BevelMode.DeprecatedBottom) {
                        bev = BevelEnum.Bottom;
                    }
                    else if (cut.bevel == BevelMode.Directional) {
                        bev = BevelEnum.Directional;
                    }
                    PartPoly ppl = cut.GetPoly().SubPoly(cut.Start, cut.ParametricLength);
                    // A single entry whose count does not match spreads that entry's bevel kind to
                    // every edge. Any other mismatch rebuilds all entries with the default kind,
                    // and matching counts only refresh the parameters while keeping each entry's
                    // kind.
                    if (cut.bevelinfo.Count != ppl.EdgeCount && cut.bevelinfo.Count == 1) {
                        bev = cut.bevelinfo[0].Second;
                        cut.bevelinfo.Clear();
                        for (int j = 0; j < ppl.EdgeCount; ++j) {
                            cut.bevelinfo.Add(new Pair<double, BevelEnum>(ppl.Param(ppl[j]), bev));
                        }
                    }
                    else if (cut.bevelinfo.Count != ppl.EdgeCount) {
                        cut.bevelinfo.Clear();
                        for (int j = 0; j < ppl.EdgeCount; ++j) {
                            cut.bevelinfo.Add(new Pair<double, BevelEnum>(ppl.Param(ppl[j]), bev));
                        }
                    }
                    else if(cut.bevelinfo.Count == ppl.EdgeCount) {
                        for (int j = 0; j < ppl.EdgeCount; ++j) {
                            cut.bevelinfo[j].First = ppl.Param(ppl[j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a parameter on old to one on pp edge by edge. It finds the edge of old that
        /// contains the fraction start of old's total length and the fraction pl along that edge,
        /// evaluates the same edge index on pp at pl, and returns pp's parameter at that point. pp
        /// must have at least idx+1 edges.
        /// </summary>
        double RemapPar(double start, PartPoly old, PartPoly pp) {
            double len = old.Length;
            // If no edge matches because start is past the total length fraction, the end of the
            // last edge is used.
            int idx = old.EdgeCount - 1;
            double pl = 1;
            double add = 0;
            for (int i = 0; i < old.EdgeCount; ++i) {
                double ln = old.Arc(i).Length;
                double ad = (add + ln) / len;
                // Example: edge lengths 2 and 8 (len 10) with start 0.5. Edge 0 ends at 0.2, which
                // is less than 0.5. Edge 1 ends at 1.0, so d = 8 - 0.5*10 = 3 and pl = 3/8.
                if (ad >= start) {
                    double d = ln - (ad - start) * len;
                    idx = i;
                    pl = d / ln;
                    break;
                }
                add += ln;
            }
            Point2d np = pp.Arc(idx).Eval(pl);
            return pp.Param(np);
        }

        /// <summary>
        /// Returns the signed parametric length from start to end on a closed 0..1 parameter. The
        /// result is positive going forward and negative going backward, and wraps once through 1/0
        /// when needed. Example: start 0.8 and end 0.3 give 0.5 forward and -0.5 backward.
        /// </summary>
        private static double GetParams(double startpartop, bool forward, double endpartop) {
            double pl = 1;
            // Equal start and end, as judged by Calc.Equals, count as one full turn, +1 or -1.
            if (Calc.Equals(startpartop, endpartop)) {
                pl = (forward ? 1 : -1);
            }
            else if (endpartop > startpartop & forward) {
                pl = endpartop - startpartop;
            }
            else if (endpartop > startpartop & !forward) {
                pl = -(1 - (endpartop - startpartop));
            }
            else if (endpartop < startpartop & forward) {
                pl = 1 - (startpartop - endpartop);
            }
            else if (endpartop < startpartop & !forward) {
                pl = -(startpartop - endpartop);
            }
            return pl;
        }

        /// <summary>
        /// Deep-copies a part entity, including a new PartInstance, PartDef and PartID, and copies
        /// of its operations bound to the new PartDef. The copy is not added to the drawing.
        /// </summary>
        EntityPart FullCopyPart(DALVEREX.Genamo.LinkListNode<Entity> workpart) {
            EntityPart original = workpart.Data as EntityPart;
            EntityPart partCopy = new EntityPart(original);
            partCopy.Part = new PartInstance(original.Part, true);
            partCopy.Part.Part = new PartDef(original.Part.Part);
            partCopy.Part.Part.Partid = new PartID(original.Part.Part.Partid);
            // A non-negative DBID is reset to -1, so the copy does not carry the original's
            // database ID.
            if (partCopy.Part.Part.Partid.DBID >= 0) {
                partCopy.Part.Part.Partid.DBID = -1;
            }
            partCopy.Part.OperationsClear();
            foreach (PrepBase prep in original.Part.Operations) {
                PrepBase cpop = prep.Copy();
                partCopy.Part.OperationsAdd(cpop);
                cpop.Part = partCopy.Part.Part;
            }
            return partCopy;
        }

        /// <summary>
        /// Stretches the edges of poly touched by the given grips and writes each edge's new start
        /// and bulge back into the poly's nodes in place. Nothing happens if the poly or the grip
        /// list is empty.
        /// </summary>
        void ComputeStretchPolyFromGrips(PartPoly poly, List<Grip> grips, Vector2d stretch)
        {
            if (poly.NodeCount <= 0 || grips.Count <= 0)
            {
                return;
            }

            List<int> ints = new List<int>();
            foreach (Grip g in grips)
            {
                ints.Add(g.ID);
            }
            // The IDs are sorted so one cursor, ci, can walk them alongside the edges. Edge i owns
            // IDs 2i (start node), 2i+1 (middle) and 2i+2 (end node).
            ints.Sort();

            int ec = poly.EdgeCount;
            int ci = 0;
            int ciEnd = ints.Count;

            for (int i = 0; i < ec; ++i)
            {
                int a0 = i * 2;
                int a1 = a0 + 1;
                int a2 = a0 + 2;
                Arc2d arc = poly.Arc(i);
                if (ci < ciEnd && ints[ci] <= a2)
                {
                    int flags = 0;
                    if (ints[ci] == a0)
                    {
                        flags |= 1;
                        ++ci;
                    }
                    if (ci < ciEnd && ints[ci] == a1)
                    {
                        flags |= 2;
                        ++ci;
                    }
                    // Example: grips {2,3,4} on edge 1 (a0 = 2) give flags 1|2|4 = 7. ci stops at
                    // 4 without moving past it, because ID 4 is also edge 2's start and sets flag
                    // 1 there.
                    if (ci < ciEnd && ints[ci] == a2)
                    {
                        flags |= 4;
                    }
                    arc = CreateStretchedPolyArc(arc, flags, stretch);
                }
                // Only the start node and bulge of each edge are written. A moved end point
                // reaches the poly when the next edge, which starts at that node, is handled with
                // flag 1.
                poly[i].x = arc.Start.x;
                poly[i].y = arc.Start.y;
                poly[i].Bulge = arc.Bulge;
            }
        }
    }
}
