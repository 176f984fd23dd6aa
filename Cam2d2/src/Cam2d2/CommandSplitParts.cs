/*
 * Turns each selected part whose original region has several separate pieces into one new part per
 * piece. Contours, other objects and attached objects each go to the piece they fit or lie nearest
 * to. Index maps record where each one went, so copied operations can be moved to the new owner
 * and index. The source entity is then erased. Each new part's contents are shifted so its
 * geometry's lower-left corner matches the source's, and the offset is added to the part's matrix.
 */
using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.Drawing.Drawing2D;

namespace Cam2d2
{
	public class CommandSplitParts : IUserCommand
	{
		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.SplitParts;
            unique_id = Main.Language("commandsplitparts_id");
		}

		public void Execute()
		{
			if (!CoreAPI.clu(Main.Language("opendrawingwarning"))) return; // No drawing opened

			List<LinkListNode<Entity>> parts = CamAPI.SelectParts();
			if (parts == null) return;

			foreach (var p in parts)
			{
				SplitPart(p);
			}
		}

		void SplitPart(LinkListNode<Entity> entit)
		{
			EntityPart part = (EntityPart)entit.Data;
			List<EntityPart> Newparts = new List<EntityPart>();
			Region2d orig = new Region2d(part.Part.Part.Original);
			Extents2d boundingpart = orig.Extents;
			foreach (var r in orig.Split(true))
			{
				// Every level gets a new object through its copy constructor before its lists are
				// cleared and its original is set to the piece.
				EntityPart npa = new EntityPart(part);
				npa.Part = new PartInstance(npa.Part);
				npa.Part.Part = new PartDef(npa.Part.Part);
				npa.Part.Part.Partid = new PartID(npa.Part.Part.Partid);
				npa.Part.Part.AttachedObjects.Clear();
				npa.Part.Part.OtherObjects.Clear();
				npa.Part.Part.Geometry.Clear();
				npa.Part.Part.Original = r;
				npa.Part.OperationsClear();
				Newparts.Add(npa);
			}

			// Each map takes an index in the source list to (index in Newparts, index in that
			// part's list). Example: source contour 3 becoming new part 1's first contour stores 3
			// -> (1, 0).
			Dictionary<int, Pair<int, int>> mapgeo = new Dictionary<int, Pair<int, int>>();
			Dictionary<int, Pair<int, int>> mapatt = new Dictionary<int, Pair<int, int>>();
			Dictionary<int, Pair<int, int>> mapoth = new Dictionary<int, Pair<int, int>>();

			List<PartPoly> polygeo = new List<PartPoly>();
			polygeo.AddRange(part.Part.Part.Geometry);
			// Always takes the head item and removes it at the end, so the loop runs once per
			// source contour.
			while (polygeo.Count > 0)
			{
				EntityPart cs = null;
				double minfit = double.MaxValue;
				foreach (var n in Newparts)
				{
					double fit = CalcFit(n.Part.Part.Original, polygeo[0].ToPoly());
					if (fit < minfit)
					{
						cs = n;
						minfit = fit;
					}
				}
				int origin = part.Part.Part.Geometry.IndexOf(polygeo[0]);
				int destin = Newparts.IndexOf(cs);
				// Read before the Add, so it equals the position the copied item takes.
				int index = cs.Part.Part.Geometry.Count;
				mapgeo[origin] = new Pair<int, int>(destin, index);
				cs.Part.Part.Geometry.Add(new PartPoly(polygeo[0],true));
				polygeo.RemoveAt(0);
			}

			List<PartPoly> polyoth = new List<PartPoly>();
			polyoth.AddRange(part.Part.Part.OtherObjects);
			while (polyoth.Count > 0)
			{
				EntityPart cs = null;
				double minfit = double.MaxValue;
				foreach (var n in Newparts)
				{
					// A start point inside the piece scores slightly below zero, so containment
					// beats a piece that merely touches at distance 0.
					double fit = DistanceZeroInside(n.Part.Part.Original, polyoth[0]);
					if (fit < minfit)
					{
						cs = n;
						minfit = fit;
					}
				}
				{
					int origin = part.Part.Part.OtherObjects.IndexOf(polyoth[0]);
					int destin = Newparts.IndexOf(cs);
					int index = cs.Part.Part.OtherObjects.Count;
					mapoth[origin] = new Pair<int, int>(destin, index);
					cs.Part.Part.OtherObjects.Add(new PartPoly(polyoth[0], true));
					polyoth.RemoveAt(0);
				}
			}

			List<Entity> attobj = new List<Entity>();
			attobj.AddRange(part.Part.Part.AttachedObjects);
			while (attobj.Count > 0)
			{
				EntityPart cs = null;
				double minfit = double.MaxValue;
				foreach (var n in Newparts)
				{
					Region2d checkinside = attobj[0].ToRegion(0.1);
					double fit = DistanceZeroInside(n.Part.Part.Original, checkinside);
					if (fit < minfit)
					{
						cs = n;
						minfit = fit;
					}
				}
				{
					int origin = part.Part.Part.AttachedObjects.IndexOf(attobj[0]);
					int destin = Newparts.IndexOf(cs);
					int index = cs.Part.Part.AttachedObjects.Count;
					mapatt[origin] = new Pair<int, int>(destin, index);
					cs.Part.Part.AttachedObjects.Add(attobj[0].Copy());
					attobj.RemoveAt(0);
				}
			}

			//  operations
			foreach (PrepBase o in part.Part.Operations)
			{
				PrepBase oncop = o.Copy();
				// The copy gets a new index and part below, so its cached cut is invalidated
				// first.
				if (oncop is PrepCut) ((PrepCut)oncop).InvalidateCache();
				if (oncop.Source == CuttingSource.Contour)
				{
					// Looked up by the source operation's index, which is a key in the map built
					// above.
					int destin = mapgeo[o.Index].First;
					int index = mapgeo[o.Index].Second;
					oncop.Index = index;
					Newparts[destin].Part.OperationsAdd(oncop);
					oncop.Part = Newparts[destin].Part.Part;
				}
				else if (oncop.Source == CuttingSource.OtherObject)
				{
					int destin = mapoth[o.Index].First;
					int index = mapoth[o.Index].Second;
					oncop.Index = index;
					Newparts[destin].Part.OperationsAdd(oncop);
					oncop.Part = Newparts[destin].Part.Part;
				}
				else if (oncop.Source == CuttingSource.AttachedObject)
				{
					int destin = mapatt[o.Index].First;
					int index = mapatt[o.Index].Second;
					oncop.Index = index;
					Newparts[destin].Part.OperationsAdd(oncop);
					oncop.Part = Newparts[destin].Part.Part;
				}
				else
				{
					EntityPart best = BestOriginal(o.CutStart, Newparts);
					if (best != null)
					{
						best.Part.OperationsAdd(oncop);
						oncop.Part = best.Part.Part;
					}
				}
			}

			// Remove rapid operations at the end
			foreach (var np in Newparts)
			{
				while (np.Part.OperationsCount > 0 && np.Part.OperationsGet(np.Part.OperationsCount - 1) is PrepRapid)
				{
					np.Part.OperationsRemoveAt(np.Part.OperationsCount - 1);
				}
			}

			CoreAPI.CurrentDrawing.EraseEntity(entit);
			foreach (var np in Newparts)
			{
				// Example: source lower-left (0,0) and piece geometry lower-left (50,20) give
				// (50,20). The contents move by (-50,-20), and a translation by (50,20) is
				// combined with the part's matrix.
				Vector2d call = GeometryExtents(np.Part.Part.Geometry).BottomLeft - boundingpart.BottomLeft;
				foreach (var p in np.Part.Part.Geometry)
				{
					p.Translate(-call.x, -call.y);
				}
				foreach (var p in np.Part.Part.OtherObjects)
				{
					p.Translate(-call.x, -call.y);
				}
				foreach (var p in np.Part.Part.AttachedObjects)
				{
					p.Transform(Matrix2d.CreateTranslation(-call.x, -call.y));
				}
				np.Part.Part.Original.Translate(-call.x, -call.y);
				// Only point and rapid operations carry coordinates that are moved here.
				foreach (PrepBase o in np.Part.Operations)
					if (o is PrepPoint) (o as PrepPoint).Transform(Matrix2d.CreateTranslation(-call.x, -call.y));
					else if (o is PrepRapid) (o as PrepRapid).Points.Transform(Matrix2d.CreateTranslation(-call.x, -call.y));
				np.Matrix = Matrix2d.CreateTranslation(call.x, call.y) * np.Matrix;
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, np);
			}
		}

		/// <summary>
		/// For each polyline of the region that runs the same direction as pl, adds up its
		/// distances to the midpoints of pl's segments and keeps the smallest sum. Example:
		/// distances 0, 0, 1, 1 give 2. If no polyline matches the direction, double.MaxValue is
		/// returned.
		/// </summary>
		double CalcFit(Region2d reg, Poly2d pl)
		{
			double minSum = double.MaxValue;
			Direction dir = pl.Direction;
			foreach (var p in reg)
			{
				if (p.Direction == dir)
				{
					double sum = 0;
					foreach (var a in pl)
						sum += p.Distance(a.MidPoint);
					if (sum < minSum) minSum = sum;
				}
			}
			return minSum;
		}

		/// <summary>
		/// The first part whose original contains the point is returned at once; otherwise the
		/// nearest one is returned, or null for an empty list.
		/// </summary>
		EntityPart BestOriginal(Point2d pt, List<EntityPart> newparts)
		{
			double best = double.MaxValue;
			EntityPart ep = null;
			foreach (var ent in newparts)
			{
				if (ent.Part.Part.Original.Contains(pt)) return ent;
				double dis = ent.Part.Part.Original.Distance(pt);
				if (dis < best)
				{
					ep = ent;
					best = dis;
				}
			}
			return ep;
		}

		double DistanceZeroInside(Region2d reg, PartPoly pp)
		{
			Poly2d p = pp.ToPoly();
			if (reg.Contains(p.Start)) return -0.00001;
			return Distance2d.RegionPoly(reg, p, true);
		}
		/// <summary>
		/// Returns 0 when the checked region or its first polyline is empty. It returns -0.00001
		/// when that polyline's start lies inside the contours.
		/// </summary>
		double DistanceZeroInside(Region2d contours, Region2d tocheck)
		{
			if (tocheck.Count < 1) return 0;
			if (tocheck[0].NodeCount < 1) return 0;
			if (contours.Contains(tocheck[0].Start)) return -0.00001;
			return Distance2d.RegionRegion(contours, tocheck, true);
		}
		/// <summary>
		/// Union of the extents of all contours; attached and other objects are not included.
		/// </summary>
		Extents2d GeometryExtents(List<PartPoly> list)
		{
			Extents2d ext = new Extents2d();
			foreach (var n in list)
				ext.Append(n.Extents);
			return ext;
		}
		#endregion
	}
}
