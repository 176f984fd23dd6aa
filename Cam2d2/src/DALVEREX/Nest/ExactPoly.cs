/*
 * Builds from a Poly2d, caches its extents until Reset is called, and reverses the point order
 * after a mirroring transform so the winding direction is kept.
 */
using DALVEREX.Genamo;
using System;
using System.Linq;

namespace DALVEREX.Nest
{
	public class ExactPoly : Poly2d
	{
		private Extents2d bb;

		public ExactPoly(Poly2d pl) : base(pl)	
		{

		}
		public void Reset()
		{
			bb = null;
		}

		public Extents2d Extents
		{
			get {
				if (bb == null)
				{
					bb =  base.Extents;
				}
				return bb;
			}
		}

		public new void Transform(Matrix2d matrix)
		{
			base.Transform(matrix);
			if (matrix.IsMirroring())
			{
				base.Reverse();
			}
		}
	}
}
