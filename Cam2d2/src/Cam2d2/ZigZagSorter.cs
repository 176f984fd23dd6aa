/*
 * Orders polygons by sweeping their sort points in rows. SortPolys maps each poly's sort point to
 * the poly, has ZigZagPointSorter order the points, then maps them back to polys.
 * ZigZagPointSorter builds a matrix from the direction and start corner so AlphaSort can work
 * bottom-up and left-to-right in the transformed frame, then transforms the points back and may
 * reverse them. AlphaSort tries many band heights, keeps the rows with the lowest travel cost,
 * moves points between neighbouring rows, and joins the rows, alternating their direction for the
 * zig-zag pattern.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2 {
	public class ZigZagSorter : IPolySorter {
		public enum Pattern { ZigZag, RowByRow }
		public enum Direction { Horizontal, Vertical }
		public enum StartCorner { BottomLeft, BottomRight, TopLeft, TopRight }

		public Pattern SortPattern {
			get { return config.Pattern; }
			set { config.Pattern = value; }
		}

		public Direction SortDirection {
			get { return config.Direction; }
			set { config.Direction = value; }
		}

		public StartCorner SortStartCorner {
			get { return config.StartCorner; }
			set { config.StartCorner = value; }
		}

		/// <summary>
		/// Defaults to a horizontal zig-zag from the bottom-left; the three Sort properties read
		/// and write this object, and SortPolys hands this same instance to each ZigZagPointSorter
		/// it creates.
		/// </summary>
		private ZigZagPointSorter.Config config = new ZigZagPointSorter.Config() {
			Direction = Direction.Horizontal,
			Pattern = Pattern.ZigZag,
			StartCorner = StartCorner.BottomLeft,
		};

		/// <summary>
		/// Ordering works only on each poly's PolySorter.SortPoint, and the map turns the sorted
		/// points back into polys; toolpos is just passed on to the result, while lastpos steers
		/// the sort.
		/// </summary>
		public PolySortResult SortPolys(System.Collections.Generic.IEnumerable<Poly2d> polys, Point2d toolpos, Point2d lastpos, bool removecross = true) {
			ZigZagPointSorter ptsorter = new ZigZagPointSorter(config, lastpos);
			Bijection<Point2d, Poly2d> map = new Bijection<Point2d, Poly2d>();
			foreach (Poly2d p in polys)
				map[PolySorter.SortPoint(p)] = p;
			var pts = new System.Collections.Generic.List<Point2d>(map.Keys);
			pts = ptsorter.Sort(pts);
			var pl = new System.Collections.Generic.List<Poly2d>();
			foreach (Point2d pt in pts)
				pl.Add(map[pt]);
			return new PolySortResult(pl, toolpos);
		}

		public override string ToString() { return LTF.ZigZag; }

        public class ZigZagPointSorter {
			public class Config {
				public Pattern Pattern { get; set; }
				public Direction Direction { get; set; }
				public StartCorner StartCorner { get; set; }
			}

			private Config config;
			private Point2d lastpos;

			public Pattern Pattern { 
				get { return config.Pattern; }
				set { config.Pattern = value; }
			}

			public ZigZagPointSorter(Config config, Point2d lastpos) {
				this.config = config;
				this.lastpos = lastpos;
			}

			public List<Point2d> Sort(List<Point2d> points) {	
				// The points and lastpos are moved into the normalized frame before sorting and
				// moved back with the inverse afterwards, so the caller gets points in its own
				// coordinates.
				Matrix2d mat = GetConfigMatrix();
				lastpos.Transform(mat);
				foreach (var p in points)
					p.Transform(mat);
				points = (config.Pattern == Pattern.ZigZag) ? AlphaSort.ZigZag(points, lastpos) : AlphaSort.RowByRow(points, lastpos);
				lastpos.Transform(mat.Inverse);
				foreach (var p in points)
					p.Transform(mat.Inverse);
				// The order is reversed only for Vertical with BottomRight or TopLeft; every other
				// combination returns the order AlphaSort produced.
				if (DoPostReverse())
					points.Reverse();
				return points;
			}

			private bool DoPostReverse() {
				return config.Direction == Direction.Vertical && (config.StartCorner == StartCorner.BottomRight || config.StartCorner == StartCorner.TopLeft);
			}

			private Matrix2d GetConfigMatrix() {
				// Direction is handled first, then the start-corner mirrors are multiplied on;
				// with Horizontal and BottomLeft the matrix stays as constructed.
				Matrix2d mat = new Matrix2d();
				mat = HandleDirection(mat);
				mat = HandleStartCorner(mat);
				return mat;
			}

			private Matrix2d HandleDirection(Matrix2d m) {
				// For Vertical a quarter-turn rotation and a mirror are combined so the row sweep
				// runs along the other axis.
				if (config.Direction == Direction.Vertical)
					m = m * Matrix2d.CreateRotation(Math.PI / 2) * Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(0, 1));
				return m;
			}

			private Matrix2d HandleStartCorner(Matrix2d m) {
				Matrix2d my = Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(0, 1));
				Matrix2d mx = Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1, 0));
				// TopRight sets both flags and applies both mirrors; TopLeft applies only the
				// mirror through (1,0), BottomRight only the one through (0,1).
				bool top    = config.StartCorner == StartCorner.TopLeft || config.StartCorner == StartCorner.TopRight;
				bool right  = config.StartCorner == StartCorner.BottomRight || config.StartCorner == StartCorner.TopRight;
				if (top)
					m *= mx;
				if (right)
					m *= my;
				return m;
			}

		}

        public class AlphaSort {
			public static List<Point2d> ZigZag(List<Point2d> points, Point2d lastpos) { 
				return Sort(points, doclosestsearch: true, lastpos: lastpos); 
			}

			public static List<Point2d> RowByRow(List<Point2d> points, Point2d lastpos) { 
				return Sort(points, doclosestsearch: false, lastpos: lastpos); 
			}

			private static List<Point2d> Sort(List<Point2d> points, bool doclosestsearch, Point2d lastpos) {
				// Each call builds a fresh instance, so the sort state is never shared between
				// calls.
				var sorter = new AlphaSort(points, doclosestsearch, lastpos);
				return sorter.Sort();
			}

			private Point2d lastpos;
			private List<Point2d> points;
			/// <summary>
			/// True for ZigZag, which reverses every second row in the output; false for RowByRow,
			/// where every row runs in ascending X.
			/// </summary>
			private bool DoClosestSearch = true;

			private AlphaSort(List<Point2d> points, bool doClosestSearch, Point2d lastpos) {
				this.lastpos = lastpos;
				this.points = points;
				DoClosestSearch = doClosestSearch;
			}

			/// <summary>
			/// Approximativ AlphaShape
			/// Sorters a list of Point2d where the last Point2d will be located near the first Point2d of the next list.
			/// </summary>
			private List<Point2d> Sort() {
				// A null or empty list gives a new empty list rather than an exception.
				if (EmptyInput)
					return new List<Point2d>();
				return TestSortZigZag();
			}

			private List<Point2d> TestSortZigZag() {
				// Sorts the caller's list in place.
				points.Sort((a, b) => a.Y.CompareTo(b.Y));

				Extents2d ext = new Extents2d();
				foreach (var p in points)
					ext.Append(p);
				// Widening the box by 1 gives margin so the top points still fall inside a
				// half-open band.
				ext.Offset(1);

				// A bestdist of 0 means "nothing stored yet", so the first trial is always kept.
				double bestdist = 0;
				List<List<Point2d>> bestrows = null;
				double besthieght = 0;
				// Each trial splits the height into n equal bands, for n from 1 to 299; for a
				// height of 12, n = 4 gives dy = 3.
				for (int n = 1; n < 300; n++) {
					double dy = ext.Height / n;
					bool direction = true;
					List<Point2d> res = new List<Point2d>();
					List<List<Point2d>> rows = new List<List<Point2d>>();
					double dist = 0;
					for (double y = ext.Bottom; y <= ext.Top; y += dy) { 
						var row = new List<Point2d>();
						foreach (var p in points) { 
							// Bands are half-open, so a point on a boundary belongs to the upper
							// band only.
							if (p.y >= y && p.y < y + dy) 
								row.Add(p);
						}
						if (row.Count > 0) {
							// rows keeps an ascending-X copy for the result, while row itself is
							// put in alternating order only to measure the travel cost.
							var r = new List<Point2d>();
							foreach (var v in row) r.Add(v);
							r.Sort((a, b) => a.X.CompareTo(b.X));
							rows.Add(r);
							if (direction) row.Sort((a, b) => a.X.CompareTo(b.X));
							else row.Sort((a, b) => b.X.CompareTo(a.X));
							direction = !direction;
							foreach (var p in row)
								res.Add(p);
						} 
					}
					// The cost adds the vertical gap a second time to discourage row changes; from
					// (0,0) to (3,4) it adds 5 + 4 = 9.
					for (int x = 1; x < res.Count; x++) {
						dist += res[x-1].Distance(res[x]);
						dist += Math.Abs(res[x-1].y - res[x].y);
					}
					// The distance from the final point to lastpos counts too, so band choices
					// ending near lastpos are preferred.
					if (lastpos != null)
						dist += res[res.Count - 1].Distance(lastpos);
					// Strict less-than keeps the smaller n when costs tie.
					if (bestdist == 0 || dist < bestdist) {
						bestrows = rows;
						bestdist = dist;
						besthieght = dy;
					}
				}
				
				// bestrows is changed in place; some rows may end up empty.
				OptimizeRows(bestrows, besthieght);

				bool reverse = false;
				var ret = new List<Point2d>();
				// Empty rows are skipped and do not flip reverse, so alternation follows only the
				// rows that are actually output.
				for (int n = 0; n < bestrows.Count; n++) {
					if (bestrows[n].Count > 0) {
						if (reverse && DoClosestSearch) bestrows[n].Reverse();
						reverse = !reverse;
						foreach (var v in bestrows[n])
							ret.Add(v);
					}
				}
				return ret;
			}

			private void OptimizeRows(List<List<Point2d>> rows, double dy) {
				// Each adjacent pair is merged both ways, letting points move up or down one row.
				for (int n = 1; n < rows.Count; n++) {
					MergeRows(rows[n-1], rows[n], dy);
					MergeRows(rows[n], rows[n-1], dy);
				}
			}

			/// <summary>
			/// Rebuilds both rows by walking the segments of row2 and moving a row1 point into row2
			/// between p1 and p2 when that shortens the combined path.
			/// </summary>
			private void MergeRows(List<Point2d> row1, List<Point2d> row2, double dy) {
				// Needs at least one point in row1 and at least one segment in row2.
				if (row1.Count <= 0 || row2.Count < 2)
					return;
				var r1 = new List<Point2d>();
				var r2 = new List<Point2d>();
				foreach (var p in row1)
					r1.Add(p);
				foreach (var p in row2)
					r2.Add(p);
				row1.Clear();
				row2.Clear();
				// row1's first point always stays; idx marks where scanning of r1 resumes for the
				// next segment.
				int idx = 1;
				row1.Add(r1[0]);
				for (int n = 1; n < r2.Count; n++) {
					var p1 = r2[n-1];
					var p2 = r2[n];
					row2.Add(p1);
					double x1 = p1.X;
					double x2 = p2.X;
					int i = idx;
					// The last point of r1 is never tested, so it always stays in row1.
					for ( ; i < r1.Count - 1; i++) {
						var pt = r1[i];
						if (pt.X < x1) 
							row1.Add(pt);
						else if (pt.X >= x1 && pt.X <= x2) {
							// Points farther than half a band height from the segment line stay in
							// row1.
							if ((new Line2d(p1, p2)).Distance(pt) > dy * 0.5)
								row1.Add(pt);
							else {
								var rp1 = row1[row1.Count - 1];
								var rp2 = r1[i+1];
								double d1 = p1.Distance(p2);
								double d2 = p1.Distance(pt);
								double d3 = p2.Distance(pt);
								double e1 = rp1.Distance(rp2);
								double e2 = rp1.Distance(pt);
								double e3 = rp2.Distance(pt);
								// Moving pt costs its detour in row2 plus closing row1's gap; with
								// p1=(0,0), p2=(4,0), pt=(2,1), rp1=(0,3), rp2=(4,3): 2.24+2.24+4
								// = 8.47 < 4+2.83+2.83 = 9.66, so pt moves.
								if (d2 + d3 + e1 < d1 + e2 + e3)
									row2.Add(pt);
								else 
									row1.Add(pt);
							}
						} else
							break;
					}
					// A point beyond x2 breaks the scan, and it is tested again against the next
					// segment.
					idx = i;
				}
				// row2's last point is always kept, and the r1 points not yet handled are appended
				// to row1 in order.
				row2.Add(r2[r2.Count - 1]);
				for (int n = idx; n < r1.Count; n++)
					row1.Add(r1[n]);
				// If only one point is left in row1, it is put into row2 before the first segment
				// within half a band height, leaving row1 empty.
				if (row1.Count == 1) {
					for (int n = 1; n < row2.Count; n++) {
						var pt = row1[0];
						var p1 = row2[n-1];
						var p2 = row2[n];
						if ((new Line2d(p1, p2)).Distance(pt) < dy * 0.5) {
							row2.Insert(n, pt);
							row1.Clear();
							return;
						}
					}
				}
			}

			private List<Point2d> SortInner() {
				SortPointsByY();
				var strips = CutPointsIntoStrips();
				return BuildResult(strips);
			}

			private bool EmptyInput { 
				get { return points == null || points.Count == 0; }
			}

			private void SortPointsByY() {
				var ordered = points.OrderBy(point => point.y);
				points = new List<Point2d>(ordered);
			}

			private static void SortStripByX(List<Point2d> strip) {
				strip.Sort((p1, p2) => p1.x.CompareTo(p2.x));
			}

			private List<Point2d> BuildResult(List<List<Point2d>> strips) {
				List<Point2d> ordered = new List<Point2d>();
				foreach (var strip in strips) {
					SortStripByX(strip);
					if (DoClosestSearch && ShouldReverse(ordered, strip))
						strip.Reverse();
					ordered.AddRange(strip);
				}
				return ordered;
			}

			private static bool ShouldReverse(List<Point2d> ordered, List<Point2d> strip) {
				if (ordered.Count == 0) return false;
				double lastx = ordered[ordered.Count - 1].x;
				double d1 = Math.Abs(lastx - strip[0].x);
				double d2 = Math.Abs(lastx - strip[strip.Count - 1].x);
				return d1 > d2;
			}

			private List<List<Point2d>> CutPointsIntoStrips() {
				double alpha = ComputeAlphaFromPoints();
				var lists = new List<List<Point2d>>();
				for (int prevCut = 0; prevCut < points.Count;) {
					int cut = FindCutIx(prevCut, alpha);
					var strip = CutOutStrip(prevCut, cut);
					lists.Add(strip);
					prevCut = cut;
				}
				return lists;
			}

			private List<Point2d> CutOutStrip(int prevCut, int cutIx) {
				int length = cutIx - prevCut;
				List<Point2d> strip = points.GetRange(prevCut, length);
				return strip;
			}

			private int FindCutIx(int beginAt, double alpha) {
				int index = beginAt + 1;
				var threshold = GetThreshold(alpha);
				for (; index < points.Count; index++) {
					if (GetDeltaY(index) > threshold)
						break;
				}
				return index;
			}

			private double GetThreshold(double alpha) {
				return alpha * 0.75;
			}

			private double GetDeltaY(int cutIx) {
				return points[cutIx].y - points[cutIx - 1].y;
			}

			private double ComputeAlphaFromPoints() {
				double sum = 0;
				for (int c = 0; c < points.Count - 1; c++)
					sum += (points[c + 1].y - points[c].y) * (points[c + 1].y - points[c].y);
				sum /= points.Count - 1;
				return Math.Sqrt(sum);
			}
		}
	}
}
