/*
 * Shears the selection about the bottom-left corner of its combined extents. The user sets the Y
 * axis angle first, then the X axis angle. Each prompt shows a live XOR preview that rebuilds
 * skewed copies from the tracked angle, and the X preview already uses the chosen Y angle. After
 * both prompts, SkewMatrix builds the final shear, the originals are erased and the converted
 * copies are added.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;
namespace DALVEREX.DORROTRA.CAD
{
    public class CommandSkew : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Skew;
            unique_id = "COMMAND_Skew";
        }
        /// <summary>
        /// Shear matrix about basept: y gains tan(xaxis) times x, and x gains a term set by how far
        /// the Y axis turns from vertical. Both factors are capped at plus or minus 10 so that
        /// angles near 90 degrees do not blow up.
        /// </summary>
        private Matrix2d SkewMatrix(Point2d basept, double xaxis_angle, double yaxis_angle)
        {
            Matrix2d m = new Matrix2d();
            double max_skew = 10.0;
            double skewx = Math.Tan(xaxis_angle);
            // Offsetting by 90 degrees makes the vertical default a zero shear: yaxis = pi/2 gives
            // -tan(pi) = 0, while yaxis = pi/4 gives -tan(3pi/4) = 1.
            double skewy = -Math.Tan(yaxis_angle + Math.PI / 2);
            // Each factor is capped at 10, which tan reaches near 84.3 degrees, so axes closer to
            // perpendicular than that all give the same shear.
            if (skewx < -max_skew) skewx = -max_skew;
            if (skewx > max_skew) skewx = max_skew;
            if (skewy < -max_skew) skewy = -max_skew;
            if (skewy > max_skew) skewy = max_skew;
            m.m00 = 1;
            m.m10 = skewx;
            m.m01 = skewy;
            m.m11 = 1;
            // Wrapping the shear between the translations to and from basept keeps basept fixed.
            return Matrix2d.CreateTranslation(-basept.x, -basept.y) * m * Matrix2d.CreateTranslation(basept.x, basept.y);
        }
        /// <summary>
        /// Returns the four corners of ext, each passed through mat, as a closed polygon in the
        /// order bottom-left, bottom-right, top-right, top-left.
        /// </summary>
        private Poly2d SkewBox(Extents2d ext, Matrix2d mat)
        {
            Poly2d b = new Poly2d();
            Point2d pt;
            pt = ext.BottomLeft;
            pt.Transform(mat);
            b.Add(pt);
            pt = ext.BottomRight;
            pt.Transform(mat);
            b.Add(pt);
            pt = ext.TopRight;
            pt.Transform(mat);
            b.Add(pt);
            pt = ext.TopLeft;
            pt.Transform(mat);
            b.Add(pt);
            b.Closed = true;
            return b;
        }
        public void Execute()
        {
            // Evaluation mode can end the command before anything is selected.
            if (!CoreAPI.CheckEvaluationMode(Res.COMMAND_CAPTION_BLKSKEW))
                return;
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            InputSelect sel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            if (sel.Activate() != InputResult.OK)
                return;
            if (sel.SelectedEntites.Count == 0)
                return;
            Extents2d ext = new Extents2d();
            foreach (LinkListNode<Entity> item in sel.SelectedEntites)
            {
                ext.Append(item.Data.Extents);
            }
            double xaxis = 0.0;
            double yaxis = 0.0;
            // The angle is measured from the bottom-left corner with pi/2 as the default. Any
            // result other than Cancel goes on to the X prompt.
            if (CoreAPI.GetAngle(out yaxis, ext.BottomLeft, LTF.SpecifyAngle + "(Y)", Math.PI / 2, delegate (XORDrawer s)
                {
                    // Each preview step converts every selected entity again and draws the copies
                    // through the XOR painter without adding them to the drawing.
                    double angle = ext.BottomLeft.Angle(s.TrackingPoint);
                    Matrix2d m = SkewMatrix(ext.BottomLeft, 0.0, angle);
                    List<Entity> newents = new List<Entity>();
                    foreach (LinkListNode<Entity> item in sel.SelectedEntites)
                    {
                        item.Data.TransformConvert(m, newents);
                    }
                    foreach (Entity item in newents)
                    {
                        item.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                    }
                }) == InputResult.Cancel)
            {
                return;
            }
            else if (CoreAPI.GetAngle(out xaxis, ext.BottomLeft, LTF.SpecifyAngle + "(X)", 0, delegate (XORDrawer s)
            {
                double angle = ext.BottomLeft.Angle(s.TrackingPoint);
                Matrix2d m = SkewMatrix(ext.BottomLeft, angle, yaxis);
                List<Entity> newents = new List<Entity>();
                foreach (LinkListNode<Entity> item in sel.SelectedEntites)
                {
                    item.Data.TransformConvert(m, newents);
                }
                foreach (Entity item in newents)
                {
                    item.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                }
            }) == InputResult.Cancel)
            {
                return;
            }
            // The final matrix uses both accepted angles; the previews left nothing in the
            // drawing.
            Matrix2d mat = SkewMatrix(ext.BottomLeft, xaxis, yaxis);
            // convert:
            List<Entity> res = new List<Entity>();
            foreach (LinkListNode<Entity> item in sel.SelectedEntites)
            {
                item.Data.TransformConvert(mat, res);
            }
            // erase, add new:
            drw.EraseEntities(sel.SelectedEntites);
            // res was filled before the erase, so adding the copies does not depend on the erased
            // entities.
            foreach (Entity item in res)
            {
                drw.AddEntity(item);
            }
            // A soft redraw shows the replaced entities.
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }
    }
}
