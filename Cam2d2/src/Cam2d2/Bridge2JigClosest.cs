/*
 * An interactive point input that, as the cursor moves, finds the nearest unused bridge geometry
 * and previews a bridge to it. Candidates can be limited to one cluster. Without a cut polygon the
 * preview is a line to the closest point of that geometry; with one, it is the one or two lines
 * from CommandBridges2.ComputeBridgePoints. A click stores the nearest index in SelectedIndex,
 * which is reset to -1 on each activation. The Undo option ends the input with OK and sets do_undo
 * instead, so callers must check do_undo before reading SelectedIndex.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cam2d2
{
    public class Bridge2JigClosest: InputPoint
    {
        List<Bridge2Geometry> geoms;
        PartPoly cutpoly;
        Bridge2Cluster cluster;
        double bridgewidth;
        internal bool do_undo;

        /// <summary>
        /// Stays -1 when no unused candidate matched at the click point.
        /// </summary>
        public int SelectedIndex = -1;
        bool canUndo;
        /// <summary>
        /// A null cluster lets candidates from every cluster compete, and a null cutpoly switches
        /// the preview to a plain nearest-point line.
        /// </summary>
        public Bridge2JigClosest(List<Bridge2Geometry> geoms, PartPoly cutpoly, Bridge2Cluster cluster, double bridgewidth, bool canUndo) : base(null, GetPointFlags.None, null)
        {
            this.snaptype = ObjectSnapType.None;
            this.geoms = geoms;
            this.cutpoly = cutpoly;
            this.bridgewidth = bridgewidth;
            this.cluster = cluster;
            this.canUndo = canUndo;
        }

        public override void GetCmdOptions(List<CmdOption> res)
        {
            // Undo is offered only when the caller allows it.
            if(canUndo)
                res.Add(new CmdOption(LTF.Undo, LTF.Undo, null, DALVEREX.DORROTRA.CommandOptionFlag.RightMenu | DALVEREX.DORROTRA.CommandOptionFlag.Console, new ShortCutEx(ShortCut.BACKSPACE)));
            base.GetCmdOptions(res);

        }

        public override void OnCmdOption(CmdOption opt)
        {
            // Undo finishes the input with OK rather than cancelling it, so the caller tells it
            // apart by do_undo and not by the input result.
            if(opt.ID ==LTF.Undo)
            {
                do_undo = true;
                InputResult = InputResult.OK;
                return;
            }
            base.OnCmdOption(opt);
        }

        public override void OnActivate(bool active)
        {
            if (active)
            {
                // Cleared so that a choice from an earlier activation is not reported again.
                SelectedIndex = -1;
                CoreAPI.EchoLine(MakePrompt(LTF.SpecifyPoint, null));
            }

            base.OnActivate(active);
        }

        /// <summary>
        /// The bounding-extents distance is checked first, so a candidate whose box is already
        /// farther than the best match skips the costlier polyline distance. For example, with a
        /// best of 5, a box at 7 is skipped, while a box at 3 whose outline is at 4 becomes the new
        /// best. A strictly smaller distance is needed to replace the best, so on ties the earlier
        /// index wins.
        /// </summary>
        int FindClosestIndex(Point2d from)
        {
            int count = geoms.Count;
            int best = -1;
            double bestdist =-1;
            for (int i = 0; i < count; i++)
            {
                if (geoms[i].Used == false)
                {
                    if (cluster == null || geoms[i].Cluster == cluster)
                    {
                        double d = geoms[i].Extents.Distance(from);                        
                        // While bestdist is still -1, the first eligible candidate is always
                        // measured in full.
                        if (bestdist >= 0 && d > bestdist)
                            continue;
                        d = geoms[i].Poly.Distance(from);
                        if (bestdist < 0 || d < bestdist)
                        {
                            bestdist = d;
                            best = i;
                        }
                    }
                }
            }
            // -1 means no unused geometry in the allowed cluster exists.
            if (best < 0)
                return -1;
            return best;
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            int closest = FindClosestIndex(s.TrackingPoint);
            if (closest>=0)
            {
                if (cutpoly == null)
                {
                    s.DrawWorldLine(s.TrackingPoint, geoms[closest].Poly.ClosestPoint(s.TrackingPoint));
                }
                else
                {
                    Poly2d ppp = geoms[closest].Poly;

                    Point2d pcs, pce, pos, poe;
                    // If no bridge points can be computed for this geometry, nothing is previewed.
                    if (CommandBridges2.ComputeBridgePoints(cutpoly.ToPoly(), ppp.ToPoly(), s.TrackingPoint, bridgewidth, out pcs, out pce, out pos, out poe))
                    {
                        s.DrawWorldLine(pcs, pos);
                        // A width of 0.001 or less collapses the bridge to a single line, so the
                        // second edge is drawn only for a real width.
                        if (System.Math.Abs(bridgewidth) > 0.001)
                            s.DrawWorldLine(pce, poe);
                    }
                }
            }
            base.OnPaintTempGraphics(s);
        }
        protected override void OnMouseDown(Point2d pos)
        {
            SelectedIndex = FindClosestIndex(pos);
            base.OnMouseDown(pos);
        }
        public override void OnKeyDown(KeyEventArgs ke)
        {
            base.OnKeyDown(ke);
        }
    }
}
