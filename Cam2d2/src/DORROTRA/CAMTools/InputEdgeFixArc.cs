/*
 * Point prompt for the edge-fix command. It previews, as a thick red arc, the three-point arc
 * through the two stored points and the cursor, so the picked point becomes a point on that arc
 * between them.
 */
using System.Drawing;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
namespace DORROTRA.CAMTools
{
    public class InputEdgeFixArc : InputPoint
    {
        public InputEdgeFixArc(Drawing drw, Point2d p1, Point2d p2)
            :base(null, GetPointFlags.None, null)
        {
            pt1 = p1;
            pt2 = p2;
        }

        Point2d pt1, pt2;

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            Arc2d a = Arc2d.Create3p(pt1, s.TrackingPoint, pt2);

            using (Pen pen = new Pen(Color.Red, 4))
            {
                s.SetPen(false, 4, 0xFF0000, false);
                s.DrawWorldArc(a.Start.x, a.Start.y, a.End.x, a.End.y, a.Bulge);
            }
            base.OnPaintTempGraphics(s);
        }
    }
}
