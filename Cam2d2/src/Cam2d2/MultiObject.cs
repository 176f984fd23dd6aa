/*
 * Identifies one piece of geometry inside a placed part by a source kind and an index. It can
 * rebuild that geometry as a polyline or find where an open selection line first crosses it.
 * GetPoly returns the untransformed polyline, and SetSelectionPos applies the part's Matrix to it
 * before intersecting and stores the hit in selpos.
 */
using System;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
	public class MultiObject
	{
		public CuttingSource Source;
		public int Index;
		public LinkListNode<Entity> Part;
		public Point2d selpos;

		public MultiObject(LinkListNode<Entity> part, CuttingSource source, int index)
		{
			Source = source;
			Index = index;
			Part = part;
		}

		/// <summary>
		/// Closed selection polylines are skipped; the first open one with any intersection wins,
		/// and the hit with the lowest parameter along it is kept. If nothing intersects, selpos
		/// keeps its previous value.
		/// </summary>
		public void SetSelectionPos(System.Collections.Generic.List<Poly2d> polys)
		{
			EntityPart part = Part.Data as EntityPart;
			if (part == null) return;
			Poly2d poly = GetPoly();
			poly.Transform(part.Matrix);
			foreach (Poly2d selpoly in polys)
			{
				if (!selpoly.Closed)
				{
					double firstpos = double.MaxValue;
					foreach (Point2d ipnt in Intersect2d.PolyPoly(selpoly, poly))
					{
						double pos = selpoly.Param(ipnt);
						if (pos < firstpos)
						{
							firstpos = pos;
							selpos = new Point2d(ipnt);
						}
					}
					if (firstpos < double.MaxValue) break;
				}
			}
		}

		public Poly2d GetPoly()
		{
			EntityPart ep = Part.Data as EntityPart;
			// An entity that is not a part stands for itself and is converted directly, ignoring
			// Source and Index.
			if (ep == null && Part.Data != null)
				return Part.Data.ToPoly();

			PartDef part = ep.Part.Part;
			Poly2d poly;
			if (Source == CuttingSource.Contour)
				poly = part.Geometry[Index].ToPoly();
			else if (Source == CuttingSource.OtherObject)
				poly = part.OtherObjects[Index].ToPoly();
			else if (Source == CuttingSource.AdvancedBevel)
				poly = part.Geometry[part.Advanced[Index].top].ToPoly();
			else if (Source == CuttingSource.RuledBevel)
				poly = new Poly2d(part.RuledBevels[Index].p1);
			else if (Source == CuttingSource.AttachedObject)
				poly = part.AttachedObjects[Index].ToPoly();
			else throw new Exception("Illegal multipart object type");

			return poly;
		}
	}
}
