/*
 * Marks the end of a subpath at a stored point. It reuses the point storage and pen update of
 * GFXPathMoveTo, but reports the point to the callback as a Close operation.
 */
using System.Globalization;
namespace Turtle
{
    public class GFXPathCloseSubPath : GFXPathMoveTo
    {
        public GFXPathCloseSubPath(double x, double y) : base(x,y)
        {
        }

        internal override void Flatten(ref double penx, ref double peny, 
            double tol, FlattenCallback lcb)
        {
            lcb(X, Y, FlattenPathOp.Close);
            penx = X;
            peny = Y;
        }

        internal override void TransformFlatten(ref double penx, ref double peny, 
            double tol, Transform2 t, FlattenCallback lcb)
        {
            // The pen keeps the untransformed point, so later commands go on working in path
            // coordinates.
            penx = X;
            peny = Y;
            double xp, yp;
            t.Apply(penx, peny, out xp, out yp, true);
            lcb(xp, yp, FlattenPathOp.Close);
        }

        public override string ToString()
        {
            return "CLOSE " +
                X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
        }
    }
}
