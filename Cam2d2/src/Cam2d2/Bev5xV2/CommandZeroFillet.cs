/*
 * Builds red helper lines that extend two picked curves toward a shared corner. For each curve,
 * the end on the half of its domain where it was picked is chosen, with a tangent pointing away
 * from the curve. The closest points between the two tangent lines are the corner points. Each
 * curve gets a red line from its chosen end to its corner point. The curves themselves are left
 * unchanged, and the lines are added to the viewport as plain entities.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Collections.Generic;
using Geometry = devDept.Geometry;
using System.Drawing;

namespace Cam2d2.Bev5xV2
{

    internal class CommandZeroFillet
    {
        [Command("ZeroFillet")]
        public static void ZeroFillet()
        {
            BevAPI.SetCommand(LTF.ZeroFillet);
            // Both picks choose from the same list, so the user may pick the same curve twice.
            List<ICurve> crvs = BevAPI.GetAllCurves(false, true);

            EventOption o;
            Point3D p1, p2;
            ICurve ic1 = BevAPI.SelectICurve(LTF.SelectFirstCurve, crvs, out o, out p1, null, null);
            ICurve ic2 = BevAPI.SelectICurve(LTF.SelectSecondCurve, crvs, out o, out p2, null, null);
            double par1, par2;
            // par1 and par2 are the curve parameters of the pick points, used only to choose which
            // end of each curve to extend.
            ic1.Project(p1, out par1);
            ic2.Project(p2, out par2);
            //Two points are the farthest away from the seam
            Point3D sp1 = ic1.StartPoint;
            // The start tangent is negated so that, at either end, the tangent points outward,
            // away from the rest of the curve.
            Vector3D tan1 = -ic1.StartTangent;
            if (!BevAPI.IntervalFirstHalf(ic1.Domain, par1))
            {
                sp1 = ic1.EndPoint;
                tan1 = ic1.EndTangent;   //Already pointing in the direction of the increasing parameter
            }
            Point3D sp2 = ic2.StartPoint;
            Vector3D tan2 = -ic2.StartTangent;
            if (!BevAPI.IntervalFirstHalf(ic2.Domain, par2))
            {
                sp2 = ic2.EndPoint;
                tan2 = ic2.EndTangent;   //Already pointing in the direction of the increasing parameter
            }
            // Each segment has length one tangent in the outward direction, which defines a line
            // to intersect.
            Geometry.Segment3D ts1 = new Geometry.Segment3D(sp1, sp1 + tan1);
            Geometry.Segment3D ts2 = new Geometry.Segment3D(sp2, sp2 + tan2);
            //Now find the closest point for each of these two seelcted points
            Line3d l1 = new DALVEREX.Genamo.Line3d(ts1.P0.X, ts1.P0.Y, ts1.P0.Z, ts1.P1.X, ts1.P1.Y, ts1.P1.Z);
            Line3d l2 = new DALVEREX.Genamo.Line3d(ts2.P0.X, ts2.P0.Y, ts2.P0.Z, ts2.P1.X, ts2.P1.Y, ts2.P1.Z);
            // par1 and par2 are reused here as parameters on l1 and l2. For example, an end at
            // (0,0,0) heading +X and an end at (5,-5,0) heading +Y both give (5,0,0).
            l1.ClosestParams(l2, out par1, out par2);
            Point3d np = l1.Eval(par1);
            Point3d cp2 = l2.Eval(par2);
            Point3D cp1 = new Point3D(np.x, np.y, np.z);
            Point3D cp2b = new Point3D(cp2.x, cp2.y, cp2.z);
            // Now compute the new start points
            Line nl1 = new Line((Point3D)sp1.Clone(), cp1);
            Line nl2 = new Line((Point3D)sp2.Clone(), cp2b);
            BevAPI.Viewport.Add(nl1, Color.Red, false);
            BevAPI.Viewport.Add(nl2, Color.Red, false);
            BevAPI.Invalidate();
        }
    }
}
