/*
 * InputCutorderForm only passes its form to InputNonModalDialog. RapidJigger collects a rapid path
 * as a polyline beginning at startpt. Each pick adds a node, Undo removes the last one, Enter
 * finishes by appending endpt when one is given, and Cancel returns null. During input JigRapid is
 * subscribed to world redraws and draws the nodes held in RapidPoly. The preview also shows the
 * path swelled by half the machine's tool outside diameter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using ShortKeys = DALVEREX.DORROTRA.CAD.ShortKeys;

namespace Cam2d2
{
    public class InputCutorderForm : InputNonModalDialog
    {
        public InputCutorderForm(Form f) : base(f) { }
    }

    public class RapidJigger
    {
        private Poly2d RapidPoly;

        public Poly2d InputRapids(Point2d startpt, Point2d endpt)
        {
            Machine2 mac;
            Material2 mat;
            CamAPI.GetMatMac(out mat, out mac);

            CoreAPI.CurrentDrawing.Variables.LastPoint = startpt;
            RapidPoly = new Poly2d();
            SystemEvents.OnRedrawWorld += JigRapid;

            bool finished = false;
            RapidPoly.Add(startpt);
            try
            {
                CmdOption undo = new CmdOption("Undo", LTF.Undo, GlyphsCAD.Undo,
                    CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
                    new ShortCutEx(ShortKeys.CommandLineUndo));

                while (true)
                {
                    List<CmdOption> options = null;
                    // Undo is offered only once a node exists beyond the start, so the start node
                    // is never popped.
                    if (RapidPoly.NodeCount > 1)
                        options = new List<CmdOption>() { undo };

                    Point2d pos;
                    ObjectSnapType snap;
                    CmdOption chosen;
                    InputResult res = CoreAPI.GetPoint(out pos, null, LTF.SpecifyPoint, s =>
                    {
                        Poly2d preview = new Poly2d();
                        preview.Add(RapidPoly, false);
                        preview.Add(s.TrackingPoint);
                        if (endpt != null)
                            preview.Add(endpt);

                        // Shows the band the tool would cover, using half the outside diameter as
                        // its radius; a diameter of 10 gives 5.
                        Poly2d swelled = Swell(preview, mac.ToolOutsideDiameter * 0.5);
                        s.DrawWorldPoly(swelled);
                        s.DrawWorldLine(RapidPoly.Last, s.TrackingPoint);

                        s.SetPen(true, 1, ColorUtil.DORROTRAIntToRGB(CadColor.Foreground));
                        if (endpt != null)
                            s.DrawWorldLine(s.TrackingPoint, endpt);
                    }, startpt, GetPointFlags.SetLastPoint, out snap, options, out chosen);

                    if (res == InputResult.Cancel)
                        break;

                    if (res == InputResult.Default)
                    {
                        finished = true;
                        if (endpt != null)
                            RapidPoly.Add(endpt);
                        break;
                    }

                    // The chosen option is checked by reference against the undo instance created
                    // above.
                    if (res == InputResult.OK && chosen != null && (object)chosen == (object)undo)
                    {
                        RapidPoly.Pop();
                        // The next prompt's base point follows the new last node.
                        startpt = RapidPoly.End;
                    }
                    else if (res == InputResult.OK)
                    {
                        RapidPoly.Add(pos);
                        startpt = new Point2d(pos);
                    }
                }
            }
            finally
            {
                // Unsubscribing in finally stops JigRapid from drawing after input ends, even
                // after an exception.
                SystemEvents.OnRedrawWorld -= JigRapid;
            }

            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            // Cancel discards every node picked so far.
            if (!finished)
                return null;

            return RapidPoly;
        }

        /// <summary>
        /// Draws each segment of RapidPoly as a straight line from its start to its end, with a
        /// fixed colour and zero line width.
        /// </summary>
        public void JigRapid(object sender, RedrawEventArgs e)
        {
            if (RapidPoly != null)
            {
                foreach (Arc2d seg in RapidPoly)
                {
                    double x1 = seg.Start.x;
                    double y1 = seg.Start.y;
                    double x2 = seg.End.x;
                    double y2 = seg.End.y;
                    e.painter.Color = ColorUtil.DORROTRAIntToRGB(171);
                    e.painter.LineWidth = 0.0;
                    e.painter.DrawLineT(x1, y1, x2, y2);
                }
            }
        }

        /// <summary>
        /// Drops the first radius of the path before swelling, so the band starts one radius along
        /// it. A length of 100 and a radius of 5 split at 0.05 and keep the second piece. When the
        /// radius reaches the length, the whole path is swelled.
        /// </summary>
        private Poly2d Swell(Poly2d rapid, double radius)
        {
            double length = rapid.Length;
            double frac = radius / length;
            if (frac < 1.0)
                rapid = rapid.Split(new double[] { frac })[1];

            return rapid.Swell(radius);
        }
    }
}
