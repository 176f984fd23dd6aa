using System;
using System.Collections.Generic;
using System.IO;
using DALVEREX.Genamo;
using System.Globalization;

namespace DALVEREX.DORROTRA.CAD.Commands
{
	/// <summary>
	/// This is a place to test any commands
	/// </summary>
	public class CommandDevTest : IUserCommand
	{
		/// <summary>
		/// Selects how offset portions within distance are treated; the inline notes give each
		/// mode's meaning.
		/// </summary>
		private enum OffsetState
		{
			AddMode,	//any portions of the poly that are in distance, should remain, non tangential arcs are drawn
			SkipMode	//skips any portion that are in distance
		}

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = ad.ajm.ymi();
			unique_id = ad.ajm.ymj();
			shortkey = new ShortCutEx(ad.ajm.ymk());
		}

		public void Execute()
		{
			CalcTiltAngles(45.0 * (Math.PI / 180.0));
			CalcTiltAngles(60.0 * (Math.PI / 180.0));
			CalcTiltAngles(30.0 * (Math.PI / 180.0));

			double z = 10;

			Poly2d pl = SelectPoly(ad.ajm.rym());
			if (pl == null)
			{
				return;
			}

			// Visits joints 0..EdgeCount-2 only, so the joint between the last and first edge of a
			// closed poly gets no line.
			for (int i = 0; i < pl.EdgeCount - 1; i++)
			{
				Arc2d arc1 = pl.Arc(i);
				Arc2d arc2 = pl.Arc(i + 1);
				// v1 is arc1's end tangent reversed, pointing back along arc1 from the joint; v2
				// points along arc2 from the same joint.
				Vector2d v1 = Vector2d.CreateFromAngle(arc1.EndTangent + Math.PI);
				Vector2d v2 = Vector2d.CreateFromAngle(arc2.StartTangent);
				// Calc.Bisect is given the joint and a point along each direction; subtracting the
				// joint turns its result into a direction vector, which is then rescaled to length
				// z.
				Vector2d v3 = Calc.Bisect(arc1.End, arc1.End + v1, arc1.End + v2) - arc1.End;
				v3.Length = z;
				CadAPI.AddLine(new Line2d(arc1.End, arc1.End + v3), CadColor.Green);
			}
			return;
		}
		/// <summary>
		/// Rotates -Z and a vector tilted mintilt from -Z toward +X by -10 degrees about the X
		/// axis, then appends both with invariant-culture formatting. For 45 degrees, maxn starts
		/// as (0.707, 0, -0.707).
		/// </summary>
		private static void CalcTiltAngles(double mintilt)
		{
			double v = -10.0 * Calc.Deg2Rad;

			Vector3d n = new Vector3d(0, 0, -1);
			Vector3d maxn = new Vector3d(Math.Cos(mintilt), 0, -Math.Sin(mintilt));

			Matrix3d m = Matrix3d.Rotate(new Point3d(0, 0, 0), Vector3d.XAxis, v);

			n.Transform(m);
			maxn.Transform(m);

			string path = ad.ajm.yml();
			File.AppendAllText(path, ad.ajm.ymm() + (mintilt * Calc.Rad2Deg).ToString() + ad.ajm.ymn());
			File.AppendAllText(path, string.Format(CultureInfo.InvariantCulture, ad.ajm.ymo(), n.x, n.y, n.z));
			File.AppendAllText(path, string.Format(CultureInfo.InvariantCulture, ad.ajm.ymp(), maxn.x, maxn.y, maxn.z));
			File.AppendAllText(path, ad.ajm.ymq());
		}

		/// <summary>
		/// Scans for any intersections, that are redundant, for example some dual points may be vital to identify the start and end...
		/// </summary>
		/// <param name="pts">The list of dual points</param>
		/// <returns>Cleaned intersection points</returns>
		private List<IntersectionPair> CleanRedundantIntersections(List<IntersectionPair> pts)
		{
			Stack<IntersectionPair> st = new Stack<IntersectionPair>();
			List<IntersectionPair> res = new List<IntersectionPair>();

			// Pops until the top is this record's twin; a twin found is moved to the result,
			// otherwise the record is pushed. For A1, B1, B2, A2 (letters are twins): A1 is
			// pushed, B1 pops A1 and is pushed, B2 matches and emits B1, A2 is pushed, giving
			// [B1].
			foreach (IntersectionPair per in pts)
			{
				while (!(st.Count == 0 || st.Peek().IsTwinPoint(per)))
				{
					st.Pop();
				}

				if (st.Count > 0)
				{
					//do the removal
					res.Add(st.Pop());
				}
				else
				{
					//just insert to the list
					st.Push(per);
				}
			}
			return res;
		}

