/*
 * Records one part placement and orders placements by their top-right corner.
 */
using System;
using DALVEREX;
using DALVEREX.Genamo;
namespace DALVEREX.Nest{
	public class Result : IComparable
	{
		public NestPart prt;
		public Matrix2d m;
		public Extents2d bb = new Extents2d();
		public Sheet sht;
		public int tools;
		public double sep;
		
		public Result(NestPart prt, Matrix2d m, Sheet sht, int tools, double sep)
		{
			this.prt = prt; this.m = m; this.sht = sht; this.tools = tools; this.sep = sep;
		}
		
		public int CompareTo(object obj)
		{
			Point2d tr1 = bb.TopRight;
			Point2d tr2 = (obj as Result).bb.TopRight;
			// Tops closer than half this box's height count as one row and are sorted by x: with a
			// height of 10, tops at 100 and 104 compare by x.
			if (Calc.Equals(tr1.y, tr2.y, bb.Height * 0.5) )
				return tr1.x.CompareTo(tr2.x);
			else
				return tr1.y.CompareTo(tr2.y);
		}
	}
}
