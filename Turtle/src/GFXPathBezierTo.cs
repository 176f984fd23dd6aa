/*
 * A cubic Bezier command that samples its curve at evenly spaced parameter steps and reports each
 * sample as a LineTo. Both flatten paths share Emit. Emit picks the step count from the length of
 * the control polygon, scaled by the transform when one is given, and maps each sample through
 * that transform. Transformed maps the two control points and the end point.
 */
using System;
using System.Globalization;

namespace Turtle
{
    /// <summary>Cubic Bezier from the pen through control points 1 and 2 to (X,Y).</summary>
    public class GFXPathBezierTo : GFXPathMoveTo
    {
        public readonly double X1, Y1, X2, Y2;

        public GFXPathBezierTo(double x1, double y1, double x2, double y2, double x3, double y3) : base(x3, y3)
        {
            X1 = x1; Y1 = y1; X2 = x2; Y2 = y2;
        }

        private void Emit(double px, double py, double tol, Transform2 t, FlattenCallback lcb)
        {
            double len = GeomUtil.Distance(px, py, X1, Y1) + GeomUtil.Distance(X1, Y1, X2, Y2) + GeomUtil.Distance(X2, Y2, X, Y);
            if (t != null)
                len *= Math.Sqrt(Math.Abs(t.Determinant));
            // The segment count is the square root of length over tolerance, kept between 1 and
            // 1000, with tolerances below 1e-6 raised to 1e-6. For example, length 100 and tol
            // 0.25 give sqrt(400) = 20 segments.
            int n = Math.Max(1, Math.Min(1000, (int)Math.Ceiling(Math.Sqrt(len / Math.Max(tol, 1e-6)))));
            for (int i = 1; i <= n; i++)
            {
                // u runs from 1/n to 1, so the start point is not emitted again, and at u = 1 the
                // weights reduce to exactly (X,Y).
                double u = (double)i / n, v = 1 - u;
                double x = v * v * v * px + 3 * v * v * u * X1 + 3 * v * u * u * X2 + u * u * u * X;
                double y = v * v * v * py + 3 * v * v * u * Y1 + 3 * v * u * u * Y2 + u * u * u * Y;
                // The point is computed in path space first and mapped afterwards.
                if (t != null)
                    t.Apply(x, y, out x, out y, true);
                lcb(x, y, FlattenPathOp.LineTo);
            }
        }

        internal override void Flatten(ref double penx, ref double peny, double tol, FlattenCallback lcb)
        {
            Emit(penx, peny, tol, null, lcb);
            penx = X;
            peny = Y;
        }

        internal override void TransformFlatten(ref double penx, ref double peny, double tol, Transform2 t, FlattenCallback lcb)
        {
            Emit(penx, peny, tol, t, lcb);
            penx = X;
            peny = Y;
        }

        internal GFXPathMoveTo Transformed(Transform2 t)
        {
            double x1, y1, x2, y2, x3, y3;
            t.Apply(X1, Y1, out x1, out y1, true);
            t.Apply(X2, Y2, out x2, out y2, true);
            t.Apply(X, Y, out x3, out y3, true);
            return new GFXPathBezierTo(x1, y1, x2, y2, x3, y3);
        }

        public override string ToString()
        {
            return "BEZIERTO " + X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
        }
    }
}
