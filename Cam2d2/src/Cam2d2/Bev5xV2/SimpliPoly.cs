/*
 * Estimates a per-point curvature or turning measure along 2D and 3D polylines, returning one
 * value per point with unfilled points left at zero. Curvature treats sliding windows of points as
 * quartic Bézier control points and applies the parametric curvature formula, taking analytic
 * first and second derivatives from getDiff1 and getDiff2 through getCurvature. Curvature2 uses
 * the circle through each point and its neighbours. Curvature3 and Curvature4 use the angle
 * between incoming and outgoing segment vectors, and Curvature4 averages over several neighbour
 * spans through the clamping GetAngle helpers. No state is shared between calls.
 */
using System;
using System.Collections.Generic;

namespace Cam2d2.Bev5xV2
{
    class SimpliPoly
    {
        // For cubic splines
        static private double getDiff1(double u, List<double> v, int k, int i)
        {
            double acc = 0;

            // Returns the first derivative in u of a Bézier segment whose k control points are
            // v[i]..v[i+k-1], so v[i+k-1] must exist. Any k outside 1..6 yields 0.
            switch (k)
            {
                case 1:
                    acc = 1.0;
                    break;
                case 2:
                    acc = -v[i] + v[i + 1];
                    break;
                case 3:
                    acc = -2.0 * (1.0 - u) * v[i] - 2.0 * u * v[i + 1] + 2.0 * (1.0 - u) * v[i + 1] + 2.0 * u * v[i + 2];
                    break;
                case 4:
                    acc = -3.0 * Math.Pow(1.0 - u, 2.0) * v[i] - 6.0 * (1.0 - u) * u * v[i + 1] + 3.0 * Math.Pow(1.0 - u, 2.0) * v[i + 1] - 3.0 * Math.Pow(u, 2.0) * v[i + 2] + 6.0 * (1.0 - u) * u * v[i + 2] + 3.0 * Math.Pow(u, 2.0) * v[i + 3];
                    break;
                case 5:
                    // At u = 0 this reduces to 4(v[i+1] - v[i]), the tangent at the start of the
                    // window.
                    acc = -4.0 * Math.Pow(1.0 - u, 3.0) * v[i] - 12.0 * Math.Pow(1.0 - u, 2.0) * u * v[i + 1] + 4.0 * Math.Pow(1.0 - u, 3.0) * v[i + 1] - 12.0 * (1.0 - u) * Math.Pow(u, 2.0) * v[i + 2] + 12.0 * Math.Pow(1.0 - u, 2.0) * u * v[i + 2] - 4.0 * Math.Pow(u, 3.0) * v[i + 3] + 12.0 * (1.0 - u) * Math.Pow(u, 2.0) * v[i + 3] + 4 * Math.Pow(u, 3.0) * v[i + 4];
                    break;
                case 6:
                    acc = 0.0;
                    break;


            }
            return acc;
        }

        // For cubic bezier
        static private double getDiff2(double u, List<double> v, int k, int i)
        {
            double acc = 0;

            // Second derivative in u of the same k-point segment. Case 2 is zero because a
            // two-point segment is straight, and case 3 is the constant 2(v[i] - 2v[i+1] +
            // v[i+2]).
            switch (k)
            {
                case 1:
                    acc = 1.0;
                    break;
                case 2:
                    acc = 0;
                    break;
                case 3:
                    acc = 2 * v[i] - 4 * v[i + 1] + 2 * v[i + 2];
                    break;
                case 4:
                    acc = 6 * (1 - u) * v[i] + 6 * u * v[i + 1] - 6 * (1 - u) * v[i + 1] - 6 * (1 - u) * v[i + 1] - 6 * u * v[i + 2] - 6 * u * v[i + 2] + 6 * (1 - u) * v[i + 2] + 6 * u * v[i + 3];
                    break;
                case 5:
                    // At u = 0.5 every weight term is 0.25, so this becomes 3v[i] - 6v[i+2] +
                    // 3v[i+4].
                    acc = 12 * Math.Pow(1 - u, 2.0) * v[i] + 24 * (1 - u) * u * v[i + 1] - 24.0 * Math.Pow(1 - u, 2) * v[i + 1] + 12.0 * Math.Pow(u, 2.0) * v[i + 2] - 48 * (1 - u) * u * v[i + 2] + 12.0 * Math.Pow(1 - u, 2) * v[i + 2] - 24.0 * Math.Pow(u, 2) * v[i + 3] + 24 * (1 - u) * u * v[i + 3] + 12.0 * Math.Pow(u, 2) * v[i + 4];
                    break;
                case 6:
                    acc = 0.0;
                    break;
            }
            return acc;
        }

