/*
 * Computes feed rates for a bevel cut along a 3D point path, and also draws curvature diagnostics
 * into the CAD drawing. Execute and the static Calculate both pass copies of PrepCut3d points to
 * Calc. When the machine is in fixed-speed mode, has speed mode 0 or has any nonzero type, Calc
 * gives every point a table speed through FixedSpeed. Otherwise Calc fits arcs to the positions
 * (ArcFit), resamples them evenly (Measure) and plots curvature and cut-direction-length profiles.
 * The BevAbrInfo helpers hold a feed range from SpeedInfo and FeedRate for each piece of path.
 * They split each piece into acceleration, plateau and deceleration parts (SplitAndDivide,
 * DivideHigh, DivideAccDec), and Balance lowers feeds so that neighbouring pieces can ramp within
 * the acc and dec distances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.IO;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2.Bev5xV2
{
    partial class Abrasive5X : IUserCommand
    {
        #region Interface
        /// <summary>
        /// Reports the command's display name and unique id; the shortcut argument is passed by ref
        /// and left unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
			name      = "Prepcut Point3D Abrasive 5X v2";
            unique_id = "USER.BEVEL U5XV2";
        }
        #endregion
        #region Test

        /// <summary>
        /// Finds the bulge of a single arc from ply[idx1] to ply[idx2] that best fits the nodes
        /// between them. FindMin varies the bulge to minimise GetError, which is the worst distance
        /// from the arc to the in-between nodes and segment midpoints.
        /// </summary>
        public double GetBestFitBulge(Poly2d ply, int idx1, int idx2, double acc)
        {
            double min, max;
            // The out names cross over: min receives the 3-point bulge plus 1 and max receives it
            // minus 1. The FindMin call passes max before min, so the search runs from bulge-1 to
            // bulge+1 around the arc through the first, middle and last nodes.
            FindStartLimits(ply, out min, out max, idx1, idx2);
            double bulge = 0;
            // The tolerance handed to the search is a tenth of acc, with 20 as the iteration
            // argument. The result is written into bulge through the out parameter.
            DALVEREX.Genamo.Calc.FindMin((double bulge1, Object userdata) => { return GetError(ply, bulge1, idx1, idx2); }, null, acc * 0.1, 20, max, min, out bulge);
            return bulge;
        }

		/// <summary>
		/// Scores a candidate arc by the largest distance from it to each segment midpoint in
		/// idx1..idx2 and to each interior vertex. For idx1=0 and idx2=3, it checks the midpoints
		/// of segments 0-1, 1-2 and 2-3 and the vertices 1 and 2.
		/// </summary>
		private double GetError(Poly2d ply, double bulge, int idx1, int idx2)
		{
			Arc2d arc = new Arc2d(ply[idx1], ply[idx2], bulge);
			double maxdist = 0;
			for (int n = idx1; n < idx2; ++n)
			{
				Point2d m = (ply[n] + ply[n + 1]) * 0.5;
				double d = arc.Distance(m);
				if (d > maxdist)
				{
					maxdist = d;
				}
				// The start vertex is skipped because the arc is built through ply[idx1]. The end
				// vertex is never visited because the loop stops at idx2-1.
				if (n != idx1)
				{
					d = arc.Distance(ply[n]);
					if (d > maxdist)
					{
						maxdist = d;
					}
				}
			}
			return maxdist;
		}

		/// <summary>
		/// Builds the arc through the first node, the node at the integer midpoint index and the
		/// last node. It returns that arc's bulge plus and minus 1 as the bounds for
		/// GetBestFitBulge's search.
		/// </summary>
		private void FindStartLimits(Poly2d ply, out double maxBulge, out double minBulge, int idx1, int idx2)
		{
			int idxmid = (idx1 + idx2) / 2;
			Point2d ptmid = ply[idxmid];
			Arc2d arc = Arc2d.Create3p(ply[idx1], ptmid, ply[idx2]);
			maxBulge = arc.Bulge + 1;
			minBulge = arc.Bulge - 1;
		}

        /// <summary>
        /// Finds where two arcs are farthest apart, measured from points on minor to their closest
        /// points on major. It searches the first and second halves of minor's parameter range
        /// separately, so that one local maximum in each half can be found.
        /// </summary>
        public static void MaxErrorPoints(Arc2d major, Arc2d minor, out Point2d majorpt, out Point2d minorpt)
        {
			double minparam1;
            // FindMin minimises, so the distance is negated to locate the parameter in [0, 0.5]
            // where minor lies farthest from major.
            DALVEREX.Genamo.Calc.FindMin((double param, Object data) =>
			{
				Point2d p1 = minor.Eval(param);
				return -major.Distance(p1);
			}, null, 0.001, 100, 0, 0.5, out minparam1);

			double minparam2;
			DALVEREX.Genamo.Calc.FindMin((double param, Object data) =>
			{
				Point2d p1 = minor.Eval(param);
				return -major.Distance(p1);
			}, null, 0.001, 100, 0.5, 1, out minparam2);

			Point2d p1mine = minor.Eval(minparam1);
			Point2d p1majore = major.ClosestPoint(p1mine);

			Point2d p2mine = minor.Eval(minparam2);
			Point2d p2majore = major.ClosestPoint(p2mine);

			// Of the two half-range candidates, the pair with the larger squared separation is
			// returned: the point on minor and its closest point on major.
			if (p1mine.SquaredDistance(p1majore) > p2mine.SquaredDistance(p2majore))
			{
				minorpt = p1mine;
				majorpt = p1majore;
			}
			else
			{
				minorpt = p2mine;
				majorpt = p2majore;
			}
		}




        /// <summary>
        /// Approximates a 3D polyline by a chain of arcs within acc. It first grows arcs greedily
        /// from each start node, trying the most curved nodes as end points first. It then merges
        /// neighbouring arcs wherever one arc over the combined node range still fits. Node
        /// curvature comes from SimpliPoly.Curvature4 at scale 1. Fewer than two nodes leave arcs
        /// empty, and arcs[0] then throws.
        /// </summary>
        List<Arc3d> ArcFit(Poly3d pl, double acc)
        {
            //--------------------------------------------------------------------
            // Keep track of what the scale is at each location
            //--------------------------------------------------------------------
            List<double> scl = SimpliPoly.Curvature4(pl, 1);

            //--------------------------------------------------------------------
            // Split the polyline at the obvious top bottom boundaries
            //--------------------------------------------------------------------
            List<Pair<int, double>> hvals = new List<Pair<int, double>>();
            for (int n = 0; n < scl.Count; ++n)
            {
                hvals.Add(new Pair<int, double>(n, scl[n]));
            }
            int idx = 0;
            List<Arc3d> arcs = new List<Arc3d>();
            List<Pair<int, int>> pid = new List<Pair<int, int>>();
            int c1 = 0, c2 = 0, c3 = 0;

            // Each pass accepts one arc from node idx to some later node i1 and moves idx to i1.
            // This repeats until the last node is reached.
            while (idx < pl.NodeCount - 1)
            {
                hvals.Clear();
                for (int n = idx + 1; n < scl.Count; ++n)
                {
                    hvals.Add(new Pair<int, double>(n, scl[n]));
                }
                hvals.Sort((Pair<int, double> a, Pair<int, double> b) => { return b.Second.CompareTo(a.Second); });
                // i1 starts as the most curved node anywhere after idx. The candidate end nodes
                // are then limited to idx+1..i1 and retried from most to least curved.
                int i1 = hvals[0].First;
                hvals.Clear();
                for (int n = idx + 1 ; n <= i1 ; ++n)
                {
                    hvals.Add(new Pair<int, double>(n, scl[n] ));
                }
                hvals.Sort((Pair<int, double> a, Pair<int, double> b) => { return b.Second.CompareTo(a.Second); });
                // The loop always ends with an accepted arc. Node idx+1 is always among the
                // candidates, and a one-segment step is accepted without any accuracy check.
                for (int n = 0;n < hvals.Count;++n)
                {
                    i1 = hvals[n].First;

                    //--------------------------------------------------------------------
                    // Single line
                    //--------------------------------------------------------------------
                    if (i1 == idx + 1)
                    {
                        Arc3d arc = new Arc3d(pl[idx], pl[i1]);
                        arcs.Add(arc);
                        pid.Add(new Pair<int, int>(idx, i1));
                        idx = i1;
                        ++c1;
                        break;
                    }
                    else
                    {
                        //--------------------------------------------------------------------
                        // If se-direction is supplied on static use that
                        //--------------------------------------------------------------------
                        Arc3d arc;
                        if (arcs.Count > 0)
                        {
                            // After the first arc, a tangent-continuous arc is tried first: it
                            // starts along the end tangent of the previous arc. It is kept only if
                            // every node and midpoint in idx..i1 lies within acc.
                            arc = new Arc3d(pl[idx], pl[i1], arcs[arcs.Count - 1].Tangent(1.0));
                            if (IsArcValid(arc, idx, i1, acc, pl))
                            {
                                arcs.Add(arc);
                                pid.Add(new Pair<int, int>(idx, i1));
                                idx = i1;
                                ++c2;
                                break;
                            }
                        }

                        // If there is no earlier arc, or the tangent arc fails, a 3-point arc is
                        // tried through idx, the middle node index and i1. For idx=4 and i1=9 the
                        // middle node is 6.
                        arc = new Arc3d(pl[idx], pl[(idx + i1) / 2], pl[i1]);
                        if (IsArcValid(arc, idx, i1, acc, pl))
                        {
                            arcs.Add(arc);
                            pid.Add(new Pair<int, int>(idx, i1));
                            idx = i1;
                            ++c3;
                            break;
                        }
                    }
                }
            }
            //--------------------------------------------------------------------
            // Combine the arcs
            //--------------------------------------------------------------------
            List<Arc3d> newarcs = new List<Arc3d>();
            // Merging pass. n1 is the first node of the arc currently being extended, and each
            // following arc's end node n2 is tested for absorption into it.
            newarcs.Add(arcs[0]);
            int n1 = pid[0].First;
            for (int i = 1; i < arcs.Count; ++i)
            {
                int n2 = pid[i].Second;

                // arc1 keeps the start tangent of the merged arc and ends at n2. If it fits, the
                // following arc disappears into the merged one.
                Arc3d arc1 = new Arc3d(pl[n1], pl[n2], newarcs[newarcs.Count - 1].Tangent(0.0));
                // arc2 is built backward from n2 with the reversed end tangent of arc i, then
                // reversed. This gives an arc from n1 to n2 that keeps arc i's outgoing direction.
                Arc3d arc2 = new Arc3d(pl[n2], pl[n1], -arcs[i].Tangent(1.0));
                arc2.Reverse();
                if (IsArcValid(arc1, n1, n2, acc, pl))
                {
                    newarcs[newarcs.Count - 1] = arc1;
                }
                else if (IsArcValid(arc2, n1, n2, acc, pl))
                {
                    newarcs[newarcs.Count - 1] = arc2;
                }
                else
                {
                    // Neither single arc fits, so arc i starts a new merged arc and n1 moves to
                    // its start node.
                    newarcs.Add(arcs[i]);
                    n1 = pid[i].First;
                }
            }
            //--------------------------------------------------------------------
            return newarcs;
        }

        /// <summary>
        /// Checks that an arc built through pl[idx1] and pl[idx2] lies within acc of every interior
        /// vertex and every segment midpoint between them. It returns false at the first point that
        /// is too far away.
        /// </summary>
        bool IsArcValid(Arc3d a, int idx1, int idx2, double acc, Poly3d pl)
        {
            for (int n = idx1; n < idx2; ++n)
            {
                Line3d l = new Line3d(pl[n], pl[n + 1]);
                if (n != idx1)
                {
                    if (a.Distance(l.Start) > acc)
                    {
                        return false;
                    }
                }
                if (a.Distance(l.MidPoint) > acc)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// The 2D form of the 3D ArcFit: greedy arc growth by descending curvature, then merging of
        /// neighbours. It returns the merged arcs joined into one Poly2d.
        /// </summary>
        Poly2d ArcFit(Poly2d pl, double acc)
        {
            //--------------------------------------------------------------------
            // Keep track of what the scale is at each location
            //--------------------------------------------------------------------
            List<double> scl = SimpliPoly.Curvature4(pl, 1);

            //--------------------------------------------------------------------
            // Split the polyline at the obvious top bottom boundaries
            //--------------------------------------------------------------------
            List<Pair<int, double>> hvals = new List<Pair<int, double>>();
            for (int n = 0; n < scl.Count; ++n)
            {
                hvals.Add(new Pair<int, double>(n, scl[n]));
            }
            int idx = 0;
            List<Arc2d> arcs = new List<Arc2d>();
            List<Pair<int, int>> pid = new List<Pair<int, int>>();
            int c1 = 0, c2 = 0, c3 = 0;

            while (idx < pl.NodeCount - 1)
            {
                hvals.Clear();
                for (int n = idx + 1; n < scl.Count; ++n)
                {
                    hvals.Add(new Pair<int, double>(n, scl[n]));
                }
                hvals.Sort((Pair<int, double> a, Pair<int, double> b) => { return b.Second.CompareTo(a.Second); });
                int i1 = hvals[0].First;
                hvals.Clear();
                for (int n = idx + 1; n <= i1; ++n)
                {
                    hvals.Add(new Pair<int, double>(n, scl[n]));
                }
                hvals.Sort((Pair<int, double> a, Pair<int, double> b) => { return b.Second.CompareTo(a.Second); });
                for (int n = 0; n < hvals.Count; ++n)
                {
                    i1 = hvals[n].First;

                    //--------------------------------------------------------------------
                    // Single line
                    //--------------------------------------------------------------------
                    if (i1 == idx + 1)
                    {
                        // A bulge of 0 makes the one-segment step a straight line.
                        Arc2d arc = new Arc2d(pl[idx], pl[i1], 0);
                        arcs.Add(arc);
                        pid.Add(new Pair<int, int>(idx, i1));
                        idx = i1;
                        ++c1;
                        break;
                    }
                    else
                    {
                        //--------------------------------------------------------------------
                        // If se-direction is supplied on static use that
                        //--------------------------------------------------------------------
                        Arc2d arc;
                        if (arcs.Count > 0)
                        {
                            // CreateSED builds the arc from its start, its end and its start
                            // direction. That direction is the previous arc's EndTangent, which
                            // keeps the chain tangent-continuous.
                            arc = Arc2d.CreateSED(pl[idx], pl[i1], arcs[arcs.Count - 1].EndTangent);
                            if (IsArcValid(arc, idx, i1, acc, pl))
                            {
                                arcs.Add(arc);
                                pid.Add(new Pair<int, int>(idx, i1));
                                idx = i1;
                                ++c2;
                                break;
                            }
                        }

                        arc = Arc2d.Create3p(pl[idx], pl[(idx + i1) / 2], pl[i1]);
                        if (IsArcValid(arc, idx, i1, acc, pl))
                        {
                            arcs.Add(arc);
                            pid.Add(new Pair<int, int>(idx, i1));
                            idx = i1;
                            ++c3;
                            break;
                        }
                    }
                }
            }
            //--------------------------------------------------------------------
            // Combine the arcs
            //--------------------------------------------------------------------
            List<Arc2d> newarcs = new List<Arc2d>();
            newarcs.Add(arcs[0]);
            int n1 = pid[0].First;
            for (int i = 1; i < arcs.Count; ++i)
            {
                int n2 = pid[i].Second;
                Arc2d arc1 = Arc2d.CreateSED(pl[n1], pl[n2], newarcs[newarcs.Count - 1].StartTangent);
                // Adding PI reverses the end tangent angle of arc i, so the arc built from n2 back
                // to n1 leaves n2 against arc i's direction. After Reverse it runs n1 to n2 and
                // ends along arc i's tangent.
                Arc2d arc2 = Arc2d.CreateSED(pl[n2], pl[n1], arcs[i].EndTangent + Math.PI);
                arc2.Reverse();
                if (IsArcValid(arc1, n1, n2, acc, pl))
                {
                    newarcs[newarcs.Count - 1] = arc1;
                }
                else if (IsArcValid(arc2, n1, n2, acc, pl))
                {
                    newarcs[newarcs.Count - 1] = arc2;
                }
                else
                {
                    newarcs.Add(arcs[i]);
                    n1 = pid[i].First;
                }
            }
            //--------------------------------------------------------------------
            arcs = newarcs;
            // The merged arcs are appended in order into one polyline.
            Poly2d res = new Poly2d();
            foreach (Arc2d arc in arcs)
            {
                res.Add(arc);
            }
            return res;
        }

        /// <summary>
        /// 2D counterpart of IsArcValid: it checks interior vertices and segment midpoints between
        /// idx1 and idx2 against acc.
        /// </summary>
        bool IsArcValid(Arc2d a, int idx1, int idx2, double acc, Poly2d pl)
        {
            for (int n = idx1; n < idx2; ++n)
            {
                Line2d l = new Line2d(pl[n], pl[n + 1]);
                if (n != idx1)
                {
                    if (a.Distance(l.Start) > acc)
                    {
                        return false;
                    }
                }
                if (a.Distance(l.MidPoint) > acc)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Asks the user for a part, then uses the first PrepCut3d among the part's operations. It
        /// returns without action if no part is chosen, no such operation exists or material and
        /// machine cannot be obtained.
        /// </summary>
        public void Execute()
        {
			LinkListNode<Entity> part_node = CamAPI.SelectPart();
			if (part_node == null)
			{
				return;
			}
            EntityPart part = part_node.Data as EntityPart;
            PrepCut3d prep = null;
            foreach (object op in part.Part.Operations)
            {
                if (op is PrepCut3d)
                {
                    prep = op as PrepCut3d;
                    break;
                }
            }
            if (prep == null)
            {
                return;
            }
            Material2 mat;
            Machine2 mac;
            if (!CamAPI.GetMatMac(out mat, out mac))
            {
                return;
            }
            // Runs Calc with debug set; the returned point list is not used here.
            Calc(prep.points, mat, mac, prep.quality, true);
		}

        /// <summary>
        /// Static entry point that runs Calc on a new instance without debug output.
        /// </summary>
        static public List<PrepCut3d.Point3DVec> Calculate(List<PrepCut3d.Point3DVec> pts, Material2 mat, Machine2 mac, Quality q)
        {
			Abrasive5X b = new Abrasive5X();
            return b.Calc(pts, mat, mac, q);
		}

		#endregion

		#region Methods
		/// <summary>
		/// Draws a curvature diagnostic for the XY projection of a polyline. Each interior node
		/// gets two half-segments coloured by its Curvature4 value divided by PI. An optional
		/// stroke perpendicular to the local direction has length 10 times that value. The min and
		/// max are echoed.
		/// </summary>
		void Test(Poly3d pl)
        {
            int s = 1;
            CoreAPI.GetInt(ref s, "scale", null, null);
            List<double> h = SimpliPoly.Curvature4(pl, s);
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (double d in h)
            {
                if (d < min)
                {
                    min = d;
                }
                if (d > max)
                {
                    max = d;
                }
            }
            ColorMap m = new ColorMap();
            m.Add(0, Color.Green);
            m.Add(0.1, Color.Yellow);
            m.Add(0.3, Color.Red);
            m.Add(1.0, Color.Purple);
            bool vecplot = CoreAPI.GetYesNo("Plot Vecplot", true) == 1;
            for (int n = 1; n < pl.NodeCount - 1; ++n)
            {
                Point2d p0 = new Point2d(pl[n].x, pl[n].y);
                Point2d pm = new Point2d(pl[n - 1].x, pl[n - 1].y);
                Point2d pp = new Point2d(pl[n + 1].x, pl[n + 1].y);
                double hval = h[n];
                // Dividing by PI maps the Curvature4 value onto the 0..1 range of the colour map:
                // 0 green, 0.1 yellow, 0.3 red, 1.0 purple.
                hval /= Math.PI;
                Color c = m.Get(hval);
                Line2d l1 = new Line2d(pm, p0);
                Line2d l2 = new Line2d(p0, pp);
                Line2d p1 = new Line2d(p0, l1.MidPoint);
                Line2d p2 = new Line2d(p0, l2.MidPoint);
                CadAPI.AddLine(p1, -ColorUtil.ColorToRGB(c));
                CadAPI.AddLine(p2, -ColorUtil.ColorToRGB(c));
                Vector2d v1 = new Vector2d(pm, p0);
                Vector2d v2 = new Vector2d(p0, pp);
                // A repeated node gives a zero-length vector. It is replaced by the Y axis so
                // Normalize is never called on zero length.
                if (v1.Length > 0)
                {
                    v1.Normalize();
                }
                else
                {
                    v1 = new Vector2d(0, 1);
                }
                if (v2.Length > 0)
                {
                    v2.Normalize();
                }
                else
                {
                    v2 = new Vector2d(0, 1);
                }
                if (vecplot)
                {
                    // The average of the incoming and outgoing unit directions, rotated by 270
                    // degrees, gives a stroke across the path at the node.
                    Vector2d vx = (v1 + v2) / 2;
                    vx.Length = hval * 10;
                    vx.Rotate270();
                    CadAPI.AddLine(new Line2d(p0.x, p0.y, p0.x + vx.x, p0.y + vx.y), -ColorUtil.ColorToRGB(c));
                }
            }
            CoreAPI.EchoLine(min.ToString() + " : " + max.ToString());
        }

  
        /// <summary>
        /// Variant of Test that uses SimpliPoly.Curvature on the XY points. Values are normalised
        /// to 0..1 by the observed min and max, and every interior node gets a stroke of length 5
        /// times the normalised value.
        /// </summary>
        void Test2(Poly3d pl)
        {

            List<Point2d> pts = new List<Point2d>();
            foreach (Point3d p in pl.Points)
            {
                pts.Add(new Point2d(p.x, p.y));
            }


            List<double> hvals = SimpliPoly.Curvature(pts);

            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (double d in hvals)
            {
                if (d < min)
                {
                    min = d;
                }
                if (d > max)
                {
                    max = d;
                }
            }

            ColorMap m = new ColorMap();
            m.Add(0, Color.Green);
            m.Add(0.5, Color.Red);
            m.Add(1.0, Color.Yellow);
            for (int n = 1; n < pts.Count - 1; ++n)
            {
                Point2d p0 = new Point2d(pts[n].x, pts[n].y);
                Point2d pm = new Point2d(pts[n - 1].x, pts[n - 1].y);
                Point2d pp = new Point2d(pts[n + 1].x, pts[n + 1].y);
                double h = hvals[n];
                // Linear rescale so that the smallest value maps to 0 and the largest to 1.
                h = (h - min) / (max - min);
                Color c = m.Get(h);
                Line2d l1 = new Line2d(pm, p0);
                Line2d l2 = new Line2d(p0, pp);
                Line2d p1 = new Line2d(p0, l1.MidPoint);
                Line2d p2 = new Line2d(p0, l2.MidPoint);
                CadAPI.AddLine(p1, -ColorUtil.ColorToRGB(c));
                CadAPI.AddLine(p2, -ColorUtil.ColorToRGB(c));
                Vector2d v1 = new Vector2d(pm, p0);
                Vector2d v2 = new Vector2d(p0, pp);
                if (v1.Length > 0)
                {
                    v1.Normalize();
                }
                else
                {
                    v1 = new Vector2d(0, 1);
                }
                if (v2.Length > 0)
                {
                    v2.Normalize();
                }
                else
                {
                    v2 = new Vector2d(0, 1);
                }
                Vector2d vx = (v1 + v2) / 2;
                vx.Length = h * 5;
                vx.Rotate270();
                CadAPI.AddLine(new Line2d(p0.x, p0.y, p0.x + vx.x, p0.y + vx.y), -ColorUtil.ColorToRGB(c));
            }
            CoreAPI.EchoLine(min.ToString() + " : " + max.ToString());
        }

        /// <summary>
        /// Colours each interior point by the Curvature class's estimate with threshold 0.0002,
        /// normalised between the lowest and highest values. It draws a cyan stroke of length 20
        /// times that value across the path.
        /// </summary>
        void TestOLD(List<Point2d> cpts)
        {
            Curvature c = new Curvature(cpts);

            c.MinScale();
            c.MaxScale();
            double min = double.MaxValue;
            double max = double.MinValue;
            List<double> values = new List<double>();
            for (int n = 0; n < cpts.Count; ++n)
            {
                double val = c.GetCurvature(n, 0.0002);
                values.Add(val);
                if (val < min)
                {
                    min = val;
                }
                if (val > max)
                {
                    max = val;
                }
            }

            ColorMap m = new ColorMap();
            m.Add(0, Color.Green);
            m.Add(0.5, Color.Red);
            m.Add(1.0, Color.Yellow);
            for (int n = 1; n < cpts.Count - 1; ++n)
            {
                double h = values[n];
                h = (h - min) / (max - min);
                Color cc = m.Get(h);

                Line2d l1 = new Line2d(cpts[n - 1], cpts[n]);
                Line2d l2 = new Line2d(cpts[n], cpts[n + 1]);
                CadAPI.AddLine(new Line2d(l1.MidPoint, l2.MidPoint), -ColorUtil.ColorToRGB(cc));
                Point2d pt = cpts[n];
                Point2d pptx = cpts[n - 1];
                Point2d pptx2 = cpts[n + 1];


                Vector2d v1 = new Vector2d(pptx, pt);
                Vector2d v2 = new Vector2d(pt, pptx2);
                if (v1.Length > 0)
                {
                    v1.Normalize();
                }
                else
                {
                    v1 = new Vector2d(0, 1);
                }
                if (v2.Length > 0)
                {
                    v2.Normalize();
                }
                else
                {
                    v2 = new Vector2d(0, 1);
                }
                Vector2d vx = (v1 + v2) / 2;
                vx.Length = h * 20;
                vx.Rotate270();

                CadAPI.AddLine(new Line2d(pt.x, pt.y, pt.x + vx.x, pt.y + vx.y), CadColor.Cyan);
            }
            CoreAPI.EchoLine(min.ToString() + " : " + max.ToString());
        }

        /// <summary>
        /// Resamples a chain of arcs at equal spacing close to d. The spacing is adjusted so that a
        /// whole number of steps covers the total length, and the chain's end point is always
        /// appended last.
        /// </summary>
        List<Point3d> Measure(List<Arc3d> arcs, double d)
        {
            double length = 0;
            foreach (Arc3d arc in arcs)
            {
                length += arc.Length;
            }
            int n = (int)(length / d);
            // For a total length of 1.05 and d=0.1, n is 10, so the spacing becomes 0.105 and the
            // samples fall at 0, 0.105, ... 0.945, followed by the end point.
            d = length / n;
            double p = 0;
            double curl = 0;
            List<Point3d> pts = new List<Point3d>();
            foreach (var arc in arcs)
            {
                double curlength = arc.Length;
                // Each arc is sampled while p lies within it. The cutoff at a tenth of a step
                // before the total length stops a sample from landing almost on the end point that
                // is appended afterwards.
                while (p < curl + curlength && (p < length - d * 0.1))
                {
                    double l = (p - curl) / curlength;
                    pts.Add(arc.Eval(l));
                    p += d;
                }
                curl += curlength;
            }
            // Adding the last arc's end point explicitly makes sure the resampled path ends
            // exactly where the chain ends.
            pts.Add(arcs[arcs.Count - 1].EndPoint);
            return pts;

        }



        /// <summary>
        /// Resamples an arc chain at spacing mlen while keeping arcs that are at least limlen long
        /// separate. Consecutive short arcs are resampled together as one run, and each long arc is
        /// resampled alone. The joined points become a Poly3d cleaned with a tolerance of a tenth
        /// of mlen.
        /// </summary>
        Poly3d Measure(List<Arc3d> arcs, double mlen, int limlen)
        {
            List<Point3d> pts = new List<Point3d>();

            List<Arc3d> larcs = new List<Arc3d>();

            foreach (Arc3d arc in arcs)
            {
                // A long arc first flushes any pending run of short arcs, so point order follows
                // arc order.
                if (arc.Length < limlen)
                {
                    larcs.Add(arc);
                }
                else
                {
                    if (larcs.Count() > 0)
                    {
                        pts.AddRange(Measure(larcs, mlen));
                    }
                    larcs.Clear();
                    larcs.Add(arc);
                    pts.AddRange(Measure(larcs, mlen));
                    larcs.Clear();
                }
            }

            if (larcs.Count() > 0)
            {
                pts.AddRange(Measure(larcs, mlen));
            }
            Poly3d pl = new Poly3d(pts);
            // Each resampled run ends on its own end point, which the next run starts from. Clean
            // is given a tenth of the spacing as its tolerance.
            pl.Clean(mlen * 0.1);
            return pl;
        }




        /// <summary>
        /// Works on copies of the input points, so the caller's list is not changed.
        /// </summary>
        private List<PrepCut3d.Point3DVec> Calc(List<PrepCut3d.Point3DVec> pointsin, Material2 mat, Machine2 mac, Quality quality, bool debug = false)
        {
            //--------------------------------------------------------------------
            // Setup
            //--------------------------------------------------------------------
            List<PrepCut3d.Point3DVec> points = new List<PrepCut3d.Point3DVec>();
            foreach (var p in pointsin)
            {
                points.Add(new PrepCut3d.Point3DVec(p));
            }

            // Fixed-speed mode, speed mode 0 or any machine type other than 0 takes the
            // table-speed path and returns the points with their feeds set.
            if (mac.SpeedMode == SpeedMode.FixedSpeed || mac.SpeedMode == 0 || mac.Type != 0)
            {
                return FixedSpeed(mat, mac, quality, points);
            }

			Poly3d pl = new Poly3d();
			foreach (var p in points)
			{
				pl.Add(p.Position);
			}
			// Fits arcs at 0.01 accuracy, then resamples at spacing 0.1, keeping arcs of length 3
			// or more separate. This gives evenly spaced nodes for Curvature4.
			var arcs = ArcFit(pl, 0.01);
			pl = Measure(arcs, 0.1, 3);


			List<double> hvals = SimpliPoly.Curvature4(pl, 1);
			var radvals = new List<double>();
			foreach (var pt in points)
			{
				radvals.Add(pt.CutDir.Length);
			}
			Poly2d pl1 = new Poly2d();
			Poly2d pl2 = new Poly2d();
			double d = 0;
			// Red graph: cumulative distance along the resampled path against 100 times the
			// curvature at each node.
			for (int n = 0; n < pl.NodeCount; ++n)
			{
				if (n > 0)
				{
					d = d + pl[n - 1].Distance(pl[n]);
				}
				pl1.Add(new Point2d(d, hvals[n] * 100));
			}
			d = 0;
			// Yellow graph: cumulative distance along the input points against each point's CutDir
			// length.
			for (int n = 0; n < points.Count; ++n)
			{
				if (n > 0)
				{
					d = d + points[n - 1].Position.Distance(points[n].Position);
				}
				pl2.Add(new Point2d(d, radvals[n]));
			}
			CadAPI.AddPoly(pl1, CadColor.Red);
			CadAPI.AddPoly(pl2, CadColor.Yellow);
			return null;
		}

  
        #region CalcOld
        /// <summary>
        /// Same setup as Calc: copy, fixed-speed shortcut, arc fit, resample and curvature. It then
        /// collects the high feed from SpeedInfo for each input point.
        /// </summary>
        private List<PrepCut3d.Point3DVec> CalcOLD(List<PrepCut3d.Point3DVec> pointsin, Material2 mat, Machine2 mac, Quality quality, bool debug = false)
        {
            //--------------------------------------------------------------------
            // Setup
            //--------------------------------------------------------------------
            List<PrepCut3d.Point3DVec> points = new List<PrepCut3d.Point3DVec>();
            foreach (var p in pointsin)
            {
                points.Add(new PrepCut3d.Point3DVec(p));
            }

            if (mac.SpeedMode == SpeedMode.FixedSpeed || mac.SpeedMode == 0 || mac.Type != 0)
            {
                return FixedSpeed(mat, mac, quality, points);
            }
            //--------------------------------------------------------------------
            // Create arcs
            //--------------------------------------------------------------------
            Poly3d pl = new Poly3d();
            foreach (var p in points)
            {
                pl.Add(p.Position);
            }
            var arcs = ArcFit(pl, 0.01);

            //--------------------------------------------------------------------
            // Check the arc length
            //--------------------------------------------------------------------
            pl = Measure(arcs, 0.1, 3);

            //--------------------------------------------------------------------
            // Check for sharp cornes
            //--------------------------------------------------------------------
            List<double> hvals = SimpliPoly.Curvature4(pl, 1);
            var feeds = new List<double>();
            foreach (var pt in pointsin)
            {
                double high, low;
                int steps;
                double acc, dec;
                // The length of CutDir is passed to SpeedInfo in the thickness position.
                SpeedInfo(mat, mac, quality, pt.CutDir.Length, out high, out low, out steps, out acc, out dec);
                feeds.Add(high);
            }

		return null;
        }
        #endregion
        #region CalcToolbox
        /// <summary>
        /// Adds the segment vectors ending at indices idx..idx+cnt-1, skipping index 0 and indices
        /// past the end. For idx=0 and cnt=3 this gives pts[2]-pts[0].
        /// </summary>
        Vector3d VecSum(List<Point3d> pts, int idx, int cnt)
        {
            Vector3d v = new Vector3d(0, 0, 0);
            for (int n = idx; n < idx + cnt; ++n)
            {
                if (n > 0 && n < pts.Count)
                {
                    v = v + new Vector3d(pts[n - 1], pts[n]);
                }
            }
            return v;
        }
        /// <summary>
        /// Plots feed against cumulative length. Each entry is placed at the start of its segment,
        /// because its top length is added only after its point is recorded.
        /// </summary>
        void PlotFeed(List<BevAbrInfo> binfo, int col)
        {
            Poly2d pl = new Poly2d();
            double curl = 0;
            for (int n = 0; n < binfo.Count; ++n)
            {
                pl.Add(curl, binfo[n].feed);
                if (binfo[n].top != null)
                {
                    curl += binfo[n].top.Length;
                }
            }
            CadAPI.AddPoly(pl, col);
        }
        /// <summary>
        /// Find the curvature at a point on the curve
        /// </summary>
        /// <param name="curve">The curve in question</param>
        /// <param name="pt">A point on or near the curve</param>
        /// <param name="dist">The plan distance the fit</param>
        double GetCurvature(Poly3d curve, Point3d pt, double dist)
        {
            double len = curve.Length;
            // The distance is divided by the total curve length so that it can be used as a
            // parameter offset on either side of pt's parameter.
            double arclen = dist / len;
            double par = curve.Param(curve.ClosestPoint(pt));
            // pl1 covers the stretch before pt and pl2 the stretch after it. Summing their segment
            // vectors gives the overall incoming and outgoing directions.
            var pl1 = curve.SubPoly(par - arclen, arclen);
            var pl2 = curve.SubPoly(par, arclen);
            Vector3d v1 = new Vector3d(0, 0, 0);
            Vector3d v2 = new Vector3d(0, 0, 0);
            for (int n = 1; n < pl1.NodeCount; ++n)
            {
                v1 = v1 + new Vector3d(pl1[n - 1], pl1[n]);
            }
            for (int n = 1; n < pl2.NodeCount; ++n)
            {
                v2 = v2 + new Vector3d(pl2[n - 1], pl2[n]);
            }

            if (v1.Length > 0)
            {
                v1.Normalize();
            }
            else
            {
                v1 = new Vector3d(0, 0, 1);
            }

            if (v2.Length > 0)
            {
                v2.Normalize();
            }
            else
            {
                v2 = new Vector3d(0, 0, 1);
            }

            // The returned value is the angle between the incoming and outgoing directions. A red
            // stroke of 40 times that angle is drawn across the bisector at pt.
            double v3 = v2.Angle(v1);
            Vector3d b = v1.Bisector(v2);
            Vector2d b1 = new Vector2d(b.x, b.y);
            b1.Length = v3 * 40;
            b1.Rotate270();
            CadAPI.AddLine(new Line2d(pt.x, pt.y, pt.x + b1.x, pt.y + b1.y), CadColor.Red);
            return v3;
        }
        /// <summary>
        /// Writes one line per entry to fname: feed, cumulative distance at the entry's start and
        /// dir1 length, separated by commas.
        /// </summary>
        void SmoothFeeds(List<BevAbrInfo> binfo, string fname)
        {
            StringBuilder sb = new StringBuilder();
            double curl = 0;
            for (int n = 0; n < binfo.Count; ++n)
            {
                BevAbrInfo b = binfo[n];
                sb.AppendLine(b.feed.ToString() + "," + curl.ToString() + "," + b.dir1.Length.ToString());
                if (b.top != null)
                {
                    curl += b.top.Length;
                }
            }
            File.WriteAllText(fname, sb.ToString());

        }
        /// <summary>
        /// Returns the first arc the grid collects for a box grown by 0.11 around pt, or null if
        /// there is none.
        /// </summary>
        Arc3d GetArc(Point3d pt, GeometryGrid3d<Arc3d> agrid)
        {
            Extents3d ext = new Extents3d(pt, pt);
            ext.Offset(0.11);
            List<Arc3d> arcs = agrid.Collect(ext);
            if (arcs.Count > 0)
            {
                return arcs[0];
            }
            return null;
        }
        /// <summary>
        /// Fits arcs with ArcFit3d at accuracy acc and inserts them into a GeometryGrid3d that
        /// spans the union of their extents, built with 100 as its size argument.
        /// </summary>
        GeometryGrid3d<Arc3d> CalcArcGrid(Poly3d pl, double acc)
        {
            var arcs = ArcFit3d.Execute(pl, acc);
            Extents3d ext = new Extents3d();
            foreach (Arc3d arc in arcs)
            {
                ext.Append(arc.Extents);
            }
            GeometryGrid3d<Arc3d> agrid = new GeometryGrid3d<Arc3d>(ext, 100);
            foreach (Arc3d arc in arcs)
            {
                agrid.Add(arc);
            }
            return agrid;
        }
        /// <summary>
        /// Runs SplitDivide on each entry together with its successor, tracking the distance along
        /// the path at which each entry starts. The last entry serves only as the successor of the
        /// one before it and is not copied into the result. Every entry except the last needs a
        /// non-null top.
        /// </summary>
        List<BevAbrInfo> SplitAndDivide(List<BevAbrInfo> binfo, Quality quality, Material2 mat, Machine2 mac)
        {
            List<BevAbrInfo> res = new List<BevAbrInfo>();
            double curl = 0;

            // curl is the start distance of entry n. It is advanced by the length of entry n after
            // that entry has been divided.
            for (int n = 0; n < binfo.Count - 1; ++n)
            {
                var sd = SplitDivide(binfo[n], binfo[n + 1], quality, mat, mac, curl);
                res.AddRange(sd);
                curl += binfo[n].top.Length;
            }

            return res;
        }
        /// <summary>
        /// Splits one path piece into acceleration, plateau and deceleration parts in the plane of
        /// distance against feed. The piece starts at x=dist with feed b1.feed and ends at
        /// x=dist+length with the next piece's feed b2.feed. The rising ramp climbs high-low over
        /// acc, and the ramp coming back from the end climbs high-low over dec.
        /// </summary>
        List<BevAbrInfo> SplitDivide(BevAbrInfo b1, BevAbrInfo b2, Quality quality, Material2 mat, Machine2 mac, double dist)
        {
            List<BevAbrInfo> res = new List<BevAbrInfo>();
            // vb1 points forward and vb2 points backward along x. Their intersection is the peak
            // that the two ramps could reach between the ends.
            Vector2d vb1 = new Vector2d(b1.acc, b1.high - b1.low);
            Vector2d vb2 = new Vector2d(-b2.dec, b2.high - b2.low);

            Point2d p1 = new Point2d(dist, b1.feed);
            Point2d p2 = new Point2d(dist + b1.top.Length, b2.feed);

            Line2d l1 = new Line2d(p1, p1 + vb1);
            Line2d l2 = new Line2d(p2, p2 + vb2);

            Point2d mid;
            // If the rays do not meet, the piece is returned unchanged as one entry.
            if (Intersect2d.RayRay(p1, vb1, p2, vb2, out mid))
            {
                l1.End = mid;
                l2.End = mid;

                Poly2d pfeed = GetFeedPoly(b1, quality, mat, mac, dist);

                // A ramp that would pass the feed ceiling from GetFeedPoly is cut at the first
                // crossing. If the piece already starts at its high feed, the rising ramp has zero
                // length.
                if (b1.feed < b1.high)
                {
                    List<Point2d> points = new List<Point2d>();
                    if (Intersect2d.PolySegment(pfeed, l1, points) > 0)
                    {
                        l1.End = points[0];
                    }
                }
                else
                {
                    l1.End = l1.Start;
                }

                if (b2.feed < b2.high)
                {
                    List<Point2d> points = new List<Point2d>();
                    if (Intersect2d.PolySegment(pfeed, l2, points) > 0)
                    {
                        l2.End = points[0];
                    }
                }
                else
                {
                    l2.End = l2.Start;
                }

                // Ramp ends closer than 3 along the feed graph are joined at their midpoint, which
                // avoids a tiny plateau between them.
                if (l1.End.Distance(l2.End) < 3)
                {
                    Line2d lx = new Line2d(l1.End, l2.End);
                    l1.End = lx.MidPoint;
                    l2.End = lx.MidPoint;
                }


                if (l1.Length > 0)
                {
                    // The x of the ramp end is turned into a parameter on the piece. For dist=10,
                    // a piece length of 20 and an end at x=14, the acceleration part covers
                    // parameters 0 to 0.2.
                    double p2acc = (l1.End.x - dist) / b1.top.Length;
                    if (p2acc > 0)
                    {
                        res.AddRange(DivideAccDec(b1, 0, p2acc, l1.Start.y, l1.End.y, (b1.high - b1.low) / b1.steps, mac.SpeedMode));
                    }
                }
                // The part between the two ramp ends runs at the high feed, which DivideHigh
                // refines where thickness changes the high limit.
                if (l1.End.Distance(l2.End) > 0)
                {
                    double par1 = (l1.End.x - dist) / b1.top.Length;
                    double par2 = (l2.End.x - dist) / b1.top.Length;
                    res.AddRange(DivideHigh(b1, par1, par2, quality, mat, mac));
                }
                // The deceleration part runs from the ramp end to the end of the piece, with feeds
                // falling to the value at which the next piece starts.
                if (l2.Length > 0)
                {
                    double par = (l2.End.x - dist) / b1.top.Length;
                    if (par < 1)
                    {
                        res.AddRange(DivideAccDec(b1, par, 1, l2.End.y, l2.Start.y, (b2.high - b2.low) / b2.steps, mac.SpeedMode));
                    }
                }

                return res;
            }

            res.Add(b1);
            return res;
        }

        /// <summary>
        /// Builds the plateau segment between par1 and par2, with interpolated end directions and
        /// feed limits from the start direction's length. DivideRecursive then halves it until the
        /// high feeds at each sub-piece's two ends differ by no more than one feed step.
        /// </summary>
        List<BevAbrInfo> DivideHigh(BevAbrInfo b1, double par1, double par2, Quality quality, Material2 mat, Machine2 mac)
        {
            LinkedList<BevAbrInfo> res = new LinkedList<BevAbrInfo>();
            Arc3d arc = b1.top.Split(par1, par2);
            Vector3d dir1 = b1.top.InterpolateVectors(b1.dir1, b1.dir2, par1);
            Vector3d dir2 = b1.top.InterpolateVectors(b1.dir1, b1.dir2, par2);
            double high, low;
            int steps;
            double acc, dec;
            SpeedInfo(mat, mac, quality, dir1.Length, out high, out low, out steps, out acc, out dec);
            var node = res.AddLast(new BevAbrInfo(arc, dir1, dir2, high, high, high, low, acc, dec, steps));
            DivideRecursive(res, node, quality, mat, mac);

            return res.ToList();
        }

        /// <summary>
        /// Refines node n in place. It computes the high feed at both ends from the lengths of dir1
        /// and dir2. If they differ by more than the smaller feed step, it splits the arc at its
        /// midpoint and inserts the second half after n, then recurses on both halves.
        /// </summary>
        void DivideRecursive(LinkedList<BevAbrInfo> res, LinkedListNode<BevAbrInfo> n, Quality quality, Material2 mat, Machine2 mac)
        {
            BevAbrInfo b = n.Value;
            double high1, low1;
            int steps1;
            double acc1, dec1;
            SpeedInfo(mat, mac, quality, b.dir1.Length, out high1, out low1, out steps1, out acc1, out dec1);
            double high2, low2;
            int steps2;
            double acc2, dec2;
            SpeedInfo(mat, mac, quality, b.dir2.Length, out high2, out low2, out steps2, out acc2, out dec2);

            double step1 = (high1 - low1) / steps1;
            double step2 = (high2 - low2) / steps2;
            // A feed step is (high-low)/steps at an end. The smaller of the two ends sets the
            // tolerance.
            double tstep = Math.Min(step1, step2);

            // For example, with high 1000 at the start and 700 at the end, and low 400 with 3
            // steps at both ends, the step is 200. The gap of 300 exceeds it, so the arc is split.
            if (Math.Abs(high1 - high2) > tstep)
            {
                Arc3d arc1;
                Arc3d arc2;
                b.top.Split(0.5, out arc1, out arc2);
                Vector3d dir3 = b.top.InterpolateVectors(b.dir1, b.dir2, 0.5);
                double high3, low3;
                int steps3;
                double acc3, dec3;
                SpeedInfo(mat, mac, quality, dir3.Length, out high3, out low3, out steps3, out acc3, out dec3);

                // The second half runs from the midpoint direction to the original end. Its feed
                // is capped by the lower of the midpoint and end high values.
                BevAbrInfo b2 = new BevAbrInfo(arc2, dir3, b.dir2, Math.Min(high3, high2), Math.Min(high3, high2), high3, low3, acc3, dec3, steps3);



                // The existing node becomes the first half: end direction at the midpoint, top arc
                // halved and feed capped by the lower of the start and midpoint high values.
                b.dir2 = new Vector3d(dir3);
                b.top = arc1;
                b.feed = Math.Min(high3, high1);
                var nnew = res.AddAfter(n, b2);

                DivideRecursive(res, n, quality, mat, mac);
                DivideRecursive(res, nnew, quality, mat, mac);
            }
            else
            {
                b.feed = Math.Min(high1, high2);
            }
        }



        /// <summary>
        /// Cuts the sub-arc between par1 and par2 into equal parts whose feeds step linearly from
        /// f1 to f2 in increments of about df. At least one part is always produced.
        /// </summary>
        List<BevAbrInfo> DivideAccDec(BevAbrInfo b, double par1, double par2, double f1, double f2, double df, SpeedMode speed)
        {
            List<BevAbrInfo> res = new List<BevAbrInfo>();
            Arc3d top = b.top.Split(par1, par2);
            Vector3d dir1 = b.top.InterpolateVectors(b.dir1, b.dir2, par1);
            Vector3d dir2 = b.top.InterpolateVectors(b.dir1, b.dir2, par2);

            double diff = f2 - f1;
            double dist = top.Length;

            // The tiny addition makes exact half-steps round up under banker's rounding. A 600
            // change with df 240 gives 2.5 and becomes 3 rather than 2.
            int steps = (int)Math.Round(Math.Abs(diff) / df + 0.000001);
            if (steps < 1)
            {
                steps = 1;
            }

            for (int n = 0; n < steps; ++n)
            {
                double t1 = ((double)n) / steps;
                double t2 = ((double)(n + 1)) / steps;
                Vector3d v1 = top.InterpolateVectors(dir1, dir2, t1);
                Vector3d v2 = top.InterpolateVectors(dir1, dir2, t2);
                double f1x = f1 + (f2 - f1) * t1;
                double f2x = f1 + (f2 - f1) * t2;

                Arc3d arc = top.Split(t1, t2);
                // Each part takes the lower of the feeds at its own two ends. Rising from 400 to
                // 1000 with df 200 gives 400, 600 and 800; falling from 1000 to 400 gives 800, 600
                // and 400.
                res.Add(new BevAbrInfo(arc, v1, v2, diff < 0 ? f2x : f1x, diff < 0 ? f2x : f1x, b.high, b.low, b.acc, b.dec, b.steps));
            }

            return res;
        }

        /// <summary>
        /// Samples the high feed limit at 20 evenly spaced parameters from 0 to 1 on the piece.
        /// Each sample uses the length of the interpolated direction and is placed at its distance
        /// along the path, which makes a ceiling curve for SplitDivide to clip ramps against.
        /// </summary>
        Poly2d GetFeedPoly(BevAbrInfo b1, Quality quality, Material2 mat, Machine2 mac, double dist)
        {
            Poly2d pfeed = new Poly2d();

            double d = b1.top.Length;
            int n = 20;
            for (int i = 0; i < n; ++i)
            {
                // Dividing by n-1 makes the first sample fall at parameter 0 and the last at
                // exactly 1.
                double dx = ((double)i) / (n - 1);
                double dy = dist + d * dx;
                var dir = b1.top.InterpolateVectors(b1.dir1, b1.dir2, dx);
                double high1, low1;
                int steps1;
                double acc1, dec1;
                SpeedInfo(mat, mac, quality, dir.Length, out high1, out low1, out steps1, out acc1, out dec1);

                pfeed.Add(new Point2d(dy, high1));
            }

            return pfeed;
        }

        /// <summary>
        /// Attempt to modify the rates to account for acceleration and deceleration
        /// </summary>
        bool Balance(List<BevAbrInfo> l)
        {
            bool bRes = false;
            for (int n = 0; n < l.Count; ++n)
            {
                // ModifyPrev limits the previous piece's feed to what can decelerate into this
                // one, and ModifyNext limits the next piece to what this one can accelerate up to.
                // Feeds are only ever lowered, and the result reports whether any feed changed in
                // this pass.
                if (n > 0)
                {
                    if (l[n].ModifyPrev(l[n - 1]))
                    {
                        bRes = true;
                    }
                }
                if (n < l.Count - 1)
                {
                    if (l[n].ModifyNext(l[n + 1]))
                    {
                        bRes = true;
                    }
                }
            }
            return bRes;
        }

        /// <summary>
        /// Draws the XY projection of a 3D arc, flattened at 0.01, in the given colour.
        /// </summary>
        void PlotArc3d(Arc3d a, int col)
        {
            Poly3d pl = a.Flatten(0.01, FlattenMode.LowerMax);
            Poly2d pl2 = new Poly2d();
            for (int n = 0; n < pl.NodeCount; ++n)
            {
                pl2.Add(new Point2d(pl[n].x, pl[n].y));
            }
            CadAPI.AddPoly(pl2, col);
        }




		/// <summary>
		/// Gives every point a table speed from the selected thickness, chosen by machine type. For
		/// laser machines the speed also depends on quality. Types or qualities not listed here
		/// leave a point's feeds unchanged.
		/// </summary>
		static private List<PrepCut3d.Point3DVec> FixedSpeed(Material2 mat, Machine2 mac, Quality quality, List<PrepCut3d.Point3DVec> points)
        {
            foreach (var p in points)
            {
                // The check sits inside the loop, so with an empty list the machine's speed mode
                // stays 0. Otherwise it is changed on the shared Machine2 object passed in.
                if (mac.SpeedMode == 0)
                {
                    mac.SpeedMode = SpeedMode.FixedSpeed;
                }
                if (mac.Type == 0)
                {
                    p.Feed = p.Feed2 = mat.SelectedThickness.AWJFixedSpeed;
                }
                else if (mac.Type == MachineType.WATER)
                {
                    p.Feed = p.Feed2 = mat.SelectedThickness.WaterCuttingSpeed;
                }
                else if (mac.Type == MachineType.PLASMA)
                {
                    p.Feed = p.Feed2 = mat.SelectedThickness.PlasmaCuttingSpeed;
                }
                else if (mac.Type == MachineType.GAS)
                {
                    p.Feed = p.Feed2 = mat.SelectedThickness.OxyfuelCuttingSpeed;
                }
                else if (mac.Type == MachineType.LASER)
                {
                    if (quality == Quality.XRough)
                    {
                        p.Feed = p.Feed2 = mat.SelectedThickness.LaserCuttingSpeedXFast;
                    }
                    else if (quality == Quality.Rough)
                    {
                        p.Feed = p.Feed2 = mat.SelectedThickness.LaserCuttingSpeedFast;
                    }
                    else if (quality == Quality.Medium)
                    {
                        p.Feed = p.Feed2 = mat.SelectedThickness.LaserCuttingSpeedMedium;
                    }
                    else if (quality == Quality.Fine)
                    {
                        p.Feed = p.Feed2 = mat.SelectedThickness.LaserCuttingSpeedSlow;
                    }
                    else if (quality == Quality.XFine)
                    {
                        p.Feed = p.Feed2 = mat.SelectedThickness.LaserCuttingSpeedXSlow;
                    }
                }
            }

            return points;
        }

        /// <summary>
        /// Chooses a feed between l and h from v. At or above v2 it gives l, at or below v1 it
        /// gives h, and in between it interpolates linearly. If the radius r is below t and the
        /// sweep exceeds 5 degrees, the feed is also capped by the radius, and the result is
        /// clamped to [l, h].
        /// </summary>
        double AngleSpeed(double v, double l, double h, double v1, double v2, double t, double r, double sweepangle)
        {
            double res = 0;
            if (v >= v2)
            {
                res = l;
            }
            else if (v <= v1)
            {
                res = h;
            }
            else
            {
                // With l=100, h=500, v1=10, v2=30 and v=20, this gives 100 + 400 * (1 - 0.5) =
                // 300.
                res = l + (h - l) * (1 - (v - v1) / (v2 - v1));
            }
            // The radius cap is l + r/t * (h-l). For r=2 and t=4 with the same l and h it is 300,
            // so the result stays 300.
            if (r > 0 && r < t && sweepangle > (5 * 2 * Math.PI / 360))
            {
                res = Math.Min(res, l + r / t * (h - l));
            }
            if (res < l)
            {
                res = l;
            }
            if (res > h)
            {
                res = h;
            }

            return res;
        }

        /// <summary>
        /// Angle between the polyline tangents at pt's closest parameter and at that parameter plus
        /// dpar.
        /// </summary>
        double GetTurnAngle(Poly3d pl, Point3d pt, double dpar)
        {
            double par1 = pl.Param(pl.ClosestPoint(pt));
            double par2 = par1 + dpar;

            // Both parameters are clamped to [0, 1] so that the Tangent calls stay on the curve
            // near the ends.
            par1 = DALVEREX.Genamo.Calc.Clamp(par1, 0, 1);
            par2 = DALVEREX.Genamo.Calc.Clamp(par2, 0, 1);

            Vector3d v1 = pl.Tangent(par1);
            Vector3d v2 = pl.Tangent(par2);

            return v1.Angle(v2);
        }

        /// <summary>
        /// Turn angle at arc position pos: the angle between the last usable tangent before pos and
        /// the first usable tangent at or after it.
        /// </summary>
        double GetTurnAngle(List<Arc3d> top, int pos)
        {
            Vector3d v2 = EndTangent(top, pos);
            Vector3d v1 = StartTangent(top, pos);

            return v2.Angle(v1);
        }

        /// <summary>
        /// Skips arcs no longer than 1e-6, because their tangent is not usable. Falls back to the X
        /// axis when every arc from pos on is that short.
        /// </summary>
        Vector3d StartTangent(List<Arc3d> top, int pos)
        {
            for (int n = pos; n < top.Count; ++n)
            {
                Arc3d a = top[n];
                if (a.Length > 0.000001)
                {
                    return a.Tangent(0);
                }
            }
            return new Vector3d(1, 0, 0);
        }
        /// <summary>
        /// Searches backward from the arc before pos for one with usable length. Falls back to the
        /// X axis, which also covers pos=0.
        /// </summary>
        Vector3d EndTangent(List<Arc3d> top, int pos)
        {
            for (int n = pos - 1; n >= 0; --n)
            {
                Arc3d a = top[n];
                if (a.Length > 0.000001)
                {
                    return a.Tangent(1);
                }
            }
            return new Vector3d(1, 0, 0);
        }

        /// <summary>
        /// Empirical feed model built from the machine's AWJ settings and the material's
        /// machinability. It divides a wear rate by a cut rate and scales by 60 and the machine's
        /// speed factor. A larger qual or a thicker part raises cut_rate and so lowers the returned
        /// feed.
        /// </summary>
        double FeedRate(Machine2 mac, Material2 mat, double qual, double thick)
        {
            double pressure = (mac.AWJPressure - mac.AWJPressureLoss) * 0.1;
            double flow = mac.AWJAbrasiveFlow;
            double mach = mat.Machinability;
            double quality = mac.AWJAbrasiveQuality.Value;
            double diameter = mac.AWJOrifice;
            // volume scales with the orifice diameter squared and the square root of pressure.
            // packing is the abrasive flow relative to 1000 times that volume.
            double volume = (1.475 * diameter * diameter * Math.Sqrt(pressure));
            double packing = flow / (volume * 1000);
            double wear_rate = Math.Pow(mach, 1.15) * Math.Pow(quality, 1.15) * Math.Pow(pressure, 1.25) * Math.Pow(volume, 0.842) * Math.Pow(packing, 10.406 * packing * packing - 4.9 * packing + 0.5);

            // The thickness exponent grows with thickness itself, so feed falls faster than a
            // fixed power for thick parts.
            double cut_rate = 6880 * Math.Pow(qual, 1.15) * Math.Pow(thick, 0.8817 * Math.Pow(thick, 0.0715));
            return (wear_rate / cut_rate) * 60 * mac.GetAWJSpeedFactor();
        }

        /// <summary>
        /// Gives the high and low feed limits, the number of feed steps and the acc and dec
        /// distances for one thickness and quality. Both feeds come from FeedRate; low uses a
        /// quality value raised by an amount that grows with thickness.
        /// </summary>
        void SpeedInfo(Material2 mat, Machine2 mac, Quality q, double thickness, out double high, out double low, out int steps, out double acc, out double dec)
        {
			List<double> stepf = new List<double>();
			stepf.Add(0.2);
			stepf.Add(0.175);
			stepf.Add(0.15);
			stepf.Add(0.125);
			stepf.Add(0.1);
			double qq = Material2.AWJQuality(q, true);

            double t1 = 15.0;
            double t2 = 3.0;
            double q1 = 50.0;
            double q2 = 8.0;
            // qslope is (50-15)/(8-3) = 7, so t3 = 3 - 15/7 + thickness/7 = (6 + thickness)/7. A
            // thickness of 8 adds 2, and a thickness of 1 adds 1.
            double qslope = (q1 - t1) / (q2 - t2);
            double t3 = t2 - (t1 / qslope) + (thickness / qslope);
            if (t3 < 0)
            {
                t3 = 0.0;
            }
            // low uses a larger quality number and therefore comes out below high.
            high = FeedRate(mac, mat, qq, thickness);
            low = FeedRate(mac, mat, qq + t3, thickness);
            high = Math.Min(high, mac.SpeedMaxCutting);
            low = Math.Min(low, high);
            // Order of clamps: high is capped by the machine's maximum; low is kept at or below
            // high and raised to the machine's minimum but never above high. A zero value becomes
            // 1, so later divisions by feed steps do not see zero.
            if (low < mac.SpeedMinCutting)
            {
                low = Math.Min(mac.SpeedMinCutting, high);
            }
            if (low == 0)
            {
                low = 1;
            }
            if (high == 0)
            {
                high = 1;
            }
            // The quality's numeric value indexes the five step factors from 0.2 down to 0.1. A
            // value outside 0..4 throws ArgumentOutOfRangeException.
            double step = stepf[(int)q];
            // With thickness 20 and factor 0.2, steps is ceil(4) = 4 and acc = dec = 4. steps is
            // always kept between 2 and 8.
            steps = (int)Math.Ceiling(thickness * step);
            if (steps < 2)
            {
                steps = 2;
            }
            if (steps > 8)
            {
                steps = 8;
            }
            acc = thickness * step;
            dec = thickness * step;
        }
        #endregion

        #endregion
        #region Classes
        /// <summary>
        /// One piece of the cut: its top arc, the direction vectors at the start and end (whose
        /// lengths are used as thickness for SpeedInfo), its feed limits and step count, the acc
        /// and dec distances, and the feed assigned to it.
        /// </summary>
        internal class BevAbrInfo
        {
            public Arc3d top = null;
            public Vector3d dir1 = new Vector3d(0, 0, 0);
            public Vector3d dir2 = new Vector3d(0, 0, 0);
            public double high;
            public double low;
            public double acc;
            public double dec;
            public double feed;
            public double feed2;
            public int steps;

            /// <summary>
            /// The top arc and both direction vectors are stored as new Arc3d and Vector3d
            /// instances built from the arguments. A null top stays null.
            /// </summary>
            public BevAbrInfo(Arc3d top, Vector3d dir1, Vector3d dir2, double feed, double feed2, double high, double low, double acc, double dec, int steps)
            {
                if (top != null)
                {
                    this.top = new Arc3d(top);
                }
                this.dir1 = new Vector3d(dir1);
                this.dir2 = new Vector3d(dir2);
                this.feed = feed;
                this.feed2 = feed2;
                this.high = high;
                this.low = low;
                this.acc = acc;
                this.dec = dec;
                this.steps = steps;
            }

            /// <summary>
            /// If the previous piece b is faster than this one, its feed is lowered to this feed
            /// plus the rise allowed over b's length at slope (high-low)/dec. This gives b room to
            /// slow down to this piece's feed.
            /// </summary>
            public bool ModifyPrev(BevAbrInfo b)
            {
                if (b.feed > this.feed)
                {
                    double f = GetFeed(b.top.Length, this.feed, low, high, dec);
                    if (f < b.feed)
                    {
                        b.feed = f;
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// If the next piece b is faster, its feed is lowered to what this piece can reach by
            /// accelerating over its own length at slope (high-low)/acc.
            /// </summary>
            public bool ModifyNext(BevAbrInfo b)
            {
                if (b.feed > this.feed)
                {
                    double f = GetFeed(this.top.Length, this.feed, low, high, acc);
                    if (f < b.feed)
                    {
                        b.feed = f;
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Feed on the ramp through (0, f) with direction (fdist, high-low), read at x=d. For
            /// f=400, high=1000, low=400, fdist=4 and d=2, the result is 700.
            /// </summary>
            public double GetFeed(double d, double f, double low, double high, double fdist)
            {
                Vector2d v = new Vector2d(fdist, high - low);
                Point2d p1 = new Point2d(0, f);
                Point2d p2 = p1 + v;
                return DALVEREX.Genamo.Calc.GetY(p1, p2, d);
            }

            /// <summary>
            /// Reports the top length and the feed; a missing top counts as length 0.
            /// </summary>
            public override string ToString()
            {
                if (top == null)
                {
                    return "0" + ", " + feed.ToString();
                }
                return top.Length.ToString() + ", " + feed.ToString();
            }
        }
        #endregion
    }
}
