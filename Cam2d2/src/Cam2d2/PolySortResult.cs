using DALVEREX.Genamo;
using System.Collections.Generic;

namespace Cam2d2
{
	/// <summary>
	/// What an IPolySorter gives back: the polys in cutting order and the tool position it
	/// started from.
	/// </summary>
	public class PolySortResult
	{
		public List<Poly2d> Polys;
		public Point2d ToolPos;

		public PolySortResult(List<Poly2d> polys, Point2d toolpos)
		{
			Polys = polys;
			ToolPos = toolpos;
		}
	}
}
