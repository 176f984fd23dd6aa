/*
 * Offsets a 5-axis cutting path sideways by each node's offset while keeping the tool directions,
 * and returns new nodes. OffsetTEST2 does the work. It cleans and subdivides the path and builds a
 * bottom path at pt minus CutVector. It gives every segment of both paths an offset line, projects
 * the lines onto a fitted cutting plane, trims each against collision grids of the other segments,
 * fills gaps and joins ends. It then emits nodes whose cut vector is top minus bottom. Stages
 * share state through CutNode.OffsetLine, rewritten in place, so their order matters.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Holds only static members; the nested types carry per-node and per-segment data between the
    /// pipeline stages.
    /// </summary>
    public class OffsetToolpath3d4
    {
        /// <summary>
        /// Diagonal-gap limit passed to SplitToMinimizeBentQuads as errorFuzz: a segment is
        /// subdivided only when the two diagonals of its top/bottom quad pass at least this far
        /// apart, so only strongly twisted quads are split.
        /// </summary>
        private static double flattenTol = 1000;
        /// <summary>
        /// Scales the distance limit in ToolHitsLine so that a segment lying exactly at the offset
        /// distance is not reported as a hit.
        /// </summary>
        private static double collisionCheckFactor = 0.999999;
        private static double refinementTolerance = 0.001;
        /// <summary>
        /// Gates viewport plotting and the interactive point pick that pauses after each collision
        /// quad is drawn.
        /// </summary>
        private static bool DEBUGGING = false;

        /// <summary>
        /// Path node used inside the pipeline: adds the offset line of the segment starting at this
        /// node, a chamfer flag and the index the node carried before it was copied.
        /// </summary>
        public class CutNode : Cutting5xNode
        {
            /// <summary>
            /// Offset line of the segment from this node to the next; the last node of a path has
            /// none until the fill step gives it a zero-length line.
            /// </summary>
            public Line3d OffsetLine;
            /// <summary>
            /// Set by GetOffsetBisectorPoint2 when the corner was cut back; JoinLineEnds2 then
            /// leaves a larger gap before this node's line open.
            /// </summary>
            public bool chamferpos;
            /// <summary>
            /// OriginalIndex of the copied source node, carried through cleaning and splitting so
            /// output nodes map back to the input path.
            /// </summary>
            public int OldOriginalIndex = -1;

            /// <summary>
            /// Copies position, cut vector and offset, takes orgindex as the new OriginalIndex and
            /// moves the source's OriginalIndex into OldOriginalIndex.
            /// </summary>
            public CutNode(int orgindex, Cutting5xNode toCopy)
                : base(toCopy.pt, toCopy.CutVector, toCopy.offset)
            {
                this.OriginalIndex = orgindex;
                this.OldOriginalIndex = toCopy.OriginalIndex;
            }

            /// <summary>
            /// Builds a fresh node with zero offset; callers set offset afterwards when they need
            /// one.
            /// </summary>
            public CutNode(int orgindex, Point3d pos, Vector3d toolDir)
                : base(pos, toolDir, 0)
            {
                this.OriginalIndex = orgindex;
            }

            public override string ToString()
            {
                return "pt: " + pt.ToString() + " CutVector: " + CutVector.ToString() + " OriginalIndex: " + OriginalIndex.ToString() + " Old Original Index: " + OldOriginalIndex.ToString();
            }
        }

        /// <summary>
        /// Triangle tagged with the OriginalIndex of the segment it came from, as produced by
        /// Triangulate.
        /// </summary>
        private class CutTriangle : Triangle3d
        {
            public int OriginalIndex = -1;

            public CutTriangle(int orgindex, Point3d a, Point3d b, Point3d c) : base(a, b, c)
            {
                OriginalIndex = orgindex;
            }
        }

        /// <summary>
        /// Path segment tagged with its start node's OriginalIndex; stored by GetLineLUT so
        /// ToolHitsLine can skip the tool's own segment.
        /// </summary>
        private class CutLine : Line3d
        {
            public int OriginalIndex = -1;

            public CutLine(int orgindex, Point3d p1, Point3d p2) : base(p1, p2)
            {
                this.OriginalIndex = orgindex;
            }
        }
        /// <summary>
        /// Grid entry for a plain path segment; idx names the segment so a check can skip the
        /// segment being tested.
        /// </summary>
        private class LineCollision : IExtents3d
        {
            public Line3d l;
            public int idx;

            public LineCollision(Line3d l, int idx)
            {
                this.l = l;
                this.idx = idx;
                this.Extents = l.Extents;
            }

            public DALVEREX.Genamo.Extents3d Extents { get; set; }
        }
        /// <summary>
        /// Grid entry for segment idx built around the segment's offset line rather than the path:
        /// a quad through the offset line's two ends, stretched along the tool direction.
        /// </summary>
        private class CylCollision : IExtents3d
        {
            public Line3d l;
            public double r1;
            public double r2;
            public Quad3d q;
            public int idx;

            public CylCollision(CutNode c1, CutNode c2, int idx)
            {
                this.idx = idx;
                l = new Line3d(c1.pt, c2.pt);
                r1 = Math.Abs(c1.offset);
                r2 = Math.Abs(c2.offset);

                // Each end is stretched 3 times its absolute offset each way along the tool
                // direction, e.g. offset 2 gives a band 12 long centred on the offset line's end.
                var r1dif = new Vector3d(c1.CutVector);
                r1dif.Length = Math.Abs(c1.offset) * 3;
                var r2dif = new Vector3d(c2.CutVector);
                r2dif.Length = Math.Abs(c2.offset) * 3;

                // Both ends come from c1's offset line, which already spans from node c1 to node
                // c2; c2 supplies only the direction and radius at the far end.
                var vec1 = new Line3d(c1.OffsetLine.Start + r1dif, c1.OffsetLine.Start - r1dif);
                var vec2 = new Line3d(c1.OffsetLine.End + r2dif, c1.OffsetLine.End - r2dif);

                q = new Quad3d(vec1.Start, vec1.End, vec2.End, vec2.Start);
                Extents = q.Extents3;
            }

            public DALVEREX.Genamo.Extents3d Extents { get; set; }
        }
        /// <summary>
        /// Same shape as CylCollision, but the band is centred on the path points c1.pt and c2.pt,
        /// so it stands for the path segment itself; IsValid measures how close offset lines come
        /// to it.
        /// </summary>
        private class QuadCollision : IExtents3d
        {
            public Line3d l;
            public double r1;
            public double r2;
            public Quad3d q;
            public int idx;

            public QuadCollision(CutNode c1, CutNode c2, int idx)
            {
                this.idx = idx;
                l = new Line3d(c1.pt, c2.pt);
                r1 = Math.Abs(c1.offset);
                r2 = Math.Abs(c2.offset);

                var r1dif = new Vector3d(c1.CutVector);
                r1dif.Length = Math.Abs(c1.offset) * 3;
                var r2dif = new Vector3d(c2.CutVector);
                r2dif.Length = Math.Abs(c2.offset) * 3;

                var vec1 = new Line3d(c1.pt + r1dif, c1.pt - r1dif);
                var vec2 = new Line3d(c2.pt + r2dif, c2.pt - r2dif);

                q = new Quad3d(vec1.Start, vec1.End, vec2.End, vec2.Start);
                Extents = q.Extents3;
            }

            public DALVEREX.Genamo.Extents3d Extents { get; set; }
        }

        /// <summary>
        /// Axis with a radius at each end for the cone pipeline; the extents are grown by the
        /// larger radius and then by 0.1.
        /// </summary>
        private class ConeCollision : IExtents3d
        {
            public Line3d l;
            public double r1;
            public double r2;

            public ConeCollision(Point3d p1, Point3d p2, double r1, double r2)
            {
                l = new Line3d(p1, p2);
                this.r1 = r1;
                this.r2 = r2;
                Extents = l.Extents;
                Extents.Offset(Math.Max(r1, r2));
                Extents.Offset(.1);
            }

            public DALVEREX.Genamo.Extents3d Extents { get; set; }
        }



        /// <summary>
        /// Forwards to OffsetTEST2 with the same chamfer, ruledBevelMode and off2d flags.
        /// </summary>
        internal static List<Cutting5xNode> Offset(List<Cutting5xNode> pathin, bool chamfer = false, bool ruledBevelMode = false, bool off2d = false, bool useold = false)
        {
            return OffsetTEST2(pathin, chamfer, ruledBevelMode, off2d);
        }

        /// <summary>
        /// Variant of OffsetTEST2: offset lines are corner-aware, collisions use cone grids, each
        /// line keeps the first clear interval found, and dropped lines become zero-length lines at
        /// the previous line's end instead of being interpolated.
        /// </summary>
        internal static List<Cutting5xNode> OffsetTEST(List<Cutting5xNode> pathin, bool chamfer = false, bool ruledBevelMode = false, bool off2d = false)
        {
            // Clean drops repeated nodes, then splitting may insert midpoints; the bottom path is
            // built from the split result so both paths stay index-aligned.
            List<CutNode> flattenedtop = SplitToMinimizeBentQuads(Clean(pathin), flattenTol);
            List<CutNode> flattenedbot = CreateBottomPath(flattenedtop);


            ComputeOffsetLines(flattenedtop, true, false);
            // From here ruledBevelMode is true, so unless off2d is set the bottom path gets its
            // own offset lines and is trimmed alongside the top.
            ruledBevelMode = true;
            if (off2d)
            {
                ComputeBottomOffset(flattenedtop, flattenedbot);
            }
            else if (ruledBevelMode)
            {
                ComputeOffsetLines(flattenedbot, false, false);
            }
            else
            {
                ComputeBottomOffset(flattenedtop, flattenedbot);
            }

            // Every path point must lie within 0.001 of the fitted plane, otherwise
            // FindCuttingPlane gives null and no projection happens.
            Plane3d cuttingPlane = FindCuttingPlane(pathin, 0.001);

            List<CutNode> ptop = new List<CutNode>();
            List<CutNode> pbot = new List<CutNode>();
            if (cuttingPlane != null)
            {
                // Projection moves both lists' offset lines in place and fills ptop and pbot with
                // shifted copies used for the collision grids.
                ProjectToCuttingPlane2(flattenedtop, flattenedbot, cuttingPlane, ptop, pbot);
            }
            else
            {
                ptop = flattenedtop; pbot = flattenedbot;
            }


            // Grids are built from the projected copies before any trimming, so each line is
            // tested against untrimmed neighbours.
            GeometryGrid3d<ConeCollision> grid1 = GetConeGrid(ptop);
            GeometryGrid3d<ConeCollision> grid2 = GetConeGrid(pbot);

            for (int i = 0; i < flattenedtop.Count - 1; ++i)
            {
                double startT;
                double endT;
                // Each offset line is cut to its first collision-free interval; a line without one
                // is set to null and filled below.
                if (TrimOffsetLine(flattenedtop, i, out startT, out endT, grid1))
                {
                    flattenedtop[i].OffsetLine = new Line3d(flattenedtop[i].OffsetLine.Eval(startT), flattenedtop[i].OffsetLine.Eval(endT));

                }
                else
                {
                    flattenedtop[i].OffsetLine = null;
                }
                if (ruledBevelMode)
                {
                    if (TrimOffsetLine(flattenedbot, i, out startT, out endT, grid2))
                    {
                        flattenedbot[i].OffsetLine = new Line3d(flattenedbot[i].OffsetLine.Eval(startT), flattenedbot[i].OffsetLine.Eval(endT));
                    }
                    else
                    {
                        flattenedbot[i].OffsetLine = null;
                    }
                }

            }

            // Start point for null lines that come before any valid line; if every line on a path
            // was dropped there is nothing to fill from.
            Point3d currentPointTop = FindFirstValidPoint(flattenedtop);
            Point3d currentPointBottom = FindFirstValidPoint(flattenedbot);

            if (currentPointTop == null || currentPointBottom == null)
            {
                throw new Exception("Somwthing is  WRONG!!!!!!!!!!!!!!!");
            }


            // Sequential fill: a null line becomes a zero-length line at the current point, and
            // the current point follows each line's end, so filled nodes sit at the previous
            // line's end.
            for (int i = 0; i < flattenedtop.Count; ++i)
            {
                CutNode pt = flattenedtop[i];
                CutNode pb = flattenedbot[i];

                if (pt.OffsetLine == null)
                {
                    pt.OffsetLine = new Line3d(currentPointTop, currentPointTop);
                }

                if (pb.OffsetLine == null)
                {
                    pb.OffsetLine = new Line3d(currentPointBottom, currentPointBottom);
                }

                currentPointTop = pt.OffsetLine.End;
                currentPointBottom = pb.OffsetLine.End;
            }

            List<Cutting5xNode> result2 = new List<Cutting5xNode>();

            CutNode last = null, lastbot = null;

            List<CutNode> trimmedTopLines = new List<CutNode>();
            List<CutNode> trimmedBotLines = new List<CutNode>();
            // Drops segments whose top and bottom lines are both shorter than 0.001, but keeps the
            // final node so its index still reaches the closing output node.
            for (int i = 0; i < flattenedtop.Count; ++i)
            {
                if (i == flattenedtop.Count - 1 || flattenedtop[i].OffsetLine.Length >= 0.001 || flattenedbot[i].OffsetLine.Length >= 0.001)
                {
                    trimmedTopLines.Add(flattenedtop[i]);
                    trimmedBotLines.Add(flattenedbot[i]);
                }
            }

            flattenedtop = trimmedTopLines;
            flattenedbot = trimmedBotLines;

            // With chamfer set, gaps at chamfer points larger than 0.01 stay open; otherwise
            // neighbouring lines are cut at their crossing or bridged at a shared point.
            if (chamfer)
            {
                JoinLineEnds2(flattenedtop);
                JoinLineEnds2(flattenedbot);
            }
            else
            {
                JoinLineEnds(flattenedtop);
                JoinLineEnds(flattenedbot);
            }

            // Output is built as in OffsetTEST2: one node per segment start, extra end nodes at
            // open gaps, and a closing node.
            for (int i = 0; i < flattenedtop.Count - 1; ++i)
            {
                CutNode pt = flattenedtop[i];
                CutNode pb = flattenedbot[i];

                Cutting5xNode cutnode = new Cutting5xNode(pt.OffsetLine.Start, pt.OffsetLine.Start - pb.OffsetLine.Start, 0);
                cutnode.OriginalIndex = pt.OldOriginalIndex;
                result2.Add(cutnode);

                if (i < flattenedtop.Count - 2 && pt.OffsetLine.End.Distance(flattenedtop[i + 1].OffsetLine.Start) > 0.001)
                {
                    cutnode = new Cutting5xNode(pt.OffsetLine.End, pt.OffsetLine.End - pb.OffsetLine.End, 0);
                    cutnode.OriginalIndex = pt.OldOriginalIndex;
                    result2.Add(cutnode);
                }

                last = pt;
                lastbot = pb;

            }

            if (last != null && lastbot != null)
            {
                Cutting5xNode cutnode = new Cutting5xNode(last.OffsetLine.End, last.OffsetLine.End - lastbot.OffsetLine.End, 0);
                cutnode.OriginalIndex = flattenedtop[flattenedtop.Count - 1].OldOriginalIndex;
                result2.Add(cutnode);
            }
            return result2;
        }
        /// <summary>
        /// Returns the input list unchanged when cleaning leaves no nodes. The result has one node
        /// per kept segment start, an extra node where a segment's end does not meet the next
        /// start, and a closing node at the last line's end; each cut vector is the top offset
        /// point minus the bottom offset point, and OriginalIndex is the input node's index.
        /// </summary>
        internal static List<Cutting5xNode> OffsetTEST2(List<Cutting5xNode> pathin, bool chamfer = false, bool ruledBevelMode = false, bool off2d = false)
        {
            List<CutNode> flattenedtop = Clean(pathin);




            if (flattenedtop.Count <= 0)
            {
                return pathin;
            }

            List<CutNode> splittedTop = SplitToMinimizeBentQuads(flattenedtop, flattenTol);

            // A call with ruledBevelMode false shrinks every cut vector to a tenth before the
            // bottom path is built and scales the result vectors back by 10 at the end. Example: a
            // cut vector of length 50 puts the bottom path 5 below the top.
            bool called2Times = ruledBevelMode;
            if (!called2Times)
            {
                foreach (CutNode cn in splittedTop)
                {
                    cn.CutVector.Length *= 0.1;
                }
                ruledBevelMode = true;
            }

            // The bottom path is a one-to-one copy, so index i names the same segment on both
            // paths throughout.
            List<CutNode> flattenedbot = CreateBottomPath(splittedTop);

            // Top offset lines use a miter point at every interior node, falling back to a
            // perpendicular point where no miter exists; the last node gets no line here.
            ComputeOffsetLines2(splittedTop, true, false);
            // ruledBevelMode is true at this point, so the bottom path gets independent offset
            // lines unless off2d asks for the top lines shifted down by the cut vectors.
            if (off2d)
            {
                ComputeBottomOffset(splittedTop, flattenedbot);
            }
            else if (ruledBevelMode)
            {
                ComputeOffsetLines2(flattenedbot, false, false);
            }
            else
            {
                ComputeBottomOffset(splittedTop, flattenedbot);
            }


            Plane3d cuttingPlane = null;
            double minz;
            // When all Z values lie within 0.5 of each other, the path is projected onto a
            // horizontal plane at the highest Z seen, which is what the out value holds; otherwise
            // a plane is fitted, which may give null.
            if (IsInXyPlane(pathin, .5, out minz))
            {
                cuttingPlane = new Plane3d(new Point3d(0, 0, minz), new Vector3d(0, 0, 1));
            }
            else
            {
                cuttingPlane = FindCuttingPlane(pathin, 0.001);
            }

            List<CutNode> ptop = new List<CutNode>();
            List<CutNode> pbot = new List<CutNode>();
            if (cuttingPlane != null)
            {
                // Both paths' offset lines move onto the plane along the cut vectors; ptop and
                // pbot receive shifted copies that refer to those same line objects and feed only
                // the grids.
                ProjectToCuttingPlane2(splittedTop, flattenedbot, cuttingPlane, ptop, pbot);
            }
            else
            {
                // Without a plane the grids are built from the working lists themselves.
                ptop = splittedTop; pbot = flattenedbot;
            }


            // Cyl grids hold bands around the other segments' offset lines and give the crossing
            // parameters; quad grids hold bands around the path segments and decide which pieces
            // are valid.
            GeometryGrid3d<CylCollision> grid1 = GetCylGrid(ptop);
            GeometryGrid3d<CylCollision> grid2 = GetCylGrid(pbot);

            GeometryGrid3d<QuadCollision> qgrid1 = GetQuadGrid(ptop);
            GeometryGrid3d<QuadCollision> qgrid2 = GetQuadGrid(pbot);

            for (int i = 0; i < splittedTop.Count - 1; ++i)
            {
                double startT;
                double endT;
                // Keeps the longest collision-free interval of each line; the trimmed line is a
                // new Line3d, and the grids were already built from the untrimmed lines.
                if (TrimOffsetLine(splittedTop, i, out startT, out endT, grid1, qgrid1))
                {
                    splittedTop[i].OffsetLine = new Line3d(splittedTop[i].OffsetLine.Eval(startT), splittedTop[i].OffsetLine.Eval(endT));
                    if (DEBUGGING) PlotLine(splittedTop[i].OffsetLine.Start, splittedTop[i].OffsetLine.End, Color.Yellow, 2);
                }
                else
                {
                    splittedTop[i].OffsetLine = null;
                }
                if (ruledBevelMode)
                {
                    if (TrimOffsetLine(flattenedbot, i, out startT, out endT, grid2, qgrid2))
                    {
                        flattenedbot[i].OffsetLine = new Line3d(flattenedbot[i].OffsetLine.Eval(startT), flattenedbot[i].OffsetLine.Eval(endT));
                        if (DEBUGGING) PlotLine(flattenedbot[i].OffsetLine.Start, flattenedbot[i].OffsetLine.End, Color.Red, 1);
                    }
                    else
                    {
                        flattenedbot[i].OffsetLine = null;
                    }
                }

            }

            // Start points for leading null lines on each path; both must exist or no offset path
            // can be built.
            Point3d currentPointTop = FindFirstValidPoint(splittedTop);
            Point3d currentPointBottom = FindFirstValidPoint(flattenedbot);

            if (currentPointTop == null || currentPointBottom == null)
            {
                throw new Exception("Somwthing is REALLY  WRONG!!!!!!!!!!!!!!!");
            }

            // After this call every node on both paths has a non-null offset line, which the
            // filtering and joining below rely on.
            HandleNullOffsetLines(splittedTop, flattenedbot, currentPointTop, currentPointBottom);

            List<Cutting5xNode> result2 = new List<Cutting5xNode>();

            CutNode last = null, lastbot = null;

            List<CutNode> trimmedTopLines = new List<CutNode>();
            List<CutNode> trimmedBotLines = new List<CutNode>();
            // Keeps the final node and any segment where the top or bottom line is at least 0.001
            // long; both lists are filtered with the same test so they stay aligned.
            for (int i = 0; i < splittedTop.Count; ++i)
            {
                if (i == splittedTop.Count - 1 || splittedTop[i].OffsetLine.Length >= 0.001 || flattenedbot[i].OffsetLine.Length >= 0.001)
                {
                    trimmedTopLines.Add(splittedTop[i]);
                    trimmedBotLines.Add(flattenedbot[i]);
                }
            }

            splittedTop = trimmedTopLines;
            flattenedbot = trimmedBotLines;

            // Chamfer mode keeps larger gaps at chamfer points open; the normal mode cuts
            // neighbouring lines at their crossing or meets them at one point.
            if (chamfer)
            {
                JoinLineEnds2(splittedTop);
                JoinLineEnds2(flattenedbot);
            }
            else
            {
                JoinLineEnds(splittedTop);
                JoinLineEnds(flattenedbot);
            }

            for (int i = 0; i < splittedTop.Count - 1; ++i)
            {
                CutNode pt = splittedTop[i];
                CutNode pb = flattenedbot[i];

                Cutting5xNode cutnode = new Cutting5xNode(pt.OffsetLine.Start, pt.OffsetLine.Start - pb.OffsetLine.Start, 0);
                cutnode.OriginalIndex = pt.OldOriginalIndex;
                result2.Add(cutnode);

                // Adds a node at the line's end when it is more than 0.001 from the next line's
                // start, such as an open chamfer gap; the segment before the final node skips this
                // because the closing node covers its end.
                if (i < splittedTop.Count - 2 && pt.OffsetLine.End.Distance(splittedTop[i + 1].OffsetLine.Start) > 0.001)
                {
                    cutnode = new Cutting5xNode(pt.OffsetLine.End, pt.OffsetLine.End - pb.OffsetLine.End, 0);
                    cutnode.OriginalIndex = pt.OldOriginalIndex;
                    result2.Add(cutnode);
                }

                last = pt;
                lastbot = pb;

            }

            // Closing node at the end of the last emitted line, labelled with the final node's
            // index.
            if (last != null && lastbot != null)
            {
                Cutting5xNode cutnode = new Cutting5xNode(last.OffsetLine.End, last.OffsetLine.End - lastbot.OffsetLine.End, 0);
                cutnode.OriginalIndex = splittedTop[splittedTop.Count - 1].OldOriginalIndex;
                result2.Add(cutnode);
            }

            // Undoes the one-tenth scaling of the cut vectors applied at the start.
            if (!called2Times)
            {
                foreach (Cutting5xNode cn in result2)
                {
                    cn.CutVector.Length *= 10;
                }
            }

            return result2;
        }

        /// <summary>
        /// Scans Z values and returns false as soon as the spread exceeds acc; the out parameter
        /// holds the largest Z seen, which is partial when false is returned. An empty list returns
        /// true with maxz at double.MinValue. Example: Z values 0, 0.3, 0.6 with acc 0.5 fail at
        /// the third node.
        /// </summary>
        private static bool IsInXyPlane(List<Cutting5xNode> pathin, double acc, out double maxz)
        {
            double minz = double.MaxValue;
            maxz = double.MinValue;
            foreach (var pt in pathin)
            {
                if (pt.pt.Z < minz)
                {
                    minz = pt.pt.Z;
                }
                if (pt.pt.Z > maxz)
                {
                    maxz = pt.pt.Z;
                }
                if (maxz - minz > acc)
                {
                    return false;
                }
            }

            return true;
        }
   
        /// <summary>
        /// Picks a normal per node: the best-aligned nearby triangle normal, replaced by
        /// BevAPI.GetBestNormal when that returns one, and the node's normalized cut vector when
        /// neither gives a result; each choice is drawn in magenta.
        /// </summary>
        private static List<Vector3d> TestFindNormals(List<CutNode> pts)
        {
            var grid = BevAPI.CollectTriangles(out Extents3d _, null, 20);
            List<Vector3d> normals = new List<Vector3d>();
            for (int i = 0; i < pts.Count; i++)
            {
                var normal2 = GetNormal(pts[i].pt, grid, pts[i].CutVector);

                var normn = BevAPI.GetBestNormal(BevAPI.Point3D(pts[i].pt), grid, new devDept.Geometry.Vector3D(pts[i].CutVector.x, pts[i].CutVector.y, pts[i].CutVector.z));

                if (normn != null)
                {
                    normal2 = new Vector3d(normn.X, normn.Y, normn.Z);
                    normal2.Normalize();
                }

                if (normal2 == null)
                {
                    normal2 = new Vector3d(pts[i].CutVector);
                    normal2.Normalize();
                }

                PlotLine(pts[i].pt, pts[i].pt - (normal2), Color.Magenta, 2);
                normals.Add(normal2);
            }

            return normals;
        }

        /// <summary>
        /// Among triangles collected within 0.1 of pt, returns the normal with the smallest angle
        /// to dir in either orientation; null when no triangle is found.
        /// </summary>
        private static Vector3d GetNormal(Point3d pt, GeometryGrid3d<Triangle3d> grid, Vector3d dir)
        {
            Vector3d res = null;
            dir.Normalize();
            double res2 = 0;

            foreach (var tri in grid.Collect(pt.x, pt.y, pt.z,.1))
            {
                var normal = tri.Normal;
                normal.Normalize();
                var ang = Math.Min(dir.Angle(normal), dir.Angle(-normal));
                if (res == null || ang < res2)
                {
                    res = normal;
                    res2 = ang;
                }
            }

            // A triangle normal's sign depends on its vertex order, so the result is flipped to
            // have a non-negative z.
            if (res != null && res.z < 0)
            {
                res = -res;
            }

            return res;
        }

        /// <summary>
        /// Distance between the bottom points, pt minus CutVector, of node idx and the next node; 0
        /// for the last node, which has no following segment.
        /// </summary>
        private static double BotDist(List<CutNode> nodes, int idx)
        {
            if (idx >= nodes.Count - 1)
            {
                return 0;
            }

            var pt11 = nodes[idx].pt - nodes[idx].CutVector;
            var pt12 = nodes[idx + 1].pt - nodes[idx + 1].CutVector;

            return pt11.Distance(pt12);
        }

        /// <summary>
        /// Same as BotDist for the points pt plus CutVector.
        /// </summary>
        private static double TopDist(List<CutNode> nodes, int idx)
        {
            if (idx >= nodes.Count - 1)
            {
                return 0;
            }

            var pt11 = nodes[idx].pt + nodes[idx].CutVector;
            var pt12 = nodes[idx + 1].pt + nodes[idx + 1].CutVector;

            return pt11.Distance(pt12);
        }

        /// <summary>
        /// Gives every null offset line a value. Leading nulls collapse to the given start point;
        /// an interior run of nulls is split into equal pieces of the straight line from the
        /// previous line's end to the next valid line's start; trailing nulls collapse to the last
        /// valid line's end. Top and bottom run identical loops.
        /// </summary>
        private static void HandleNullOffsetLines(List<CutNode> flattenedtop, List<CutNode> flattenedbot, Point3d currentPointTop, Point3d currentPointBottom)
        {
            for (int i = 0; i < flattenedtop.Count; ++i)
            {
                CutNode pt = flattenedtop[i];
                if (pt.OffsetLine != null)
                {
                    break;
                }

                pt.OffsetLine = new Line3d(currentPointTop, currentPointTop);
            }

            for (int i = 0; i < flattenedtop.Count; ++i)
            {
                CutNode pt = flattenedtop[i];

                if (pt.OffsetLine == null)
                {
                    int endidx = i;
                    for (int j = i; j < flattenedtop.Count; ++j)
                    {
                        if (flattenedtop[j].OffsetLine != null)
                        {
                            endidx = j;
                            break;
                        }
                    }

                    var nextP = flattenedtop[endidx];

                    if (nextP.OffsetLine != null)
                    {
                        Point3d p = nextP.OffsetLine.Start;

                        var line = new Line3d(currentPointTop, p);

                        int count = endidx - i;
                        // Example: nulls at 3 and 4 with a valid line at 5 give count 2, so node 3
                        // gets the bridge from 0 to 0.5 and node 4 from 0.5 to 1.
                        double len = 1.0 / count;
                        double st = 0;
                        for (int j = i; j < endidx; ++j)
                        {
                            flattenedtop[j].OffsetLine = new Line3d(line.Eval(st), line.Eval(st + len));
                            st += len;
                        }

                        // The next increment lands on endidx, whose non-null branch moves
                        // currentPointTop to that line's end.
                        i = endidx - 1;
                    }

                    else
                    {
                        // No later valid line exists, so endidx stayed at i and nextP is this null
                        // node; it collapses to the current point, as do the nodes after it.
                        pt.OffsetLine = new Line3d(currentPointTop, currentPointTop);
                    }
                }

                else
                {
                    // Tracks the end of the most recent valid line as the start of any following
                    // bridge.
                    currentPointTop = pt.OffsetLine.End;
                }
            }

            // Bottom path: the same two passes using currentPointBottom.
            for (int i = 0; i < flattenedbot.Count; ++i)
            {
                CutNode pt = flattenedbot[i];
                if (pt.OffsetLine != null)
                {
                    break;
                }

                pt.OffsetLine = new Line3d(currentPointBottom, currentPointBottom);
            }

            for (int i = 0; i < flattenedbot.Count; ++i)
            {
                CutNode pt = flattenedbot[i];

                if (pt.OffsetLine == null)
                {
                    int endidx = i;
                    for (int j = i; j < flattenedbot.Count; ++j)
                    {
                        if (flattenedbot[j].OffsetLine != null)
                        {
                            endidx = j;
                            break;
                        }
                    }

                    var nextP = flattenedbot[endidx];

                    if (nextP.OffsetLine != null)
                    {
                        Point3d p = nextP.OffsetLine.Start;

                        var line = new Line3d(currentPointBottom, p);

                        int count = endidx - i;
                        double len = 1.0 / count;
                        double st = 0;
                        for (int j = i; j < endidx; ++j)
                        {
                            flattenedbot[j].OffsetLine = new Line3d(line.Eval(st), line.Eval(st + len));
                            st += len;
                        }

                        i = endidx - 1;
                    }

                    else
                    {
                        pt.OffsetLine = new Line3d(currentPointBottom, currentPointBottom);
                    }
                }

                else
                {
                    currentPointBottom = pt.OffsetLine.End;
                }
            }
        }

        /// <summary>
        /// Grid of the path's own segments, each tagged with its start index and drawn in the
        /// viewport; the combined bounds are grown by 1.0 before the grid is built.
        /// </summary>
        private static GeometryGrid3d<LineCollision> GetLineGrid(List<CutNode> nodes)
        {
            List<LineCollision> cyls = new List<LineCollision>();
            DALVEREX.Genamo.Extents3d bb = new DALVEREX.Genamo.Extents3d();
            for (int i = 0; i < nodes.Count - 1; ++i)
            {
                var line = new Line3d(nodes[i].pt, nodes[i + 1].pt);
                bb.Append(line.Extents);
                cyls.Add(new LineCollision(line, i));
                PlotLine(line.Start, line.End, Color.LightSalmon, 1);
            }
            bb.Offset(1.0);
            GeometryGrid3d<LineCollision> res = new GeometryGrid3d<LineCollision>(bb, 50);
            foreach (var cyl in cyls)
            {
                res.Add(cyl);
            }
            return res;
        }

        /// <summary>
        /// Builds a CylCollision for each segment whose start node has an offset line, skipping the
        /// others. In debug mode each band is drawn, a point pick pauses the run, and the drawing
        /// is removed.
        /// </summary>
        private static GeometryGrid3d<CylCollision> GetCylGrid(List<CutNode> nodes)
        {
            List<CylCollision> cyls = new List<CylCollision>();
            DALVEREX.Genamo.Extents3d bb = new DALVEREX.Genamo.Extents3d();
            for (int i = 0; i < nodes.Count - 1; ++i)
            {
                if (nodes[i].OffsetLine == null)
                {
                    continue;
                }

                var coll = new CylCollision(nodes[i], nodes[i + 1], i);
                if (DEBUGGING)
                {
                    var ent = PlotQuad(coll.q, Color.FromArgb(30, Color.LightBlue));
                    BevAPI.GetPoint("BLA", null, null, GetPointAccept.None, true, "BLA");
                    BevAPI.Viewport.Remove(ent);
                }
                bb.Append(coll.Extents);
                cyls.Add(coll);
            }
            bb.Offset(1.0);
            GeometryGrid3d<CylCollision> res = new GeometryGrid3d<CylCollision>(bb, 50);
            foreach (var cyl in cyls)
            {
                res.Add(cyl);
            }
            return res;
        }

        /// <summary>
        /// Like GetCylGrid but with QuadCollision bands around the path points; they need no offset
        /// lines, so no segment is skipped.
        /// </summary>
        private static GeometryGrid3d<QuadCollision> GetQuadGrid(List<CutNode> nodes)
        {
            List<QuadCollision> cyls = new List<QuadCollision>();
            DALVEREX.Genamo.Extents3d bb = new DALVEREX.Genamo.Extents3d();
            for (int i = 0; i < nodes.Count - 1; ++i)
            {
                var coll = new QuadCollision(nodes[i], nodes[i + 1], i);
                if (DEBUGGING)
                {
                    var ent = PlotQuad(coll.q, Color.Orange);
                    BevAPI.GetPoint("BLA", null, null, GetPointAccept.None, true, "BLA");
                    BevAPI.Viewport.Remove(ent);
                }
                bb.Append(coll.Extents);
                cyls.Add(coll);
            }
            bb.Offset(1.0);
            GeometryGrid3d<QuadCollision> res = new GeometryGrid3d<QuadCollision>(bb, 50);
            foreach (var cyl in cyls)
            {
                res.Add(cyl);
            }
            return res;
        }
        /// <summary>
        /// Draws each edge of the box in the given color.
        /// </summary>
        private static void PlotBox(DALVEREX.Genamo.Extents3d bb, System.Drawing.Color color)
        {
            foreach (var edge in bb.Edges)
            {
                PlotLine(edge.Start, edge.End, color);
            }
        }

        /// <summary>
        /// Moves each offset line onto cuttingPlane: its start slides along the start node's cut
        /// vector and its end along the next node's. ptop receives copies whose points move by the
        /// start shift and which refer to the same offset line objects; the final copy uses the end
        /// shift and has no line. Throws when a projection line is parallel to the plane.
        /// </summary>
        private static void ProjectToCuttingPlane3(List<CutNode> pathtop, Plane3d cuttingPlane, List<CutNode> ptop)
        {
            for (int i = 0; i < pathtop.Count - 1; i++)
            {
                Line3d line3d = new Line3d(pathtop[i].OffsetLine.Start, pathtop[i].OffsetLine.Start - pathtop[i].CutVector);
                Point3d intersectP;
                if (!Intersect3d.PlaneLine(cuttingPlane, line3d, out intersectP))
                {
                    throw new Exception("Unable to project to the cutting plane (projection axis is parallel to cutting plane)!");
                }
                // The shift is kept as a vector so the same amount can move the node point in the
                // copy.
                var translation = intersectP - line3d.Start;

                line3d = new Line3d(pathtop[i].OffsetLine.End, pathtop[i].OffsetLine.End - pathtop[i + 1].CutVector);

                Point3d intersectP2;
                if (!Intersect3d.PlaneLine(cuttingPlane, line3d, out intersectP2))
                {
                    throw new Exception("Unable to project to the cutting plane (projection axis is parallel to cutting plane)!");
                }
                var translation2 = intersectP2 - line3d.Start;

                pathtop[i].OffsetLine.Start += translation;
                pathtop[i].OffsetLine.End += translation2;


                var cutnode = new CutNode(pathtop[i].OriginalIndex, pathtop[i].pt, pathtop[i].CutVector);
                cutnode.offset = pathtop[i].offset;
                cutnode.OffsetLine = pathtop[i].OffsetLine;
                cutnode.pt = cutnode.pt + translation;
                ptop.Add(cutnode);

                if (i == pathtop.Count - 2)
                {
                    cutnode = new CutNode(pathtop[i + 1].OriginalIndex, pathtop[i + 1].pt, pathtop[i + 1].CutVector);
                    cutnode.offset = pathtop[i + 1].offset;
                    cutnode.pt = cutnode.pt + translation2;
                    ptop.Add(cutnode);
                }

            }

        }
        /// <summary>
        /// Top and bottom variant. With planenormals, the start of segment i is projected onto the
        /// plane through node i with normal i and its end onto the plane through node i+1;
        /// otherwise cuttingPlane and a copy of it are used. ptop and pbot receive shifted copies
        /// of the nodes.
        /// </summary>
        private static void ProjectToCuttingPlane2(List<CutNode> pathtop, List<CutNode> pathbot, Plane3d cuttingPlane, List<CutNode> ptop, List<CutNode> pbot, List<Vector3d> planenormals = null)
        {
            Plane3d prevplane = null;
            if (cuttingPlane != null)
            {
                prevplane = new Plane3d(cuttingPlane.Origo, cuttingPlane.Normal);
            }

            for (int i = 0; i < pathtop.Count - 1; i++)
            {
                if (planenormals != null)
                {
                    cuttingPlane = new Plane3d(pathtop[i].pt, planenormals[i]);
                    prevplane = new Plane3d(pathtop[i + 1].pt, planenormals[i + 1]);
                }
                var origin1 = pathtop[i].OffsetLine.Start;
                var dir1 = pathtop[i].OffsetLine.Start - pathtop[i].CutVector;
                Line3d line3d = new Line3d(origin1, dir1);
                Point3d intersectP;
                if (!Intersect3d.PlaneLine(cuttingPlane, line3d, out intersectP))
                {
                    throw new Exception("Unable to project to the cutting plane (projection axis is parallel to cutting plane)!");
                }
                var translation = intersectP - line3d.Start;

                var origin2 = pathtop[i].OffsetLine.End;
                var dir2 = pathtop[i].OffsetLine.End - pathtop[i + 1].CutVector;
                line3d = new Line3d(origin2, dir2);

                Point3d intersectP2;
                if (!Intersect3d.PlaneLine(prevplane, line3d, out intersectP2))
                {
                    throw new Exception("Unable to project to the cutting plane (projection axis is parallel to cutting plane)!");
                }
                var translation2 = intersectP2 - line3d.Start;

                pathtop[i].OffsetLine.Start += translation;
                pathtop[i].OffsetLine.End += translation2;

                // Bottom lines reuse the top shifts instead of their own projection, so the vector
                // between matching top and bottom points is unchanged.
                pathbot[i].OffsetLine.Start += translation;
                pathbot[i].OffsetLine.End += translation2;

                var cutnode = new CutNode(pathtop[i].OriginalIndex, pathtop[i].pt, pathtop[i].CutVector);
                cutnode.offset = pathtop[i].offset;
                cutnode.OffsetLine = pathtop[i].OffsetLine;

                var cutnode2 = new CutNode(pathbot[i].OriginalIndex, pathbot[i].pt, pathbot[i].CutVector);
                cutnode2.offset = pathbot[i].offset;
                cutnode2.OffsetLine = pathbot[i].OffsetLine;

                // Copies move by the start shift; only the final copy, added below, uses the end
                // shift.
                cutnode.pt = cutnode.pt + translation;
                cutnode2.pt = cutnode2.pt + translation;


                ptop.Add(cutnode);
                pbot.Add(cutnode2);

                if (i == pathtop.Count - 2)
                {
                    cutnode = new CutNode(pathtop[i + 1].OriginalIndex, pathtop[i + 1].pt, pathtop[i + 1].CutVector);
                    cutnode.offset = pathtop[i + 1].offset;
                    cutnode2 = new CutNode(pathbot[i + 1].OriginalIndex, pathbot[i + 1].pt, pathbot[i + 1].CutVector);
                    cutnode2.offset = pathbot[i + 1].offset;
                    cutnode.pt = cutnode.pt + translation2;
                    cutnode2.pt = cutnode2.pt + translation2;
                    ptop.Add(cutnode);
                    pbot.Add(cutnode2);
                }

            }

        }

        /// <summary>
        /// One cone per segment with the absolute offsets as end radii; segments shorter than 1e-9
        /// are skipped, so repeated points produce no cone.
        /// </summary>
        private static GeometryGrid3d<ConeCollision> GetConeGrid(List<CutNode> nodes)
        {
            List<ConeCollision> cyls = new List<ConeCollision>();
            DALVEREX.Genamo.Extents3d bb = new DALVEREX.Genamo.Extents3d();
            for (int i = 0; i < nodes.Count - 1; ++i)
            {
                if (nodes[i].pt.Distance(nodes[i + 1].pt) < 1e-9)
                {
                    continue;
                }
                var cone = new ConeCollision(nodes[i].pt, nodes[i + 1].pt, Math.Abs(nodes[i].offset), Math.Abs(nodes[i + 1].offset));
                bb.Append(cone.Extents);
                cyls.Add(cone);
            }
            GeometryGrid3d<ConeCollision> res = new GeometryGrid3d<ConeCollision>(bb, 50);
            foreach (var cyl in cyls)
            {
                res.Add(cyl);
            }
            return res;
        }

        /// <summary>
        /// Splits the offset line wherever it crosses another segment's CylCollision band, checks
        /// each piece against the QuadCollision grid and keeps the longest valid one. Example:
        /// crossings at 0.3 and 0.7 give pieces [0, 0.3], [0.3, 0.7] and [0.7, 1]; if the outer two
        /// are valid they tie at 0.3 and the first wins because the comparison is strict. Returns
        /// false for a null line or when no piece is valid.
        /// </summary>
        private static bool TrimOffsetLine(List<CutNode> nodes, int idx, out double startT, out double endT, GeometryGrid3d<CylCollision> grid, GeometryGrid3d<QuadCollision> qgrid)
        {
            startT = 0;
            endT = 1;

            var ol = nodes[idx].OffsetLine;

            if (ol == null)
            {
                return false;
            }

            List<double> checkPoints = new List<double>();

            checkPoints.Add(0);
            checkPoints.Add(1);

            var bb = ol.Extents;

            foreach (var c in grid.Collect(bb))
            {
                // The band of the line's own segment contains the line itself, so it is skipped.
                if (c.idx == idx)
                {
                    continue;
                }

                Point3d pt;
                if (Intersect3d.QuadSegment3(c.q, ol, out pt))
                {
                    checkPoints.Add(ol.Param(pt));
                    if (DEBUGGING) PlotPoint(pt, Color.Blue, 10);
                }
            }

            // Sorting and merging parameters within 1e-6 leaves ordered, distinct piece
            // boundaries, always including 0 and 1.
            checkPoints.Sort();
            checkPoints = Calc.Unique(checkPoints, 1e-06);

            bool foundInterval = false;
            double maxSize = 0;

            for (int i = 0; i < checkPoints.Count - 1; ++i)
            {
                double start = checkPoints[i];
                double end = checkPoints[i + 1];
                var valid = IsValid(ol, start, end, Math.Abs(nodes[idx].offset), Math.Abs(nodes[idx + 1].offset), qgrid, idx);

                if (valid)
                {
                    var size = end - start;
                    if (size > maxSize)
                    {
                        maxSize = size;
                        startT = start;
                        endT = end;
                        foundInterval = true;
                    }
                }

            }
            return foundInterval;
        }

        /// <summary>
        /// Returns l as given; when l crosses q, the crossing is plotted in red.
        /// </summary>
        private static Line3d TrimToQuad(Line3d l, Quad3d q)
        {
            Point3d pt;
            if (!Intersect3d.QuadSegment2(q, l, out pt))
            {
                return l;
            }

            PlotPoint(pt, Color.Red, 10);
            return l;
        }
        /// <summary>
        /// Cone-grid variant used by OffsetTEST: boundaries come from ray hits against each cone,
        /// and the first piece whose midpoint lies outside every cone is returned rather than the
        /// longest.
        /// </summary>
        private static bool TrimOffsetLine(List<CutNode> nodes, int idx, out double startT, out double endT, GeometryGrid3d<ConeCollision> grid)
        {
            startT = 0;
            endT = 1;

            var ol = nodes[idx].OffsetLine;

            if (ol == null)
            {
                return false;
            }

            // A reversed copy finds hits from the far end; a hit at parameter s on the reversed
            // line lies at 1 - s on the original.
            Line3d rev = new Line3d(ol);
            rev.Reverse();

            List<double> checkPoints = new List<double>();

            checkPoints.Add(0);
            checkPoints.Add(1);

            var bb = ol.Extents;

            foreach (var c in grid.Collect(bb))
            {
                // Radii are reduced by 1e-6 so a line lying exactly on a cone surface gives no
                // hits; only hits strictly inside (0, 1) become boundaries.
                var res = Intersect3d.RayCappedCone(ol, c.l.Start, c.l.End, c.r1 - 1e-06, c.r2 - 1e-06);
                if (res > 0 && res < 1)
                {
                    checkPoints.Add(res);
                }

                res = Intersect3d.RayCappedCone(rev, c.l.Start, c.l.End, c.r1 - 1e-06, c.r2 - 1e-06);
                if (res > 0 && res < 1)
                {
                    res = 1 - res;
                    checkPoints.Add(res);
                }
            }

            checkPoints.Sort();
            checkPoints = Calc.Unique(checkPoints, 1e-06);

            for (int i = 0; i < checkPoints.Count - 1; ++i)
            {
                double start = checkPoints[i];
                double end = checkPoints[i + 1];
                var mid = (start + end) * 0.5;
                var valid = IsValid(ol.Eval(mid), nodes, grid);

                if (valid)
                {
                    startT = start;
                    endT = end;
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Tests the piece [par1, par2] of l against the path bands of every other segment: the
        /// piece midpoint must not come closer than the radius interpolated there minus 0.001.
        /// Distances of -1 or below are not counted. Example: r1 2, r2 4 and piece [0.5, 1] give
        /// midpoint 0.75 and radius 3.5.
        /// </summary>
        private static bool IsValid(Line3d l, double par1, double par2, double r1, double r2, GeometryGrid3d<QuadCollision> grid, int idx)
        {
            var bb = new DALVEREX.Genamo.Extents3d();

            var r11 = Calc.Interpolate(r1, r2, par1);
            var r22 = Calc.Interpolate(r1, r2, par2);

            var res = Math.Max(r11, r22);

            // The search box covers the whole line, not just the piece, grown by the larger radius
            // at the piece ends.
            bb.Append(l.Extents);
            bb.Offset(res);

            foreach (var q in grid.Collect(bb))
            {
                if (q.idx == idx)
                {
                    continue;
                }

                var mid = (par1 + par2) * 0.5;
                var pt = l.Eval(mid);
                var r = Calc.Interpolate(r1, r2, mid);

                var d = q.q.DistanceSpecial(pt);

                if (d > -1 && d < r - 0.001)
                {
                    if (DEBUGGING)
                    {
                        PlotLine(pt, q.q.ClosetPoint(pt), Color.Yellow, 1);
                        PlotLine(l.Eval(par1), l.Eval(par2), Color.Orange, 4);
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Segment-grid variant: checks the piece midpoint with the interpolated radius and the two
        /// piece ends with r1 and r2 as given, each against the closest point on every other
        /// segment.
        /// </summary>
        private static bool IsValid(Line3d l, double par1, double par2, double r1, double r2, GeometryGrid3d<LineCollision> grid, int idx)
        {
            var bb = new DALVEREX.Genamo.Extents3d();

            var r11 = Calc.Interpolate(r1, r2, par1);
            var r22 = Calc.Interpolate(r1, r2, par2);

            var res = Math.Max(r11, r22);

            bb.Append(l.Extents);
            bb.Offset(res);

            foreach (var q in grid.Collect(bb))
            {
                if (q.idx == idx)
                {
                    continue;
                }

                Point3d pt, pt2;

                var mid = (par1 + par2) * 0.5;
                pt = l.Eval(mid);
                pt2 = q.l.ClosestPoint(pt);

                var r = Calc.Interpolate(r1, r2, mid);

                if (pt.Distance(pt2) < r - 0.001)
                {
                    return false;
                }

                pt = l.Eval(par1);
                pt2 = q.l.ClosestPoint(pt);
                if (pt.Distance(pt2) < r1 - 0.001)
                {
                    return false;
                }

                pt = l.Eval(par2);
                pt2 = q.l.ClosestPoint(pt);
                if (pt.Distance(pt2) < r2 - 0.001)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when pt stays at least off minus 0.0001 from the axis line of every other segment's
        /// band found near it.
        /// </summary>
        private static bool IsValid(Point3d pt, double off, GeometryGrid3d<CylCollision> grid, int idx)
        {
            var bb = new DALVEREX.Genamo.Extents3d(pt, off);

            foreach (var c in grid.Collect(bb))
            {
                if (c.idx == idx)
                {
                    continue;
                }

                var closestP = c.l.ClosestPoint(pt);
                if (pt.Distance(closestP) < off - 0.0001)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A point is inside a cone when it is nearer the axis than the radius interpolated at the
        /// closest axis point, less 0.0001; only cones whose extents contain pt are examined.
        /// </summary>
        private static bool IsValid(Point3d pt, List<CutNode> nodes, GeometryGrid3d<ConeCollision> grid)
        {
            var bb = new DALVEREX.Genamo.Extents3d(pt, pt);

            foreach (var c in grid.Collect(bb))
            {
                Line3d l = c.l;
                Point3d closestP = l.ClosestPoint(pt);
                double param = l.Param(closestP);
                double radius = Calc.Interpolate(Math.Abs(c.r1), Math.Abs(c.r2), param);
                radius -= 0.0001;

                if (pt.Distance(closestP) < radius)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Plots where l enters each segment's rounded cone, then returns true when l passes within
        /// r of some node's tool line, with r that node's absolute offset less 0.0001. The tool
        /// line is first extended by 4r beyond each end. Example: r about 1 and a cut vector 10
        /// long give factor 0.4, so the line runs from parameter -0.4 to 1.4.
        /// </summary>
        private static bool TrimOrig(Line3d l, List<CutNode> pl)
        {
            for (int i = 0; i < pl.Count - 1; ++i)
            {
                var res = Intersect3d.LineRoundedCone(l, pl[i].pt, pl[i + 1].pt, Math.Abs(pl[i].offset) - 1e-09, Math.Abs(pl[i + 1].offset) - 1e-09);
                if (res > 0 && res < 1)
                {
                    PlotPoint(l.Eval(res), Color.Blue, 10);
                }
            }

            for (int i = 0; i < pl.Count; ++i)
            {
                double r = Math.Abs(pl[i].offset) - 0.0001;
                var l2 = new Line3d(pl[i].pt, pl[i].pt + pl[i].CutVector);
                var factor = Math.Abs(r) * 4 / l2.Length;

                l2 = new Line3d(l2.Eval(-factor), l2.Eval(1 + factor));

                double res = Distance3d.LineSegment(l, l2);

                if (res < r)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a point entity of size lw to the viewport and returns it so callers can remove it.
        /// </summary>
        private static Entity PlotPoint(Point3d pt, Color c, float lw)
        {
            var point = new devDept.Eyeshot.Entities.Point(pt.x, pt.y, pt.z, lw);
            return BevAPI.Viewport.Add(point, c, false);
        }

        /// <summary>
        /// Draws a quad as a surface lofted between edges q[0]–q[3] and q[1]–q[2]; the entity is
        /// returned so callers can remove it.
        /// </summary>
        private static Entity PlotQuad(Quad3d q1, System.Drawing.Color color)
        {
            List<ICurve> iisolated = new List<ICurve>();

            iisolated.Add(new devDept.Eyeshot.Entities.Line(BevAPI.Point3D(q1[0]), BevAPI.Point3D(q1[3])));
            iisolated.Add(new devDept.Eyeshot.Entities.Line(BevAPI.Point3D(q1[1]), BevAPI.Point3D(q1[2])));

            return BevAPI.Viewport.Add(Surface.Loft(iisolated, 1)[0], color, false);
        }

        /// <summary>
        /// Min, max and mean cut vector length over result; for an empty list min and max keep
        /// their start values and avg becomes 0/0, which is NaN for doubles.
        /// </summary>
        private static void GetMinMaxAvgCV(List<Cutting5xNode> result, out double min, out double max, out double avg)
        {
            min = double.MaxValue;
            max = double.MinValue;
            avg = 0;
            foreach (var v in result)
            {
                var len = v.CutVector.Length;
                if (len < min)
                {
                    min = len;
                }

                if (len > max)
                {
                    max = len;
                }

                avg += len;
            }
            avg /= result.Count;
        }

        /// <summary>
        /// The line weight method is set to byEntity so the entity's own weight lw is used.
        /// </summary>
        private static Entity PlotLine(Point3d pt1, Point3d pt2, Color c, float lw = 1f)
        {
            var line = new devDept.Eyeshot.Entities.Line(pt1.x, pt1.y, pt1.z, pt2.x, pt2.y, pt2.z);
            line.LineWeightMethod = colorMethodType.byEntity;
            line.LineWeight = lw;

            return BevAPI.Viewport.Add(line, c, false);
        }

        /// <summary>
        /// Polyline length through the node points; the first step adds the zero distance from
        /// lines[0] to itself. An empty list throws from the indexer.
        /// </summary>
        private static double Length(List<Cutting5xNode> lines)
        {
            double len = 0;
            Point3d pp = lines[0].pt;
            foreach (var v in lines)
            {
                len += pp.Distance(v.pt);
                pp = v.pt;
            }

            return len;
        }

        private static double Length(List<CutNode> pl)
        {
            double len = 0;
            Point3d pp = pl[0].pt;
            for (int i = 1; i < pl.Count; ++i)
            {
                len += pp.Distance(pl[i].pt);
                pp = pl[i].pt;
            }

            return len;
        }

        /// <summary>
        /// Writes dist into the offset of every input node, changing the caller's nodes, then runs
        /// the main Offset with chamfer and off2d off.
        /// </summary>
        internal static List<Cutting5xNode> Offset(List<Cutting5xNode> pathin, double dist, bool ruledBevelMode = false, bool useold = false)
        {
            foreach (Cutting5xNode cn in pathin)
            {
                cn.offset = dist;
            }

            return Offset(pathin, false, ruledBevelMode, false, useold);
        }

        /// <summary>
        /// Returns, in degrees, the angle to the Z axis of the top-minus-bottom node vector and of
        /// the vector between the two offset line starts, to compare tilt before and after
        /// offsetting.
        /// </summary>
        private static System.Tuple<double, double> DebugTiltAngle(List<CutNode> flattenedtop, List<CutNode> flattenedbot, int index)
        {
            var tangb = (flattenedtop[index].pt - flattenedbot[index].pt).Angle(Vector3d.ZAxis) * Calc.RadToDeg;
            var angt = (flattenedtop[index].OffsetLine.Start - flattenedbot[index].OffsetLine.Start).Angle(Vector3d.ZAxis) * Calc.RadToDeg;

            return new System.Tuple<double, double>(tangb, angt);
        }

        /// <summary>
        /// Each bottom offset line is the top line shifted down, its start by node i's cut vector
        /// and its end by node i+1's; the last bottom node gets no line.
        /// </summary>
        private static void ComputeBottomOffset(List<CutNode> flattenedtop, List<CutNode> flattenedbot)
        {
            for (int i = 1; i < flattenedtop.Count; ++i)
            {
                flattenedbot[i - 1].OffsetLine = new Line3d(flattenedtop[i - 1].OffsetLine.Start - flattenedtop[i - 1].CutVector, flattenedtop[i - 1].OffsetLine.End - flattenedtop[i].CutVector);
            }
        }

        /// <summary>
        /// Start of the first non-null offset line, or null when every line is null.
        /// </summary>
        private static Point3d FindFirstValidPoint(List<CutNode> path)
        {
            foreach (var node in path)
            {
                if (node.OffsetLine != null)
                {
                    return node.OffsetLine.Start;
                }
            }

            return null;
        }

        /// <summary>
        /// Parallel path one cut vector below: each node is copied with pt minus CutVector and
        /// keeps its cut vector, offset and OriginalIndex.
        /// </summary>
        private static List<CutNode> CreateBottomPath(List<CutNode> flattenedtop)
        {
            List<CutNode> flattenedbot = new List<CutNode>();

            foreach (var v in flattenedtop)
            {
                CutNode nn = new CutNode(v.OriginalIndex, v);
                nn.pt = nn.pt - nn.CutVector;
                flattenedbot.Add(nn);
            }

            return flattenedbot;
        }

        /// <summary>
        /// Fits a plane through three path points: the first, the one farthest from it, and the one
        /// farthest from the line through those two. A collinear path gets a horizontal plane only
        /// when its end points share z. The plane is rejected if any cut vector is more than 89
        /// degrees from the normal, oriented towards the first cut vector, or any point is more
        /// than maxPointDist away.
        /// </summary>
        public static Plane3d FindCuttingPlane(List<CutNode> pathin, double maxPointDist)
        {
            if (pathin.Count < 2)
            {
                return null;
            }

            Point3d start = pathin[0].pt;
            Point3d end = null;
            Point3d third = null;

            for (int i = 1; i < pathin.Count; ++i)
            {
                // Only a strictly farther point replaces end, so ties keep the earlier point.
                if (end == null || start.Distance(end) < start.Distance(pathin[i].pt))
                {
                    end = pathin[i].pt;
                }
            }

            // Every point coincides with the first, so no plane is defined.
            if (start.Distance(end) < 1e-06)
            {
                return null;
            }

            double max = 0;
            Line3d thirdLine = new Line3d(start, end);

            for (int i = 1; i < pathin.Count; ++i)
            {
                double dist = thirdLine.DistanceInfinite(pathin[i].pt);

                if (third == null || dist > max)
                {
                    third = pathin[i].pt;
                    max = dist;
                }
            }

            Plane3d plane;
            if (max < 1e-06)
            {
                if (Calc.Equals(thirdLine.Start.z, thirdLine.End.z))
                {
                    plane = new Plane3d(thirdLine.Start, Vector3d.ZAxis);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                Triangle3d tri = new Triangle3d(start, end, third);
                plane = tri.Plane;

                if (plane == null)
                {
                    return null;
                }
            }

            var n = plane.Normal;

            // Only the local n is flipped for the angle test; the returned plane keeps its own
            // normal.
            if (n.Dot(pathin[0].CutVector) < 0)
            {
                n = -n;
            }

            foreach (var v in pathin)
            {
                if (v.CutVector.Angle(n) > 1.5533430342749532)
                {
                    return null;
                }

                Point3d pt = plane.ClosestPoint(v.pt);
                if (pt != null && pt.Distance(v.pt) > maxPointDist)
                {
                    return null;
                }

            }

            return plane;
        }

        /// <summary>
        /// Same fit for input nodes, with a stricter limit of 70 degrees between each cut vector
        /// and the normal.
        /// </summary>
        public static Plane3d FindCuttingPlane(List<Cutting5xNode> pathin, double maxPointDist)
        {
            if (pathin.Count < 2)
            {
                return null;
            }

            Point3d start = pathin[0].pt;
            Point3d end = null;
            Point3d third = null;

            for (int i = 1; i < pathin.Count; ++i)
            {
                if (end == null || start.Distance(end) < start.Distance(pathin[i].pt))
                {
                    end = pathin[i].pt;
                }
            }

            if (start.Distance(end) < 1e-06)
            {
                return null;
            }

            double max = 0;
            Line3d thirdLine = new Line3d(start, end);

            for (int i = 1; i < pathin.Count; ++i)
            {
                double dist = thirdLine.DistanceInfinite(pathin[i].pt);

                if (third == null || dist > max)
                {
                    third = pathin[i].pt;
                    max = dist;
                }
            }


            Plane3d plane;
            if (max < 1e-06)
            {
                if (Calc.Equals(thirdLine.Start.z, thirdLine.End.z))
                {
                    plane = new Plane3d(thirdLine.Start, Vector3d.ZAxis);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                Triangle3d tri = new Triangle3d(start, end, third);
                plane = tri.Plane;

                if (plane == null)
                {
                    return null;
                }
            }

            var n = plane.Normal;

            if (n.Dot(pathin[0].CutVector) < 0)
            {
                n = -n;
            }

            foreach (var v in pathin)
            {
                if (v.CutVector.Angle(n) > 1.2217304763960306)
                {
                    return null;
                }

                Point3d pt = plane.ClosestPoint(v.pt);
                if (pt != null && pt.Distance(v.pt) > maxPointDist)
                {
                    return null;
                }

            }

            return plane;
        }

        /// <summary>
        /// Same joining steps as JoinLineEnds.
        /// </summary>
        private static void JoinLineEndsOriginal(List<CutNode> flattened)
        {
            CutNode prev = flattened[0];
            Point3d p;

            for (int i = 1; i < flattened.Count; ++i)
            {
                var cur = flattened[i];

                if (cur.OffsetLine == null)
                {
                    continue;
                }

                if (Intersect3d.SegmentSegment(prev.OffsetLine, cur.OffsetLine, out p, 1e-06))
                {
                    prev.OffsetLine.End = new Point3d(p);
                    cur.OffsetLine.Start = p;
                    prev = cur;
                }
                else
                {
                    var mid = new Line3d(prev.OffsetLine.End, cur.OffsetLine.Start).MidPoint;

                    if (!IsInnerCorner(flattened, i, flattened[i].offset))
                    {
                        prev.OffsetLine.ClosestParams(cur.OffsetLine, out double p1, out double p2);
                        var connect = new Line3d(prev.OffsetLine.Eval(p1), cur.OffsetLine.Eval(p2));

                        if (p1 > 1.0001 && p2 < -.0001)

                        {
                            mid = connect.MidPoint;
                        }
                    }

                    prev.OffsetLine.End = new Point3d(mid);
                    cur.OffsetLine.Start = mid;

                    prev = cur;
                }

            }

        }

        /// <summary>
        /// Makes consecutive offset lines meet. Lines that intersect within 1e-6 are both cut to
        /// the crossing; otherwise both ends move to the midpoint of the gap, except at non-inner
        /// corners where the extended lines come closest beyond the previous end and before the
        /// next start, in which case they meet at the midpoint of that closest connection. Null
        /// lines are passed over; the first line must not be null.
        /// </summary>
        private static void JoinLineEnds(List<CutNode> flattened)
        {
            CutNode prev = flattened[0];
            Point3d p;

            for (int i = 1; i < flattened.Count; ++i)
            {
                var cur = flattened[i];

                if (cur.OffsetLine == null)
                {
                    continue;
                }

                if (Intersect3d.SegmentSegment(prev.OffsetLine, cur.OffsetLine, out p, 1e-06))
                {
                    prev.OffsetLine.End = new Point3d(p);
                    cur.OffsetLine.Start = p;
                    prev = cur;
                }
                else
                {
                    var mid = new Line3d(prev.OffsetLine.End, cur.OffsetLine.Start).MidPoint;

                    if (!IsInnerCorner(flattened, i, flattened[i].offset))
                    {
                        prev.OffsetLine.ClosestParams(cur.OffsetLine, out double p1, out double p2);
                        var connect = new Line3d(prev.OffsetLine.Eval(p1), cur.OffsetLine.Eval(p2));

                        // Example: p1 1.2 and p2 -0.3 take the connector's midpoint, extending
                        // both lines to a corner; p1 0.8 keeps the gap midpoint.
                        if (p1 > 1.0001 && p2 < -.0001)

                        {
                            mid = connect.MidPoint;
                        }
                    }

                    prev.OffsetLine.End = new Point3d(mid);
                    cur.OffsetLine.Start = mid;

                    prev = cur;
                }

            }

        }

        /// <summary>
        /// Chamfer-mode join: closes a gap at its midpoint when it is at most 0.01 or the next node
        /// is not a chamfer point; larger gaps at chamfer points stay open and later produce an
        /// extra output node.
        /// </summary>
        private static void JoinLineEnds2(List<CutNode> flattened)
        {
            CutNode prev = flattened[0];
            for (int i = 1; i < flattened.Count; ++i)
            {
                var cur = flattened[i];

                if (cur.OffsetLine == null)
                {
                    continue;
                }

                var mid = new Line3d(prev.OffsetLine.End, cur.OffsetLine.Start).MidPoint;

                if (prev.OffsetLine.End.Distance(cur.OffsetLine.Start) <= 0.01 || !cur.chamferpos)
                {
                    prev.OffsetLine.End = new Point3d(mid);
                    cur.OffsetLine.Start = mid;
                }

                prev = cur;
            }
        }

        /// <summary>
        /// Grid of path segments tagged by their start node's OriginalIndex. A segment is left out
        /// when stored segments already lie within 0.05 of its start, end and midpoint, so a path
        /// that retraces itself stores such a stretch once.
        /// </summary>
        private static GeometryGrid3d<CutLine> GetLineLUT(List<CutNode> flattened, bool off2d)
        {
            DALVEREX.Genamo.Extents3d bb = new DALVEREX.Genamo.Extents3d();

            foreach (CutNode node in flattened)
            {
                bb.Append(node.pt);
            }

            GeometryGrid3d<CutLine> res = new GeometryGrid3d<CutLine>(bb, 50);

            for (int i = 0; i < flattened.Count - 1; ++i)
            {
                var p1 = flattened[i].pt;
                var p2 = flattened[i + 1].pt;

                Line3d l = new Line3d(p1, p2);

                DALVEREX.Genamo.Extents3d tb = new DALVEREX.Genamo.Extents3d();
                tb.Append(p1);
                tb.Append(p2);
                tb.Offset(.1);
                // The search box is grown by 0.1, enough to reach stored segments within the 0.05
                // test distance.
                var others = res.Collect(tb);
                bool p1Found = false, p2Found = false, midptFound = false;
                foreach (var cl2 in others)
                {
                    if (!p1Found)
                    {
                        if (cl2.Distance(p1) < .05) p1Found = true;
                    }
                    if (!p2Found)
                    {
                        if (cl2.Distance(p2) < .05) p2Found = true;
                    }
                    if (!midptFound)
                    {
                        if (cl2.Distance(l.MidPoint) < 0.05)
                        {
                            midptFound = true;
                        }
                    }
                    if (p1Found && p2Found && midptFound)
                    {
                        break;
                    }
                }

                if (!(p1Found && p2Found && midptFound))
                {
                    CutLine cl = new CutLine(flattened[i].OriginalIndex, p1, p2);
                    res.Add(cl);
                }
            }

            return res;
        }

        /// <summary>
        /// Moves both paths' offset lines onto the plane in place, using the top line's shifts for
        /// the bottom as well; the projection of ProjectToCuttingPlane2 without copies or per-node
        /// planes.
        /// </summary>
        private static List<Line3d> ProjectToCuttingPlane(List<CutNode> pathtop, List<CutNode> pathbot, Plane3d cuttingPlane)
        {
            List<Line3d> btm = new List<Line3d>();
            for (int i = 0; i < pathtop.Count - 1; i++)
            {
                Line3d line3d = new Line3d(pathtop[i].OffsetLine.Start, pathtop[i].OffsetLine.Start - pathtop[i].CutVector);
                Point3d intersectP;
                if (!Intersect3d.PlaneLine(cuttingPlane, line3d, out intersectP))
                {
                    throw new Exception("Unable to project to the cutting plane (projection axis is parallel to cutting plane)!");
                }
                var translation = intersectP - line3d.Start;

                line3d = new Line3d(pathtop[i].OffsetLine.End, pathtop[i].OffsetLine.End - pathtop[i + 1].CutVector);

                Point3d intersectP2;
                if (!Intersect3d.PlaneLine(cuttingPlane, line3d, out intersectP2))
                {
                    throw new Exception("Unable to project to the cutting plane (projection axis is parallel to cutting plane)!");
                }
                var translation2 = intersectP2 - line3d.Start;


                pathtop[i].OffsetLine.Start += translation;
                pathtop[i].OffsetLine.End += translation2;

                pathbot[i].OffsetLine.Start += translation;
                pathbot[i].OffsetLine.End += translation2;
            }

            return btm;

        }

        /// <summary>
        /// Finds the parameter range of offset line i where the tool line keeps signedDist from
        /// path segments with other indexes. Clear ends give the full range. With one clear end, a
        /// halving search from that end finds how far clearance reaches; with neither, the first
        /// clear sample from 0.05 in steps of 0.1 is grown both ways. Returns false when no width
        /// remains.
        /// </summary>
        private static bool GetCuttableRange(System.IO.StreamWriter sw, List<CutNode> path, GeometryGrid3d<CutLine> linlut, int i, double signedDist, out double startT, out double endT, bool debug)
        {
            bool startIsValid = false;
            bool endIsValid = false;
            startT = 0.0;
            endT = 1.0;

            {
                Line3d start = GetOffsettedTool(path, i, 0.0);
                Line3d end = GetOffsettedTool(path, i, 1.0);

                if (!ToolHitsLine(linlut, start, path[i].OriginalIndex, signedDist, debug))
                {
                    startT = 0.0;
                    startIsValid = true;
                }
                if (!ToolHitsLine(linlut, end, path[i].OriginalIndex, signedDist, debug))
                {
                    endT = 1.0;
                    endIsValid = true;
                }
            }

            if (startIsValid && endIsValid)
            {
                return true;
            }

            // paramTol turns the absolute refinement tolerance into a parameter step on this line;
            // lines shorter than 1e-6 use 1e-6 directly.
            double len = path[i].OffsetLine.Length;
            double paramTol;
            if (len < 1e-06)
            {
                paramTol = 1e-06;
            }
            else
            {
                paramTol = refinementTolerance / len;
            }
            if (!startIsValid && endIsValid)
            {
                double outerB = 1.0;

                // The search starts at the clear end 1.0 and steps towards 0; outerB ends at the
                // last clear position it reached.
                FindValidPosition(path, linlut, i, signedDist, -0.5, 1.0, 0, paramTol, ref outerB, debug);
                startT = outerB;

                return startT != endT;
            }
            else if (startIsValid && !endIsValid)
            {
                double outerA = 0.0;
                FindValidPosition(path, linlut, i, signedDist, 0.5, 0.0, 0, paramTol, ref outerA, debug);
                endT = outerA;

                return endT != startT;
            }
            //If neither is valid
            for (double sp = 0.05; sp < 0.95; sp += 0.1)
            {
                Line3d start = GetOffsettedTool(path, i, sp);
                if (!ToolHitsLine(linlut, start, path[i].OriginalIndex, signedDist, debug))
                {

                    double outerA = sp;
                    double outerB = sp;
                    // Both searches start at the clear sample: one steps towards 0 by sp, the
                    // other towards 1 by 1 - sp.
                    FindValidPosition(path, linlut, i, signedDist, -sp, sp, 0, paramTol, ref outerA, debug);
                    FindValidPosition(path, linlut, i, signedDist, (1 - sp), sp, 0, paramTol, ref outerB, debug);

                    startT = outerA;
                    endT = outerB;

                    return endT != startT;
                }
            }

            return false;
        }
        /// <summary>
        /// Same search with the radius interpolated between node i's offset and node i+1's at each
        /// tested parameter.
        /// </summary>
        private static bool GetCuttableRange(List<CutNode> path, GeometryGrid3d<CutLine> linlut, int i, out double startT, out double endT, bool debug)
        {
            bool startIsValid = false;
            bool endIsValid = false;
            startT = 0.0;
            endT = 1.0;

            {
                Line3d start = GetOffsettedTool(path, i, 0.0);
                Line3d end = GetOffsettedTool(path, i, 1.0);

                var t1 = path[i].offset;
                var t2 = path[i + 1].offset;

                if (!ToolHitsLine(linlut, start, path[i].OriginalIndex, t1, debug))
                {
                    startT = 0.0;
                    startIsValid = true;
                }
                if (!ToolHitsLine(linlut, end, path[i].OriginalIndex, t2, debug))
                {
                    endT = 1.0;
                    endIsValid = true;
                }
            }

            if (startIsValid && endIsValid)
            {
                return true;
            }

            double len = path[i].OffsetLine.Length;
            double paramTol;
            if (len < 1e-06)
            {
                paramTol = 1e-06;
            }
            else
            {
                paramTol = refinementTolerance / len;
            }

            var dist1 = path[i].offset;
            var dist2 = path[i + 1].offset;

            if (!startIsValid && endIsValid)
            {
                double outerB = 1.0;

                FindValidPosition(path, linlut, i, dist1, dist2, -0.5, 1.0, 0, paramTol, ref outerB, debug);
                startT = outerB;

                return startT != endT;
            }
            else if (startIsValid && !endIsValid)
            {
                double outerA = 0.0;
                FindValidPosition(path, linlut, i, dist1, dist2, 0.5, 0.0, 0, paramTol, ref outerA, false);
                endT = outerA;

                return endT != startT;
            }
            //If neither is valid
            for (double sp = 0.05; sp < 0.95; sp += 0.1)
            {
                var interp = Calc.Interpolate(dist1, dist2, sp);
                Line3d start = GetOffsettedTool(path, i, sp);
                if (!ToolHitsLine(linlut, start, path[i].OriginalIndex, interp, debug))
                {

                    double outerA = sp;
                    double outerB = sp;
                    FindValidPosition(path, linlut, i, dist1, dist2, -sp, sp, 0, paramTol, ref outerA, debug);
                    FindValidPosition(path, linlut, i, dist1, dist2, (1 - sp), sp, 0, paramTol, ref outerB, debug);

                    startT = outerA;
                    endT = outerB;

                    return endT != startT;
                }
            }

            return false;
        }


        /// <summary>
        /// Adds a cylinder mesh of radius |rad| from start to end to the viewport entities.
        /// </summary>
        private static void AddEyeshotCylinder(Point3d start, Point3d end, double rad, Color color)
        {
            var mesh1 = Mesh.CreateCylinder(Math.Abs(rad), new devDept.Geometry.Point3D(start.x, start.y, start.z), new devDept.Geometry.Point3D(end.x, end.y, end.z), 64);
            BevAPI.Viewport.Entities.Add(mesh1, color);

        }
        private static bool ToolHitsLine(GeometryGrid3d<CutLine> linlut, Line3d tool, int orgIndex,double signedDist, bool debug)
        {
            DALVEREX.Genamo.Extents3d tb = new DALVEREX.Genamo.Extents3d(tool.Start, tool.Start);
            tb.Offset(Math.Abs(signedDist * 3));
            var others = linlut.Collect(tb);
            double factor = (Math.Abs(signedDist) * 4) / tool.Length;
            tool = new Line3d(tool.Eval(-factor), tool.Eval(1 + factor));
            foreach (var lin in others)
            {
                if (lin.OriginalIndex != orgIndex)
                {
                    if (Distance3d.SegmentSegment(lin, tool) < Math.Abs(signedDist * collisionCheckFactor))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Halving search along segment i: it tests orgT + stepT; on a hit it retries from orgT
        /// with half the step, on a clear result it stores the test in foundT and continues from
        /// there. It stops when the step falls below paramTol. Example from orgT 1, step -0.5: 0.5
        /// clear, 0.25 hit, then 0.375 is tried from 0.5.
        /// </summary>
        private static void FindValidPosition(List<CutNode> path, GeometryGrid3d<CutLine> trilut, int i, double dist, double stepT, double orgT, int depth, double paramTol, ref double foundT, bool debug)
        {
            if (Math.Abs(stepT) < paramTol)
            {
                return;
            }
            double test = orgT + stepT;
            Line3d line = GetOffsettedTool(path, i, test);

            if (ToolHitsLine(trilut, line, path[i].OriginalIndex, dist, debug))
            {
                FindValidPosition(path, trilut, i, dist, stepT * 0.5, orgT, depth + 1, paramTol, ref foundT, debug);
            }
            else
            {
                foundT = test;
                FindValidPosition(path, trilut, i, dist, stepT * 0.5, test, depth + 1, paramTol, ref foundT, debug);
            }
        }
        /// <summary>
        /// Same search with the radius interpolated between dist1 and dist2 at each test parameter.
        /// </summary>
        private static void FindValidPosition(List<CutNode> path, GeometryGrid3d<CutLine> trilut, int i, double dist1, double dist2, double stepT, double orgT, int depth, double paramTol, ref double foundT, bool debug)
        {
            if (Math.Abs(stepT) < paramTol)
            {
                return;
            }
            double test = orgT + stepT;
            Line3d line = GetOffsettedTool(path, i, test);

            var interp = Calc.Interpolate(dist1, dist2, test);

            if (ToolHitsLine(trilut, line, path[i].OriginalIndex, interp, debug))
            {
                FindValidPosition(path, trilut, i, dist1, dist2, stepT * 0.5, orgT, depth + 1, paramTol, ref foundT, debug);
            }
            else
            {
                foundT = test;
                FindValidPosition(path, trilut, i, dist1, dist2, stepT * 0.5, test, depth + 1, paramTol, ref foundT, debug);
            }
        }

        /// <summary>
        /// Direction of segment i. When both nodes are under 1e-6 apart, the direction comes from
        /// the other ends of the tool: the bottom points for the top path, pt plus CutVector for
        /// the bottom path. A tool turning about a fixed point thus gets the direction its far end
        /// moves.
        /// </summary>
        private static Vector3d GetCutDir(List<CutNode> path, int i, bool toppath)
        {
            Vector3d rdir = new Vector3d(path[i].pt, path[i + 1].pt);

            if (rdir.Length < 1e-06)
            {
                var cutveca = new Vector3d(path[i].CutVector);
                var cutvecb = new Vector3d(path[i + 1].CutVector);

                Point3d p1;
                Point3d p2;

                if (toppath)
                {
                    p1 = path[i].pt - cutveca;
                    p2 = path[i + 1].pt - cutvecb;
                }
                else
                {
                    p1 = path[i].pt + cutveca;
                    p2 = path[i + 1].pt + cutvecb;
                }

                rdir = p2 - p1;
            }

            return rdir;
        }

        /// <summary>
        /// Node segindex displaced by signedDist along CutVector × segment direction, perpendicular
        /// to both tool and motion. When the tool is parallel to the segment, earlier and then
        /// later segments are tried until one gives a non-zero cross product.
        /// </summary>
        private static Point3d GetOffsetPointStart(List<CutNode> path, int segindex, double signedDist, bool toppath)
        {
            CutNode node;
            node = path[segindex];
            Point3d p = new Point3d(node.pt);

            Vector3d rdir = GetCutDir(path, segindex, toppath);
            Vector3d normal = node.CutVector;

            Vector3d cross = normal.Cross(rdir);

            if (cross.Length == 0.0)
            {
                for (int idx = segindex; idx >= 0; --idx)
                {
                    rdir = GetCutDir(path, idx, toppath);
                    cross = normal.Cross(rdir);
                    if (cross.Length > 0.0)
                    {
                        break;
                    }
                }
            }

            if (cross.Length == 0.0)
            {
                for (int idx = segindex; idx < path.Count - 1; ++idx)
                {
                    rdir = GetCutDir(path, idx, toppath);
                    cross = normal.Cross(rdir);
                    if (cross.Length > 0.0)
                    {
                        break;
                    }
                }
            }

            // The cross product only sets the direction; its length is replaced by the offset
            // distance.
            cross.Length = signedDist;
            var res = p + cross;

            return res;
        }

        /// <summary>
        /// Same construction at node segindex + 1 with that node's cut vector, trying later
        /// segments before earlier ones when the direction is parallel to the tool.
        /// </summary>
        private static Point3d GetOffsetPointEnd(List<CutNode> path, int segindex, double signedDist, bool toppath)
        {
            CutNode node;
            node = path[segindex + 1];
            Point3d p = new Point3d(node.pt);

            Vector3d rdir = GetCutDir(path, segindex, toppath);

            Vector3d normal = node.CutVector;
            Vector3d cross = normal.Cross(rdir);
            if (cross.Length == 0.0)
            {
                for (int idx = segindex; idx < path.Count - 1; ++idx)
                {
                    rdir = GetCutDir(path, idx, toppath);
                    cross = normal.Cross(rdir);
                    if (cross.Length > 0.0)
                    {
                        break;
                    }
                }
            }
            if (cross.Length == 0.0)
            {
                for (int idx = segindex; idx >= 0; --idx)
                {
                    rdir = GetCutDir(path, idx, toppath);
                    cross = normal.Cross(rdir);
                    if (cross.Length > 0.0)
                    {
                        break;
                    }
                }
            }
            cross.Length = signedDist;

            var res = p + cross;

            return res;
        }

        /// <summary>
        /// True only when the path reverses at pos (previous and next directions more than 90
        /// degrees apart), the previous direction is not parallel to the tool, the next point lies
        /// within 0.1 of the plane spanned by the previous direction and the tool, and
        /// prevoffsetvector points against prevdir × nextdir.
        /// </summary>
        public static bool IsTurningPoint(Point3d pos, Vector3d tooldir, Vector3d prevdir, Vector3d nextdir, Vector3d prevoffsetvector)
        {
            if (prevdir.Dot(nextdir) > -1e-09)
            {
                return false;
            }

            var cross = prevdir.Cross(tooldir);
            if (cross.Length < 1e-09)
            {
                return false;
            }

            var plane = new Plane3d(pos, cross);

            Point3d p0 = pos + nextdir;
            if (plane.ClosestPoint(p0).Distance(p0) > .1)
            {
                return false;
            }

            var p1 = prevdir.Cross(nextdir);

            return prevoffsetvector.Dot(p1) < 0.0;
        }

        /// <summary>
        /// Corner classes relative to the offset side, as returned by GetCornerType.
        /// </summary>
        private enum CornerType
        {
            Straight,
            Inner,
            Outer
        };

        /// <summary>
        /// Miter point at node i: the segment normals dir × CutVector are bisected and scaled to
        /// |signedDist| / cos(half angle). Example: a 90-degree turn with offset 2 gives 2 / 0.7071
        /// ≈ 2.83. Returns null when either direction is parallel to the tool or the normals are
        /// within 1 degree of opposite.
        /// </summary>
        private static Point3d GetOffsetBisectorPoint(List<CutNode> path, int i, double signedDist, bool toppath)
        {
            Vector3d prevDir = GetCutDir(path, i - 1, toppath);
            Vector3d nextDir = GetCutDir(path, i, toppath);
            Vector3d prevNormal = prevDir.Cross(path[i].CutVector);
            Vector3d nextNormal = nextDir.Cross(path[i].CutVector);

            if (prevNormal.Length <= 0.0 || nextNormal.Length <= 0.0)
            {
                return null;
            }

            if (prevNormal.Dot(nextNormal) < 0.0 && prevNormal.Angle(-nextNormal) < 0.017453292519943295)
            {
                return null;
            }

            Vector3d bisector = prevNormal.Bisector(nextNormal);
            double cosHalf = Math.Cos(prevNormal.Angle(nextNormal) * 0.5);
            if (cosHalf < 1e-06)
            {
                prevNormal.Length = Math.Abs(signedDist);
                bisector = prevNormal;
            }
            else
            {
                bisector.Length = Math.Abs(signedDist) / cosHalf;
            }

            // Miters longer than 10 times the offset, turns sharper than about 168 degrees, fall
            // back to the incoming segment's plain offset.
            if (bisector.Length > 10 * Math.Abs(signedDist))
            {
                prevNormal.Length = Math.Abs(signedDist);
                bisector = prevNormal;
            }

            // These normals point opposite to the CutVector × dir used by GetOffsetPointStart, so
            // for a positive offset the bisector is negated to land on the same side.
            if (signedDist > 0)
            {
                bisector = -bisector;
            }

            return path[i].pt + bisector;
        }

        /// <summary>
        /// Miter variant that returns the node point itself instead of null when a direction is
        /// parallel to the tool, and outside chamfer mode treats normals within 5 degrees of
        /// opposite as one side. In chamfer mode a miter longer than 3 times the offset is cut
        /// back: the node is marked chamferpos and the point becomes the foot, on the line from the
        /// side offset point to the miter tip, of the point 1.5 offsets along the bisector.
        /// </summary>
        private static Point3d GetOffsetBisectorPoint2(List<CutNode> path, int i, double signedDist, bool toppath, bool start, bool chamfer)
        {
            Vector3d prevDir = GetCutDir(path, i - 1, toppath);
            Vector3d nextDir = GetCutDir(path, i, toppath);
            Vector3d prevNormal = prevDir.Cross(path[i].CutVector);
            Vector3d nextNormal = nextDir.Cross(path[i].CutVector);

            if (prevNormal.Length <= 0.0 || nextNormal.Length <= 0.0)
            {
                return new Point3d(path[i].pt);
            }

            if (!chamfer && prevNormal.Dot(nextNormal) < 0.0 && prevNormal.Angle(-nextNormal) < 0.08726646259971647)
            {
                nextNormal = -nextNormal;
            }

            Vector3d bisector = prevNormal.Bisector(nextNormal);
            double cosHalf = Math.Cos(prevNormal.Angle(nextNormal) * 0.5);
            if (cosHalf < 1e-06)
            {
                prevNormal.Length = Math.Abs(signedDist);
                bisector = prevNormal;
            }
            else
            {
                bisector.Length = Math.Abs(signedDist) / cosHalf;
            }

            if (!IsInnerCorner(path, i, signedDist) && signedDist > 0)
            {
                bisector = -bisector;
            }

            if (chamfer && bisector.Length > Math.Abs(3 * signedDist))
            {
                path[i].chamferpos = true;
                Point3d corner = path[i].pt;
                prevNormal.Length = Math.Abs(signedDist);
                nextNormal.Length = Math.Abs(signedDist);
                Point3d side = start ? corner + nextNormal : corner + prevNormal;
                Point3d tip = corner + bisector;
                bisector.Length = Math.Abs(signedDist * 1.5);
                Point3d chamferCenter = corner + bisector;
                Point3d chamferPoint = new Line3d(side, tip).ClosestPoint(chamferCenter);
                bisector = new Vector3d(corner, chamferPoint);
            }

            return path[i].pt + bisector;
        }

        /// <summary>
        /// Classifies node i by the sign of (incoming × outgoing) · CutVector: below 1e-6 in size
        /// is Straight, the same sign as signedDist is Inner, otherwise Outer; the first and last
        /// nodes are Straight.
        /// </summary>
        private static CornerType GetCornerType(List<CutNode> path, int i, double signedDist)
        {
            if (i <= 0 || i >= path.Count - 1)
            {
                return CornerType.Straight;
            }
            Vector3d prevNormal = path[i].pt - path[i - 1].pt;
            Vector3d nextNormal = path[i + 1].pt - path[i].pt;
            double cross = prevNormal.Cross(nextNormal).Dot(path[i].CutVector);

            if (Math.Abs(cross) < 1e-06)
            {
                return CornerType.Straight;
            }

            if (Math.Sign(cross) == Math.Sign(signedDist))
            {
                return CornerType.Inner;
            }

            return CornerType.Outer;
        }

        /// <summary>
        /// The same sign test without a tolerance; Math.Sign gives 0 for a straight corner, which
        /// matches only a zero offset. End nodes are never inner.
        /// </summary>
        private static bool IsInnerCorner(List<CutNode> path, int i, double signedDist)
        {
            if (i <= 0 || i >= path.Count - 1)
            {
                return false;
            }
            Vector3d prevNormal = path[i].pt - path[i - 1].pt;
            Vector3d nextNormal = path[i + 1].pt - path[i].pt;
            double cross = prevNormal.Cross(nextNormal).Dot(path[i].CutVector);

            return Math.Sign(cross) == Math.Sign(signedDist);
        }

        /// <summary>
        /// Same test with the two directions and the tool direction passed in.
        /// </summary>
        private static bool IsInnerCorner(Vector3d prevcut, Vector3d nextcut, Vector3d tooldir, double signedDist)
        {
            double cross = prevcut.Cross(nextcut).Dot(tooldir);

            return Math.Sign(cross) == Math.Sign(signedDist);
        }

        /// <summary>
        /// Uniform-offset version: each line runs from a perpendicular point at the path start, or
        /// a miter point at interior nodes, to the matching point at its end node.
        /// </summary>
        private static void ComputeOffsetLines(List<CutNode> path, double signedDist, bool toppath)
        {
            for (int i = 0; i < path.Count - 1; i++)
            {
                Point3d start;
                if (i == 0)
                {
                    start = GetOffsetPointStart(path, i, signedDist, toppath);
                }
                else
                {
                    start = GetOffsetBisectorPoint(path, i, signedDist, toppath);
                }

                Point3d end;
                if (i == path.Count - 2)
                {
                    end = GetOffsetPointEnd(path, i, signedDist, toppath);
                }
                else
                {
                    end = GetOffsetBisectorPoint(path, i + 1, signedDist, toppath);
                }

                path[i].OffsetLine = new Line3d(start, end);
            }
        }

        /// <summary>
        /// Per-node offsets: inner corners use perpendicular offset points, so adjacent lines cross
        /// there and are cut at the crossing when ends are joined; outer corners use the miter
        /// point, or a perpendicular point when no miter exists.
        /// </summary>
        private static void ComputeOffsetLines(List<CutNode> path, bool toppath, bool chamfer)
        {
            for (int i = 0; i < path.Count - 1; i++)
            {
                Point3d start;
                if (i == 0 || IsInnerCorner(path, i, path[i].offset))
                {
                    start = GetOffsetPointStart(path, i, path[i].offset, toppath);
                }
                else
                {
                    start = GetOffsetBisectorPoint(path, i, path[i].offset, toppath);
                    if (start == null)
                    {
                        start = GetOffsetPointStart(path, i, path[i].offset, toppath);
                    }
                }

                Point3d end;
                if (i == path.Count - 2 || IsInnerCorner(path, i + 1, path[i + 1].offset))
                {
                    end = GetOffsetPointEnd(path, i, path[i + 1].offset, toppath);
                }
                else
                {
                    end = GetOffsetBisectorPoint(path, i + 1, path[i + 1].offset, toppath);
                    if (end == null)
                    {
                        end = GetOffsetPointEnd(path, i, path[i + 1].offset, toppath);
                    }
                }

                path[i].OffsetLine = new Line3d(start, end);


            }
        }

        /// <summary>
        /// Uses the miter point at every interior node whatever the corner type, so neighbouring
        /// lines share the same meeting point; perpendicular points serve at the path ends and
        /// where no miter exists.
        /// </summary>
        private static void ComputeOffsetLines2(List<CutNode> path, bool toppath, bool chamfer)
        {
            for (int i = 0; i < path.Count - 1; i++)
            {
                Point3d start;
                if (i == 0)
                {
                    start = GetOffsetPointStart(path, i, path[i].offset, toppath);
                }
                else
                {
                    start = GetOffsetBisectorPoint(path, i, path[i].offset, toppath);
                    if (start == null)
                    {
                        start = GetOffsetPointStart(path, i, path[i].offset, toppath);
                    }
                }

                Point3d end;
                if (i == path.Count - 2)
                {
                    end = GetOffsetPointEnd(path, i, path[i + 1].offset, toppath);
                }
                else
                {
                    end = GetOffsetBisectorPoint(path, i + 1, path[i + 1].offset, toppath);
                    if (end == null)
                    {
                        end = GetOffsetPointEnd(path, i, path[i + 1].offset, toppath);
                    }
                }

                path[i].OffsetLine = new Line3d(start, end);


            }
        }

        /// <summary>
        /// Wraps input nodes in CutNodes with the input index as OriginalIndex. A node within 0.001
        /// of the previous one and with a cut vector within 0.01 degrees of it replaces that node,
        /// so the later of a repeated pair remains. Example: A, A', B with A' repeating A give A'
        /// (index 1) and B (index 2).
        /// </summary>
        private static List<CutNode> Clean(List<Cutting5xNode> path)
        {
            var accuracy = .001;
            List<CutNode> res = new List<CutNode>();

            Cutting5xNode prev = null;

            for (var i = 0; i < path.Count; i++)
            {
                var cur = path[i];


                if (res.Count > 0 && prev != null && prev.pt.Distance(cur.pt) <= accuracy && prev.CutVector.Angle(cur.CutVector) <= 0.00017453292519943296)
                {
                    res.RemoveAt(res.Count - 1);
                    if (res.Count > 0)
                    {
                        prev = res[res.Count - 1];
                    }
                    else
                    {
                        prev = null;
                    }
                }

                prev = cur;

                res.Add(new CutNode(i, cur));
            }

            return res;
        }

        /// <summary>
        /// Tool line at parameter t of segment i, from the offset line point to the point at the
        /// same parameter on the offset line shifted down by the two cut vectors. Indexes past the
        /// last segment clamp to its end; t within 1e-6 of 0 or 1 uses that node's own cut vector.
        /// </summary>
        private static Line3d GetOffsettedTool(List<CutNode> path, int i, double t)
        {
            if (i >= path.Count - 1)
            {
                i = path.Count - 2;
                t = 1;
            }

            {
                if (t < 1e-06)
                {
                    return new Line3d(path[i].OffsetLine.Start, path[i].OffsetLine.Start - path[i].CutVector);
                }
                else if (t > 0.999999)
                {
                    return new Line3d(path[i].OffsetLine.End, path[i].OffsetLine.End - path[i + 1].CutVector);
                }
            }

            var p1 = path[i].OffsetLine.Eval(t);
            var p2 = new Line3d(path[i].OffsetLine.Start - path[i].CutVector, path[i].OffsetLine.End - path[i + 1].CutVector);
            var p3 = p2.Eval(t);

            return new Line3d(p1, p3);
        }

        /// <summary>
        /// Copies the path and inserts midpoints wherever the quad between a segment's top and
        /// bottom edges is too twisted. Copies get their position in orgdata as OriginalIndex and
        /// keep OldOriginalIndex, and RecursiveSplit adds inserted nodes in path order.
        /// </summary>
        private static List<CutNode> SplitToMinimizeBentQuads(List<CutNode> orgdata, double errorFuzz)
        {
            List<CutNode> res = new List<CutNode>();
            for (int i = 0; i < orgdata.Count - 1; ++i)
            {
                var nn = new CutNode(i, orgdata[i]);
                nn.OldOriginalIndex = orgdata[i].OldOriginalIndex;
                res.Add(nn);
                var o1 = orgdata[i];
                var o2 = orgdata[i + 1];

                RecursiveSplit(o1, o2, errorFuzz, res);
            }

            var last = new CutNode(orgdata.Count - 1, orgdata[orgdata.Count - 1]);
            last.OldOriginalIndex = orgdata[orgdata.Count - 1].OldOriginalIndex;
            res.Add(last);

            return res;
        }

        /// <summary>
        /// Measures twist as the gap between the quad's diagonals, top of o1 to bottom of o2 and
        /// top of o2 to bottom of o1, which meet when the quad is planar. A gap of errorFuzz or
        /// more adds a midpoint node and rechecks both halves, adding left half, midpoint and right
        /// half in that order.
        /// </summary>
        private static void RecursiveSplit(CutNode o1, CutNode o2, double errorFuzz, List<CutNode> res)
        {
            var q1 = new Line3d(o1.pt, o2.pt - o2.CutVector);
            var q2 = new Line3d(o2.pt, o1.pt - o1.CutVector);
            double t1, t2;
            q1.ClosestParams(q2, out t1, out t2);
            var p1 = q1.Eval(t1);
            var p2 = q2.Eval(t2);

            if (p1.Distance(p2) < errorFuzz)
            {
                return;
            }

            var l1 = new Line3d(o1.pt, o2.pt);
            var l2 = new Line3d(o1.pt - o1.CutVector, o2.pt - o2.CutVector);

            // The midpoint's cut vector joins the bottom edge midpoint to the top edge midpoint;
            // its offset is the mean of both ends and its indexes come from o1.
            var m = new CutNode(o1.OriginalIndex, l1.MidPoint, l1.MidPoint - l2.MidPoint);

            m.offset = (o1.offset + o2.offset) * 0.5;
            m.OldOriginalIndex = o1.OldOriginalIndex;

            RecursiveSplit(o1, m, errorFuzz, res);
            res.Add(m);
            RecursiveSplit(m, o2, errorFuzz, res);
        }

        /// <summary>
        /// Two triangles per quad: top i, top i+1, bottom i and bottom i, bottom i+1, top i+1, both
        /// tagged with segment i's OriginalIndex.
        /// </summary>
        private static List<CutTriangle> Triangulate(List<CutNode> quads)
        {
            List<CutTriangle> res = new List<CutTriangle>();

            for (var i = 0; i < quads.Count - 1; i++)
            {
                Point3d p11 = quads[i].pt;
                Point3d p12 = p11 - quads[i].CutVector;

                Point3d p21 = quads[i + 1].pt;
                Point3d p22 = p21 - quads[i + 1].CutVector;

                CutTriangle t1 = new CutTriangle(quads[i].OriginalIndex, p11, p21, p12);
                CutTriangle t2 = new CutTriangle(quads[i].OriginalIndex, p12, p22, p21);

                res.Add(t1);
                res.Add(t2);
            }

            return res;
        }

        /// <summary>
        /// Writes triangles as text: a color line, then per triangle the word triangle, its three
        /// points and two blank lines. Nothing is written when sw is null.
        /// </summary>
        private static void TestDump(System.IO.StreamWriter sw, List<Triangle3d> orgdata, int color)
        {
            if (sw == null)
            {
                return;
            }

            sw.WriteLine("color " + color);
            foreach (var item in orgdata)
            {
                sw.WriteLine("triangle");
                sw.WriteLine(item.p1.ToString());
                sw.WriteLine(item.p2.ToString());
                sw.WriteLine(item.p3.ToString());
                sw.WriteLine();
                sw.WriteLine();
            }
        }

        /// <summary>
        /// Same output for CutTriangles.
        /// </summary>
        private static void TestDump(System.IO.StreamWriter sw, List<CutTriangle> orgdata, int color)
        {
            if (sw == null)
            {
                return;
            }

            sw.WriteLine("color " + color);
            foreach (Triangle3d item in orgdata)
            {
                sw.WriteLine("triangle");
                sw.WriteLine(item.p1.ToString());
                sw.WriteLine(item.p2.ToString());
                sw.WriteLine(item.p3.ToString());
                sw.WriteLine();
                sw.WriteLine();
            }
        }
        /// <summary>
        /// Writes one line as a color line, the word line and its two end points.
        /// </summary>
        private static void TestDump(System.IO.StreamWriter sw, Line3d lin, int color)
        {
            if (sw == null)
            {
                return;
            }

            sw.WriteLine("color " + color);
            sw.WriteLine("line");
            sw.WriteLine(lin.Start.ToString());
            sw.WriteLine(lin.End.ToString());
            sw.WriteLine();
        }

        /// <summary>
        /// Writes a cylinder record: color, axis end points, an axis-type line, the origin, then
        /// the radius and axis length formatted by Format.RealToString.
        /// </summary>
        private static void TestDumpCylinder(System.IO.StreamWriter sw, Line3d axis, double rad, int color)
        {
            if (sw == null)
            {
                return;
            }

            sw.WriteLine("color " + color);
            sw.WriteLine("cylinder: Axis: " + axis.Start.ToString() + " " + axis.End.ToString());
            sw.WriteLine("Axis type: AX_Z");
            sw.WriteLine(Point3d.Origo.ToString());
            sw.WriteLine(DALVEREX.DORROTRA.Format.RealToString(rad, 3, true));
            sw.WriteLine(DALVEREX.DORROTRA.Format.RealToString(axis.Length, 3, true));
            sw.WriteLine("end");
        }
    }
}