        // Take x and y slice data and return curvature
        static private double getCurvature(double u, List<double> x, List<double> y, int k, int i)
        {
            double acc = 0;

            double diff1X = getDiff1(u, x, k, i);
            double diff1Y = getDiff1(u, y, k, i);

            // Plane curvature |x'y'' - x''y'| / (x'^2 + y'^2)^1.5, with the sign dropped below. If
            // both first derivatives are zero, the double division yields NaN or infinity rather
            // than throwing.
            acc = (diff1X * getDiff2(u, y, k, i) - getDiff2(u, x, k, i) * diff1Y) / Math.Pow((Math.Pow(diff1X, 2.0) + Math.Pow(diff1Y, 2.0)), 3.0 / 2.0);

            if (acc < 0)
                return -acc;
            else
                return acc;
        }

        public static List<double> Curvature(DALVEREX.Genamo.Poly2d pl)
        {
            // Collects the polyline's vertices so the list overload does the work.
            List<DALVEREX.Genamo.Point2d> pts = new List<DALVEREX.Genamo.Point2d>();
            foreach (DALVEREX.Genamo.PolyPoint2d pp in pl.Points)
                pts.Add(pp);
            return Curvature(pts);
        }

        public static List<double> Curvature(List<DALVEREX.Genamo.Point2d> pts)
        {
            List<double> curRt = new List<double>();

            List<double> x = new List<double>();
            List<double> y = new List<double>();

            // Builds one zero slot per point plus separate coordinate lists, which is the form the
            // derivative helpers index.
            for (int i = 0; i < pts.Count; i++)
            {
                curRt.Add(0);
                x.Add(pts[i].x);
                y.Add(pts[i].y);
            }

            int k = 5;
            // Window i uses points i..i+4 as quartic control points and credits its samples at u =
            // 0.25, 0.5 and 0.75 to points i+1, i+2 and i+3. Windows start only at 0..Count-6, so
            // fewer than six points gives all zeros. With 7 points, windows 0 and 1 run: indices 1
            // and 4 get one sample, 2 and 3 get two, and 0, 5 and 6 stay 0.
            for (int i = 0; i < pts.Count - k; i++)
            {
                curRt[i + 1] += getCurvature(0.25, x, y, k, i);
                curRt[i + 2] += getCurvature(0.5, x, y, k, i);
                curRt[i + 3] += getCurvature(0.75, x, y, k, i);
            }

            // Every entry is divided by 3, including those near the ends that received fewer than
            // three samples.
            for (int i = 0; i < curRt.Count; i++)
            {
                curRt[i] = curRt[i] / 3;
            }
            return curRt;
        }

        // Slow. Lots of garbage
        public static List<double> Curvature2(List<DALVEREX.Genamo.Point2d> pts)
        {
            List<double> curRt = new List<double>();
            for (int i = 0; i < pts.Count; i++)
                curRt.Add(0);

            for (int i = 1; i < pts.Count - 1; i++)
            {
                // Curvature is the reciprocal radius of the circle through the point and its two
                // neighbours. Collinear triples (arc.Linear) and both end points stay 0.
                DALVEREX.Genamo.Arc2d arc = DALVEREX.Genamo.Arc2d.Create3p(pts[i - 1], pts[i], pts[i + 1]);
                if (!arc.Linear)
                {
                    curRt[i] = 1.0 / arc.Radius;
                }
            }

            return curRt;

        }



