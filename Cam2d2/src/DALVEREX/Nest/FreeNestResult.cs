/*
 * Holds one placement: the group placed, its transform from the group's geometry and its placed
 * extents; copying duplicates the matrix and extents but shares the group.
 */
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
	public class FreeNestResult
	{
		public FreeGroup prt;
		public Matrix2d mat;
		public Extents2d bb;
		public FreeNestResult(FreeNestResult f)
		{
			this.prt = f.prt;
			this.mat = new Matrix2d(f.mat);
			this.bb = new Extents2d(f.bb);
		}
		public FreeNestResult(FreeGroup prt, Matrix2d mat, Extents2d bb)
		{
			this.prt = prt;
			this.mat = mat;
			this.bb = bb;
		}
	}
}
