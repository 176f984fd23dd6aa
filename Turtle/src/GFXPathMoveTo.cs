/*
 * Base path command holding one point, whose subclasses override both flatten methods only to
 * report a different operation. Each method passes the point to the callback and leaves the pen on
 * the untransformed point, so commands chain through the shared penx and peny.
 */
using System.Globalization;
namespace Turtle
{
    public class GFXPathMoveTo
    {
        public readonly double X;
        public readonly double Y;

        public GFXPathMoveTo(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        internal virtual void Flatten(ref double penx, ref double peny, 
            double tol, FlattenCallback lcb)
        {
            lcb(X, Y, FlattenPathOp.MoveTo);
            penx = X;
            peny = Y;
        }

        internal virtual void TransformFlatten(ref double penx, ref double peny, 
            double tol, Transform2 t, FlattenCallback lcb)
        {
            penx = X;
            peny = Y;
            double xp, yp;
            t.Apply(penx, peny, out xp, out yp, true);
            lcb(xp, yp, FlattenPathOp.MoveTo);
        }

        public override string ToString()
        {
            // The invariant culture keeps '.' as the decimal separator whatever the locale, as in
            // "MOVETO 1.5,2".
            return "MOVETO " + 
            X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
        }
    }
}
