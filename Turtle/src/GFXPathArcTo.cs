/*
 * An arc command that stores its end point and bulge and flattens itself, starting from the pen
 * position the path passes in. Flattened through a transform, it samples the arc in path
 * coordinates and maps each point. Transformed maps only the end point and flips the bulge sign
 * when the determinant is negative.
 */
using System.Globalization;

namespace Turtle
{
    /// <summary>Arc from the pen to (X,Y) with the given bulge.</summary>
    public class GFXPathArcTo : GFXPathMoveTo
    {
        public readonly double Bulge;

        public GFXPathArcTo(double x, double y, double bulge) : base(x, y)
        {
            Bulge = bulge;
        }

        internal override void Flatten(ref double penx, ref double peny,
            double tol, FlattenCallback lcb)
        {
            GeomUtil.FlattenArc(penx, peny, X, Y, Bulge, false, tol, lcb);
            penx = X;
            peny = Y;
        }

        /// <summary>Flattened in path coordinates, to a tolerance scaled by the transform.</summary>
        internal override void TransformFlatten(ref double penx, ref double peny,
            double tol, Transform2 t, FlattenCallback lcb)
        {
            // The square root of the determinant's magnitude is the mean scale. A 2x zoom gives
            // determinant 4 and scale 2, so tol 0.25 becomes 0.125. A zero scale keeps tol so
            // there is no division by zero.
            double scale = System.Math.Sqrt(System.Math.Abs(t.Determinant));
            GeomUtil.FlattenArc(penx, peny, X, Y, Bulge, false, scale > 0 ? tol / scale : tol,
                delegate(double x, double y, FlattenPathOp op)
                {
                    double xp, yp;
                    t.Apply(x, y, out xp, out yp, true);
                    lcb(xp, yp, op);
                });
            penx = X;
            peny = Y;
        }

        internal GFXPathMoveTo Transformed(Transform2 t)
        {
            double xp, yp;
            t.Apply(X, Y, out xp, out yp, true);
            return new GFXPathArcTo(xp, yp, t.Determinant < 0 ? -Bulge : Bulge);
        }

        public override string ToString()
        {
            return "ARCTO " + X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture) +
                " " + Bulge.ToString(CultureInfo.InvariantCulture);
        }
    }
}
