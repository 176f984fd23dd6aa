/*
 * A 50 by 50 spatial grid of arcs measures how close a bridge geometry lies to the arcs added so
 * far. GetDistance widens a search box around the geometry's extents one cell size at a time. In
 * each round it only pairs grid arcs with arcs from the geometry's own lookup grid whose padded
 * extents overlap. FindClosestUnused runs this over every unused geometry and passes the best
 * distance so far as the stop distance, so later searches give up sooner.
 */
using DALVEREX.Genamo;
using System.Collections.Generic;

namespace Cam2d2
{
    public class BridgePolyDistanceLookup
    {
        GeometryGrid2d<Arc2d> grid;
        double gridSize;
        const int gridCount = 50;

        public BridgePolyDistanceLookup(Extents2d ext)
        {
            grid = new GeometryGrid2d<Arc2d>(ext, gridCount, gridCount);
            // The cell size is the smaller cell side. For example, extents of 200 by 100 give
            // min(4, 2) = 2, which serves as both the search step and the first tolerance.
            gridSize = System.Math.Min(ext.Width/50,ext.Height/50);
        }
        public void Add(Arc2d arc)
        {
            arc.Tag = arc.Extents;
            grid.Add(arc);
        }


        public List<Arc2d> CollectArcs(Extents2d ext)
        {
            return grid.Collect(ext);
        }

        public void Add(Poly2d ply)
        {
            foreach (Arc2d arc in ply)
            {
                arc.Tag = arc.Extents;
                grid.Add(arc);
            }
        }
        public bool GetDistance(Bridge2Geometry bg, out double dist, double stopDistance)
        {
            Extents2d ext = new Extents2d(bg.Extents);
            double g = gridSize;
            ext.Offset(g);

            dist = double.MaxValue;

            // The search runs at most gridCount rounds, each one cell wider than the last.
            for (int i = 0; i < gridCount; i++)
            {
                var list = grid.Collect(ext);
                double d = double.MaxValue;
                foreach (Arc2d a in list)
                {
                    Extents2d aext = a.Extents;
                    aext.Offset(g);
                    foreach (Arc2d ag in bg.LookupGrid.Collect(aext))
                    {
                        double dd = Distance2d.ArcArc(a,ag,false);
                        // Pairs farther apart than the current tolerance g are ignored, so the
                        // first round with any hit returns the smallest distance found within that
                        // tolerance.
                        if (dd > g)
                            continue;

                        if (dd < d)
                        {
                            d = dd;
                        }
                    }
                }
                // With no hit, the box and tolerance grow by one cell unless g already exceeds
                // stopDistance. For example, with a cell size of 2 and a stop distance of 5,
                // rounds run at g = 2, 4 and 6, and at 6 the search stops and reports no distance.
                if (d == double.MaxValue)
                {
                    if (g > stopDistance)
                        break;

                    ext.Offset(gridSize);
                    g += gridSize;
                    continue;
                }
                dist = d;
                break;
            }
            return (dist != double.MaxValue);
        }

        public bool FindClosestUnused(List<Bridge2Geometry> geoms, out int mergeIndex, out double bestDist)
        {
            bestDist = double.MaxValue;
            mergeIndex = -1;
            for (int i = 0; i < geoms.Count; i++)
            {
                Bridge2Geometry bg = geoms[i];
                if (bg.Used == false)
                {
                    double dist;
                    // The running best distance is the stop distance, so a geometry that cannot be
                    // reached within it stops early. The first search starts at MaxValue and may
                    // use every round.
                    if (GetDistance(bg, out dist,bestDist))
                    {
                        if (dist < bestDist)
                        {

                            bestDist = dist;
                            mergeIndex = i;
                        }
                    }
                }
            }
            // When no unused geometry had an arc in range, mergeIndex stays -1 and bestDist stays
            // MaxValue.
            return (mergeIndex >= 0);
        }
    }
}