        public static List<double> Curvature3(DALVEREX.Genamo.Poly3d pl)
        {
            List<double> curRt = new List<double>();
            foreach (DALVEREX.Genamo.Point3d p in pl.Points)
                curRt.Add(0);

            for (int i = 1; i < pl.NodeCount - 1; i++)
            {
                DALVEREX.Genamo.Point3d p1 = pl.Points[i - 1];
                DALVEREX.Genamo.Point3d p2 = pl.Points[i];
                DALVEREX.Genamo.Point3d p3 = pl.Points[i + 1];
                // The angle depends only on segment directions, not on their lengths.
                DALVEREX.Genamo.Vector3d v1 = new DALVEREX.Genamo.Vector3d(p1, p2);
                DALVEREX.Genamo.Vector3d v2 = new DALVEREX.Genamo.Vector3d(p2, p3);
                curRt[i] = v1.Angle(v2);  // Will be 0 for no change to 180 for complete reversal
            }

            return curRt;
        }

        public static List<double> Curvature4(DALVEREX.Genamo.Poly3d pl, int steps = 1)
        {
            List<double> curRt = new List<double>();
            foreach (DALVEREX.Genamo.Point3d p in pl.Points)
                curRt.Add(0);

            // Raising steps to 1 guarantees at least one span is sampled and keeps the division
            // below nonzero.
            if (steps < 1)
                steps = 1;
            for (int i = 1; i < pl.NodeCount - 1; i++)
            {
                double ang = 0;
                for (int j = 1; j <= steps; j++)
                {
                    // Span j compares i-j→i with i→i+j. For example, with steps = 2 at i = 1 this
                    // averages the angle over points 0,1,2 with the angle over 0,1,3, because i-2
                    // clamps to 0 in GetAngle.
                    ang += GetAngle(pl, i, i - j, i + j);
                }
                curRt[i] = ang / steps;

            }

            return curRt;
        }

        public static List<double> Curvature4(DALVEREX.Genamo.Poly2d pl, int steps = 1)
        {
            List<double> curRt = new List<double>();
            foreach (DALVEREX.Genamo.PolyPoint2d p in pl.Points)
                curRt.Add(0);

            if (steps < 1)
                steps = 1;
            // Same averaging as the Poly3d overload, but the 2D GetAngle measures with
            // SmallestAngle.
            for (int i = 1; i < pl.NodeCount - 1; i++)
            {
                double ang = 0;
                for (int j = 1; j <= steps; j++)
                {
                    ang += GetAngle(pl, i, i - j, i + j);
                }
                curRt[i] = ang / steps;

            }

            return curRt;
        }


        private static double GetAngle(DALVEREX.Genamo.Poly2d pl, int i, int iprv, int inxt)
        {
            // Neighbours outside the polyline are clamped to the first or last node. Callers pass
            // 1 ≤ i ≤ NodeCount-2, so clamping never makes iprv or inxt equal i and neither vector
            // collapses through clamping alone.
            while (iprv < 0)
                iprv++;
            while (inxt >= pl.NodeCount)
                inxt--;

            DALVEREX.Genamo.Point2d p0 = pl.Points[iprv];
            DALVEREX.Genamo.Point2d p1 = pl.Points[i];
            DALVEREX.Genamo.Point2d p2 = pl.Points[inxt];
            DALVEREX.Genamo.Vector2d v1 = new DALVEREX.Genamo.Vector2d(p0, p1);
            DALVEREX.Genamo.Vector2d v2 = new DALVEREX.Genamo.Vector2d(p1, p2);
            return v1.SmallestAngle(v2);  // Will be 0 for no change to 180 for complete reversal
        }


        private static double GetAngle(DALVEREX.Genamo.Poly3d pl, int i, int iprv, int inxt)
        {
            // Same clamping as the Poly2d overload, with the 3D vectors compared by Angle.
            while (iprv < 0)
                iprv++;
            while (inxt >= pl.NodeCount)
                inxt--;

            DALVEREX.Genamo.Point3d p0 = pl.Points[iprv];
            DALVEREX.Genamo.Point3d p1 = pl.Points[i];
            DALVEREX.Genamo.Point3d p2 = pl.Points[inxt];
            DALVEREX.Genamo.Vector3d v1 = new DALVEREX.Genamo.Vector3d(p0, p1);
            DALVEREX.Genamo.Vector3d v2 = new DALVEREX.Genamo.Vector3d(p1, p2);
            return v1.Angle(v2);  // Will be 0 for no change to 180 for complete reversal
        }

    }
}
