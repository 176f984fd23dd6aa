/*
 * Previews a stretch while a point is being picked. It draws a line from the base point to the
 * cursor and sketches each polygon with its grips moved by the cursor displacement. Where a
 * polygon is mapped to a circle, the circle is sketched instead. The lists ents and grips are
 * matched by index.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cam2d2
{
    class InputStretchPart : InputPoint
    {
        List<EntityPoly> ents;
        List<List<Grip>> grips;
        Dictionary<EntityPoly, EntityCircle> circles;
        Point2d bp;
        public InputStretchPart(List<EntityPoly> ents, List<List<Grip>> grips, Point2d bp, 
                Dictionary<EntityPoly, EntityCircle> circles)
            : base(bp, GetPointFlags.None, null)
        {
            this.ents = ents;
            this.grips = grips;
            this.bp = bp;
            this.circles = circles;
        }
        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            s.SetPen(false, 0, ColorUtil.CurrentPalette[7], false);
            s.DrawWorldLine(bp, s.TrackingPoint);
            Vector2d v = s.TrackingPoint - bp;
            for (int i = 0; i < ents.Count; i++)
            {
                // Polygons without grips are not drawn.
                if (grips[i].Count > 0)
                {
                    if (circles.ContainsKey(ents[i]))
                        circles[ents[i]].SketchStretched(s, grips[i], v);
                    else
                        ents[i].SketchStretched(s, grips[i], v);
                }
            }
            base.OnPaintTempGraphics(s);
        }
        public override string GetRunningText(Point2d cursorpos)
        {
            // With no base point, the base class text is shown; otherwise the angle and distance
            // from the base point are shown.
            if (bp == null)
                return base.GetRunningText(cursorpos);
            return CalcRunningTextAngleDist(bp, cursorpos);
        }
    }
}
