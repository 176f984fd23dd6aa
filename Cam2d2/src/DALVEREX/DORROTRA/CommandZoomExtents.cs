/*
 * Zooms the view to fit the visible model-space entities. It builds a bounding box of the entities
 * on visible layers and leaves out entities wider than 1e6. With nothing visible it falls back to
 * the drawing limits, and a flat box gets widened, after which the box gets a 5% margin. AnimateTo
 * then moves the view from the visible area to that box over about 400 ms with an ease-out curve.
 * Each frame is redrawn synchronously, and the view finishes exactly on the target. A corrupt
 * start or target rectangle skips the animation and jumps straight to a rectangle.
 */
using System;

namespace DALVEREX.DORROTRA
{
    public class CommandZoomExtents : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
        {
            name = LTF.ZoomExtents;
            unique_id = "<zoom-extents-command-id>";
        }

        public void Execute()
        {
            Apply();
        }

        public static void Apply()
        {
            DALVEREX.Genamo.Extents2d extents = GetExtentsFromAllEntities();
            if (extents == null)
            {
                return;
            }
            // 400 ms is the animation length used by the command.
            AnimateTo(extents, 400.0);
        }

        /// <summary>
        /// Smoothly moves the view from the currently visible area to the target area.
        /// </summary>
        public static void AnimateTo(DALVEREX.Genamo.Extents2d targetrect, double milliseconds = 400.0)
        {
            DALVEREX.Genamo.Extents2d startrect = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);

            // A corrupt target is replaced by the fixed 0,0 to 100,100 square, and the view jumps
            // there without animating.
            if (targetrect.IsCorrupt)
            {
                targetrect = new DALVEREX.Genamo.Extents2d(0.0, 0.0, 100.0, 100.0);
                ZoomTo(targetrect);
                return;
            }

            // A corrupt start rectangle cannot be interpolated from, so the view jumps straight to
            // the target.
            if (startrect.IsCorrupt)
            {
                ZoomTo(targetrect);
                return;
            }

            // The loop blocks the caller until the time is up. The number of frames depends on how
            // long each redraw takes.
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            while (stopwatch.ElapsedMilliseconds < milliseconds)
            {
                // progress runs from 0 up to just under 1. The ease-out curve is a quarter circle:
                // at progress 0.5 it gives sqrt(0.75), about 0.87, so most of the motion happens
                // early.
                double progress = stopwatch.ElapsedMilliseconds / milliseconds;
                // ease out
                double eased = Math.Sqrt(1.0 - (1.0 - progress) * (1.0 - progress));
                DALVEREX.Genamo.Extents2d rect = MorphRectangle(startrect, targetrect, eased);
                DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, rect);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }

            // The loop ends before progress reaches 1, so this final call lands exactly on the
            // target and does the closing soft redraw.
            ZoomTo(targetrect);
        }

        public static void ZoomTo(DALVEREX.Genamo.Extents2d targetrect)
        {
            DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, targetrect);
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }

        static DALVEREX.Genamo.Extents2d GetExtentsFromAllEntities()
        {
            DALVEREX.Genamo.Extents2d result = new DALVEREX.Genamo.Extents2d();
            // Only model-space entities on a layer that exists and is visible take part.
            foreach (Entity ent in CoreAPI.CurrentDrawing.ModelSpace.Data.Entities)
            {
                if ((ent.Layer != null) && ent.Layer.Data.Visible)
                {
                    DALVEREX.Genamo.Extents2d entextents = ent.SelectionExtents;
                    // skip huge entities
                    if (!(entextents.Width > 1e6))
                    {
                        result.Append(entextents);
                    }
                }
            }

            // With nothing appended, the limits are used and returned without the degenerate-size
            // check or the margin below.
            if (!result.Valid)
            {
                // nothing visible, use the drawing limits
                result.Append(CoreAPI.CurrentDrawing.Variables.Limit1);
                result.Append(CoreAPI.CurrentDrawing.Variables.Limit2);
                return result;
            }

            // Covers a single point or a purely horizontal or vertical extent, where one side is
            // under 1e-6.
            if ((result.Width < 1e-6) || (result.Height < 1e-6))
            {
                result.Offset(1.0);
            }

            // Adds the margin around the centre: a box 100 units wide becomes 105 wide.
            result.Scale(1.05, result.Center);
            return result;
        }

        /// <summary>
        /// Interpolates width, height and centre separately, so the morph stays centred along the
        /// line between the two centres. Example: start width 200, end width 100 and p 0.5 give a
        /// width of 150, which is a halfwidth of 75 around the midpoint centre.
        /// </summary>
        static DALVEREX.Genamo.Extents2d MorphRectangle(DALVEREX.Genamo.Extents2d start, DALVEREX.Genamo.Extents2d end, double p)
        {
            double startwidth = start.Width;
            double widthdelta = end.Width - startwidth;
            double halfwidth = (startwidth + widthdelta * p) / 2.0;

            double startheight = start.Height;
            double heightdelta = end.Height - startheight;
            double halfheight = (startheight + heightdelta * p) / 2.0;

            DALVEREX.Genamo.Point2d center = new DALVEREX.Genamo.Line2d(start.Center, end.Center).Eval(p);
            return new DALVEREX.Genamo.Extents2d(center.x - halfwidth, center.y - halfheight,
                center.x + halfwidth, center.y + halfheight);
        }
    }
}
