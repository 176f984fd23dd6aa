/*
 * Lets the user pick a scale factor for a set of entities around a fixed origin point. The scale
 * is the cursor's offset from the origin divided by a reference length. In uniform mode that
 * offset is the straight-line distance; in non-uniform mode the X and Y offsets are each divided
 * by their own reference. While the cursor moves, OnPaintTempGraphics previews the entities scaled
 * by the current factor, and a click stores it in XScale and YScale. Command options swap the
 * reference lengths for the entities' box width or height, a typed distance, or both box sides,
 * and OnActivate resets them.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

using Keys   = System.Windows.Forms.Keys;
using MsgBox = System.Windows.Forms.MessageBox;

namespace DALVEREX.DORROTRA
{
    public class InputScale : InputPoint
    {
        /// <summary>
        /// Entities shown in the preview and measured by EntitiesBox.
        /// </summary>
        List<Entity> scaleents;
        /// <summary>
        /// Result fields written by OnMouseDown or, in uniform mode, by the default key.
        /// </summary>
        public double XScale = 1;
        public double YScale = 1;
        ScaleMode mode;
        double? defscale;
        /// <summary>
        /// Divisor for the X offset, or for the whole distance in uniform mode; the box options
        /// clamp it to at least 1e-6.
        /// </summary>
        double primary_ref;
        /// <summary>
        /// Divisor for the Y offset, used only in non-uniform mode; only BoxScale changes it after
        /// activation.
        /// </summary>
        double secondary_ref;
        /// <summary>
        /// Fixed point of the scaling; the Reference option replaces it with a newly picked point.
        /// </summary>
        Point2d origin;

        public InputScale(Point2d origin, List<LinkListNode<Entity>> scaleents, double? defaultscale)
            : base(null, GetPointFlags.None, null)
        {
            // Only the Data of each node is kept, so the rest of the class works with plain
            // entities.
            this.scaleents = new List<Entity>();
            this.origin  = origin;
            this.defscale = defaultscale;

            foreach (LinkListNode<Entity> eit in scaleents)
                this.scaleents.Add(eit.Data);
        }

        public InputScale(Point2d origin, Entity scaleent, double? defaultscale)
            : base(null, GetPointFlags.None, null)
        {
            this.origin = origin;
            scaleents = new List<Entity>();

            scaleents.Add(scaleent);		
            this.defscale = defaultscale;
        }

        /// <summary>
        /// Each activation starts over in uniform mode. Both references are set to one default
        /// linear unit expressed in millimetres, so earlier option choices do not carry over.
        /// </summary>
        public override void OnActivate(bool active)
        {
            base.OnActivate(active);

            if (active)
            {
                primary_ref   = UnitConverter.Convert(1.0, UnitType.DefaultLinearUnits, UnitType.Millimeter);
                secondary_ref = UnitConverter.Convert(1.0, UnitType.DefaultLinearUnits, UnitType.Millimeter);
                mode = ScaleMode.Uniform;
                PrintPrompt();
            }
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            double xscale, yscale;
            // The preview uses the same ComputeScale as the click, so what is drawn matches the
            // value that gets stored.
            ComputeScale(out xscale, out yscale, s.TrackingPoint);

            Matrix2d dstTransform = Matrix2d.CreateScaling(xscale, yscale, origin);
 
            RegenData drawingRegenData = CoreAPI.CurrentDrawing.CreateRegenData();

            // Rubber-band line from the origin to the cursor, showing the offset being measured.
            s.GetPainter().DrawLineT(origin.x, origin.y, s.TrackingPoint.x, s.TrackingPoint.y);

            using (DirectSketch ds = new DirectSketch(s.GetPainter(), Turtle.Transform2.Identity))
            {
                foreach (Entity ent in scaleents)
                {
                    // Each entity's own matrix is combined with the scaling about the origin
                    // before it is drawn.
                    Matrix2d entityTransform = ent.GetFinalTransformMatrix(dstTransform);
                    ds.SetTransform(entityTransform);
                    ent.DirectDraw(s.GetPainter(), drawingRegenData, DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                }
            }

            base.OnPaintTempGraphics(s);
        }
        
        private void ComputeScale(out double x, out double y, Point2d pos)
        {
            // Offsets are signed here, so a cursor left of or below the origin gives a negative
            // factor. With origin (0,0), cursor (30,40), primary_ref 10 and secondary_ref 20, x is
            // 3 and y is 2.
            if (mode == ScaleMode.NonUniform)
            {
                x = (pos.x - origin.x) / primary_ref;
                y = (pos.y - origin.y) / secondary_ref;
            }
            else
            {
                // The distance is never negative. With the same cursor (30,40) and primary_ref 10,
                // the distance is 50, so both factors are 5.
                x = origin.Distance(pos) / primary_ref;
                y = x;
            }
        }

        protected override void OnMouseDown(Point2d pos)
        {
            // The fields are set before the base handler runs.
            ComputeScale(out this.XScale, out this.YScale, pos);

            if (mode == ScaleMode.Uniform)
                CoreAPI.EchoLine(Format.DistToString(CoreAPI.CurrentDrawing, XScale, 3, false, false, UnitType.None));
            else
            {
                CoreAPI.EchoLine(LTF.NonUniform);
            }
            base.OnMouseDown(pos);
        }

        private void PrintPrompt()
        {
            // The default scale is offered only in uniform mode, matching OnKeyDown. Otherwise the
            // prompt asks for a scale while the reference is exactly 1, and for a new distance
            // after any reference option has changed it.
            if (mode == ScaleMode.Uniform && defscale.HasValue)
            {
                var defs = (double)defscale;
                 CoreAPI.Echo(MakePrompt(LTF.SpecifyScale, Format.DistToString(CoreAPI.CurrentDrawing, defs, 3, false, false, UnitType.None)));
            }
            else if (Calc.Equals(primary_ref, 1.0)) 
                CoreAPI.Echo(MakePrompt(LTF.SpecifyScale, null));
            else 
                CoreAPI.Echo(MakePrompt(LTF.SpecifyNewDistance, null));
        }

        public Extents2d EntitiesBox
        {
            get
            {
                // Grows from an empty box by each entity's extents. With no entities it stays
                // empty, and the callers clamp its zero or tiny size.
                Extents2d box = new Extents2d();

                foreach (Entity e in scaleents)
                    box.Append(e.Extents);

                return box;
            }
        }

        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == LTF.NonUniform)
            {
                mode = ScaleMode.NonUniform;
                CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.NonUniform));
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                PrintPrompt();
            }
            else if (opt.ID == LTF.ReferenceByX)
            {
                // Only the X reference changes, so uniform scaling becomes cursor distance divided
                // by the box width.
                this.primary_ref = this.EntitiesBox.Width;

                if (this.primary_ref < 1e-6)
                    this.primary_ref = 1e-6;

                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.ReferenceByX));

                PrintPrompt();
            }
            else if (opt.ID == LTF.ReferenceByY)
            {
                this.primary_ref = this.EntitiesBox.Height;

                if (this.primary_ref < 1e-6)
                    this.primary_ref = 1e-6;

                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.ReferenceByY));
                
                PrintPrompt();
            }
            else if (opt.ID == LTF.Reference)
            {
                CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Reference));
                
                double dist;

                Point2d oldPoint = CoreAPI.CurrentDrawing.Variables.LastPoint;

                // A cancelled distance leaves the previous reference unchanged.
                if (CoreAPI.GetDist(out dist, null, LTF.SpecifyDistance, 1.0, null) != InputResult.Cancel)
                    this.primary_ref = dist;

                // Restores the last point saved before GetDist, then asks for the new origin
                // starting from it.
                CoreAPI.CurrentDrawing.Variables.LastPoint = oldPoint;
                CoreAPI.GetPoint(out this.origin, oldPoint, LTF.SpecifyDistance, null, null, GetPointFlags.SetLastPoint);
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                PrintPrompt();
            }
            else if (opt.ID == LTF.BoxScale)
            {
                Extents2d prevbox = this.EntitiesBox;

                // Width and height are clamped to 1e-6 so that an empty or flat box does not leave
                // a zero divisor in ComputeScale.
                this.primary_ref = prevbox.Width;
                this.secondary_ref = prevbox.Height;

                if (this.primary_ref < 1e-6)
                    this.primary_ref = 1e-6;
                if (this.secondary_ref < 1e-6)
                    this.secondary_ref = 1e-6;
                // Switching to non-uniform makes X use the width and Y use the height, so the box
                // follows the cursor corner.
                this.mode = ScaleMode.NonUniform;

                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.BoxScale));
                PrintPrompt();
            }
            else base.OnCmdOption(opt);
        }

        public override void OnKeyDown(System.Windows.Forms.KeyEventArgs ke)
        {
            // Pressing the default key only ends input while in uniform mode. It sets the scale to
            // defscale when one was given, otherwise 1, and in non-uniform mode the key goes to the base class.
            if (CoreAPI.IsDefaultKey(ke) && mode == ScaleMode.Uniform)
            {
                this.XScale = defscale ?? 1.0;
                this.YScale = defscale ?? 1.0;

                CoreAPI.EchoLine(LTF.DefaultScale);
                InputResult = InputResult.Default;

                return;
            }

            base.OnKeyDown(ke);
        }

        public override void GetCmdOptions(List<CmdOption> res)
        {
            // The options are offered only in uniform mode. After NonUniform or BoxScale, only the
            // base options remain, and null entries are added between the groups.
            if (this.mode == ScaleMode.Uniform)
            {
                res.Add(new CmdOption(LTF.ReferenceByX, LTF.ReferenceByX, null, CommandOptionFlag.RightMenu|CommandOptionFlag.Console,
                    new ShortCutEx(ShortKeys.CommandScaleXRef)));

                res.Add(new CmdOption(LTF.ReferenceByY, LTF.ReferenceByY, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
                    new ShortCutEx(ShortKeys.CommandScaleYRef)));

                res.Add(new CmdOption(LTF.Reference, LTF.Reference, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
                    new ShortCutEx(ShortKeys.CommandScaleRef)));

                res.Add(null);

                res.Add(new CmdOption(LTF.NonUniform, LTF.NonUniform, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
                    new ShortCutEx(ShortKeys.CommandScaleNonUniform)));

                res.Add(new CmdOption(LTF.BoxScale, LTF.BoxScale, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
                    new ShortCutEx(ShortKeys.CommandScaleBox)));

                res.Add(null);
            }

            base.GetCmdOptions(res);
        }
    }
}
