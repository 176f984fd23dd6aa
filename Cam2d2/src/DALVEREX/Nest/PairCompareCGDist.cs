/*
 * Keeps the smallest distance found so far between cg1 and cg2 shifted by (dx, dy), so state
 * carries across calls on one instance: IsBetter records each new minimum, and Skip rejects
 * offsets that cannot beat it.
 */
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
    public class PairCompareCGDist : PairCompare
    {
        double cgdist = double.MaxValue;

        public PairCompareCGDist(Extents2d box1, Extents2d box2, Point2d cg1, Point2d cg2, double area1, double area2) :
            base(box1, box2, cg1, cg2, area1, area2)
        {
        }

        public override bool IsBetter(double dx, double dy, Point2d pos)
        {
            Point2d cg = new Point2d(cg2.x + dx, cg2.y + dy);
            double ldist = cg1.Distance(cg);
            if (ldist < cgdist)
            {
                cgdist = ldist;
                return true;
            }
            return false;
        }

        public override bool Skip(double dx, double dy)
        {
            Point2d cg = new Point2d(cg2.x + dx, cg2.y + dy);
            // An equal distance is skipped too, since IsBetter accepts only a strictly smaller
            // one.
            return cg1.Distance(cg) >= cgdist;
        }
    }
}
