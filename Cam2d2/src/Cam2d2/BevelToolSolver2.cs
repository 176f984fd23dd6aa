/*
 * Finds two rotation angles for a head with a major and a minor axis that turn a tool pointing
 * along -Z onto a target direction: first by beta about the minor axis, then by alpha about the
 * major axis. A turn about an axis keeps the angle to that axis. So the direction between the two
 * turns must keep the target's angle to the major axis and -Z's angle to the minor axis.
 * FindVectorsWithAnglesTo finds such unit vectors, and each one yields a candidate pair that is
 * kept only if it reproduces the target. BevelToolSolver2 and ABSolver run the same steps and
 * differ in accepted error and in how the result array is sized.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace Cam2d2
{
    /// <summary>
    /// The looser of the two solvers; whenever any pair is accepted, its result array holds at
    /// least two pairs.
    /// </summary>
    public static class BevelToolSolver2
    {
        // 1 degree
        private const double maxError = 0.017453292519943295;

        // avab is a vector in the ab-space. These vectors are then put in the Vector3d. 
        // it is then possible to find the angles by the correct configuration. 

        public static bool CalcVectorRotation(Vector3d _majoraxis, Vector3d _minoraxis, Vector3d _tooltarget, out double[] abab)
        {
            // Axes and target are normalized, so Angle and ProjectedSignedAngle can treat them as
            // unit vectors.
            Vector3d majoraxis = new Vector3d(_majoraxis);
            majoraxis.Normalize();
            Vector3d minoraxis = new Vector3d(_minoraxis);
            minoraxis.Normalize();
            Vector3d tooltarget = new Vector3d(_tooltarget);
            tooltarget.Normalize();

            List<double> solutions = new List<double>();
            // -Z is the tool's starting direction, before both turns.
            Vector3d zAxis = new Vector3d(0.0, 0.0, -1.0);

            int solution = 0;
            double majorAngle = Angle(majoraxis, tooltarget);
            // The turn about the minor axis keeps minorAngle, and the turn about the major axis
            // keeps majorAngle.
            double minorAngle = Angle(minoraxis, zAxis);

            List<Vector3d> solve = FindVectorsWithAnglesTo(majoraxis, majorAngle, minoraxis, minorAngle);

            // The array is sized for every candidate, and for two pairs at least; rejected slots
            // are filled afterwards from the accepted ones, so the method returns true only when
            // some candidate passes.
            abab = new double[Math.Max(solve.Count, 2) * 2];

            // There are two solutions:
            foreach (Vector3d v in solve)
            {
                // beta turns -Z about the minor axis onto the candidate; alpha is then the turn
                // about the major axis that carries that result onto the target.
                Vector3d vt = new Vector3d(zAxis);

                double alpha = 0.0;
                double beta = 0.0;

                // Hmm, the Atan2 doesn't work together with Matlibs Atan2? Need to use the one that works:
                beta = ProjectedSignedAngle(zAxis, v, minoraxis);
                Vector3d temp = vt.GetRotated(beta, minoraxis, false);
                alpha = ProjectedSignedAngle(temp, tooltarget, majoraxis);

                Vector3d res = temp.GetRotated(alpha, majoraxis, false);

                double angle = res.Angle(tooltarget);
                if (angle <= maxError)
                {
                    // Accepted pairs pack from the front as alpha, beta; with one of two
                    // candidates accepted, slots 2 and 3 are later copied from slots 0 and 1.
                    abab[solution++] = alpha;
                    abab[solution++] = beta;
                }
            }
            // Callers read two pairs, so a rejected candidate's slots repeat an accepted pair.
            for (int k = solution; solution > 0 && k < abab.Length; k++)
                abab[k] = abab[k - solution];
            // With no pair accepted, even when candidates exist, the array is replaced by an empty
            // one and false is returned.
            if (solution == 0)
                abab = new double[0];
            return abab.Length > 0;
        }

        /// <summary>
        /// Clamping the dot product keeps Acos defined when rounding pushes the dot of unit vectors
        /// just past ±1.
        /// </summary>
        private static double Angle(Vector3d v1, Vector3d v2)
        {
            double d = v1.Dot(v2);
            d = Calc.Clamp(d, -1.0, 1.0);
            double a = Math.Acos(d);
            return a;
        }

        /// <summary>
        /// Projects a and b onto the plane normal to n and returns the signed angle from a to b in
        /// that plane, counterclockwise about n, between -PI and PI. Example: a (1,0,0), b (0,1,0)
        /// and n (0,0,1) give a cross product along n and a dot of 0, so the result is PI/2. n must
        /// be unit length for the projection to be exact.
        /// </summary>
        static double ProjectedSignedAngle(Vector3d a, Vector3d b, Vector3d n)
        {
            // Projected angle, alternative way

            double dot1 = a.x * n.x + a.y * n.y + a.z * n.z;
            double dot2 = b.x * n.x + b.y * n.y + b.z * n.z;

            double c1x = a.x - n.x * dot1;
            double c1y = a.y - n.y * dot1;
            double c1z = a.z - n.z * dot1;

            double c2x = b.x - n.x * dot2;
            double c2y = b.y - n.y * dot2;
            double c2z = b.z - n.z * dot2;

            double dotres = c1x * c2x + c1y * c2y + c1z * c2z;
            double crossx = c1y * c2z - c1z * c2y;
            double crossy = c1z * c2x - c1x * c2z;
            double crossz = c1x * c2y - c1y * c2x;

            double res = Math.Atan2(crossx * n.x + crossy * n.y + crossz * n.z, dotres);

            return res;
        }

        /// <summary>
        /// Unit vectors at angle1 to a unit v1 lie on the plane normal to v1 through
        /// v1*cos(angle1), and likewise for v2. The two planes meet in a line, whose points at
        /// distance 1 from the origin are the answers. When PlanePlane reports no line, the list is
        /// empty.
        /// </summary>
        public static List<Vector3d> FindVectorsWithAnglesTo(Vector3d v1, double angle1, Vector3d v2, double angle2)
        {
            List<Vector3d> sols = new List<Vector3d>();
            double cosang1 = Math.Cos(angle1);
            double cosang2 = Math.Cos(angle2);
            Plane3d plane1 = new Plane3d(Point3d.Origo + v1 * cosang1, v1);
            Plane3d plane2 = new Plane3d(Point3d.Origo + v2 * cosang2, v2);

            Line3d l1;
            if (Intersect3d.PlanePlane(plane1, plane2, out l1, 0.000001))
            {

                double diffx = l1.End.x - l1.Start.x;
                double diffy = l1.End.y - l1.Start.y;
                double diffz = l1.End.z - l1.Start.z;
                double xstart = l1.Start.x;
                double ystart = l1.Start.y;
                double zstart = l1.Start.z;

                // A, b and c come from expanding |S + tD|^2 = 1, with S the line start and D the
                // line direction.
                double A = diffx * diffx + diffy * diffy + diffz * diffz;
                double b = 2 * xstart * diffx + 2 * ystart * diffy + 2 * zstart * diffz;
                double c = xstart * xstart + ystart * ystart + zstart * zstart - 1;

                List<double> pars = new List<double>();
                Calc.SolveQuadric(A, b, c, pars, 0.001);

                foreach (double par in pars)
                {
                    // Each root already lies on the unit sphere up to rounding, and normalizing
                    // removes the remainder.
                    Vector3d v3d = l1.Eval(par).ToVector();
                    v3d.Normalize();
                    sols.Add(v3d);
                }
            }

            return sols;
        }

    }


    /// <summary>
    /// Stricter copy of BevelToolSolver2 whose array has two slots per candidate, so a single
    /// candidate gives at most one pair.
    /// </summary>
    public static class ABSolver
    {
        // 0.05 degree
        private const double maxError = 0.0008726646259971648;

        // avab is a vector in the ab-space. These vectors are then put in the Vector3d. 
        // it is then possible to find the angles by the correct configuration. 

        public static bool CalcMotorAngles(Vector3d _majoraxis, Vector3d _minoraxis, Vector3d _tooltarget, out double[] abab)
        {
            // Normalizing lets the angle helpers treat every vector as unit length.
            Vector3d majoraxis = new Vector3d(_majoraxis);
            majoraxis.Normalize();
            Vector3d minoraxis = new Vector3d(_minoraxis);
            minoraxis.Normalize();
            Vector3d tooltarget = new Vector3d(_tooltarget);
            tooltarget.Normalize();

            List<double> solutions = new List<double>();
            Vector3d zAxis = new Vector3d(0.0, 0.0, -1.0);

            int solution = 0;
            double majorAngle = Angle(majoraxis, tooltarget);
            double minorAngle = Angle(minoraxis, zAxis);

            List<Vector3d> solve = FindVectorsWithAnglesTo(majoraxis, majorAngle, minoraxis, minorAngle);

            // Slots of rejected candidates are filled afterwards from the accepted ones, and the
            // return value depends on the accepted count.
            abab = new double[solve.Count * 2];

            // There are two solutions:
            foreach (Vector3d v in solve)
            {
                // Same steps as CalcVectorRotation: turn -Z by beta about the minor axis, then by
                // alpha about the major axis.
                Vector3d vt = new Vector3d(zAxis);

                double alpha = 0.0;
                double beta = 0.0;

                // Hmm, the Atan2 doesn't work together with Matlibs Atan2? Need to use the one that works:
                beta = ProjectedSignedAngle(zAxis, v, minoraxis);
                Vector3d temp = vt.GetRotated(beta, minoraxis, false);
                alpha = ProjectedSignedAngle(temp, tooltarget, majoraxis);

                Vector3d res = temp.GetRotated(alpha, majoraxis, false);

                double angle = res.Angle(tooltarget);
                // With this tighter limit, a pair that BevelToolSolver2 accepts can be rejected
                // here.
                if (angle <= maxError)
                {
                    abab[solution++] = alpha;
                    abab[solution++] = beta;
                }
            }
            // Callers read two pairs, so a rejected candidate's slots repeat an accepted pair.
            for (int k = solution; solution > 0 && k < abab.Length; k++)
                abab[k] = abab[k - solution];
            // No candidates, or none accepted, give an empty array and false.
            if (solution == 0)
                abab = new double[0];
            return abab.Length > 0;
        }

        /// <summary>
        /// Same clamped arc cosine as BevelToolSolver2.Angle.
        /// </summary>
        static double Angle(Vector3d v1, Vector3d v2)
        {
            double d = v1.Dot(v2);
            d = Calc.Clamp(d, -1.0, 1.0);
            double a = Math.Acos(d);
            return a;
        }

        /// <summary>
        /// Same signed projected angle as in BevelToolSolver2; n is unit length here because both
        /// axes are normalized.
        /// </summary>
        static double ProjectedSignedAngle(Vector3d a, Vector3d b, Vector3d n)
        {
            // Projected angle, alternative way

            double dot1 = a.x * n.x + a.y * n.y + a.z * n.z;
            double dot2 = b.x * n.x + b.y * n.y + b.z * n.z;

            double c1x = a.x - n.x * dot1;
            double c1y = a.y - n.y * dot1;
            double c1z = a.z - n.z * dot1;

            double c2x = b.x - n.x * dot2;
            double c2y = b.y - n.y * dot2;
            double c2z = b.z - n.z * dot2;

            double dotres = c1x * c2x + c1y * c2y + c1z * c2z;
            double crossx = c1y * c2z - c1z * c2y;
            double crossy = c1z * c2x - c1x * c2z;
            double crossz = c1x * c2y - c1y * c2x;

            double res = Math.Atan2(crossx * n.x + crossy * n.y + crossz * n.z, dotres);

            return res;
        }

        /// <summary>
        /// Duplicate of BevelToolSolver2.FindVectorsWithAnglesTo that intersects the two angle
        /// planes with the unit sphere.
        /// </summary>
        static List<Vector3d> FindVectorsWithAnglesTo(Vector3d v1, double angle1, Vector3d v2, double angle2)
        {
            List<Vector3d> sols = new List<Vector3d>();
            double cosang1 = Math.Cos(angle1);
            double cosang2 = Math.Cos(angle2);
            Plane3d plane1 = new Plane3d(Point3d.Origo + v1 * cosang1, v1);
            Plane3d plane2 = new Plane3d(Point3d.Origo + v2 * cosang2, v2);

            Line3d l1;
            if (Intersect3d.PlanePlane(plane1, plane2, out l1, 0.000001))
            {

                double diffx = l1.End.x - l1.Start.x;
                double diffy = l1.End.y - l1.Start.y;
                double diffz = l1.End.z - l1.Start.z;
                double xstart = l1.Start.x;
                double ystart = l1.Start.y;
                double zstart = l1.Start.z;

                double A = diffx * diffx + diffy * diffy + diffz * diffz;
                double b = 2 * xstart * diffx + 2 * ystart * diffy + 2 * zstart * diffz;
                double c = xstart * xstart + ystart * ystart + zstart * zstart - 1;

                List<double> pars = new List<double>();
                Calc.SolveQuadric(A, b, c, pars, 0.001);

                foreach (double par in pars)
                {
                    Vector3d v3d = l1.Eval(par).ToVector();
                    v3d.Normalize();
                    sols.Add(v3d);
                }
            }

            return sols;
        }

    }
}
