using System.Collections.Generic;
using Clipper2Lib;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// The area a region covers when it is moved along a vector: each outline's Minkowski sum
    /// with the segment of the move, united with the region at its start and at its end.
    /// </summary>
    public static class SweepArea2d
    {
        public static Region2d Compute(Region2d region, Vector2d sweep, bool union)
        {
            PathD move = new PathD();
            move.Add(new PointD(0, 0));
            move.Add(new PointD(sweep.x, sweep.y));
            PathsD all = new PathsD();
            // outlines counter clockwise, holes clockwise, as the sums (counter clockwise) wind
            Region2d normal = new Region2d(region);
            normal.Normalize();
            foreach (PathD p in normal.ToPaths())
            {
                all.Add(p);
                PathD moved = new PathD(p.Count);
                foreach (PointD pt in p)
                    moved.Add(new PointD(pt.x + sweep.x, pt.y + sweep.y));
                all.Add(moved);
                all.AddRange(Minkowski.Sum(move, p, true, Region2d.Precision));
            }
            if (!union)
                return Region2d.FromPaths(all);
            return Region2d.FromPaths(Clipper2Lib.Clipper.BooleanOp(ClipType.Union, all, null, FillRule.NonZero, Region2d.Precision));
        }
    }
}
