using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;

namespace MPR
{
    class Mpr
    {
        /// <summary>
        /// Convergence tolerance of the portal, in the same units as the coordinates.
        /// </summary>
        const double SIMPLEX_EPSILON = .01;

        static Vector2d insidePortal(Vector2d v1, Vector2d v2)
        {
            double pdp = v1.PerpendicularDotProduct(v2);
            Vector2d ret = new Vector2d(v1.x - v2.x, v1.y - v2.y);

            // The sign of the cross product picks the rotation so the normal faces toward the
            // origin side of the portal.
            if ( pdp > double.Epsilon )
                    ret.Rotate90();
            else
                    ret.Rotate270();

            return ret;
        }

        static Vector2d outsidePortal(Vector2d v1, Vector2d v2)
        {
            double pdp = v1.PerpendicularDotProduct(v2);
            Vector2d ret = new Vector2d(v1.x - v2.x, v1.y - v2.y);

            // Mirror of insidePortal: the normal faces away from the origin side.
            if (pdp < double.Epsilon)
                ret.Rotate90();
            else 
                ret.Rotate270();

            return ret;
        }

        static bool originInWedge(Vector2d a, Vector2d b, Vector2d c)
        {
            var ab = b - a;
            var ac = a - c;

            // The origin lies in the wedge when it falls on the same side of both edges, or on one
            // of them.
            var cd = (-a).Cross(ab);
            var db = (-c).Cross(ac);

            if (Math.Sign(cd) * Math.Sign(db) < 0)
                return false;
            return true;
        }

