using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public class DirectionSort
    {
        /// <summary>
        /// Orders the polys into rows and returns each with a flag that is true when it is cut from
        /// End to Start. The caller's list is emptied, since each row removes the polys it takes.
        /// startpos is advanced to the exit point of each row in turn.
        /// </summary>
        public static List<Pair<Poly2d, bool>> Sort(List<Poly2d> polys, Point2d startpos)
        {
            List<Pair<Poly2d, bool>> res = new List<Pair<Poly2d, bool>>();
            List<Pair<Poly2d, bool>> row = new List<Pair<Poly2d, bool>>();

            while (true)
            {
                row = CollectNextRow(polys, startpos);

                // An empty row only comes back once polys is empty, and every other row removes at
                // least one poly, so the loop ends.
                if (row.Count <= 0)
                    break;

                CutNextRow(row, res, ref startpos);
            }

            return res;
        }

        static void CutNextRow(List<Pair<Poly2d, bool>> row, List<Pair<Poly2d, bool>> res, ref Point2d lastpos)
        {
            // pf is where cutting enters the row and pb is where it leaves, each taken from the
            // flag of the end poly.
            Point2d pf = row[0].Second ? row[0].First.End : row[0].First.Start;
            Point2d pb = row[row.Count - 1].Second ? row[row.Count - 1].First.Start : row[row.Count - 1].First.End;

            // We need the distance from lastpos, because pf and pb are swapped depending on reversed state
            double df = lastpos.Distance(pf);
            double db = lastpos.Distance(pb);

            // On a tie the row is kept in forward order.
            if (db < df)
            {
                // start backside first, so reverse row
                row.Reverse();

                // and memorize that they all should be reversed
                foreach (var p in row)
                    p.Second = !p.Second;

                // take the last position of the row
                lastpos = pf;
            }
            else
            {
                // forward is better, in this case we can take pb that is equal to db
                lastpos = pb;
            }

            res.AddRange(row);
        }

        // We find all polys that are on the direct way to the current start point
        static List<Pair<Poly2d, bool>> CollectNextRow(List<Poly2d> polys, Point2d lastpos)
        {
            List<Pair<Poly2d, bool>> res = new List<Pair<Poly2d, bool>>();

            if (polys.Count <= 0) return res;

            int best = -1;
            double bestd = 0;

            for (int i = 0; i < polys.Count; i++)
            {
                double d = polys[i].Distance(lastpos);

                if (best < 0 || d < bestd) { best = i; bestd = d; }

                // don't use reversed distance for minimization, it could be min only when reversed but must be measured for next poly instead of first one
            }

            res.Add(new Pair<Poly2d, bool>(polys[best], false));
            polys.RemoveAt(best);


            // At this point we can either search in forward or in backward directions.
            // Which is better depends on how many steps we can go on. Therefore we 
            // loop in both directions until there is no more poly

            while (true)
            {
                // pb and vb are the entry of the first cut and a unit vector pointing back from
                // it. pf and vf are the exit of the last cut and its onward direction.
                CalcBck(res[0], out Point2d pb, out Vector2d vb);

                CalcFwd(res[res.Count - 1], out Point2d pf, out Vector2d vf);

                Find(pb, vb, polys, out Poly2d polyf, out bool revf);

                Find(pf, vf, polys, out Poly2d polyt, out bool revt);

                // A poly found behind the row must leave where the row starts. A match on its
                // Start (revf false) is therefore cut reversed, which is why the flag is inverted.
                if (polyf != null)
                {
                    // Add first, because we need to cut
                    res.Insert(0, new Pair<Poly2d, bool>(polyf, !revf));
                }

                if (polyt != null)
                {
                    res.Add(new Pair<Poly2d, bool>(polyt, revt));
                }

                if (polyf == null && polyt == null)
                    break;
            }

            return res;
        }


        /// <summary>
        /// Draws the poly in colour col and marks the point where its cut begins.
        /// </summary>
        static void PlotPolyAndStart(Pair<Poly2d, bool> pl, int col)
        {
            CadAPI.AddPoly(pl.First, col);
            CadAPI.AddPoint(pl.Second ? pl.First.End : pl.First.Start, col);
        }

        /// <summary>
        /// Picks the poly with an endpoint closest to the ray from pt along dir, and removes it
        /// from polys. rev is true when the match was its End. pl stays null when no endpoint
        /// qualifies.
        /// </summary>
        static void Find(Point2d pt, Vector2d dir, List<Poly2d> polys, out Poly2d pl, out bool rev)
        {
            pl = null;
            rev = false;

            int best = -1;
            double bestd = -1;

            // A double point is preferred    

            for (int i = 0; i < polys.Count; i++)
            {
                Line2d l = new Line2d(pt, pt + dir);

                Point2d cp = l.ClosestPointInfinite(polys[i].Start);

                // Only endpoints that do not lie behind pt along dir are considered.
                if (l.Param(cp) >= 0)
                {
                    double d = cp.Distance(polys[i].Start);

                    // From pt to closestpoint on infinite line to poly point plus poly point to poly end
                    // shortest distance is indication for double direction
                    double phypo = d + polys[i].Start.Distance(pt);

                    // The endpoint must lie within 1 unit of the ray and has the lowest offset
                    // plus straight distance. With pt (0,0) and dir (1,0), (3,0.9) scores
                    // 0.9+3.13=4.03 and beats (5,0.5) at 0.5+5.02=5.52. Strict < keeps the earlier
                    // candidate, and Start wins a tie with End of the same poly.
                    if ((d < 1) && (best < 0 || phypo < bestd))
                    {
                        bestd = phypo; best = i; rev = false;
                    }
                }

                cp = l.ClosestPointInfinite(polys[i].End);

                if (l.Param(cp) >= 0)
                {
                    double d = cp.Distance(polys[i].End);

                    // From pt to closestpoint on infinite line to poly point plus poly point to poly end
                    // shortest distance is indication for double direction
                    double phypo = d + polys[i].End.Distance(pt);

                    if ((d < 1) && (best < 0 || phypo < bestd))
                    {
                        bestd = phypo; best = i; rev = true;
                    }
                }
            }

            if (best >= 0)
            {
                pl = polys[best];
                polys.RemoveAt(best);
            }
        }

        /// <summary>
        /// A reversed poly is entered at parameter 1, where its own angle already points back.
        /// Otherwise it is entered at 0 and the angle is turned by PI.
        /// </summary>
        private static void CalcBck(Pair<Poly2d, bool> pl, out Point2d start, out Vector2d bck)
        {
            if (pl.Second)
            {
                start = pl.First.Eval(1, out double angle);
                bck = Vector2d.CreateFromAngleAndLength(angle, 1);
            }
            else
            {
                start = pl.First.Eval(0, out double angle);
                bck = Vector2d.CreateFromAngleAndLength(angle + Math.PI, 1);
            }
        }

        /// <summary>
        /// Mirror of CalcBck: the exit is at parameter 0 for a reversed poly, with the angle turned
        /// by PI.
        /// </summary>
        private static void CalcFwd(Pair<Poly2d, bool> pl, out Point2d end, out Vector2d fwd)
        {
            if (pl.Second)
            {
                end = pl.First.Eval(0, out double angle);
                fwd = Vector2d.CreateFromAngleAndLength(angle + Math.PI, 1);
            }
            else
            {
                end = pl.First.Eval(1, out double angle);
                fwd = Vector2d.CreateFromAngleAndLength(angle, 1);
            }
        }

        /// <summary>
        /// The direction the last cut in res finishes in, built the same way as in CalcFwd.
        /// </summary>
        private static Vector2d LastDir(List<Pair<Poly2d, bool>> res)
        {
            Pair<Poly2d, bool> lastres = res[res.Count - 1];
            double ang = 0;

            if (lastres.Second)
            {
                lastres.First.Eval(0, out ang);
                return Vector2d.CreateFromAngleAndLength(ang + Math.PI, 1);
            }
            else
            {
                lastres.First.Eval(1, out ang);
                return Vector2d.CreateFromAngleAndLength(ang, 1);
            }
        }

        private static Point2d LastPos(List<Pair<Poly2d, bool>> res)
        {
            Pair<Poly2d, bool> lastres = res[res.Count - 1];

            if (lastres.Second)
                return lastres.First.Start;
            else
                return lastres.First.End;
        }

        /// <summary>
        /// Moves the best-weighted poly from pnts to the end of res. When every candidate is
        /// rejected for dir, it retries with a null dir, which weighs by plain distance only.
        /// </summary>
        private static void FindClosestAndRemove(LinkedList<Poly2d> pnts, List<Pair<Poly2d, bool>> res, Point2d lastpos, Vector2d dir)
        {
            LinkedListNode<Poly2d> p = pnts.First;

            LinkedListNode<Poly2d> best = null;
            bool rev = false;
            double bestd = -1;

            while (p != null)
            {
                double d = CalcWeight(p.Value, false, lastpos, dir);

                if (d >= 0)
                    if (best == null || d < bestd)
                    {
                        rev = false; bestd = d; best = p;
                    }

                d = CalcWeight(p.Value, true, lastpos, dir);

                if (d >= 0)
                    if (best == null || d < bestd)
                    {
                        rev = true; bestd = d; best = p;
                    }

                p = p.Next;
            }

            if (best == null)
            {
                FindClosestAndRemove(pnts, res, lastpos, null);
                return;
            }

            pnts.Remove(best);
            res.Add(new Pair<Poly2d, bool>(best.Value, rev));
        }

        /// <summary>
        /// Returns -1 for an endpoint behind lastpos or a cut that turns more than 90° from dir.
        /// Otherwise it returns distance plus offset from the line: lastpos (0,0), dir (1,0), cp
        /// (4,3) gives 5+3=8.
        /// </summary>
        private static double CalcWeight(Poly2d pl, bool reversed, Point2d lastpos, Vector2d dir)
        {
            Point2d cp = reversed ? pl.End : pl.Start;

            if (dir == null)
                return lastpos.Distance(cp);

            double dist = lastpos.Distance(cp);

            Line2d fwd = new Line2d(lastpos, lastpos + dir);
            Point2d fwdp = fwd.ClosestPointInfinite(cp);

            if (fwd.Param(fwdp) < 0)
                return -1;

            Vector2d v = GetCutDir(pl, reversed);

            if (Math.Abs(dir.DifferentialAngle(v)) > Math.PI / 2)
                return -1;

            return dist + fwdp.Distance(cp);
        }

        private static Vector2d GetCutDir(Poly2d pl, bool reversed)
        {
            double ang = 0;

            if (reversed)
            {
                pl.Eval(0, out ang);
                return Vector2d.CreateFromAngleAndLength(ang + Math.PI, 1);

            }
            else
            {
                pl.Eval(1, out ang);
                return Vector2d.CreateFromAngleAndLength(ang, 1);
            }
        }
    }
}