		private class IntersectionPair
		{
			public readonly int ThisIndex, OtherIndex;
			public readonly double ThisParam, OtherParam;
			public readonly Point2d Point;
			/// <summary>
			/// Static, so IDs keep growing across every call and command run.
			/// </summary>
			static uint TwinIDCounter = 1;
			readonly uint TwinID;
			public IntersectionPair(int thisindex, double thisparam, int otherindex, double otherparam, Point2d pt, bool inctwinid)
			{
				this.ThisIndex = thisindex;
				this.OtherIndex = otherindex;
				this.ThisParam = thisparam;
				this.OtherParam = otherparam;
				this.Point = pt;
				// Takes the current counter before any increment, so a false-then-true pair of
				// constructions shares one ID.
				this.TwinID = TwinIDCounter;
				if (inctwinid)
				{
					TwinIDCounter++;
				}
			}
			public bool IsTwinPoint(IntersectionPair other) => other.TwinID == TwinID;

			public override string ToString() => ThisIndex.ToString() + ad.ajm.dki() + ThisParam.ToString() + ad.ajm.znk() + OtherIndex.ToString() + ad.ajm.dki() + OtherParam.ToString() + ad.ajm.znl();
		}

		private Poly2d SelectPoly(string prompt)
		{
			LinkListNode<Entity> selection;
			// The filter only admits EntityPoly, so the cast below cannot yield null after OK.
			if (CoreAPI.SelectEntity(out selection, prompt, null, s => s is EntityPoly) != InputResult.OK)
			{
				return null;
			}

			EntityPoly ply = selection.Data as EntityPoly;
			return ply.Poly;
		}

		/// <summary>
		/// This routine runs the intersect algorithm for self intersect check
		/// </summary>
		/// <param name="pl">The algorithm is applied on this polyline</param>
		/// <returns>The list of intersection points...</returns>
		private List<IntersectionPair> SelfIntersect(Poly2d pl)
		{
			List<IntersectionPair> ptis = new List<IntersectionPair>();

			int edgecount = pl.EdgeCount;

			for (int thisidx = 0; thisidx < edgecount; thisidx++)
			{
				Arc2d thisarc = pl.Arc(thisidx);
				// Starting at thisidx+2 skips the edge itself and its following neighbour; the
				// first and last edges are still compared.
				for (int otheridx = thisidx + 2; otheridx < edgecount; otheridx++)
				{
					Arc2d otherarc = pl.Arc(otheridx);

					Point2d inter1, inter2;
					Intersect2d.ArcArc(otherarc, thisarc, out inter1, out inter2);

					if (inter1 != null)
					{
						// Hits within 1e-6 of thisarc's endpoints are dropped, so shared vertices
						// are not reported as crossings.
						if (inter1.Distance(thisarc.Start) >= 1e-06 &&
							inter1.Distance(thisarc.End) >= 1e-06)
							MakeDualIntersectionPair(ptis, thisarc, otherarc, thisidx, otheridx, inter1);
					}

					if (inter2 != null)
					{
						if (inter2.Distance(thisarc.Start) >= 1e-06 &&
							inter2.Distance(thisarc.End) >= 1e-06)
							MakeDualIntersectionPair(ptis, thisarc, otherarc, thisidx, otheridx, inter2);
					}

					// Also reports thisarc's end touching otherarc anywhere except otherarc's
					// start.
					if (otherarc.Distance(thisarc.End) < 1e-06 && thisarc.End.Distance(otherarc.Start) > 1e-06)
					{
						MakeDualIntersectionPair(ptis, thisarc, otherarc, thisidx, otheridx, thisarc.End);
					}
				}
			}
			return ptis;
		}

		private void MakeDualIntersectionPair(List<IntersectionPair> res, Arc2d arc1, Arc2d arc2, int idx1, int idx2, Point2d pt)
		{
			var prm1 = arc1.Param(pt);
			var prm2 = arc2.Param(pt);

			// Each crossing yields two records, one seen from each edge with its own parameter.
			res.Add(new IntersectionPair(idx1, prm1, idx2, prm2, pt, false));
			res.Add(new IntersectionPair(idx2, prm2, idx1, prm1, pt, true));
		}
	}
}
