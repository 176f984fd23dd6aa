using System;
using System.Linq;
using ad;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA;

namespace ImageTracer
{
    public static class Tracer
    {
        /// <summary>
        /// res1 receives the raw scanned contours and res2 the curve-fitted result; in center-line
        /// mode res1 stays empty.
        /// </summary>
        public static void Trace(BitGrid grid, out Region2d res1, out Region2d res2, TracerSettings tset, bool colors = false)
        {
            Region2d reg = new Region2d();

            res1 = new Region2d();
            res2 = new Region2d();



            if (tset.CenterLine)
            {
                // Thinning changes grid in place before the skeleton is extracted.
                ThinImage.Compute(grid);
                reg = ExtractSkeleton.Compute(grid);
                // The skeleton runs through pixel indexes; pixel (x, y) is the square (x, y)-(x+1, y+1).
                reg.Translate(0.5, 0.5);
            }
            else
            {
                List<Poly2d> ply1 = ScanContours.Scan(grid);
                foreach (Poly2d ply in ply1)
                {
                    Poly2d copy = new Poly2d(ply);
                    if (colors)
                    {
                        // With colors, every contour is made CCW and starts at its smallest node,
                        // so matching outlines begin the same way.
                        copy.Direction = Direction.CCW;
                        copy = ModifyStart(copy);
                    }

                    Poly2d pop = new Poly2d();
                    res1.Add(copy);
                    List<int> turnedges = TracerNew.FindTurningEdges(copy);
                    if (tset.Smoothing)
                        turnedges = TracerNew.FilterTurningEdges(turnedges, copy, 4.0);

                    // The tolerance for dropping intermediate points; 1.41 is slightly above the
                    // diagonal of one pixel.
                    double acc = tset.Smoothing ? 1.5 : 1.41;
                    for (int k = 0; k < turnedges.Count; k++)
                    {
                        int te = turnedges[k];
                        pop.Add(copy.Arc(te));
                        int start = (te + 1) % copy.NodeCount;
                        // Wraps to the first turning edge, so the last run closes the loop.
                        int end = turnedges[(k + 1) % turnedges.Count];
                        if (start != end)
                        {
                            Poly2d sub = TracerNew.GetSubPoly(copy, start, end, acc);
                            pop.Add(sub, false);
                        }
                    }
                    // Removes the final node, which duplicates the first once the loop is closed.
                    pop.Pop();


                    pop.Closed = true;
                    pop = TracerNew.SharpenPolyInnerCorners(pop);
                    reg.AddRaw(pop);
                }
            }
            for (int i = 0; i < reg.Count; i++)
            {
                Poly2d copy = CurveFit.Compute(reg[i], tset);
                // Fitted outlines with area of 2 or less, and open centre lines of length 2 or
                // less, are discarded as noise.
                if (copy.Closed ? copy.Area > 2.0 : copy.Length > 2.0)
                    res2.Add(copy);
            }
        }

        private static Poly2d ModifyStart(Poly2d ply)
        {
            int ix = 0;
            for (int i = 1; i < ply.NodeCount; i++)
            {
                if (ply[i].CompareTo(ply[ix]) < 0)
                    ix = i;
            }
            return ply.ChangeStart(ix);
        }
    }

    public static class TracerNew
    {
        /// <summary>
        /// Find turning edges and return as a list of edge indexes
        /// </summary>
        /// <param name="ply"></param>
        /// <returns></returns>
        public static List<int> FindTurningEdges(Poly2d ply)
        {
            //First step - mark the turnings
            //we get turnidx list
            List<int> turnidx = new List<int>();

            for (int i = 0; i < ply.EdgeCount; i++)
            {
                // Negative and past-end indexes rely on Poly2d wrapping indexes on a closed
                // outline.
                PolyPoint2d nd3 = ply[i - 1];
                PolyPoint2d nd2 = ply[i];
                PolyPoint2d nd1 = ply[i + 1];
                PolyPoint2d nd0 = ply[i + 2];

                if (nd3.x < nd2.x && nd0.x < nd1.x ||
                    nd3.x > nd2.x && nd0.x > nd1.x ||
                    nd3.y < nd2.y && nd0.y < nd1.y ||
                    nd3.y > nd2.y && nd0.y > nd1.y)
                    turnidx.Add(i);
            }
            return turnidx;
        }

        /// <summary>
        /// Find polyline midpoint between two indices
        /// Used for smoothing (long segment approximation) of the traced contour
        /// </summary>
        /// <param name="ply"></param>
        /// <param name="startidx"></param>
        /// <param name="endidx"></param>
        /// <param name="acc"></param>
        /// <returns></returns>
        internal static Poly2d GetSubPoly(Poly2d ply, int startidx, int endidx, double acc)
        {
            // Equal indexes would make AppendFarMidpt walk the whole loop, so they are rejected.
            if (startidx == endidx)
                throw new Exception(Lex.WRb_write_lock());
            Poly2d res = new Poly2d();
            res.Add(ply[startidx]);

            AppendFarMidpt(ply, startidx, endidx, res, acc);
            res.Add(ply[endidx]);

            return res;
        }

