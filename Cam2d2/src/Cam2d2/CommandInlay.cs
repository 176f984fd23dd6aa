/*
 * Turns a selection of drawing outlines into textured inlay pieces and lets the user recolour them
 * interactively. Segments are split wherever they cross or touch (plane sweep, then Split). The
 * pieces are joined into a half-edge graph of nodes and twin edges (CreateDCEL), and Collect walks
 * that graph into closed face loops. ExtractParts builds regions with holes from those loops,
 * FindSimilarParts groups congruent or mirrored regions, and Apply runs the dialog loop that
 * repaints the hatch entities. The static acc tolerance is reset from the extents height by
 * Execute, CreateSolids and FindClosedAreas before splitting, and it is read by node merging,
 * endpoint-touch tests and dead-end bridging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.IO;

namespace Cam2d2
{
	public class CommandInlay : IUserCommand
	{
		/// <summary>
		/// Fills name and unique_id only; shortkey is passed through unchanged.
		/// </summary>
		public void GetCommandInfo(out String name, out String unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Inlay;
			unique_id = ad.ajm.sou();
		}
		
		/// <summary>
		/// Shared tolerance that the entry methods recompute as extents height / 100000, so a
		/// drawing 500 units tall gives 0.005. Because it is static, FindFaces uses whatever value
		/// was set last.
		/// </summary>
		public static double acc = 0.001;
		
		/// <summary>
		/// Holds a loop with cached area, extents and a probe point, plus a nesting Level that
		/// SortLevels fills in. CompareTo orders by descending area, so larger loops come first.
		/// </summary>
		internal class LevInfo : IComparable
		{
			public Poly2d Pl;
			public int Index=-1;
			public Extents2d Extents;
			public int Level;
			public double Area;
			public Point2d Pt;
			
			public LevInfo(Poly2d p, int i)
			{
				this.Pl = p;
				Index = i;
				Area = Pl.Area;
				Extents = Pl.Extents;
				// The probe is the first segment's midpoint shifted 0.001 to one side, so
				// containment tests against other loops do not sample a point lying exactly on a
				// shared boundary.
				Pt = Pl.Arc(0).Offset(-0.001).MidPoint;
			}
			
			public int CompareTo(Object obj)
			{
				LevInfo l = obj as LevInfo;
				if(Area > l.Area) return -1;
				if(Area < l.Area) return 1;
				return 0;
			}
			
			/// <summary>
			/// After the area sort, any container comes before what it contains. Each loop scans
			/// back from its nearest larger neighbour and takes the first one whose extents overlap
			/// and which contains its probe; Level is that loop's Level + 1, and stays 0 when
			/// nothing contains it. Example: A (area 100) contains B (20), which contains C (5);
			/// A=0, B=1, and C finds B first, so C=2.
			/// </summary>
			public static void SortLevels(List<LevInfo> L)
			{
				L.Sort();
				for(int i=0; i<L.Count; i++)
					for(int j=i-1; j>=0; j--)
				{
					if(L[i].Extents.Overlaps(L[j].Extents)==true && L[j].Pl.Contains(L[i].Pt))
					{
						L[i].Level = L[j].Level + 1;
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// A directed half-edge. twin is the reverse copy, to is the end node, visited marks use
		/// during the face walk, and angle (the start tangent) orders the edges around their start
		/// node.
		/// </summary>
		internal class InlayEdge : Arc2d, IComparable
		{
			public InlayEdge twin;
			public InlayNode to;
			public bool visited;
			private double angle;

			public InlayEdge(Arc2d a) : base(a)
			{
				SetAngle();
			}
	
			public void SetAngle()
			{
				angle = this.StartTangent;
				// A tangent that Calc.AngleEquals treats as 0 is stored as exactly 0, so it
				// compares consistently with the other zero-angle edges.
				if(Calc.AngleEquals(angle, 0.0, 1e-6) == true) angle = 0.0;
			}

			/// <summary>
			/// The primary key is the start angle. When two angles are equal within 1e-6, the order
			/// is: negative bulge first (smaller radius first), then lines, then positive bulge
			/// (larger radius first). This gives Follow a fixed turning order between edges that
			/// leave a node tangent to each other.
			/// </summary>
			public int CompareTo(object obj)
			{
				InlayEdge re = obj as InlayEdge;
				
				if(Calc.AngleEquals(angle, re.angle, 1e-6) == false)
					return angle.CompareTo(re.angle);
				
				int a = 2;
				if(Linear == true) a = 0;
				else if(this.Bulge < 0.0) a = 1;
				int b = 2;
				if(re.Linear == true) b = 0;
				else if(re.Bulge < 0.0) b = 1;

				if(a == 0 && b == 0) return angle.CompareTo(re.angle);
				if(a == 0 && b == 1) return 1;
				if(a == 0 && b == 2) return -1;

				if(a == 1 && b == 0) return -1;
				if(a == 1 && b == 1) return Radius.CompareTo(re.Radius);
				if(a == 1 && b == 2) return -1;

				if(a == 2 && b == 0) return 1;
				if(a == 2 && b == 1) return 1;
				if(a == 2 && b == 2) return re.Radius.CompareTo(Radius);
				
				return 0;
			}
			
			/// <summary>
			/// Two edges count as the same when they end at the same node and their midpoints lie
			/// within 1e-6, meaning they overlap completely.
			/// </summary>
			public bool IsSame(InlayEdge e)
			{
				if(to == e.to && this.MidPoint.Distance(e.MidPoint) < 1e-6) return true;
				return false;
			}
		}

		internal class InlayNode : Point2d
		{
			public List<InlayEdge> edges = new List<InlayEdge>();

			public InlayNode(Point2d pt) : base(pt)
			{
			}
			
			public void Add(InlayEdge e)
			{
				edges.Add(e);
			}
			
			/// <summary>
			/// Absorbs another node's outgoing edges and points their twins at this node, so
			/// incoming edges also arrive here. The caller must then clear n.edges, as CreateDCEL
			/// does.
			/// </summary>
			public void Add(InlayNode n)
			{
				foreach(InlayEdge e in n.edges)
				{
					e.twin.to = this;
					edges.Add(e);
				}
			}
			
			
			public void Sort()
			{
				edges.Sort();
			}

			/// <summary>
			/// Compares y first, then x, both with the acc tolerance. Nodes within acc in both
			/// coordinates compare equal and end up next to each other after sorting, which
			/// CreateDCEL relies on to merge them.
			/// </summary>
			public override int CompareTo(object pnt)
			{
				double acc = CommandInlay.acc;
				InlayNode p = pnt as InlayNode;
				if (Calc.Equals(y, p.y, acc) == false) return y.CompareTo(p.y);
				if (Calc.Equals(x, p.x, acc) == false) return x.CompareTo(p.x);
				return 0;
			}
			
			/// <summary>
			/// Given an edge arriving here, this finds its twin in the sorted list and returns the
			/// first unvisited edge after it, wrapping cyclically. The loop runs Count-1 times, so
			/// the twin itself (turning back) is never chosen. Example: edges [e0,e1,e2,e3] with
			/// the twin at index 2 checks e3, e0, e1. It returns null when the twin is not here or
			/// every other edge is visited.
			/// </summary>
			internal InlayEdge Follow(InlayEdge from)
			{
				InlayEdge iter = from.twin;
				int idx = -1;
				for(int i=0; i<edges.Count; i++)
				{
					if(edges[i] == iter)
					{
						idx = i;
						break;
					}
				}
				if(idx == -1) return null;
				for(int i=0; i<edges.Count-1; i++)
				{
					int index = (i + idx + 1) % edges.Count;
					if(edges[index].visited == false) return edges[index];
				}
				return null;
			}
			
			internal void RemoveDuplicates()
			{
				List<InlayEdge> n = new List<InlayEdge>();
				foreach(InlayEdge e in edges)
				{
					if(e.to != this) n.Add(e);
				}
				edges = n;		
				if(edges.Count < 1) return;
				
				n = new List<InlayEdge>();
				n.Add(edges[0]);
				for(int i=1; i<edges.Count; i++)
				{
					// The duplicate's twin is also removed from its target node, so an edge and
					// its reverse always disappear as a pair.
					if(edges[i].IsSame(n[n.Count-1]) == true) edges[i].to.edges.Remove(edges[i].twin);
					else n.Add(edges[i]);
				}
				edges = n;
			}
		}

		/// <summary>
		/// One split parameter on the arc whose index is ID1. Sorting by ID1 groups all parameters
		/// of the same arc together, which Split requires.
		/// </summary>
		internal class InterInfo : PlaneSweepIntersection, IComparable
		{
			public double par;

			public InterInfo(double par, int id) : base(null, id, -1)
			{
				this.par = par;
			}

			public int CompareTo(Object obj)
			{
				InterInfo i = obj as InterInfo;
				return this.ID1.CompareTo(i.ID1);
			}
		}
		
		private InlayForm pf;
		
		/// <summary>
		/// Called by the sweep for each candidate pair. It records one InterInfo per split
		/// parameter, tagged with that arc's index, and returns Register only when a split was
		/// found.
		/// </summary>
		private PlaneSweepResult ArcSetSweepCallback(IExtents2d ent1, IExtents2d ent2, int ida, int idb, ref List<PlaneSweepIntersection> res)
		{
			Arc2d a1 = (Arc2d)ent1;
			Arc2d a2 = (Arc2d)ent2;
			List<double> p1 = new List<double>();
			List<double> p2 = new List<double>();

			IntersectArcs(a1, a2, p1, p2);
			for(int i=0; i<p1.Count; i++) res.Add(new InterInfo(p1[i], ida));
			for(int i=0; i<p2.Count; i++) res.Add(new InterInfo(p2[i], idb));
			if(p1.Count > 0 || p2.Count > 0) return PlaneSweepResult.Register;
			return PlaneSweepResult.Pass;
		}
		
		/// <summary>
		/// Uses Calc.Equals with its default tolerance, not acc.
		/// </summary>
		private bool EqualPoints(Point2d p1, Point2d p2)
		{
			return Calc.Equals(p1.x, p2.x) && Calc.Equals(p1.y, p2.y);
		}
		
		/// <summary>
		/// Collects the parameters where each arc must be cut. A crossing that lands on an arc's
		/// own endpoint is skipped, because no cut is needed there. The second block handles
		/// T-junctions: an endpoint of one arc lying within acc of the other arc's interior cuts
		/// the other arc at that point.
		/// </summary>
		private void IntersectArcs(Arc2d a1, Arc2d a2, List<double> par1, List<double> par2)
		{
			double tol = acc;
			foreach(Point2d pt in Intersect2d.ArcArc(a1, a2))
			{
				if(EqualPoints(pt, a1.Start) == false && EqualPoints(pt, a1.End) == false) par1.Add(a1.Param(pt));
				if(EqualPoints(pt, a2.Start) == false && EqualPoints(pt, a2.End) == false) par2.Add(a2.Param(pt));
			}
			
			bool ss = EqualPoints(a1.Start, a2.Start);
			bool se = EqualPoints(a1.Start, a2.End);
			bool es = EqualPoints(a1.End, a2.Start);
			bool ee = EqualPoints(a1.End, a2.End);
			
			double d1 = a1.Distance(a2.Start);
			double d2 = a1.Distance(a2.End);
			double d3 = a2.Distance(a1.Start);
			double d4 = a2.Distance(a1.End);
			
			// The ss/es flags exclude shared vertices: if a2.Start already equals an endpoint of
			// a1, a1 needs no cut there.
			if(d1 <= tol && ss == false && es == false) par1.Add(a1.Param(a2.Start));
			if(d2 <= tol && se == false && ee == false) par1.Add(a1.Param(a2.End));
			if(d3 <= tol && ss == false && se == false) par2.Add(a2.Param(a1.Start));
			if(d4 <= tol && es == false && ee == false) par2.Add(a2.Param(a1.End));
		}
		
		/// <summary>
		/// Point input that paints the clicked hatch with col and pushes the entity's previous
		/// texture onto an undo stack. regs, boxes and dict are index-aligned lists built by Apply.
		/// last tracks the most recently painted entity.
		/// </summary>
		internal class PickColor : InputPoint
		{
			public LinkListNode<Entity> last;
			private InlayTexture col;
			private Dictionary<LinkListNode<Entity>, InlayTexture> texdict;
			private List<Pair<LinkListNode<Entity>, InlayTexture>> undo = new List<Pair<LinkListNode<Entity>, InlayTexture>>();
			private List<Region2d> regs = new List<Region2d>();
			private List<Extents2d> boxes = new List<Extents2d>();
			private Dictionary<int, LinkListNode<Entity>> dict = new Dictionary<int, LinkListNode<Entity>>();
			private List<InlayPart> parts;

			public PickColor(List<Region2d> regs, List<Extents2d> boxes, Dictionary<int, LinkListNode<Entity>> dict, InlayTexture col, Dictionary<LinkListNode<Entity>, InlayTexture> texdict, List<InlayPart> parts) : base(null, GetPointFlags.None, null)
			{
				this.regs = regs;
				this.boxes = boxes;
				this.dict = dict;
				this.col = col;
				this.texdict = texdict;
				this.parts = parts;
			}
			
			public override void GetCmdOptions(List<CmdOption> res)
			{
				res.Add(new CmdOption(ad.ajm.eww(), LTF.Undo,
					Glyphs.Undo, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ad.ajm.yah())));
				base.GetCmdOptions(res);
			}
			public override void OnKeyDown(KeyEventArgs ke)
			{
				if(ke.KeyCode == Keys.Escape)
				{
					UndoAll();
				}
				base.OnKeyDown(ke);
			}
			
			/// <summary>
			/// Pops entries newest first, so an entity painted several times ends with its oldest
			/// recorded texture, which is its state before this input began.
			/// </summary>
			private void UndoAll()
			{
				while(undo.Count > 0)
				{
					LinkListNode<Entity> n = undo[undo.Count-1].First;
					(n.Data as EntityHatch).Texture = undo[undo.Count-1].Second.tex;
					texdict[n] = undo[undo.Count-1].Second;
					undo.RemoveAt(undo.Count-1);	
				}
				last = null;
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			}

			public override void OnCmdOption(CmdOption opt)
			{
				if(opt.ID == ad.ajm.eww())
				{
					if(undo.Count > 0)
					{
						LinkListNode<Entity> n = undo[undo.Count-1].First;

						(n.Data as EntityHatch).Texture = undo[undo.Count-1].Second.tex;
						texdict[n] = undo[undo.Count-1].Second;
						
						CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
						undo.RemoveAt(undo.Count-1);
						
						// After undoing, last moves back to the previously painted entity, or to
						// null when the stack is empty.
						if(undo.Count > 0) last = undo[undo.Count-1].First;
						else last = null;
					}
				}
				else
					base.OnCmdOption(opt);
			}

			public override void OnActivate(bool active)
			{
				if(active == true) CoreAPI.EchoLine(MakePrompt(LTF.SpecifyPoint, null));
				base.OnActivate(active);
			}

			/// <summary>
			/// The cheap bounding-box test runs before the exact region test. Only the first hit is
			/// handled. With Ctrl held, the target list becomes every entity of the InlayPart that
			/// contains the hit, so a whole group of similar pieces is painted and each gets its
			/// own undo entry.
			/// </summary>
			protected override void OnMouseDown(Point2d pos)
			{
				for(int i=0; i<regs.Count; i++)
				{
					if(boxes[i].Contains(pos) == true && regs[i].Contains(pos) == true)
					{
						LinkListNode<Entity> n = dict[i];
						last = n;
						List<LinkListNode<Entity>> l = new List<LinkListNode<Entity>>();
						l.Add(n);
						
						if(CoreAPI.IsControlDown() == true)
						{
							foreach(InlayPart p in parts)
							{
								foreach(LinkListNode<Entity> n2 in p.ents)
									if(n2 == n)
									{
										l = p.ents;
										break;
									}
							}
						}
						
						foreach(LinkListNode<Entity> n2 in l)
						{
							undo.Add(new Pair<LinkListNode<Entity>, InlayTexture>(n2, texdict[n2]));
							
							(n2.Data as EntityHatch).Texture = col.tex;
							texdict[n2] = col;
						}
							
						CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
						break;
					}
				}
				base.OnMouseDown(pos);
			}
		}
		
		internal class InputInlay : InputNonModalDialog
		{
			public InputInlay(Form frm) : base(frm)
			{
			}
		}
		
		/// <summary>
		/// Runs the split-and-collect pipeline without halving wide arcs, without resetting acc and
		/// without progress output, and returns the closed face loops.
		/// </summary>
		public List<Poly2d> FindFaces(List<Arc2d> segs)
		{
			List<Arc2d> redArcs = new List<Arc2d>();
			PlaneSweep2d pSweep = new PlaneSweep2d();

			foreach(Arc2d a in segs)
			{
				if(a.Length <= 1e-6) continue;
				redArcs.Add(a);
				
				pSweep.Add(a, redArcs.Count-1);
			}

			List<PlaneSweepIntersection> list = new List<PlaneSweepIntersection>();
			pSweep.Sweep(ArcSetSweepCallback, ref list);
			list.Sort();
			List<Arc2d> iSegments = Split(redArcs, list);
			return Collect(iSegments, false);
		}
		
		/// <summary>
		/// Sequence: license and material checks, then selection. If the selection holds a textured
		/// block, ApplyOnOld handles it and this method stops. Otherwise it splits the outlines,
		/// collects faces, extracts regions, groups similar ones, assigns textures, creates the
		/// texture regions and runs the interactive Apply.
		/// </summary>
		public void Execute()
    	{
			if(CoreAPI.InitializeLicense(ad.ajm.ksb()) == false) return;
			
			Material2 mat;
			Machine2 mac;
			
			if(CamAPI.GetMatMac(out mat, out mac) == false) return;
			
			Set<int> setColors = new Set<int>();
			
			InputSelect select = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
			if(select.Activate() != InputResult.OK) return;

			if(ApplyOnOld(select.SelectedEntites) == true) return;

			Extents2d ext = new Extents2d();
			List<Arc2d> redArcs = new List<Arc2d>();
			
			PlaneSweep2d pSweep = new PlaneSweep2d();

			Dictionary<Poly2d, int> pcolors = new Dictionary<Poly2d, int>();
			
			foreach(LinkListNode<Entity> n in select.SelectedEntites)
			{
				setColors.Add(n.Data.Color);
				Poly2d p = n.Data.ToPoly();
				pcolors[p] = n.Data.Color;
				ext.Append(p.Extents);
				foreach(Arc2d a in p)
				{
					if(a.Length <= 1e-6) continue;
					
					// Arcs sweeping more than about π are cut at their midpoint, so every arc in
					// the sweep covers at most a half circle.
					if(a.SweepAngle > Math.PI-0.001)
					{
						foreach(Arc2d a2 in a.Split(0.5))
						{
							redArcs.Add(a2);
							pSweep.Add(a2, redArcs.Count-1);
						}
					}
					else
					{
						redArcs.Add(a);
						pSweep.Add(a, redArcs.Count-1);
					}
				}
			}
			
			// A selection with zero height makes acc 0, so nodes then merge only at exactly equal
			// coordinates.
			acc = ext.Height / 100000.0;
			
			List<PlaneSweepIntersection> list = new List<PlaneSweepIntersection>();
            CoreAPI.TemporaryInfoText = ad.ajm.sov();
            Application.DoEvents();
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
			pSweep.Sweep(ArcSetSweepCallback, ref list);
			list.Sort();
			CoreAPI.TemporaryInfoText = ad.ajm.sow();
			Application.DoEvents();
			List<Arc2d> iSegments = Split(redArcs, list);
			CoreAPI.TemporaryInfoText = ad.ajm.sox();
			Application.DoEvents();
			
			CoreAPI.SetProgress(0.0);
			Application.DoEvents();
			List<Poly2d> pls = Collect(iSegments);

			if(CoreAPI.IsEscapeDown() == true) return;
			CoreAPI.TemporaryInfoText = ad.ajm.soy();
			Application.DoEvents();

			CoreAPI.SetProgress(0.0);
			Application.DoEvents();
			List<Region2d> parts = ExtractParts(pls);
			CoreAPI.TemporaryInfoText = ad.ajm.soz();
			Application.DoEvents();
			
			List<InlayPart> similar = FindSimilarParts(parts);
			CoreAPI.SetProgress(0.0);
			Application.DoEvents();
			
			CoreAPI.TemporaryInfoText = ad.ajm.dkb();
			Random r = new Random(42);
			
			Point2d pt = ext.BottomRight;
			pt.x += ext.Width * 0.1;
			double y = pt.y;

			// No grouped parts means nothing to texture, so the command ends before loading
			// textures.
			if(similar.Count == 0) return;
			
			List<InlayTexture> res = GetTextures(ext);
			// Slot 0 holds a plain Texture entry, and every group starts with it as its default.
			res.Insert(0, new InlayTexture(new Texture(), ad.ajm.kyu()));
			
			Set<int> colSet = new Set<int>();
			foreach(KeyValuePair<Poly2d, int> p in pcolors)
			{
				int rgb = ColorUtil.DORROTRAIntToRGB(p.Value);
				colSet.Add(rgb);
			}
			
			// More than one entity, all sharing one RGB value, means colour carries no
			// information, so every group keeps the default texture. A single entity gives mono
			// false.
			bool mono = (pcolors.Count > 1 && colSet.Count <= 1);
			
			foreach(InlayPart p in similar)
			{
				p.tex = res[0];
				
				// A point on the boundary of the group's first region, nearest its extents'
				// top-left corner. FindTexture matches it against the source outlines to inherit
				// that outline's colour.
				Point2d p2 = parts[p.ids[0]][0].ClosestPoint(parts[p.ids[0]][0].Extents.TopLeft);
				if(mono == false)
				{
					InlayTexture t = FindTexture(res, pcolors, p2);
					if(t != null) p.tex = t;
				}

				foreach(int u in p.ids)
				{
					// Each region in the group becomes a texture region entity, and its node is
					// stored in the InlayPart so Apply can hit-test and erase it.
					p.Add(CadAPI.AddTextureRegion(parts[u], p.tex.tex));
				}
			}
			
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
			
			Apply(similar, parts, ext, res, select.SelectedEntites);
    	}
		
		private void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
		{
			pf.Highlight(e);
		}
		
		/// <summary>
		/// Same pipeline as Execute without the UI: the polylines are split at intersections, face
		/// loops are collected, and regions with holes are returned.
		/// </summary>
		public List<Region2d> CreateSolids(List<Poly2d> ents)
		{

			Extents2d ext = new Extents2d();
			List<Arc2d> redArcs = new List<Arc2d>();
			
			PlaneSweep2d pSweep = new PlaneSweep2d();
						
			foreach(Poly2d p in ents)
			{
				ext.Append(p.Extents);
				foreach(Arc2d a in p)
				{
					if(a.Length <= 1e-6) continue;
					
					if(a.SweepAngle > Math.PI-0.001)
					{
						foreach(Arc2d a2 in a.Split(0.5))
						{
							redArcs.Add(a2);
							pSweep.Add(a2, redArcs.Count-1);
						}
					}
					else
					{
						redArcs.Add(a);
						pSweep.Add(a, redArcs.Count-1);
					}
				}
			}
			
			acc = ext.Height / 100000.0;
			
			List<PlaneSweepIntersection> list = new List<PlaneSweepIntersection>();
			pSweep.Sweep(ArcSetSweepCallback, ref list);
			list.Sort();
			List<Arc2d> iSegments = Split(redArcs, list);
			List<Poly2d> pls = Collect(iSegments, true);
			return ExtractParts(pls);
		}
		
		/// <summary>
		/// Returns the first texture whose SolidColor equals the RGB of a source outline lying
		/// within 0.01 of pt, or null when none matches.
		/// </summary>
		private InlayTexture FindTexture(List<InlayTexture> textures, Dictionary<Poly2d, int> pcolors, Point2d pt)
		{
			foreach(KeyValuePair<Poly2d, int> p in pcolors)
			{
				if(p.Key.Distance(pt) < 0.01)
				{
					int rgb = ColorUtil.DORROTRAIntToRGB(p.Value);
					foreach(InlayTexture tex in textures)
					{
						if(tex.tex.SolidColor == rgb) return tex;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Runs the CreateSolids pipeline and merges every resulting region into one Region2d.
		/// </summary>
		public Region2d FindClosedAreas(List<Poly2d> pls)
		{
			List<Arc2d> redArcs = new List<Arc2d>();
			PlaneSweep2d pSweep = new PlaneSweep2d();
			
			Extents2d ext = new Extents2d();
					
			foreach(Poly2d p in pls)
			{
				ext.Append(p.Extents);
				foreach(Arc2d a in p)
				{
					if(a.Length <= 1e-6) continue;
					
					if(a.SweepAngle > Math.PI-0.001)
					{
						foreach(Arc2d a2 in a.Split(0.5))
						{
							redArcs.Add(a2);
							pSweep.Add(a2, redArcs.Count-1);
						}
					}
					else
					{
						redArcs.Add(a);
						pSweep.Add(a, redArcs.Count-1);
					}
				}
			}
			
			acc = ext.Height / 100000.0;
			
			List<PlaneSweepIntersection> list = new List<PlaneSweepIntersection>();
			pSweep.Sweep(ArcSetSweepCallback, ref list);
			list.Sort();
			List<Arc2d> iSegments = Split(redArcs, list);
			List<Poly2d> npls = Collect(iSegments, true);
			List<Region2d> regs = ExtractParts(npls);
			
			Region2d result = new Region2d();
			foreach(Region2d r in regs)
			{
				result.Add(r);
			}
			
			return result;
		}

		/// <summary>
		/// Re-edit path. If Explode finds a block insert with textured hatches, each exploded hatch
		/// becomes its own InlayPart. Its texture is matched by file name against the configured
		/// list, or added as a new entry named by file stem, or by colour number for solid
		/// textures. Similar parts are then grouped and Apply is run with the insert so it can be
		/// restored. Returns true when this path ran, which makes Execute stop.
		/// </summary>
		private bool ApplyOnOld(List<LinkListNode<Entity>> list)
		{
			EntityInsert expins = null;
			List<LinkListNode<Entity>> hatchlist = Explode(list, ref expins);
			if(hatchlist == null || hatchlist.Count == 0) return false;
				
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
			
			List<Region2d> regs = new List<Region2d>();
			List<InlayPart> parts = new List<InlayPart>();
			Extents2d ext = new Extents2d();
			
			List<InlayTexture> res = new List<InlayTexture>();
			res = GetTextures(ext);
			
			List<InlayPart> similar = new List<InlayPart>();
			
			Set<Texture> hatchtexs = new Set<Texture>();
			
			Dictionary<LinkListNode<Entity>, InlayTexture> dict = new Dictionary<LinkListNode<Entity>, InlayTexture>();
			foreach(LinkListNode<Entity> ee in hatchlist)
			{
				EntityHatch h = ee.Data as EntityHatch;
				Region2d r = h.ToRegion();
				ext.Append(r.Extents);
				regs.Add(r);
				InlayPart part = new InlayPart(r, regs.Count-1);
				part.Add(ee);
				bool found = false;
				
				foreach(InlayTexture it in res)
				{
					if(it.tex.fname != ad.ajm.dkb() && it.tex.fname == h.Texture.fname)
					{
						part.tex = it;
						found = true;
						break;
					}
				}
				if(found == false)
				{
					string fname = Path.GetFileNameWithoutExtension(h.Texture.fname);
					if(h.Texture.IsSolidColor == true) fname = h.Texture.SolidColor.ToString();
					part.tex = new InlayTexture(h.Texture, fname);
					res.Add(part.tex);
				}
					
				dict[ee] = part.tex;
				parts.Add(part);
			}
			
			similar = FindSimilar(parts);
			Apply(similar, regs, ext, res, null, expins, dict);
			return true;
		}
		
		/// <summary>
		/// Greedy grouping: each part not yet claimed starts a group, and later parts that match it
		/// directly or mirrored join it with a mirror flag. Unlike FindSimilarParts there is no
		/// area pre-filter. Escape stops early, and the remaining parts are then left out.
		/// </summary>
		private List<InlayPart> FindSimilar(List<InlayPart> parts)
		{
			List<InlayPart> result = new List<InlayPart>();
			BitArray ba = new BitArray(parts.Count, false);
			List<Region2d> mirrorp = new List<Region2d>();
			foreach(InlayPart p in parts)
			{
				Region2d r = new Region2d(p.part);
				// Mirroring about the line x=0 flips winding, so ReversePolys restores the
				// direction the matcher compares against.
				r.Mirror(new Point2d(0.0, 0.0), new Point2d(0.0, 1.0));
				r.ReversePolys();
				mirrorp.Add(r);
			}
			
			for(int i=0; i<parts.Count; i++)
			{
				CoreAPI.SetProgress((double)i/(double)parts.Count);
				if(CoreAPI.IsEscapeDown() == true) break;
				Application.DoEvents();
				
				if(ba[i] == true) continue;
				result.Add(parts[i]);

				for(int j=i+1; j<parts.Count; j++)
				{
					if(ba[j] == true) continue;
					if(GeometryMatcher.IsSameRegion(parts[i].part, parts[j].part, GrainType.Free) == true)
					{
						result[result.Count-1].Add(parts[j].ids[0], false);
						result[result.Count-1].Add(parts[j].ents[0]);
						ba[j] = true;
					}
					else if(GeometryMatcher.IsSameRegion(parts[i].part, mirrorp[j], GrainType.Free) == true)
					{
						result[result.Count-1].Add(parts[j].ids[0], true);
						result[result.Count-1].Add(parts[j].ents[0]);
						ba[j] = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Scans the selection for block inserts whose block holds a hatch with a texture; the last
		/// such insert is used. It is exploded, its hatches are added to the drawing as new
		/// entities and the insert is erased. The insert is handed back through ei so Apply can
		/// re-add it. Returns null when no such insert exists.
		/// </summary>
		private List<LinkListNode<Entity>> Explode(List<LinkListNode<Entity>> list, ref EntityInsert ei)
		{
			List<LinkListNode<Entity>> l = new List<LinkListNode<Entity>>();
					
			LinkListNode<Entity> iter = null;

			foreach(LinkListNode<Entity> ee in list)
			{
				if(ee.Data is EntityInsert == false) continue;
				foreach(Entity e in (ee.Data as EntityInsert).ReferencedBlock.Data.Entities)
				{
					if(e is EntityHatch == false) continue;
					if((e as EntityHatch).Texture == null) continue;
					iter = ee;
					break;
				}
			}
			
			if(iter == null) return null;
				
			List<Entity> elist = new List<Entity>();
			(iter.Data as EntityInsert).Explode(elist, new Matrix2d(), false);
			foreach(Entity e in elist)
			{
				if(e is EntityHatch == false) continue;
				l.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e));
			}
				
			if(iter != null) CoreAPI.CurrentDrawing.EraseEntity(iter);
			ei = iter.Data as EntityInsert;
			return l;
		}

		/// <summary>
		/// The config string is read as comma-separated pairs. If the first item of a pair is an
		/// existing file, that file becomes a texture named by its stem. Otherwise, an integer
		/// first item becomes a solid colour named by the second item. A trailing unpaired item is
		/// ignored. Fallbacks, in order: the files found in the resource folder, then four solid
		/// colours.
		/// </summary>
		private List<InlayTexture> GetTextures(Extents2d bb)
		{
			List<InlayTexture> res = new List<InlayTexture>();
			using(UserConfig u = new UserConfig(ad.ajm.icu(), false, false))
			{
				string s = u.String(ad.ajm.icx(), ad.ajm.dkb());
				if(s.Length > 0)
				{
					List<string> sl = new List<string>(s.Split(','));
					for(int i=0; i<sl.Count; i+=2)
					{
						
						if(i+1 >= sl.Count) break;
						if(File.Exists(sl[i]) == true && TexExists(res, sl[i]) == false)
							res.Add(new InlayTexture(new Texture(sl[i]), System.IO.Path.GetFileNameWithoutExtension(sl[i])));
						else
						{
							int result = -1;
							if(Int32.TryParse(sl[i], out result) == true)
							{
								res.Add(new InlayTexture(new Texture(ColorUtil.DORROTRAIntToColor(result)), sl[i+1]));
							}
						}
					}
				}
			}
			if(res.Count <= 0)
			{
				string[] list = Directory.GetFiles(CoreAPI.PathRes+ad.ajm.iea(), ad.ajm.gxz());
				foreach(string s in list)
				{
					if(File.Exists(s) == true)
						res.Add(new InlayTexture(new Texture(s), System.IO.Path.GetFileNameWithoutExtension(s)));
				}
			}
			if(res.Count <= 0)
			{
				res.Add(new InlayTexture(new Texture(Color.Red), ad.ajm.nbc()));
				res.Add(new InlayTexture(new Texture(Color.Yellow), ad.ajm.nml()));
				res.Add(new InlayTexture(new Texture(Color.Green), ad.ajm.msp()));
				res.Add(new InlayTexture(new Texture(Color.Blue), ad.ajm.mkt()));
			}
			return res;
		}
		
		private bool TexExists(List<InlayTexture> res, string fname)
		{
			foreach(InlayTexture ti in res)
			{
				if(ti.tex != null && ti.tex.fname == fname) return true;
			}
			return false;
		}
		
		/// <summary>
		/// Builds index-aligned hit-test lists (region, box, entity) over every entity of every
		/// group. texdict maps each entity to its current texture and is seeded from the group
		/// texture unless the re-edit path supplied one. The loop then reads pf.Action after each
		/// dialog activation: 0 or 5 erases the generated entities, re-adds any exploded insert and
		/// exits; 1 enters paint mode; 4 picks a texture from the drawing; any other value exits
		/// and keeps the entities.
		/// </summary>
		private void Apply(List<InlayPart> similar, List<Region2d> parts, Extents2d bb, List<InlayTexture> textures, List<LinkListNode<Entity>> ss, EntityInsert ei = null, Dictionary<LinkListNode<Entity>, InlayTexture> texdict = null)
		{
			List<Region2d> regs = new List<Region2d>();
			List<Extents2d> boxes = new List<Extents2d>();
			Dictionary<int, LinkListNode<Entity>> dict = new Dictionary<int, LinkListNode<Entity>>();
			if(texdict == null) texdict = new Dictionary<LinkListNode<Entity>, InlayTexture>();
			
			foreach(InlayPart p in similar)
			{
				foreach(LinkListNode<Entity> l in p.ents)
				{
					regs.Add(l.Data.ToRegion());
					boxes.Add(regs[regs.Count-1].Extents);
					dict[regs.Count-1] = l;
					
					if(ei == null)
						texdict[l] = p.tex;
				}
			}
			
			SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
			
			using(InlayForm f = pf = new InlayForm(similar, parts, bb, textures, texdict, ss))
			{
				InputInlay inlay = new InputInlay(pf);
				while(true)
				{
					// Reset before each activation, so closing the dialog without a choice reads
					// as 0.
					pf.Action = 0;
					inlay.Activate();
					if(pf.Action == 0 || pf.Action == 5)
					{
						SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
						
						foreach(InlayPart p in similar)
						{
							CoreAPI.CurrentDrawing.EraseEntities(p.ents);
						}
						
						if(ei != null) CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ei);
						break;
					}
					else if(pf.Action == 1)
					{
						InlayTexture t = pf.col;
						if(t != null)
						{
							CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
							PickColor ip = new PickColor(regs, boxes, dict, t, texdict, similar);
							while(ip.Activate() == InputResult.OK);
							if(ip.last != null) pf.selected = ip.last;
						}
					}
					else if(pf.Action == 4)	//pick from drawing
					{
						InlayTexture tex = null;
						Point2d pt;
						// Repeats until a click lands inside a region or point input is cancelled;
						// the hit entity's texture is then selected in the form.
						while(CoreAPI.GetPoint(out pt, null, LTF.PickMaterial, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
						{
							for(int i=0; i<regs.Count; i++)
							{
								if(boxes[i].Contains(pt) == true && regs[i].Contains(pt) == true)
								{
									tex = texdict[dict[i]];
									pf.selected = dict[i];
									break;
								}
							}
							if(tex != null)
							{
								pf.SelectTexture(tex);
								break;
							}
						}
					}
					else
						break;
				}
				SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
			}

			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}

		/// <summary>
		/// Sorts the caller's list by descending area, so the indices stored in the groups refer to
		/// the sorted order that Execute then uses. Mirrored copies are prepared for every part.
		/// Parts are then grouped greedily as in FindSimilar.
		/// </summary>
		private List<InlayPart> FindSimilarParts(List<Region2d> parts)
		{
			BitArray ba = new BitArray(parts.Count, false);
			List<double> areas = new List<double>();
			parts.Sort((a, b) => b.Area.CompareTo(a.Area));
			
			foreach(Region2d r in parts) areas.Add(r.Area);

			List<InlayPart> result = new List<InlayPart>();
			List<Region2d> mirrorp = new List<Region2d>();
			foreach(Region2d r in parts)
			{
				Region2d m = new Region2d(r);
				m.Mirror(Point2d.Origo, new Point2d(0.0, 1.0));
				m.ReversePolys();
				mirrorp.Add(m);
			}
			
			for(int i=0; i<parts.Count; i++)
			{
				CoreAPI.SetProgress((double)i/(double)parts.Count);
				if(CoreAPI.IsEscapeDown() == true) break;
				Application.DoEvents();
				
				if(ba[i] == true) continue;
				result.Add(new InlayPart(parts[i], i));

				for(int j=i+1; j<parts.Count; j++)
				{
					if(ba[j] == true) continue;
					// Because areas are descending, the first unclaimed part whose area differs by
					// more than 1% of areas[i] ends the search. Example: 100, 99.5, 98 checks 99.5
					// and stops at 98 (difference 2 > 1).
					if(Calc.Equals(areas[i], areas[j], areas[i]*0.01) == false) break;
					if(GeometryMatcher.IsSameRegion(parts[i], parts[j], GrainType.Free) == true)
					{
						result[result.Count-1].Add(j, false);
						ba[j] = true;
					}
					else if(GeometryMatcher.IsSameRegion(parts[i], mirrorp[j], GrainType.Free) == true)
					{
						result[result.Count-1].Add(j, true);
						ba[j] = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Each loop is reversed and cleaned, then sorted by direction: loops that are CCW after
		/// reversal are outer boundaries, and the rest are hole candidates. Nesting levels are
		/// computed separately within each set. Each outer boundary becomes a region, and holes are
		/// attached from level+1.
		/// </summary>
		private List<Region2d> ExtractParts(List<Poly2d> polys)
		{
			List<Region2d> parts = new List<Region2d>();
			List<Poly2d> n1s = new List<Poly2d>();
			List<Poly2d> n2s = new List<Poly2d>();
			List<LevInfo> i1 = new List<LevInfo>();
			List<LevInfo> i2 = new List<LevInfo>();
			
			foreach(Poly2d p in polys)
			{
				p.Reverse();
				p.Clean();
				if(p.Direction == Direction.CCW)
				{
					n1s.Add(p);
					i1.Add(new LevInfo(p, n1s.Count-1));
				}
				else
				{
					n2s.Add(p);
					i2.Add(new LevInfo(p, n2s.Count-1));
				}
			}
			
			LevInfo.SortLevels(i1);
			LevInfo.SortLevels(i2);
			
			int a = 1;
			foreach(LevInfo li in i1)
			{
				CoreAPI.SetProgress((double)(a++)/(double)i1.Count);
				Application.DoEvents();
				
				Region2d r = new Region2d();
				r.Add(li.Pl);
				// Outer loops below 0.1 square units are dropped as slivers.
				if(r.Area < 0.1) continue;
				AddHoles(r, li.Extents, li.Level+1, i2);
				parts.Add(r);
			}
			return parts;
		}
		
		/// <summary>
		/// A hole is added only if it has the given level, its extents fit inside bb, and its start
		/// point lies inside r. r already includes the holes added before it.
		/// </summary>
		private void AddHoles(Region2d r, Extents2d bb, int level, List<LevInfo> i2)
		{
			foreach(LevInfo li in i2)
			{
				if(li.Level != level) continue;
				if(bb.Contains(li.Extents) == false) continue;
				if(r.Contains(li.Pl.Start) == false) continue;
				r.Add(li.Pl);
			}
		}

		/// <summary>
		/// Repeatedly takes the first unvisited half-edge and walks a face with Follow. Each
		/// half-edge is visited at most once, so the loop ends, and count against edgecount drives
		/// the progress bar. Because every arc gives two opposite half-edges, each boundary is
		/// traced once per side; ExtractParts later separates the loops by direction. Escape
		/// returns the faces found so far.
		/// </summary>
		private List<Poly2d> Collect(List<Arc2d> arcs, bool progress = true)
		{
			List<Poly2d> polys = new List<Poly2d>();
			int edgecount;
			List<InlayNode> nodes = CreateDCEL(arcs, out edgecount);

			int count = 0;
			
			while(true)
			{
				if(progress == true) CoreAPI.SetProgress((double)count/(double)edgecount);
				if(CoreAPI.IsEscapeDown() == true) break;
				Application.DoEvents();
				
				InlayEdge edge = null;
				InlayNode start = null;
				foreach(InlayNode n in nodes)
				{
					foreach(InlayEdge e in n.edges)
					{
						if(e.visited == false)
						{
							start = n;
							edge = e;
							break;
						}
					}
					if(edge != null) break;
				}
				if(edge == null) break;
				Poly2d pl = new Poly2d();
				edge.visited = true;
				pl.Add(edge);

				count++;
				// A walk that reaches a dead end is discarded, but its edges stay visited.
				if(Follow(edge, pl, start, ref count) == false)continue;
				// Follow stops when it returns to the start node. The point comparison confirms
				// the loop is closed geometrically before it is kept.
				if(EqualPoints(pl.Start, pl.End) == true)
				{
					pl.Closed = true;
					polys.Add(pl);
				}
			}
			return polys;
		}
		
		private bool Follow(InlayEdge edge, Poly2d pl, InlayNode start, ref int cnt)
		{
			while(true)
			{
				InlayEdge next = edge.to.Follow(edge);
				if(next == null) return false;
				next.visited = true;
				pl.Add(next);
				cnt++;
				if(next.to == start) break;
				edge = next;
			}
			return true;
		}

		/// <summary>
		/// Each arc gets two nodes and a twin pair of half-edges. Sorting by tolerant y/x puts
		/// coincident nodes next to each other, and each node absorbs its predecessor's edges, so a
		/// run collapses into its last node. Example: p, q, r at one spot: q takes p's edges, then
		/// r takes q's (including p's), and only r survives. Edges are then snapped to node
		/// positions, sorted and deduplicated. Dangling nodes are bridged or pruned, and the rest
		/// are re-sorted.
		/// </summary>
		private List<InlayNode> CreateDCEL(List<Arc2d> arcs, out int edgecount)
		{
			edgecount = 0;
			List<InlayNode> ins = new System.Collections.Generic.List<InlayNode>();
			foreach(Arc2d a in arcs)
			{
				Arc2d a1 = new Arc2d(a);
				Arc2d a2 = new Arc2d(a);
				a2.Reverse();
				
				InlayEdge edge1 = new InlayEdge(a1);
				InlayEdge edge2 = new InlayEdge(a2);
				
				edge1.twin = edge2;
				edge2.twin = edge1;
				
				InlayNode n1 = new InlayNode(a1.Start);
				InlayNode n2 = new InlayNode(a2.Start);
				
				edge1.to = n2;
				edge2.to = n1;
				
				n1.Add(edge1);
				n2.Add(edge2);
				
				ins.Add(n1);
				ins.Add(n2);
			}
			
			ins.Sort();
			
			for(int i=1; i<ins.Count; i++)
			{
				if(ins[i].CompareTo(ins[i-1]) == 0)
				{
					ins[i].Add(ins[i-1]);
					ins[i-1].edges.Clear();
				}
			}
			
			List<InlayNode> res = new List<InlayNode>();
			
			foreach(InlayNode n in ins)
			{
				if(n.edges.Count > 0) res.Add(n);
			}

			
			foreach(InlayNode n in res)
			{
				foreach(InlayEdge edge in n.edges)
				{
					// Arcs shorter than acc are flattened to straight segments. Each edge's
					// endpoints are then moved exactly onto the merged node positions and its
					// angle is recomputed, because both steps change the start tangent the sort
					// depends on.
					if(edge.Length < acc) edge.Bulge = 0.0;
					edge.SetStart(n);
					edge.SetEnd(edge.to);
					edge.SetAngle();
				}
				// RemoveDuplicates drops self-loops, then drops an edge only if it matches the edge
				// kept just before it, so the edges are sorted by angle first.
				n.Sort();
				n.RemoveDuplicates();
			}
			
			// The fixed seed makes the shuffle, and so the tree build and which neighbour
			// ConnectNode finds, repeat identically between runs.
			Calc.RandomShuffle(res, new Random(42));
			KDTree2d<InlayNode> kd = new KDTree2d<InlayNode>();
			foreach(InlayNode n in res)
			{
				kd.Insert(n);
			}

			foreach(InlayNode n in res)
			{
				// A node with a single edge is first bridged to the nearest node within 50 * acc
				// (ConnectNode halves the passed radius). If it still has one edge, its whole
				// dangling chain is removed.
				if(n.edges.Count == 1) ConnectNode(n, kd, acc*100.0);
				if(n.edges.Count == 1) RemoveDeadEnd(n);
			}

			// ins is reused for the output. Nodes are re-sorted because ConnectNode appends edges
			// at the end. edgecount totals the half-edges for Collect's progress display.
			ins.Clear();	
			foreach(InlayNode n in res)
			{
				if(n.edges.Count > 0)
				{
					n.Sort();
					if(n.edges.Count > 0)ins.Add(n);
					edgecount += n.edges.Count;
				}
			}
			
			return ins;
		}
		
		/// <summary>
		/// Searches a square of half-width acc/2, where acc here is the value passed in. Example: a
		/// passed 0.2 gives a 0.2-wide box. The node itself and the node its only edge already
		/// reaches are excluded. The nearest candidate gets a straight twin pair of edges.
		/// </summary>
		private void ConnectNode(InlayNode n, KDTree2d<InlayNode> kd, double acc)
		{
			acc *= 0.5;
			List<InlayNode> list = kd.GetRange(new Extents2d(n.x-acc, n.y-acc, n.x+acc, n.y+acc));
			InlayNode conn = null;
			double dist = double.MaxValue;
			
			foreach(InlayNode nn in list)
			{
				if(nn == n) continue;
				if(nn == n.edges[0].to) continue;
				double dd = nn.Distance(n);
				if(dd < dist)
				{
					dist = dd;
					conn = nn;
				}
			}
			
			if(conn != null)
			{
				Arc2d a1 = new Arc2d(n, conn, 0.0);
				Arc2d a2 = new Arc2d(conn, n, 0.0);
				InlayEdge edge1 = new InlayEdge(a1);
				InlayEdge edge2 = new InlayEdge(a2);
				edge1.twin = edge2;
				edge2.twin = edge1;
				edge1.to = conn;
				edge2.to = n;
				
				n.Add(edge1);
				conn.Add(edge2);
			}
		}
		
		/// <summary>
		/// Removes the lone edge's twin from the neighbour, then recurses into that neighbour. A
		/// neighbour left with one edge is pruned too, so a whole dangling chain disappears. The
		/// recursion stops at a node with zero or at least two edges.
		/// </summary>
		private void RemoveDeadEnd(InlayNode n)
		{
			if(n.edges.Count == 1)
			{
				CoreAPI.EchoLine(ad.ajm.spa());
				n.edges[0].to.edges.Remove(n.edges[0].twin);
				RemoveDeadEnd(n.edges[0].to);
				n.edges.Clear();
			}
		}
		
		/// <summary>
		/// Expects ints sorted by ID1. Arcs are emitted in index order: untouched arcs are copied,
		/// and each intersected arc is cut at all of its gathered parameters, dropping pieces of
		/// 1e-6 or shorter. Example: arcs 0..4 with cuts on arc 1 (0.3, 0.7) and arc 3 (0.5) give
		/// arc0, three pieces of arc1, arc2, two pieces of arc3, arc4.
		/// </summary>
		private List<Arc2d> Split(List<Arc2d> arcs, List<PlaneSweepIntersection> ints)
		{
			List<Arc2d> result = new List<Arc2d>();
			
			int idx = 0;
			for(int i=0; i<ints.Count; i++)
			{
				List<double> pars = new List<double>();
				pars.Add((ints[i] as InterInfo).par);
				int j = i+1;
				int index = ints[i].ID1;
				if(index > idx)
				{
					for(int j2=idx; j2<index; j2++)
					{
						result.Add(arcs[j2]);
					}
				}
				idx = index+1;
				for(; j<ints.Count; j++)
				{
					if(ints[j].ID1 != index) break;
					pars.Add((ints[j] as InterInfo).par);
				}
				
				// Setting i to j-1 makes the loop's i++ land on the first entry of the next arc.
				i = j-1;
				
				List<Arc2d> splits = arcs[index].Split(pars);
				
				foreach(Arc2d a in splits)
				{
					if(a.Length > 1e-6) result.Add(a);
				}
			}
			
			for(int i=idx; i<arcs.Count; i++)
				result.Add(arcs[i]);
				
			return result;
		}
	}
}
