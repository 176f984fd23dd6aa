/*
 * Exposes contour-building, bevel-part and 5-axis tool-path functions to a LISP engine. The
 * constructor registers fifteen handlers. Two families build geometry node by node. The Bevel
 * family keeps a list of contours, and each call appends to the last one. The Cut family keeps a
 * single polyline. Each drawing call stores a bulge and a chamfer angle on the node it starts
 * from, then appends the end node. The Create handlers later turn these stored chamfers into
 * offset geometry, tool directions, parts or tool paths in the current drawing. A settings object
 * built by the Settings handlers is passed into the cut-creation handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ad;
using DORROTRA.ILISP;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
	/// LISP
	/// </summary>
	public class LISP3D5X : CoreLisp
    {
        #region LISP
        /// <summary>
        /// Registers each handler under a name returned by the ajm helpers, so scripts call these
        /// methods through the engine passed in here.
        /// </summary>
        public LISP3D5X(LispEngine L)
            : base()
        {
            L.Defun(ajm.vuz(), new LispSharpDelegate(LISP3D5XBevelPart));
            L.Defun(ajm.vva(), new LispSharpDelegate(LISP3D5XBevelMoveTo));
            L.Defun(ajm.vvb(), new LispSharpDelegate(LISP3D5XBevelClose));
            L.Defun(ajm.vvc(), new LispSharpDelegate(LISP3D5XBevelLineTo));
            L.Defun(ajm.vvd(), new LispSharpDelegate(LISP3D5XBevelArcTo));
            L.Defun(ajm.vve(), new LispSharpDelegate(LISP3D5XBevelArcToB));
            L.Defun(ajm.vvf(), new LispSharpDelegate(LISP3D5XBevelCreate));
            L.Defun(ajm.vvg(), new LispSharpDelegate(LISP3D5XCut));
            L.Defun(ajm.vvh(), new LispSharpDelegate(LISP3D5XCutClose));
            L.Defun(ajm.vvi(), new LispSharpDelegate(LISP3D5XCutLineTo));
            L.Defun(ajm.vvj(), new LispSharpDelegate(LISP3D5XCutArcTo));
            L.Defun(ajm.vvk(), new LispSharpDelegate(LISP3D5XCutArcToB));
            L.Defun(ajm.vvl(), new LispSharpDelegate(LISP3D5XCutCreate));
            L.Defun(ajm.vvm(), new LispSharpDelegate(LISP3D5XSettings));
            L.Defun(ajm.vvn(), new LispSharpDelegate(LISP3D5XSettingsSet));
        }
        #endregion

        #region Cut
        /// <summary>
        /// Starts a single cut polyline at (x, y) and returns it. Scripts pass this object to the
        /// other Cut handlers, which modify it in place.
        /// </summary>
        object LISP3D5XCut(LispEngine L, Cons args)
        {
            double x = 0, y = 0;
            L.GetNumberArg(ref args, ref x);  // x
            L.GetNumberArg(ref args, ref y);  // y
            // Rejects any argument after y, so a call with extra values fails here instead of
            // being silently accepted.
            L.CheckArgSentinel(args);
            PartPoly poly = new PartPoly();
            poly.Add(new PartPoint(x, y, 0));
            return poly;
        }

        /// <summary>
        /// Gives the last node the chamfer for the closing segment, then appends a copy of the
        /// first node's X and Y. Unlike the bevel close, it does not set the Closed flag.
        /// </summary>
        object LISP3D5XCutClose(LispEngine L, Cons args)
        {
            double ang = 0;
            object src = null;
            L.GetArg(ref args, ref src, true);
            L.GetNumberArg(ref args, ref ang);  // ang
            L.CheckArgSentinel(args);

            // A null handle makes the handler return null without touching anything. A
            // non-PartPoly handle fails at this cast.
            PartPoly srcList = (PartPoly)src;
            if (srcList == null)
            {
                return null;
            }

            // The chamfer belongs to the node where the new segment starts, so the segment from
            // the last node to the appended point carries it.
            PartPoint pt = srcList[srcList.NodeCount - 1];
            pt.Chamfer = new ChamferInfo();

            // Angles are in degrees. Zero and positive values tilt the top side, negative values
            // the bottom side. For example, 30 gives AngleTop 0.5236 rad, and -45 gives
            // AngleBottom 0.7854 rad. The height of 1 only marks which side is active; the Create
            // handlers overwrite it with the cut height.
            if (ang >= 0) // Chamfer lato alto
            {
                pt.Chamfer.AngleTop = ang * (Math.PI / 180);
                pt.Chamfer.HeightTop = 1;
                pt.Chamfer.AngleBottom = 0;
                pt.Chamfer.HeightBottom = 0;
            }
            else // Chamfer lato basso
            {
                pt.Chamfer.AngleTop = 0;
                pt.Chamfer.HeightTop = 0;
                pt.Chamfer.AngleBottom = -ang * (Math.PI / 180);
                pt.Chamfer.HeightBottom = 1;
            }

            // The new closing node gets zero as its third constructor argument, the same value
            // every other appended node gets.
            srcList.Add(new PartPoint(srcList[0].X, srcList[0].Y, 0));

            return TypeT.T;
        }

        /// <summary>
        /// Appends a straight segment to (x, y), with its chamfer stored on the current last node.
        /// Returns T on success and null for a null handle.
        /// </summary>
        object LISP3D5XCutLineTo(LispEngine L, Cons args)
        {
            double x = 0, y = 0, ang = 0;
            object src = null;
            L.GetArg(ref args, ref src, true);
            L.GetNumberArg(ref args, ref x);  // x
            L.GetNumberArg(ref args, ref y);  // y
            L.GetNumberArg(ref args, ref ang);
            L.CheckArgSentinel(args);

            PartPoly srcList = (PartPoly)src;
            if (srcList == null)
            {
                return null;
            }

            // On an empty polyline, NodeCount - 1 is -1, so a start node from the Cut handler is
            // required first.
            PartPoint pt = srcList[srcList.NodeCount - 1];
            pt.Chamfer = new ChamferInfo();

            if (ang >= 0) // Chamfer lato alto
            {
                pt.Chamfer.AngleTop = ang * (Math.PI / 180);
                pt.Chamfer.HeightTop = 1;
                pt.Chamfer.AngleBottom = 0;
                pt.Chamfer.HeightBottom = 0;
            }
            else // Chamfer lato basso
            {
                pt.Chamfer.AngleTop = 0;
                pt.Chamfer.HeightTop = 0;
                pt.Chamfer.AngleBottom = -ang * (Math.PI / 180);
                pt.Chamfer.HeightBottom = 1;
            }

            // The appended node starts with no chamfer of its own; the next drawing call gives it
            // one.
            srcList.Add(new PartPoint(x, y, 0));

            return TypeT.T;
        }

        /// <summary>
        /// Appends an arc given by its bulge. The bulge is stored on the start node, as for every
        /// segment in this polyline.
        /// </summary>
        object LISP3D5XCutArcToB(LispEngine L, Cons args)
        {
            double x = 0, y = 0, bulge = 0, ang = 0;
            object src = null;
            L.GetArg(ref args, ref src, true);
            L.GetNumberArg(ref args, ref x);  // x
            L.GetNumberArg(ref args, ref y);  // y
            L.GetNumberArg(ref args, ref bulge);  // b
            L.GetNumberArg(ref args, ref ang);  // ang
            L.CheckArgSentinel(args);

            PartPoly srcList = (PartPoly)src;
            if (srcList == null)
            {
                return null;
            }

            // The bulge is written to the node the arc leaves from, because a segment's shape
            // comes from its start node.
            PartPoint pt = srcList[srcList.NodeCount - 1];
            pt.Bulge = bulge;
            pt.Chamfer = new ChamferInfo();

            if (ang >= 0) // Chamfer lato alto
            {
                pt.Chamfer.AngleTop = ang * (Math.PI / 180);
                pt.Chamfer.HeightTop = 1;
                pt.Chamfer.AngleBottom = 0;
                pt.Chamfer.HeightBottom = 0;
            }
            else // Chamfer lato basso
            {
                pt.Chamfer.AngleTop = 0;
                pt.Chamfer.HeightTop = 0;
                pt.Chamfer.AngleBottom = -ang * (Math.PI / 180);
                pt.Chamfer.HeightBottom = 1;
            }

            srcList.Add(new PartPoint(x, y, 0));

            return TypeT.T;
        }

        /// <summary>
        /// Appends an arc given by its end point and centre. The centre and the two end points are
        /// turned into a bulge on the start node.
        /// </summary>
        object LISP3D5XCutArcTo(LispEngine L, Cons args)
        {
            double xe = 0, ye = 0, xc = 0, yc = 0;
            int ccw = 1;

            double ang = 0;
            object src = null;
            L.GetArg(ref args, ref src, true);
            L.GetNumberArg(ref args, ref xe);  // x
            L.GetNumberArg(ref args, ref ye);  // y
            L.GetNumberArg(ref args, ref xc);  // xc
            L.GetNumberArg(ref args, ref yc);  // yc
            L.GetIntArg(ref args, ref ccw);  // ccw
            L.GetNumberArg(ref args, ref ang);  // ang

            L.CheckArgSentinel(args);

            PartPoly srcList = (PartPoly)src;
            if (srcList == null)
            {
                return null;
            }

            // The arc starts at the current last node, so the given centre should be equidistant
            // from this node and (xe, ye) for the bulge to match.
            PartPoint pt = srcList[srcList.NodeCount - 1];

            // A ccw argument of 1 selects Direction.Clockwise, and any other value selects
            // Direction.Counterclockwise.
            Arc2d arc = Arc2d.CreateCSE(new Point2d(xc, yc), pt, new Point2d(xe, ye), ccw == 1 ? Direction.Clockwise : Direction.Counterclockwise);
            pt.Bulge = arc.Bulge;

            pt.Chamfer = new ChamferInfo();

            if (ang >= 0) // Chamfer lato alto
            {
                pt.Chamfer.AngleTop = ang * (Math.PI / 180);
                pt.Chamfer.HeightTop = 1;
                pt.Chamfer.AngleBottom = 0;
                pt.Chamfer.HeightBottom = 0;
            }
            else // Chamfer lato basso
            {
                pt.Chamfer.AngleTop = 0;
                pt.Chamfer.HeightTop = 0;
                pt.Chamfer.AngleBottom = -ang * (Math.PI / 180);
                pt.Chamfer.HeightBottom = 1;
            }

            srcList.Add(new PartPoint(xe, ye, 0));

            return TypeT.T;
        }

        /// <summary>
        /// Builds the A (input) and B (offset) segment lists like the cut-creation handler. It then
        /// joins corners with bridging segments and extensions, draws the result in colours and
        /// always returns null.
        /// </summary>
        object LISP3D5XCutCreateOLD(LispEngine L, Cons args)
        {
            object src = null;
            double cut = 0;
            L.GetArg(ref args, ref src, true);
            L.GetNumberArg(ref args, ref cut);

            L.CheckArgSentinel(args);

            PartPoly srcList = (PartPoly)src;
            if (srcList == null)
            {
                return null;
            }

            // Replaces the marker height on the active chamfer side of every node with the cut
            // height. For example, a bottom chamfer with height 1 becomes height cut.
            foreach (PartPoint pt in srcList)
            {
                if (pt.Chamfer.HeightBottom > 0)
                {
                    pt.Chamfer.HeightBottom = cut;
                }
                else
                {
                    pt.Chamfer.HeightTop = cut;
                }
            }

            List<Arc2d> AList = new List<Arc2d>();
            List<Arc2d> BList = new List<Arc2d>();

            // Each pair of consecutive nodes gives one A segment. Its B segment is the same arc
            // offset by d, so fewer than two nodes leave the lists empty and the later AList[0]
            // throws.
            for (int i = 1; i < srcList.NodeCount; ++i)
            {
                PartPoint p1 = srcList[i - 1];
                PartPoint p2 = srcList[i];
                double d;

                // d is the horizontal run of a chamfer of height cut. For cut 10 and a top angle
                // of 30°, d = 10 · tan(0.5236) ≈ 5.774. A bottom angle of 45° gives d = -10, an
                // offset to the other side.
                if (p1.Chamfer.AngleTop > 0)
                {
                    d = cut * Math.Tan(p1.Chamfer.AngleTop);
                }
                else
                {
                    d = -cut * Math.Tan(p1.Chamfer.AngleBottom);
                }

                // The bulge stored on p1 shapes the segment from p1 to p2.
                Arc2d a = new Arc2d(p1, p2, p1.Bulge);

                BList.Add(a.Offset(d));
                AList.Add(a);
            }

            PartPoly resPoly = new PartPoly();

            // Seeds the result with the first A start point. Its tool direction runs from that
            // point at height cut down to the matching B point at height 0.
            AddPos(resPoly, AList[0].Start, AList[0].Bulge, BList[0].Start, cut);

            for (int i = 1; i < AList.Count; ++i)
            {
                Arc2d a1 = AList[i - 1];
                Arc2d b1 = BList[i - 1];
                Arc2d a2 = AList[i];
                Arc2d b2 = BList[i];

                // A straight joint is detected when a1's end lies within 0.0001 of the line from
                // a1's start to a2's end and both segments are straight.
                if (new Line2d(a1.Start, a2.End).Distance(a1.End) < 0.0001 && a1.Linear && a2.Linear)
                {
                    // When the two offsets leave a gap along a straight joint, a bridging B line
                    // closes it. An A line shifted by the same vector is inserted so both lists
                    // stay index-aligned.
                    if (b1.End.Distance(b2.Start) > 0.0001)
                    {
                        Line2d avec = new Line2d(b1.End, b2.Start);
                        Vector2d v = new Vector2d(b1.End, b2.Start);
                        Line2d bvec = new Line2d(a1.End, a1.End + v);
                        AList.Insert(i, Arc2d.CreateFromLine(bvec));
                        BList.Insert(i, Arc2d.CreateFromLine(avec));
                        AddPos(resPoly, AList[i].Start, AList[i].Bulge, BList[i].Start, cut);
                    }
                }
                else if (OutsideCorner(a1, a2))
                {
                    // At a corner classed as outside, the offsets are first intersected. The trim
                    // is used only when the intersection falls before b2's end parameter 1;
                    // otherwise a bridge is inserted as for straight joints.
                    if (b1.End.Distance(b2.Start) > 0.000001)
                    {
                        Point2d iAB = BevelPart.FilletArcs(b1, b2);

                        if (iAB != null)
                        {
                            // Param returns a value in segment parameter space; a value below 1
                            // means the intersection lies before b2's end.
                            double diAB2 = b2.Param(iAB);

                            if (diAB2 < 1)
                            {
                                b1.SetEnd(iAB);
                                // The A ends are moved to the points closest to the new B corner
                                // on their infinite extensions, keeping A and B ends paired.
                                a1.SetEnd(a1.ClosestPointInfinite(iAB));
                                b2.SetStart(iAB);
                                a2.SetStart(a2.ClosestPointInfinite(iAB));
                            }
                            else
                            {
                                Line2d avec = new Line2d(b1.End, b2.Start);
                                Vector2d v = new Vector2d(b1.End, b2.Start);
                                Line2d bvec = new Line2d(a1.End, a1.End + v);
                                AList.Insert(i, Arc2d.CreateFromLine(bvec));
                                BList.Insert(i, Arc2d.CreateFromLine(avec));
                                AddPos(resPoly, AList[i].Start, AList[i].Bulge, BList[i].Start, cut);
                                continue;
                            }
                        }
                    }

                    // Also intersects the input segments. A parameter above 1 on a1 or below 0 on
                    // a2 means the corner lies past a segment's end, so that segment is extended
                    // and its offset partner is projected to match.
                    Point2d iba = BevelPart.FilletArcs(a1, a2);
                    double dia1 = a1.Param(iba);
                    double dia2 = a2.Param(iba);

                    if (dia1 > 1)
                    {
                        a1.SetEnd(iba);
                        b1.SetEnd(b1.ClosestPointInfinite(iba));
                    }
                    if (dia2 < 0)
                    {
                        a2.SetStart(iba);
                        b2.SetStart(b2.ClosestPointInfinite(iba));
                    }

                    // a1 may have been reshaped above, so the bulge on the last result node is
                    // refreshed from it.
                    resPoly[resPoly.NodeCount - 1].Bulge = a1.Bulge;
                }
                else
                {
                    // At the other corners, the two offsets are trimmed to their mutual
                    // intersection, when one is found, before the next node is added.
                    Point2d iAB = BevelPart.FilletArcs(b1, b2);
                    if (iAB != null)
                    {
                        b1.SetEnd(iAB);
                        b2.SetStart(iAB);
                    }

                    AddPos(resPoly, AList[i].Start, AList[i].Bulge, BList[i].Start, cut);
                }
            }

            // Closes the result with the last A end point, with bulge 0 because no segment leaves
            // it.
            AddPos(resPoly, AList[AList.Count - 1].End, 0, BList[BList.Count - 1].End, cut);

            // Draws A segments in yellow and B segments in green, choosing a line or an arc call
            // by each segment's Linear flag.
            for (int i = 0; i < AList.Count; i++)
            {
                if (AList[i].Linear)
                {
                    CadAPI.AddLine(AList[i].Start, AList[i].End, CadColor.Yellow);
                }
                else
                {
                    CadAPI.AddArc(AList[i], CadColor.Yellow);
                }

                if (BList[i].Linear)
                {
                    CadAPI.AddLine(BList[i].Start, BList[i].End, CadColor.Green);
                }
                else
                {
                    CadAPI.AddArc(BList[i], CadColor.Green);
                }

                if (i > 0)
                {
                    // For each neighbouring pair of A segments, gets the circles computed with a
                    // radius argument of 1.
                    List<Circle2d> circles = Apollonius2d.ComputeTanTanRadius(AList[i - 1], AList[i], 1);

                    foreach (Circle2d c in circles)
                    {
                        Point2d cp1 = AList[i - 1].ClosestPointInfinite(c.Center);
                        Point2d cp2 = AList[i].ClosestPointInfinite(c.Center);

                        // A circle is drawn in magenta only when its closest points on both
                        // infinite segment extensions fall off the actual segments. A line from
                        // its centre to the shared corner is drawn with it.
                        if (!AList[i - 1].IsOn(cp1, 1e-6) && !AList[i].IsOn(cp2, 1e-6))
                        {
                            CadAPI.AddCircle(c, CadColor.Magenta);
                            CadAPI.AddLine(c.Center, AList[i - 1].End, CadColor.Magenta);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Turns the chamfered cut polyline into a tool path and a replacement part. It takes the
        /// selected drawing entity, the polyline, a settings object and the cut height. It returns
        /// null as soon as any of the three objects is missing or of the wrong kind.
        /// </summary>
        object LISP3D5XCutCreate(LispEngine L, Cons args)
        {
            object eObj = null;
            object src = null;
            object ph = null;
            double cut = 0;
            L.GetArg(ref args, ref eObj, true);
            L.GetArg(ref args, ref src, true);
            L.GetArg(ref args, ref ph, true);
            L.GetNumberArg(ref args, ref cut);

            L.CheckArgSentinel(args);

            // The first argument must be a linked-list node of the drawing whose data is an
            // EntityPart; other data makes the handler return null.
            LinkListNode<Entity> selEntity = (LinkListNode<Entity>)eObj;

            if (selEntity == null)
            {
                return null;
            }

            if (selEntity.Data as EntityPart == null)
            {
                return null;
            }

            EntityPart selPart = (EntityPart)selEntity.Data;

            PartPoly srcList = (PartPoly)src;
            if (srcList == null)
            {
                return null;
            }

            // The settings object is the one made by the Settings handler. This handler later
            // changes its engagement, tool position and kerf in place.
            ToolPathSettings settings = (ToolPathSettings)ph;
            if (settings == null)
            {
                return null;
            }

            // Same height rewrite as in the bevel builder: the side marked by height 1 receives
            // the cut height.
            foreach (PartPoint pt in srcList)
            {
                if (pt.Chamfer.HeightBottom > 0)
                {
                    pt.Chamfer.HeightBottom = cut;
                }
                else
                {
                    pt.Chamfer.HeightTop = cut;
                }
            }

            List<Arc2d> AList = new List<Arc2d>();
            List<Arc2d> BList = new List<Arc2d>();

            // Builds paired lists with the same index. AList[i] is the input segment, and BList[i]
            // is its offset by the chamfer run d. The A contour lies at height cut and the B
            // contour at height 0 in the tool directions.
            for (int i = 1; i < srcList.NodeCount; ++i)
            {
                PartPoint p1 = srcList[i - 1];
                PartPoint p2 = srcList[i];
                double d;

                // Example: a cut of 5 with a top angle of 45° gives d = 5; a bottom angle of 45°
                // gives d = -5.
                if (p1.Chamfer.AngleTop > 0)
                {
                    d = cut * Math.Tan(p1.Chamfer.AngleTop);
                }
                else
                {
                    d = -cut * Math.Tan(p1.Chamfer.AngleBottom);
                }

                Arc2d a = new Arc2d(p1, p2, p1.Bulge);

                BList.Add(a.Offset(d));
                AList.Add(a);
            }

            PartPoly resPoly = new PartPoly();

            // AddPos stores the tool direction as the vector from the A point raised to height cut
            // down to the B point at height 0.
            AddPos(resPoly, AList[0].Start, AList[0].Bulge, BList[0].Start, cut);

            for (int i = 1; i < AList.Count; ++i)
            {
                Arc2d a1 = AList[i - 1];
                Arc2d b1 = BList[i - 1];
                Arc2d a2 = AList[i];
                Arc2d b2 = BList[i];

                // Both branches trim the two offsets to their intersection and add one node at
                // a2's start. The continue keeps the outside branch from adding that node a second
                // time below.
                if (OutsideCorner(a1, a2))
                {
                    Point2d iAB = BevelPart.FilletArcs(b1, b2);
                    if (iAB != null)
                    {
                        b1.SetEnd(iAB);
                        b2.SetStart(iAB);
                    }

                    AddPos(resPoly, AList[i].Start, AList[i].Bulge, BList[i].Start, cut);
                    continue;
                }
                else
                {
                    Point2d iAB = BevelPart.FilletArcs(b1, b2);
                    if (iAB != null)
                    {
                        b1.SetEnd(iAB);
                        b2.SetStart(iAB);
                    }
                }

                AddPos(resPoly, AList[i].Start, AList[i].Bulge, BList[i].Start, cut);
            }

            AddPos(resPoly, AList[AList.Count - 1].End, 0, BList[BList.Count - 1].End, cut);

            // Rebuilds the result from the trimmed segments. path collects the B contour, and
            // resPoly2 collects the A contour with a node per segment.
            PartPoly path = new PartPoly();
            PartPoly resPoly2 = new PartPoly();

            for (int i = 0; i < BList.Count; ++i)
            {
                int d = path.NodeCount;
                path.Add(BList[i]);

                // When appending a B segment adds two nodes instead of one, the B contour jumped.
                // A copy of the last A node is then inserted, aimed from its point at height cut
                // down to the new B end, so the tool tilts across the jump.
                if (d > 0 && path.NodeCount == d + 2)
                {
                    PartPoint start = new PartPoint(resPoly2[resPoly2.NodeCount - 1]);
                    Point3d p1 = new Point3d(start.X, start.y, cut);
                    Point3d p2 = new Point3d(path.End.X, path.End.y, 0);
                    start.ToolDir = new Vector3d(p1, p2);
                    resPoly2.Add(start);
                }

                resPoly2.Add(AList[i]);
            }

            // From here on, resPoly holds the rebuilt A contour, not the nodes gathered by AddPos.
            resPoly = resPoly2;

            // The form is disposed when the block exits, including the return at its end.
            using (B3D5XV2Form f = new B3D5XV2Form(null, null, null, null, null, null, false, false, false, null))
            {
                // A new viewport is initialised and set on the main form before the selected part
                // is loaded and the tool path is added.
                Bev5xViewport v = new Bev5xViewport();
                v.InitializeViewports();
                BevAPI.MainForm.viewportLayout1 = v;
                SaveLoad.Load(selPart.Part.Part, false);

                // These three settings are forced on the caller's settings object before it is
                // copied into the path's settings, so the copy carries them.
                settings.Engagement.Mode = EngagementType.TopToPlane;
                settings.ToolPos.Position = ToolPosType.Follow;
                settings.Kerf = KerfType.None;

                // The tool path is created from the A contour with its tool directions, the B
                // contour and the cut height.
                EntityToolPath path1 = EntityToolPath.Create(resPoly, path, cut);
                path1.Name = ajm.gtn();
                path1.Settings = new ToolPathSettings(settings);

                // Lead-in e Lead-out

                Vector2d leadin = -AList[0].StartVector();
                // The lead-in points against the first segment's start direction, and the lead-out
                // along the last segment's end direction. For example, a first segment heading +X
                // with Leadin 5 gives (-5, 0) before any rotation.
                leadin.Length = path1.Settings.Leads.Leadin;
                Vector2d leadout = AList[AList.Count - 1].EndVector();
                leadout.Length = path1.Settings.Leads.Leadout;

                // Only when a script set an angle through the settings handler is the lead
                // rotated, by the angle of the stored lead vector.
                if (settings.Leads.LeadinLISP)
                {
                    leadin.Rotate(path1.Settings.Leads.LeadinVector.Angle);
                }

                // The computed leads are written over the path's copy of the stored vectors, so
                // the script's settings keep the angles for its next call.
                path1.Settings.Leads.LeadinVector = new devDept.Geometry.Vector3D(leadin.x, leadin.y, 0);

                if (settings.Leads.LeadoutLISP)
                {
                    leadout.Rotate(path1.Settings.Leads.LeadoutVector.Angle);
                }

                path1.Settings.Leads.LeadoutVector = new devDept.Geometry.Vector3D(leadout.x, leadout.y, 0);

                BevAPI.Viewport.Add(path1, false);
                // A rapid-move entity is added only when none exists, so repeated calls do not
                // stack them before the rapids are updated.
                if (BevAPI.GetRapids() == null)
                {
                    BevAPI.Viewport.Add(EntityRapid.Create(), false);
                }

                BevAPI.UpdateRapids();
                BevAPI.Viewport.UpdateBoundingBox();

                // The new part's outline, geometry and attachments come from the rebuilt contour
                // and the selected part. The attached objects are assigned, not copied.
                EntityPart part = CommandCreatePart.CreatePart4Internal(true, true);
                part.Part.Part.Original = new Region2d(resPoly.ToPoly());
                part.Part.Part.Geometry = new List<PartPoly>();
                part.Part.Part.Geometry.Add(new PartPoly(resPoly, true));
                part.Part.Part.AttachedObjects = selPart.Part.Part.AttachedObjects;

                // Replaces the selected entity with the new part in the current drawing and
                // returns what the replacement call yields.
                return CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, selEntity, part);
            }
        }

        /// <summary>
        /// Takes no arguments and returns a fresh settings object filled with its defaults, for
        /// scripts to adjust and pass to the cut-creation handler.
        /// </summary>
        object LISP3D5XSettings(LispEngine L, Cons args)
        {
            ToolPathSettings ts = new ToolPathSettings();
            ts.LoadDefault();
            return ts;
        }

        /// <summary>
        /// Sets one named field on a settings object from a number. Returns T when the key is
        /// known, and null for an unknown key or a null object.
        /// </summary>
        object LISP3D5XSettingsSet(LispEngine L, Cons args)
        {
            object src = null;
            string s = "";
            double num = 0;
            L.GetArg(ref args, ref src, true);
            L.GetStringArg(ref args, ref s);
            L.GetNumberArg(ref args, ref num);

            L.CheckArgSentinel(args);

            ToolPathSettings settings = (ToolPathSettings)src;

            if (settings == null)
            {
                return null;
            }
            // Integer keys use the truncated value, so 2.7 becomes 2. Flag keys are true for any
            // value whose truncation is not zero.
            int val = (int)num;

            // Key matching ignores case, so "LeadIn" and "LEADIN" select the same field.
            s = s.ToUpperInvariant();
            switch (s)
            {
                case "LEADIN":
                    settings.Leads.Leadin = num;
                    break;
                case "LEADOUT":
                    settings.Leads.Leadout = num;
                    break;
                case "LEADINRADIUS":
                    settings.Leads.LeadinRadius = num;
                    break;
                case "LEADOUTRADIUS":
                    settings.Leads.LeadoutRadius = num;
                    break;
                // The vector's length is the current Leadin, so LEADIN must be set before
                // LEADINANGLE to take effect. With Leadin 5 and an angle of 90, the vector is
                // about (0, 5, 0).
                case "LEADINANGLE":
                    Vector2d i1 = Vector2d.CreateFromAngle(num * (Math.PI / 180));
                    i1.Length = settings.Leads.Leadin;
                    settings.Leads.LeadinVector = new Vector3D(i1.x, i1.y, 0);
                    settings.Leads.LeadinLISP = true;
                    break;
                // The lead-out angle is negated, so 90 with Leadout 5 gives about (0, -5, 0),
                // mirrored from the lead-in case.
                case "LEADOUTANGLE":
                    Vector2d o1 = Vector2d.CreateFromAngle(-num * (Math.PI / 180));
                    o1.Length = settings.Leads.Leadout;
                    settings.Leads.LeadoutVector = new Vector3D(o1.x, o1.y, 0);
                    settings.Leads.LeadoutLISP = true;
                    break;
                case "LOOPS":
                    settings.Loops = val != 0;
                    break;
                case "LOOPSTILT":
                    settings.LoopsTilt = num;
                    break;
                case "LOOPSMINIMAL":
                    settings.LoopsMinimal = val != 0;
                    break;
                case "LOOPSANGLE":
                    settings.LoopsAngle = num;
                    break;
                case "LOOPSMINRADIUS":
                    settings.LoopsMinRadius = num;
                    break;
                case "LOOPSTYPE":
                    settings.LoopsType = val;
                    break;
                case "LOOPSTILTBYMACHINE":
                    settings.LoopsTiltByMachine = val != 0;
                    break;
                case "KERF":
                    // KERF and PIERCING cast the truncated number straight to the enumeration,
                    // with no range check.
                    settings.Kerf = (KerfType)val;
                    break;
                case "PIERCING":
                    settings.Piercing = (PiercingType)val;
                    break;
                case "PIERCINGTILTED":
                    settings.TiltedPiercing = val != 0;
                    break;
                // An unknown key returns null and leaves every field as it was.
                default:
                    return null;
            }

            return TypeT.T;
        }
        #endregion

        /// <summary>
        /// Copies the point, then sets the given bulge and a ready-made tool direction, with no
        /// height arithmetic.
        /// </summary>
        void AddPos(PartPoly res, Point2d pt, double bulge, Vector3d abv)
        {
            PartPoint ptOut = new PartPoint(pt);
            ptOut.Bulge = bulge;
            ptOut.ToolDir = abv;
            res.Add(ptOut);
        }

        /// <summary>
        /// Flattens each edge of the polyline into short steps within 0.001. It draws the top
        /// contour, the tool-shifted contour and the connectors between them. It builds matching
        /// text lines and puts them on the clipboard.
        /// </summary>
        void PlotPP(PartPoly cutpol, double t)
        {
            StringBuilder sb = new StringBuilder();
            // Each edge i reads the tool directions of nodes i and i + 1, so the polyline needs
            // more nodes than edges.
            for (int i = 0; i < cutpol.EdgeCount; ++i)
            {
                Arc2d arc1 = cutpol.Arc(i);
                Vector3d v1 = cutpol[i].ToolDir;
                Vector3d v2 = cutpol[i + 1].ToolDir;

                Poly2d pa = arc1.Flatten(0.001, FlattenMode.TangencyPreserved);
                for (int j = 1; j < pa.NodeCount; ++j)
                {
                    CadAPI.AddLine(pa[j - 1], pa[j], CadColor.Green);
                    Point3d p1 = new Point3d(pa[j - 1].X, pa[j - 1].Y, t);
                    Point3d p2 = new Point3d(pa[j].X, pa[j].Y, t);
                    sb.AppendLine(FormulaLabForm.BosseLine(p1, p2, 1));

                    // The tool direction at each flattened point is interpolated between the two
                    // end vectors by the point's parameter on the arc.
                    Vector3d vf1 = arc1.InterpolateVectors(v1, v2, arc1.Param(pa[j - 1]), false, false);
                    Vector3d vf2 = arc1.InterpolateVectors(v1, v2, arc1.Param(pa[j]), false, false);
                    // Only the X and Y of the tool direction shift the point, giving the blue
                    // contour drawn at height 0.
                    Point2d pt1s = new Point2d(pa[j - 1].x + vf1.x, pa[j - 1].y + vf1.y);
                    Point2d pt2s = new Point2d(pa[j].x + vf2.x, pa[j].y + vf2.y);
                    CadAPI.AddLine(pt1s, pt2s, CadColor.Blue);
                    p1 = new Point3d(pt1s.X, pt1s.Y, 0);
                    p2 = new Point3d(pt2s.X, pt2s.Y, 0);
                    sb.AppendLine(FormulaLabForm.BosseLine(p1, p2, 5));

                    // The connector at an edge's first point is drawn only for edge 0; later edges
                    // reuse the one drawn at the previous edge's last point.
                    if (i == 0)
                    {
                        CadAPI.AddLine(pa[j - 1], pt1s, CadColor.Yellow);
                        p1 = new Point3d(pa[j - 1].X, pa[j - 1].Y, t);
                        p2 = new Point3d(pt1s.X, pt1s.Y, 0);
                        sb.AppendLine(FormulaLabForm.BosseLine(p1, p2, 2));
                    }

                    CadAPI.AddLine(pa[j], pt2s, CadColor.Yellow);
                    p1 = new Point3d(pa[j].X, pa[j].Y, t);
                    p2 = new Point3d(pt2s.X, pt2s.Y, 0);
                    sb.AppendLine(FormulaLabForm.BosseLine(p1, p2, 2));
                }
            }

            // The collected text replaces the clipboard contents, which needs a thread that may
            // use the Windows Forms clipboard.
            Clipboard.SetText(sb.ToString());
        }

        /// <summary>
        /// Stores bulge as the third constructor argument. The tool direction runs from (p1, t) to
        /// (p2, 0). For example, p1 (0,0), p2 (5.774,0) and t 10 give about (5.774, 0, -10).
        /// </summary>
        void AddPos(PartPoly res, Point2d p1, double bulge, Point2d p2, double t)
        {
            PartPoint ptOut = new PartPoint(p1.X, p1.Y, bulge);
            Point3d dir1 = new Point3d(p1.X, p1.Y, t);
            Point3d dir2 = new Point3d(p2.X, p2.Y, 0);
            ptOut.ToolDir = new Vector3d(dir1, dir2);
            res.Add(ptOut);
            return;
        }

        /// <summary>
        /// Builds unit tangent lines at the end of t1 and the start of t2. It reports true when the
        /// tip of t2's tangent lies to the right of t1's tangent, that is, when the path turns
        /// right at the joint.
        /// </summary>
        bool OutsideCorner(Arc2d t1, Arc2d t2)
        {
            Line2d l1 = new Line2d(t1.End, t1.End.Polar(t1.EndTangent, 1));
            Line2d l2 = new Line2d(t2.Start, t2.Start.Polar(t2.StartTangent, 1));

            return l1.Side(l2.End, 0) == Side.Right;
        }
        #region Bevel
        /// <summary>
        /// Turns the contour list into a bevel part added to the current drawing. It takes the
        /// list, a cut height (default 1) and optionally a list of attached entities.
        /// </summary>
        object LISP3D5XBevelCreate(LispEngine L, Cons args)
        {
            object src = null;
            L.GetArg(ref args, ref src, true);
            double cut = 1;
            L.GetNumberArg(ref args, ref cut);
            List<Entity> AttachedObjects = new List<Entity>();

            // An optional third argument is used only when it is a List<Entity>; any other object
            // is consumed and ignored.
            if (args != null)
            {
                object ob = null;
                L.GetArg(ref args, ref ob, true);
                if (ob is List<Entity>)
                {
                    AttachedObjects = ob as List<Entity>;
                }
            }

            L.CheckArgSentinel(args);

            // A null list returns null before any part is built.
            List<PartPoly> srcList = (List<PartPoly>)src;
            if (srcList == null)
            {
                return null;
            }

            PartDef layer = new PartDef();
            layer.Name = ajm.vwc();
            layer.Geometry = new List<PartPoly>();
            Region2d origin = new Region2d();
            foreach (PartPoly c in srcList)
            {
                // Each contour is cleaned, then gets the cut height on its marked chamfer side
                // before being stored in the layer and in the outline region.
                c.Clean();

                foreach (PartPoint pt in c)
                {
                    if (pt.Chamfer.HeightBottom > 0)
                    {
                        pt.Chamfer.HeightBottom = cut;
                    }
                    else
                    {
                        pt.Chamfer.HeightTop = cut;
                    }
                }

                layer.Geometry.Add(c);
                origin.Add(c.ToPoly());
            }

            try
            {
                // Bevel surfaces are built from copies, so the layer's own contours are not passed
                // to the surface builder.
                List<PartPoly> geo = new List<PartPoly>();

                foreach (PartPoly g in layer.Geometry)
                {
                    geo.Add(new PartPoly(g, true));
                }

                List<BevelSurface> Bsurfs = BevelPart.CreateBevelPart(cut, geo, false);
                List<devDept.Eyeshot.Entities.Entity> toflat = new List<devDept.Eyeshot.Entities.Entity>();
                foreach (BevelSurface s in Bsurfs)
                {
                    toflat.Add(s);
                }
                // The flattened outline of the surfaces replaces both the region and the layer
                // geometry.
                origin = CommandExport.FlattenModel(new List<devDept.Eyeshot.Entities.Entity>(), toflat);
                layer.Geometry.Clear();
                foreach (Poly2d p in origin)
                {
                    layer.Geometry.Add(new PartPoly(p, null));
                }

                Bev5xViewport v = new Bev5xViewport();
                v.InitializeViewports();
                v.Entities.AddRange(Bsurfs);
                // The surfaces are saved through a viewport into memory and kept as the layer's
                // bevel data bytes.
                using (MemoryStream fs = new MemoryStream())
                {
                    SaveLoad.Save(v, fs);
                    fs.Position = 0;
                    layer.Bev5XData = fs.ToArray();
                }
            }
            catch (Exception)
            {
            }

            // If the block above threw, the exception is discarded, and the layer keeps the region
            // and geometry it held at that point.
            layer.Original = origin;

            EntityPart result = new EntityPart(layer, new Matrix2d());
            result.Part.Part.AttachedObjects = AttachedObjects;
            return CoreAPI.CurrentDrawing.AddEntity(result);
        }

        /// <summary>
        /// Bevel version of the bulge arc. It works on the last contour of the list, so a start
        /// from the bevel move-to handler must come first.
        /// </summary>
        object LISP3D5XBevelArcToB(LispEngine L, Cons args)
        {
            double x = 0, y = 0, bulge = 0, ang = 0;
            object src = null;
            L.GetArg(ref args, ref src, true);
            L.GetNumberArg(ref args, ref x);  // x
            L.GetNumberArg(ref args, ref y);  // y
            L.GetNumberArg(ref args, ref bulge);  // b
            L.GetNumberArg(ref args, ref ang);  // ang
            L.CheckArgSentinel(args);

            List<PartPoly> srcList = (List<PartPoly>)src;
            if (srcList == null)
            {
                return null;
            }

            // On an empty list, the List<T> indexer throws ArgumentOutOfRangeException; the same
            // holds for each drawing handler below.
            PartPoly srcPoly = srcList[srcList.Count - 1];
            PartPoint pt = srcPoly[srcPoly.NodeCount - 1];
            pt.Bulge = bulge;
            pt.Chamfer = new ChamferInfo();

            if (ang >= 0) // Chamfer lato alto
            {
                pt.Chamfer.AngleTop = ang * (Math.PI / 180);
                pt.Chamfer.HeightTop = 1;
                pt.Chamfer.AngleBottom = 0;
                pt.Chamfer.HeightBottom = 0;
            }
            else // Chamfer lato basso
            {
                pt.Chamfer.AngleTop = 0;
                pt.Chamfer.HeightTop = 0;
                pt.Chamfer.AngleBottom = -ang * (Math.PI / 180);
                pt.Chamfer.HeightBottom = 1;
            }

            srcPoly.Add(new PartPoint(x, y, 0));

            return TypeT.T;
        }

        /// <summary>
        /// Bevel version of the centre arc. It uses the same ccw mapping and chamfer encoding as
        /// the cut version, applied to the last contour.
        /// </summary>
        object LISP3D5XBevelArcTo(LispEngine L, Cons args)
        {
            double xe = 0, ye = 0, xc = 0, yc = 0;
            int ccw = 1;

            double ang = 0;
            object src = null;
            L.GetArg(ref args, ref src, true);
            L.GetNumberArg(ref args, ref xe);  // x
            L.GetNumberArg(ref args, ref ye);  // y
            L.GetNumberArg(ref args, ref xc);  // xc
            L.GetNumberArg(ref args, ref yc);  // yc
            L.GetIntArg(ref args, ref ccw);  // ccw
            L.GetNumberArg(ref args, ref ang);  // ang

            L.CheckArgSentinel(args);

            List<PartPoly> srcList = (List<PartPoly>)src;
            if (srcList == null)
            {
                return null;
            }

            PartPoly srcPoly = srcList[srcList.Count - 1];
            PartPoint pt = srcPoly[srcPoly.NodeCount - 1];

            Arc2d arc = Arc2d.CreateCSE(new Point2d(xc, yc), pt, new Point2d(xe, ye), ccw == 1 ? Direction.Clockwise : Direction.Counterclockwise);
            pt.Bulge = arc.Bulge;

            pt.Chamfer = new ChamferInfo();

            if (ang >= 0) // Chamfer lato alto
            {
                pt.Chamfer.AngleTop = ang * (Math.PI / 180);
                pt.Chamfer.HeightTop = 1;
                pt.Chamfer.AngleBottom = 0;
                pt.Chamfer.HeightBottom = 0;
            }
            else // Chamfer lato basso
            {
                pt.Chamfer.AngleTop = 0;
                pt.Chamfer.HeightTop = 0;
                pt.Chamfer.AngleBottom = -ang * (Math.PI / 180);
                pt.Chamfer.HeightBottom = 1;
            }

            srcPoly.Add(new PartPoint(xe, ye, 0));

            return TypeT.T;
        }

        /// <summary>
        /// Appends a straight segment to the last contour. The chamfer goes on its current last
        /// node.
        /// </summary>
        object LISP3D5XBevelLineTo(LispEngine L, Cons args)
        {
            object src = null;
            L.GetArg(ref args, ref src, true);
            double x = 0, y = 0, ang = 0;
            L.GetNumberArg(ref args, ref x);  // x
            L.GetNumberArg(ref args, ref y);  // y
            L.GetNumberArg(ref args, ref ang);  // ang
            L.CheckArgSentinel(args);

            List<PartPoly> srcList = (List<PartPoly>)src;

            if (srcList == null)
            {
                return null;
            }

            PartPoly srcPoly = srcList[srcList.Count - 1];

            PartPoint pt = srcPoly[srcPoly.NodeCount - 1];

            pt.Chamfer = new ChamferInfo();

            if (ang >= 0) // Chamfer lato alto
            {
                pt.Chamfer.AngleTop = ang * (Math.PI / 180);
                pt.Chamfer.HeightTop = 1;
                pt.Chamfer.AngleBottom = 0;
                pt.Chamfer.HeightBottom = 0;
            }
            else // Chamfer lato basso
            {
                pt.Chamfer.AngleTop = 0;
                pt.Chamfer.HeightTop = 0;
                pt.Chamfer.AngleBottom = -ang * (Math.PI / 180);
                pt.Chamfer.HeightBottom = 1;
            }

            srcPoly.Add(new PartPoint(x, y, 0));

            return TypeT.T;
        }

        /// <summary>
        /// Closes the last contour by appending its first point and setting Closed. The closing
        /// segment carries the given chamfer.
        /// </summary>
        object LISP3D5XBevelClose(LispEngine L, Cons args)
        {
            object src = null;
            L.GetArg(ref args, ref src, true);
            double ang = 0;
            L.GetNumberArg(ref args, ref ang);  // ang
            L.CheckArgSentinel(args);

            List<PartPoly> srcList = (List<PartPoly>)src;
            if (srcList == null)
            {
                return null;
            }

            PartPoly srcPoly = srcList[srcList.Count - 1];

            PartPoint pt = srcPoly[srcPoly.NodeCount - 1];

            pt.Chamfer = new ChamferInfo();

            if (ang >= 0) // Chamfer lato alto
            {
                pt.Chamfer.AngleTop = ang * (Math.PI / 180);
                pt.Chamfer.HeightTop = 1;
                pt.Chamfer.AngleBottom = 0;
                pt.Chamfer.HeightBottom = 0;
            }
            else // Chamfer lato basso
            {
                pt.Chamfer.AngleTop = 0;
                pt.Chamfer.HeightTop = 0;
                pt.Chamfer.AngleBottom = -ang * (Math.PI / 180);
                pt.Chamfer.HeightBottom = 1;
            }

            srcPoly.Add(new PartPoint(srcPoly[0].X, srcPoly[0].Y, 0));
            srcPoly.Closed = true;

            return TypeT.T;
        }

        /// <summary>
        /// Starts a new contour at (x, y) at the end of the list, so later drawing calls extend it
        /// instead of the earlier contours.
        /// </summary>
        object LISP3D5XBevelMoveTo(LispEngine L, Cons args)
        {
            object src = null;
            L.GetArg(ref args, ref src, true);
            double x = 0, y = 0;
            L.GetNumberArg(ref args, ref x);  // x
            L.GetNumberArg(ref args, ref y);  // y
            L.CheckArgSentinel(args);

            PartPoly newPart = new PartPoly();
            newPart.Add(new PartPoint(x, y, 0));

            List<PartPoly> srcList = (List<PartPoly>)src;
            if (srcList == null)
            {
                return null;
            }

            srcList.Add(newPart);
            return TypeT.T;
        }

        /// <summary>
        /// Takes no arguments and returns an empty contour list that serves as the handle for all
        /// Bevel handlers.
        /// </summary>
        object LISP3D5XBevelPart(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            return new List<PartPoly>();
        }
        #endregion
    }
}
