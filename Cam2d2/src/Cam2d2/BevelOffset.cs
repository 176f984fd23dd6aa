/*
 * Offsets a polyline of tool positions, each with a 3D tool direction, by a tool radius for bevel
 * cutting, where a tilted tool meets the plate plane as an ellipse. OffsetAdvanced offsets each
 * edge on its own. It places each point at an ellipse center from GetEllipseCenter, and
 * OffsetRecursive inserts midpoints until the offset tracks within the accuracy at both the top
 * and the bottom of the plate. TrimExtend then joins the per-edge pieces by cutting them at
 * crossings or extending them to meet, and PoorTrimAdvancedBevel cuts out small self-intersection
 * loops. At each cut, tool directions are interpolated so they stay matched to the moved points.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public class BevelOffset
    {
        /// <summary>
        /// Returns pp itself when off is at most 0.000001; otherwise builds a new PartPoly whose
        /// nodes take the Quality of the nearest node of pp. reversed picks the side of the
        /// contour, and showdebug draws the joined result in cyan before loops are trimmed.
        /// </summary>
        public static PartPoly OffsetAdvanced(PartPoly pp, double off, double acc, double thickness, bool reversed, Direction direction, bool showdebug)
        {
            if (off <= 0.000001)
                return pp;

            Extents2d ext = pp.Extents;
            // The larger side of the extents sets the ray length TrimExtend uses, ten times this
            // value, when it extends pieces to meet.
            double ma = Math.Max(ext.Width, ext.Height);
            // Offset the point recursively for the entry length:
            LinkList<PartPoint> pts = new LinkList<PartPoint>();

            List<PartPoly> pps = new List<PartPoly>();
            // Each edge is offset separately as the straight segment between its two nodes, so
            // neighbouring pieces can overlap or leave gaps that TrimExtend resolves later.
            for (int i = 0; i < pp.EdgeCount; i++)
            {
                Point2d top1, bot1;
                GetTopBot(pp[i], thickness, out top1, out bot1);

                Point2d top2, bot2;
                GetTopBot(pp[i + 1], thickness, out top2, out bot2);

                // Both endpoints use the same edge direction, so the whole edge is offset to the
                // same side.
                double dir = GetDir(pp, i);
                PartPoint offp1 = Offset(pp[i].ToolDir, off, thickness, top1, bot1, dir, reversed);
                PartPoint offp2 = Offset(pp[i + 1].ToolDir, off, thickness, top2, bot2, dir, reversed);

                // Offset builds new points with only position and tool direction, so Quality is
                // copied over by hand.
                offp1.Quality = pp[i].Quality;
                offp2.Quality = pp[i + 1].Quality;

                Line2d lin = new Line2d(offp1, offp2);
                Line2d lin2d = new Line2d(GetBot(offp1, thickness), GetBot(offp2, thickness));

                // The two ends go into a linked list so OffsetRecursive can insert midpoints
                // between them in order.
                LinkListNode<PartPoint> n1 = pts.AddLast(offp1);
                LinkListNode<PartPoint> n2 = pts.AddLast(offp2);
                Line2d l = new Line2d(pp[i], pp[i + 1]);
                OffsetRecursive(l, 0.0, 1.0, pts, n1, n2, off, thickness, dir, dir, acc, reversed);

                // The nodes from n1 through n2 now form the subdivided offset edge; pieces of
                // length 0.000001 or less are dropped, so a zero-length edge adds nothing.
                PartPoly pol = new PartPoly();
                for (LinkListNode<PartPoint> n = n1; n != null; n = n.Next)
                {
                    pol.Add(n.Data);
                    if (n == n2)
                        break;
                }

                if (pol.Length > 0.000001)
                    pps.Add(pol);
            }

            // Needs at least one piece, since TrimExtend reads pps[0].
            PartPoly offppoly = TrimExtend(thickness, ma, pps);

            if (showdebug)
                DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(offppoly.ToPoly(), CadColor.Cyan);

            // With loopfactor 0.2, loops shorter than a fifth of the total length are cut out.
            PartPoly trimmedres = PoorTrimAdvancedBevel(offppoly, 0.2, showdebug);

            Poly2d p2d = pp.ToPoly();
            // Trimming moves and removes nodes, so each result node takes its Quality from
            // whichever node of pp lies closest to it.
            for (int i = 0; i < trimmedres.NodeCount; i++)
            {
                int closenode = p2d.ClosestNode(trimmedres[i]);
                trimmedres[i].Quality = pp[closenode].Quality;
            }

            return trimmedres;
        }

        /// <summary>
        /// Each edge becomes an Arc2d in a linked list and is mapped to its edge index, so tool
        /// directions can still be read from plres. For each arc it looks back past its direct
        /// predecessor over at most 25 earlier arcs. The first one it crosses ends the search, and
        /// the loop between them is cut out only if its length is above 0.000000001 and below
        /// loopfactor times the total, e.g. under 20 for a length of 100 at the default 0.2.
        /// </summary>
        public static PartPoly  PoorTrimAdvancedBevel(PartPoly plres, double loopfactor = 0.2, bool showdebug = false)
        {
            LinkList<Arc2d> arcs = new LinkList<Arc2d>();
            Dictionary<Arc2d, int> node = new Dictionary<Arc2d, int>();

            double totalLength = plres.Length;

            for (int i = 0; i < plres.EdgeCount; i++)
            {
                Arc2d arc = plres.Arc(i);
                arcs.AddLast(arc);
                node[arc] = i;
            }

            LinkListNode<Arc2d> curArc = arcs.First;

            while (curArc != null)
            {
                // currnode is start of loop:
                Arc2d arc = curArc.Data;

                // Now loop backwards:
                LinkListNode<Arc2d> otherArc = curArc.Prev;
                if (otherArc != null)
                {
                    // The direct neighbour shares an endpoint with the current arc, so the search
                    // starts two arcs back.
                    otherArc = otherArc.Prev;
                    int count = 0;
                    while (otherArc != null)
                    {
                        ++count;
                        if (count > 25)
                            break;
                        Arc2d oarc = otherArc.Data;
                        int indexArc = node[arc];
                        int indexOArc = node[oarc];

                        // Tool directions are read from plres by edge index, so they include any
                        // values written back by earlier loop cuts.
                        Vector3d dirArcStart = plres[indexArc].ToolDir;
                        Vector3d dirArcEnd = plres[indexArc + 1].ToolDir;
                        Vector3d dirOArcStart = plres[indexOArc].ToolDir;
                        Vector3d dirOArcEnd = plres[indexOArc + 1].ToolDir;

                        // now we use the arcs intersection points, which should work for now.
                        List<Point2d> intList = Intersect2d.ArcArc(arc, oarc);
                        if (intList.Count > 0)
                        {
                            Point2d lastInt;

                            // With two crossings, the one with the larger parameter on the current
                            // arc is used, so the cut is made at the later point along it.
                            if (intList.Count > 1)
                            {
                                lastInt = intList[0];
                                if (arc.Param(intList[0]) < arc.Param(intList[1])) // skal jo bruge den sidste, disse fucking offsets! 
                                    lastInt = intList[1];
                            }
                            else
                                lastInt = intList[0];

                            // remove traces the loop from the earlier arc through the current one,
                            // with both ends pinned to the crossing, and serves only to measure
                            // the loop length.
                            Poly2d remove = new Poly2d();
                            // Now, lets check only the part between the loop, and it will then be removed. 
                            for (LinkListNode<Arc2d> a = otherArc; a != curArc; a = a.Next)
                                remove.Add(new Arc2d(a.Data));
                            remove.Add(new Arc2d(curArc.Data));

                            Arc2d oarcCopy = new Arc2d(oarc);
                            Arc2d acopy = new Arc2d(arc);
                            oarcCopy.SetStart(lastInt);
                            acopy.SetEnd(lastInt);
                            remove[0] = new PolyPoint2d(lastInt, oarcCopy.Bulge);
                            remove[(remove.NodeCount - 1)] = new PolyPoint2d(lastInt, 0.0);
                            if (remove.Length < totalLength * loopfactor && remove.Length > 0.000000001)
                            {
                                // tool dir, read on both arcs before they are cut:
                                double pa = (double)(arc.Param(lastInt));
                                double pba = (double)(oarc.Param(lastInt));

                                // Every arc strictly between the earlier arc and the current one
                                // is erased; the earlier arc then becomes the current arc's
                                // predecessor, and both are trimmed to meet at the crossing.
                                otherArc = otherArc.Next;
                                while (otherArc != curArc)
                                    otherArc = arcs.Erase(otherArc);

                                curArc.Data.SetStart(lastInt);
                                curArc.Prev.Data.SetEnd(lastInt);

                                // The tool direction at the crossing is blended linearly by
                                // parameter along each arc. The average of the two blends is
                                // written to the end node of the earlier arc and the start node of
                                // the current arc.
                                Vector3d newDir = dirArcStart + (dirArcEnd - dirArcStart) * pa;
                                Vector3d newEndDir = dirOArcStart + (dirOArcEnd - dirOArcStart) * pba;
                                Vector3d avgNewDir = (newDir + newEndDir) * 0.5;

                                plres[indexOArc + 1].ToolDir = new Vector3d(avgNewDir);
                                plres[indexArc].ToolDir = new Vector3d(avgNewDir);
                            }
                            // Whether or not the loop was short enough, only the first crossing
                            // arc found is considered for this arc.
                            break;
                        }
                        otherArc = otherArc.Prev;
                    }
                }
                curArc = curArc.Next;
            }

            // The result is rebuilt from the surviving arcs. Each arc contributes its start node,
            // carrying its edge's PartPoint data with the arc's own position and bulge, and the
            // last arc also adds its end node.
            PartPoly newpp = new PartPoly();

            curArc = arcs.First;
            while (curArc != null)
            {
                int index = node[curArc.Data];

                PartPoint pp = plres[index];
                pp.x = curArc.Data.Start.x;
                pp.y = curArc.Data.Start.y;
                pp.Bulge = curArc.Data.Bulge;
                newpp.Add(pp);                
                if (curArc.Next == null)
                {
                    pp = plres[index + 1];
                    pp.x = curArc.Data.End.x;
                    pp.y = curArc.Data.End.y;

                    newpp.Add(pp);
                }
                curArc = curArc.Next;
            }

            return newpp;
        }


        /// <summary>
        /// Joins per-edge pieces in order into one PartPoly. Pieces whose ends lie within 0.001
        /// already connect. Crossing pieces are cut at the first intersection point. Otherwise the
        /// last segment of the previous piece and the first of the next are extended as rays of
        /// length dist*10, and if the rays meet, both end nodes move there; if they miss, the gap
        /// stays.
        /// </summary>
        static PartPoly TrimExtend(double thickness, double dist, List<PartPoly> pps)
        {
            Poly2d prev = new Poly2d();

            Poly2d first = pps[0].ToPoly();
            Poly2d last = first;
            for (int i = 1; i < pps.Count; i++)
            {
                Poly2d next = pps[i].ToPoly();
                if (last.End.Distance(next.Start) < 0.001)
                {
                    last = next;
                    continue;
                }
                List<Point2d> isectPts = Intersect2d.PolyPoly(last, next);

                if (isectPts.Count > 0)
                {
                    // polys intersect
                    pps[i - 1] = RemoveAfter(pps[i - 1], isectPts[0]);
                    // RemoveAfter keeps the previous piece up to the crossing and RemoveBefore
                    // keeps the next piece from it, interpolating tool directions at the new ends.
                    pps[i] = RemoveBefore(pps[i], isectPts[0]);
                    last.Split(isectPts[0]);
                    // Only the part after the crossing is kept as next, so the following piece is
                    // tested against this remaining tail.
                    next = next.Split(isectPts[0])[1];
                }
                else
                {
                    // Extend
                    double dir = GetDir(pps[i - 1], pps[i - 1].NodeCount - 1);
                    // Adding PI turns the next piece's start direction backwards, so its ray runs
                    // from the piece into the gap.
                    double nextdir = GetDir(pps[i], 0) + Math.PI;

                    Line2d l1 = new Line2d(pps[i - 1][pps[i - 1].NodeCount - 1], pps[i - 1][pps[i - 1].NodeCount - 1].Polar(dir, dist * 10.0));
                    Line2d l2 = new Line2d(next.Start, next.Start.Polar(nextdir, dist * 10.0));
                    Point2d pt;
                    if (Intersect2d.SegmentSegment(l1, l2, out pt))
                    {
                        
                        pps[i][0].x = pt.x;
                        pps[i][0].y = pt.y;
                        pps[i - 1][pps[i - 1].NodeCount - 1].x = pt.x;
                        pps[i - 1][pps[i - 1].NodeCount - 1].y = pt.y;                        
                    }                    
                }

                last = next;
            }

            PartPoly newpp = new PartPoly();
            foreach (PartPoly p in pps)
                newpp.Add(p);

            return newpp;
        }

        /// <summary>
        /// Keeps the part of pp from pt onward. The first segment passing within 0.0001 of pt has
        /// its start node moved to pt, with the tool direction blended by pt's parameter on that
        /// segment (0.5 gives the average of the two ends); the following nodes are added after it.
        /// If no segment comes that close, the result is empty.
        /// </summary>
        private static PartPoly RemoveBefore(PartPoly pp, Point2d pt)
        {
            PartPoly ppTemp = new PartPoly();
            bool startAdd = false;

            for (int i = 1; i < pp.NodeCount; ++i)
            {
                PartPoint pp1 = pp[i - 1];
                PartPoint pp2 = pp[i];

                Line2d line = new Line2d(pp1, pp2);
                if (line.Distance(pt) < 0.0001)
                {                   
                    double param = line.Param(pt);

                    pp1.x = pt.x;
                    pp1.y = pt.y;
                    startAdd = true;

                    Vector3d ptt = pp1.ToolDir;
                    Vector3d et = pp2.ToolDir;
                    pp1.ToolDir = ptt + (et - ptt) * param;
                    ppTemp.Add(pp1);
                }

                if (startAdd)
                    ppTemp.Add(pp2);
            }

            return ppTemp;  
        }

        /// <summary>
        /// Keeps the part of pp up to pt. Nodes are copied until the first segment within 0.0001 of
        /// pt, whose end node is moved to pt with a blended tool direction before the loop stops.
        /// If no segment comes that close, every node but the last is returned.
        /// </summary>
        private static PartPoly RemoveAfter(PartPoly pp, Point2d pt)
        {
            PartPoly ppTemp = new PartPoly();
            for (int i = 1; i < pp.NodeCount; ++i)
            {
                PartPoint pp1 = pp[i-1];
                PartPoint pp2 = pp[i];

                Line2d line = new Line2d(pp1, pp2);
                if (line.Distance(pt) < 0.0001)
                {                    
                    double param = line.Param(pt);

                    pp2.x = pt.x;
                    pp2.y = pt.y;
                    
                    Vector3d ptt = pp1.ToolDir;
                    Vector3d et = pp2.ToolDir;
                    pp2.ToolDir = ptt + (et - ptt) * param;

                    ppTemp.Add(pp1);
                    ppTemp.Add(pp2);
                    break;
                }
                ppTemp.Add(pp1);
            }
            return ppTemp;
        }

        /// <summary>
        /// Refines the offset between nodes n1 and n2, which match parameters par1 and par2 on the
        /// original segment l. The midpoint of l gets the average tool direction of the two ends
        /// and is offset. If its top or bottom strays more than acc from the lines through the
        /// ends' tops and bottoms, or the tool directions turn too far, it is inserted and both
        /// halves are refined again.
        /// </summary>
        static void OffsetRecursive(Line2d l, 
            double par1, 
            double par2, 
            LinkList<PartPoint> pts,
            LinkListNode<PartPoint> n1, 
            LinkListNode<PartPoint> n2, 
            double off, 
            double thickness, 
            double dir1,
            double dir2, 
            double acc, 
            bool reversed)
        {
            PartPoint p1 = n1.Data;
            PartPoint p2 = n2.Data;

            Point2d top1, bot1;
            GetTopBot(p1, thickness, out top1, out bot1);

            Point2d top2, bot2;
            GetTopBot(p2, thickness, out top2, out bot2);

            double param = (par1 + par2) * 0.5;
            PartPoint midp = new PartPoint(l.Eval(param));

            Vector3d v1 = new Vector3d(p1.ToolDir);
            Vector3d v2 = new Vector3d(p2.ToolDir);
            Vector3d v = (v1+v2) * 0.5;
            midp.ToolDir = v;

            Point2d midtop, midbot;
            GetTopBot(midp, thickness, out midtop, out midbot);

            // From OffsetAdvanced both directions are equal, so mdir stays the edge direction at
            // every depth.
            double mdir = (dir1 + dir2) * 0.5f;
            PartPoint midpoff = Offset(midp.ToolDir, off, thickness, midtop, midbot, mdir, reversed);

            Point2d offm_top, offm_bot;
            GetTopBot(midpoff, thickness, out offm_top, out offm_bot);

            // now check distance from line:
            Line2d lhighest = new Line2d(top1, top2);
            Line2d llowest = new Line2d(bot1, bot2);

            double maxang = Math.Max(v.Angle(v1), v.Angle(v2));

            double maxDevAngle = 5.0;
            // The limit in effect is 0.1 degree; for end directions of equal length the average
            // lies halfway, so a turn of more than about 0.2 degree between them forces a split.
            maxDevAngle = 0.1;

            if (lhighest.DistanceInfinite(offm_top) > acc ||
                llowest.DistanceInfinite(offm_bot) > acc  || 
                maxang > maxDevAngle * Calc.DEG2RAD)
            {
                // Inserting before n2 keeps the list ordered along the edge, so OffsetAdvanced can
                // read from n1 to n2 straight through.
                LinkListNode<PartPoint> cur = pts.Insert(n2, midpoff);
                OffsetRecursive(l, par1, param, pts, n1, cur, off, thickness, dir1, mdir, acc, reversed);
                OffsetRecursive(l, param, par2, pts, cur, n2, off, thickness, mdir, dir2, acc, reversed);
            }
        }

        /// <summary>
        /// Places the offset point at the ellipse center found from the top and bottom points, at z
        /// 0, with a copy of v as its tool direction.
        /// </summary>
        public static PartPoint Offset(Vector3d v, double off, double thickness, Point2d t1, Point2d b1, double dir, bool reversed)
        {
            Point2d center = GetEllipseCenter(t1, b1, dir, off, thickness, reversed);

            PartPoint ppc = new PartPoint(center.x, center.y, 0) { ToolDir = new Vector3d(v) };
            return ppc;
        }

        /// <summary>
        /// Returns the angle from node i toward the next node more than 0.000001 away. If none
        /// follows, it returns the angle from the nearest distinct earlier node toward node i. If
        /// all nodes coincide, it returns 0.
        /// </summary>
        private static double GetDir(PartPoly pp, int i)
        {
            Point2d p = pp[i];
            for (int j = i + 1; j < pp.NodeCount; ++j)
            {
                if (p.Distance(pp[j]) > 0.000001)
                    return p.Angle(pp[j]);
            }
            for (int j = i - 1; j >= 0; --j)
            {
                if (p.Distance(pp[j]) > 0.000001)
                    return pp[j].Angle(p);
            }
            return 0;
        }

        /// <summary>
        /// top is the node itself; bot is where a line from it along the tool direction has covered
        /// thickness vertically, projected to the plane. For a tool tilted 45° and thickness 10,
        /// the line is about 14.14 long and bot lies 10 from top horizontally.
        /// </summary>
        static void GetTopBot(PartPoint pp, double thickness, out Point2d top, out Point2d bot)
        {
            Vector3d v = new Vector3d(pp.ToolDir);
            double angleZ = v.Angle(Vector3d.ZAxis);
            double nlen = Math.Abs(thickness / Math.Cos(angleZ));
            v.Normalize();
            v *= nlen;

            Point3d p1 = new Point3d(pp.x, pp.y, 0.0);
            Point3d p2 = p1 + v;

            top = new Point2d(p1.x, p1.y);
            bot = new Point2d(p2.x, p2.y);
        }

        /// <summary>
        /// Starting at height z, bot is reached after a vertical span of thickness + z along the
        /// tool direction, and top is stepped back by the length for thickness along the same
        /// direction from bot.
        /// </summary>
        static void GetTopBot(PartPoint pp, double z, double thickness, out Point2d top, out Point2d bot)
        {
            double tot = thickness + z;
            Vector3d v = new Vector3d(pp.ToolDir);
            double angleZ = v.Angle(Vector3d.ZAxis);
            double nlen = Math.Abs(tot / Math.Cos(angleZ));
            v.Normalize();
            v *= nlen;

            Point3d p1 = new Point3d(pp.x, pp.y, z);
            Point3d p2 = p1 + v;

            nlen = Math.Abs(thickness / Math.Cos(angleZ));
            v.Normalize();
            v *= nlen;
            p1 = p2 - v;

            top = new Point2d(p1.x, p1.y);
            bot = new Point2d(p2.x, p2.y);
        }

        /// <summary>
        /// Same bottom point as the two-argument GetTopBot, without the top.
        /// </summary>
        static Point2d GetBot(PartPoint pp, double thickness)
        {
            Vector3d v = new Vector3d(pp.ToolDir);
            double angleZ = v.Angle(Vector3d.ZAxis);
            double nlen = Math.Abs(thickness / Math.Cos(angleZ));
            v.Normalize();
            v *= nlen;

            Point3d p1 = new Point3d(pp.x, pp.y, 0.0);
            Point3d p2 = p1 + v;

            return new Point2d(p2.x, p2.y);
        }

        /// <summary>
        /// Same bottom point as the GetTopBot overload that takes z.
        /// </summary>
        static Point2d GetBot(PartPoint pp, double z, double thickness)
        {
            double tot = thickness + z;
            Vector3d v = new Vector3d(pp.ToolDir);
            double angleZ = v.Angle(Vector3d.ZAxis);
            double nlen = Math.Abs(tot / Math.Cos(angleZ));
            v.Normalize();
            v *= nlen;
            Point3d p2 = new Point3d(pp.x, pp.y, z) + v;

            return new Point2d(p2.x, p2.y);
        }

        /// <summary>
        /// A tilted round tool of radius off meets the plane as an ellipse with semi-minor axis off
        /// and semi-major axis off / cos(tilt), where the tilt comes from the top-to-bottom spread
        /// over height. For a spread of 10 and a height of 10, the tilt is 45° and the semi-major
        /// axis is about 1.414 times off.
        /// </summary>
        static Point2d GetEllipseCenter(Point2d top, Point2d bot, double dir, double off, double height, bool reversed)
        {
            double dist = top.Distance(bot);
            double bangle = Math.Atan(dist / height);

            double newdist = off / Math.Cos(bangle);
            // angle points from bot toward top, along the major axis of the ellipse.
            double angle = top.Angle(bot) + Math.PI;

            if (dist <= 0.001) // on some genus, the angle is not returned correctly.
                angle = dir;

            // When the major axis runs along the travel direction, the offset is a plain
            // perpendicular step of off: to the left when reversed, to the right otherwise.
            if (Math.Abs(angle - dir) <= 0.001)
                if(reversed)
                    return top.Polar(angle + Calc.PI*0.5, off); // if less than 1 degree perpendicular, we take this 'hack'
                else
                    return top.Polar(angle - Calc.PI * 0.5, off);

            Point2d center = top.Polar(angle, newdist);
            // Rotating by -dir moves the ellipse into a frame where travel runs along the x axis.
            center.Rotate(-dir);
            // par is the ellipse parameter where the tangent runs along x, i.e. the point farthest
            // to one side of the travel line; par + PI gives the opposite extreme.
            double par = Math.Atan(off / (newdist * Math.Tan(angle - dir)));

            // Test next to the offline if the centerpoint of the ellipse should be at one place or another:
            Point2d pp1 = Eval(center, newdist, off, angle - dir, par + Math.PI);
            Point2d pp2 = Eval(center, newdist, off, angle - dir, par);
            // reversed takes the lower extreme point and the other case the higher one, which
            // decides the side of the contour the tool touches.
            Point2d res = pp1.y < pp2.y ? pp1 : pp2;
            if (!reversed)
                res = pp1.y < pp2.y ? pp2 : pp1;

            res.Rotate(dir);
            
            // The ellipse is shifted so the chosen extreme point lands on top, and the shifted
            // center is returned.
            Vector2d v = top - res;
            center.Rotate(dir);
            center.Translate(v.x, v.y);
            return center;
        }

        /// <summary>
        /// Point at parameter param on an ellipse centered at c with semi-axes a and b, the a axis
        /// rotated by angle; param 0 gives c plus a along that direction.
        /// </summary>
        private static Point2d Eval(Point2d c, double a, double b, double angle, double param)
        {
            double cosangle = Math.Cos(angle);
            double sinangle = Math.Sin(angle);
            double cosparam = Math.Cos(param);
            double sinparam = Math.Sin(param);
            return new Point2d(c.x + cosparam * a * cosangle - sinparam * b * sinangle, c.y + sinparam * b * cosangle + cosparam * a * sinangle);
        }

        /// <summary>
        /// Open polylines with a positive over come back unchanged. Otherwise the polyline runs on
        /// to parameter 1 + over/Length, e.g. over 5 on a length of 100 gives SubPoly(0, 1.05); a
        /// zero or negative over gives an end parameter of at most 1.
        /// </summary>
        internal static PartPoly ApplyOvercut(PartPoly bp, double over)
        {
            if (over > 0.0 && bp.Start.Distance(bp.End) > 0.000001)
                return bp;

            double percentEnd = over / bp.Length;
            return bp.SubPoly(0.0, 1.0 + percentEnd);
        }
    }
}
