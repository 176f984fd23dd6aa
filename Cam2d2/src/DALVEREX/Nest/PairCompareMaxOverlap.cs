/*
 * Scores an offset (dx, dy) of the second box by the area of its intersection with the first box.
 * A larger area wins, and on equal area the closer centres win. IsBetter updates the stored best
 * area and centre distance, and Skip tests an offset against that best without changing it, so
 * calls on one instance build on each other. OverlapArea gives the same area and leaves the state
 * untouched.
 */
using System;
using System.Linq;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
    public class PairCompareMaxOverlap : PairCompare
    {
        double cgdist;
        /// <summary>
        /// Starting at double.MinValue lets the first call to IsBetter always win and set both area
        /// and cgdist.
        /// </summary>
        double area = double.MinValue;
        
        public PairCompareMaxOverlap(Extents2d box1, Extents2d box2, Point2d cg1, Point2d cg2, double area1, double area2) :
            base(box1, box2, cg1, cg2, area1, area2)
        {
        }

        public override bool IsBetter(double dx, double dy, Point2d pos)
        {
            double left = Math.Max(box1.Left, box2.Left + dx);
            double right = Math.Min(box1.Right, box2.Right + dx);
            double bottom = Math.Max(box1.Bottom, box2.Bottom + dy);
            double top = Math.Min(box1.Top, box2.Top + dy);
            // With box1 from 0 to 10 on both axes, box2 from 0 to 4 on both axes, dx=8 and dy=0:
            // left=8, right=10, bottom=0, top=4, so larea=8.
            double larea = (right - left) * (top - bottom);
            if (larea > area)
            {
                area = larea;

                Point2d cg = new Point2d(cg2.x + dx, cg2.y + dy);
                cgdist = cg1.Distance(cg);
                return true;
            }
            else if (larea == area)
            {
                Point2d cg = new Point2d(cg2.x + dx, cg2.y + dy);
                double ldist = cg1.Distance(cg);
                if (ldist < cgdist)
                {
                    cgdist = ldist;
                    return true;
                }
            }
            return false;
        }

        public override bool Skip(double dx, double dy)
        {
            double left = Math.Max(box1.Left, box2.Left + dx);
            double right = Math.Min(box1.Right, box2.Right + dx);
            double bottom = Math.Max(box1.Bottom, box2.Bottom + dy);
            double top = Math.Min(box1.Top, box2.Top + dy);
            // An equal area is not skipped, because IsBetter can still accept it on a shorter
            // centre distance.
            return (right - left) * (top - bottom) < area;
        }

        public double OverlapArea(double dx, double dy)
        {
            double left = Math.Max(box1.Left, box2.Left + dx);
            double right = Math.Min(box1.Right, box2.Right + dx);
            double bottom = Math.Max(box1.Bottom, box2.Bottom + dy);
            double top = Math.Min(box1.Top, box2.Top + dy);
            return (right - left) * (top - bottom);
        }
    }
}
