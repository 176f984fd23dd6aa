/*
 * Holds one candidate corner for placing a part, with its action, split, merge, position, rotation
 * flag and top value, and ranks candidates for sorting. CompareTo orders by split ascending, then
 * merge descending, then top, y and x ascending, treating values that Calc.Equals matches as ties.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
    public class SWCorner : IComparable
    {
        public SWAction action;
        public int split;
        public double merge;
        public Point2d pos;
        public bool rot;
        public double top;

        public SWCorner(SWAction action, int split, double merge, Point2d pos, bool rot, double top)
        {
            this.action = action;
            this.split = split;
            this.merge = merge;
            this.pos = pos;
            this.rot = rot;
            this.top = top;
        }

        public int CompareTo(object obj)
        {
            SWCorner swCorner = obj as SWCorner;
            if (split == swCorner.split)
            {
                if (Calc.Equals(merge, swCorner.merge))
                {
                    if (Calc.Equals(top, swCorner.top))
                    {
                        if (Calc.Equals(pos.y, swCorner.pos.y))
                            return pos.x.CompareTo(swCorner.pos.x);
                        return pos.y.CompareTo(swCorner.pos.y);
                    }
                    return top.CompareTo(swCorner.top);
                }
                // Reversed operands make a larger merge sort first: merge 5 comes before merge 3
                // when the splits are equal.
                return swCorner.merge.CompareTo(merge);
            }
            return split.CompareTo(swCorner.split);
        }
    }
}
