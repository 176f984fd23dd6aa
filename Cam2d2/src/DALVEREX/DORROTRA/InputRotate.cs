/*
 * Lets the user pick a rotation angle around a base point while a live preview shows the given
 * entities rotated to the cursor. An optional reference angle is subtracted both from the preview
 * and from the final SelectedAngle. DirectSketch temporarily applies a transform and opacity to a
 * painter and restores the saved state when disposed, so the rotated drawing does not affect later
 * painting.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// allows the user to pick an angle of rotation given a basepoint and a sketch. As the
    /// user moves the cursor around the sketch is rotated and feedbacked to the user.
    /// </summary>
    public class InputRotate : InputAngle
    {
        List<Entity> ents;
        /// <summary>
        /// Reference angle from the Reference option; zero until that option is used.
        /// </summary>
        double refang;

        List<Region2d> regions = new List<Region2d>();
        public InputRotate(string prompt, Point2d basepoint, List<LinkListNode<Entity>> sketchents, double? def)
            : base(prompt, basepoint, def)
        {
            this.ents = new List<Entity>();
            foreach (LinkListNode<Entity> e in sketchents)
            {
                this.ents.Add(e.Data);
                this.regions.Add(e.Data.ToRegion());
            }
        }

        public InputRotate(string prompt, Point2d basepoint, Entity sketchent, double? def)
            : base(prompt, basepoint, def)
        {
            this.ents = new List<Entity>();
            this.ents.Add(sketchent);
            this.regions.Add(sketchent.ToRegion());
        }



        public override void OnActivate(bool active)
        {
            if (!active) // Deactivated
            {
                // Applied once on deactivation. For example, with a reference of 30 degrees and a
                // pick at 75 degrees, the result is 45.
                this.SelectedAngle = this.SelectedAngle - refang;
            }
            base.OnActivate(active);
        }


        public override void GetCmdOptions(List<CmdOption> res)
        {
            res.Add(new CmdOption(/*lt*/ad.ajm.znt(), LTF.Reference, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(/*lt*/ad.ajm.fgg())));

            base.GetCmdOptions(res);
        }

        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == /*lt*/ad.ajm.znt()) //reference
            {
                double ang;
                if (CoreAPI.GetAngle(out ang, null, /*lt*/LTF.SpecifyAngle,   0, null) == InputResult.OK)
                {
                    this.refang = ang;
                }
            }
            else
                base.OnCmdOption(opt);
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            Painter ep = s.GetPainter();

            // The entities are moved to the origin, rotated and moved back, so they turn about
            // BasePoint.
            double ang = this.BasePoint.Angle(s.TrackingPoint) - refang;
            Transform2 m = Transform2.Translate(-this.BasePoint.x, -this.BasePoint.y) * Transform2.Rotate(ang) * Transform2.Translate(this.BasePoint.x, this.BasePoint.y);
            RegenData rd = CoreAPI.CurrentDrawing.CreateRegenData();
            // The using block restores the painter state before the base draws its own graphics.
            using (DirectSketch ds = new DirectSketch(ep, m))
            {
                foreach (Entity e in this.ents)
                {
                    e.DirectDraw(ep, rd, DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                }
            }

            base.OnPaintTempGraphics(s);
        }




    }
    public class DirectSketch : System.IDisposable
    {
        GraphicAttributes save;
        Painter painter;
        double opacity = 1;

        public DirectSketch(Painter target, Transform2 t)
        {
            painter = target;

            save = target.Save();
            // Applies t before the painter's current transform instead of replacing it.
            painter.Transform = t * painter.Transform;
            painter.Opacity = this.opacity;
        }

        public DirectSketch(Painter target)
        {
            painter = target;

            save = target.Save();
            painter.Opacity = this.opacity;
        }

        public DirectSketch(Painter target, Matrix2d t)
        {
            painter = target;

            save = target.Save();
            painter.Transform = new Transform2(t.m00, t.m10, t.m01, t.m11, t.m02, t.m12) * painter.Transform;
            painter.Opacity = this.opacity;
        }

        /// <summary>
        /// Replaces the sketch transform relative to the saved state, so repeated calls do not
        /// build on each other.
        /// </summary>
        public void SetTransform(Matrix2d value)
        {
            painter.Transform = new Transform2(value.m00, value.m10, value.m01, value.m11, value.m02, value.m12) * save.Transform;
        }
        public void SetTransform(Transform2 value)
        {
            painter.Transform = value * save.Transform;
        }

        public void Dispose()
        {
            // Save is cleared after restoring, so calling Dispose again does nothing.
            if (save != null)
                painter.Restore(save);
            save = null;
        }


    }
}
