/*
 * Derives the top and bottom profiles of a uniform bevel from one closed polyline and pairs up
 * matching positions on them. The input is offset edge by edge by thickness times tan(angle), and
 * the union of that offset becomes the bottom. Offsetting the bottom back by the same distance
 * gives the top. Vertex tags carry source edge indices through OffsetRuled, so each tagged top
 * vertex points to a bottom vertex index; FixConnections turns these links into sorted parameter
 * pairs. FixArcs and FixCorners tidy the merged arcs and rounded corners between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;

namespace Cam2d2
{
	class UniformBevel
	{
		/// <summary>
		/// Example: thick 10 and ang π/4 give dist 10. A clockwise input is reversed and dist
		/// negated, so the offsets always run counterclockwise; pl is reversed back before
		/// FixCorners.
		/// </summary>
		public static void CalculateUniform(Poly2d pl, double thick, double ang, double maxang, out Poly2d top, out Poly2d bot, out List<Pair<double, double>> cons)
		{
			double dist = Math.Abs(thick * Math.Tan(ang));
			double distmax = Math.Abs(thick * Math.Tan(maxang));
			bool reversed = false;
			if (pl.Direction == Direction.Clockwise)
			{
				pl.Reverse();
				reversed = true;
				dist = -dist;
			}

			// The union resolves self-overlaps of the raw offset, and outer[0] is taken as the
			// bottom profile.
			Region2d outer = PolyClip2d.Union(OffsetRuled(pl, dist), false, false);
			bot = outer[0];
			bot.Clean(0.0001); // Fill in gaps caused by "overtaken" points, which also causes tags to be lost because of new points
			FixArcs(bot);
			bot.Clean();

			// The top is built from the cleaned bottom, not from pl, so both profiles share the
			// bottom's topology and tags.
			top = OffsetRuled(bot, -dist);
			outer = PolyClip2d.Union(top, false, false);
			top = outer[0];
			top.Clean(0.0001);
			FixArcs(top);
			top.Clean();

			// Reversal moves node i to index (n - i) % n, so tags are saved by their old index and
			// remapped on both sides. Example: top with 6 nodes, new i 2 reads old j 4; a tag of 3
			// on an 8-node bottom becomes 5.
			if (reversed)
			{
				Dictionary<int, int> tmp = new Dictionary<int, int>();
				for (int i = 0; i < top.NodeCount; i++)
				{
					if (top[i].Tag != null)
						tmp[i] = (int)top[i].Tag;
				}
				pl.Reverse();
				bot.Reverse();
				top.Reverse();
				for (int i = 0; i < top.NodeCount; i++)
				{
					top[i].Tag = null;
					int j = (top.NodeCount - i) % top.NodeCount;
					if (tmp.ContainsKey(j))
						top[i].Tag = (bot.NodeCount - tmp[j]) % bot.NodeCount;
				}
			}

			// Passes the restored original, the absolute offset as the rounded-corner radius to
			// look for, and distmax as the corner reach limit.
			FixCorners(top, pl, Math.Abs(dist), distmax);
			FixCorners(bot, pl, Math.Abs(dist), distmax);

			// Create list of corresponding points
			cons = FixConnections(ref bot, ref top, bot.Start);
		}

		/// <summary>
		/// Pairs every tagged top vertex with the bottom vertex its tag names. The pair whose
		/// bottom point is nearest start becomes the seam: both polylines are split there, so
		/// parameter 0 matches on both.
		/// </summary>
		private static List<Pair<double, double>> FixConnections(ref Poly2d bot, ref Poly2d top, Point2d start)
		{
			List<Pair<double, double>> result;
			List<Pair<Point2d, Point2d>> pointPairs = new List<Pair<Point2d, Point2d>>();
			int closestpair = 0;
			double closestdist = double.MaxValue;
			for (int i = 0; i < top.NodeCount; i++)
			{
				if (top[i].Tag != null)
				{
					int j = (int)top[i].Tag;
					pointPairs.Add(new Pair<Point2d, Point2d>(top[i], bot[j]));
					double d = bot[j].Distance(start);
					if (d < closestdist)
					{
						closestdist = d;
						closestpair = pointPairs.Count - 1;
					}
					// A bottom neighbour at the same distance from the top vertex is also paired,
					// so one top vertex can map to several bottom vertices.
					if (Calc.Equals(top[i].Distance(bot[j]), top[i].Distance(bot[j - 1])))
						pointPairs.Add(new Pair<Point2d, Point2d>(top[i], bot[j-1]));
					if (Calc.Equals(top[i].Distance(bot[j]), top[i].Distance(bot[j + 1])))
						pointPairs.Add(new Pair<Point2d, Point2d>(top[i], bot[j + 1]));
				}
			}
			// Splitting each closed polyline at the seam point and keeping the first piece, then
			// closing it, re-starts the polyline at the seam.
			top = top.Split(new Point2d[] { pointPairs[closestpair].First })[0];
			bot = bot.Split(new Point2d[] { pointPairs[closestpair].Second })[0];
			bot.Closed = top.Closed = true;
			top.Clean();
			bot.Clean();
			PartPoly pp1 = new PartPoly(top, null);
			PartPoly pp2 = new PartPoly(bot, null);
			var sub1 = pp1.SubPoly(0, 1);
			var sub2 = pp2.SubPoly(0, 1);
			top = sub1.ToPoly();
			top.Closed = true;
			bot = sub2.ToPoly();
			bot.Closed = true;

			// Endpoints are always present. A bottom parameter of 0 with a top parameter above 0.5
			// is the seam reached from the end, so it is moved to 1, and the same is done for the
			// top. Pairs that then equal (0,0) or (1,1) are dropped as duplicates.
			result = new List<Pair<double, double>>();
			result.Add(new Pair<double, double>(0, 0));
			result.Add(new Pair<double, double>(1, 1));
			foreach (var pr in pointPairs)
			{
				var x = top.Param(pr.First);
				var y = bot.Param(pr.Second);
				if (y == 0 && x > 0.5)
					y = 1;
				if (x == 0 && y == 0)
					continue;
				if (x < 0.000001 && y > 0.5)
					x = 1;
				if (x == 1 && y == 1)
					continue;
				result.Add(new Pair<double, double>(x, y));
			}
			// Orders pairs by top parameter, with ties inside Calc.Equals tolerance ordered by
			// bottom parameter.
			result.Sort(delegate(Pair<double, double> aa, Pair<double, double> bb)
			{
				if (!Calc.Equals(aa.First, bb.First))
					return aa.First.CompareTo(bb.First);
				return aa.Second.CompareTo(bb.Second);
			});
			return result;
		}

		/// <summary>
		/// Merges two consecutive arcs into one when four conditions hold: the first arc ends at
		/// the top or bottom point of its circle, both vertices carry the same non-negative tag,
		/// and a three-point arc passes through both midpoints. Vertex i takes the merged bulge.
		/// Vertex i+1 becomes an untagged, straight copy of vertex i+2, which leaves a zero-length
		/// edge; CalculateUniform calls Clean() right after this method.
		/// </summary>
		private static void FixArcs(Poly2d pl3)
		{
			for (int i = 0; i < pl3.EdgeCount; i++)
			{
				Arc2d a1 = pl3.Arc(i);
				Arc2d a2 = pl3.Arc(i + 1);

				if (!a1.Linear && !a2.Linear)
				{
					int from = (pl3[i].Tag == null) ? -1 : (int)pl3[i].Tag;
					int to = (pl3[i+1].Tag == null) ? -1 : (int)pl3[i+1].Tag;
					Point2d pos = new Point2d(a1.Center.x, a1.Center.y + a1.Radius);
					Point2d neg = new Point2d(a1.Center.x, a1.Center.y - a1.Radius);
					Arc2d a3 = Arc2d.Create3p(a1.Start, a1.End, a2.End);
					if(pos.Distance(a1.End)<0.001 || neg.Distance(a1.End)<0.001)
					{
						if (from >= 0 && from == to && a3.Distance(a1.MidPoint) < 0.001 && a3.Distance(a2.MidPoint)<0.001)
						{
							pl3[i].Bulge = a3.Bulge;
							pl3[i + 1] = new PolyPoint2d(pl3[i + 2]);
							pl3[i + 1].Tag = null;
							pl3[i+1].Bulge = 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// Offsets each edge with Offset2 and tags it with its source edge index. Consecutive
		/// offsets are joined in one of three ways: snapped when their ends lie within 0.0001,
		/// trimmed to a single intersection, or bridged by an arc. For a closed input, the last
		/// step joins to the first offset and may rewrite ret's first point. An input with no edges
		/// returns a copy.
		/// </summary>
		private static Poly2d OffsetRuled(Poly2d pl, double dist, bool debug = false)
		{
			if (pl.EdgeCount <= 0)
				return new Poly2d(pl);
			Poly2d ret = new Poly2d();
			int i = 0;
			Arc2d prev = pl.Arc(i);
			Arc2d current = pl.Arc(i++).Offset2(dist);
			current.Tag = i - 1;
			bool last = false;
			Direction dir = (pl.Direction == Direction.CounterClockwise) ? Direction.Clockwise : Direction.CounterClockwise;
            while (!last)
            {
				Arc2d next = new Arc2d(); Arc2d offset = new Arc2d();
                if (i < pl.EdgeCount)
                    next = pl.Arc(i++);
                else
                {
                    if (pl.Closed)
                    {
                        offset = ret.Arc(0);
                        next = pl.Arc(0);
                        last = true;
                    }
                    else
                    {
                        ret.Add(current);
                        break;
                    }
                }
                if(!last)
                {
                    offset = next.Offset2(dist);
                    offset.Tag = i-1;
                }
				if (current.End.Distance(offset.Start) <= 0.0001)
				{
					current.End = new Point2d(offset.Start);
					ret.Add(current);
				}
				else
                {
					List<Point2d> ip = Intersect2d.ArcArc(current, offset);
					if (ip.Count == 1)
					{
						current.End = new Point2d(ip[0]);
						offset.Start = new Point2d(ip[0]);
                        if (last && pl.Closed)
                        {
                            ret.Points[0] = new PolyPoint2d(offset.Start.x, offset.Start.y, offset.Bulge);
                            ret.Points[0].Tag = offset.Tag;
                        }
                        ret.Add(current);
					}
					else
					{
						// The bridge continues current's end tangent. If current has collapsed,
						// the bridge is built backwards from offset's reversed start tangent. If
						// both have collapsed, it is an arc centred on the source vertex, turning
						// opposite to pl's direction.
						Arc2d newoffset = Arc2d.CreateSED(current.End, offset.Start, current.EndTangent);
						if (current.Length < 0.0001)
                        {
							if (offset.Length < 0.0001)
								newoffset = Arc2d.CreateCSE(next.Start, current.End, offset.Start, dir);
							else
							{
								newoffset = Arc2d.CreateSED(offset.Start, current.End, offset.StartTangent + Math.PI);
								newoffset.Reverse();
							}
						}
						if (ArcWrap(prev, dist)) // For an arc with concave offsetting , some arcs may be need to be computed as if they are complements, when they actually form the perimeter
							newoffset = newoffset.Complement();
						ret.Add(current);
						newoffset.Tag = offset.Tag;
						ret.Add(newoffset);
					}
				}
                // The offset just handled becomes the edge to join next, and its source edge
                // becomes prev for the ArcWrap test.
                current = offset; prev = next;
                if(last)
                {
                    ret.Closed = true;
                    break;
                }
            }
            return ret;
		}

		/// <summary>
		/// Example: radius 5, positive bulge, dist -7 gives 5 - 7 = -2, below -0.0001, so the
		/// offset arc turns inside out and the result is true.
		/// </summary>
		private static bool ArcWrap(Arc2d a, double dist)
		{
			if (a.Linear)
				return false;
			if (a.Bulge < 0)
				dist = -dist;
			return a.Radius + dist < -0.0001;
		}

		/// <summary>
		/// Finds arcs whose radius equals the offset distance and the point pt where their
		/// neighbours' extensions meet. Corners that fail the containment test against the original
		/// orientation are skipped. If pt is farther than dist from the arc centre, the arc is
		/// replaced by a smaller Apollonius circle tangent to both neighbours and to a circle of
		/// radius dist. Otherwise the arc is replaced by a sharp corner at pt.
		/// </summary>
		private static void FixCorners(Poly2d pl, Poly2d orig, double offradius, double dist)
		{
			bool clockwise = orig.Direction == Direction.Clockwise;
			for(int i=0; i<pl.EdgeCount; i++)
			{
				Arc2d current = pl.Arc(i);
                if (!current.Linear && Calc.Equals(current.Radius, offradius))
                {
                    Arc2d prev = pl.Arc(i - 1);
                    Arc2d next = pl.Arc(i + 1);
                    Point2d pt = FindExtPoint(prev, next, dist * 1000);
                    if (pt != null)
                    {
                        bool conv;
                        if (current.Direction == Direction.CounterClockwise)
                        {
                            conv = pl.Contains(pt);
							if (conv && !clockwise)
								continue;
							if (!conv && clockwise)
								continue;
                        }
                        else
                        {
                            // This is iffy, because the offset poly arcs are often larger than radius
                            conv = pl.Contains(pt);
                            if ((!conv && !clockwise) || (conv && clockwise) || orig.Distance(pt) > 0.1)
                                continue;
                        }
                        if (current.Center.Distance(pt) > dist)
                        {
                            Direction dir = current.Direction;
                            Circle2d o = new Circle2d(current.Center, dist);
                            var appolres = Apollonius2d.ComputeTanTanTan(prev, next, o);
                            foreach(var res in appolres)
                            {
                                if (res.Radius >= current.Radius)
                                    continue;
                                if (current.Center.Distance(res.Center) >= dist)
                                    continue;
                                var resconv = orig.Contains(res.Center);
                                if ((!resconv && !clockwise) || (resconv && clockwise))
                                {
                                    Point2d tan0 = GetTanPos(prev, res.Center);
                                    Point2d tan1 = GetTanPos(next, res.Center);
                                    if (prev.Distance(tan0) <= 0.01 || next.Distance(tan1) <= 0.01)
                                        continue;
                                    Arc2d arc = Arc2d.CreateCSE(res.Center, tan0, tan1, dir);
                                    Arc2d prevtest = new Arc2d(prev); prevtest.SetEnd(tan0);
                                    Arc2d nexttest = new Arc2d(next); nexttest.SetStart(tan1);
									// Accepts the candidate only if it joins both neighbours
									// tangentially; otherwise the next Apollonius solution is
									// tried.
									if (!Calc.AngleEquals(prevtest.EndTangent, arc.StartTangent) || !Calc.Equals(nexttest.StartTangent, arc.EndTangent))
										continue;
									prev.SetEnd(tan0);
                                    next.SetStart(tan1);
                                    pl[i-1].Bulge = prev.Bulge;
                                    pl[i].x = tan0.x; pl[i].y = tan0.y;
                                    pl[i].Bulge = arc.Bulge;
                                    pl[i+1].x = tan1.x; pl[i+1].y = tan1.y;
                                    pl[i+1].Bulge = next.Bulge;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Sharpens only if both trimmed neighbours stay at least offradius
                            // from the old centre. Vertices i and i+1 both become pt, and the tag
                            // of i+1 is kept so pairing still works.
                            Arc2d prev1 = new Arc2d(prev); prev1.SetEnd(pt);
                            Arc2d next1 = new Arc2d(next); next1.SetStart(pt);
                            if (prev1.Distance(current.Center) >= offradius - 0.001 && next1.Distance(current.Center) >= offradius - 0.001)
                            {
                                prev.SetEnd(pt);
                                next.SetStart(pt);
                                pl[i] = new PolyPoint2d(pt);
                                var tag = pl[i+1].Tag;
                                pl[i + 1] = new PolyPoint2d(pt);
                                pl[i - 1].Bulge = prev.Bulge;
                                pl[i + 1].Bulge = next.Bulge;
                                pl[i + 1].Tag = tag;
                            }
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Returns null at tangent joints. a1 is extended forward past its end, by maxdist+1 for a
		/// line or by its reversed complement for an arc; a2 is extended backward the same way. The
		/// result is null when either extension crosses the other element; otherwise it is the
		/// extensions' intersection, taking the one nearer along a1's extension when there are two.
		/// </summary>
		private static Point2d FindExtPoint(Arc2d a1, Arc2d a2, double maxdist)
		{
			if(Calc.AngleEquals(a1.EndTangent, a2.StartTangent))
				return null;
			Arc2d a1c;
			if (a1.Linear)
				a1c = new Arc2d(a1.End, a1.End.Polar(a1.Start.Angle(a1.End), maxdist + 1), 0);
			else
			{
				a1c = a1.Complement();
				a1c.Reverse();
			}
			Arc2d a2c;
			if (a2.Linear)
				a2c = new Arc2d(a2.Start, a2.Start.Polar(a2.End.Angle(a2.Start), maxdist + 1), 0);
			else
			{
				a2c = a2.Complement();
				a2c.Reverse();
			}
			if (Intersect2d.ArcArc(a1, a2c).Count > 0)
				return null;
			if (Intersect2d.ArcArc(a2, a1c).Count > 0)
				return null;
			List<Point2d> ip = Intersect2d.ArcArc(a1c, a2c);
			if (ip.Count <= 0)
				return null;
			if (ip.Count == 1)
				return ip[0];
			// If there are 2, select the closest...
			Arc2d ip1 = new Arc2d(a1c);
			Arc2d ip2 = new Arc2d(a1c);
			ip1.SetEnd(ip[0]);
			ip2.SetEnd(ip[1]);
			Point2d ret = ip[0];
			if (ip2.Length < ip1.Length)
				ret = ip[1];
			return ret;
		}

		/// <summary>
		/// Gives the foot of the perpendicular on the infinite line, or the nearest point on the
		/// full circle, so the point may lie outside the element itself; any other geometry yields
		/// the origin.
		/// </summary>
		private static Point2d GetTanPos(Geometry2d a, Point2d pt)
		{
			if(a is Arc2d)
			{
				Arc2d aa = (Arc2d)a;
                if (aa.Linear)
                {
                    Line2d l = new Line2d(aa.Start, aa.End);
                    return l.ClosestPointInfinite(pt);
                }
                else
                {
                    Circle2d c = new Circle2d(aa.Center, aa.Radius);
                    return c.ClosestPoint(pt);
                }
			}
			return new Point2d(0, 0);
		}

	}
}
