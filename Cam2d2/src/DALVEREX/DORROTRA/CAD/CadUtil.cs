/*
 * Decides whether a pick point lies to the left or right of a polyline, judged by the direction of
 * the poly at the point nearest the pick.
 */
using System.Collections.Immutable;

using System.Xml.Serialization;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    public static class CadUtil
    {
        /// <summary>
        /// Determine left or right orientation of the closest poly side to the given pick point.
        /// </summary>
        public static DALVEREX.Genamo.Side OffsetSide(DALVEREX.Genamo.Poly2d ply,
            DALVEREX.Genamo.Point2d pickpt)
        {
            double p1;
            DALVEREX.Genamo.Point2d param = ply.ClosestPoint(pickpt);
            // Eval at the parameter of the closest point outputs p1, which the next line uses as
            // the angle of a 50-unit helper line.
            ply.Eval(ply.Param(param), out p1);
            DALVEREX.Genamo.Line2d linehelper = new DALVEREX.Genamo.Line2d(param,
                param + DALVEREX.Genamo.Vector2d.CreateFromAngleAndLength(p1, 50));
            DALVEREX.Genamo.Side side = linehelper.Side(pickpt, 0);
            // With zero tolerance, a pick lying exactly on the helper line comes back as On; that
            // case is mapped to Right, so only Left or Right is ever returned.
            if (side == DALVEREX.Genamo.Side.On)
            {
                side = DALVEREX.Genamo.Side.Right;
            }
            return side;
        }
    }
}
