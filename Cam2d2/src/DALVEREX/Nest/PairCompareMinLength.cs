/*
 * Scores an offset (dx, dy) of the second box by the perimeter of the box that encloses both
 * boxes. A smaller perimeter wins, and on an exactly equal perimeter the closer centres win.
 * IsBetter stores the best perimeter and centre distance across calls, and Skip compares a
 * candidate against that stored best.
 */
using System;
using System.Linq;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
    public class PairCompareMinLength : PairCompare
    {
        double cgdist;
        /// <summary>
        /// Starting at double.MaxValue makes the first call to IsBetter always win and set cgdist.
        /// </summary>
        double length = double.MaxValue;

        public PairCompareMinLength(Extents2d box1, Extents2d box2, Point2d cg1, Point2d cg2, double area1, double area2) :
            base(box1, box2, cg1, cg2, area1, area2)
        {
        }

        public override bool IsBetter(double dx, double dy, Point2d pos)
        {
            double left = Math.Min(box1.Left, box2.Left + dx);
            double right = Math.Max(box1.Right, box2.Right + dx);
            double bottom = Math.Min(box1.Bottom, box2.Bottom + dy);
            double top = Math.Max(box1.Top, box2.Top + dy);
            // With box1 from 0 to 10 on both axes, box2 from 0 to 4 on both axes, dx=10 and dy=0:
            // left=0, right=14, bottom=0, top=10, so llength=28+20=48.
            double llength = (right - left) * 2 + (top - bottom) * 2;
            if (llength < length)
            {
                length = llength;

                Point2d cg = new Point2d(cg2.x + dx, cg2.y + dy);
                cgdist = cg1.Distance(cg);
                return true;
            }
            else if (llength == length)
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
            double left = Math.Min(box1.Left, box2.Left + dx);
            double right = Math.Max(box1.Right, box2.Right + dx);
            double bottom = Math.Min(box1.Bottom, box2.Bottom + dy);
            double top = Math.Max(box1.Top, box2.Top + dy);
            // Only a strictly longer perimeter is skipped, so equal ones still reach the tie-break
            // in IsBetter.
            return (right - left) * 2 + (top - bottom) * 2 > length;
        }
    }
}
