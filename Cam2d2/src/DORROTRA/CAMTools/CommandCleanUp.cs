/*
 * Cleans up selected curves by splitting them into arc segments, removing duplicates, and merging
 * pieces that overlap or continue one another within a tolerance. The result is then rejoined into
 * polys. Execute asks for the tolerance and selection, then calls Apply, which can also be called
 * with silent set to skip console output. CleanSegments repeatedly merges pairs through MergeArcs
 * and accepts a merge only if CheckArcDist finds it still within tolerance of every original
 * segment it stands for; SourceArc carries that history. Closed results are normalised and added
 * as circles or polys, and the segment counts before and after are shown.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Collections.Generic;

namespace DORROTRA.CAMTools
{
	internal class CommandCleanUp : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.CleanUp;
			unique_id = ad.ajm.ruh();
		}

		public void Execute()
		{
			if (!CoreAPI.clu(ad.ajm.jya()))
				return;
			Drawing drawing = CoreAPI.GetDrawingOrExcept();
			double toldouble;
			if (CoreAPI.GetDist(out toldouble, null, LTF.SpecifyTolerance, CTApi.Variables.CleanUpTolerance) != InputResult.Cancel)
			{
				CTApi.Variables.CleanUpTolerance = toldouble;
				InputSelect inputSelect = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
				// Only Arc, Poly, Circle, Line, Spline and Ellipse entities pass the filter.
				inputSelect.Filter += delegate (Entity ent)
				{
					if (!(ent is EntityArc) && !(ent is EntityPoly) && (!(ent is EntityCircle) && !(ent is EntityLine)) && (!(ent is EntitySpline) && !(ent is EntityEllipse)))
						return false;
					return true;
				};
				if (inputSelect.Activate() != InputResult.OK)
					return;
				Apply(drawing, toldouble, inputSelect.SelectedEntites);
			}
			else
				return;
		}

		/// <summary>
		/// The original entities are erased only after CleanSegments succeeds, so an Escape during
		/// merging leaves the drawing untouched. countBefore counts a circle as one segment and
		/// every other entity by its edge count.
		/// </summary>
		public static void Apply(Drawing drw, double tol, List<LinkListNode<Entity>> ents, bool silent = false)
		{
			List<Arc2d> segsin = new List<Arc2d>();
			List<Arc2d> result = new List<Arc2d>();
			int countBefore = 0;
			foreach (LinkListNode<Entity> ent in ents)
			{
				Poly2d poly2d = ent.Data.ToPoly();
				if (ent.Data is EntityCircle)
					++countBefore;
				else
					countBefore += poly2d.EdgeCount;
				foreach (Arc2d arc2d in poly2d)
					segsin.Add(arc2d);
			}
			if (!CleanSegments(segsin, tol, result))
			{
				if (!silent)
					CoreAPI.EchoLine(LTF.Canceled);
			}
			else
			{
				drw.EraseEntities(ents);
				Join2d join2d = new Join2d();
				foreach (Arc2d a in result)
					join2d.Add(a);
				Region2d region2d1 = join2d.Compute(tol);
				int countAfter = 0;
				region2d1.Clean();
				foreach (Poly2d poly in region2d1.Polys)
				{
					if (poly.Length >= 1E-06)
					{
						if (poly.Closed)
						{
							// Closed loops are turned to positive signed area before the
							// self-union. A resulting loop that reads as circular at 0.999999 with
							// a radius under 1E+12 becomes a circle entity.
							if (poly.SignedArea < 0.0)
								poly.Reverse();
							foreach (Poly2d poly2d in PolyClip2d.Union(poly, false, false).Polys)
							{
								poly2d.Clean(1E-06);
								Circle2d circle2d;
								if (poly2d.IsCircular(out circle2d, 0.999999) && circle2d.Radius < 1E+12)
								{
									CadAPI.AddCircle(circle2d, CadColor.CurrentColor);
									++countAfter;
								}
								else
								{
									// Arc merging uses a tenth of the tolerance and cleaning at
									// most 0.0001: tol 0.01 gives 0.001 and 0.0001, while tol
									// 0.0005 gives 0.00005 for both.
									poly2d.MergeArcs(tol * 0.1);
									poly2d.Clean(System.Math.Min(0.0001, tol * 0.1));
									CadAPI.SmartAddPoly(poly2d, CadColor.CurrentColor);
									countAfter += poly2d.EdgeCount;
								}
							}
						}
						else
						{
							poly.MergeArcs(tol * 0.1);
							poly.Clean(System.Math.Min(0.0001, tol * 0.1));
							CadAPI.SmartAddPoly(poly, CadColor.CurrentColor);
							countAfter += poly.EdgeCount;
						}
					}
				}
				if (silent)
					return;
				CoreAPI.TemporaryInfoText = LTF.SegmentsBeforeAfter + ad.ajm.dvy() + countBefore.ToString() + ad.ajm.dox() + countAfter.ToString();
			}
		}

		/// <summary>
		/// Returns 0 when A and B can't be combined, 1 when res1 alone replaces both, and 2 when
		/// res1 and res2 replace them. First case: shared endpoints in either direction, which is a
		/// duplicate if the midpoints also agree, else two distinct arcs. Next: one arc lies within
		/// acc of the other at start, mid and end, so the covering arc is kept. Otherwise A and B
		/// are reversed as needed so that A's end meets B's start.
		/// </summary>
		private static int MergeArcs(Arc2d A, Arc2d B, out Arc2d res1, out Arc2d res2, double acc)
		{
			res1 = res2 = null;
			double aStartToB = B.Distance(A.Start);
			double aEndToB = B.Distance(A.End);
			double aMidToB = B.Distance(A.MidPoint);
			double bStartToA = A.Distance(B.Start);
			double bEndToA = A.Distance(B.End);
			double bMidToA = A.Distance(B.MidPoint);
			if (A.Start.Distance(B.Start) < acc && A.End.Distance(B.End) < acc || A.Start.Distance(B.End) < acc && A.End.Distance(B.Start) < acc)
			{
				res1 = A;
				if (A.MidPoint.Distance(B.MidPoint) < acc)
					return 1;
				res2 = B;
				return 2;
			}
			if (bStartToA <= acc && bEndToA <= acc && bMidToA <= acc)
			{
				res1 = A;
				return 1;
			}
			if (aStartToB <= acc && aEndToB <= acc && aMidToB <= acc)
			{
				res1 = B;
				return 1;
			}
			if (B.Distance(A.End) > acc)
			{
				A.Reverse();
				if (B.Distance(A.End) > acc)
					return 0;
			}
			if (A.Distance(B.Start) > acc)
			{
				B.Reverse();
				if (A.Distance(B.Start) > acc)
					return 0;
			}
			// When B overlaps past A's end, a copy of B is trimmed to start at A.End; if its
			// midpoint leaves B, A and the trimmed copy are returned as two pieces.
			if (B.Start.Distance(A.End) > acc)
			{
				Arc2d arc2d = new Arc2d(B);
				arc2d.SetStart(A.End);
				if (B.Distance(arc2d.MidPoint) > acc)
				{
					res1 = A;
					res2 = arc2d;
					return 2;
				}
			}
			// Otherwise one arc through A's start, A's end and B's end replaces both, but only if
			// both original midpoints lie within acc of it.
			Arc2d a = Arc2d.Create3p(A.Start, A.End, B.End);
			double aMidToJoined = a.Distance(A.MidPoint);
			double bMidToJoined = a.Distance(B.MidPoint);
			if (aMidToJoined <= acc && bMidToJoined <= acc)
			{
				res1 = a;
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Sorts the given list in place by midpoint so matching arcs sit together. An arc is
		/// dropped when the following one has the same midpoint and the same endpoints in either
		/// direction, all within 1E-06; the later copy is the one kept.
		/// </summary>
		public static List<Arc2d> RemoveExactOverlap(List<Arc2d> arcs)
		{
			arcs.Sort((a, b) => a.MidPoint.CompareTo(b.MidPoint));
			List<Arc2d> arc2dList = new List<Arc2d>();
			for (int index1 = 0; index1 < arcs.Count; ++index1)
			{
				bool duplicate = false;
				int index2 = index1 + 1;
				if (index2 < arcs.Count - 1 && arcs[index1].MidPoint.Distance(arcs[index2].MidPoint) < 1E-06)
				{
					if (arcs[index1].End.Distance(arcs[index2].End) < 1E-06)
					{
						if (arcs[index1].Start.Distance(arcs[index2].Start) < 1E-06)
							duplicate = true;
					}
					else if (arcs[index1].End.Distance(arcs[index2].Start) < 1E-06 && arcs[index1].Start.Distance(arcs[index2].End) < 1E-06)
						duplicate = true;
				}
				if (!duplicate)
					arc2dList.Add(arcs[index1]);
			}
			return arc2dList;
		}

		/// <summary>
		/// acc is raised to at least 1E-06 and segments shorter than 0.001 are dropped. The head
		/// segment is taken out and tried against each later segment whose padded extents overlap.
		/// After a merge the partner is removed, the extents grow to cover it, and the scan
		/// restarts at the head, since the larger arc may now reach earlier segments. A second arc
		/// from a two-piece merge goes back at the front. Returns false on Escape.
		/// </summary>
		private static bool CleanSegments(List<Arc2d> segsin, double acc, List<Arc2d> result)
		{
			segsin = RemoveExactOverlap(segsin);
			LinkedList<SourceArc> linkedList = new LinkedList<SourceArc>();
			acc = System.Math.Max(1E-06, acc);
			foreach (Arc2d a in segsin)
			{
				if (a.Length >= 0.001)
				{
					Extents2d extents = a.Extents;
					extents.Offset(acc);
					linkedList.AddLast(new SourceArc(a, acc));
				}
			}
			int count1 = linkedList.Count;
			while (linkedList.Count > 0)
			{
				CoreAPI.SetProgress((double)(count1 - linkedList.Count) / (double)count1);
				SourceArc sourceArc1 = linkedList.First.Value;
				linkedList.RemoveFirst();
				LinkedListNode<SourceArc> linkedListNode = linkedList.First;
				while (linkedListNode != null)
				{
					if (CoreAPI.IsEscapeDown())
						return false;
					if (!linkedListNode.Value.Extents.Overlaps(sourceArc1.Extents))
					{
						linkedListNode = linkedListNode.Next;
					}
					else
					{
						Arc2d res1;
						Arc2d res2 = null;
						int mergeArcs = MergeArcs(linkedListNode.Value.Arc, sourceArc1.Arc, out res1, out res2, acc);
						if (mergeArcs > 0 && CheckArcDist(res1, linkedListNode.Value.FromArcs, sourceArc1.FromArcs, acc))
						{
							sourceArc1 = new SourceArc(res1, acc, linkedListNode.Value.FromArcs, sourceArc1.FromArcs);
							sourceArc1.Extents.Append(linkedListNode.Value.Extents);
							linkedList.Remove(linkedListNode);
							linkedListNode = linkedList.First;
							if (mergeArcs == 2)
								linkedList.AddFirst(new SourceArc(res2, acc));
						}
						else
							linkedListNode = linkedListNode.Next;
					}
				}
				if (sourceArc1.Arc.Length > 0.001)
					result.Add(sourceArc1.Arc);
			}
			return true;
		}

		/// <summary>
		/// A merged arc is accepted only if the start, middle and end of every original segment
		/// behind both inputs lie within acc of it, so chains of merges can't drift from the source
		/// geometry.
		/// </summary>
		private static bool CheckArcDist(Arc2d a, List<Arc2d> src1, List<Arc2d> src2, double acc)
		{
			foreach (Arc2d arc2d in src1)
			{
				if (a.Distance(arc2d.Eval(0.0)) > acc)
					return false;
				if (a.Distance(arc2d.Eval(0.5)) > acc)
					return false;
				if (a.Distance(arc2d.Eval(1.0)) > acc)
					return false;
			}
			foreach (Arc2d arc2d in src2)
			{
				if (a.Distance(arc2d.Eval(0.0)) > acc)
					return false;
				if (a.Distance(arc2d.Eval(0.5)) > acc)
					return false;
				if (a.Distance(arc2d.Eval(1.0)) > acc)
					return false;
			}
			return true;
		}

		/// <summary>
		/// A working segment with extents padded by the tolerance and the list of original segments
		/// merged into it.
		/// </summary>
		private class SourceArc
		{
			internal Arc2d Arc;
			internal Extents2d Extents;
			internal List<Arc2d> FromArcs = new List<Arc2d>();

			public SourceArc(Arc2d a, double extentoffset)
			{
				this.Arc = a;
				this.Extents = a.Extents;
				this.Extents.Offset(extentoffset);
				this.FromArcs.Add(a);
			}

			public SourceArc(Arc2d a, double extentoffset, List<Arc2d> src1, List<Arc2d> src2)
			{
				this.Arc = a;
				this.Extents = a.Extents;
				this.Extents.Offset(extentoffset);
				this.FromArcs.AddRange(src1);
				this.FromArcs.AddRange(src2);
			}
		}
	}
}
