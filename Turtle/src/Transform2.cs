/*
 * Affine 2D transform stored as six entries of a 3x3 matrix that multiplies row vectors (x,y,1).
 * Here ax,ay is the image of the x axis, bx,by the image of the y axis and tx,ty the translation.
 * Static factories build the basic transforms, the operator combines two of them, and Apply and
 * ApplyInverse map single points.
 */
using System;

namespace Turtle
{
    public class Transform2
    {
        public static readonly Transform2 Identity = new IdentityTransform2d();

        public readonly double ax,ay,bx,by,tx,ty;

        public Transform2(double ax, double ay, double bx, double by,
            double tx, double ty)
        {
            this.ax=ax; this.ay=ay;
            this.bx=bx; this.by=by;
            this.tx=tx; this.ty=ty;
        }

        public bool IsIdentity {
            get {
                if ( this == Identity )
                    return true;
                return ax == 1.0 && ay == 0 && bx == 0 && by == 1.0 && tx == 0 && ty == 0;
            }
        }

               /// <summary>
        /// m1 * m2 = xformed points should be as if you applied m2 *then* applied m1.
        /// </summary>
        public static Transform2 operator * (Transform2 a, Transform2 b)
        {
            // Computes a times b for row vectors, so a acts first. With a = Translate(1,0) and b =
            // Scale(2), tx = 1*2 = 2, which maps (0,0) to (2,0).
            return new Transform2(
                 a.ax * b.ax + a.ay * b.bx,
                 a.ax * b.ay + a.ay * b.by,
                 a.bx * b.ax + a.by * b.bx,
                 a.bx * b.ay + a.by * b.by,
                 a.tx * b.ax + a.ty * b.bx + b.tx,
                 a.tx * b.ay + a.ty * b.by + b.ty
            );
        }

        public static Transform2 Stretch(double sx, double sy)
        {
            return new Transform2(
                 sx, 0, 0, sy, 0, 0
            );
        }


        public static Transform2 Scale(double s)
        {
            return Stretch(s, s);
        }
       

        public static Transform2 Rotate(double rad)
        {
            double s = (double)Math.Sin(rad);
            double c = (double)Math.Cos(rad);
            // With row vectors this turns counterclockwise when y points up: for rad = pi/2, (1,0)
            // maps to (0,1).
            return new Transform2(
                 c, s, -s, c, 0, 0
            );
        }

        public static Transform2 Rotate(double rad, double orgx, double orgy)
        {
            double s = (double)Math.Sin(rad);
            double c = (double)Math.Cos(rad);
            // The translation keeps (orgx,orgy) fixed: its x image is orgx*c - orgy*s + orgx +
            // s*orgy - c*orgx = orgx, and the same holds for y.
            return new Transform2(
                 c, s, -s, c, 
                 orgx + s * orgy - c*orgx, orgy - c * orgy - s * orgx
            );
        }

        public static Transform2 Translate(double dx, double dy)
        {
            return new Transform2(
                 1, 0, 0, 1, dx, dy
            );
        }

        /// <summary>
        /// Skew the coordinate system by delta_xangle radians horizontally
        /// and delta_yangle radians vertically
        /// </summary>
        public static Transform2 Skew(double delta_xangle, double delta_yangle)
        {
            // The second row equals (-sin delta_yangle, cos delta_yangle), so with both angles
            // zero the result is the identity.
            return new Transform2(
                 Math.Cos(delta_xangle), Math.Sin(delta_xangle), 
                 Math.Cos(delta_yangle + Math.PI/2), Math.Sin(delta_yangle + Math.PI/2), 
                 0, 0
            );
        }

        /// <summary>
        /// Transform x,y to xp,yp where :
        ///             ( ax, ay, 0) 
        ///   (x,y,1) * ( bx, by, 0)
        ///             ( tx, ty, 1)
        /// translate indicates whether or not to include the translation
        /// part of the matrix.
        /// </summary>
        public virtual void Apply(
            double x, 
            double y,
            out double xp,
            out double yp,
            bool translate)
        {
            // Pass false for direction vectors, which must not move with the translation.
            if ( translate )
            {
                xp = x*ax + y*bx + tx;
                yp = x*ay + y*by + ty;
            }
            else
            {
                xp = x*ax + y*bx;
                yp = x*ay + y*by;
            }
        }

        /// <summary>
        /// To compute inverse transforms.  e.g. for
        /// hit testing.
        /// </summary>
        public virtual void ApplyInverse(
            double x, // input
            double y,
            out double xp, // output
            out double yp,
            bool translate)
        {
            // Solves the forward equations by Cramer's rule without checking d, so a zero
            // determinant gives infinite or NaN results rather than an exception.
            double d = Determinant;

            if (translate)
            {
                xp = (y * -bx + x * by + bx * ty - by * tx) / d;
                yp = (y * ax -x * ay -ax * ty + ay * tx) / d;
            }
            else
            {
                xp = (y * -bx + x * by) /d;
                yp = (y * ax - x * ay) /d;
            }
        }

        public double Determinant
        {
            get
            {
                return ax * by - bx * ay;
            }
        }



        public Transform2 Inverse
        {
            get
            {
                double d = Determinant;
                // 1/d is infinite when d is zero, and also when d is so small that its reciprocal
                // overflows.
                if ( Double.IsInfinity(1.0/d) )
                    throw new Exception( "Zero determinant matrix cannot be inverted" );
                // For Translate(3,4), d = 1 and the translation becomes (0*4 - 1*3, 0*3 - 1*4) =
                // (-3,-4).
                return new Transform2(
                     by/d, -ay/d, -bx/d, ax/d,
                     (bx*ty - by*tx)/d,  (ay*tx - ax*ty)/d
                );
            }
        }

        public override string ToString()
        {
            return StrUtil.Format( new double[]{ ax, ay, bx, by, tx, ty } );
        }

        public bool IsUniform
        {
            get
            {
                // True when the two rows are orthogonal and of equal length within 0.000001, as
                // for a rotation with an equal scale on both axes. Stretch(2,3) fails because 4
                // differs from 9.
                if ( MathUtil.IsZero(ax * bx + ay * by, 0.000001) && 
                     Math.Abs(ax * ax + ay * ay - (bx * bx + by * by)) < 0.000001 )
                    return true;
                return false;
            }
        }

        public Transform2 ExtractScaling()
        {
            // Each diagonal entry takes one row's length, so Rotate(r) * Scale(2) gives Scale(2).
            double sy = Math.Sqrt( ax * ax + ay * ay );
            double sx = Math.Sqrt( bx * bx + by * by );
            return new Transform2(
                    sy, 0, 0, sx, 0, 0
            );
        }

        class IdentityTransform2d : Transform2
        {
            public IdentityTransform2d() : base(1,0,0,1,0,0)
            {
            }
            public override void Apply(
                double x, 
                double y,
                out double xp,
                out double yp,
                bool translate)
            {
                // The translate flag is ignored because there is nothing to add. ApplyInverse is
                // inherited and runs the general formula with d = 1.
                xp = x;
                yp = y;
            }
        }
    }
}
