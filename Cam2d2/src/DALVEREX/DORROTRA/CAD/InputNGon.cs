/*
 * Point input for a regular polygon around a fixed center, where the cursor sets the radius and
 * the rotation. While tracking, a preview polygon and a radius line are painted. A command option
 * toggles between inscribed and circumscribed construction, and the prompt and option label are
 * rebuilt from the inscribed flag whenever it changes.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    internal class InputNGon : InputPoint
    {
        private int edges;
        private Point2d c;
        private Drawing drw;
        /// <summary>
        /// Toggled by option 35894, and read when painting the preview and when building the
        /// prompt.
        /// </summary>
        public bool inscribed = true;

        public InputNGon(Drawing drw, int edges, Point2d c)
          : base(c, GetPointFlags.SetLastPoint, null)
        {
            this.edges = edges;
            this.c = c;
            this.drw = drw;
        }

        public override void GetCmdOptions(List<CmdOption> res)
        {
            // The label names the mode the option switches to, not the current one.
            if (inscribed)
                res.Add(new CmdOption("35894", LTF.Circumscribed, null, CommandOptionFlag.Console | CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.CommandNGonToggle)));
            else
                res.Add(new CmdOption("35894", LTF.Inscribed, null, CommandOptionFlag.Console | CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.CommandNGonToggle)));
            res.Add(null);
            base.GetCmdOptions(res);
        }

        public override void OnCmdOption(CmdOption opt)
        {
            // Toggling re-echoes the prompt and refreshes the overlay, so the preview redraws in
            // the new mode.
            if (opt.ID == "35894")
            {
                this.inscribed = !this.inscribed;
                CoreAPI.EchoLine(Translation.CmdOptionChanged);
                CoreAPI.Echo(this.MakePrompt(this.PromptString(), null));
                CoreAPI.UpdateGFX(UpdateGFXMode.Overlay);
            }
            else
                base.OnCmdOption(opt);
        }

        internal string PromptString()
        {
            string text = this.inscribed ? LTF.Inscribed : LTF.Circumscribed;
            return LTF.SpecifyRadius + Translation.CmdOptionBegin + CoreAPI.NotifyString(text);
        }

        /// <summary>Create a regular polygon</summary>
        /// <param name="c">Center of the polygon.</param>
        /// <param name="numedge">Number of edges.</param>
        /// <param name="pos">Specifies the radius and the rotation of the polygon.</param>
        /// <param name="inscrib">If true: The circle through pos is inscribed in the polygon. Otherwise the corners of the polygon lie on that circle.</param>
        public Poly2d MakeNGon(Point2d c, int numedge, Point2d pos, bool inscrib)
        {
            double r = c.Distance(pos);
            double rot = c.Angle(pos);
            Poly2d poly2d = new Poly2d();
            // A full turn divided by numedge gives the angle between neighbouring corners.
            double step = 6.2831853071795862 / (double) numedge;
            double angle = 0.0;
            if (inscrib)
                r /= Math.Cos(step / 2.0);
            for (int index = 0; index < numedge; ++index)
            {
                poly2d.Add(c.Polar(angle, r));
                angle += step;
            }
            poly2d.Rotate(rot, c);
            // The extra half-step turn points an edge midpoint, rather than a corner, toward pos.
            if (inscrib)
                poly2d.Rotate(step / 2.0, c);
            poly2d.Closed = true;
            return poly2d;
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            new EntityPoly(this.MakeNGon(this.c, this.edges, s.TrackingPoint, this.inscribed)).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
            s.DrawWorldLine(this.c, s.TrackingPoint);
            base.OnPaintTempGraphics(s);
        }

        public override void OnActivate(bool active)
        {
            if (active)
                CoreAPI.Echo(this.MakePrompt(this.PromptString(), null));
            base.OnActivate(active);
        }

        /// <summary>
        /// Shows the distance from center to cursor as the radius.
        /// </summary>
        public override string GetRunningText(Point2d cursorpos) => LTF.Radius + Translation.NumberInputMode + Format.DistToString(this.drw, this.c.Distance(cursorpos), true, true);
    }
}
