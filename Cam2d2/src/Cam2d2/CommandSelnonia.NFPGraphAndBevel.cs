/*
 * Traces closed loops through a set of arcs, tests two regions for crossing arcs, and writes a
 * chamfered part as layered 3D faces. Collect builds a half-edge graph with CreateDCEL. It then
 * rebuilds the graph through FixNodes, SplitAndIntersect and Split until the node count settles,
 * and walks the reverse half-edges with Follow to trace loops. PolysIntersect feeds both regions
 * to a plane sweep whose callback is PolySweep. TestBevel2 slices a part between sorted chamfer
 * heights, builds side quads and outlines per slab, and writes them and triangulated end caps
 * through WriteScript. The stepmode flag and acc tolerance come from the rest of the class.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
	public partial class CommandSelnonia : IUserCommand
	{
		/// <summary>
		/// Sweep callback: arcs from one region carry id 0 and the other's carry id 1, so equal ids
		/// mean a pair from the same region, which is passed over with Intersection. A cross-region
		/// pair that meets records only its first point and answers Coincidence.
		/// </summary>
		PlaneSweepResult PolySweep(IExtents2d a, IExtents2d b, int ida, int idb, ref List<PlaneSweepIntersection> res)
		{
			if (ida == idb) return PlaneSweepResult.Intersection;
			Arc2d arc1 = (Arc2d)a;
			Arc2d arc2 = (Arc2d)b;

			List<Point2d> pts = Intersect2d.ArcArc(arc1,arc2);

			if (pts.Count >0)
			{
				res.Add(new PlaneSweepIntersection(pts[0],0,1));
				return PlaneSweepResult.Coincidence;
			}

			return PlaneSweepResult.Intersection;
		}

		/// <summary>
		/// Loads every arc of r1 with id 0 and every arc of r2 with id 1 into one sweep; the bool
		/// returned is whatever Sweep reports after running PolySweep on the candidate pairs.
		/// </summary>
		bool PolysIntersect(Region2d r1, Region2d r2)
		{
			PlaneSweep2d	sweep = new PlaneSweep2d();

			foreach (Poly2d pl in r1)
			{
				foreach (Arc2d a in pl)
				{
					sweep.Add(a,0);
				}
			}

			foreach (Poly2d pl in r2)
			{
				foreach (Arc2d a in pl)
				{
					sweep.Add(a,1);
				}
			}

			List<PlaneSweepIntersection> res = new List<PlaneSweepIntersection>();
			return sweep.Sweep(PolySweep, ref res);
		}

		List<Poly2d> Collect(List<Arc2d> arcs, bool progress = true)
		{
			//detta ar farlig! arcs kan varfa multipliceras!
			int edgecount;
			List<Poly2d> result = new List<Poly2d>();
			// The count taken here only seeds the loop below; each FixNodes pass rebuilds the
			// graph, and the loop stops once a pass leaves the node count unchanged or after ten
			// extra passes.
			List<NFPNode> nodes = CreateDCEL(arcs, out edgecount);
			int firstedgecount = nodes.Count;
			int maxloops=10;

			while (true)
			{
				FixNodes(arcs, ref edgecount, ref nodes);
				if (nodes.Count == firstedgecount || maxloops <= 0)
					break;
				maxloops--;
				firstedgecount = nodes.Count;
			}

			int cnt = 0;

			// CreateDCEL marks each forward half-edge visited, so only the reversed twins and
			// edges not yet consumed land in this work list.
			LinkList<NFPEdge> edgelist = new LinkList<NFPEdge>();
			foreach (NFPNode node in nodes)
			{
				foreach (NFPEdge edge in node.edges)
				{
					if (edge.visited == false)
					{
						if(stepmode)CadAPI.AddArc(edge,CadColor.Foreground);
						edgelist.AddLast(edge);
					}
				}
			}

			while (true)
			{
				if(progress)CoreAPI.SetProgress((double)cnt / (double)edgecount);
				if(CoreAPI.IsEscapeDown())break;
				Application.DoEvents();

				NFPEdge nfpedge=null;
				NFPNode nfpnode=null;
				// Visited entries at the head are erased rather than skipped, so the list shrinks
				// as Follow consumes edges; an empty list ends the loop.
				LinkListNode<NFPEdge> node = edgelist.First;
				if(node == null)break;
				while(node != null && node.Data.visited)
				{
					node=edgelist.Erase(node);
				}

				if (node != null)
				{
					nfpedge = node.Data;
					// The twin points back to the node this edge leaves, so that node is where the
					// loop must close.
					nfpnode = nfpedge.twin.to;
				}

				if (nfpedge == null)
					break;

				Poly2d pl = new Poly2d();
				nfpedge.visited = true;
				pl.Add(nfpedge);
				cnt++;
				if (stepmode)
				{
					CadAPI.AddPoint(nfpnode, CadColor.Red);
					CadAPI.AddArc(nfpedge, CadColor.Red);
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					CoreAPI.Halt();
				}
				// A chain is kept only if it ends where it began; it is closed and reversed before
				// being added, so returned polygons run opposite to the half-edge walk.
				if (Follow(nfpedge, pl, nfpnode, ref cnt))
				{
					if (EqualPoints(pl.Start, pl.End))
					{
						pl.Closed = true;
						pl.Reverse();
						result.Add(pl);
					}
					if (stepmode)
					{
						CadAPI.AddPoly(pl, pl.Direction == Direction.CW ? CadColor.Green : CadColor.Yellow);
					}
				}

			}
			
			return result;
		}

		/// <summary>
		/// Rebuilds arcs from the forward half-edges only, re-splits them where they cross and
		/// builds a fresh graph, so new crossing points become nodes. The caller's list is cleared
		/// and refilled with pre-split arcs, while nodes and edgecount come back through ref.
		/// </summary>
		void FixNodes(List<Arc2d> arcs, ref int edgecount, ref List<NFPNode> nodes)
		{
			arcs.Clear();
			foreach (NFPNode node in nodes)
			{
				foreach (NFPEdge edge in node.edges)
				{
					if (edge.visited)
						arcs.Add(new Arc2d(edge));
				}
			}
			arcs = SplitAndIntersect(arcs);
			nodes = CreateDCEL(arcs, out edgecount);
		}

		/// <summary>
		/// Extends pl edge by edge using each node's Follow choice until an edge returns to start.
		/// A node with no continuation gives false, while an Escape press leaves the loop and gives
		/// true with a partial chain, which Collect's end-point check then judges.
		/// </summary>
		bool Follow(NFPEdge edge, Poly2d pl, NFPNode start, ref int cnt)
		{
			while (true)
			{
				if (CoreAPI.IsEscapeDown())break;
				NFPEdge nfpedge = edge.to.Follow(edge);
				if (nfpedge == null)
				{
					return false;
				}
				nfpedge.visited = true;
				pl.Add(nfpedge);
				cnt++;
				if (stepmode)
				{
					CadAPI.AddArc(nfpedge, CadColor.Red);
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					CoreAPI.Halt();
				}
				if (nfpedge.to == start)
					break;
				edge = nfpedge;
			}

			return true;
		}

		/// <summary>
		/// Each arc becomes two half-edges, one per direction, each owning a node at its own start
		/// point. Sorting brings coincident nodes together so equal neighbours merge into one. For
		/// example, a closed triangle of three arcs gives six nodes that merge to three with two
		/// edges each, and edgecount ends at 6.
		/// </summary>
		List<NFPNode> CreateDCEL(List<Arc2d> arcs, out int edgecount)
		{
			List<NFPNode> nodes = new List<NFPNode>();
			edgecount = 0;
			foreach (Arc2d edge in arcs)
			{
				Arc2d e1 = new Arc2d(edge);
				Arc2d e2 = new Arc2d(edge);
				e2.Reverse();
				NFPEdge nfpedge1 = new NFPEdge(e1);
				NFPEdge nfpedge2 = new NFPEdge(e2);
				// Only the forward copy is marked visited; Collect traces the reversed copies and
				// FixNodes rebuilds from the forward ones.
				nfpedge1.visited = true;
				nfpedge1.twin = nfpedge2;
				nfpedge2.twin = nfpedge1;
				NFPNode str = new NFPNode(e1.Start);
				NFPNode end = new NFPNode(e2.Start);
				nfpedge1.to = end;
				nfpedge2.to = str;
				str.Add(nfpedge1);
				end.Add(nfpedge2);
				nodes.Add(str);
				nodes.Add(end);
			}

			nodes.Sort();

			List<NFPNode> edgelist = new List<NFPNode>();
			if (nodes.Count > 0)
				edgelist.Add(nodes[0]);
			// Merging relies on CompareTo returning 0 only for nodes that sort next to each other;
			// a coincident node separated by a different one would stay separate.
			for (int i = 1; i < nodes.Count; i++)
			{
				if (nodes[i].CompareTo(edgelist[edgelist.Count - 1]) == 0)
				{
					edgelist[edgelist.Count - 1].Add(nodes[i]);
				}
				else
				{
					edgelist.Add(nodes[i]);
				}
			}
			nodes = edgelist;

			List<NFPNode> newnodes = new List<NFPNode>();
			foreach (NFPNode node in nodes)
			{
				if (node.edges.Count > 0)
					newnodes.Add(node);
			}
			foreach (NFPNode node in newnodes)
			{
				foreach (NFPEdge edge in node.edges)
				{
					// Edges shorter than acc are forced straight before their end points are
					// snapped to the merged nodes, so a tiny bulged arc cannot gain a large curve
					// once its ends move.
					if (edge.Length < acc)
						edge.Bulge = 0;
					edge.SetStart(node);
					edge.SetEnd(edge.to);
					edge.SetAngle();
				}
				node.RemoveDuplicates();
			}

			// Pruning runs after all nodes are merged, so an open chain such as a single arc loses
			// every edge and its nodes drop out below.
			foreach (NFPNode node in newnodes)
			{
				RemoveDeadEnd(node);
			}

			nodes.Clear();

			foreach (NFPNode node in newnodes)
			{
				if (stepmode)
				{
					if(node.edges.Count > 0)CadAPI.AddPoint(node, CadColor.Yellow);
				}
				if (node.edges.Count > 0)
				{
					if (node.edges.Count > 0)
						nodes.Add(node);
					edgecount+=node.edges.Count;
				}
			}

			return nodes;
		}

		/// <summary>
		/// A node with exactly one edge cannot lie on a loop. Its edge's twin is removed from the
		/// far node, the far node is checked in turn, and this node's list is cleared, so a
		/// dangling chain is stripped back to its first branching node. Recursion depth grows with
		/// chain length.
		/// </summary>
		void RemoveDeadEnd(NFPNode n)
		{
			if (n.edges.Count == 1)
			{
				n.edges[0].to.edges.Remove(n.edges[0].twin);
				RemoveDeadEnd(n.edges[0].to);
				n.edges.Clear();
			}
		}

		List<Arc2d> SplitAndIntersect(List<Arc2d> segs)
		{
			PlaneSweep2d ps = new PlaneSweep2d();
			List<Arc2d> as1 = new List<Arc2d>();
			foreach (Arc2d edge in segs)
			{
				// Arcs of length 1e-6 or less are dropped; each kept arc's sweep id is its index
				// in as1, which Split later uses to find it.
				if (edge.Length > 1e-6)
				{
					as1.Add(edge);
					ps.Add(edge, as1.Count - 1);
				}
			}
			List<PlaneSweepIntersection> res = new List<PlaneSweepIntersection>();
			ps.Sweep(ArcSetSweepCallback, ref res);
			res.Sort();
			return Split(as1, res);
		}

		/// <summary>
		/// Walks ints as runs of equal ID1 and copies untouched arcs between runs in index order,
		/// so it depends on the sort grouping entries by ID1 in ascending order. For example, with
		/// five arcs and two hits on arc 2, the result is arcs 0 and 1, then arc 2's pieces longer
		/// than 1e-6, then arcs 3 and 4 from the tail loop.
		/// </summary>
		List<Arc2d> Split(List<Arc2d> arcs, List<PlaneSweepIntersection> ints)
		{
			List<Arc2d> ret = new List<Arc2d>();
			int start = 0;
			for (int i = 0; i < ints.Count; i++)
			{
				List<double> parlist = new List<double>();
				parlist.Add((ints[i] as InterInfo).par);
				int j = i+1;
				int id = ints[i].ID1;
				if (id > start)
				{
					for (int k = start; k < id; k++)
					{
						ret.Add(arcs[k]);
					}
				}
				start = id + 1;
				while (j < ints.Count)
				{
					if (ints[j].ID1 != id)
						break;
					parlist.Add((ints[j] as InterInfo).par);
					j++;
				}
				// Moves i to the run's last entry so the outer increment starts at the next arc's
				// run.
				i = j-1;

				List<Arc2d> splt = arcs[id].Split(parlist);
				foreach (Arc2d s in splt)
				{
					if (s.Length > 1e-6)
						ret.Add(s);
				}
			}

			for (int i = start; i < arcs.Count; i++)
			{
				ret.Add(arcs[i]);
			}
			
			return ret;
		}

		/// <summary>
		/// Builds an arc on the edge's circle spanning the vertex angles ang1 to ang2. For a
		/// clockwise edge the angles are swapped and turned by pi, so the span has the edge's own
		/// direction before the pieces are cut.
		/// </summary>
		List<Arc2d> ValidArcs(NFPMEdge e, NFPMVertex v)
		{
			Arc2d all = new Arc2d(e.edge);

			Arc2d t1;
			if (e.edge.Direction == Direction.CW)
				t1 = Arc2d.CreateCRAA(e.edge.Center, e.edge.Radius, v.ang2 + Math.PI, v.ang1 + Math.PI, Direction.CW);
			else
				t1 = Arc2d.CreateCRAA(e.edge.Center, e.edge.Radius, v.ang1, v.ang2, Direction.CCW);
			return ExtractValidArcs(all, t1);
		}

		/// <summary>
		/// t1 and t2 are the angles from the edge's start to the span's start and end, measured in
		/// the edge's direction, and the pieces returned are the parts of the edge outside the
		/// span. For example, with a sweep of 90 degrees, t1 = 30 and t2 = 60 give the pieces 0 to
		/// 30 and 60 to 90.
		/// </summary>
		List<Arc2d> ExtractValidArcs(Arc2d edge, Arc2d valid)
		{
			List<Arc2d> arcs2 = new List<Arc2d>();
			double start = 0;
			double sweep = edge.SweepAngle;
			double t1 = Calc.AngularDifferance(edge.StartAngle, valid.StartAngle, edge.Direction);
			double t2 = Calc.AngularDifferance(edge.StartAngle, valid.EndAngle, edge.Direction);
			if (t1 <= t2)
			{
				if (t1 >= sweep)
				{
					arcs2.Add(edge);
				}
				if (t1 > start && t1 <= sweep)
					arcs2.Add(Arc2d.CreateCRAA(edge.Center, edge.Radius, edge.StartAngle, valid.StartAngle, edge.Direction));
				if (t2 < sweep)
					arcs2.Add(Arc2d.CreateCRAA(edge.Center, edge.Radius, valid.EndAngle, edge.EndAngle, edge.Direction));
			}
			// When t1 exceeds t2 the span wraps past the edge's start, so at most one piece
			// remains, beginning at the span's end.
			if (t1 > t2)
			{
				if (t1 <= sweep)
					arcs2.Add(Arc2d.CreateCRAA(edge.Center, edge.Radius, valid.EndAngle, valid.StartAngle, edge.Direction));
				else if (t2 < sweep)
				{
					arcs2.Add(Arc2d.CreateCRAA(edge.Center, edge.Radius, valid.EndAngle, edge.EndAngle, edge.Direction));
				}
			}
			return arcs2;
		}

		#region dont look
		void TestConfig()
		{
		}

		void TestSmooth()
		{
			LinkListNode<Entity> ent;
			if (CoreAPI.SelectEntity(out ent, LTF.SelectObject, null, null) != InputResult.OK)
				return;
			Poly2d pl = ent.Data.ToPoly();
			// The sample window grows as the fourth root of the length; for a length of 16, wsize
			// is 2 and asize is 0.125. Each node then gets a forward slope in red and a backward
			// slope in yellow.
			double wsize = Math.Pow(pl.Length, 0.25);
			double asize = wsize / pl.Length;
			for(int i=0;i<pl.NodeCount;i++)
			{
				Point2d p = pl[i];
				double t = pl.Param(p);
				Vector2d slope1 = GetSlope2(pl,t,asize);
				Vector2d slope2 = GetSlope2(pl, t, -asize);
				CadAPI.AddLine(new Line2d(p,p+slope1*wsize),CadColor.Red);
				CadAPI.AddLine(new Line2d(p,p+slope2*wsize),CadColor.Yellow);
			}
		}

		/// <summary>
		/// Samples 21 evenly spaced parameters, draws them and waits, then returns the normalized
		/// direction of the least-squares line through them.
		/// </summary>
		Vector2d GetSlope(Poly2d pl, double start, double length)
		{
			int cnt = 20;
			List<Point2d> lpl = new List<Point2d>();
			for (int i = 0; i <= cnt; i++)
			{
				double rparam = (double)i / (double)cnt;
				double param = start + rparam * length;
				lpl.Add(pl.Eval(param));
			}
			foreach (Point2d p in lpl)
			{
				CadAPI.AddPoint(p, CadColor.Green);
			}
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			CoreAPI.Halt();
			Line2d ln = Calc.LeastSquareFit(lpl);
			Vector2d r = ln.End - ln.Start;
			r.Normalize();
			return r;
		}

		/// <summary>
		/// Splits at cnt evenly spaced parameters from p1 to p2 inclusive and returns the start of
		/// every piece but the last. For example, p1 = 0, p2 = 1 and cnt = 20 give a step of 1/19.
		/// </summary>
		List<Point2d> Measure(Poly2d pl, double p1, double p2, int cnt)
		{
			List<double> pars = new List<double>();
			double stepsize = (p2 - p1) / (cnt-1);
			for(int i=0;i<cnt;i++)
			{
				pars.Add(p1 + stepsize * i);
			}
			List<Poly2d> splits = pl.Split(pars);
			List<Point2d> ret = new List<Point2d>();
			for (int i = 0; i < splits.Count-1; i++)
			{
				ret.Add(splits[i].Start);
			}
			return ret;
		}
		/// <summary>
		/// Pools the Measure points with 21 evaluated points and returns the direction of the
		/// summed offsets from the first point. Normalizing removes the scale, so the divisor by
		/// cnt does not change the result.
		/// </summary>
		Vector2d GetSlope2(Poly2d pl, double start, double length)
		{
			int cnt = 20;
			List<Point2d> lpl;
			if (length < 0)
				lpl = Measure(pl, start + length, start, cnt);
			else
				lpl = Measure(pl, start, start+length, cnt);
			for (int i = 0; i <= cnt; i++)
			{
				double rparam = (double)i / (double)cnt;
				double param = start + rparam * length;
				lpl.Add(pl.Eval(param));
			}


			double x=0, y=0;
			foreach(Point2d p in lpl)
			{
				x += p.x - lpl[0].x;
				y += p.y - lpl[0].y;
			}
			Line2d ln = new Line2d(lpl[0],new Point2d(lpl[0].x+x/cnt, lpl[0].y+y/cnt));
			Vector2d r = ln.End - ln.Start;
			r.Normalize();
			return r;
		}

		void TestBevel2()
		{
			Material2 mat;
			Machine2 mac;
			if (CamAPI.GetMatMac(out mat, out mac) == false)
				return;

			LinkListNode<Entity> ent;
			if (CoreAPI.SelectEntity(out ent, LTF.SelectPart, null, 
				delegate(Entity et) { return et is EntityPart; }
			) != InputResult.OK)
				return;

			List<PartPoly> pm = (ent.Data as EntityPart).Part.Part.Geometry;

			// The slab boundaries are the two faces, 0 and -thickness, plus each edge's chamfer
			// bottom and top heights. Sorting and merging values within 1e-6 gives ascending
			// heights, so each pass covers heights[i-1] to heights[i].
			List<double> heights = new List<double>();
			heights.Add(0);
			heights.Add(-mat.Thickness);
			foreach(PartPoly p in pm)
			{
				for (int i = 0; i < p.EdgeCount; i++)
				{
					ChamferInfo chamfer = p[i].Chamfer;
					double bot = chamfer.HeightBottom;
					double top = chamfer.HeightTop;
					double b = -mat.Thickness + bot;
					double t = -top;
					heights.Add(b);
					heights.Add(t);
				}
			}
			heights.Sort();
			heights = Calc.Unique(heights,1e-6);
			StreamWriter tw = new StreamWriter(ad.ajm.sal());
			int scriptcnt = 1;

			Region2d bot2 = new Region2d();
			Region2d top2 = new Region2d();

			for (int i = 1; i < heights.Count; i++)
			{
				Region2d botpoly = new Region2d();
				Region2d toppoly = new Region2d();
				List<Quad3d> vertquads = new List<Quad3d>();

				foreach (PartPoly p in pm)
				{
					List<Line2d> bot1 = new List<Line2d>();
					List<Line2d> top1 = new List<Line2d>();
					List<Line2d> bisect = new List<Line2d>();
					for (int j = 0; j < p.EdgeCount; j++)
					{
						ChamferInfo chamfer = p[j].Chamfer;
						Arc2d a = p.Arc(j);
						Line2d l = new Line2d(a.Start, a.End);
						Line2d tgt1 = GetAtZ(l, chamfer, heights[i - 1], mat.Thickness);
						Line2d tgt2 = GetAtZ(l, chamfer, heights[i], mat.Thickness);
						bot1.Add(tgt1);
						top1.Add(tgt2);
						bisect.Add(CalcBisect(p, j));

					}
					// Edge lines at both heights are trimmed against the corner bisectors, and
					// FillGaps then adjusts both lists together, so bot1[j] and top1[j] stay
					// paired for the side quads built below.
					TrimLines(bot1, bisect);
					TrimLines(top1, bisect);

					FillGaps(ref bot1, ref top1);

					Poly2d pt = new Poly2d();
					Poly2d pb = new Poly2d();
					foreach (Line2d l in bot1)
					{
						pb.Add(l);
					}
					foreach (Line2d l in top1)
					{
						pt.Add(l);
					}
					pt.Closed = true;
					pb.Closed = true;
					// Polygons from the heights[i] lines go into botpoly and those from
					// heights[i-1] into toppoly, matching BotTop3d, which is given toppoly with
					// the lower height.
					botpoly.Add(pt);
					toppoly.Add(pb);
					for (int j = 0; j < bot1.Count; j++)
					{
						Point3d p1 = new Point3d(bot1[j].Start.x, bot1[j].Start.y, heights[i - 1]);
						Point3d p2 = new Point3d(bot1[j].End.x, bot1[j].End.y, heights[i - 1]);
						Point3d p3 = new Point3d(top1[j].End.x, top1[j].End.y, heights[i]);
						Point3d p4 = new Point3d(top1[j].Start.x, top1[j].Start.y, heights[i]);
						vertquads.Add(new Quad3d(p1, p2, p3, p4));
					}
				}
				Region2d b1 = PolyClip2d.Union(botpoly, false, false);
				botpoly.Clear();
				foreach (Poly2d bb in b1)
				{
					// Union pieces with area of 0.1 or less are dropped as slivers.
					if (bb.Area > 0.1)
						botpoly.Add(bb);
				}
				Region2d tp1 = PolyClip2d.Union(toppoly, false, false);
				toppoly.Clear();
				foreach (Poly2d bb in tp1)
				{
					if (bb.Area > 0.1)
						toppoly.Add(bb);
				}
				// The lower outline of the first slab and the upper outline of the last slab
				// become the end caps triangulated below.
				if (i == 1)
					bot2 = toppoly;
				if (i == heights.Count  - 1)
					top2 = botpoly;
				#region test
				{
					List<Poly3d> Pl3d = new List<Poly3d>();
					{
						List<Line3d> allconnectinglines;

						allconnectinglines = BotTop3d(toppoly, botpoly, heights[i - 1], heights[i]);

							foreach (Quad3d q in vertquads)
							{
								List<Line3d> connections = new List<Line3d>();
								List<Quad3d> affectedquads = CollectQuads(q, vertquads, connections);
								// A quad with no related quads is kept only if the midpoints of
								// both its lower and upper edges lie within 0.1 of the matching
								// slab outlines.
								if (affectedquads.Count <= 0)
								{
									Line2d l1 = new Line2d(q[0].x, q[0].y, q[1].x, q[1].y);
	
									double d = toppoly.Distance(l1.MidPoint);
									if (d < 0.1)
									{
										l1 = new Line2d(q[2].x, q[2].y, q[3].x, q[3].y);
										d = botpoly.Distance(l1.MidPoint);
										if (d < 0.1)
										Pl3d.Add(new Poly3d(new Point3d[] { q[0], q[1], q[2], q[3] }));
									}
								}
								else
								{
									foreach (Poly3d pp in Trim2(q, connections))
									{
										if (IsConnected(pp, allconnectinglines))
											Pl3d.Add(pp);
									}
								}
							}
						WriteScript(tw, true, Pl3d, scriptcnt);
						scriptcnt++;
					}
				}

				#endregion
			}

			Decompose2d deco = new Decompose2d();
			List<Poly3d> pnltop = new List<Poly3d>();
			List<Poly3d> pnlbot = new List<Poly3d>();
			// A failed triangulation is swallowed, so that cap is written with no faces rather
			// than stopping the export.
			try
			{
				foreach (Poly2d pl in deco.Triangulate(bot2))
				{
					Poly3d pl2 = new Poly3d();
					foreach (Point2d p in pl.Points)
					{
						Point3d p3 = new Point3d(p.x, p.y, heights[0]);
						pl2.Add(p3);
					}
					pl2.Closed = true;
					pnlbot.Add(pl2);
				}
			}
			catch { }
			try
			{
				foreach (Poly2d pl in deco.Triangulate(top2))
				{
					Poly3d pl2 = new Poly3d();
					foreach (Point2d p in pl.Points)
					{
						Point3d p3 = new Point3d(p.x, p.y, heights[heights.Count-1]);
						pl2.Add(p3);
					}
					pl2.Closed = true;
					pnltop.Add(pl2);
				}
			}
			catch { }
			WriteScript(tw, true, pnltop, scriptcnt);
			scriptcnt++;
			WriteScript(tw, true, pnlbot, scriptcnt);
			tw.Close();
		}


		/// <summary>
		/// Flattens every segment of both regions to its chord and lifts it to zb or zt, giving the
		/// edge set IsConnected measures against.
		/// </summary>
		private static List<Line3d> BotTop3d(Region2d rbot, Region2d rtop, double zb, double zt)
		{
			List<Line3d> l3d = new List<Line3d>();
			foreach(Poly2d pl in rbot)
			{
				foreach(Arc2d a in pl)
				{
					l3d.Add(new Line3d(new Point3d(a.Start.x, a.Start.y, zb), new Point3d(a.End.x, a.End.y, zb)));
				}
			}
			foreach(Poly2d pl in rtop)
			{
				foreach(Arc2d a in pl)
				{
					l3d.Add(new Line3d(new Point3d(a.Start.x, a.Start.y, zt), new Point3d(a.End.x, a.End.y, zt)));
				}
			}
			return l3d;
		}

		/// <summary>
		/// Returns a line from the corner shared by edge i and edge i+1 toward the point
		/// Calc.Bisect gives for that corner.
		/// </summary>
		private static Line2d CalcBisect(PartPoly pp, int i)
		{
			Arc2d e1 = pp.Arc(i);
			Arc2d e2 = pp.Arc(i + 1);
			Point2d bisect = Calc.Bisect(e1.End, e1.Start, e2.End);
			return new Line2d(e1.End, bisect);
		}

		/// <summary>
		/// True once any segment longer than 0.1 has its midpoint within 0.001 of one of the lines;
		/// shorter segments are ignored.
		/// </summary>
		private static bool IsConnected(Poly3d pp, List<Line3d> lines)
		{
			for (int i = 0; i < pp.EdgeCount; i++)
			{
				Line3d p3 = pp.Segment(i);
				if (p3.Length > 0.1)
				{
					Point3d mid = p3.MidPoint;
					foreach (Line3d l in lines)
					{
						double d = l.Distance(mid);
						if (d < 0.001)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Joins the connection lines into chains and lets SplitQuad cut the quad's closed outline
		/// along them, returning the resulting pieces.
		/// </summary>
		private static List<Poly3d> Trim2(Quad3d q, List<Line3d> lines)
		{
			Poly3d pl = new Poly3d(new Point3d[] { q[0], q[1], q[2], q[3] });
			pl.Closed = true;

			Matrix3d mi = ArbitraryAxis(q.Normal).Inverse;

			List<Poly3d> jl = JoinLines(lines);
			List<Poly3d> trimmedquads = new List<Poly3d>();
			SplitQuad(pl, jl, trimmedquads);
			return trimmedquads;
		}

		/// <summary>
		/// Transforms each point by mi and keeps only x and y, so the result is flat in the frame
		/// mi maps to.
		/// </summary>
		private static Poly2d Poly3dto2d(Matrix3d mi, Poly3d t)
		{
			Poly2d p2 = new Poly2d();
			for (int i = 0; i < t.NodeCount; i++)
			{
				Point3d p1 = new Point3d(t.Points[i]);
				p1.Transform(mi);
				p2.Add(new Point2d(p1.x, p1.y));
			}
			return p2;
		}
		#endregion
	}
}
