using System.Collections.Generic;
using System.Collections;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A view of a list of polygons, as a region's outlines are kept: made from the list or the
	/// region itself, and walked with foreach.
	/// </summary>
	public class PolyList2d : IEnumerable<Poly2d>
	{
		readonly List<Poly2d> polys;

		public PolyList2d(List<Poly2d> polys)
		{
			this.polys = polys;
		}

		public static implicit operator PolyList2d(List<Poly2d> polys)
		{
			return new PolyList2d(polys);
		}

		public static implicit operator PolyList2d(Region2d r)
		{
			return new PolyList2d(r.Polys);
		}

		public IEnumerator<Poly2d> GetEnumerator()
		{
			return polys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
