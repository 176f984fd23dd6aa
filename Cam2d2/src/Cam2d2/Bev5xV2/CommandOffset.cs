/*
 * Implements the Offset command. The user picks a curve from the viewport and enters a distance.
 * The curve is projected onto the sketch plane, or onto a best-fit plane when none is active, and
 * offset to both sides, and both candidates are drawn in red. SelectSide then lets the user point
 * at one side: MinDistToCurves decides which candidate list lies nearer the mouse, and that list
 * is highlighted as the mouse moves. The other side's entities are removed afterwards, and if
 * selection throws, both candidates are removed before the exception is rethrown, so no preview
 * curves remain.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Control;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    class CommandOffset
    {
        /// <summary>
        /// Offset command
        /// </summary>
        [Command("Offset")]
        public static void Offset()
        {
            //Set command to call back
            BevAPI.SetCommand(LTF.Offset);

            //Get list off entities
            var clist = new List<ICurve>();
            // Only entities implementing ICurve are offered for selection; any other entity in the
            // viewport is skipped.
            foreach(var e in BevAPI.Viewport.Entities)
            {
                if (e is ICurve)
                {
                    clist.Add(e as ICurve);
                }
            }

            //Select curve
            var c = BevAPI.SelectICurve(LTF.SelectCurve, clist, out var e1, out var p, null, null);
            // A null curve means nothing was selected, so the command ends before anything is
            // drawn or computed.
            if (c == null) return;

            //Get distance
            double d = BevAPI.GetDist(LTF.SpecifyDistance);

            //Get plane to calculate offset on
            var plane = BevAPI.Viewport.SketchPlane;

            // Without an active sketch plane, a plane is fitted to the flattened curve, so curves
            // lying in any plane can be offset.
            if (plane == null)
            {
                plane = BevAPI.FindBestPlane(BevAPI.FlattenICurve(c));
            }

            //Convert the curve to a polygon on the plane
            var poly = CommandExport.Project(c, plane, plane.AxisZ);
            // The Closed test further down reads the result of this attempt to close the projected
            // polygon.
            poly.TryClose();

            //Calc offset
            var res = new Region2d();
            var res2 = new Region2d();
            // Offsets by +d and by -d give the two candidate sides, and the user chooses between
            // them later.
            res.Add(poly.Offset(d, OffsetGapType.Square));
            res2.Add(poly.Offset(-d, OffsetGapType.Square));
            
            //If closed try offset union
            if (poly.Closed)
            {
                // For a closed polygon the plain offsets above are replaced by the OffsetUnion
                // results, and the earlier regions are discarded.
                res = poly.OffsetUnion(d, OffsetGapType.Square);
                res2 = poly.OffsetUnion(-d, OffsetGapType.Square);
            }

            //Convert polygons back to 3d
            var l1 = BevAPI.RegionToPlane(res, plane);
            var l2 = BevAPI.RegionToPlane(res2, plane);

            //Draw polygon
            foreach (var c1 in l1)
            {
                // Both candidate sides are added as preview entities so the user can see them
                // while choosing.
                BevAPI.Viewport.Add(c1 as Entity, Color.Red, false);
            }
            foreach (var c2 in l2)
            {
                BevAPI.Viewport.Add(c2 as Entity, Color.Red, false);
            }

            //Select side
            bool side;
            // If SelectSide throws, the catch removes both previews and repaints before
            // rethrowing, so the caller still sees the failure without leftover curves.
            try
            {
                side = SelectSide(l1, l2);
            }
            catch
            {
                foreach (var c1 in l1)
                {
                    BevAPI.Viewport.Remove(c1 as Entity);
                }
                foreach (var c2 in l2)
                {
                    BevAPI.Viewport.Remove(c2 as Entity);
                }
                BevAPI.Invalidate();
                throw;
            }
            // true means the +d side was chosen, so the -d curves are removed and the chosen
            // offset stays in the viewport; false keeps the -d side instead.
            if (side)
            {
                foreach (var c2 in l2)
                {
                    BevAPI.Viewport.Remove(c2 as Entity);
                }
            }
            else
            {
                foreach (var c1 in l1)
                {
                    BevAPI.Viewport.Remove(c1 as Entity);
                }
            }

            BevAPI.Invalidate();
        }
        /// <summary>
        /// Calcs distance from pos to closest icrv
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        static double MinDistToCurves(List<ICurve> curves, System.Drawing.Point pos)
        {
            // An empty list counts as infinitely far away, so the other list wins the comparison
            // in SelectSide.
            if (curves.Count == 0) return double.MaxValue;

            var d = BevAPI.DistToCurve(curves[0], pos);

            for (var xx = 1; xx < curves.Count; xx++)
            {
                var d1 = BevAPI.DistToCurve(curves[xx], pos);
                if (d1 < d)
                {
                    d = d1;
                }
            }

            return d;
        }
        /// <summary>
        /// Allow user to select the side
        /// </summary>
        /// <param name="ic1"></param>
        /// <param name="ic2"></param>
        /// <returns></returns>
        static bool SelectSide(List<ICurve> ic1, List<ICurve>ic2)
        {
            bool retic1 = true;
            // The callback runs while the point prompt tracks the mouse. Each call recomputes
            // which candidate list is nearer to the current mouse position, redraws that list with
            // thick red lines and stores the choice in retic1, so the last evaluation before the
            // prompt ends decides the return value.
            BevAPI.GetPoint(LTF.SpecifyDirection, null, (p, g) =>
            {
                var d1 = MinDistToCurves(ic1, BevAPI.Viewport.currentMousePos);
                var d2 = MinDistToCurves(ic2, BevAPI.Viewport.currentMousePos);

                BevAPI.Viewport.RenderContext.SetColorWireframe(System.Drawing.Color.Red);
                BevAPI.Viewport.RenderContext.EnableThickLines();
                BevAPI.Viewport.RenderContext.SetLineSize(4.0f, true, false);

                // Because the comparison is strict, a tie selects the second list (retic1 false).
                if (d1 < d2)
                {
                    retic1 = true;

                    foreach(var c in ic1)
                    {
                        BevAPI.Viewport.Draw(c, 0f, null, false);
                    }
                }
                else
                {
                    retic1 = false;

                    foreach (var c in ic2)
                    {
                        BevAPI.Viewport.Draw(c, 0f, null, false);
                    }
                }
            }, GetPointAccept.None, false, "");
            return retic1;
        }
    }
}
