/*
 * Turns nested parts into shared cut paths. Each part contour is offset outward by half the part
 * distance, so neighbouring parts' offsets lie on top of each other, and overlapping collinear
 * offset lines are merged into single common edges. The result becomes contour cuts in a new void
 * part that is added to the drawing. Execute reads the dialog and goes either to Partwise, which
 * cuts part by part and is also reached through CommonPartwise, or to Sheetwise, which orders
 * joined chains across the whole sheet or only draws them as CAD geometry. Both paths build a
 * collision grid of the original contours first, then collect offset edges and then merge them.
 * The instance fields mat, mac, PartDistance, UseGap and GapDist, and the static psorter, are set
 * before those steps and read by later ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
	public class CommandCommonCutline : IUserCommand
	{
		/// <summary>
		/// One offset segment of a part contour. part and idx name the source part and contour
		/// index, and pos is the edge's place in the list handed to MergeEdges. merged marks an
		/// overlap shared by two offsets, and mpart1/mpart2 then hold the part indices of the two
		/// edges that produced it; otherwise they stay -1.
		/// </summary>
		internal class CommonEdge
		{
			public Arc2d arc;
			public Quality q;
			public int part;
			public int idx;
			/// <summary>
			/// Sort key for CutEdges, which cuts edges in this order; pieces split off by
			/// MergeTwoEdges inherit the pos of the edge they came from.
			/// </summary>
			public int pos;
			public bool merged;
			public int mpart1 = -1;
			public int mpart2 = -1;

			public CommonEdge(Arc2d a, Quality q, int part, int idx)
			{
				this.arc = a;
				// The passed arc itself is modified: arcs whose segment height is under 0.02 get
				// bulge 0 and become straight lines, so MergeTwoEdges, which only handles linear
				// edges, can merge nearly straight arcs too.
				if (!arc.Linear && arc.SegmentHeight < 0.02)
					arc.Bulge = 0;
				this.q = q;
				this.part = part;
				this.idx = idx;
			}

			public override string ToString()
			{
				if (merged)
					return "Merged: part1 " + mpart1 + " part2 " + mpart2 + " org: " + part;
				else
					return "Unmerged: part1 " + mpart1 + " part2 " + mpart2 + " org: " + part;
			}
		}

		/// <summary>
		/// mat and mac are filled by CamAPI.GetMatMac and used for pierce diameters, machine tool
		/// diameter, zero corner and the sorter's config key.
		/// </summary>
		Material2 mat;
		Machine2 mac;
		/// <summary>
		/// Read by the edge-list ClipToSheet to choose between its zero-distance and its
		/// intersection test.
		/// </summary>
		double PartDistance;
		/// <summary>
		/// UseGap and GapDist are only taken from the dialog in partwise mode; PerformCut trims
		/// GapDist off the end of a part's first contour when the gap is on.
		/// </summary>
		bool UseGap;
		double GapDist;

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			// shortkey is left as passed in.
			name = LTF.CommonCutlines;
			unique_id = Language.smh();
		}

		public void Execute()
		{
			// Without material and machine nothing runs.
			if (!CamAPI.GetMatMac(out mat, out mac))
				return;

			using (CommonCutlineForm dlg = new CommonCutlineForm())
			{
				InputNonModalDialog indlg = new InputNonModalDialog(dlg);
				if (indlg.Activate() == InputResult.OK)
				{
					// The tool diameter replaces the typed distance when the dialog asks for it;
					// this value becomes both the offset width (half on each part) and the lead
					// clearance.
					double dist = dlg.UseToolDistance ? mac.ToolDiameter : dlg.PartDistance;
					PartDistance = dist;
					UseGap = false;
					// ccmode 0 cuts part by part, 1 cuts sheetwise, any other value runs Sheetwise
					// in draw mode (drawlines true) where no cuts are made and autoonsep is forced
					// off.
					if (dlg.ccmode == 0)
					{
						UseGap = dlg.UseGap;
						GapDist = dlg.GapDistance;
						Partwise(dist, dlg.LeadLength, dlg.Piercing, dlg.SortIndex, dlg.TrimToSheet, dlg.CCMinLength, dlg.SkipHoles, dlg.AutoOnSep);
					}
					else if (dlg.ccmode == 1)
						Sheetwise(dist, dlg.LeadLength, dlg.Piercing, dlg.cross, dlg.TrimToSheet, dlg.HolesFirst, false, false, dlg.CCMinLength, dlg.SkipHoles, dlg.AutoOnSep);
					else
						Sheetwise(dist, dlg.LeadLength, dlg.Piercing, dlg.cross, dlg.TrimToSheet, dlg.HolesFirst, true, dlg.cconly, dlg.CCMinLength, dlg.SkipHoles, false);
				}
			}
		}

		/// <summary>
		/// Calculates the common cutlines of a list of parts
		/// </summary>
		/// <param name="parts2"></param>
		/// <param name="partdistance"></param>
		/// <param name="minlength"></param>
		/// <returns></returns>
		public static List<Arc2d> GetCCLines(List<Region2d> parts2, double partdistance, double minlength = 0)
		{
			// remove holes of length 0
			var parts = RemoveEmptyHoles(parts2);
			// GetCCLines needs no instance because it uses only static helpers; every contour ends
			// up under part index 0 since RemoveEmptyHoles returns one region.
			var res = new List<Arc2d>();

			// The grid holds the original contour arcs so Offset can test whether a sharp offset
			// corner would run into another contour.
			var grid = CreateGrid(parts);

			// Half the distance per side means two parts placed exactly partdistance apart produce
			// offsets lying on the same line.
			var cedges = CollectEdges(partdistance, parts, grid);
			var merged = MergeEdges(cedges, false, minlength);

			// Only overlaps shared by two offsets are returned; unshared offset pieces are
			// dropped.
			foreach (CommonEdge ce in merged)
				if (ce.merged)
					res.Add(ce.arc);

			return res;
		}

		/// <summary>
		/// Removes holes of area 0 from parts that have holes than before performing more calculations with it
		/// </summary>
		/// <param name="regs"></param>
		/// <returns></returns>
		public static List<Region2d> RemoveEmptyHoles(List<Region2d> regs)
		{
			// All contours of all regions are flattened into one list so nesting levels can be
			// computed across regions.
			List<Poly2d> polys = new List<Poly2d>();
			List<LevInfo> lis = new List<LevInfo>();

			foreach (Region2d reg in regs)
			{
				foreach (Poly2d pl in reg)
				{
					// The LevInfo index points back into polys, so after sorting each LevInfo can
					// be found again through the poly's Tag.
					lis.Add(new LevInfo(pl, polys.Count));
					polys.Add(pl);
				}
			}
			// SortLevels fills in the nesting Level and Children of every entry.
			LevSort.SortLevels(lis);

			foreach (LevInfo li in lis)
			{
				polys[li.Index].Tag = li;
			}

			var bins = new List<GeometryGridArc2d>();
			foreach(Poly2d pl in polys)
			{
				bins.Add(new GeometryGridArc2d(pl, 20, 20));
			}

			Region2d res = new Region2d();
			for (int i=0;i<polys.Count;i++)
			{
				Poly2d ppl = polys[i];

				LevInfo li = (LevInfo)ppl.Tag;
				// A contour is kept when it lies on an even nesting level, or on an odd level but
				// contains other contours; odd-level contours without children are left out.
				if (li.Level % 2 == 0 || li.Children.Count > 0)
					res.Add(ppl);
			}

			// All kept contours go into a single region, whatever region they came from.
			return new List<Region2d>() { res };
		}

		/// <summary>
		/// Collects all the edges of the parts
		/// </summary>
		/// <param name="partdistance"></param>
		/// <param name="parts"></param>
		/// <param name="grid"></param>
		/// <returns></returns>
		private static List<CommonEdge> CollectEdges(double partdistance, List<Region2d> parts, GeometryGrid2d<Arc2d> grid)
		{
			// Each contour is copied and cleaned at 0.001 before offsetting, so the input regions
			// are not changed here; i and j become the edge's part and idx.
			List<CommonEdge> orgEdges = new List<CommonEdge>();
			for (int i = 0; i < parts.Count; i++)
			{
				Region2d rg = parts[i];
				for (int j = 0; j < rg.Count; j++)
				{
					Poly2d pl = new Poly2d(rg[j]);
					pl.Clean(0.001);
					Offset(new PartPoly(pl, null), partdistance * 0.5, grid, i, j, orgEdges);
				}
			}

			return orgEdges;
		}

		/// <summary>
		/// Returns the equal toolconfig that is used by all parts. If no toolconfig is set or they are not compatible null is returned
		/// </summary>
		/// <param name="parts"></param>
		/// <returns></returns>
		private ToolConfig GetToolSetup(List<EntityPart> parts)
		{
			// Returns the first part's Tools when every later part's Tools compares equal to it,
			// else null. Example: parts A, B, C where A equals B but C differs gives null; an
			// empty list also gives null.
			ToolConfig tc = null;
			foreach (EntityPart pt in parts)
			{
				if ((tc == null) || (tc.IsEqual(pt.Tools)))
					tc = pt.Tools;
				else
				{
					tc = null;
					break;
				}
			}
			return tc;                    
		}

		/// <summary>
		/// Sheetwise joins merged and unmerged edges into chains and either draws them (drawlines)
		/// or cuts them level by level, innermost first, in nearest-neighbour order with cross
		/// ramping and leads.
		/// </summary>
		private void Sheetwise(double partdistance, double leadlength, PiercingType piercing, Quality cross, bool trimtosheet, bool holesfirst, bool drawlines, bool cconly, double minlength, bool ignoreholes, bool autoonsep)
		{
			// Stays empty unless trimtosheet is set, and an empty sheet makes every ClipToSheet
			// call a no-op.
			Region2d sheet = new Region2d();
			Dictionary<EntityPart, LinkListNode<Entity>> pdict = new Dictionary<EntityPart, LinkListNode<Entity>>();
			// pdict maps each selected part to its drawing node, needed when CutNonCCParts hands
			// parts to the contour cut command.
			List<EntityPart> parts = SelectParts(pdict, partdistance);
			if (parts.Count <= 0)
				return;

			ToolConfig config = GetToolSetup(parts);

			if (config == null)
			{
				System.Windows.Forms.MessageBox.Show(Language.smi() + LTF.NotPossible);
				return;
			}

			// The sheet is the one under the start point of the first part's first contour.
			if (trimtosheet)
				sheet = GetSheet(parts[0].ToRegion());

			GeometryGrid2d<Arc2d> grid = CreateGrid(parts);
			
			// In draw mode edges are clipped to the sheet here; in cut mode an empty region is
			// passed and clipping happens per level further down. The sorter is null, so holes are
			// taken in reverse index order.
			List<CommonEdge> orgEdges = CollectEdges(partdistance, parts, grid, drawlines ? sheet : new Region2d(), null, ignoreholes);
			// With cconly, MergeEdges also draws every merged overlap in green.
			var merged = MergeEdges(orgEdges, cconly, minlength);
			// Parts that share no edge with any other part are given to the contour cut command
			// and their edges removed.
			if (autoonsep)
				merged = CutNonCCParts(merged, parts, pdict);
			var res = JoinSheetwise(merged);

			// In draw mode without cconly each chain is added as a CAD polyline, arc-fitted at
			// 0.001; draw mode never goes on to create cuts.
			if (drawlines && cconly == false)
			{
				foreach (var rs in res)
				{
					CadAPI.AddPoly(rs.ToPoly().ArcFit(0.001), CadColor.CurrentColor);
				}
			}

			if (drawlines)
				return;

			List<LevInfo> lis = new List<LevInfo>();
			Extents2d ext = new Extents2d();

			for (int i = 0; i < res.Count; i++)
			{
				Poly2d ppl = res[i].ToPoly();
				// An open chain is closed when its gap is under both 4×partdistance and 1% of its
				// length. Example: partdistance 2, length 500, gap 3 → 3 < 8 and 3 < 5, so it is
				// closed; at length 200 the limit is 2 and it stays open.
				if (ppl.Closed == false)
				{
					double d = ppl.Start.Distance(ppl.End);
					if (d < partdistance * 4 && d < ppl.Length * 0.01)
						ppl.Closed = true;
				}
				ext.Append(ppl.Extents);
				LevInfo li = new LevInfo(ppl, i);
				lis.Add(li);
			}
			// Nesting is worked out among the joined chains themselves, and maxlevel is the
			// deepest level found.
			LevSort.SortLevels(lis);
			int maxlevel = 0;
			foreach (LevInfo li in lis)
				if (li.Level > maxlevel)
					maxlevel = li.Level;
			
			List<List<PartPoly>> levels = new List<List<PartPoly>>();
			// levels is filled from maxlevel down to 0, so levels[0] holds the innermost chains
			// and these are cut before the chains enclosing them.
			for (int l = maxlevel; l >= 0; l--)
			{
				List<PartPoly> lvls = new List<PartPoly>();
				foreach(LevInfo li in lis)
					if (li.Level == l)
						lvls.Add(res[li.Index]);
				levels.Add(lvls);
			}
			
			// Cutting starts at the corner of the chains' extents that matches the machine's zero
			// corner, bottom left by default.
			Point2d lastpoint = ext.BottomLeft;
			if (mac.DefaultZeroCorner == SheetCorner.UpperLeft)
				lastpoint = new Point2d(ext.TopLeft);
			else if (mac.DefaultZeroCorner == SheetCorner.LowerRight)
				lastpoint = new Point2d(ext.BottomRight);
			else if (mac.DefaultZeroCorner == SheetCorner.UpperRight)
				lastpoint = new Point2d(ext.TopRight);

			// All generated geometry goes into this one void part, sized for optimisation by the
			// largest tool diameter.
			PartDef newpt = new PartDef();
			newpt.Name = Language.mne();
			newpt.VoidPart = true;
			newpt.OptimizeDiameter = CamAPI.MaxToolDiameter();
			PartInstance npi = new PartInstance(newpt);

			// Every arc cut so far; CrossRamping reads it and appends each chain's arcs as they
			// are processed.
			List<Arc2d> cut = new List<Arc2d>();

			Point2d laststop = new Point2d(lastpoint);
			for (int l = 0; l < levels.Count; l++)
			{
				// lastpoint is advanced by SortSheetwise across levels, so each level's ordering
				// starts where the previous level's ended.
				List<PartPoly> lvl = ClipToSheet(levels[l], sheet, minlength);
				List<PartPoly> sorted = SortSheetwise(lvl, ref lastpoint, holesfirst);
				if (sorted.Count > 0)
				{
					for (int i = 0; i < sorted.Count; i++)
					{
						PartPoly pl = sorted[i];

						// Parts of the chain near crossings with earlier cuts get the cross
						// quality over partdistance on either side.
						CrossRamping(ref pl, cut, cross, partdistance);
						pl.Clean();

						// A closed chain passing through the last stop is rotated to start there,
						// so it can be appended to the previous cut below.
						if (pl.Closed == true && pl.Distance(laststop) < 0.01)
							pl = pl.SubPoly(pl.Param(pl.ClosestPoint(laststop)), 1);

						pl = Cleanup(pl, 0.001);
						// A chain that starts within 0.01 of where the previous cut stopped is
						// appended to that geometry, avoiding a new pierce and lead.
						if (newpt.Geometry.Count > 0 && pl.Start.Distance(laststop) < 0.01)
						{
							newpt.Geometry[newpt.Geometry.Count - 1].Add(pl);
						}
						else
						{
							bool ok;
							// When no collision-free lead exists the chain is reversed and tried
							// once more; the second result is used whether or not it succeeded,
							// which is then a zero-length on-contour lead.
							Lead lead = GenerateLead(ref pl, grid, leadlength, piercing, partdistance, out ok);
							if (!ok)
							{
								pl.Reverse();
								lead = GenerateLead(ref pl, grid, leadlength, piercing, partdistance, out ok);
							}
							newpt.Geometry.Add(pl);
							PrepCut pc = new PrepCut(newpt, CuttingSource.Contour, newpt.Geometry.Count - 1, 0, 1, lead, Compensation.Off, Language.mne());
							npi.OperationsAdd(pc);
						}

						// laststop follows the end of the chain as stored, after any rotation or
						// reversal.
						laststop = pl.End;
					}
				}
			}

			EntityPart ep = new EntityPart(npi, new Matrix2d());
			if (config != null)
				ep.Tools = config;
			// The new part entity carries the shared tool setup and is placed at Z 1.
			ep.Z = 1;

			CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ep);

		}

		private PartPoly Cleanup(PartPoly pl, double tol)
		{
			// Consecutive linear edges with equal quality are fused when their shared node lies
			// within tol of the line from the first edge's start to the second edge's end.
			PartPoly npl = new PartPoly();

			for (int i = 0; i < pl.EdgeCount; i++)
			{
				Arc2d arc = pl.Arc(i);
				Quality cq = pl[i].Quality;
				if (npl.EdgeCount <= 0)
				{
					npl.Add(arc);
					npl[npl.EdgeCount - 1].Quality = cq;
				}
				else
				{
					int idx = npl.EdgeCount - 1;
					Arc2d pa = npl.Arc(idx);
					// Arcs and quality changes always start a new edge, so quality boundaries
					// survive the cleanup.
					if (arc.Linear && pa.Linear && cq == npl[idx].Quality)
					{
						Line2d l = new Line2d(pa.Start, arc.End);
						if (l.Distance(pa.End) < tol)
						{
							// npl[idx + 1] is the end node of the last edge; moving it lengthens
							// that edge instead of adding one. Example: (0,0)→(5,0) then
							// (5,0)→(10,0.0005): (5,0) lies within 0.001 of the line, giving one
							// edge (0,0)→(10,0.0005).
							npl[idx + 1].x = arc.End.x;
							npl[idx + 1].y = arc.End.y;
						}
						else
						{
							npl.Add(arc);
							npl[npl.EdgeCount - 1].Quality = cq;
						}
					}
					else
					{
						npl.Add(arc);
						npl[npl.EdgeCount - 1].Quality = cq;
					}
				}
			}
			// Only the closed flag is carried over from the input besides geometry and quality.
			npl.Closed = pl.Closed;
			return npl;
		}

		private List<PartPoly> ClipToSheet(List<PartPoly> l, Region2d sheet, double minlength)
		{
			// An empty sheet returns the same list object unchanged.
			if (sheet.Count <= 0)
				return l;

			List<PartPoly> clipped = new List<PartPoly>();

			foreach (PartPoly pl in l)
				ClipToSheet(pl, sheet, clipped, minlength);

			return clipped;
		}

		private void ClipToSheet(PartPoly pl, Region2d sheet, List<PartPoly> res, double minlength)
		{
			// Part and idx are 0 for every edge because they all come from the one chain; merging
			// then only fuses overlapping pieces of that chain.
			List<CommonEdge> edges = new List<CommonEdge>();
			for (int i = 0; i < pl.EdgeCount; i++)
				edges.Add(new CommonEdge(pl.Arc(i), pl[i].Quality, 0, 0));

			List<CommonEdge> clipped = new List<CommonEdge>();
			edges = ClipToSheet(edges, sheet, clipped);
			List<CommonEdge> merged = MergeEdges(edges, false, minlength);
			List<PartPoly> joined = JoinSheetwise(merged);

			// JoinSheetwise reverses closed chains and starts from random edges, so a chain that
			// survives clipping as one closed loop gets its original direction back.
			if (pl.Closed && joined.Count == 1 && joined[0].Closed)
				joined[0].Direction = pl.Direction;

			res.AddRange(joined);
		}

		/// <summary>
		/// Monitor previous cuts and apply ramping if necessary with the distance of the partdistance parameter
		/// </summary>
		/// <param name="pp"></param>
		/// <param name="cut"></param>
		/// <param name="cross"></param>
		/// <param name="dist"></param>
		private void CrossRamping(ref PartPoly pp, List<Arc2d> cut, Quality cross, double dist)
		{
			// pp is cleaned in place before its parameters are measured, so the painted ranges
			// match the cleaned geometry.
			pp.Clean(0.01);
			Poly2d pl = pp.ToPoly();
			List<double> cuts = new List<double>();

			double tot = pl.Length;
			double addon = 0;
			// Each arc is tested against all earlier cut arcs, and is then added to cut itself, so
			// a chain crossing its own earlier arcs is ramped too.
			foreach (Arc2d arc in pl)
			{
				for (int j = 0; j < cut.Count; j++)
				{
					List<Point2d> p = new List<Point2d>(Intersect2d.ArcArc(arc, cut[j]));
					List<Point2d> ints = new List<Point2d>();
					// Intersections within 0.001 of the arc's own ends are ignored, so joints
					// between consecutive arcs are not counted as crossings.
					foreach (Point2d pt in p)
						if (pt.Distance(arc.Start) > 0.001 && pt.Distance(arc.End) > 0.001)
							ints.Add(pt);

					// Without a true crossing, a cut arc that starts or ends within 0.01 of this
					// arc counts as a T-junction at its closest point.
					if (ints.Count <= 0)
					{
						if (arc.Distance(cut[j].Start) < 0.01)
							ints.Add(arc.ClosestPoint(cut[j].Start));
						if (arc.Distance(cut[j].End) < 0.01 && cut[j].End.Distance(arc.Start) > 0.01)
							ints.Add(arc.ClosestPoint(cut[j].End));
					}

					foreach (Point2d sol in ints)
					{
						// Param is used as a fraction of arc length here, so (addon + len) / tot
						// is the crossing's position as a fraction of the whole chain.
						double par = arc.Param(sol);
						double len = arc.Length * par;
						cuts.Add((addon + len) / tot);
					}
				}
				addon += arc.Length;
				cut.Add(arc);
			}

			cuts.Sort();

			// Crossings at the very ends are dropped and crossings closer than 0.1 units to the
			// previously kept one are merged. Example: length 200 gives range 0.0005.
			double range = 0.1 / pl.Length;
			List<double> cuts2 = new List<double>();
			double prev = -1;
			foreach (double d in cuts)
			{
				if (d <= 0.000001)
					continue;
				if (d >= 0.999999)
					continue;
				if (prev < 0 || d - prev > range)
				{
					cuts2.Add(d);
					prev = d;
				}
			}
			cuts = cuts2;

			// par2dist converts the ramp distance into a chain fraction. Example: length 100, dist
			// 2, crossing at 0.01 → par1 −0.01, par2 0.03; on a closed chain par1 becomes 0.99 and
			// the painted span wraps over the start.
			double par2dist = dist / pl.Length;

			bool closed = pl.Start.Distance(pl.End) < 0.01;

			foreach (double d in cuts)
			{
				double par1 = d - par2dist;
				double par2 = d + par2dist;

				// Open chains clamp the span to 0..1 instead of wrapping.
				if (closed && par1 < 0)
					par1++;
				else if (par1 < 0)
					par1 = 0;

				if (closed && par2 > 1)
					par2--;
				else if (par2 > 1)
					par2 = 1;

				PaintQuality(ref pp, par1, par2, cross);
			}
		}

		private void PaintQuality(ref PartPoly geom, double par1, double par2, Quality quality)
		{
			PartPoly pp1;
			PartPoly pp2;
			PartPoly pp3;
			bool reversed;
			// par2 < par1 means the span wraps over the start: pieces before par2 and after par1
			// are painted and the middle keeps its quality.
			if (par2 < par1)
			{
				reversed = true;
				pp1 = geom.SubPoly(0, par2);
				pp2 = geom.SubPoly(par2, par1 - par2);
				pp3 = geom.SubPoly(par1, 1.0 - par1);
			}
			else
			{
				reversed = false;
				pp1 = geom.SubPoly(0, par1);
				pp2 = geom.SubPoly(par1, par2 - par1);
				pp3 = geom.SubPoly(par2, 1.0 - par2);
			}

			PartPoly pt = new PartPoly();

			if (reversed == false)
			{
				// Each piece except the last skips its final node because the next piece starts at
				// the same point; pp1 keeps it when pp2 is empty.
				for (int i = 0; i < pp1.NodeCount - ((pp2.NodeCount > 0) ? 1 : 0); i++)
				{
					pt.AddRaw(pp1[i]);
				}
				for (int i = 0; i < pp2.NodeCount - ((pp3.NodeCount > 0) ? 1 : 0); i++)
				{
					// Quality is stored on nodes, and every node copied from the painted piece
					// gets the new quality.
					PartPoint pip = new PartPoint(pp2[i]);
					pip.Quality = quality;
					pt.AddRaw(pip);
				}
				for (int i = 0; i < pp3.NodeCount; i++)
				{
					pt.AddRaw(pp3[i]);
				}
			}
			else
			{
				for (int i = 0; i < pp1.NodeCount - 1; i++)
				{
					PartPoint pip = new PartPoint(pp1[i]);
					pip.Quality = quality;
					pt.AddRaw(pip);
				}
				for (int i = 0; i < pp2.NodeCount - 1; i++)
				{
					pt.AddRaw(pp2[i]);
				}
				for (int i = 0; i < pp3.NodeCount; i++)
				{
					PartPoint pip = new PartPoint(pp3[i]);
					pip.Quality = quality;
					pt.AddRaw(pip);
				}
			}
			// The rebuilt poly replaces geom, with geom's closed flag.
			pt.Closed = geom.Closed;
			geom = pt;
		}

		/// <summary>
		/// Generates an appropriate lead which is collision free
		/// </summary>
		/// <param name="pl"></param>
		/// <param name="grid"></param>
		/// <param name="leadlength"></param>
		/// <param name="piercing"></param>
		/// <returns></returns>
		private Lead GenerateLead(ref PartPoly pl, GeometryGrid2d<Arc2d> grid, double leadlength, PiercingType piercing, double diam, out bool ok)
		{
			// ok is cleared only when the open-chain search finds no free lead position; closed
			// chains and on-contour piercing always report ok.
			ok = true;

			// In case of closed we make a slave cut
			if (pl.Closed == true)
			{
				Lead lead = new Lead();
				// For closed chains CutClosed picks both the start point and the lead, sorting
				// candidates by distance from the chain's current start.
				CutClosed(ref pl, grid, pl.Start, leadlength, piercing, ref lead, diam);
				return lead;
			}
			
			// if piercing is on contour return the default lead
			if (piercing == PiercingType.OnContour)
				return new Lead(Language.fjn(), leadlength, 0, 0, 0, 0, 0, 0, piercing);

			Poly2d start = pl.ToPoly();

			// We create a box around the first point of the arc
			// The size is the leadlength, the tooldiameter, the piercingdiameter
			double boxs = leadlength + diam + mat.PiercingDiameter;
			Extents2d ex = new Extents2d(start.Start.x - boxs, start.Start.y - boxs, start.Start.x + boxs, start.Start.y + boxs);
			List<Arc2d> arcs = grid.Collect(ex);

			// Find points to position the lead with
			List<Pair<Point2d, double>> found = new List<Pair<Point2d, double>>();

			// 360 lead end points, one per degree at distance leadlength from the start, each
			// scored by its clearance to nearby contour arcs.
			for (int i = 0; i < 360; i++)
			{
				Point2d fromp = start.Start.Polar(Calc.ToRad(i), leadlength);
				double dist = FindMinDist(fromp, arcs);
				found.Add(new Pair<Point2d, double>(fromp, dist));
			}

			// Sorted by clearance, largest first, so the freest direction is tried first.
			found.Sort(delegate (Pair<Point2d, double> a, Pair<Point2d, double> b) { return b.Second.CompareTo(a.Second); });
			double partan = pl.Arc(0).StartTangent;
			// Iterate over found points
			foreach (Pair<Point2d, double> pair in found)
			{
				double arcang = start.Start.Angle(pair.First);
				// The lead's in angle is the direction from lead end to start, taken relative to
				// the chain's start tangent.
				double anglediff = pair.First.Angle(start.Start) - partan;
				Lead lead = new Lead(Language.fjn(), leadlength, 0, anglediff, 0, 0, 0, 0, piercing);
				
				List<Poly2d> cols = new List<Poly2d>();

				// Use a swell obstacle if there is a tool diamater
				Poly2d part = new Poly2d();
				part.Add(start.Start);
				part.Add(pair.First);
				// For a tool diameter under about 0.022 the obstacle is a 0.005 swell around a
				// line starting 0.01 off the contour. Otherwise the swell is 0.01 less than half
				// the diameter, and since the cut line lies half the part distance from the
				// contours the lead just clears them.
				if(diam * 0.5 - 0.01 < 0.001)
				{
					part.Clear();
					part.Add(start.Start.Polar(start.Start.Angle(pair.First), 0.01));
					part.Add(pair.First);
					part = part.Swell(0.005);
				}
				else
					part = part.Swell(diam * 0.5 - 0.01);
				cols.Add(part);

				double pdiam = CamAPI.DeterminePierceDiameter(mac, mat, lead.Piercing);
				// The pierce hole is tested as its own circle only when it is wider than the tool.
				if (pdiam > diam)
					cols.Add(new Circle2d(pair.First, pdiam * 0.5).ToPoly());
				if (CheckCollision(cols, arcs))
					return lead;
			}


			// Fallback: no lead length, piercing on the contour.
			ok = false;
			return new Lead(Language.fjn(), 0, 0, 0, 0, 0, 0, 0, PiercingType.OnContour);
		}

		private double FindMinDist(Point2d pt, List<Arc2d> arcs)
		{
			// With no nearby arcs every direction scores 0; List.Sort is not stable, so the order
			// among equal scores is not fixed.
			if (arcs.Count <= 0)
				return 0;

			double min = arcs[0].Distance(pt);
			for (int i = 1; i < arcs.Count; i++)
			{
				double dist = arcs[i].Distance(pt);
				if (dist < min)
					min = dist;
			}
			return min;
		}

		/// <summary>
		/// Returns the region list of joint edges sorted sheetwise
		/// </summary>
		/// <param name="edges"></param>
		/// <returns></returns>
		private List<PartPoly> SortSheetwise(List<PartPoly> polys, ref Point2d lastpoint, bool holesfirst)
		{
			// Greedy nearest-neighbour ordering that consumes the input list: every pass picks one
			// poly, orients it and moves lastpoint, which is also returned to the caller through
			// ref.
			List<Poly2d> closed = new List<Poly2d>();
			Region2d openp = new Region2d();

			List<PartPoly> sorted = new List<PartPoly>();
			while (polys.Count > 0)
			{
				int close = -1;
				double mindist = 0;
				bool reversed = false;

				int closed2 = -1;
				double mindist2 = 0;

				for (int i = 0; i < polys.Count; i++)
				{
					// Closed polys are measured to their nearest point, open ones to both ends; an
					// open poly whose end is nearer is reversed.
					if (polys[i].Closed == true)
					{
						double dist = polys[i].Distance(lastpoint);
						if (closed2 < 0 || dist < mindist2)
						{
							closed2 = i;
							mindist2 = dist;
						}
					}
					else
					{
						double dist1 = polys[i].Start.Distance(lastpoint);
						double dist2 = polys[i].End.Distance(lastpoint);

						if (close < 0 || dist1 < mindist)
						{
							close = i;
							mindist = dist1;
							reversed = false;
						}
						if (close < 0 || dist2 < mindist)
						{
							close = i;
							mindist = dist2;
							reversed = true;
						}
					}
				}
				// With holesfirst any remaining closed poly wins over open ones; without it closed
				// polys are only taken once no open poly is left.
				if (holesfirst && closed2 >= 0)
				{
					close = closed2;
					reversed = false;
				}
				if (!holesfirst && close < 0)
				{
					close = closed2;
					reversed = false;
				}

				PartPoly next = polys[close];
				if (reversed == true)
					next.Reverse();

				polys.RemoveAt(close);

				// A closed poly is rotated to start at its point nearest lastpoint.
				if (next.Closed == true)
				{
					next = next.SubPoly(next.Param(next.ClosestPoint(lastpoint)), 1);
					next.Closed = true;
				}

				sorted.Add(next);
				lastpoint = new Point2d(next.End);
			}

			return sorted;
		}

		/// <summary>
		/// Returns true if the poly cuts through more than one region area
		/// </summary>
		/// <param name="pl"></param>
		/// <param name="r"></param>
		/// <returns></returns>
		private bool CutsThrough(Poly2d pl, Region2d r)
		{
			// Region arcs are added with key 0 and pl's arcs with key 1; any pair reported by
			// FindOverlaps whose exact distance is below Calc.D6 makes the result true.
			OverScan2d<Arc2d> scan = new OverScan2d<Arc2d>();
			foreach (Poly2d pll in r.Polys)
				foreach (Arc2d arc in pll)
					scan.Add(arc, 0, Calc.D6);
			foreach (Arc2d arc in pl)
				scan.Add(arc, 1, Calc.D6);
			bool res = false;
			scan.FindOverlaps(delegate (Arc2d a1, Arc2d a2)
			{
				if (Distance2d.ArcArc(a1, a2, true) < Calc.D6)
				{
					res = true;
					return true;
				}
				return false;
			});
			return res;
		}

		private Region2d CalcClosed(List<Poly2d> polys)
		{
			// Closed areas are found by CommandInlay.FindClosedAreas.
			CommandInlay ci = new CommandInlay();
			return ci.FindClosedAreas(polys);
		}

		private List<PartPoly> JoinSheetwise(List<CommonEdge> edges)
		{
			// Merged and unmerged edges are joined in two separate passes, so no chain mixes
			// shared and unshared edges.
			List<PartPoly> res = new List<PartPoly>();
			List<CommonEdge> merged = new List<CommonEdge>();
			List<CommonEdge> phase2 = new List<CommonEdge>();
			foreach (CommonEdge ed in edges)
			{
				if (ed.merged)
					merged.Add(ed);
				else
					phase2.Add(ed);
			}

			KDTree2d<Point2d> kd = new KDTree2d<Point2d>();
			List<Point2d> pts = new List<Point2d>();
			// Both endpoints of every edge go into the KD tree, each tagged with its edge.
			foreach (CommonEdge ce in phase2)
			{
				Point2d s = new Point2d(ce.arc.Start);
				Point2d e = new Point2d(ce.arc.End);
				s.Tag = e.Tag = ce;
				pts.Add(s);
				pts.Add(e);
			}
			// Points are shuffled before insertion and Join seeds chains in that order, so chain
			// starts and order can differ between runs.
			Calc.RandomShuffle(pts, new System.Random());
			foreach (Point2d p in pts)
			{
				kd.Insert(p);
			}
			List<PartPoly> polys = Join(kd, pts);

			kd = new KDTree2d<Point2d>();
			pts = new List<Point2d>();
			foreach (CommonEdge ce in merged)
			{
				Point2d s = new Point2d(ce.arc.Start);
				Point2d e = new Point2d(ce.arc.End);
				s.Tag = e.Tag = ce;
				pts.Add(s);
				pts.Add(e);
			}
			Calc.RandomShuffle(pts, new System.Random());
			foreach (Point2d p in pts)
			{
				kd.Insert(p);
			}
			List<PartPoly> polys2 = Join(kd, pts);

			polys.AddRange(polys2);

			// Remove the "zero length parts" with no length so the part distance does not cut parts to zero lengths
			List<PartPoly> kptp = new List<PartPoly>();
			// Chains are cleaned at 0.01, then closed chains over 0.1 are kept and reversed and
			// open chains over 0.01 are kept.
			foreach (PartPoly pr in polys)
			{
				pr.Clean(0.01);
				if (pr.Length < 0.01)
					continue;
				Poly2d pl = pr.ToPoly();
				if (pl.Closed == true && pl.Length > 0.1)
				{
					pr.Reverse();
					kptp.Add(pr);
				}
				else if (pl.Closed == false && pl.Length > 0.01)
					kptp.Add(pr);
			}

			return kptp;
		}

		private List<PartPoly> Join(KDTree2d<Point2d> kd, List<Point2d> pts)
		{
			// Join treats an edge whose arc Tag is null as free and sets Tag to 1 once used; every
			// edge ends up in exactly one chain.
			List<PartPoly> res = new List<PartPoly>();

			while(true)
			{
				PartPoly pp = new PartPoly();
				foreach (Point2d pt in pts)
				{
					CommonEdge ce = (CommonEdge)pt.Tag;
					if (ce.arc.Tag == null)
					{
						pp.Add(ce.arc);
						pp[0].Quality = ce.q;
						ce.arc.Tag = 1;
						break;
					}
				}
				if (pp.EdgeCount <= 0)
					break;

				// Grows the chain from its end, and if it did not close, reverses it and grows
				// from the other end.
				do { } while (AddForward(pp, kd));

				if (pp.Closed == false)
				{
					pp.Reverse();
					do { } while (AddForward(pp, kd));
				}

				res.Add(pp);
			}

			return res;
		}

		private bool AddForward(PartPoly pl, KDTree2d<Point2d> kd)
		{
			bool added = false;
			while (true)
			{
				// A chain whose ends meet within 0.01 is closed and stops growing.
				if (pl.Start.Distance(pl.End) < 0.01)
				{
					pl.Closed = true;
					return false;
				}

				Point2d end = pl.End;
				List<Point2d> cand = new List<Point2d>();
				// Candidates are free edges with an endpoint in a 0.02 square around the chain
				// end.
				kd.GetRange(end.x - 0.01, end.y - 0.01, end.x + 0.01, end.y + 0.01, ref cand);

				List<CommonEdge> ok_cand = new List<CommonEdge>();
				foreach (Point2d p in cand)
				{
					CommonEdge ce = (CommonEdge)p.Tag;
					if (ce.arc.Tag == null)
						ok_cand.Add(ce);
				}

				int oki = 0;
				Arc2d bestArc = null;
				double minang = 0;
				double baseang = pl.Arc(pl.EdgeCount - 1).EndTangent;
				for (int i = 0; i < ok_cand.Count; i++)
				{
					// A copy of the candidate is turned so it starts at the chain end, and the one
					// whose start tangent deviates least from the chain's end tangent wins.
					// Example: at a junction with one edge straight ahead and one at 90°, the
					// straight one is taken.
					Arc2d narc = new Arc2d(ok_cand[i].arc);
					if (narc.End.Distance(end) < narc.Start.Distance(end))
						narc.Reverse();
					double angl = Math.Abs(Vector2d.CreateFromAngle(baseang).DifferentialAngle(Vector2d.CreateFromAngle(narc.StartTangent)));
					if (bestArc == null || angl < minang)
					{
						oki = i;
						bestArc = narc;
						minang = angl;
					}
				}
				if (bestArc == null)
					break;

				pl.Add(bestArc);
				// The copy is added, but the original edge is tagged as used.
				pl[pl.EdgeCount - 1].Quality = ok_cand[oki].q;
				ok_cand[oki].arc.Tag = 1;
				added = true;
			}
			return added;
		}

		/// <summary>
		/// CommonPartwise runs the partwise flow on given drawing nodes without a selection prompt,
		/// tool check or too-close warning. Dictionary.Add throws when the same part node appears
		/// twice.
		/// </summary>
		public static void CommonPartwise(List<LinkListNode<Entity>> prts, double partdistance, double leadlength, PiercingType piercing, int sortindex, bool trimtosheet, double minlength, bool ignoreholes)
		{
			CommandCommonCutline ccl = new CommandCommonCutline();
			if (!CamAPI.GetMatMac(out ccl.mat, out ccl.mac))
				return;
			ccl.PartDistance = partdistance;
			var sheet = new Region2d();
			var sorter = ccl.GetSorter(sortindex);

			var pdict = new Dictionary<EntityPart, LinkListNode<Entity>>();
			var eparts = new List<EntityPart>();
			foreach(LinkListNode<Entity> n in prts)
			{
				pdict.Add(n.Data as EntityPart, n);
				eparts.Add(n.Data as EntityPart);
			}
			// Parts are sorted before collecting edges, so edge part indices refer to the sorted
			// list.
			eparts = ccl.SortParts(eparts, sorter);
			if (trimtosheet && eparts.Count > 0)
				sheet = ccl.GetSheet(eparts[0].ToRegion());

			var grid = CreateGrid(eparts);
			List<CommonEdge> orgEdges = ccl.CollectEdges(partdistance, eparts, grid, sheet, sorter, ignoreholes);
			List<CommonEdge> cutEdges = new List<CommonEdge>();
			var merged = MergeEdges(orgEdges, false, minlength);
			ccl.CutEdges(eparts, merged, cutEdges, grid, leadlength, piercing, pdict, partdistance);
		}

		private void Partwise(double partdistance, double leadlength, PiercingType piercing, int sortindex, bool trimtosheet, double minlength, bool ignoreholes, bool autoonsep)
		{
			// psorter is static and read later by CutEdges to choose the start corner.
			PointSort sorter = GetSorter(sortindex);
			psorter = sorter;
			
			Region2d sheet = new Region2d();
			Dictionary<EntityPart, LinkListNode<Entity>> pdict = new Dictionary<EntityPart, LinkListNode<Entity>>();
			List<EntityPart> parts = SelectParts(pdict, partdistance);
			if (parts.Count <= 0)
				return;

			ToolConfig config = GetToolSetup(parts);

			if (config == null)
			{
				System.Windows.Forms.MessageBox.Show(Language.smi() + LTF.NotPossible);
				return;
			}

			if (trimtosheet)
				sheet = GetSheet(parts[0].ToRegion());

			// Sorting before the grid and edges are built makes CutEdges, which cuts in pos order,
			// follow the part order.
			parts = SortParts(parts, sorter);

			GeometryGrid2d<Arc2d> grid = CreateGrid(parts);

			List<CommonEdge> orgEdges = CollectEdges(partdistance, parts, grid, sheet, sorter, ignoreholes);
			List<CommonEdge> cutEdges = new List<CommonEdge>();

			var merged = MergeEdges(orgEdges, false, minlength);

			if (autoonsep)
				merged = CutNonCCParts(merged, parts, pdict);

			// cutEdges is passed as the collar list and is empty here.
			CutEdges(parts, merged, cutEdges, grid, leadlength, piercing, pdict, partdistance);
		}

		private List<CommonEdge> CutNonCCParts(List<CommonEdge> merged, List<EntityPart> parts, Dictionary<EntityPart, LinkListNode<Entity>> pdict)
		{
			// Holds every part index that took part in a merge, as recorded in mpart1 and mpart2.
			Dictionary<int, bool> ccEdges = new Dictionary<int, bool>();
			foreach (CommonEdge ce in merged)
			{
				if (ce.merged)
				{
					ccEdges[ce.mpart1] = true;
					ccEdges[ce.mpart2] = true;
				}
			}

			List<EntityPart> cut = new List<EntityPart>();
			for(int i = 0; i<parts.Count; i++)
			{
				// A part with no shared edge is queued for normal contour cutting and all its
				// edges are removed from the list.
				if(ccEdges.ContainsKey(i) == false)
				{
					cut.Add(parts[i]);
					List<CommonEdge> nmerged = new List<CommonEdge>();
					foreach(CommonEdge ce in merged)
					{
						if (ce.part != i)
							nmerged.Add(ce);
					}
					merged = nmerged;
				}
			}

			if(cut.Count > 0)
			{
				List<LinkListNode<Entity>> cutee = new List<LinkListNode<Entity>>();
				foreach (EntityPart ep in cut)
					cutee.Add(pdict[ep]);

				// The contour cut form's settings are loaded and saved before its automatic
				// algorithm runs on the queued nodes, with no dialog shown.
				CommandContourCut cc = new CommandContourCut();
				ContourCutForm ccfo = new ContourCutForm(false);
				ccfo.AutoForm_Load(null, null);
				ccfo.SaveSettings();
				cc.Init();
				cc.PerformAutoAlgorithm(ccfo, cutee, null);
			}
			return merged;
		}

		private Region2d GetSheetCollar(Region2d part)
		{
			// Uses the first EntitySheet in traversal order whose geometry contains the first
			// contour's start point or lies within 1 unit of it, and returns its collar geometry;
			// without such a sheet the result is an empty region.
			Point2d pt = part[0].Start;
			Region2d sheet = null;
			CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> ent)
				{
					if (sheet == null && ent.Data is EntitySheet)
					{
						if ((ent.Data as EntitySheet).Geometry.Contains(pt))
							sheet = new Region2d((ent.Data as EntitySheet).CollarGeometry());
						else if ((ent.Data as EntitySheet).Geometry.Distance(pt) <= 1)
							sheet = new Region2d((ent.Data as EntitySheet).CollarGeometry());
					}
				}
			);
			if (sheet == null)
				sheet = new Region2d();
			return sheet;
		}

		private Region2d GetSheet(Region2d part)
		{
			// Same search as GetSheetCollar, but returns the sheet's own geometry.
			Point2d pt = part[0].Start;
			Region2d sheet = null;
			CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> ent)
				{
					if (sheet == null && ent.Data is EntitySheet)
					{
						if ((ent.Data as EntitySheet).Geometry.Contains(pt))
							sheet = new Region2d((ent.Data as EntitySheet).Geometry);
						else if ((ent.Data as EntitySheet).Geometry.Distance(pt) <= 1)
							sheet = new Region2d((ent.Data as EntitySheet).Geometry);
					}
				}
			);
			if (sheet == null)
				sheet = new Region2d();
			return sheet;
		}

		private void CutEdges(List<EntityPart> parts, List<CommonEdge> edges, List<CommonEdge> collar, GeometryGrid2d<Arc2d> grid, double leadlength, PiercingType piercing, Dictionary<EntityPart, LinkListNode<Entity>> dict, double partdistance)
		{
			// config may be null here, and then the new entity keeps its default tools.
			ToolConfig config = GetToolSetup(parts);

			KDTree2d<Point2d> kd = new KDTree2d<Point2d>();
			int kdidx = 0;

			// Sorting by pos restores collection order, so all edges of one contour form a
			// contiguous run that the static CollectEdges can take off the front.
			edges.Sort(delegate (CommonEdge a, CommonEdge b) { return a.pos.CompareTo(b.pos); });
			collar.Sort(delegate (CommonEdge a, CommonEdge b) { return a.pos.CompareTo(b.pos); });

			Extents2d ex = new Extents2d();
			foreach (CommonEdge ce in edges)
			{
				ex.Append(ce.arc.Extents);
			}
			Extents2d colex = new Extents2d();
			foreach (CommonEdge ce in collar)
				colex.Append(ce.arc.Extents);

			// The start point is a corner of the edges' extents: the zigzag sorter's start corner
			// when one is active, else bottom left.
			Point2d lastpoint = ex.BottomLeft;

			if (psorter is PointSortZigZag)
			{
				PointSortZigZag pszz = psorter as PointSortZigZag;
				if (pszz.startcorner == SheetCorner.UpperLeft)
					lastpoint = ex.TopLeft;
				else if (pszz.startcorner == SheetCorner.UpperRight)
					lastpoint = ex.TopRight;
				else if (pszz.startcorner == SheetCorner.LowerRight)
					lastpoint = ex.BottomRight;
			}

			int oldpart = -1;
			int oldidx = -1;

			// All cuts of every part are gathered in this one void part.
			PartDef newpt = new PartDef();
			newpt.Name = Language.mne();
			newpt.VoidPart = true;
			newpt.OptimizeDiameter = CamAPI.MaxToolDiameter();
			PartInstance npi = new PartInstance(newpt);

			// Cut the common edges
			while (edges.Count > 0)
			{
				// Each pass handles the leading run of edges belonging to one part and contour.
				int part = edges[0].part;
				int idx = edges[0].idx;

				List<CommonEdge> tocut = new List<CommonEdge>();
				List<CommonEdge> toslave = new List<CommonEdge>();

				CollectEdges(edges, part, idx, tocut);
				CollectEdges(collar, part, idx, toslave);

				// kd and kdidx persist across passes so FindLastIdx can relate each contour to the
				// geometry already cut.
				List<PartPoly> slaves = JoinEdges(parts, toslave, lastpoint, kd, ref kdidx);

				if (slaves.Count > 0)
				{
					PerformCut(parts, grid, leadlength, piercing, dict, partdistance, ref lastpoint, ref oldpart, newpt, npi, part, slaves, false);
				}

				// Get the cut edge that is closest to the lastpoint
				List<PartPoly> res = JoinEdges(parts, tocut, lastpoint, kd, ref kdidx);

				// The gap is only applied when a new contour starts and its index is 0; later
				// contours of a part never get one.
				bool gap = false;
				if ((idx != oldidx || part != oldpart))
					gap = UseGap;
				if (idx > 0)
					gap = false;
				PerformCut(parts, grid, leadlength, piercing, dict, partdistance, ref lastpoint, ref oldpart, newpt, npi, part, res, gap);

				// oldpart is updated inside PerformCut, oldidx here.
				oldidx = idx;
			}

			EntityPart ep = new EntityPart(npi, new Matrix2d());
			if (config != null)
				ep.Tools = config;
			ep.Z = 1;

			CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ep);
		}

		void PerformCut(List<EntityPart> parts, GeometryGrid2d<Arc2d> grid, double leadlength, PiercingType piercing, Dictionary<EntityPart, LinkListNode<Entity>> dict, double partdistance,
			ref Point2d lastpoint, ref int oldpart, PartDef pdef, PartInstance pinst, int part, List<PartPoly> polys, bool gap = false)
		{
			// If part changed we need to move the prep cuts to the other partdef
			if (part != oldpart)
			{
				AdoptPreps(parts[part], pdef, pinst, dict[parts[part]]);
				oldpart = part;
				if (pdef.Geometry.Count > 0)
					lastpoint = pdef.Geometry[pdef.Geometry.Count - 1].End;
			}
			for (int k = 0; k < polys.Count; k++)
			{
				// Each chain is copied and cleaned; chains shorter than 0.001 are skipped.
				PartPoly pp = new PartPoly(polys[k], true);
				pp.Clean(0.001);
				if (pp.Length < 0.001)
					continue;
				Region2d reg = new Region2d(parts[part].Part.Part.Original);
				reg.Transform(parts[part].Matrix);
				// Chains farther than half the part distance plus 0.01 from this part's
				// transformed original outline are not cut in this pass. Example: partdistance 4
				// skips chains more than 2.01 away.
				if (Distance2d.RegionPoly(reg, pp.ToPoly(), true) > partdistance * 0.5 + 0.01)
					continue;

				// A lone open chain is turned to start at the end nearer the last point.
				if (polys.Count == 1 && pp.Closed == false && lastpoint.Distance(pp.Start) > lastpoint.Distance(pp.End))
					pp.Reverse();

				Lead lead = new Lead();
				if (pp.Closed == true)
				{
					CutClosed(ref pp, grid, lastpoint, leadlength, piercing, ref lead, partdistance);
				}
				else
				{
					// Open chains get a zero-length air-start lead.
					lead = new Lead(Language.fjn(), 0, 0, 0, 0, 0, 0, 0, PiercingType.AirStart);
				}

				if (pp.Length > 0.001)
				{
					// Open chains whose ends are more than 4 apart are turned to start nearer the
					// last point, and the lead angle is turned by π to match.
					if (pp.Start.Distance(pp.End) > 4 && lastpoint.Distance(pp.Start) > lastpoint.Distance(pp.End))
					{
						lead.InAngle += Math.PI;
						pp.Reverse();
					}

					// The gap trims GapDist off the chain's end. Example: length 50, GapDist 2
					// keeps 0 to 0.96. A chain shorter than GapDist + 0.1 is skipped whole and the
					// gap passes on to the next chain.
					if (gap == true) 
					{
						if (GapDist > pp.Length - 0.1)
							continue;
						double gpar = GapDist / pp.Length;
						pp = pp.SubPoly(0, 1.0 - gpar);
						gap = false;
					}

					// A chain starting within 0.001 of the last point extends the previous
					// geometry with no new lead; otherwise it becomes its own contour cut.
					if (lastpoint.Distance(pp.Start) <= 0.001 && pdef.Geometry.Count > 0)
					{
						pdef.Geometry[pdef.Geometry.Count - 1].Add(pp);
					}
					else
					{
						pdef.Geometry.Add(pp);
						PrepCut nprep = new PrepCut(pdef, CuttingSource.Contour, pdef.Geometry.Count - 1, 0, 1, lead, Compensation.Off, Language.mne());
						pinst.OperationsAdd(nprep);
					}

					lastpoint = pp.End;
				}

			}
		}

		private static void CollectEdges(List<CommonEdge> edges, int part, int idx, List<CommonEdge> tocut)
		{
			// Takes edges from the front only while they match part and idx, so it depends on the
			// list being sorted by pos; removed edges of length D6 or less are dropped rather than
			// returned.
			while (edges.Count > 0)
			{
				if (edges[0].part != part)
					break;
				if (edges[0].idx != idx)
					break;
				if (edges[0].arc.Length > Calc.D6)
					tocut.Add(edges[0]);
				edges.RemoveAt(0);
			}
		}

		private void CutClosed(ref PartPoly pp, GeometryGrid2d<Arc2d>grid, Point2d lastpoint, double leadlength, PiercingType piercing, ref Lead l, double diam)
		{
			// Candidate start points are the start of every edge at least diam/2 long, plus the
			// midpoint of edges longer than diam.
			pp.Clean(0.01);
			Poly2d pt = pp.ToPoly();
			Poly2d inverse = new Poly2d(pt);
			inverse.Reverse();

			List<Point2d> pts = new List<Point2d>();
			int edgeCount = pt.EdgeCount;

			for (int i = 0; i < edgeCount; i++)
			{
				Arc2d arc = pt.Arc(i);
				if (arc.Length < diam * 0.5)
					continue;

				Point2d pa = new Point2d(arc.Start);
				// Corners are tested on the reversed copy at index (edgeCount − i) % edgeCount;
				// with four edges, i = 0 maps to 0 and i = 1 to 3.
				int offsi = (edgeCount - i) % edgeCount;

				if (inverse.IsOuterCorner(offsi, CamAPI.SystemVariables.CornerAngle, true) == true)
					pa.Tag = 1;

				pts.Add(pa);
				if (arc.Length > diam)
					pts.Add(arc.MidPoint);
			}

			// Candidates are tried nearest the last point first.
			pts.Sort(delegate (Point2d a, Point2d b) { return a.Distance(lastpoint).CompareTo(b.Distance(lastpoint)); });

			foreach (Point2d p in pts)
			{
				double par = pt.Param(p);
				bool inner = p.Tag != null;
				List<Poly2d> cols = new List<Poly2d>();

				Poly2d part = new Poly2d();
				Lead.GetSegment(pt, par, out double start_angle);
				// Tagged candidates get a lead straight back along the start tangent with in angle
				// 0; the others get a lead at right angles with in angle −π/2.
				Point2d bpl = p.Polar(inner ? start_angle + Math.PI : start_angle + Math.PI / 2, leadlength);
				part.Add(p);
				part.Add(bpl);
				if (diam * 0.5 - 0.01 < 0.001)
				{
					part.Clear();
					part.Add(p.Polar(p.Angle(bpl), 0.01));
					part.Add(bpl);
					part = part.Swell(0.005);
				}
				else
					part = part.Swell(diam * 0.5 - 0.01);
				cols.Add(part);

				l = new Lead(Language.fjn(), leadlength, 0, inner ? 0 : -Math.PI / 2, 0, 0, 0, 0, piercing);
				// With on-contour piercing the nearest candidate is taken without any collision
				// test.
				if (piercing == PiercingType.OnContour)
				{
					pp = pp.SubPoly(pp.Param(p), 1);
					return;
				}
				double pdiam = CamAPI.DeterminePierceDiameter(mac, mat, l.Piercing);
				// The pierce circle is always at least the tool diameter plus 0.01.
				if (pdiam < diam)
					pdiam = diam + 0.01;
				cols.Add(new Circle2d(bpl, pdiam * 0.5).ToPoly());

				Extents2d ext = new Extents2d();
				foreach (Poly2d po in cols)
					ext.Append(po.Extents);
				List<Arc2d> arcs = grid.Collect(ext);
				if (CheckCollision(cols, arcs))
				{
					pp = pp.SubPoly(pp.Param(p), 1);
					return;
				}
			}

			// With no free position, the nearest candidate is used with a zero-length on-contour
			// lead; with no candidates at all pp keeps its start.
			if (pts.Count > 0)
			{
				pp = pp.SubPoly(pp.Param(pts[0]), 1);
				l = new Lead(Language.fjn(), 0, 0, -Math.PI / 2, 0, 0, 0, 0, PiercingType.OnContour);
				return;
			}

			l = new Lead(Language.fjn(), 0, 0, -Math.PI / 2, 0, 0, 0, 0, PiercingType.OnContour);
		}

		private static bool CheckCollision(List<Poly2d> col, List<Arc2d> arcs)
		{
			// True when no obstacle poly intersects any arc; an empty arc list is always free.
			bool inser = true;
			List<Point2d> ips = new List<Point2d>();
			foreach (Poly2d p in col)
			{
				foreach (Arc2d a in arcs)
				{
					if (Intersect2d.PolyArc(p, a, ips) > 0)
					{
						inser = false;
						break;
					}
				}
				if (inser == false)
					break;
			}
			return inser;
		}

		private Point3d Transform3d(Point3d pt, Matrix2d m)
		{
			// Applies the 2D matrix to x and y and keeps z.
			Point2d p = new Point2d(pt.x, pt.y);
			p.Transform(m);
			return new Point3d(p.x, p.y, pt.z);
		}

		private void AdoptPreps(EntityPart prt, PartDef pdef, PartInstance pinst, LinkListNode<Entity> node)
		{
			// Each operation is moved or copied into pdef with its geometry brought into drawing
			// coordinates by the part matrix, since pdef is placed with an identity matrix.
			bool changed = false;
			// Move the operations
			foreach (PrepBase prep in prt.Part.Operations)
			{
				// Type tests come before the Source tests, so 3D cuts and the slave types never
				// reach the Source branches.
				if (prep is PrepCut3d)
				{
					PrepCut3d pc3d = prep as PrepCut3d;
					pc3d.Leadin.Position = Transform3d(pc3d.Leadin.Position, prt.Matrix);
					pc3d.Leadout.Position = Transform3d(pc3d.Leadout.Position, prt.Matrix);

					for (int i = 0; i < pc3d.points.Count; i++)
						pc3d.points[i].Position = Transform3d(pc3d.points[i].Position, prt.Matrix);

					// The 3D cut object itself is transformed and re-parented, not copied.
					pc3d.Index = -1;
					pc3d.Part = pdef;
					pc3d.InvalidateCache();
					pinst.OperationsAdd(pc3d);
					changed = true;
				}
				else if (prep is PrepCut4)
				{
					continue;
				}
				else if (prep is PrepCut4Slave)
				{
					continue;
				}
				else if (prep is PrepCut3dSlave)
				{
					continue;
				}
				else if (prep.Source == CuttingSource.Contour)
				{
					// Contour geometry is copied and transformed, and the copied operation is
					// pointed at its new index in pdef.
					PartPoly ppol = new PartPoly(prt.Part.Part.Geometry[prep.Index], true);
					ppol.Transform(prt.Matrix);
					pdef.Geometry.Add(ppol);
					PrepBase newprep = prep.Copy();
					if (newprep is PrepPoint)
						(newprep as PrepPoint).Transform(prt.Matrix);
					newprep.Index = pdef.Geometry.Count - 1;
					newprep.Part = pdef;
					newprep.InvalidateCache();
					pinst.OperationsAdd(newprep);
					changed = true;
				}
				else if (prep.Source == CuttingSource.OtherObject)
				{
					PartPoly ppol = new PartPoly(prt.Part.Part.OtherObjects[prep.Index], true);
					ppol.Transform(prt.Matrix);
					pdef.OtherObjects.Add(ppol);
					PrepBase newprep = prep.Copy();
					newprep.Index = pdef.OtherObjects.Count - 1;
					newprep.Part = pdef;
					newprep.InvalidateCache();
					pinst.OperationsAdd(newprep);
					changed = true;
				}
				else if (prep.Source == CuttingSource.None)
				{
					PrepBase newprep = prep.Copy();
					if (newprep is PrepPoint)
						(newprep as PrepPoint).Transform(prt.Matrix);
					if (newprep is PrepRapid)
						(newprep as PrepRapid).Points.Transform(prt.Matrix);
					newprep.Index = -1;
					newprep.Part = pdef;
					newprep.InvalidateCache();
					pinst.OperationsAdd(newprep);
					changed = true;
				}
				else if (prep.Source == CuttingSource.AttachedObject)
				{
					Entity ppol = prt.Part.Part.AttachedObjects[prep.Index].Copy();
					ppol.Transform(prt.Matrix);
					pdef.AttachedObjects.Add(ppol);
					PrepBase newprep = prep.Copy();
					newprep.Index = pdef.AttachedObjects.Count - 1;
					newprep.Part = pdef;
					newprep.InvalidateCache();
					pinst.OperationsAdd(newprep);
					changed = true;
				}
			}
			// The drawing entity is replaced by a copy whose instance has no operations, so moved
			// operations exist only once.
			if (changed == true)
			{
				prt = new EntityPart(prt);
				prt.Part = new PartInstance(prt.Part);
				prt.Part.OperationsClear();
				CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, node, prt);
			}
		}

		private List<PartPoly> JoinEdges(List<EntityPart> parts, List<CommonEdge> edges, Point2d lastpoint, KDTree2d<Point2d> kd, ref int kdidx)
		{
			List<PartPoly> res = new List<PartPoly>();
			if (edges.Count <= 0)
				return res;

			// Edges are chained only end to start (AddEdge), never reversed, so pieces with
			// opposite directions stay separate chains.
			while (edges.Count > 0)
			{
				List<CommonEdge> pl = new List<CommonEdge>();
				pl.Add(edges[0]);
				edges.RemoveAt(0);

				do { } while (AddEdge(pl, edges));

				PartPoly ppl = new PartPoly();
				foreach (CommonEdge ce in pl)
				{
					ppl.Add(ce.arc);
					// Both nodes of each added edge get its quality, so the quality covers the
					// edge even at a chain's last node.
					ppl[ppl.NodeCount - 2].Quality = ce.q;
					ppl[ppl.NodeCount - 1].Quality = ce.q;
					if(ce.merged == false)
					{
						// Chains holding unmerged edges take contour flags from the original
						// contour, the last such edge winning.
						ppl.ContourFlags = parts[ce.part].Part.Part.Geometry[ce.idx].ContourFlags;
					}
				}
				if (ppl.Start.Distance(ppl.End) < 0.01)
					ppl.Closed = true;

				if (ppl.Length > 0.001)
					res.Add(ppl);
			}

			// FindLastIdx picks the chain that should be cut last and records all chains in kd.
			int oi = FindLastIdx(res, kd, ref kdidx);
			// Everything is reversed first, which mirrors the index FindLastIdx returned. That is
			// why start_i is count - oi - 1.
			foreach (PartPoly pl in res)
				pl.Reverse();
			res.Reverse();

			int count = res.Count;
			if (count == 1)
				return res;
			int start_i = (count - oi) - 1;

			// Whichever neighbour of the chosen chain is nearer the last point decides the
			// direction; if the previous chain's end is nearer, everything is turned back and the
			// index mirrored again.
			double dist1 = lastpoint.Distance(res[(start_i + 1) % count].Start);
			double dist2 = lastpoint.Distance(res[Calc.Mod(start_i - 1, count)].End);

			if (dist2 < dist1)
			{
				foreach (PartPoly pl in res)
					pl.Reverse();
				res.Reverse();
				start_i = (count - start_i) - 1;
			}

			// Rotating to start just after start_i puts the chosen chain last. Example: count 3,
			// oi 0 → start_i 2, order res[0], res[1], res[2].
			List<PartPoly> npp = new List<PartPoly>();
			for (int i = 0; i < count; i++)
			{
				npp.Add(res[(start_i + 1 + i) % count]);
			}

			return npp;
		}

		private static int LongestIndex(List<PartPoly> res)
		{
			// Returns the index of the longest poly, the first one on ties; the list must not be
			// empty.
			int smallestidx = 0;
			double smalll = res[0].Length;
			for (int i = 1; i < res.Count; i++)
			{
				double l = res[i].Length;
				if (l > smalll)
				{
					smallestidx = i;
					smalll = l;
				}
			}
			return smallestidx;
		}

		private int FindLastIdx(List<PartPoly> polys, KDTree2d<Point2d> kd, ref int kdidx)
		{
			// For the first contour (empty kd) the longest chain is chosen.
			int fromidx = 0;
			if (kd.Count <= 0)
			{
				fromidx = LongestIndex(polys);
			}
			else if (polys.Count > 1)
			{
				double biggestArea = 0;
				double biggestLength = 0;
				Direction biggestDirection = Direction.CW;
				for (int i = 0; i < polys.Count; i++)
				{
					Poly2d pl = polys[i].ToPoly();
					double length = pl.Length;

					// Each chain gets a fresh kdidx, and Join may only use recorded arcs tagged
					// below it, so arcs used in this attempt are excluded.
					kdidx++;
					bool joined = Join(pl, kd, kdidx);
					double pla = joined ? pl.Area : 0;
					Direction dir = joined ? pl.Direction : Direction.CCW;

					// A chain that closes with positive area and CCW direction wins over all
					// others, the largest area first. Otherwise the longest chain that does not
					// close wins, and only then the largest chain that closes in the other
					// direction.
					if (pla <= 0)
					{
						if (biggestDirection == Direction.CW || (biggestArea <= 0 && length > biggestLength))
						{
							fromidx = i;
							biggestArea = 0;
							biggestLength = length;
							biggestDirection = Direction.CCW;
						}
					}
					else if (dir == Direction.CCW)
					{
						if (biggestDirection == Direction.CW || pla > biggestArea)
						{
							fromidx = i;
							biggestArea = pla;
							biggestLength = length;
							biggestDirection = Direction.CCW;
						}
					}
					else
					{
						if (biggestDirection == Direction.CW && pla > biggestArea)
						{
							fromidx = i;
							biggestArea = pla;
							biggestLength = length;
						}
					}
				}
			}

			// Every chain's arcs are recorded under the latest kdidx, so they are free for all
			// later contours.
			foreach (PartPoly pp in polys)
			{
				for (int i = 0; i < pp.EdgeCount; i++)
				{
					Arc2d arc = pp.Arc(i);
					Point2d p = new Point2d(arc.Start);
					arc.Tag = kdidx;
					p.Tag = arc;
					kd.Insert(p);
				}
			}

			return fromidx;
		}

		private bool Join(Poly2d pl, KDTree2d<Point2d> kd, int kdidx)
		{
			// An already closed poly counts as joined.
			if (pl.Closed == true)
				return true;

			Point2d start = pl.Start;
			Stopwatch sw = new Stopwatch();
			sw.Start();
			while (true)
			{
				// The search gives up after one second and reports failure.
				if (sw.ElapsedMilliseconds > 1000)
					return false;

				Point2d end = pl.End;
				if (start.Distance(end) <= 0.01)
				{
					pl.Closed = true;
					return true;
				}

				List<Point2d> cand = new List<Point2d>();
				// kd holds only arc start points, so recorded arcs are followed in their stored
				// direction.
				kd.GetRange(end.x - 0.01, end.y - 0.01, end.x + 0.01, end.y + 0.01, ref cand);

				List<Arc2d> ok_cand = new List<Arc2d>();
				foreach (Point2d p in cand)
				{
					Arc2d a = (Arc2d)p.Tag;
					if ((int)a.Tag < kdidx && a.Length > 0.01)
						ok_cand.Add(a);
				}

				if (ok_cand.Count <= 0)
					break;
				if (ok_cand.Count == 1)
				{
					pl.Add(ok_cand[0]);
					ok_cand[0].Tag = kdidx;
				}
				else
				{
					// With several candidates the one with the smallest Calc.AngularDifferance
					// from the reversed end tangent is taken; a difference within 1e-6 of 2π
					// counts as 0.
					double reqtan = pl.Arc(pl.EdgeCount - 1).EndTangent + Math.PI;
					Arc2d best = null;
					double besttandi = -1;
					foreach (Arc2d arc in ok_cand)
					{
						double dif = Calc.AngularDifferance(reqtan, arc.StartTangent);
						if (dif > 2 * Math.PI - 1e-6)
							dif = 0;
						if (best == null || dif < besttandi)
						{
							best = arc;
							besttandi = dif;
						}
					}
					if (best == null)
						break;
					pl.Add(best);
					best.Tag = kdidx;
				}
			}
			return false;
		}

		private bool AddEdge(List<CommonEdge> pl, List<CommonEdge> edges)
		{
			// The first remaining edge that starts within 0.01 of the chain end is appended, or
			// failing that one that ends at the chain start is prepended; only one edge is added
			// per call.
			Point2d start = pl[0].arc.Start;
			Point2d end = pl[pl.Count - 1].arc.End;

			double gapdist = 0.01;
			for (int i = 0; i < edges.Count; i++)
			{
				double d = edges[i].arc.Start.Distance(end);
				double d2 = edges[i].arc.End.Distance(start);

				if (d <= gapdist)
				{
					pl.Add(edges[i]);
					edges.RemoveAt(i);
					return true;
				}
				else if (d2 <= gapdist)
				{
					pl.Insert(0, edges[i]);
					edges.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		private List<EntityPart> SortParts(List<EntityPart> parts, PointSort s)
		{
			// No sorter keeps the parts in selection order.
			if (s == null)
				return parts;
			return Sort(parts, s);
		}

		/// <summary>
		/// Set by Partwise and read by CutEdges for its start corner.
		/// </summary>
		static PointSort psorter;
		private PointSort GetSorter(int sortidx)
		{
			PointSort sorter = null;
			// Index 0 sorts by closest, 1 zigzag, 2 and 3 side sorting with and without its first
			// flag, 4 spread; any other index gives null.
			if (sortidx == 0)
			{
				sorter = new PointSortClosest();
			}
			else if (sortidx == 1)
			{
				// Zigzag settings come from the user config keyed by machine name and are written
				// back, so defaults are stored on first use.
				using (UserConfig uc = new UserConfig(Language.hcs() + mac.Name, false, false))
				{
					ZigZagForm zzf = new ZigZagForm();
					zzf.ZigZag = uc.Bool(Language.hct(), true);
					zzf.RegGrid = uc.Bool(Language.hcw(), false);
					zzf.Horizontal = uc.Bool(Language.hcu(), true);
					zzf.StartCorner = (SheetCorner)uc.Int(Language.hcv(), 0);
					zzf.RegAcc = uc.Real(Language.hcx(), 3);
					uc[Language.hct()] = zzf.ZigZag;
					uc[Language.hcu()] = zzf.Horizontal;
					uc[Language.hcv()] = zzf.StartCorner;
					uc[Language.hcw()] = zzf.RegGrid;
					uc[Language.hcx()] = zzf.RegAcc;
					sorter = new PointSortZigZag(zzf.ZigZag, zzf.Horizontal, zzf.StartCorner, zzf.RegGrid, zzf.RegAcc);
				}
			}
			else if (sortidx == 2)
			{
				sorter = new PointSortSide(true, 3.0);
			}
			else if (sortidx == 3)
			{
				sorter = new PointSortSide(false, 3.0);
			}
			else if(sortidx == 4)
			{
				sorter = new PointSortSpread();
			}
			return sorter;
		}

		private List<EntityPart> Sort(List<EntityPart> parts, PointSort sorter)
		{
			Dictionary<Poly2d, int> dic = new Dictionary<Poly2d, int>();

			List<LevInfo> lis = new List<LevInfo>();
			Extents2d ext = new Extents2d();
			for (int p = 0; p < parts.Count; p++)
			{
				// Each part is placed by the first poly of its region, tagged with its centroid;
				// the dictionary maps that poly back to the part index.
				Poly2d pl = parts[p].ToRegion()[0];
				pl.Tag = pl.Centroid;
				dic[pl] = p;
				LevInfo li = new LevInfo(pl, p);
				li.tools = 0;
				lis.Add(li);
				ext.Append(pl.Extents);
			}
			LevSort.SortLevels(lis);

			List<Poly2d> polys = new List<Poly2d>();
			// LevSort.Recursive fills polys in cutting order starting from the bottom-left of all
			// parts.
			LevSort.Recursive(lis, -1, sorter, ext.BottomLeft, null, polys);

			List<EntityPart> res = new List<EntityPart>();

			Point2d last = new Point2d(0, 0);
			foreach (Poly2d pl in polys)
			{
				Point2d place = pl.Tag as Point2d;
				Line2d path = new Line2d(last, place);

				last = place;
				res.Add(parts[dic[pl]]);
			}

			return res;
		}

		/// <summary>
		/// Merges the two Common Edges if it is possible. Turns out that this only returns edges if they are linear and have the same direction
		/// </summary>
		/// <returns></returns>
		private static List<CommonEdge> MergeEdges(List<CommonEdge> edges, bool cconly, double minlength = 0)
		{
			// pos records each edge's input order before the list is reshuffled.
			for (int i = 0; i < edges.Count; i++)
				edges[i].pos = i;

			List<CommonEdge> res = new List<CommonEdge>();
			// The first edge is tried against every later one. A hit removes both and appends the
			// resulting pieces to the end so they can merge again; an edge without a partner moves
			// to the result. The work grows with the square of the edge count.
			while (edges.Count > 0)
			{
				// Escape stops the loop and edges not yet processed are dropped.
				if (CoreAPI.IsEscapeDown())
					break;
				bool foundmerge = false;
				for (int i = 1; i < edges.Count; i++)
				{
					int oldpart1 = edges[0].part;
					int oldpart2 = edges[i].part;
					List<CommonEdge> merg = MergeTwoEdges(edges[0], edges[i], minlength);
					if (merg.Count > 0)
					{
						edges.RemoveAt(i);
						edges.RemoveAt(0);
						for (int j = 0; j < merg.Count; j++)
						{
							if(merg[j].merged == true)
							{
								merg[j].mpart1 = oldpart1;
								merg[j].mpart2 = oldpart2;
							}
							if (merg[j].merged && cconly)
								CadAPI.AddArc(merg[j].arc, CadColor.Green);
							// Pieces of 0.05 or shorter are discarded.
							if (merg[j].arc.Length > 0.05)
								edges.Add(merg[j]);
						}
						foundmerge = true;
						break;
					}
				}
				if (foundmerge == false)
				{
					res.Add(edges[0]);
					edges.RemoveAt(0);
				}
			}
			return res;
		}

		/// <summary>
		/// Merges two edges together if they are connected, lying on top of each other and have the exact same direction.
		/// The edges result in edges
		/// </summary>
		/// <param name="e1"></param>
		/// <param name="e2"></param>
		/// <returns></returns>
		private static List<CommonEdge> MergeTwoEdges(CommonEdge e1, CommonEdge e2, double minlength)
		{
			// Only two linear edges of nonzero length are merged, and only when both of e2's ends
			// lie within 0.05 of e1's infinite line.
			List<CommonEdge> res = new List<CommonEdge>();
			if (!e1.arc.Linear || !e2.arc.Linear)
				return res;

			Line2d l1 = new Line2d(e1.arc.Start, e1.arc.End);
			Line2d l2 = new Line2d(e2.arc.Start, e2.arc.End);
			if (l1.Length <= Calc.D6 || l2.Length <= Calc.D6)
				return res;

			double lineDistanceTol = 0.05;

			double d1 = l1.DistanceInfinite(l2.Start);
			double d2 = l1.DistanceInfinite(l2.End);

			if (d1 > lineDistanceTol || d2 > lineDistanceTol)
				return res;

			// e2's ends are expressed as parameters along e1, with 0 at e1's start and 1 at its
			// end; values equal to 0 or 1 within Calc.Equals are snapped exactly.
			double par1 = l1.Param(l2.Start);
			double par2 = l1.Param(l2.End);
			if (Calc.Equals(par1, 0))
				par1 = 0.0;
			if (Calc.Equals(par1, 1))
				par1 = 1.0;
			if (Calc.Equals(par2, 0))
				par2 = 0.0;
			if (Calc.Equals(par2, 1))
				par2 = 1.0;

			bool reversed = false;
			// An e2 running against e1 is reversed so both run the same way, and the pieces cut
			// from it are turned back later.
			if (par2 < par1)
			{
				l2.Reverse();
				Calc.Swap(ref par1, ref par2);
				reversed = true;
			}

			// Edges that only touch or lie side by side on the line do not merge.
			if (par1 <= 0 && par2 <= 0)
				return res;
			if (par1 >= 1 && par2 >= 1)
				return res;

			// Example: e1 (0,0)→(10,0), e2 (12,0)→(4,0) gives par 0.4 and 1.2 after the swap. The
			// second case applies: (0,0)→(4,0) stays with e1, (4,0)→(10,0) is merged, and
			// (10,0)→(12,0) goes to e2 reversed back to (12,0)→(10,0).
			if (par1 < 0 && par2 <= 1)
			{
				Arc2d startArc = new Arc2d(l2.Start, l1.Start, 0);
				Arc2d centerArc = new Arc2d(l1.Start, l2.End, 0);
				Arc2d endArc = new Arc2d(l2.End, l1.End, 0);
				// An overlap shorter than minlength cancels the merge and both edges stay as they
				// are.
				if (centerArc.Length < minlength)
					return res;
				AddEdge(startArc, e2, res, reversed);
				AddEdge(centerArc, e1, e2, res, reversed);
				if (par2 != 1)
					AddEdge(endArc, e1, res, false);
				return res;
			}
			else if (par1 >= 0 && par2 > 1)
			{
				Arc2d startArc = new Arc2d(l1.Start, l2.Start, 0);
				Arc2d centerArc = new Arc2d(l2.Start, l1.End, 0);
				Arc2d endArc = new Arc2d(l1.End, l2.End, 0);
				if (centerArc.Length < minlength)
					return res;
				if (par1 != 0)
					AddEdge(startArc, e1, res, false);
				AddEdge(centerArc, e1, e2, res, reversed);
				AddEdge(endArc, e2, res, reversed);
				return res;
			}
			else if (par1 >= 0 && par2 <= 1)
			{
				Arc2d startArc = new Arc2d(l1.Start, l2.Start, 0);
				Arc2d centerArc = new Arc2d(l2.Start, l2.End, 0);
				Arc2d endArc = new Arc2d(l2.End, l1.End, 0);
				if (centerArc.Length < minlength)
					return res;
				if (par1 != 0)
					AddEdge(startArc, e1, res, false);
				AddEdge(centerArc, e1, e2, res, reversed);
				if (par2 != 1)
					AddEdge(endArc, e1, res, false);
				return res;
			}
			else if (par1 <= 0 && par2 >= 1)
			{
				Arc2d startArc = new Arc2d(l2.Start, l1.Start, 0);
				Arc2d centerArc = new Arc2d(l1.Start, l1.End, 0);
				Arc2d endArc = new Arc2d(l1.End, l2.End, 0);
				if (centerArc.Length < minlength)
					return res;
				if (par1 != 0)
					AddEdge(startArc, e2, res, reversed);
				AddEdge(centerArc, e1, e2, res, reversed);
				if (par2 != 1)
					AddEdge(endArc, e2, res, reversed);
				return res;
			}
			return res;

		}

		private static void AddEdge(Arc2d a, CommonEdge e1, CommonEdge e2, List<CommonEdge> res, bool reversed)
		{
			// The merged piece gets the higher of the two qualities and the part, idx and pos of
			// the edge with the smaller pos; when taken from a reversed e2 it is turned back to
			// e2's direction.
			if (a.Length <= Calc.D6)
				return;
			Quality qual = e1.q;
			if (e2.q > e1.q)
				qual = e2.q;
			if (e1.pos < e2.pos)
			{
				CommonEdge ce = new CommonEdge(a, qual, e1.part, e1.idx);
				ce.pos = e1.pos;
				ce.merged = true;
				res.Add(ce);
				return;
			}
			if (reversed)
				a.Reverse();
			CommonEdge ce2 = new CommonEdge(a, qual, e2.part, e2.idx);
			ce2.pos = e2.pos;
			ce2.merged = true;
			res.Add(ce2);
		}

		private static void AddEdge(Arc2d a, CommonEdge e, List<CommonEdge> res, bool reversed)
		{
			// A leftover piece keeps its edge's quality, pos and merged flag, so a piece cut from
			// an earlier overlap stays merged.
			if (a.Length <= Calc.D6)
				return;
			if(reversed)
				a.Reverse();
			CommonEdge ce = new CommonEdge(a, e.q, e.part, e.idx);
			ce.merged = e.merged;

			ce.pos = e.pos;
			res.Add(ce);
		}

		private List<CommonEdge> CollectEdges(double partdistance, List<EntityPart> parts, GeometryGrid2d<Arc2d> grid, Region2d sheet, PointSort s, bool ignoreholes)
		{
			List<CommonEdge> orgEdges = new List<CommonEdge>();
			for (int i = 0; i < parts.Count; i++)
			{
				// Contours are visited in hole order from the sorter.
				List<int> idxs = SortHoles(parts[i].Part.Part.Geometry, s);

				foreach (int j in idxs)
				{
					// Contours that already have a contour operation are left out.
					if (HasOperation(parts[i], j))
						continue;
					PartPoly pp = new PartPoly(parts[i].Part.Part.Geometry[j], true);
					// With ignoreholes, clockwise contours are skipped.
					if (ignoreholes == true && pp.ToPoly().Direction == Direction.CW)
						continue;
					// Geometry is moved into drawing coordinates before offsetting.
					pp.Transform(parts[i].Matrix);
					pp.Clean(0.001);
					Offset(pp, partdistance * 0.5, grid, i, j, orgEdges);
				}
			}
			if (sheet != null && sheet.Count > 0)
			{
				List<CommonEdge> clipped = new List<CommonEdge>();
				return ClipToSheet(orgEdges, sheet, clipped);
			}
			else
				foreach (CommonEdge e in orgEdges)
					e.arc.Tag = null;
			return orgEdges;
		}

		/// <summary>
		/// Clips the edges to the sheet, edges lying outside of the sheet are added to clipped
		/// </summary>
		/// <param name="edges"></param>
		/// <param name="sheet"></param>
		/// <returns></returns>
		private List<CommonEdge> ClipToSheet(List<CommonEdge> edges, Region2d sheet, List<CommonEdge> clipped)
		{
			List<CommonEdge> res = new List<CommonEdge>();
			foreach (CommonEdge ce in edges)
			{
				// With zero part distance the offsets lie on the part outlines, and edges whose
				// start, middle and end are all within 1e-6 of the sheet are set aside.
				if (PartDistance <= 1e-6)
				{
					Point2d start = ce.arc.Start;
					Point2d mid = ce.arc.MidPoint;
					Point2d end = ce.arc.End;
					if (sheet.Distance(start) <= 1e-6 && sheet.Distance(mid) <= 1e-6 && sheet.Distance(end) <= 1e-6)
					{
						clipped.Add(ce);
						continue;
					}
					res.Add(ce);
					continue;
				}
				List<Point2d> pts = new List<Point2d>();
				Intersect2d.RegionArc(sheet, ce.arc, pts);
				// An edge that does not cross the sheet boundary is kept when its midpoint is
				// inside the sheet or on it, and set aside otherwise; an edge that crosses is kept
				// whole.
				if (pts.Count <= 0)
				{
					if (sheet.Contains(ce.arc.MidPoint) == true || sheet.Distance(ce.arc.MidPoint) < Calc.D6)
						res.Add(ce);
					else
						clipped.Add(ce);
				}
				else
				{
					res.Add(ce);
				}
			}
			return res;
		}

		/// <summary>
		/// Sorts the holes according to the users preference or if no sorter is found by their index
		/// </summary>
		/// <param name="parts"></param>
		/// <param name="sorter"></param>
		/// <returns></returns>
		private List<int> SortHoles(List<PartPoly> parts, PointSort sorter)
		{
			List<int> res = new List<int>();

			// Without a sorter holes come in reverse index order.
			if (sorter == null)
			{
				for (int i = parts.Count - 1; i >= 0; i--)
					res.Add(i);
				return res;
			}

			Dictionary<Poly2d, int> dic = new Dictionary<Poly2d, int>();

			List<LevInfo> lis = new List<LevInfo>();
			Extents2d ext = new Extents2d();
			for (int p = 0; p < parts.Count; p++)
			{
				Poly2d pl = parts[p].ToPoly();
				dic[pl] = p;
				LevInfo li = new LevInfo(pl, p);
				lis.Add(li);
				ext.Append(pl.Extents);
			}
			LevSort.SortLevels(lis);

			List<Poly2d> polys = new List<Poly2d>();
			// With a sorter the contours are level-sorted and ordered by LevSort.Recursive, mapped
			// back to indices through the dictionary.
			LevSort.Recursive(lis, -1, sorter, ext.BottomLeft, null, polys);

			List<EntityPart> p3s = new List<EntityPart>();
			foreach (Poly2d pl in polys)
			{
				res.Add(dic[pl]);
			}

			return res;
		}

		private bool HasOperation(EntityPart part, int idx)
		{
			// True when an operation already cuts this contour index as a contour.
			foreach (PrepBase b in part.Part.Operations)
			{
				if (b.Source == CuttingSource.Contour && b.Index == idx)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Tolerance should be much smaller than partdistance so the offsets cannot cross the whole part
		/// </summary>
		/// <param name="pl"></param>
		/// <param name="dist"></param>
		/// <returns></returns>
		private static void Offset(PartPoly pl, double dist, GeometryGrid2d<Arc2d> grid, int part, int idx, List<CommonEdge> result)
		{
			// Create the arclist for ease of use
			List<CommonEdge> ach = new List<CommonEdge>();
			// The polygon is treated as closed: each edge is offset by dist and joined to the
			// previous offset, and the last step wraps back to the first offset. It needs at least
			// one edge.
			for (int i = 0; i < pl.EdgeCount; i++)
				ach.Add(new CommonEdge(pl.Arc(i), pl[i].Quality, part, idx));

			List<CommonEdge> arcl = ach;

			int pi = 0;
			CommonEdge a = arcl[0];
			// prevo is the offset of the previous edge; a is its source edge, whose quality goes
			// on every piece emitted for prevo.
			Arc2d prevo = arcl[pi++].arc.Offset2(dist);

			List<CommonEdge> oarcs = new List<CommonEdge>();
			Point2d pt1 = null;
			Point2d pt2 = null;

			bool last_iter = false;
			// Iterate over all Arcs
			while (last_iter == false)
			{
				CommonEdge curp = null;
				Arc2d curo = new Arc2d();
				if (pi < arcl.Count)
				{
					curp = arcl[pi++];
				}
				else
				{
					// The last step pairs the last offset with the first emitted one so the
					// closing corner is joined too.
					curp = arcl[0];
					curo = oarcs[0].arc;
					last_iter = true;
				}

				if (!last_iter)
				{
					curo = curp.arc.Offset2(dist);
				}

				// If it still is tangent simply move the endpoint of the prev arc to
				// the startpoint of the current one keeeping the tangency there
				if (prevo.End.Distance(curo.Start) <= 0.0001)
				{
					prevo.End = new Point2d(curo.Start);
					oarcs.Add(new CommonEdge(prevo, a.q, part, idx));
				}
				else
				{
					// find the intersections of the two arcs
					List<Point2d> p = Intersect2d.ArcArc(prevo, curo);
					// If there is no intersection we might have a kink
					if (p.Count <= 0 && curo.Distance(prevo.Start) < 0.0001)
						p.Add(prevo.Start);

					// A single intersection trims both offsets to it, unless it lies at curo's
					// end; in the last step the first emitted offset's start is moved too.
					if (p.Count == 1 && curo.End.Distance(p[0]) > Calc.D6)
					{
						prevo.End = new Point2d(p[0]);
						curo.Start = new Point2d(p[0]);
						if (last_iter)
							oarcs[0].arc.Start = new PolyPoint2d(curo.Start.x, curo.Start.y, curo.Bulge);
						oarcs.Add(new CommonEdge(prevo, a.q, part, idx));
					}
					else if (p.Count > 1)
					{
						// Select the point that is closer along the arc
						double pa = curo.Param(p[0]);
						double pb = curo.Param(p[1]);
						Point2d cpt = p[0];
						if (pb < pa)
							cpt = p[1];

						prevo.End = new Point2d(cpt);
						curo.Start = new Point2d(cpt);
						if (last_iter)
							oarcs[0].arc.Start = new PolyPoint2d(curo.Start.x, curo.Start.y, curo.Bulge);
						oarcs.Add(new CommonEdge(prevo, a.q, part, idx));
					}
					else
					{
						PolyPoint2d ppt2 = new PolyPoint2d(curp.arc.Start, curp.arc.Bulge);
						bool fillet = true;
						// Without an intersection the offsets are extended up to dist×5 to a sharp
						// corner, but only if CheckCollision finds no contour arc in the way.
						if (Poly2d.CalcOffsetExtendPoint(prevo, curo, ref pt1, ref pt2, dist * 5, ppt2, false, 0.0001))
						{
							Arc2d col;
							if (CheckCollision(dist - 0.001, grid, prevo, curo, pt1, pt2, out col))
							{
								prevo.SetEnd(pt1);
								curo.SetStart(pt2);
								oarcs.Add(new CommonEdge(prevo, a.q, part, idx));
								fillet = false;
							}
							else if (col.Linear)
							{
								Arc2d arc = col.Offset2(dist);

								Arc2d l1 = new Arc2d(prevo);
								Arc2d l2 = new Arc2d(curo);

								l1.SetEnd(pt1);
								l1.SetStart(prevo.End);
								l2.SetStart(pt2);
								l2.SetEnd(curo.Start);
								var ps1 = Intersect2d.ArcArc(arc, l1);
								var ps2 = Intersect2d.ArcArc(arc, l2);
								if (ps1.Count == 1 && ps2.Count == 1)
								{
									prevo.SetEnd(ps1[0]);
									curo.SetStart(ps2[0]);
									oarcs.Add(new CommonEdge(prevo, a.q, part, idx));
									oarcs.Add(new CommonEdge(new Arc2d(ps1[0], ps2[0], 0), a.q, part, idx));
									fillet = false;
								}
							}
						}
						if (fillet)
						{
							// Otherwise the corner is rounded by an arc around the original vertex
							// between the two offset ends; a sweep over π is replaced by its
							// complement.
							Arc2d cse = Arc2d.CreateCSE(curp.arc.Start, prevo.End, curo.Start, dist > 0 ? Direction.CCW : Direction.CW);
							if (cse.SweepAngle > Math.PI + 1e-6)
								cse = cse.Complement();
							oarcs.Add(new CommonEdge(prevo, a.q, part, idx));
							oarcs.Add(new CommonEdge(cse, a.q, part, idx));
						}
					}
				}

				prevo = curo;
				a = curp;
				if (last_iter)
					break;
			}

			result.AddRange(oarcs);
		}

		static bool CheckCollision(double dist, GeometryGrid2d<Arc2d> grid, Arc2d prevo, Arc2d curo, Point2d p1, Point2d p2, out Arc2d arc)
		{
			arc = null;

			// The pieces from the offset ends out to the extension points are offset again by
			// almost dist. The first and last 10% are trimmed, an arc closes the corner around p1,
			// and any grid arc crossing these marks the corner as blocked.
			Arc2d midArc = new Arc2d(prevo);
			Arc2d endArc = new Arc2d(curo);
			midArc.SetEnd(p1);
			midArc.SetStart(prevo.End);
			endArc.SetStart(p2);
			endArc.SetEnd(curo.Start);
			midArc = midArc.Offset2(dist);
			endArc = endArc.Offset2(dist);
			midArc.Start = midArc.Eval(0.1);
			endArc.End = endArc.Eval(0.9);
			var betweenArc = Arc2d.CreateCSE(p1, midArc.End, endArc.Start, Direction.CCW);
			Extents2d ext = midArc.Extents;
			ext.Append(endArc.Extents);
			ext.Append(betweenArc.Extents);
			List<Arc2d> coll = grid.Collect(ext);
			bool empty = true;
			foreach (Arc2d ar in coll)
			{
				if (Intersect2d.ArcArc(ar, midArc).Count > 0 || Intersect2d.ArcArc(ar, endArc).Count > 0 || Intersect2d.ArcArc(ar, betweenArc).Count > 0)
				{
					empty = false;
					arc = ar;
					break;
				}
			}
			return empty;
		}

		private static GeometryGrid2d<Arc2d> CreateGrid(List<Region2d> parts)
		{
			// Contours are cleaned in place at 0.001 before being added, so the input regions
			// change.
			List<Poly2d> polys = new List<Poly2d>();
			Extents2d ext = new Extents2d();
			foreach (Region2d reg in parts)
			{
				foreach (Poly2d pl in reg)
				{
					pl.Clean(0.001);
					polys.Add(pl);
					ext.Append(pl.Extents);
				}
			}

			// Every contour edge is placed in a 50 by 50 grid over their combined extents.
			GeometryGrid2d<Arc2d> grid = new GeometryGrid2d<Arc2d>(ext, 50, 50);
			foreach (Poly2d pl in polys)
			{
				for (int i = 0; i < pl.EdgeCount; i++)
				{
					grid.Add(pl.Arc(i));
				}
			}
			return grid;
		}

		private static GeometryGrid2d<Arc2d> CreateGrid(List<EntityPart> parts)
		{
			List<Poly2d> polys = new List<Poly2d>();
			Extents2d ext = new Extents2d();
			foreach (EntityPart part in parts)
			{
				// Part contours are copied and moved into drawing coordinates before being added.
				foreach (PartPoly pl2 in part.Part.Part.Geometry)
				{
					Poly2d pl = pl2.ToPoly();
					pl.Transform(part.Matrix);
					pl.Clean(0.001);
					polys.Add(pl);
					ext.Append(pl.Extents);
				}
			}

			GeometryGrid2d<Arc2d> grid = new GeometryGrid2d<Arc2d>(ext, 50, 50);
			foreach (Poly2d pl in polys)
			{
				for (int i = 0; i < pl.EdgeCount; i++)
				{
					grid.Add(pl.Arc(i));
				}
			}
			return grid;
		}

		private List<EntityPart> SelectParts(Dictionary<EntityPart, LinkListNode<Entity>> dict, double partdistance)
		{
			List<EntityPart> parts = new List<EntityPart>();
			InputSelect parti = new InputSelect(LTF.SelectParts, null, InputSelectStyle.UseExisting);
			// Void parts and parts without geometry cannot be selected.
			parti.Filter += new EntityFilterDelegate(delegate (Entity e) 
			{
				if (e is EntityPart)
				{
					if ((e as EntityPart).Part.Part.VoidPart == true)
						return false;
					if ((e as EntityPart).Part.Part.Geometry.Count <= 0)
						return false;
					return true;
				}
				return false;
			});
			if (parti.Activate() != InputResult.OK)
				return parts;
			foreach (LinkListNode<Entity> node in parti.SelectedEntites)
			{
				dict.Add(node.Data as EntityPart, node);
				parts.Add(node.Data as EntityPart);
			}

			// Parts closer than partdistance − 0.01 only cause a warning; the selection is still
			// returned.
			if (PartTooClose(parts, partdistance - 0.01))
			{
				System.Windows.Forms.MessageBox.Show(LTF.PartsTooClose);
			}

			return parts;
		}

		private bool PartTooClose(List<EntityPart> parts, double dist)
		{
			List<Region2d> regs = new List<Region2d>();
			foreach (EntityPart pl in parts)
			{
				regs.Add(pl.ToRegion());
			}

			// With breakwhenshorter the search stops at the first pair found under dist.
			Line2d l = ClosestRegions(regs, dist, true);
			if (l == null)
				return false;
			if (l.Length >= dist)
				return false;
			return true;
		}

		static public Line2d ClosestRegions(List<Region2d> regs, double maxdist, bool breakwhenshorter = false)
		{
			// All contours are flattened with their nesting levels so that only pairs where a part
			// edge can face another part edge are measured.
			List<Poly2d> polys = new List<Poly2d>();
			List<LevInfo> lis = new List<LevInfo>();
			foreach (Region2d reg in regs)
			{
				foreach (Poly2d pol in reg)
				{
					lis.Add(new LevInfo(pol, polys.Count));
					polys.Add(pol);
				}
			}
			LevSort.SortLevels(lis);
			foreach (LevInfo li in lis)
			{
				polys[li.Index].Tag = li;
			}

			List<GeometryGridArc2d> grids = new List<GeometryGridArc2d>();
			foreach (Poly2d pl in polys)
			{
				grids.Add(new GeometryGridArc2d(pl, 20, 20));
			}
			Line2d minline = null;
			for (int i = 0; i < polys.Count; i++)
			{
				Poly2d p1 = polys[i];
				LevInfo li1 = (LevInfo)p1.Tag;
				Extents2d e1 = p1.Extents;
				e1.Offset(maxdist + 1e-6);
				for (int j = i + 1; j < polys.Count; j++)
				{
					Poly2d p2 = polys[j];
					LevInfo li2 = (LevInfo)p2.Tag;

					bool comp = false;
					// Compared pairs are two even-level contours with the same parent (parts side
					// by side), or an even-level contour and its direct parent (a part inside a
					// hole).
					if (li1.Level == li2.Level && li1.Parent == li2.Parent && li1.Level % 2 == 0)
					{
						comp = true;
					}
					else if (li1.Parent == li2.Index && li1.Level % 2 == 0)
					{
						comp = true;
					}
					else if (li2.Parent == li1.Index && li2.Level % 2 == 0)
					{
						comp = true;
					}
					if (!comp)
						continue;

					Extents2d e2 = p2.Extents;
					e2.Offset(maxdist + 1e-6);

					Extents2d overlap = e1.GetOverlap(e2);

					// Only arcs in the overlap of both extents, grown by maxdist, are tested; each
					// arc's Tag holds its extents for a quick prune.
					List<Arc2d> bin1 = grids[i].Collect(overlap, true);
					List<Arc2d> bin2 = grids[j].Collect(overlap, true);

					foreach (Arc2d arc1 in bin1)
					{
						foreach (Arc2d arc2 in bin2)
						{
							Extents2d ea1 = arc1.Tag as Extents2d;
							Extents2d ea2 = arc2.Tag as Extents2d;

							double d = Distance2d.ExtentsExtents(ea1, ea2);
							if (d > maxdist)
								continue;

							Line2d l = ClosestPoints2d.ArcArc(arc1, arc2, false);
							double dist = l.Length;
							if (dist < maxdist)
							{
								// maxdist shrinks to every shorter distance found, so later pairs
								// are pruned harder; null means no pair is closer than the
								// original maxdist.
								maxdist = dist;
								minline = l;
								if (breakwhenshorter)
									return minline;
							}
						}
					}
				}
			}
			return minline;
		}
	}
}
