/*
 * Keeps a cutting contour as a Poly2d of PartPoint nodes. Each node carries bulge, feeds, quality,
 * chamfer, tool direction and loop data, and the contour itself holds ContourFlags, an inkjet
 * switch and DeltaKerf. Per-edge attributes sit on the edge's start node, so Reverse, InsertNode,
 * SubPoly, Clean and Measure move or copy them along with the geometry they rebuild. WriteToXml
 * and ReadFromXml store each node as a "Point" child and the contour-level values under the same
 * XML node. ToPoint3DVec turns the edges into 3D points at material thickness, and CalcThickness
 * sets each tool vector's length from the bevel mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2 {

	public class PartPoly : IDrawingXmlIO, IEnumerable<PartPoint>, IEnumerable {

		/// <summary>
		/// Every stored point is expected to be a PartPoint; the indexer getter and the generic
		/// enumerator fail on any other point type.
		/// </summary>
		private Poly2d Geometry = new Poly2d();

		/// <summary>
		/// New contours start with only the TaperOn bit set; the XML reader overwrites this only
		/// when a ContourFlags child is present.
		/// </summary>
		public ContourFlags ContourFlags = ContourFlags.TaperOn;

		#region ContourFlags stuff

		private bool inkjet;

		/// <summary>
		/// Constructors and CopyProperties copy this, and it is saved with the contour.
		/// </summary>
		public double DeltaKerf;        // Ez a vágás oldalához képest szélesebben festi.

		/// <summary>
		/// Changes only the TaperOn bit and leaves the other flags as they are.
		/// </summary>
		public bool TaperMod {
			get {
				return this.ContourFlags.HasFlag(ContourFlags.TaperOn);
			}
			set {
				if (value) {
					ContourFlags |= ContourFlags.TaperOn;
				} else {
					ContourFlags &= ~ContourFlags.TaperOn;
				}
			}
		}

		/// <summary>
		/// The flag is stored inverted as RampingOff, so a contour with the default flags reports
		/// ramping as on.
		/// </summary>
		public bool RampingOn {
			get {
				return !this.ContourFlags.HasFlag(ContourFlags.RampingOff);
			}
			set {
				if (value) {
					ContourFlags &= ~ContourFlags.RampingOff;
				} else {
					ContourFlags |= ContourFlags.RampingOff;
				}
			}
		}

		#endregion

		#region Properties
		public int EdgeCount {
			get {
				return Geometry.EdgeCount;
			}
		}

		public int NodeCount {
			get {
				return Geometry.NodeCount;
			}
		}

		public bool IsInkjet {
			get {
				return inkjet;
			}
			set {
				inkjet = value;
			}
		}

		public Double Length {
			get {
				return Geometry.Length;
			}
		}
		public bool Closed {
			get {
				return Geometry.Closed;
			}
			set {
				Geometry.Closed = value;
			}
		}
		/// <summary>
		/// For example, an open contour (0,0),(10,0),(10,10),(0,1e-7) loses its last node and
		/// becomes a closed contour of three nodes. Closed contours store no duplicate closing
		/// node, which is why End returns Start for them.
		/// </summary>
		public void TryClose() {
			if (!Closed) {
				if (Start.Distance(End) < 1e-6) {
					// Az utolsó csak az első pongyolább másolata
					Pop();
					Closed = true;
				}
			}
		}
		public PartPoint this[int idx] {
			get {
				if (Geometry[idx] is PartPoint pp) {
					return pp;
				} else {
					throw new Exception("Nem lehet PartPoly egy pontja");
				}
			}
			// The setter wraps the index with Calc.Mod against the point count, so Clean can write
			// this[-1] and this[-2] to address nodes counted from the end.
			set {
				Geometry.Points[Calc.Mod(idx, Geometry.Points.Count)] = value;
			}
		}

		#endregion

		#region Constructors

		public PartPoly() { }
		public PartPoly(ContourFlags cntrFlags) {
			this.ContourFlags = cntrFlags;
		}

		/// <summary>
		/// A null ply gives an empty contour with default flags. Each point is wrapped in a new
		/// PartPoint before it is stored.
		/// </summary>
		public PartPoly(Poly2d ply, PartPoly copyPropertiesFrom = null) {
			if (ply == null) {
				return;
			}
			foreach (var item in ply.Points) {
				AddRaw(new PartPoint(item));
			}
			Geometry.Closed = ply.Closed;
			if (copyPropertiesFrom != null) {
				this.ContourFlags = copyPropertiesFrom.ContourFlags;
				this.inkjet = copyPropertiesFrom.inkjet;
				this.DeltaKerf = copyPropertiesFrom.DeltaKerf;
			}
		}

		public void CopyProperties(PartPoly pp) {
			this.ContourFlags = pp.ContourFlags;
			this.inkjet = pp.inkjet;
			this.DeltaKerf = pp.DeltaKerf;
		}

		/// <summary>
		/// With copyGeometry false, the result has no nodes but the same flags and kerf; SubPoly
		/// uses this to start its output.
		/// </summary>
		public PartPoly(PartPoly pp, bool copyGeometry = true) {
			if (copyGeometry) {
				for (int i = 0; i < pp.NodeCount; i++) {
					AddRaw(new PartPoint(pp[i]));
				}
				Geometry.Closed = pp.Closed;
			}
			this.ContourFlags = pp.ContourFlags;
			this.inkjet = pp.inkjet;
			this.DeltaKerf = pp.DeltaKerf;
		}

		#endregion

		#region Bevel information

		public bool HasBevel {
			get {
				// Inspects the start node of each edge, because bevel data belongs to the edge
				// that starts at that node.
				for (int i = 0; i < EdgeCount; i++) {
					if (this[i].HasTopBevel || this[i].HasBottomBevel) {
						return true;
					}
				}
				return false;
			}
		}
		public bool HasTopBevel {
			get {
				for (int i = 0; i < EdgeCount; i++) {
					if (this[i].HasTopBevel) {
						return true;
					}
				}
				return false;
			}
		}
		public bool HasBottomBevel {
			get {
				for (int i = 0; i < EdgeCount; i++) {
					if (this[i].HasBottomBevel) {
						return true;
					}
				}
				return false;
			}
		}

		#endregion

		#region Point handling
		/// <summary>
		/// Passes the caller's object to Geometry as it is, while Add(PartPoint) passes a copy
		/// instead.
		/// </summary>
		public void AddRaw(PartPoint seg) {
			Geometry.AddRaw(seg);
		}

		public void Add(PartPoint seg) {     // Used by XML reader
			Geometry.AddRaw(new PartPoint(seg));
		}

		/// <summary>
		/// There are three cases. An empty contour gets a fresh start node. A start point further
		/// than 1e-6 from the current end gets a new node, which leaves a straight link edge from
		/// the old end. Otherwise the current end node takes over the arc's start, bulge and tag,
		/// so no duplicate node is made. The closing node always gets bulge 0, because it starts no
		/// edge yet.
		/// </summary>
		public void Add(Arc2d arc) {
			if (Geometry.Points.Count == 0) {
				var start = new PartPoint(arc.Start.X, arc.Start.Y, arc.Bulge) { Tag = arc.Tag };
				AddRaw(start);
			} else if (arc.Start.SquaredDistance(Geometry.End) > 1e-12) {
				var start2 = new PartPoint(arc.Start.X, arc.Start.Y, arc.Bulge) { Tag = Geometry.Last.Tag };
				AddRaw(start2);
			} else {
				Geometry.End.X = arc.Start.X;
				Geometry.End.Y = arc.Start.Y;
				Geometry.End.Bulge = arc.Bulge;
				Geometry.End.Tag = arc.Tag;
			}
			var end = new PartPoint(arc.End.X, arc.End.Y, 0) { Tag = arc.Tag };
			AddRaw(end);
		}

		/// <summary>
		/// If the joint point appears twice, the own last node is dropped so the seam holds one
		/// node. closing stays true for an empty receiver, so its Closed flag is kept. A closed
		/// receiver is opened unless the appended piece ends at its first node. The flag is never
		/// set to true here.
		/// </summary>
		public void Add(PartPoly pp) {
			// Delete last if it (nearly) equals to the first
			if (pp.Geometry.NodeCount > 0 && Geometry.NodeCount > 0 && Geometry.Last.Distance(pp.Geometry.First) < 1e-6) {
				Geometry.Pop();
			}
			// Check, whether closing the poly or simple replacement
			var closing = true;
			if (Geometry.NodeCount > 0) {
				closing = Geometry.First.Distance(pp.End) < 1e-6;
			}
			foreach (var item in pp.Geometry.Points) {
				if (item is PartPoint seg) {
					Geometry.AddRaw(new PartPoint(seg));
				} else {
					throw new Exception("Nem lehet PartPoly egy pontja");
				}
			}
			if (Closed && !closing) {
				Closed = false;
			}
		}

		/// <summary>
		/// The result holds PolyPoint2d objects built from each node, plus the Closed flag.
		/// </summary>
		public Poly2d ToPoly() {
			var result = new Poly2d();
			foreach (var item in Geometry.Points) {
				result.Add(new PolyPoint2d(item));
			}
			result.Closed = Geometry.Closed;
			return result;
		}

		public PolyPoint2d Start {
			get {
				return Geometry[0] as PartPoint;
			}
		}
		public PolyPoint2d End {
			get {
				if (!Geometry.Closed) {
					return Geometry[-1] as PartPoint;
				} else {
					return Start;
				}
			}
		}

		public Arc2d Arc(int index) {
			return Geometry.Arc(index);
		}
		public Extents2d Extents {
			get {
				return Geometry.Extents;
			}
		}
		public void Translate(Vector2d v) {
			foreach (var item in Geometry.Points) {
				item.Translate(v.x, v.y);
			}
		}
		public void Translate(double dx, double dy) {
			foreach (var item in Geometry.Points) {
				item.Translate(dx, dy);
			}
		}
		/// <summary>
		/// A mirroring matrix reverses the sense of every arc, so the bulge sign is flipped. Each
		/// PartPoint also has its chamfer top and bottom angle and height pairs exchanged, and its
		/// DirectionalDir turned by π. Any loopPoly is transformed with the same matrix.
		/// </summary>
		public void Transform(Matrix2d matrix) {
			bool mirrored = matrix.IsMirroring();
			foreach (var item in Geometry.Points) {
				item.Transform(matrix);
				if (mirrored)
					item.Bulge = -item.Bulge;
				if (item is PartPoint pp) {
					if (pp.loopPoly != null) {
						pp.loopPoly.Transform(matrix);
					}
					if (mirrored) {
						Calc.Swap(ref pp.Chamfer.AngleTop, ref pp.Chamfer.AngleBottom);
						Calc.Swap(ref pp.Chamfer.HeightTop, ref pp.Chamfer.HeightBottom);
						pp.Chamfer.DirectionalDir = Calc.NormalizeAngle(pp.Chamfer.DirectionalDir + Math.PI);
					}
				}
			}
		}

		public Point2d Eval(double param) {
			return Geometry.Eval(param);
		}

		public double Param(Point2d pt) {
			return Geometry.Param(pt);
		}

		/// <summary>
		/// A non-negative signed area, including zero for a degenerate contour, counts as
		/// Clockwise. The setter reverses only when the direction differs.
		/// </summary>
		public Direction Direction {
			get {
				if (Geometry.SignedArea >= 0) {
					return Direction.Clockwise;
				} else {
					return Direction.Counterclockwise;
				}
			}
			set {
				if (Direction != value) {
					Reverse();
				}
			}
		}
		/// <summary>
		/// Edge i runs from node i to node i+1. After reversal, that edge starts at old node i+1,
		/// so node i+1 receives node i's attributes, with Feed and Feed2 swapped and the bulge
		/// negated.
		/// </summary>
		public void Reverse() {
			var n = NodeCount;
			if (n <= 1) {
				return;
			}
			// The old last node is copied first because the loop overwrites it before node 0 can
			// take its attributes. In a closed contour, those attributes belong to the closing
			// edge.
			PartPoint p, lastp = new PartPoint(Geometry.Points[n - 1] as PartPoint);
			// Walking downward reads node i-1 before it is overwritten. Each loopPoly stays on its
			// node and is only reversed in place.
			for (int i = NodeCount - 1; i > 0; i--) {
				p = Geometry.Points[i] as PartPoint;
				var q = Geometry.Points[i - 1] as PartPoint;
				p.BevelEnum = q.BevelEnum;
				p.Chamfer = q.Chamfer;
				p.Feed = q.Feed2;
				p.Feed2 = q.Feed;
				p.Quality = q.Quality;
				p.Bulge = -q.Bulge;
				p.loopInfo = q.loopInfo;
				if (p.loopPoly != null) {
					p.loopPoly.Reverse();
				}
			}
			p = Geometry.Points[0] as PartPoint;
			p.BevelEnum = lastp.BevelEnum;
			p.Chamfer = lastp.Chamfer;
			p.Feed = lastp.Feed2;
			p.Feed2 = lastp.Feed;
			p.Quality = lastp.Quality;
			p.Bulge = -lastp.Bulge;
			p.loopInfo = lastp.loopInfo;
			if (p.loopPoly != null) {
				p.loopPoly.Reverse();
			}
			// Keeps node 0 in front for closed contours. For example, A,B,C becomes A,B,C,A, then
			// A,C,B,A after the reverse, then A,C,B after index n is removed.
			if (Closed && n > 0) {
				PartPoint first = Geometry.Points[0] as PartPoint;
				Geometry.Points.Add(first);
				Geometry.Points.Reverse();
				Geometry.Points.RemoveAt(n);
			} else {
				Geometry.Points.Reverse();
			}
		}

		/// <summary>
		/// pos is folded into [0,1], so -0.25 becomes 0.75 and 1.5 becomes 0.5. The method returns
		/// the index of an existing node when pos falls on one, the index of the new node after a
		/// split, or -1 when no edge matches or the split does not give two arcs.
		/// </summary>
		public int InsertNode(double pos) {
			while (pos < 0) {
				pos++;
			}
			while (pos > 1) {
				pos--;
			}
			var currpos = 0.0;
			var param = Length * pos;
			for (int i = 0; i < EdgeCount; i++) {
				var arc = Arc(i);
				var next = new PartPoint(this[i + 1]);
				var arclen = arc.Length;
				if (currpos + arclen < param) {
					currpos += arclen;
					continue;
				} else if (Calc.Equals(currpos, param)) {
					return i;
				} else if (Calc.Equals(currpos + arclen, param)) {
					return i + 1;
				}
				// Else the point is in the arc
				var localpar = currpos + arclen - param;
				localpar = 1 - localpar / arclen;
				var split = arc.Split(localpar);
				if (split.Count != 2) {
					return -1;
				}
				var curr = Geometry.Points[i] as PartPoint;
				var add = new PartPoint(curr);
				add.X = split[1].Start.X;
				add.Y = split[1].Start.Y;
				add.Bulge = split[1].Bulge;
				curr.Bulge = split[0].Bulge;
				add.ToolDir = arc.InterpolateVectors(curr.ToolDir, next.ToolDir, localpar);
				// The feed at the split point is interpolated from the edge's Feed to its Feed2.
				// It becomes the end feed of the first half and the start feed of the second half,
				// so the feed stays continuous.
				curr.Feed2 = add.Feed = Calc.Interpolate(curr.Feed, curr.Feed2, localpar);
				Geometry.Points.Insert(i + 1, add);
				return i + 1;
			}
			return -1;
		}

		/// <summary>
		/// paramstart and paramlength are fractions of the total length. A negative length selects
		/// the range that ends at paramstart: with start 0.1 and length -0.3, start becomes 0.8,
		/// the piece 0.8 to 1.1 is built forward, and the result is reversed at the end.
		/// </summary>
		public PartPoly SubPoly(double paramstart, double paramlength) {
			if (paramstart > 1) {
				paramstart -= (int)paramstart;
				if (paramstart < 0) {
					paramstart++;
				}
			}
			var absparamlen = Math.Abs(paramlength);
			if (paramlength < 0) {
				paramstart -= absparamlen;
				paramstart -= (int)paramstart;
				if (paramstart < 0) {
					paramstart++;
				}
			}

			var polylen = Length;
			// A contour of near-zero length cannot be split by length, so a full copy is returned
			// instead.
			if (polylen < 1e-6) {
				return new PartPoly(this);
			}
			var realstart = paramstart * polylen;
			var realend = (paramstart + absparamlen) * polylen;
			PartPoly result = new PartPoly(this, false);
			double currlen = 0.0;
			int idx = 0;
			Arc2d leftarc, rightarc;
			var first = true;
			while (true) {
				PartPoint curr = new PartPoint(this[idx]);
				var next = new PartPoint(this[idx + 1]);
				Arc2d edgearc = Arc(idx);
				var edgearclen = edgearc.Length;
				if (currlen + edgearclen <= realstart) {
					idx++;
					currlen += edgearclen;
				} else {
					// Only the first edge that reaches realstart is cut. With currlen 20, edge
					// length 10 and realstart 23, rpar is 1 - 7/10 = 0.3, and only the right part
					// of the edge is kept.
					if (first) {
						first = false;
						var rpar = currlen + edgearclen - realstart;
						rpar = 1 - rpar / edgearclen;
						edgearc.Split(rpar, out leftarc, out rightarc);
						currlen += leftarc.Length;
						PartPoint leftpp, rightpp;
						curr.Split(edgearc, rpar, out leftpp, out rightpp);
						curr = rightpp;
						curr.ToolDir = edgearc.InterpolateVectors(curr.ToolDir, next.ToolDir, rpar);
						edgearc = new Arc2d(rightarc);
						edgearclen = edgearc.Length;
					}
					// Edges that fit in full are appended through Add(Arc2d). The node attributes
					// are then copied onto the result's last two nodes, because that Add builds
					// new nodes that carry only position, bulge and tag. Edges shorter than 1e-6
					// are left out.
					if (currlen + edgearclen <= realend) {
						// A részlet a formába belefér.
						if (edgearclen > 1e-6) {
							result.Add(edgearc);
							var resultcurr = (PartPoint)result.Geometry[-2];
							resultcurr.Chamfer = curr.Chamfer;
							resultcurr.Quality = curr.Quality;
							resultcurr.Feed = curr.Feed;
							resultcurr.Feed2 = curr.Feed2;
							resultcurr.BevelEnum = curr.BevelEnum;
							resultcurr.ToolDir = new Vector3d(curr.ToolDir);
							var resultnext = (PartPoint)result.Geometry[-1];
							resultnext.Chamfer = next.Chamfer;
							resultnext.Quality = next.Quality;
							resultnext.Feed = next.Feed;
							resultnext.Feed2 = next.Feed2;
							resultnext.BevelEnum = next.BevelEnum;
							resultnext.ToolDir = new Vector3d(next.ToolDir);
						}
						idx++;
					} else {
						// itt levágjuk a végét
						var rpar = currlen + edgearclen - realend;
						rpar = 1 - rpar / edgearclen;
						edgearc.Split(rpar, out leftarc, out rightarc);
						PartPoint leftpp, rightpp;
						curr.Split(edgearc, rpar, out leftpp, out rightpp);
						curr = leftpp;
						// The last edge is cut at realend. Its end node is made by splitting the
						// left part at 1, with a tool direction interpolated at rpar. If nothing
						// is left and the result is still empty, a single node is added so the
						// result is not empty.
						if (leftarc.Length > 1e-6) {
							result.Add(curr);
							curr.Split(leftarc, 1, out leftpp, out rightpp);
							rightpp.ToolDir = edgearc.InterpolateVectors(curr.ToolDir, next.ToolDir, rpar);
							result.Add(rightpp);
						} else if (result.NodeCount > 0) {
							// Nem adott ki semmit, ilyenkor teljesen elhagyjuk őt. Amennyiben nem ez lenne az első,
							// mert akkor meg behúzzuk alaphelyzetbe.
						} else {
							result.Add(curr);
						}
						break;      // Ezek után már ne is menjünk tovább
					}
					currlen += edgearclen;
				}
			}
			if (0 > paramlength) {
				result.Reverse();
			}
			return result;
		}

		/// <summary>
		/// Turns va1 forward by par of the arc's sweep and va2 back by the remaining share, both
		/// about Z, then blends them linearly at par. For a 90° sweep at par 0.5, each vector turns
		/// 45° toward the midpoint before they are averaged.
		/// </summary>
		private Vector3d InterpolateArcVectors(Arc2d a, double par, Vector3d va1, Vector3d va2) {
			var d1 = a.SignedSweepAngle * par;
			var d2 = -(a.SignedSweepAngle * (1 - par));
			var m1 = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, d1);
			var m2 = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, d2);
			var rotvl = new Vector3d(va1);
			var rotvr = new Vector3d(va2);
			rotvl.Transform(m1);
			rotvr.Transform(m2);
			return rotvl + (rotvr - rotvl) * par;
		}

		/// <summary>
		/// The piece is reversed so that extra passes attach at its start. Each whole unit of
		/// rampinglength adds another pass over the piece, reversed in turn, and any remainder adds
		/// a partial pass. The final reverse restores the direction so that the ramp passes come
		/// before the original piece.
		/// </summary>
		public PartPoly SubPoly(double paramstart, double paramlength, double rampinglength) {
			var result = SubPoly(paramstart, paramlength);
			if (rampinglength > 1e-6) {
				// Kifelé induljon el. Reverse;
				result.Reverse();
				PartPoly ramp = new PartPoly(result, true);
				while (rampinglength >= 1) {
					ramp.Reverse();
					rampinglength--;
					result.Add(ramp);
				}
				if (rampinglength > 1e-6) {
					var portion = Math.Abs(rampinglength / paramlength);
					var subramp = ramp.SubPoly(1 - portion, portion);
					subramp.Reverse();
					result.Add(subramp);
				}
				result.Reverse();
			}
			return result;
		}

		public void Clean() {
			Clean(1e-6);
		}
		/// <summary>
		/// The first pass copies into tmp each edge that is longer than acc, or whose tool-vector
		/// tips (node plus ToolDir, projected to XY) move more than acc, or that has a loopPoly. An
		/// open contour also keeps its last node.
		/// </summary>
		public void Clean(double acc) {
			var wasClosed = Geometry.Closed;
			PartPoly tmp = new PartPoly();
			// Zero edge removal
			for (int i = 0; i < EdgeCount; i++) {
				var start = new Point3d(this[i].X, this[i].Y, 0);
				var end = new Point3d(this[i + 1].X, this[i + 1].Y, 0);
				var startvector = start + this[i].ToolDir;
				var endvector = end + this[i + 1].ToolDir;
				var startve = new Point2d(startvector.x, startvector.y);
				var endve = new Point2d(endvector.x, endvector.y);
				// A zero-length edge whose ToolDir changes from (0,0,1) to (0.5,0,1) has tips 0.5
				// apart, so it is kept, because it turns the tool on the spot.
				if (Arc(i).Length > acc || startve.Distance(endve) > acc || this[i].loopPoly != null) {
					tmp.Add(this[i]);
				}
			}
			if (!wasClosed) {
				tmp.Add(this[NodeCount - 1]);
			}
			tmp.Closed = Closed;
			Geometry.Clear();
			var lastidx = 0;
			// The second pass rebuilds Geometry. The last output edge is stretched to the new
			// edge's end and merged only when quality, both feeds and chamfer match, and when
			// every edge absorbed since lastidx has its start, end and midpoint within acc of the
			// stretched arc.
			for (int i = 0; i < tmp.EdgeCount; i++) {
				var arc = tmp.Arc(i);
				if (EdgeCount < 1) {
					Add(arc);
					this[-1] = new PartPoint(tmp[i + 1]);
					this[-2] = new PartPoint(tmp[i]);
					lastidx = i;
				} else {
					var lastArc = Arc(EdgeCount - 1);
					lastArc.SetEnd(arc.End);
					var mergeable = true;
					if (this[-2].Quality != tmp[i].Quality || this[-2].Feed != tmp[i].Feed || this[-2].Feed2 != tmp[i].Feed2 || !this[-2].Chamfer.IsEqual(tmp[i].Chamfer)) {
						mergeable = false;
					}
					if (mergeable) {
						for (int j = lastidx; j <= i; j++) {
							if (lastArc.Distance(tmp.Arc(j).Start) > acc || lastArc.Distance(tmp.Arc(j).End) > acc || lastArc.Distance(tmp.Arc(j).MidPoint) > acc) {
								mergeable = false;
								break;
							}
						}
					}
					if (mergeable) {
						// Bővítés
						this[-1] = new PartPoint(tmp[i + 1]);
						this[-2].Bulge = lastArc.Bulge;
					} else {
						Add(arc);
						this[-1] = new PartPoint(tmp[i + 1]);
						this[-2] = new PartPoint(tmp[i]);
						lastidx = i;
					}
				}
			}
			// Just to be safe
			if (wasClosed && Geometry.EdgeCount > 1) {
				Geometry.Pop();
				Geometry.Closed = true;
			}
		}

		public Point2d ClosestPoint(Point2d from) {
			return Geometry.ClosestPoint(from);
		}

		public double Distance(Point2d from) {
			return Geometry.Distance(from);
		}

		public void Pop() {
			Geometry.Pop();
		}

		/// <summary>
		/// Values that match the reader's defaults are left out: a near-zero bulge, Medium quality,
		/// zero chamfer angles and a tool direction equal to the Z axis. Directional chamfers store
		/// angles but no heights.
		/// </summary>
		public void WriteToXml(DIGWriterData wd, ref System.Xml.XmlNode where) {
			foreach (var item in Geometry.Points) {
				var pp = item as PartPoint;
				var node = where.AppendChild(wd.Document.CreateElement("Point"));
				wd.WriteReal(node, "X", pp.X);
				wd.WriteReal(node, "Y", pp.Y);
				wd.WriteReal(node, "Feed", pp.Feed);
				wd.WriteReal(node, "Feed2", pp.Feed2);
				wd.WriteReal(node, "LoopInfo", pp.loopInfo);
				if (!Calc.IsZero(pp.Bulge, 1e-6)) {
					wd.WriteReal(node, "Bulge", pp.Bulge);
				}
				if (pp.Quality != Quality.Medium) {
					wd.WriteInteger(node, "Quality", (int)pp.Quality);
				}
				var ch = pp.Chamfer;
				if (ch != null) {
					if (ch.Directional) {
						wd.WriteReal(node, "AngleTop", ch.AngleTop);
						wd.WriteReal(node, "AngleBottom", ch.AngleBottom);
						wd.WriteBool(node, "Directional", true);
					} else {
						if (!Calc.IsZero(ch.AngleTop, 1e-6)) {
							wd.WriteReal(node, "AngleTop", ch.AngleTop);
							wd.WriteReal(node, "HeightTop", ch.HeightTop);
						}
						if (!Calc.IsZero(ch.AngleBottom, 1e-6)) {
							wd.WriteReal(node, "AngleBottom", ch.AngleBottom);
							wd.WriteReal(node, "HeightBottom", ch.HeightBottom);
						}
					}
				}
				if (pp.ToolDir != null && !pp.ToolDir.Equals(Vector3d.ZAxis, 1e-6)) {
					wd.WriteReal(node, "ToolDirX", pp.ToolDir.x);
					wd.WriteReal(node, "ToolDirY", pp.ToolDir.y);
					wd.WriteReal(node, "ToolDirZ", pp.ToolDir.z);
				}
			}
			wd.WriteBool(where, "Closed", Geometry.Closed);
			wd.WriteBool(where, "Inkjet", IsInkjet);
			wd.WriteInteger(where, "ContourFlags", (int)ContourFlags);
			wd.WriteReal(where, "DeltaKerf", DeltaKerf);
		}

		/// <summary>
		/// Attributes that are missing take the defaults given in the reader calls, such as
		/// LoopInfo -2 and ToolDirZ 1. Each node is stored as a copy through Add. Contour-level
		/// values are read only when the matching child element exists.
		/// </summary>
		public void ReadFromXml(DIGReaderData rd, System.Xml.XmlNode where) {
			foreach (System.Xml.XmlNode childnode in where.ChildNodes) {
				if (childnode.Name == "Point") {
					var pp = new PartPoint();
					pp.X = rd.ReadReal(childnode, "X");
					pp.Y = rd.ReadReal(childnode, "Y");
					pp.Feed = rd.ReadReal(childnode, "Feed", 0);
					pp.Feed2 = rd.ReadReal(childnode, "Feed2", 0);
					pp.loopInfo = rd.ReadReal(childnode, "LoopInfo", -2);
					pp.Bulge = rd.ReadReal(childnode, "Bulge", 0);
					pp.Quality = (Quality)rd.ReadInteger(childnode, "Quality", 2);
					pp.Chamfer.AngleTop = rd.ReadReal(childnode, "AngleTop", 0);
					pp.Chamfer.HeightTop = rd.ReadReal(childnode, "HeightTop", 0);
					pp.Chamfer.AngleBottom = rd.ReadReal(childnode, "AngleBottom", 0);
					pp.Chamfer.HeightBottom = rd.ReadReal(childnode, "HeightBottom", 0);
					pp.Chamfer.Directional = rd.ReadBool(childnode, "Directional", false);
					var td = new Vector3d(rd.ReadReal(childnode, "ToolDirX", 0), rd.ReadReal(childnode, "ToolDirY", 0), rd.ReadReal(childnode, "ToolDirZ", 1));
					if (!object.Equals(td, Vector3d.ZAxis)) {
						pp.ToolDir = td;
					}
					Add(pp);
				} else if (childnode.Name == "Closed") {
					Closed = rd.ReadBool(where, "Closed");
				} else if (childnode.Name == "Inkjet") {
					IsInkjet = rd.ReadBool(where, "Inkjet", false);
				} else if (childnode.Name == "ContourFlags") {
					ContourFlags = (ContourFlags)rd.ReadInteger(where, "ContourFlags", 1);
				} else if (childnode.Name == "DeltaKerf") {
					DeltaKerf = rd.ReadReal(where, "DeltaKerf", 0);
				}
			}
		}
		#endregion

		#region IEnumerator

		/// <summary>
		/// The cast means enumeration fails on the first point that is not a PartPoint, while the
		/// non-generic enumerator returns the points unchanged.
		/// </summary>
		public IEnumerator<PartPoint> GetEnumerator() {
			foreach (var item in Geometry.Points) {
				yield return (PartPoint)item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			foreach (var item in Geometry.Points) {
				yield return item;
			}
		}
		#endregion

		/// <summary>
		/// Each edge gives one point at its start, or all of its loop points when it has a
		/// loopPoly, and the last edge also gives its end point. All points sit at Z equal to the
		/// material thickness. A contour with no edges gives an empty list.
		/// </summary>
		internal List<PrepCut3d.Point3DVec> ToPoint3DVec(BevelMode bevel, Quality qualityOverride) {
			CamAPI.GetMatMacOrDefault(out Material2 mat, out Machine2 mac);

			var result = new List<PrepCut3d.Point3DVec>();
			for (int i = 0; i < EdgeCount; i++) {
				var arc = Arc(i);
				var quality = (qualityOverride == Quality.None) ? this[i].Quality : qualityOverride;
				// A quality outside 0 to 4, whether stored on the node or passed as the override,
				// is replaced with Medium.
				if ((int)quality < 0 || (int)quality > 4) {
					quality = Quality.Medium;
				}
				var vec = this[i].ToolDir;
				var feed = this[i].Feed;
				var feed2 = this[i].Feed2;
				if (this[i].loopPoly != null) {
					CalcThickness(this[i].loopPoly.Points[0].Tag as Vector3d, mat.Thickness, bevel, this[i].Chamfer);
					foreach (var item in this[i].loopPoly.Points) {
						vec = (Vector3d)item.Tag;                       // Not interpolated vectors for nice looking shapes
						var p3d = new PrepCut3d.Point3DVec(new Point3d(item.x, item.y, mat.Thickness), vec, quality);
						p3d.Loop = true;
						p3d.Feed = feed;
						p3d.Feed2 = feed2;
						result.Add(p3d);
					}
				} else {
					vec = new Vector3d(vec);
					vec.Length = CalcThickness(vec, mat.Thickness, bevel, this[i].Chamfer);
					var p3d = new PrepCut3d.Point3DVec(new Point3d(arc.Start.x, arc.Start.y, mat.Thickness), vec, quality);
					// Curved edges also record their midpoint, so the arc can be rebuilt from its
					// start, its midpoint and the next point.
					if (!arc.Linear) {
						p3d.ArcPos = new Point3d(arc.MidPoint.x, arc.MidPoint.y, mat.Thickness);
					}
					p3d.Feed = feed;
					p3d.Feed2 = feed2;
					result.Add(p3d);
				}
				if (i == EdgeCount - 1) {
					vec = new Vector3d(this[i + 1].ToolDir);
					vec.Length = CalcThickness(vec, mat.Thickness, bevel, this[i + 1].Chamfer);
					var p3d = new PrepCut3d.Point3DVec(new Point3d(arc.End.x, arc.End.y, mat.Thickness), vec, quality);
					p3d.Feed = this[i + 1].Feed;
					p3d.Feed2 = this[i + 1].Feed;
					result.Add(p3d);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the length the tool vector should have for material thickness t. In Directional
		/// mode, t = 10 with a 60° angle gives 10 / 0.5 = 20. NormalBevel keeps the vector's own
		/// length, and None or any unlisted mode returns t.
		/// </summary>
		private static double CalcThickness(Vector3d v, double t, BevelMode bevel, ChamferInfo chamfer) {
			if (bevel == BevelMode.Directional) {
				return Math.Abs(t / Math.Cos(chamfer.DirectionalAngle));
			} else if (bevel == BevelMode.None) {
				return t;
			} else if (bevel == BevelMode.NormalBevel) {
				return v.Length;
			} else if (bevel == BevelMode.Advanced || bevel == BevelMode.Ruled) {
				var px = v.Angle(Vector3d.ZAxis);
				return Math.Abs(t / Math.Cos(px));
			} else {
				return t;
			}
		}

		/// <summary>
		/// Resamples each edge at steps of about dist. With an edge length of 10 and dist 3, the
		/// steps are 0, 0.3, 0.6 and 0.9, giving four nodes. Each new node copies the edge's start
		/// node, then takes the evaluated position, an interpolated tool direction and the bulge of
		/// its own sub-arc. Edges of zero length are skipped, and the original last node is
		/// appended at the end.
		/// </summary>
		internal PartPoly Measure(double dist) {
			var result = new PartPoly();
			for (int i = 0; i < EdgeCount; i++) {
				var curr = this[i];
				var next = this[i + 1];
				var arc = Arc(i);
				if (arc.Length <= 0) {
					continue;
				}
				var stepsize = dist / arc.Length;
				if (stepsize > 1) {
					stepsize = 1;
				}
				for (double step = 0; step < 1; step += stepsize) {
					var possible = new Poly2d();
					possible.Add(arc);
					if (possible.EdgeCount > 0) {
						possible = possible.SubPoly(step, stepsize);
						if (possible.EdgeCount > 0) {
							var vec = arc.InterpolateVectors(curr.ToolDir, next.ToolDir, step);
							var newpoint = new PartPoint(curr);
							var subpoint = arc.Eval(step);
							newpoint.X = subpoint.x;
							newpoint.Y = subpoint.y;
							newpoint.ToolDir = vec;
							newpoint.Bulge = possible[0].Bulge;
							result.Add(newpoint);
						}
					}
				}
			}
			result.Add(new PartPoint(this[NodeCount - 1]));
			return result;
		}
	}
}
