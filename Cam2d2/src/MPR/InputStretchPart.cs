/*
 * Interactive point input that previews stretching polylines. It draws a rubber band from the base
 * point to the cursor and sketches each entity with its grips moved by that displacement.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace MPR
{
    class InputStretchPart : InputPoint
    {
        List<EntityPoly> ents;
        List<List<Grip>> grips;
        Point2d bp;
        public InputStretchPart(List<EntityPoly> ents, List<List<Grip>> grips, Point2d bp) : base(bp, GetPointFlags.None, null)
        {
            this.ents = ents;
            this.grips = grips;
            this.bp = bp;
        }
        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            s.SetPen(false, 0, ColorUtil.CurrentPalette[7], false);
            s.DrawWorldLine(bp, s.TrackingPoint);
            Vector2d dp = s.TrackingPoint - bp;
            // ents and grips are parallel lists; an entity with no grips in its list is not
            // sketched.
            for(int i = 0; i < ents.Count; i++)
            {
                if(grips[i].Count > 0)
                    ents[i].SketchStretched(s, grips[i], dp);
            }
            base.OnPaintTempGraphics(s);
        }
        public override string GetRunningText(Point2d cursorpos)
        {
            if(bp == null) return base.GetRunningText(cursorpos);
            // The running text shows angle and distance measured from the base point.
            return CalcRunningTextAngleDist(bp, cursorpos);
        }
    }
}
