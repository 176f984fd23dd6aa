/*
 * Inserts and removes micro-joints and speedups on the cutting operations of parts in the current
 * drawing. Execute loops on a dialog. An insert either lets the user click points on cut paths
 * (PerformBridge, through InputBridge) or spaces joints evenly on the clockwise cuts of selected
 * parts (MultiBridge). A removal (Remove, Merge) draws yellow temporary lines over existing gaps
 * and joins the cuts on each side of the picked ones. Both paths share the preps, polys, dict and
 * parts collections: InsertPart fills them with trimmed world-space polys, and SplitPrep swaps a
 * split cut's entries for those of its two pieces.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using ad;

namespace Cam2d2
{
	class CommandMicrojoints : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.MicroJoints;
			unique_id = CommandMicrojoints_GetCommandInfo_1();
		}

		Machine2 mac;
		Material2 mat;
		bool escPressed;
		/// <summary>
		/// Nodes already swapped for a copied part during this run, so ReplacePart and SplitPrep
		/// copy each part at most once; it is reset at the start of Execute.
		/// </summary>
		Set<LinkListNode<Entity>> replaced = new Set<LinkListNode<Entity>>();
		/// <summary>
		/// Temporary yellow gap lines drawn by Remove, each mapped in dictspeedup to its part node
		/// and to the cut that starts after the gap.
		/// </summary>
		List<LinkListNode<Entity>> speedups;
		Dictionary<LinkListNode<Entity>, Pair<LinkListNode<Entity>, PrepCut>> dictspeedup;

		public void Execute()
		{
			if (!CoreAPI.CheckLicense(CommandMicrojoints_Execute_1()))
				return;

			if (!CamAPI.GetMatMac(out mat, out mac))
				return;

			replaced = new Set<LinkListNode<Entity>>();

			MicroJointForm form = new MicroJointForm();

			escPressed = false; 
			while (!escPressed)
			{
				if (form.ShowDialog() != DialogResult.OK)
					return;

				// After the first showing, the dialog keeps its last location instead of being
				// placed again.
				form.StartPosition = FormStartPosition.Manual;

				if (form.insert)
				{
					Lead l;
					l = form.leadMicrojoint.SelectedLead;
					// A speedup is a blank lead with a negative overcut of the chosen width, so
					// SplitPrep leaves an uncut gap of that width; a microjoint uses the lead
					// picked in the dialog.
					if (form.Speedup)
					{
						l = new Lead(CommandMicrojoints_Execute_2(), 0, 0, 0, 0, 0, 0, 0, PiercingType.OnContour);
						l.Type = LeadType.Speedup;
						l.Overcut = -form.SpeedupWidth;
					}
					else { l.Type = LeadType.Microjoint; }

					if (form.multiinsert)
					{
						MultiBridge(l, form.HasStop, form.MultiDist, form.MultiMaxQty);
					}
					else
					{
						PerformBridge(l, form.HasStop);
						CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					}
				}
				else
				{
					// Repeats removal rounds until one merges nothing or is cancelled.
					while (Remove()) { }
				}
			}
		}

		/// <summary>
		/// State shared by InsertPart, SplitPrep and both bridge methods: each candidate poly
		/// (world space, trimmed by ExtractPoly) maps to its cut and to its part node.
		/// </summary>
		List<PrepCut> preps = new List<PrepCut>();
		List<Poly2d> polys = new List<Poly2d>();
		Dictionary<Poly2d, PrepCut> dict = new Dictionary<Poly2d, PrepCut>();
		Dictionary<Poly2d, LinkListNode<Entity>> parts = new Dictionary<Poly2d, LinkListNode<Entity>>();


		private void MultiBridge(Lead l, bool stop, double dist, int maxqty)
		{
			// Fresh collections for this insertion; only parts from the user's selection are
			// gathered.
			preps = new List<PrepCut>();
			polys = new List<Poly2d>();
			dict = new Dictionary<Poly2d, PrepCut>();
			parts = new Dictionary<Poly2d, LinkListNode<Entity>>();
			double oc = l.Overcut;
			foreach (LinkListNode<Entity> n in CamAPI.SelectParts())
				InsertPart(oc, n);

			if (dict.Count <= 0)
				return;

			// Joints go only on cuts whose own path runs clockwise.
			List<Poly2d> exteriorPolys = new List<Poly2d>();
			foreach (Poly2d poly in polys)
				if (dict[poly].GetPoly().Direction == Direction.Clockwise)
					exteriorPolys.Add(poly);

			foreach (Poly2d poly in exteriorPolys)
			{
				// The joint count is the path length over the spacing, clamped to 1..maxqty.
				// Length 500 and spacing 120 give 4.17, rounded to 4, and cut to 3 if maxqty is 3.
				// The targets are evenly spaced fractions: 0.25, 0.5 and 0.75 for 3 joints.
				int qty = (int)Math.Round(poly.Length / dist);
				if (qty <= 0) qty = 1;
				if (qty > maxqty) qty = maxqty;
				List<double> doubles = new List<double>();
				for (int i = 0; i < qty; i++)
					doubles.Add((i + 1.0) * (1.0 / (qty + 1.0)));

				Poly2d currentpoly;
				currentpoly = poly;
				for (int i = 0; i < doubles.Count; i++)
				{
					double d = doubles[i];
					// Later targets are rescaled to the remaining piece: for 3 joints the second
					// uses 0.25 / (1 - 0.25) = 1/3 and the third 0.25 / 0.5 = 0.5.
					if (i > 0)
						d = (1.0 / (qty + 1.0)) / (1 - doubles[i - 1]);

					d = ModifyParNotInCorner(currentpoly, d, oc);

					Point2d pt;
					pt = currentpoly.Eval(d);

					EntityPart ep;
					ep = parts[currentpoly].Data as EntityPart;
					// SplitPrep takes the point in part coordinates, so the world point goes
					// through the inverse part matrix.
					pt.Transform(ep.Matrix.Inverse);
					PrepCut pc = dict[currentpoly];
					// Continues on the returned poly, the part after the new joint; if that poly
					// is null, no further joints are placed on this cut.
					currentpoly = SplitPrep(currentpoly, parts[currentpoly], pc, pt, l, stop);
					if (currentpoly == null)
						break;
				}
			}
		}

		private double ModifyParNotInCorner(Poly2d pa, double par, double w)
		{
			return par;
		}

		/// <summary>
		/// Runs one removal round. Returns true when at least one gap was merged, and false when
		/// there are no gaps, on cancel, or when no picked line was a gap line.
		/// </summary>
		private bool Remove()
		{
			speedups = new List<LinkListNode<Entity>>();
			dictspeedup = new Dictionary<LinkListNode<Entity>, Pair<LinkListNode<Entity>, PrepCut>>();

			CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e)
			{
				if (e.Data is EntityPart)
				{
					// Works on a copied part, so the merges change the replacement entity rather
					// than the one first found.
					LinkListNode<Entity> node = ReplacePart(e);
					EntityPart ep = node.Data as EntityPart;
					// Checks each adjacent pair of operations: the one at i (held in prev) is the
					// later cut and the one at i - 1 (curr) the earlier. A gap line runs from the
					// earlier cut's end to the later cut's start, in world coordinates.
					for (int i = 1; i < ep.Part.OperationsCount; i++)
					{
						PrepBase prev = ep.Part.OperationsGet(i);
						PrepBase curr = ep.Part.OperationsGet(i - 1);

						if (prev is PrepCut && curr is PrepCut)
						{
							PrepCut pr = prev as PrepCut;
							if (pr.Lead.Type == LeadType.Speedup ||
								pr.Lead.Type == LeadType.Microjoint)
							{
								Point2d pta = new Point2d((curr as PrepCut).CutEnd);
								Point2d ptb = new Point2d(pr.CutStart);

								pta.Transform(ep.Matrix);
								ptb.Transform(ep.Matrix);

								LinkListNode<Entity> llnode = CadAPI.AddLine(new Line2d(pta, ptb), CadColor.Yellow);
								speedups.Add(llnode);
								dictspeedup.Add(llnode, new Pair<LinkListNode<Entity>, PrepCut>(node, pr));
							}
						}
					}
				}
			});

			if (speedups.Count <= 0) return false;
			InputSelect input = new InputSelect(LTF.SelectObjects, null,
			InputSelectStyle.Reselect);

			// Only the temporary gap lines can be picked.
			input.Filter += delegate (Entity e)
			{
				if (!(e is EntityLine)) return false;
				EntityLine l = e as EntityLine;
				foreach (LinkListNode<Entity> n in speedups)
					if (n.Data == l) return true;
				return false;
			};

			// A cancel erases the temporary lines before returning.
			if (input.Activate() == InputResult.Cancel)
			{
				CoreAPI.CurrentDrawing.EraseEntities(speedups);
				CoreAPI.Redraw();
				return false;
			}

			bool removed = false;
			foreach (LinkListNode<Entity> n in input.SelectedEntites)
			{
				if (dictspeedup.ContainsKey(n))
				{
					Pair<LinkListNode<Entity>, PrepCut> p = dictspeedup[n];
					Merge(p.First.Data as EntityPart, p.Second);
					removed = true;
				}
			}

			// The temporary lines are erased whether or not anything was merged.
			CoreAPI.CurrentDrawing.EraseEntities(speedups);
			CoreAPI.Redraw();

			return removed;
		}

		/// <summary>
		/// Returns n when it was already copied. Otherwise it builds an EntityPart copy whose part
		/// instance holds a copy of each operation, pointed at the new part, swaps it into the
		/// drawing and records the returned node.
		/// </summary>
		private LinkListNode<Entity> ReplacePart(LinkListNode<Entity> n)
		{
			EntityPart ep = n.Data as EntityPart;
			if (replaced.Contains(n)) return n;
			EntityPart newprt = new EntityPart(ep);
			newprt.Part = new PartInstance(ep.Part, true);
			newprt.Part.OperationsClear();

			LinkListNode<Entity> ret;

			foreach (PrepBase p in ep.Part.Operations)
			{
				PrepBase copy = p.Copy();
				newprt.Part.OperationsAdd(copy);
				copy.Part = newprt.Part.Part;
			}

			ret = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, n, newprt);
			replaced.Add(ret);
			return ret;
		}

		/// <summary>
		/// Joins pc into the operation right before it; nothing happens if pc is first, not found,
		/// or preceded by a non-cut. The earlier cut is extended to pc's end and keeps its own
		/// leadin while taking pc's leadout with zero overcut; pc is then removed.
		/// </summary>
		private void Merge(EntityPart prt, PrepCut pc)
		{
			PrepCut prev = null;
			for (int i = 1; i < prt.Part.OperationsCount; i++)
			{
				if (prt.Part.OperationsGet(i) == pc)
				{
					PrepBase p = prt.Part.OperationsGet(i - 1);
					if (!(p is PrepCut)) break;
					prev = p as PrepCut;
					break;
				}
			}

			if (prev == null) return;

			double startpar = prev.Start;
			double endpar = pc.Start + pc.ParametricLength;

			while (endpar < 0.0) endpar = endpar + 1.0;
			while (endpar > 1.0) endpar = endpar - 1.0;

			// endpar has been wrapped into 0..1 before the new length is measured.
			prev.ParametricLength = GetParametricLength(
				startpar, endpar, prev.ParametricLength);

			Lead l1 = prev.Lead;
			Lead l2 = pc.Lead;
			Lead ld = new Lead(l1.Name, l1.InLength, l1.InRadius, l1.InAngle, l2.OutLength, l2.OutRadius, l2.OutAngle, 0, l1.Piercing);
			ld.Type = l1.Type;
			prev.Lead = ld;

			prt.Part.OperationsRemove(pc);
			prt.Part.Uncache();
		}

		/// <summary>
		/// Signed parametric length from par1 to par2 in the direction of prevlength, where zero
		/// counts as forward. Equal ends give a full turn of ±1. A forward result shorter than the
		/// previous length gets a full turn added: start 0.2, previous length 0.7 and end 0.5 give
		/// 0.3, then 1.3. A wrap across 0 adds 1, so 0.9 to 0.1 gives 0.2.
		/// </summary>
		private double GetParametricLength(double par1, double par2, double prevlength)
		{
			bool? positive = null;
			if (prevlength > 0) positive = true;
			if (prevlength < 0) positive = false;

			if (Calc.Equals(par1, par2))
				return (positive == false) ? -1 : 1;

			double length = 0;
			if (positive != false)
			{
				if (par2 >= par1)
				{
					length = par2 - par1;
					if (length > 0 && length < Math.Abs(prevlength))
						length++;
				}
				else
				{
					length = par2 + 1 - par1;
				}
			}
			else
			{
				// The backward branch mirrors the forward one and returns a negative length; a
				// value that is not positive becomes 1 before being negated.
				if (par2 >= par1)
				{
					length = par1 + 1 - par2;
				}
				else
				{
					length = par1 - par2;
					if (length > 0 && length < Math.Abs(prevlength))
						length++;
				}
				if (length <= 0)
					length = 1;
				length = -length;
			}
			return length;
		}



		/// <summary>
		/// Gathers the cuts of every part in the drawing and lets the user click joint positions
		/// until the input ends. InputBridge holds the same dict that SplitPrep updates, so each
		/// new piece can be clicked right away.
		/// </summary>
		private void PerformBridge(Lead l, bool stop)
		{
			preps = new List<PrepCut>();
			polys = new List<Poly2d>();
			dict = new Dictionary<Poly2d, PrepCut>();
			parts = new Dictionary<Poly2d, LinkListNode<Entity>>();
			double oc = l.Overcut;

			CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e)
			{
				if (e.Data is EntityPart)
					InsertPart(oc, e);
			});

			if (dict.Count <= 0)
				return;

			InputBridge input = new InputBridge(dict, parts, l);
			while (input.Activate() == InputResult.OK)
			{
				if (input.SelectedPoly != null)
				{
					Poly2d pl = input.SelectedPoly;
					Point2d pt = input.PointOnPoly;
					PrepCut pc = dict[pl];
					SplitPrep(pl, parts[pl], pc, pt, l, stop);
				}
			}
		}

		/// <summary>
		/// Adds each cut of the part to preps and, when ExtractPoly yields a poly, records that
		/// poly with its cut and node.
		/// </summary>
		private void InsertPart(double oc, LinkListNode<Entity> e)
		{
			EntityPart prt = e.Data as EntityPart;
			foreach (PrepBase p in prt.Part.Operations)
			{
				if (p is PrepCut)
				{
					PrepCut pc = p as PrepCut;
					preps.Add(pc);
					Poly2d poly = ExtractPoly(oc, prt, pc);
					if (poly != null)
					{
						polys.Add(poly);
						dict[poly] = pc;
						parts[poly] = e;
					}
				}
			}
		}

		/// <summary>
		/// Returns the cut's path in world coordinates, shortened by the overcut and trimmed at
		/// both ends, or null when the path is shorter than |oc| plus two tool diameters.
		/// </summary>
		Poly2d ExtractPoly(double oc, EntityPart prt, PrepCut pc)
		{
			Poly2d p1, p2;
			Poly2d p = pc.Cutting(out p1, out p2, 0, 0, true).ToPoly();
			p.Transform(prt.Matrix);

			double leng = p.Length;

			if (leng < Math.Abs(oc) + mac.ToolDiameter * 2)
				return null;

			// The overcut length is cut off one end. An oc of -5 on length 100 gives par 0.05 and
			// keeps the part after it; an oc of 5 gives par 0.95 and keeps the part before it.
			if (oc != 0)
			{
				double par = -oc / leng;
				if (oc > 0) par++;

				List<Poly2d> pp = p.Split(par);
				if (oc < 0) p = pp[1];
				else p = pp[0];
			}

			// A margin of the tool diameter (at least 1), capped at a tenth of the path, is
			// dropped from each end: diameter 2 on length 50 gives 0.04. Split's middle piece is
			// kept.
			double delta = Math.Max(1, mac.ToolDiameter) / p.Length;
			if (delta > 0.1) delta = 0.1;

			p = p.Split(delta, 1 - delta)[1];

			return p;
		}



		/// <summary>
		/// Replaces cut old with two cuts around pt (part coordinates), separated or overlapped by
		/// the lead's overcut, and updates the shared collections. Returns the world poly of the
		/// second piece, or null when that piece is too short.
		/// </summary>
		private Poly2d SplitPrep(Poly2d selpl, LinkListNode<Entity> node, PrepCut old, Point2d pt, Lead l, bool stop)
		{
			EntityPart ep = node.Data as EntityPart;

			// The split cut's entries leave the shared collections; the two pieces are added
			// below.
			polys.Remove(selpl);
			parts.Remove(selpl);
			preps.Remove(old);
			dict.Remove(selpl);

			// The index is found before the part may be copied, and stays 0 if old is not found.
			int startIndex = 0;
			for (int i = 0; i < ep.Part.OperationsCount; i++)
			{
				if (ep.Part.OperationsGet(i) == old)
				{
					startIndex = i;
					break;
				}
			}

			if (!replaced.Contains(node))
			{
				ep = new EntityPart(ep);
				ep.Part = new PartInstance(ep.Part);
				node = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, node, ep);
				replaced.Add(node);
			}

			double overcut = l.Overcut;
			PartPoly orig2d = (old.Source == CuttingSource.Contour) ?
				ep.Part.Part.Geometry[old.Index] :
				ep.Part.Part.OtherObjects[old.Index];

			double length = orig2d.Length;
			// The overcut is turned into parametric units and signed with the cut direction. For a
			// forward cut of length 200 with overcut -4 and pt1 0.3, parlength is -0.02 and pt2 is
			// 0.28. The first piece then ends at 0.28 and the second starts at 0.3, leaving a
			// 4-unit gap.
			double parlength = overcut / length;
			if (old.ParametricLength < 0) parlength = -parlength;

			double oldpar1 = old.Start;
			double oldpar2 = old.Start + old.ParametricLength;
			double pt1 = orig2d.Param(orig2d.ClosestPoint(pt));
			double pt2 = pt1 + parlength;

			while (oldpar2 < 0.0) oldpar2 = oldpar2 + 1.0;
			while (oldpar2 > 1.0) oldpar2 = oldpar2 - 1.0;
			while (pt2 < 0.0) pt2 = pt2 + 1.0;
			while (pt2 > 1.0) pt2 = pt2 - 1.0;

			// Lengths are measured along the cut's direction, wrapping past 1 as ParamLength does.
			double par1 = ParamLength(oldpar1, pt2, old.ParametricLength > 0);
			double par2 = ParamLength(pt1, oldpar2, old.ParametricLength > 0);

			// The leadouts are swapped: the first piece ends with the joint lead's leadout, and
			// the second starts with its leadin and ends with the old leadout. Both overcuts
			// become 0.
			Lead old_lead = old.Lead;
			Lead new_lead = new Lead(l);
			new_lead.OutAngle = old_lead.OutAngle;
			new_lead.OutLength = old_lead.OutLength;
			new_lead.OutRadius = old_lead.OutRadius;
			new_lead.Overcut = 0;
			old_lead.OutAngle = l.OutAngle;
			old_lead.OutLength = l.OutLength;
			old_lead.OutRadius = l.OutRadius;
			old_lead.Overcut = 0;

			// For a normal bevel, the second piece's piercing is not vertical.
			if (old.bevel == BevelMode.NormalBevel)
			{
				new_lead.VerticalPiercing = false;
			}

			PrepCut pnew = new PrepCut(old);
			pnew.Lead = old_lead;
			pnew.ParametricLength = par1;

			PrepCut pnew2 = new PrepCut(pnew);
			pnew2.Lead = new_lead;
			pnew2.Start = pt1;
			pnew2.ParametricLength = par2;

			// Each piece gets bevel entries recomputed from old's entries over its own range.
			RemapBevelInfo(pnew, old);
			RemapBevelInfo(pnew2, old);

			// For a left-compensated void part, the first piece's leadout and then the second
			// piece's leadin are mirrored (radius sign, or angle sign when the radius is 0). The
			// earlier lead is restored when the unmirrored end lies nearer the cursor.
			if (old.Compensation == Compensation.ToolOnLeft && ep.Part.Part.VoidPart)
			{
				Geometry2d cursorPos = CoreAPI.CursorWorldPosition;
				double dist1 = cursorPos.Distance(pnew.LeadoutPoly.End);
				Lead backup = pnew.Lead;

				Lead newLead2 = pnew.Lead;
				if (newLead2.OutRadius != 0)
					newLead2.OutRadius = -newLead2.OutRadius;
				else
					newLead2.OutAngle = -newLead2.OutAngle;
				pnew.Lead = newLead2;
				pnew.InvalidateCache();

				double dist2 = cursorPos.Distance(pnew.LeadoutPoly.End);
				if (dist1 < dist2)
					pnew.Lead = backup;

				pnew2.InvalidateCache();

				dist1 = cursorPos.Distance(pnew2.LeadinPoly.Start);
				backup = pnew2.Lead;
				Lead newLead = pnew2.Lead;
				if (newLead.InRadius != 0)
					newLead.InRadius = -newLead.InRadius;
				else
					newLead.InAngle = -newLead.InAngle;
				pnew2.Lead = newLead;
				pnew2.InvalidateCache();

				dist2 = cursorPos.Distance(pnew2.LeadinPoly.Start);
				if (dist1 < dist2)
					pnew2.Lead = backup;
			}


			// The second piece is registered first; its poly is what MultiBridge continues on.
			preps.Add(pnew2);
			Poly2d poly = ExtractPoly(overcut, ep, pnew2);
			Poly2d nextpoly = poly;
			if (poly != null)
			{
				polys.Add(poly);
				dict[poly] = pnew2;
				parts[poly] = node;
			}

			preps.Add(pnew);
			poly = ExtractPoly(overcut, ep, pnew);
			if (poly != null)
			{
				polys.Add(poly);
				dict[poly] = pnew;
				parts[poly] = node;
			}

			pnew2.Stop = stop;

			// Removing old and then inserting pnew2 and pnew at the same index leaves pnew before
			// pnew2.
			ep.Part.OperationsRemoveAt(startIndex);
			ep.Part.OperationsInsert(startIndex, pnew2);
			ep.Part.OperationsInsert(startIndex, pnew);

			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			return nextpoly;
		}

		/// <summary>
		/// Rebuilds pc's bevel list. For each node but the last of pc's own range, the state of old
		/// at that spot (found by its parameter on old's range) is added with the node's parameter
		/// on pc's range, only where it differs from the previous entry.
		/// </summary>
		private void RemapBevelInfo(PrepCut pc, PrepCut old)
		{
			Poly2d po1 = old.GetPoly().SubPoly(old.Start, old.ParametricLength).ToPoly();
			Poly2d po2 = pc.GetPoly().SubPoly(pc.Start, pc.ParametricLength).ToPoly();

			po1.Clean(0.0001);
			po2.Clean(0.0001);
			
			pc.bevelinfo.Clear();

			for (int i = 0; i < po2.NodeCount - 1; i++)
			{
				var b = GetBevelEnum(po1.Param(po2[i]), old.bevelinfo);
				if (pc.bevelinfo.Count <= 0 || pc.bevelinfo[pc.bevelinfo.Count - 1].Second != b)
					pc.bevelinfo.Add(new Pair<double, BevelEnum>(po2.Param(po2[i]), b));
			}
		}


		/// <summary>
		/// Returns the state of the entry at par, else of the last entry before par, or None when
		/// par precedes every entry. The scan stops at the first entry past par, so entries are
		/// read as ascending.
		/// </summary>
		BevelEnum GetBevelEnum(double par, List<Pair<double, BevelEnum>> bevelinfo)
		{
			BevelEnum ret = BevelEnum.None;
			foreach (var p in bevelinfo)
			{
				if (Calc.Equals(p.First, par))
				{
					ret = p.Second;
					break;
				}
				if (p.First > par)
					break;
				ret = p.Second;
			}
			return ret;

		}

		/// <summary>
		/// Signed distance from par0 to par1 in the given direction, wrapping once: forward 0.8 to
		/// 0.1 gives 0.3, and backward 0.1 to 0.8 gives -0.3.
		/// </summary>
		private double ParamLength(double par0, double par1, bool positive)
		{
			if (positive)
			{
				if (par1 < par0)
					par1++;
			}
			else
			{
				if (par0 < par1)
					par0++;
			}
			return par1 - par0;
		}

		/// <summary>
		/// Point input that picks the candidate poly nearest to the cursor and shows a guide line
		/// to it.
		/// </summary>
		public class InputBridge : InputPoint
		{
			Dictionary<Poly2d, PrepCut> dict;
			Dictionary<Poly2d, LinkListNode<Entity>> parts;
			Lead l;
			Drawing drw;

			public InputBridge(Dictionary<Poly2d, PrepCut> dict, Dictionary<Poly2d, LinkListNode<Entity>> parts, Lead l)
				: base(null, GetPointFlags.None, null)
			{
				Material2 mat;
				Machine2 mac;
				CamAPI.GetMatMac(out mat, out mac);

				this.dict = dict;
				this.parts = parts;
				this.l = l;

				drw = CoreAPI.CurrentDrawing;
			}

			/// <summary>
			/// Finds the nearest poly by closest-point distance, with ties keeping the first found;
			/// returns false only when dict is empty.
			/// </summary>
			bool FindBestPoly(Point2d pt, out Poly2d best, out Point2d pos)
			{
				best = null;
				pos = null;
				double d = 0;
				double f;

				foreach (Poly2d p in dict.Keys)
				{
					Point2d p2 = p.ClosestPoint(pt);
					f = p2.Distance(pt);
					if (best == null || f < d)
					{
						d = f;
						best = p;
						pos = p2;
					}
				}

				if (best == null)
					return false;

				return true;
			}

			public Poly2d SelectedPoly;
			public Point2d PointOnPoly;

			/// <summary>
			/// Stores the pick, converted to part coordinates, before the base handler runs, so
			/// that PerformBridge can read it after Activate returns.
			/// </summary>
			protected override void OnMouseDown(Point2d mp)
			{
				Point2d pos;
				if (!FindBestPoly(mp, out SelectedPoly, out pos))
				{
					SelectedPoly = null;
					PointOnPoly = null;
				}
				else
				{
					EntityPart ep = parts[SelectedPoly].Data as EntityPart;
					PointOnPoly = new Point2d(pos);
					PointOnPoly.Transform(ep.Matrix.Inverse);
				}

				base.OnMouseDown(mp);
			}

			protected override void OnPaintTempGraphics(XORDrawer s)
			{
				base.OnPaintTempGraphics(s);
				int mean = ComputeMediumBackColor();

				Point2d trck = s.TrackingPoint;
				Poly2d best;
				Point2d pos;
				if (FindBestPoly(trck, out best, out pos))
				{
					PrepCut pc = dict[best];
					EntityPart ep = parts[best].Data as EntityPart;
					// The line colour is the inverse of the mean background: black and white
					// average to 0x7F7F7F, which is drawn as 0x808080.
					s.SetPen(true, 1, mean ^ 0xffffff);
					s.DrawWorldLine(trck, pos);
				}
			}

			private PrepCut CalcLead(PrepCut old, EntityPart prt, Point2d pos)
			{
				double oc = l.Overcut;
				double length = prt.Part.Part.Geometry[old.Index].Length;
				double parlength = oc / length;

				Point2d mypoint = new Point2d(pos);
				mypoint.Transform(prt.Matrix.Inverse);

				PrepCut newpc = new PrepCut();
				newpc.Index = old.Index;
				newpc.Name = old.Name;
				newpc.Part = old.Part;
				newpc.Source = old.Source;
				newpc.Compensation = old.Compensation;
				Lead lead = new Lead(this.l);
				lead.Overcut = 0;
				newpc.Lead = lead;
				newpc.Start = prt.Part.Part.Geometry[newpc.Index].Param(mypoint);
				newpc.ParametricLength = (old.ParametricLength < 0) ? -parlength : parlength;

				return newpc;
			}

			/// <summary>
			/// Uses the top colour, or the mean of top and bottom when the background has a
			/// gradient.
			/// </summary>
			private static int ComputeMediumBackColor()
			{
				int rgb1 = CoreAPI.SystemVariables.RGBGradientTop;
				if (!(CoreAPI.SystemVariables.GradientBackground))
					return rgb1;
				int rgb2 = CoreAPI.SystemVariables.RGBGradientBottom;
				return MeanColor(rgb1, rgb2);
			}

			/// <summary>
			/// Averages each channel with integer division.
			/// </summary>
			private static int MeanColor(int rgb1, int rgb2)
			{
				int r, g, b;
				GetComponents(rgb1, out r, out g, out b);
				int r2, g2, b2;
				GetComponents(rgb2, out r2, out g2, out b2);
				return ComposeColor((r + r2) / 2, (g + g2) / 2, (b + b2) / 2);
			}

			private static int ComposeColor(int r, int g, int b)
			{
				return (r << 16) + (g << 8) + b;
			}

			private static void GetComponents(int rgb, out int r, out int g, out int b)
			{
				r = (rgb & 0xff0000) >> 16;
				g = (rgb & 0xff00) >> 8;
				b = (rgb & 0xff);
			}

		}

		// This command's hidden strings, of the same kind as ad.ajm: their source is not part of the
		// program's files, so each is empty.
		static string CommandMicrojoints_GetCommandInfo_1() => string.Empty;
		static string CommandMicrojoints_Execute_1() => string.Empty;
		static string CommandMicrojoints_Execute_2() => string.Empty;
	}
}
