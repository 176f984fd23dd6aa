/*
 * Holds a 3D affine transformation as a 4x4 array, built entry by entry, from a plane
 * transformation, or by the translation, scaling, rotation and reflection factories. Rotation and
 * reflection about a point are made as a move to the origin, the core matrix, then a move back,
 * which relies on the product's left-to-right order. Inverse undoes any of them unless the matrix
 * is singular, and AsMatrix2d takes the XY part back out.
 */
using System;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A 4x4 transformation in row-vector form: a point (x,y,z,1) times the matrix gives the moved
    /// point, so rows 0-2 are the images of the X, Y and Z axes and row 3 holds the translation.
    /// A*B applies A first, then B. A new matrix is the identity.
    /// </summary>
    public class Matrix3d
    {
        private double[,] m = new double[4, 4];

        public Matrix3d()
        {
            m[0, 0] = m[1, 1] = m[2, 2] = m[3, 3] = 1.0;
        }

        public Matrix3d(Matrix3d src)
        {
            // Array.Copy treats a multidimensional array as one row-major run, so 16 elements
            // cover the whole matrix.
            Array.Copy(src.m, m, 16);
        }

        /// <summary>The plane transformation, in the XY plane (Z untouched).</summary>
        public Matrix3d(Matrix2d m2)
            : this()
        {
            // The 2D x axis (m00, m10) becomes row 0 and the 2D translation row 3. Row 2 and
            // column 2 keep their identity values, so Z passes through unchanged.
            m[0, 0] = m2.m00; m[0, 1] = m2.m10;
            m[1, 0] = m2.m01; m[1, 1] = m2.m11;
            m[3, 0] = m2.m02; m[3, 1] = m2.m12;
        }

        /// <summary>The XY part: X and Y axes and translation, dropping Z.</summary>
        public Matrix2d AsMatrix2d()
        {
            // Entries that involve Z are dropped, so a rotation out of the XY plane does not
            // survive the trip to 2D.
            return new Matrix2d(m[0, 0], m[0, 1], m[1, 0], m[1, 1], m[3, 0], m[3, 1]);
        }

        public double this[int row, int col]
        {
            get { return m[row, col]; }
            set { m[row, col] = value; }
        }

        public Vector3d XAxis { get { return Row(0); } set { SetRow(0, value); } }
        public Vector3d YAxis { get { return Row(1); } set { SetRow(1, value); } }
        public Vector3d ZAxis { get { return Row(2); } set { SetRow(2, value); } }

        private Vector3d Row(int r)
        {
            return new Vector3d(m[r, 0], m[r, 1], m[r, 2]);
        }

        private void SetRow(int r, Vector3d v)
        {
            m[r, 0] = v.x; m[r, 1] = v.y; m[r, 2] = v.z;
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            Matrix3d r = new Matrix3d();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    // Every entry of r is overwritten, so its identity start does not matter.
                    // Example: Translate(1,0,0) * Scale(2,2,2) has row 3 equal to (2,0,0,1), so it
                    // moves (1,0,0) to (2,0,0) and then to (4,0,0).
                    double s = 0;
                    for (int k = 0; k < 4; k++)
                        s += a.m[i, k] * b.m[k, j];
                    r.m[i, j] = s;
                }
            return r;
        }

        /// <summary>The inverse transformation (Gauss-Jordan with pivoting).</summary>
        public Matrix3d Inverse
        {
            get
            {
                // Reduces the copy a to the identity and applies the same row operations to b.
                // Because b starts as the identity, it ends as the inverse.
                double[,] a = (double[,])m.Clone();
                Matrix3d res = new Matrix3d();
                double[,] b = res.m;
                for (int c = 0; c < 4; c++)
                {
                    // Swaps up the row with the largest magnitude in column c, which keeps the
                    // division by d as well conditioned as possible.
                    int piv = c;
                    for (int r = c + 1; r < 4; r++)
                        if (Math.Abs(a[r, c]) > Math.Abs(a[piv, c]))
                            piv = r;
                    // Only an exact zero pivot counts as singular; a nearly singular matrix gives
                    // huge entries instead of an exception.
                    if (a[piv, c] == 0)
                        throw new InvalidOperationException("Matrix3d is singular");
                    for (int k = 0; k < 4; k++)
                    {
                        double t = a[c, k]; a[c, k] = a[piv, k]; a[piv, k] = t;
                        t = b[c, k]; b[c, k] = b[piv, k]; b[piv, k] = t;
                    }
                    double d = a[c, c];
                    for (int k = 0; k < 4; k++)
                    {
                        a[c, k] /= d; b[c, k] /= d;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c || a[r, c] == 0)
                            continue;
                        double f = a[r, c];
                        for (int k = 0; k < 4; k++)
                        {
                            a[r, k] -= f * a[c, k]; b[r, k] -= f * b[c, k];
                        }
                    }
                }
                return res;
            }
        }

        public static Matrix3d Translate(double x, double y, double z)
        {
            Matrix3d r = new Matrix3d();
            r.m[3, 0] = x; r.m[3, 1] = y; r.m[3, 2] = z;
            return r;
        }

        public static Matrix3d Scale(double x, double y, double z)
        {
            Matrix3d r = new Matrix3d();
            r.m[0, 0] = x; r.m[1, 1] = y; r.m[2, 2] = z;
            return r;
        }

        /// <summary>Rotation by angle (radians, right-hand rule) about the axis through center.</summary>
        public static Matrix3d Rotate(Point3d center, Vector3d axis, double angle)
        {
            Vector3d k = axis.GetNormalized();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            Matrix3d r = new Matrix3d();
            // Transposed Rodrigues matrix, as points are rows.
            r.m[0, 0] = c + k.x * k.x * t; r.m[1, 0] = k.x * k.y * t - k.z * s; r.m[2, 0] = k.x * k.z * t + k.y * s;
            r.m[0, 1] = k.y * k.x * t + k.z * s; r.m[1, 1] = c + k.y * k.y * t; r.m[2, 1] = k.y * k.z * t - k.x * s;
            r.m[0, 2] = k.z * k.x * t - k.y * s; r.m[1, 2] = k.z * k.y * t + k.x * s; r.m[2, 2] = c + k.z * k.z * t;
            // Example: a quarter turn about Z through the origin gives row 0 = (0,1,0), so the X
            // axis turns into Y.
            return Translate(-center.x, -center.y, -center.z) * r * Translate(center.x, center.y, center.z);
        }

        /// <summary>Reflection in the plane through point with the given normal.</summary>
        public static Matrix3d Mirror(Point3d point, Vector3d normal)
        {
            Vector3d n = normal.GetNormalized();
            Matrix3d r = new Matrix3d();
            // I - 2nn^T is symmetric, so the row convention needs no transposing. A normal of
            // (0,0,1) gives diag(1,1,-1), which flips Z.
            double[] nv = { n.x, n.y, n.z };
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    r.m[i, j] = (i == j ? 1 : 0) - 2 * nv[i] * nv[j];
            return Translate(-point.x, -point.y, -point.z) * r * Translate(point.x, point.y, point.z);
        }
    }
}
