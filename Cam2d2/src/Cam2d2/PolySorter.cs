using DALVEREX.Genamo;

namespace Cam2d2
{
	/// <summary>
	/// Helpers shared by the IPolySorter implementations.
	/// </summary>
	public static class PolySorter
	{
		/// <summary>
		/// The point a poly is sorted by: the Tag point set by an earlier sort, else its start (the
		/// rule LevSort.SortPos uses). A copy is returned, since point sorters move the points they
		/// are given.
		/// </summary>
		public static Point2d SortPoint(Poly2d p)
		{
			if (p.Tag is Point2d)
				return new Point2d(p.Tag as Point2d);
			return new Point2d(p.Start);
		}
	}
}
