/*
 * Runs an interactive command that traces typed text into the current drawing through a non-modal
 * form. After the license and drawing checks, it restores the form's height, font index and
 * explode flag from user settings. It then loops on keyboard input until the form reports Close.
 * The nested input class sends typed characters and backspace to the form and lets only a few key
 * combinations reach the base dialog. Each OK result is dispatched on the form's UserAction: pick
 * a height, a horizontal baseline from a point, or an object and side to write along. On exit the
 * redraw handler is unhooked and the settings are saved back.
 */
using System;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.SignMaker.FontTracer;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.SignMaker.FontTracer
{
    public class CommandFontTracer : IUserCommand
    {
        //-----------------------------------------------------
        // Input 
        //-----------------------------------------------------

        public class InputFontTracer : InputNonModalDialog
        {
            /// <summary>
            /// Form that receives every typed character and backspace from this input handler.
            /// </summary>
            private FontTracerForm tracerform;

            public InputFontTracer(FontTracerForm tracerform)
                : base(tracerform)
            {
                this.tracerform = tracerform;
            }

            /// <summary>
            /// Space is swallowed here. Other keys reach the base handler only when
            /// IsSpecialKeyEvent accepts them, so ordinary typing arrives through OnKeyPress
            /// instead.
            /// </summary>
            public override void OnKeyDown(System.Windows.Forms.KeyEventArgs ke)
            {
                if (ke.KeyCode == System.Windows.Forms.Keys.Space)
                    return;

                if (IsSpecialKeyEvent(ke))
                    base.OnKeyDown(ke);
            }

            /// <summary>
            /// Accepts Ctrl+F, Ctrl+M, Return and Escape; every other key event is rejected.
            /// </summary>
            private static bool IsSpecialKeyEvent(System.Windows.Forms.KeyEventArgs ke)
            {
                bool ctrlKeyEvent = ke.Control && (ke.KeyCode == System.Windows.Forms.Keys.F || ke.KeyCode == System.Windows.Forms.Keys.M);
                bool returnKeyEvent = ke.KeyCode == System.Windows.Forms.Keys.Return || ke.KeyCode == System.Windows.Forms.Keys.Return;
                bool escapeKeyEvent = ke.KeyCode == System.Windows.Forms.Keys.Escape;

                return ctrlKeyEvent || returnKeyEvent || escapeKeyEvent;
            }

            public override void OnKeyPress(char c)
            {
                // Discover input of control keys
                if (CoreAPI.IsControlDown())
                    return;

                // Ignore input that comes from the keyboard observer
                if (c == 27 || c == '\n')
                    return;

                // Character 8 is backspace and removes the last traced character instead of adding
                // one.
                if (c == 8)
                {
                    DelChar();
                    return;
                }

                // A space blocked in OnKeyDown still arrives here as a character and is added like
                // any other.
                AddChar(c);
            }

            private void AddChar(char c)
            {
                tracerform.AddChar(c);
            }

            private void DelChar()
            {
                tracerform.DelChar();
            }
        }

        /// <summary>
        /// The command id is a fixed string, and shortkey is passed back unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.FontTracer;
            unique_id = "915C39F6-275F-4446-910A-449167B7BCE8";
        }


        public void Execute()
        {
            // Without a valid license the command returns before touching the drawing or showing
            // the form.
            if (!CoreAPI.licenseisvalid())
                return;

            // Called only for its check on the current drawing; the returned drawing is not kept.
            CoreAPI.GetDrawingOrExcept();
            CoreAPI.UnselectAll();
            // Settings live under the key "Command::FontTracer"; the defaults below apply on first
            // use (height 1.0, font index 1, not exploded).
            UserConfig uconf = new UserConfig("Command::FontTracer",false,false);

            using (FontTracerForm tracerform = new FontTracerForm())
            {
                tracerform.Location = new System.Drawing.Point(5, 5);
                tracerform.SetHeight(uconf.Real("Height",1.0));
                tracerform.SetFontIndex(uconf.Int("FontIndex", 1));
                tracerform.SetExplodedText(uconf.Bool("ExplodedText", false));

                // Lets the form repaint on world redraws; it is removed again before the form is
                // disposed, so the event never holds a disposed form.
                SystemEvents.OnRedrawWorld += tracerform.SystemEvents_OnRedrawWorld;

                InputFontTracer inputfontracer = new InputFontTracer(tracerform);
                Poly2d polyToWriteOn;
                Point2d onPt;
                bool done = false;

                // Only the Close action sets done, so a non-OK result from Activate simply
                // reactivates the input.
                while (!done)
                {
                    if (inputfontracer.Activate() == InputResult.OK)
                    {
                        switch (tracerform.UserAction)
                        {
                            case FontTracerForm.Action.Close:
                                // Explosion runs only on Close, over the entity nodes the form
                                // collected while writing.
                                if (tracerform.GetExplodeText())
                                {
                                    // Explode created text entities.
                                    List<LinkListNode<Entity>> createdEntities = tracerform.GetCreatedEntities();
                                    CommandExplode.Apply(CoreAPI.CurrentDrawing, 0, createdEntities);
                                }
                                done = true;
                                break;

                            case FontTracerForm.Action.PickHeight:
                                // A cancelled distance prompt yields null and the current height
                                // is kept.
                                double? height = GetHeight();
                                if (height.HasValue)
                                    tracerform.SetHeight(height.Value);

                                break;

                            case FontTracerForm.Action.PickLinearCursorPoint:
                                // Text starts at the first vertex of a horizontal line through the
                                // picked point.
                                polyToWriteOn = PickLinearCursorPoint();
                                if (polyToWriteOn != null)
                                {
                                    tracerform.WriteOnPoly(polyToWriteOn, polyToWriteOn.First);
                                }
                                break;

                            case FontTracerForm.Action.PickObjectAndSide:
                                // onPt is the cursor point on the picked object, so the text
                                // begins where the user clicked.
                                polyToWriteOn = CreateWritePolyFromPick(out onPt);
                                if (polyToWriteOn != null)
                                    tracerform.WriteOnPoly(polyToWriteOn, onPt);
                                break;
                        }
                    }
                }

                SystemEvents.OnRedrawWorld -= tracerform.SystemEvents_OnRedrawWorld;
                uconf["Height"] = tracerform.GetHeight();
                uconf["FontIndex"] = tracerform.GetFontIndex();
                uconf["ExplodedText"] = tracerform.GetExplodeText();
                uconf.Dispose();
            }
        }

        /// <summary>
        /// Builds an open two-point polyline from the picked point 1e6 units in +x, e.g. pick
        /// (10,5) gives (10,5)-(1000010,5). Returns null when the point prompt is not OK.
        /// </summary>
        private Poly2d PickLinearCursorPoint()
        {
            Point2d pt;
            if (CoreAPI.GetPoint(out pt, null, LTF.PlaceCursor, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                return null;

            Poly2d poly = new Poly2d();
            poly.Add(pt);
            poly.Add(new Point2d(pt.x + 1e6, pt.y));
            poly.Closed = false;
            return poly;
        }

        /// <summary>
        /// Returns null with onpt null if the picker is cancelled. Otherwise onpt is the cursor
        /// point, and the direction of the polyline is chosen by the side point, in a separate case
        /// for closed and for open shapes.
        /// </summary>
        private Poly2d CreateWritePolyFromPick(out Point2d onpt)
        {
            onpt = null;

            ObjectCursorPicker picker = new ObjectCursorPicker();
            if (picker.Activate() != InputResult.OK)
                return null;

            Poly2d origpoly = new Poly2d(picker.GetPoly());
            Point2d cursorpoint = picker.GetCursorPoint();
            Point2d sidepoint = picker.GetSidePoint();

            onpt = cursorpoint;

            if (origpoly.Closed)
                return ClosedPolyCase(origpoly, cursorpoint, sidepoint);
            else
                return OpenPolyCase(origpoly, cursorpoint, sidepoint);
        }

        /// <summary>
        /// Turns the polyline counter-clockwise first. It stays counter-clockwise when the side
        /// point lies inside and is reversed to clockwise when it lies outside, so the text side
        /// follows the pick.
        /// </summary>
        private Poly2d ClosedPolyCase(Poly2d origpoly, Point2d cursorpoint, Point2d sidepoint)
        {
            bool preverseToInner = origpoly.Contains(sidepoint);

            if (origpoly.Direction == Direction.Clockwise)
                origpoly.Reverse();

            if (preverseToInner)
                return origpoly;

            origpoly.Reverse();
            return origpoly;
        }

        private Poly2d OpenPolyCase(Poly2d origpoly, Point2d cursorpoint, Point2d sidepoint)
        {
            double parat, pointat;
            // The direction that Eval returns at the cursor parameter defines a short line through
            // the cursor. Text stands on the left of the path, so a side point on its right
            // reverses the polyline (as the closed case and curved text do).
            origpoly.Eval(origpoly.Param(cursorpoint), out parat);
            pointat = parat;

            // A one-unit segment from the cursor along the path direction, used only to classify
            // the side point.
            Line2d linePerpendierToSidePoint = new Line2d(cursorpoint, cursorpoint.Polar(pointat, 1.0));
            Side sideSide = linePerpendierToSidePoint.Side(sidepoint, 1e-6);

            // Any side result other than Right keeps the current direction.
            if (sideSide == Side.Right)
                origpoly.Reverse();

            return origpoly;
        }

        /// <summary>
        /// Keeps only the polylines longer than 0.001 and drops shorter pieces; the input list is
        /// not changed.
        /// </summary>
        private List<Poly2d> RemoveShortPolys(List<Poly2d> splitted)
        {
            List<Poly2d> output = new List<Poly2d>();

            foreach (Poly2d p in splitted)
            {
                if (p.Length > 0.001)
                    output.Add(p);
            }

            return output;
        }

        /// <summary>
        /// Reverses each polyline whose start lies more than 1e-6 from cursorpoint. Ones that
        /// already start there keep their direction.
        /// </summary>
        private void MakeEmStartAt(List<Poly2d> splitted, Point2d cursorpoint)
        {
            foreach (var p in splitted)
            {
                if (p.Start.Distance(cursorpoint) > 1e-6)
                    p.Reverse();
            }
        }

        /// <summary>
        /// Returns null only when the prompt reports Cancel; any other result returns the distance
        /// as filled in.
        /// </summary>
        private double? GetHeight()
        {
            string sayHeight = LTF.SpecifyHeight;
            double height;
            if (CoreAPI.GetDist(out height, null, sayHeight, null, null) == InputResult.Cancel)
                return null;
            else
                return height;
        }
    }
}
