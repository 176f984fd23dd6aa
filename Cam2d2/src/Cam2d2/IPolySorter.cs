/*
 * Implementers sort Poly2d items using toolpos and lastpos and return a PolySortResult;
 * removecross defaults to true.
 */
using DALVEREX.Genamo;
using System.Collections.Generic;
using System.Runtime.Versioning;

namespace Cam2d2
{
	public interface IPolySorter
	{
		PolySortResult SortPolys(IEnumerable<Poly2d> polys, Point2d toolpos, Point2d lastpos, bool removecross = true);
	}
}
