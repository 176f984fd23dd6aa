/*
 * Finds every point where a region's outline edges meet a horizontal line at an integer Y. Each
 * edge is tested against each integer row its extents reach; endpoints lying on a row are taken
 * directly, tangent touches of curved edges are dropped, and repeated X values on a row are
 * reduced to one. Each hit records its poly and edge index along with a copy of the point.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD.Pocketing.Internal {

    public class SlicePoint {

        static bool EqualDoubles(double a, double b) {
            return Math.Abs(a - b) < 1e-5;
        }

        static bool EqualPoints(Point2d a, Point2d b) {
            return EqualDoubles(a.x, b.x) && EqualDoubles(a.y, b.y);
        }

        public readonly Poly2d Poly;
        public readonly int ArcIndex;
        Point2d point;

        public Point2d Point {
            get { return point; }
        }

        public SlicePoint(Poly2d poly, int arcIndex, Point2d point) {
            Poly = poly;
            ArcIndex = arcIndex;
            this.point = new Point2d(point);
        }

        /// <summary>
        /// Points match within 1e-5 per axis; GetHashCode leaves the point out, so near-equal
        /// points still hash alike.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as SlicePoint;
            if(other == null)
                return false;
            bool b1 = Poly == other.Poly;
            bool b2 = ArcIndex == other.ArcIndex;
            bool b3 = EqualPoints(Point, other.Point);
            return b1 && b2 && b3;
        }

        public override int GetHashCode() {
            return Poly.GetHashCode() + ArcIndex.GetHashCode();
        }

        public override string ToString() {
            return string.Format("slice {0}", point);
        }

        public static List<SlicePoint> Slice(Region2d region) {
            return new List<SlicePoint>(FindEverySlice(region));
        }

        static List<SlicePoint> FindEverySlice(Region2d region) {
            var slices = new List<SlicePoint>();
            foreach(var poly in region)
                AddPolySlices(slices, poly);
            return slices;
        }

        static void AddPolySlices(List<SlicePoint> slices, Poly2d poly) {
            for(int i = 0; i < poly.EdgeCount; i++) {
                var arc = poly.Arc(i);
                int lowY, highY;
                FindLowHighYFromArc(arc, out lowY, out highY);
                for(int y = lowY; y <= highY; y++)
                    foreach(var pt in CutArc(y, arc))
                        slices.Add(new SlicePoint(poly, i, pt));
            }
        }

        static void FindLowHighYFromArc(Arc2d arc, out int lowY, out int highY) {
            var ext = arc.Extents;
            lowY = (int)Math.Floor(ext.Bottom);
            // Rows run from floor(bottom) to floor(top + 1), one past the top; e.g. extents 0.3 to
            // 2.7 test rows 0 to 3, and rows without a hit add nothing.
            highY = (int)Math.Floor(ext.Top + 1);
        }

        static List<Point2d> CutArc(int y, Arc2d arc) {
            var pts = new List<Point2d>();
            // Endpoints on the row are added directly; if the intersection also reports them, the
            // X-based removal below drops the copy.
            if(Calc.Equals(arc.Start.y, y))
                pts.Add(arc.Start);
            if(Calc.Equals(arc.End.y, y))
                pts.Add(arc.End);
            var line = new Line2d(0, y, 1, y);
            var result = Intersect2d.ArcLine(arc, line);
            // A single hit on a curved edge whose circle lies at exactly radius distance from the
            // row line is a tangent touch, not a crossing, so it is discarded.
            if(result.Count == 1 &&
                arc.Linear == false &&
                Calc.Equals(line.DistanceInfinite(arc.Center), arc.Radius, 1e-6)) {
                    result.Clear();
                }
            pts.AddRange(result);
            RemoveDuplicatePoints(pts);
            return pts;
        }

        static void RemoveDuplicatePoints(List<Point2d> pts) {
            // All points share the row's Y, so sorting and comparing by X alone finds duplicates;
            // each pass removes one and the scan restarts until none are left.
            pts.Sort((p1, p2) => { return p1.x.CompareTo(p2.x); });
            while(DuplicateRemoved(pts)) { }
        }

        static bool DuplicateRemoved(List<Point2d> pts) {
            for(int i = 0; i < pts.Count - 1; i++) {
                if(Calc.Equals(pts[i].x, pts[i + 1].x)) {
                    pts.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }
    }

}
