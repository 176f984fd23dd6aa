/*
 * Finds where a region's outlines cross the integer horizontal rows, orders the crossings row by
 * row from bottom to top and left to right, and tags them alternately Left and Right so that
 * consecutive pairs bound the spans inside the region.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD.Pocketing.Internal {

    public class Connection {
        public readonly SlicePoint SlicePoint;
        public readonly Side Side;
        public bool Used;

        public Connection(SlicePoint pt, Side side) {
            SlicePoint = pt;
            Side = side;
        }

        public static List<Connection> Slice(Region2d  region) {
            var slices = SlicePoint.Slice(region);
            SortSlices(slices);
            return BuildConnectionList(slices);
        }

        static List<Connection> BuildConnectionList(List<SlicePoint> slices) {
            var _connections = new List<Connection>();
            // The flag is not reset at a new row; it alternates over the whole sorted list.
            bool left = true;
            foreach(var point in slices) {
                _connections.Add(new Connection(point, left ? Side.Left : Side.Right));
                left = !left;
            }
            return _connections;
        }

        static void SortSlices(List<SlicePoint> slices) {
            slices.Sort((p1, p2) => {
                // Y values within 0.001 count as one row and X orders the row, so (3, 2.0004)
                // sorts before (5, 2.0).
                if(Calc.Equals(p1.Point.Y, p2.Point.Y, 0.001))
                    return p1.Point.X.CompareTo(p2.Point.X);
                else
                    return p1.Point.Y.CompareTo(p2.Point.Y);
            });            
        }

        public override string ToString() {
            return string.Format("{0}  {1}  {2}", Used ? "X" : " ", Side, SlicePoint);
        }

        public override bool Equals(object obj) {
            var other = obj as Connection;
            if(other == null)
                return false;
            return Side == other.Side && Used == other.Used && SlicePoint.Equals(other.SlicePoint);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

    }

}
