/*
 * A straight segment to a stored point. Flattening reports the end point as LineTo and moves the
 * pen there, so a line needs no subdivision.
 */
using System.Globalization;
namespace Turtle
{
    public class GFXPathLineTo : GFXPathMoveTo
    {
        public GFXPathLineTo(double x, double y) : base(x,y)
        {
        }

        internal override void Flatten(ref double penx, ref double peny, 
            double tol, FlattenCallback lcb)
        {
            lcb(X, Y, FlattenPathOp.LineTo);
            penx = X;
            peny = Y;
        }

        internal override void TransformFlatten(ref double penx, ref double peny, 
            double tol, Transform2 t, FlattenCallback lcb)
        {
            penx = X;
            peny = Y;
            double xp, yp;
            // Translation is included because this is a position; for example, Translate(5,0)
            // turns (1,2) into (6,2).
            t.Apply(penx, peny, out xp, out yp, true);
            lcb(xp, yp, FlattenPathOp.LineTo);
        }

        public override string ToString()
        {
            return "LINETO " + 
            X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
        }
    }
}