        /// <summary>
        /// Recursive split: keeps the node farthest from the chord if it lies more than acc away,
        /// then repeats on both halves. Points are appended in order along the contour.
        /// </summary>
        static void AppendFarMidpt(Poly2d ply, int startidx, int endidx, Poly2d res, double acc)
        {
            double sq = acc;

            Line2d lin = new Line2d(ply[startidx], ply[endidx]);

            int n = (startidx + 1) % ply.NodeCount;
            double maxdist = -1;
            int maxidx = -1;
            while (n != endidx)
            {
                double d = lin.Distance(ply[n]);
                // maxdist starts at -1, so the first node beyond acc is always taken.
                if (d > sq && d > maxdist)
                {
                    maxdist = d;
                    maxidx = n;
                }

                n = (n + 1) % ply.NodeCount;
            }

            if (maxidx >= 0)
            {
                AppendFarMidpt(ply, startidx, maxidx, res, acc);
                res.Add(ply[maxidx]);
                AppendFarMidpt(ply, maxidx, endidx, res, acc);
            }

        }

        /// <summary>
        /// Build poly - sharpen edges 
        /// </summary>
        /// <param name="poly"></param>
        /// <returns></returns>
        public static Poly2d SharpenPolyInnerCorners(Poly2d poly)
        {
            Poly2d copy = new Poly2d(poly);
            for (int i = 0; i < poly.EdgeCount; i++)
            {
                if (poly.Arc(i).Length < 1.01)
                {
                    Line2d arc0 = Line2d.CreateFromArc(poly.Arc(i - 1));//одна полилиния 
                    Line2d arc1 = Line2d.CreateFromArc(poly.Arc(i + 1));//вторая...

                    Vector2d a = arc0.Start - arc0.End; //совместим их начало, узнаем 
                    Vector2d b = arc1.End - arc1.Start; //угол между полилиниями
                    double ang = a.AngleCCW(b);//найдем угол 

                    if (ang > Math.PI)
                    {
                        Point2d targ = CalcTargPt(arc0, arc1);
                        // Changes go to copy, so the tests for later edges still read the
                        // unchanged input.
                        copy.Points[i] = new PolyPoint2d(targ);
                        copy.Points[(i + 1) % copy.NodeCount] = new PolyPoint2d(targ);
                    }
                }
            }
            return copy;
        }

        private static bool IsAligned(Line2d lin)
        {
            return Calc.IsZero(lin.DX, 1E-06) || Calc.IsZero(lin.DY, 1E-06);
        }

        /// <summary>
        /// Keeps the end of whichever neighbour is axis-aligned; if both or neither are aligned, it
        /// uses the midpoint between them.
        /// </summary>
        private static Point2d CalcTargPt(Line2d prev, Line2d next)
        {
            if (IsAligned(prev))
            {
                if (IsAligned(next))
                {
                    return new Line2d(prev.End, next.Start).MidPoint;
                }
                return new Point2d(prev.End);
            }
            if (IsAligned(next))
            {
                return next.Start;
            }
            return new Line2d(prev.End, next.Start).MidPoint;
        }

        /// <summary>
        /// Build poly - filter edges
        /// </summary>
        /// <param name="te"></param>
        /// <param name="ply"></param>
        /// <param name="dist"></param>
        /// <returns></returns>
        internal static List<int> FilterTurningEdges(List<int> te, Poly2d ply, double dist)
        {
            if (te.Count <= 0)
                return te;
            List<int> fte = new List<int>();
            fte.Add(te[0]);

            for (int i = 1; i < te.Count; i++)
            {
                //Проверять от предыдущего числа fte[fte.Count - 1]до следующего из te[i+1] 
                Arc2d arc = ply.Arc(fte[fte.Count - 1]);
                Arc2d cur = ply.Arc(te[i]);
                // The next edge index wraps, so the last edge is tested against the first.
                Arc2d next = ply.Arc(te[(i + 1) % te.Count]);
                Line2d closer = new Line2d(arc.MidPoint, next.MidPoint);

                if (arc.MidPoint.Distance(cur.MidPoint) > dist &&
                   closer.Distance(cur.MidPoint) > dist)
                    fte.Add(te[i]);
            }

            return fte;
        }
    }


    public class TracerSettings
    {
        /// <summary>
        /// Should we create single polyline, and not an edge
        /// </summary>
        public bool CenterLine;
        /// <summary>
        /// Alpha threshold used to cut off splines 
        /// </summary>
        public double AlphaMax = 1.0; //How smooth the traced region should be? 
                                      //0 means no smoothing so results are straight line segments
                                      // 1.33 is results derived from straight line segments
                                      // bigger than 4/3 won't get you smoother results, 
                                      // just less spikes

        /// <summary>
        /// Spline flattening tolerance
        /// This determines "how close is close enough" in the context of
        /// spline fitting error
        /// </summary>
        public double FlattenTol = 0.01;
        /// <summary>
        /// Do edge smoothing?
        /// </summary>
        public bool Smoothing = true;
    }
}
