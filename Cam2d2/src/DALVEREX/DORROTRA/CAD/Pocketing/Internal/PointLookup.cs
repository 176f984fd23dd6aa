/*
 * Maps 2D points to values with tolerance: each value is stored as the tag of a copy of its point
 * in a KD tree, and Lookup returns the distinct values whose points fall in a small square around
 * the query point.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD.Pocketing.Internal {

    public class PointLookup<T> {
        KDTree2d<Point2d> lookup = new KDTree2d<Point2d>();

        public int Count {
            get { return lookup.Count; }
        }

        /// <summary>
        /// The point is cloned by the lookup.
        /// </summary>
        public void Add(Point2d point, T t) {
            // Tagging a copy leaves the caller's point and its Tag untouched.
            var clone = new Point2d(point);
            clone.Tag = t;
            lookup.Insert(clone);
        }

        public Set<T> Lookup(Point2d point) {
            List<Point2d> points = new List<Point2d>();
            // The box is ±0.0001 on each axis, the same tolerance SliceRegion uses to split and
            // clean outline pieces.
            double d = 0.0001;
            lookup.GetRange(point.x - d, point.y - d, point.x + d, point.y + d, ref points);
            Set<T> result = new Set<T>();
            // The set folds duplicates, so a value stored at two nearby points comes back once.
            foreach(var p in points)
                result.Add((T)p.Tag);
            return result;
        }

        public override string ToString() {
            return string.Format("{0} points", Count);
        }
    }

}
