/*
 * Chooses placements by the overlap value that g3.OverlapArea returns for g2 at pos, keeping the
 * largest. When Calc.Equals judges a value equal to the best, the shorter distance between cg1 and
 * the shifted cg2 wins. Skip uses the bounding-box intersection for (dx, dy) rather than the
 * grids, and tests it against the best grid value stored by IsBetter. The grids come in through
 * the constructor.
 */
using System;
using System.Linq;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.Nest2;

namespace DALVEREX.Nest
{
    public class PairCompareMinWaste : PairCompare
    {
        SpanGrid2 g1;
        SpanGrid2 g2;
        SpanGrid2 g3;
        double area = double.MinValue;
        double cgdist = double.MaxValue;
        
        public PairCompareMinWaste(Extents2d box1, Extents2d box2, Point2d cg1, Point2d cg2, double area1, double area2,
            SpanGrid2 g1, SpanGrid2 g2, SpanGrid2 g3) :
            base(box1, box2, cg1, cg2, area1, area2)
        {
            this.g1 = g1;
            this.g2 = g2;
            this.g3 = g3;
        }

        public override bool IsBetter(double dx, double dy, Point2d pos)
        {
            // The grid value depends on pos, while the centre distance below uses dx and dy.
            double overlap = g3.OverlapArea(g2, pos);

            // The tie test comes before the greater-than test, so a value that Calc.Equals counts
            // as equal is never treated as a new best area.
            if (Calc.Equals(overlap, area))
            {
                Point2d cg = new Point2d(cg2.x + dx, cg2.y + dy);
                double dist = cg1.Distance(cg);
                if (dist < cgdist)
                {
                    cgdist = dist;
                    return true;
                }
                return false;
            }
            else if (overlap > area)
            {
                // cgdist is set to this best's centre distance, so a later tie is judged against it.
                area = overlap;
                cgdist = cg1.Distance(new Point2d(cg2.x + dx, cg2.y + dy));
                return true;
            }

            return false;
        }

        public override bool Skip(double dx, double dy)
        {
            double left = Math.Max(box1.Left, box2.Left + dx);
            double right = Math.Min(box1.Right, box2.Right + dx);
            double bottom = Math.Max(box1.Bottom, box2.Bottom + dy);
            double top = Math.Min(box1.Top, box2.Top + dy);
            // With box1 from 0 to 10 on both axes, box2 from 0 to 4 on both axes and dx=8: the box
            // product is 2*4=8, so this offset is skipped once the stored area is above 8.
            return (right - left) * (top - bottom) < area;
        }
    }
}
