/*
 * Second-point prompt for the poly joint command. Starting from the first point, it previews the
 * strip outline that ComputeJointPoly gives for the current cursor position, drawing each edge
 * from its end points and bulge.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
namespace DORROTRA.CAMTools
{
    class InputPolyJointPoint : InputPoint
    {
        Point2d firstpt;
        double width;

        internal InputPolyJointPoint(Drawing drw, Point2d firstpt, double width)
            :base(firstpt, GetPointFlags.SetLastPoint, null)
        {
            this.firstpt = firstpt;
            this.width = width;
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            Poly2d jointpoly = CommandPolyJoint.ComputeJointPoly(firstpt, s.TrackingPoint, width);

            for (int i = 0; i < jointpoly.EdgeCount; i++)
            {
                Arc2d e = jointpoly.Arc(i);
                s.DrawWorldArc(e.Start.x, e.Start.y, e.End.x, e.End.y, e.Bulge);
            }

            base.OnPaintTempGraphics(s);
        }
    }

}
