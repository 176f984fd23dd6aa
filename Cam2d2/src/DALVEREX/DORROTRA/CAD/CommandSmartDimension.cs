/*
 * Runs the smart dimension command, which repeats until a pick is cancelled. The first pick yields
 * a geometry object or a bare point, and the second pick either adds another object or gives a
 * position for a single-object dimension. When two objects were picked, a third pick places the
 * dimension line, with a live preview. CreateDimensionFromObjects classifies the pair by type and
 * dispatches to a builder. CreateLinearDimension snaps the placement point to configured offsets
 * and sets the static DimensionSnapped flag, which the previews read to draw a snapped linear
 * dimension with red settings. Each finished dimension is added to the drawing and recorded for
 * undo.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
    public class CommandSmartDimension : IUserCommand
    {
        /// <summary>
        /// Set as a side effect of every CreateLinearDimension call, so it reflects the most recent
        /// build, which may be a preview.
        /// </summary>
        private static bool DimensionSnapped;
        /// <summary>
        /// Nodes of the dimensions added in the current command run, in order; the undo option of
        /// BasicDimensionGetPoint erases from the end.
        /// </summary>
        internal static List<LinkListNode<Entity>> addedDimensions;
        public void Execute()
        {
            // Recreated on each run, so undo never reaches dimensions from an earlier run of the
            // command.
            addedDimensions = new List<LinkListNode<Entity>>();
            while (true)
            {
                DimensionSnapped = false;
                // Each new dimension starts in Auto mode, whatever option was chosen for the
                // previous one.
                BasicDimensionGetPoint.LinearAngleMode = DimAngleMode.Auto;
                InputSmartDimPoint inp1 = new InputSmartDimPoint(null, null, null, null);

                if (inp1.Activate() != InputResult.OK)
                    return;

                object obj1 = inp1.Result;
                // The second pick previews a dimension of the first object alone at the cursor,
                // through SketchDimensionCallback.
                InputSmartDimPoint inp2 = new InputSmartDimPoint(null, obj1, SketchDimensionCallback, inp1.SelectedPoint);

                if (inp2.Activate() != InputResult.OK)
                    return;

                object obj2 = inp2.Result;
                Point2d cursor = obj2 as Point2d;

                // A bare point as the second result, after a non-point first pick, is the
                // placement for a one-object dimension, so obj2 is cleared and cursor is used as
                // the position; two points instead make a point-to-point dimension that still
                // needs placement.
                if (cursor != null && !(obj1 is Point2d && obj2 is Point2d))
                {
                    obj2 = null;
                    // cursor already filled
                }
                else
                {
                    // A trial build at the second pick point rejects unsupported combinations,
                    // such as an unclassified type, before a placement pick is asked for.
                    if (CreateDimensionFromObjects(obj1, obj2, inp1.SelectedPoint, inp2.SelectedPoint, inp2.SelectedPoint, BasicDimensionGetPoint.LinearAngleMode) == null)
                    {
                        System.Windows.Forms.MessageBox.Show(LTF.NotPossible);
                        continue;
                    }

                    // obj2 is handed over as prevobj, so the undo option stays hidden during
                    // placement whenever obj2 is non-null.
                    BasicDimensionGetPoint basept = new BasicDimensionGetPoint(null, obj2);
                    basept.PaintTempGraphicsDelegate = delegate(XORDrawer s)
                    {
                        EntityDim dim = CreateDimensionFromObjects(inp1.Result, inp2.Result, inp1.SelectedPoint, inp2.SelectedPoint, s.TrackingPoint, BasicDimensionGetPoint.LinearAngleMode);

                        if (dim != null)
                        {
                            // DimensionSnapped was just set by the build above, so red shows that
                            // the tracking point snapped to a dimension offset.
                            if (DimensionSnapped && dim is EntityDimLinear)
                            {
                                DimensionSettings rdims = CoreAPI.CurrentDrawing.GetDimensionSettings(true);
                                rdims.LineColor = CadColor.Red;
                                rdims.TextColor = CadColor.Red;
                                ((EntityDimLinear)dim).DirectDraw(s.GetPainter(), new RegenData(CoreAPI.CurrentDrawing), DirectDrawMode.Normal, rdims);
                            }
                            else
                            {
                                dim.DirectDraw(s.GetPainter(), new RegenData(CoreAPI.CurrentDrawing), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                            }
                        }
                    };

                    CoreAPI.EchoLine(LTF.SpecifyPoint);

                    if (basept.Activate() != InputResult.OK)
                        return;

                    cursor = basept.SelectedPoint;
                }

                // The final build repeats the snap on cursor, so the stored dimension matches what
                // the last preview showed.
                EntityDim dime = CreateDimensionFromObjects(obj1, obj2, inp1.SelectedPoint, inp2.SelectedPoint, cursor, BasicDimensionGetPoint.LinearAngleMode);
                MakeDimension(dime);
                SetInfoTextFromDimension(dime);
            }
        }
        private void SetInfoTextFromDimension(EntityDim rdim)
        {
            DimensionSettings dset = CoreAPI.CurrentDrawing.GetDimensionSettings(true);
            CoreAPI.Write(rdim.ComputeFinalText(dset));
        }
        /// <summary>
        /// Does nothing when there is no current drawing, and then nothing is recorded for undo.
        /// </summary>
        private void MakeDimension(EntityDim rdim)
        {
            Drawing drawing = CoreAPI.CurrentDrawing;

            if (drawing != null)
            {                
                DimensionSettings dset = drawing.GetDimensionSettings(true);

                // A blank layer name leaves the entity's layer as it is; otherwise the trimmed
                // name is added to the drawing and the returned node is used.
                if (!string.IsNullOrWhiteSpace(dset.Layer))
                {
                    LinkListNode<Layer> pLayer = drawing.AddLayer(new Layer(dset.Layer.Trim(), dset.LineColor), true);
                    rdim.Layer = pLayer;
                }

                rdim.LineTypeID = LineTypeID.ByLayer;
                rdim.LineWeightID = LineWeightID.ByLayer;

                addedDimensions.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, rdim));
            }
        }

        /// <summary>
        /// Preview for the second pick: obj2 is ignored, so it draws what the first object alone
        /// would give at the cursor.
        /// </summary>
        private void SketchDimensionCallback(Turtle.Painter painter, object obj1, object obj2, Point2d cursor, Point2d pick1, Point2d pick2, DimAngleMode linearAngMod)
        {
            EntityDim ebasedim = CreateDimensionFromObjects(obj1, null, pick1, pick2, cursor, linearAngMod);

            if (ebasedim != null)
            {
                if (DimensionSnapped && ebasedim is EntityDimLinear)
                {
                    DimensionSettings rdims = CoreAPI.CurrentDrawing.GetDimensionSettings(true);
                    rdims.LineColor = CadColor.Red;
                    rdims.TextColor = CadColor.Red;
                    ((EntityDimLinear)ebasedim).DirectDraw(painter, new RegenData(CoreAPI.CurrentDrawing), DirectDrawMode.Normal, rdims);
                }
                else
                {
                    ebasedim.DirectDraw(painter, new RegenData(CoreAPI.CurrentDrawing), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                }
            }
        }

        private EntityDim CreateDimensionFromObjects(object obj1, object obj2, Point2d pickpt1, Point2d pickpt2, Point2d cursor, DimAngleMode linearAngMod)
        {
            // Picking the same object twice is treated as a single-object dimension.
            if (obj1 == obj2)
                obj2 = null;

            if (obj2 == null)
            {
                if (obj1 == null)
                    return null;

                return CreateDimensionFromObject(obj1, cursor, linearAngMod);
            }
            else
            {
                // The two type letters are sorted, so a pair is handled the same in either pick
                // order. For example, a point then a line gives P,L, which sorts to L,P; the order
                // changed, so objects and pick points are swapped and obj1 becomes the line,
                // matching the casts in the branches below.
                char[] vs = new char[] {ObjectToChar(obj1), ObjectToChar(obj2)};
                string org = new string(vs);
                System.Array.Sort(vs);
                string newstr = new string(vs);

                if (newstr != org)
                {
                    Calc.Swap(ref pickpt1, ref pickpt2);
                    Calc.Swap(ref obj1, ref obj2);
                }

                EntityDim base_dim = null;

                if (newstr == G.PP)
                {
                    base_dim = CreateLinearDimension((Point2d)obj1, (Point2d)obj2, linearAngMod, ref cursor, ((Point2d)obj1).Angle((Point2d)obj2));
                    base_dim.textPosition = cursor;
                }
                else if (newstr == G.LL)
                {
                    base_dim = CreateDimLineLine((Line2d)obj1, (Line2d)obj2, pickpt1, pickpt2, cursor);
                }
                else if (newstr == G.CC || newstr == G.AC || newstr == G.AA)
                {
                    base_dim = CreateDimCircleCircle((ICircular2d)obj1, (ICircular2d)obj2, pickpt1, pickpt2, cursor);
                }
                else if (newstr == G.AL || newstr == G.CL)
                {
                    base_dim = CreateDimCircleLine((ICircular2d)obj1, (Line2d)obj2, pickpt1, pickpt2, cursor);
                }
                else if (newstr == G.LP)
                {
                    base_dim = CreateDimPointLinePoint((Line2d)obj1, (Point2d)obj2, pickpt1, pickpt2, cursor);
                }
                else if (newstr == G.CP || newstr == G.AP)
                {
                    base_dim = CreateDimPointCirclePoint((ICircular2d)obj1, (Point2d)obj2, pickpt1, pickpt2, cursor);
                }

                // A combination matching no branch, for example one containing '?', returns null,
                // and Execute then reports it as not possible.
                return base_dim;
            }
        }

        /// <summary>
        /// Measures from the circle's edge to the point: the ray from the centre toward the point
        /// meets the circle, and the hit nearest the first pick is used, giving an aligned linear
        /// dimension.
        /// </summary>
        private EntityDim CreateDimPointCirclePoint(ICircular2d cir, Point2d pnt, Point2d pickpt1, Point2d pickpt2, Point2d cursor)
        {
            Line2d radline = new Line2d(cir.Center, pnt);
            List<Point2d> ipoints = Intersect2d.CircleLine(cir, radline);

            if (ipoints.Count > 0)
            {
                EntityDimLinear ret = CreateLinearDimension(pickpt1.ClosestPoint(ipoints), pnt, DimAngleMode.Aligned, ref cursor, 0);
                ret.textPosition = cursor;
                return ret;
            }

            return null;
        }
        private EntityDim CreateDimPointLinePoint(Line2d lin, Point2d pnt, Point2d pickpt1, Point2d pickpt2, Point2d cursor)
        {
            // One origin slides along the segment under the cursor, while the angle from the
            // point's perpendicular foot on the infinite line to the point makes the dimension
            // measure the perpendicular distance.
            Point2d basept = FigureBasePoint(lin, cursor);
            Point2d proj = lin.ClosestPointInfinite(pnt);
            EntityDimLinear ret = CreateLinearDimension(basept, pnt, DimAngleMode.Rotated, ref cursor, proj.Angle(pnt));
            ret.textPosition = cursor;
            return ret;
        }
        private EntityDim CreateDimLineLine(Line2d l1, Line2d l2, Point2d pickpt1, Point2d pickpt2, Point2d cursor)
        {
            Point2d ip;

            // Lines that intersect get an angular dimension at the intersection, with one arm
            // point on each line at the cursor's radius.
            if (Intersect2d.LineLine(l1, l2, out ip))
            {
                Point2d p1 = FigureBasePointAngular(l1, ip, cursor);
                Point2d p2 = FigureBasePointAngular(l2, ip, cursor);
                EntityDimAngular ret = new EntityDimAngular(ip, p1, p2, cursor);
                ret.textPosition = cursor;
                return ret;
            }
            else
            {
                Point2d p1 = FigureBasePoint(l1, cursor);
                Point2d p2 = FigureBasePoint(l2, cursor);
               // Otherwise the distance is measured at right angles to l1, between points on each
               // line nearest the cursor.
               return CreateLinearDimension(p1, p2, DimAngleMode.Rotated, ref cursor, l1.Angle + (System.Math.PI / 2.0));
            }
        }

        /// <summary>
        /// Clamps the cursor's projection to the segment. With the segment from (0,0) to (10,0), a
        /// cursor at (14,3) gives the end (10,0) and one at (4,3) gives (4,0).
        /// </summary>
        private static Point2d FigureBasePoint(Line2d lin, Point2d cursor)
        {
            Point2d proj = lin.ClosestPoint(cursor);
            double param = lin.Param(proj);
            Point2d p1;

            if (param > 1)
            {
                p1 = lin.End;
            }
            else if (param < 0)
            {
                p1 = lin.Start;
            }
            else
            {
                p1 = lin.Eval(param);
            }

            return p1;
        }

        /// <summary>
        /// Chooses the point on the line at the cursor's distance from the centre, so both arms of
        /// an angular dimension share one radius; if the circle misses the line it falls back to
        /// the clamped projection.
        /// </summary>
        private static Point2d FigureBasePointAngular(Line2d lin, Point2d center, Point2d cursor)
        {
            Circle2d c = new Circle2d(center, center.Distance(cursor));
            List<Point2d> ipoints = Intersect2d.CircleLine(c, lin);

            if (ipoints.Count <= 0)
                return FigureBasePoint(lin, cursor);

            Point2d proj = cursor.ClosestPoint(ipoints);
            double param = lin.Param(proj);
            Point2d p1;

            if (param > 1)
            {
                p1 = lin.End;

                // A clamped endpoint lying within 0.01 of the centre would give a zero-length arm,
                // so a point just inside the segment is used instead.
                if (p1.Distance(center) < 0.01)
                    p1 = lin.Eval(0.99);
            }
            else if (param < 0)
            {
                p1 = lin.Start;

                if (p1.Distance(center) < 0.01)
                    p1 = lin.Eval(0.01);
            }
            else
            {
                p1 = proj;
            }


            return p1;
        }
        /// <summary>
        /// Measures between the two circles' edges along the line through both centres, each edge
        /// point chosen nearest its own pick; if either circle has no hit on that line, null is
        /// returned and the pair counts as not possible.
        /// </summary>
        private EntityDim CreateDimCircleCircle(ICircular2d c1, ICircular2d c2, Point2d pick1, Point2d pick2, Point2d cursor)
        {
            Line2d radialline = new Line2d(c1.Center, c2.Center);
            List<Point2d> pt1 = Intersect2d.CircleLine(c1, radialline);
            List<Point2d> pt2 = Intersect2d.CircleLine(c2, radialline);

            if (pt1.Count == 0 || pt2.Count == 0)
                return null;

            Point2d p2 = pick2.ClosestPoint(pt2);
            Point2d p1 = pick1.ClosestPoint(pt1);
            EntityDimLinear ret = CreateLinearDimension(p1, p2, DimAngleMode.Aligned, ref cursor, 0);
            ret.textPosition = cursor;
            return ret;
        }
        /// <summary>
        /// Drops a perpendicular from the circle's centre to the infinite line, takes the edge
        /// point on that radius nearest the first pick, and measures at right angles to the line
        /// towards the clamped point under the cursor.
        /// </summary>
        private EntityDim CreateDimCircleLine(ICircular2d cir, Line2d lin, Point2d pick1, Point2d pick2, Point2d cursor)
        {
            Point2d p2 = FigureBasePoint(lin, cursor);
            Point2d proj = lin.ClosestPointInfinite(cir.Center);
            Line2d radline = new Line2d(cir.Center, proj);
            List<Point2d> pt = Intersect2d.CircleLine(cir, radline);

            if (pt.Count == 0)
                return null;

            EntityDimLinear ret = CreateLinearDimension(pick1.ClosestPoint(pt), p2, DimAngleMode.Rotated, ref cursor, lin.Angle - (System.Math.PI / 2.0));
            ret.textPosition = cursor;
            return ret;
        }       

        /// <summary>
        /// The letters drive the pair classification in CreateDimensionFromObjects; any other type
        /// yields '?', which matches no branch.
        /// </summary>
        private char ObjectToChar(object obj)
        {
            if (obj is Point2d)
                return 'P';

            if (obj is Arc2d)
                return 'A';

            if (obj is Line2d)
                return 'L';

            if (obj is Circle2d)
                return 'C';

            return '?';
        }

        /// <summary>
        /// A line is measured end to end using the chosen angle mode; an arc and a circle get a
        /// circular dimension that differs only in the final flag; a bare point gets a linear
        /// dimension from it to the cursor.
        /// </summary>
        private EntityDim CreateDimensionFromObject(object obj, Point2d cursor, DimAngleMode linearAngMod)
        {
            if (obj is Line2d)
            {
                Line2d lin = (Line2d)obj;
                EntityDimLinear dim = CreateLinearDimension(lin.Start, lin.End, linearAngMod, ref cursor, lin.Angle);
                dim.textPosition = cursor;
                return dim;
            }
            else if (obj is Arc2d)
            {
                Arc2d arc1 = (Arc2d)obj;
                return new EntityDimCircular(arc1.Center, arc1.Radius, cursor, false);
            }
            else if (obj is Circle2d)
            {
                Circle2d cir = (Circle2d)obj;
                return new EntityDimCircular(cir.Center, cir.Radius, cursor, true);
            }
            else if (obj is Point2d)
            {
                Point2d pt = (Point2d)obj;
                return new EntityDimLinear(pt, cursor, cursor, G.DefaultText, true, 0);
            }

            return null;
        }

        /// <summary>
        /// cursor is passed by reference because the snap may move it, and callers then use the
        /// moved point as the text position.
        /// </summary>
        public static EntityDimLinear CreateLinearDimension(Point2d org1, Point2d org2, DimAngleMode mode, ref Point2d cursor, double dimLineAngle)
        {
            bool aligned = false;
            DimensionSettings dset = CoreAPI.CurrentDrawing.GetDimensionSettings(true);
            DimensionSnapped = SnapLinearDimPoint(org1, org2, mode,ref cursor, dset);
			if(mode == DimAngleMode.Auto)
			{
            	// Auto resolves the angle from the cursor position; Rotated and Aligned keep the
            	// angle the caller passed.
            	ComputeAutoAlignment(org1, org2, cursor, out aligned, out dimLineAngle, mode);
			}
			else if(mode == DimAngleMode.Horizontal)
			{
				dimLineAngle = 0;
			}
			else if(mode == DimAngleMode.Vertical)
			{
				dimLineAngle = Math.PI/2.0;
			}
            // Only an explicit Aligned mode builds an aligned dimension; Auto that resolves to
            // aligned is built with the resolved angle instead.
            return new EntityDimLinear(org1, org2, cursor, G.DefaultText, mode == DimAngleMode.Aligned, dimLineAngle);
        }

        /// <summary>
        /// Returns whether pt was moved onto one of eleven offsets from the dimension's reference
        /// line.
        /// </summary>
        public static bool SnapLinearDimPoint(Point2d org1, Point2d org2, DimAngleMode mode, ref Point2d pt, DimensionSettings dset)
        {
            const double SNAP_DIST = 4.0;
            // Scaling by the world scale keeps the tolerance in step with the current view scale
            // rather than in fixed drawing units.
            double snap_dist_th = SNAP_DIST * DirectDrawUtil.WorldScale;
            bool alignment;
            double dimlineangle;
            mode = CommandSmartDimension.ComputeAutoAlignment(org1, org2, pt, out alignment, out dimlineangle, mode);
            bool snapped = false;
            
            Line2d baseline = new Line2d(org1, org2);
            Line2d dimline;

            if (alignment)
            {
                dimline = baseline;
            }
            else
            {
                // When not aligned, the reference is the extension line through whichever origin
                // lies nearer pt; distances are measured to the infinite line, so the 100 length
                // only sets a direction.
                Line2d dimline_left = new Line2d(baseline.Start, baseline.Start.Polar(dimlineangle, 100));
                Line2d dimline_right = new Line2d(baseline.End, baseline.End.Polar(dimlineangle, 100));

                if (dimline_left.DistanceInfinite(pt) < dimline_right.DistanceInfinite(pt))
                    dimline = dimline_left;
                else
                    dimline = dimline_right;
            }

            double s = dimline.DistanceInfinite(pt);

            // This has no break, so when two offsets both fall within tolerance the last one wins.
            // The loop always runs eleven passes, whatever the adjacent snap is.
            for (int i = 0; i <= 10; i++)
            {
                double f = dset.FirstDimensionSnap + (dset.AdjacentDimensionSnap * i);
                if (Calc.Equals(s, f, snap_dist_th))
                {
                    Point2d ptt = dimline.ClosestPointInfinite(pt);
                    // Moves pt along the perpendicular from the reference line to exactly f away,
                    // keeping its side. With FirstDimensionSnap 10, AdjacentDimensionSnap 7 and a
                    // tolerance of 4, a distance of 18.5 is within 4 of 17 and of 24, so it snaps
                    // to 24.
                    Point2d p2 = ptt.Polar(ptt.Angle(pt), f);
                    pt = p2;
                    snapped = true;
                }
            }

            return snapped;
        }

        /// <summary>
        /// Explicit Vertical, Horizontal and Aligned return fixed results; any other mode,
        /// including Auto and Rotated, is resolved from the cursor.
        /// </summary>
        public static DimAngleMode ComputeAutoAlignment(Point2d org1, Point2d org2, Point2d cursor, out bool aligned, out double dimangle, DimAngleMode angmod)
        {
            if (angmod == DimAngleMode.Vertical)
            {
                dimangle = Math.PI / 2.0;
                aligned = false;
                return angmod;
            }
            else if (angmod == DimAngleMode.Horizontal)
            {
                dimangle = 0;
                aligned = false;
                return angmod;
            }
            else if (angmod == DimAngleMode.Aligned)
            {
                dimangle = 0;
                aligned = true;
                return angmod;
            }

            aligned = false;
            // A negative product means the cursor lies strictly between the two origins on that
            // axis.
            bool xfit = (cursor.X - org1.X) * (cursor.X - org2.X) < 0;
            bool yfit = (cursor.Y - org1.Y) * (cursor.Y - org2.Y) < 0;

            // With origins (0,0) and (10,5), a cursor at (4,12) is between them only in X, giving
            // Horizontal, while (15,2) is between them only in Y, giving Vertical.
            if (xfit && !yfit)
            {
                dimangle = 0;
                return DimAngleMode.Horizontal;
            }
            else if (yfit && !xfit)
            {
                dimangle = Math.PI / 2.0;
                return DimAngleMode.Vertical;
            }

            // When both axes or neither axis fit, the dimension follows the direction from org1 to
            // org2.
            dimangle = org1.Angle(org2);
            return DimAngleMode.Aligned;
        }

        /// <summary>
        /// shortkey is left unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Dimension;
            unique_id = G.SmartDimension;
        }
    }
}