        // All three arguments in this function are boundary vectors.
        // So, it becomes a line segment intersection function.
        static bool intersectPortal(Vector2d v0, Vector2d v1, Vector2d v2)
        {
            var v2_ = new Vector2d(0, 0);
            var vd1 = v0;
            var vd2 = v1;
            var vd3 = v2;
            // Eliminate improper cases.
            var v1c1 = (v2_.x - vd3.x) * (vd1.y - vd3.y) - (v2_.y - vd3.y) * (vd1.x - vd3.x);
            var v1c2 = (v2_.x - vd2.x) * (vd1.y - vd2.y) - (v2_.y - vd2.y) * (vd1.x - vd2.x);
            // Zero cross products count as no intersection, so touching or collinear cases return
            // false.
            if (v1c1 != 0 && v1c2 != 0 && v1c1 * v1c2 < 0)
            {
                var v3c1 = (vd2.x - v2_.x) * (vd3.y - v2_.y) - (vd2.y - v2_.y) * (vd3.x - v2_.x);
                // The second orientation is derived from the three already computed instead of a
                // fourth cross product.
                var v3c2 = v3c1 + v1c2 - v1c1;
                if (v3c1 != 0 && v3c2 != 0 && v3c1 * v3c2 < 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calculate the Configuration Space Obstracle
        /// Substraction in the case of the minkowski sum
        /// </summary>
        public static Poly2d Mink(RigidBody b1, RigidBody b2)
        {
            // The cso is all the points now
            List<Point2d> lp = new List<Point2d>();
            foreach (PolyPoint2d p1 in b1.pl.Points)
            {
                foreach (PolyPoint2d pp2 in b2.pl.Points)
                {
                    // Every vertex difference is produced and the convex hull kept; cost is the
                    // product of the vertex counts.
                    lp.Add(new Point2d(p1.x - pp2.x, p1.y - pp2.y));
                }
            }

            Poly2d pl = new Poly2d(ConvexHull2d.GrahamScan(lp));
            pl.Closed = true;

            return pl;
        }

        /// <summary>
        /// Trace the no-fit polygon of two polygons
        /// </summary>
        public static void NFP(Poly2d p1, Poly2d p2, Turtle.Painter pnt=null)
        {
            // First create a list with all points in both polys in the the canonical position
            List<NFPEdge> allpts = new List<NFPEdge>();
            Point2d p1st = null;
            for (int i0 = 0; i0 < p1.NodeCount; ++i0)
            {
                Vector2d diff = new Vector2d(p1[i0 + 1].x - p1[i0].x, p1[i0 + 1].y - p1[i0].y);
                allpts.Add(new NFPEdge(diff, new Line2d(p1[i0], p1[i0 + 1]), 0));
                // The canonical start is the smallest vertex by CompareTo for each polygon.
                if (p1st == null || p1[i0].CompareTo(p1st) < 0)
                {
                    p1st = p1[i0];
                }
            }
            Point2d p2st = null;
            for (int i1 = 0; i1 < p2.NodeCount; ++i1)
            {
                // All points in Poly2 are turned 180 degrees!
                Vector2d diff = new Vector2d(-(p2[i1 + 1].x - p2[i1].x), -(p2[i1 + 1].y - p2[i1].y));
                allpts.Add(new NFPEdge(diff, new Line2d(p2[i1], p2[i1+1]), 1));

                // The second polygon is negated, so its start point and edges are point reflected.
                Point2d p = new Point2d(-p2[i1].x, -p2[i1].y);
                if (p2st == null || p.CompareTo(p2st) < 0)
                {
                    p2st = p;
                }
            }

            // Edges of both polygons merged by direction angle, which traces a convex sum boundary
            // edge by edge.
            allpts.Sort((v1, v2) => v1.v.Angle.CompareTo(v2.v.Angle));

            Point2d orig = new Point2d(p1st.x+p2st.x, p1st.y+p2st.y);

            Point2d NearPoint = null;

            double bestEdgePar1 = 0;
            Point2d bestEdgePt1 = null;
            double bestEdgeDist1 = double.MaxValue;
            int bestEdgeIdx1 = 0;

            double bestEdgePar2 = 0;
            Point2d bestEdgePt2 = null;
            double bestEdgeDist2 = double.MaxValue;
            int bestEdgeIdx2 = 0;


            // Nearest edge tracking is done only when a painter is given; without one the loop
            // just walks the path.
            for (int i = 0; i < allpts.Count; ++i)
            {
                // Paint the extant path
                if (pnt != null)
                {
                    pnt.Color = allpts[i].idx==1?0xff0000:0xffff;
                    pnt.DrawLineT(orig.x, orig.y, orig.x + allpts[i].v.x, orig.y + allpts[i].v.y);

                    // Find the closest edge
                    Line2d l = new Line2d(orig.x, orig.y, orig.x + allpts[i].v.x, orig.y + allpts[i].v.y);
                    Point2d pt = l.ClosestPoint(Point2d.Origo);
                    double dst = pt.SquaredDistance(Point2d.Origo);
                    if (NearPoint == null || dst < NearPoint.SquaredDistance(Point2d.Origo))
                    {
                        NearPoint = pt;
                    }

                    if (allpts[i].idx == 0 && dst < bestEdgeDist1)
                    {
                        bestEdgePt1 = pt;
                        bestEdgeDist1 = dst;
                        bestEdgePar1 = l.Param(bestEdgePt1);
                        bestEdgeIdx1 = i;
                    }

                    if (allpts[i].idx == 1 && dst < bestEdgeDist2)
                    {
                        bestEdgePt2 = pt;
                        bestEdgeDist2 = dst;
                        bestEdgePar2 = l.Param(bestEdgePt2);
                        bestEdgeIdx2 = i;
                    }

                }

                orig = orig + allpts[i].v;
            }

            if (pnt != null)
            {
                // NearPoint is set only inside the painting branch, so marks are drawn only then.
                pnt.DrawMarkT(NearPoint.x, NearPoint.y, Turtle.MarkType.DiagonalCross, 3);

                NearPoint = allpts[bestEdgeIdx1].l.Eval(bestEdgePar1);
                pnt.DrawMarkT(NearPoint.x, NearPoint.y, Turtle.MarkType.DiagonalCross, 3);

                NearPoint = allpts[bestEdgeIdx2].l.Eval(bestEdgePar2);
                pnt.DrawMarkT(NearPoint.x, NearPoint.y, Turtle.MarkType.DiagonalCross, 3);
            }

        }

        internal class NFPEdge
        {
            public Vector2d v;
            public Line2d l;
            public int idx;
            public NFPEdge(Vector2d v, Line2d l, int idx) { this.v = v; this.idx = idx; this.l = l; }
        }

        /// <summary>
        /// Tests if two bodies collide and finds the closest points of both
        /// </summary>
        /// <param name="shape1">The first body</param>
        /// <param name="shape2">The second body</param>
        /// <param name="returnNormal">The vector of the Minkowski difference closest to the origin</param>
        public static bool collideAndFindPoint(RigidBody shape1, RigidBody shape2, ref Vector2d returnNormal, out Vector2d point1, out Vector2d point2, Turtle.Painter pnt=null)
        {
            point1 = new Vector2d();
            point2 = new Vector2d();


            if (pnt != null)
            {
                // Paint the CSO
                pnt.DrawPathT(DALVEREX.DORROTRA.DirectDrawUtil.ToPath(Mink(shape2, shape1)));
            }

            Vector2d v0, v1, v2, v3;
            Vector2d n = new Vector2d();

            v0 = shape1.Center;

            v1 = shape2.Center - v0;

            // Avoid case where centers are overlapped - just move it a bit.
            // Any direction is fine in theory.
            if (v1.SquaredLength < 1e-12)
            {
                v1 = new Vector2d(0.00001, 0);
            }

            // The first support point is searched from the origin toward the Minkowski difference
            // interior.
            n = -v1;
            Vector2d v2a = shape1.Support(-n);
            v3 = shape2.Support(n);
            v2 = v3 - v2a;

            // If the support point does not pass the origin along n, the shapes are separated.
            if (v2.DotProduct(n) <= 0.0f)
                 return false;

            // Second portal vertex is found along the normal of the first ray.
            n = outsidePortal(v2, v1);
            Vector2d v3t = shape1.Support(-n);
            Vector2d v4 = shape2.Support(n);
            Vector2d v1t = v4 - v3t;

            if (v1t.DotProduct(n) <= 0.0f)
                return false;

            int Rcount = 0;

            while (true)
            {
                // The portal normal is chosen on the side facing the origin, depending on whether
                // the origin ray crosses the portal.
                if (!intersectPortal(v1, v1t, v2))
                {
                    // Select a point to check along the current plane.
                    n = insidePortal(v1t, v2);
                }
                else
                {
                    // Select a point to check along the current plane.
                    n = outsidePortal(v1t, v2);
                }
                Vector2d v3ta = shape1.Support(-n);
                Vector2d v4a = shape2.Support(n);
                Vector2d v2t = v4a - v3ta;

                // if the point we just discovered doesn't pass the
                // origin, no collision.
                if (v2t.DotProduct(n) <= 0.0f)
                {
                    // Make the return vector be the vector closest to the origin.
                    Vector2d vi = v2t - v1t;

                    // Projection of the origin onto the line through the last two support points,
                    // giving the closest vector.
                    double ii = -v1t.DotProduct(vi) / vi.DotProduct(vi);

                    returnNormal = v1t + ii * vi;
                    return false;
                }

                // we need to know if the point returned by the support function crossed the
                // central point. If it did, then we have a collision, otherwise
                // we need to keep looking for a possible collision.
                // Stop when the portal no longer moves or after too many iterations.
                if ((v2t - v1t).DotProduct(n) <= SIMPLEX_EPSILON || (++Rcount) > 20)
                {
                    // Find the point closest to the Origin in the projection of the Origin onto the shape.  
                    // Identify the two components of the shape it came from 
                    Vector2d ab = v1t - v2;
                    // Clamped projection of the origin onto the portal segment; t is its parameter
                    // from v2 toward v1t.
                    double t = -v2.DotProduct(ab);
                    if (t <= 0)
                    {
                        t = 0;
                        returnNormal = v2;
                    }
                    else {
                        double denom = ab.DotProduct(ab);
                        if (t >= denom) 
                        { 
                            returnNormal = v1t; 
                            t = 1; }
                        else
                        {
                            t = t / denom;
                            returnNormal = (v2 + t * ab);
                        }
                    }

                    double k = 1 - t;
                    // The same parameter mixes the source support points of each shape, giving
                    // witness points on both bodies.
                    point1 = k * v2a + t * v3t;
                    point2 = k * v3 + t * v4;

                    return true;
                }

                bool iw = originInWedge(v1, v2, v2t);

                // Replace whichever portal vertex keeps the origin inside the new portal.
                if (iw)
                {
                    // Support points of each shape are swapped along with the portal vertex so
                    // witness points stay consistent.
                    v1t = v2t;  v3t = v3ta;  v4 = v4a;
                }
                else
                {
                    if (!originInWedge(v1, v1t, v2t))
                    {
                        // We're in the Area outside the portal
                        break;
                    }
                    else
                    {
                        v2 = v2t; v2a = v3ta; v3 = v4a;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tests the mink diff, shape 1 subtracted from shape 2
        /// </summary>
        public static double PenetrationDistance(RigidBody shape1, RigidBody shape2)
        {
            Vector2d v0, v1, v2, v3;

            v0 = shape1.Center;

            v1 = shape2.Center - v0;

            // Avoid case where centers are overlapped - just move it a bit.
            // Any direction is fine in theory.
            if (v1.SquaredLength < 1e-12)
            {
                v1 = new Vector2d(0.00001, 0);
            }

            Vector2d n = -v1;
            Vector2d v2a = shape1.Support(-n);
            v3 = shape2.Support(n);
            v2 = v3 - v2a;

            // A separating direction found early means no penetration, returned as 0.
            if (v2.DotProduct(n) <= 0.0f)
                return 0;

            n = outsidePortal(v2, v1);
            Vector2d v3t = shape1.Support(-n);
            Vector2d v4 = shape2.Support(n);
            Vector2d v1t = v4 - v3t;

            if (v1t.DotProduct(n) <= 0.0f)
                return 0;

            int Rcount = 0;

            while (true)
            {
                if (!intersectPortal(v1, v1t, v2))
                {
                    // Select a point to check along the current plane.
                    n = insidePortal(v1t, v2);
                }
                else
                {
                    // Select a point to check along the current plane.
                    n = outsidePortal(v1t, v2);
                }
                Vector2d v3ta = shape1.Support(-n);
                Vector2d v4a = shape2.Support(n);
                Vector2d v2t = v4a - v3ta;

                // if the point we just discovered doesn't pass the
                // origin, no collision.
                if (v2t.DotProduct(n) <= 0.0f)
                {
                    return 0;
                }

                if ((v2t - v1t).DotProduct(n) <= SIMPLEX_EPSILON || (++Rcount) > 20)
                {
                    Vector2d point1, point2;
                    // Find the point closest to the Origin (Zero) in the projection of the Origin onto the shape.  
                    // Identify the two components of the shape it came from 
                    Vector2d ab = v1t - v2;
                    double t = -v2.DotProduct(ab);
                    if (t <= 0)
                    {
                        t = 0;
                    }
                    else
                    {
                        double denom = ab.DotProduct(ab);
                        if (t >= denom)
                        {
                            t = 1;
                        }
                        else
                        {
                            t = t / denom;
                        }
                    }

                    double k = 1 - t;
                    point1 = k * v2a + t * v3t;
                    point2 = k * v3 + t * v4;

                    // Check the distance between the two points.

                    return new Point2d(point1.x, point1.y).Distance(new Point2d(point2.x, point2.y));
                }

                bool iw = originInWedge(v1, v2, v2t);

                if (iw)
                {
                    v1t = v2t; v3t = v3ta; v4 = v4a;
                }
                else
                {
                    if (!originInWedge(v1, v1t, v2t))
                    {
                        // We're in the Area outside the portal
                        break;
                    }
                    else
                    {
                        v2 = v2t; v2a = v3ta; v3 = v4a;
                    }
                }
            }

            return 0;
        }

        //! Returns true if the RigidBody's collide.
        /*  This is the meat of the algorithm. A number of optimizations can be
         *  made here, especially with specific implementations of Support(),
         *  notably the ability to store computations from a previous iterations
         *  of the algorithm to use with a specific set of RigidBodies.
         */
        public static bool Overlaps(RigidBody shape1, RigidBody shape2, double acc = SIMPLEX_EPSILON, int iters=20)
        {
            Vector2d v0, v1, v2, v3;

            v0 = shape1.Center;
            v1 = shape2.Center - v0;

            // Avoid case where centers are overlapped - just move it a bit.
            // Any direction is fine in theory.
            if (v1.SquaredLength < 1e-12)
            {
                v1 = new Vector2d(0.00001, 0);
            }

            Vector2d n = -v1;
            v2 = shape1.Support(-n);
            v3 = shape2.Support(n);
            v2 = v3 - v2;

            if (v2.DotProduct(n) <= 0.0f)
                return false;

            n = outsidePortal(v2, v1);
            Vector2d v3t = shape1.Support(-n);
            Vector2d v4 = shape2.Support(n);
            Vector2d v1t = v4 - v3t;

            if (v1t.DotProduct(n) <= 0.0f)
                return false;

            // Count iterations to avoid infinite loops
            int Rcount = 0;

            while (true)
            {
                if (!intersectPortal(v1, v1t, v2))
                {
                    // Select a point to check along the current plane.
                    n = insidePortal(v1t, v2);
                }
                else
                {
                    // Select a point to check along the current plane.
                    n = outsidePortal(v1t, v2);
                }
                Vector2d v3ta = shape1.Support(-n);
                Vector2d v4a = shape2.Support(n);
                Vector2d v2t = v4a - v3ta;

                // if the point we just discovered doesn't pass the
                // origin, no collision.
                if (v2t.DotProduct(n) <= 0.0f)
                    return false;

                if ((v2t - v1t).DotProduct(n) <= acc || (++Rcount) > iters)
                {
                    return true;
                }

                bool iw = originInWedge(v1, v2, v2t);

                if (iw)
                {
                    // Only portal vertices are kept here; no witness points are needed.
                    v1t = v2t; v3t = v3ta;
                }
                else
                {
                    if (!originInWedge(v1, v1t, v2t))
                    {
                        // We're in the Area outside the portal
                        break;
                    }
                    else
                    {
                        v2 = v2t;
                    }
                }

            }

            return false;
        }

        public static bool Overlaps(List<RigidBody> mov, List<RigidBody> lbs)
        {
            foreach (RigidBody b1 in mov)
            {
                foreach (RigidBody b2 in lbs)
                {
                    // Bounding box test first so the exact check runs only for nearby pairs.
                    if (b1.Extents.Overlaps(b2.Extents))
                    {
                        // Only make exact check if the extents overlap
                        if (Mpr.Overlaps(b1, b2, Mpr.SIMPLEX_EPSILON))
                            return true;
                    }
                }
            }

            return false;
        }

    }
}
