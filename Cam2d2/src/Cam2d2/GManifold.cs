/*
 * Bundles two points, p1 and p2, and a vector n into one record with public fields.
 */
using DALVEREX.Genamo;

namespace Cam2d2 {
    internal class GManifold {
        public Point2d p1, p2;
        public Vector2d n;
        public GManifold(Point2d p1, Point2d p2, Vector2d n) {
            this.p1 = p1;
            this.p2 = p2;
            this.n = n;
        }
    }
}
