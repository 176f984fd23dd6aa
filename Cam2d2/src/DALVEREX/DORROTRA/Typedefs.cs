/*
 * Interactive input steps for drawing commands. Each class collects one kind of value: an angle, a
 * rectangle, a distance, a picked entity, or the closing of a modeless form. The value comes from
 * mouse clicks, keys, a typed-expression window or the form itself. Most classes reset their
 * fields in OnActivate, react in OnMouseDown and OnKeyDown, and finish by setting InputResult to
 * OK, Default or Cancel, after which the caller reads the public result field or property.
 * Two-click inputs keep the first click in a field and compute the value on the second. Typed
 * values pass through ExpressionSolver and UnitConverter before being stored, and previews are
 * drawn in OnPaintTempGraphics.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Collects an angle in radians from two clicks, from the default key (0 when no default was
    /// given), or from a typed expression converted from the drawing's angular units.
    /// </summary>
    public class InputAngle : InputPoint
    {
        string prompt;
        /// <summary>
        /// Null means there is no default: the prompt then shows no default value and the default
        /// key yields 0.
        /// </summary>
        double? defangle;
        /// <summary>
        /// Selected angle in radians.
        /// </summary>
        public double SelectedAngle;
        /// <summary>
        /// Start of the two-point angle. Activation seeds it from the base point, so when a base
        /// point was given a single click completes the input.
        /// </summary>
        DALVEREX.Genamo.Point2d frompt;
        DALVEREX.Genamo.Point2d topt;

        public InputAngle(string prompt, DALVEREX.Genamo.Point2d basepoint, double? defaultangle)
            : base(basepoint, GetPointFlags.None)
        {
            this.prompt = prompt;
            this.defangle = defaultangle;
        }


        public override void OnActivate(bool active)
        {
            if (active)
            {
                SelectedAngle = 0;
                // Because frompt starts as the constructor's base point, a non-null base point
                // makes the first click take the second-point branch of OnMouseDown.
                frompt = base.BasePoint;
                topt = null;

                if(frompt != null)
                {
                    // BasePoint gets a new Point2d built from frompt, so the two fields are
                    // distinct objects.
                    base.BasePoint = new DALVEREX.Genamo.Point2d(frompt);
                }
                
                // Shows the default angle formatted in drawing units in the prompt, or a prompt
                // with no default.
                if (defangle != null)
                    CoreAPI.Echo(this.MakePrompt(prompt, Format.AngleToString(CoreAPI.CurrentDrawing, defangle.Value, false, false)));
                else
                    CoreAPI.Echo(this.MakePrompt(prompt, null));
            }
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            if (frompt != null)
            {
                // The rubber-band line from the first point to the tracking point appears only
                // once a start point exists.
                s.DrawWorldLine(frompt, s.TrackingPoint);
            }

            base.OnPaintTempGraphics(s);
        }

        protected override void OnMouseDown(DALVEREX.Genamo.Point2d pos)
        {
            if (frompt == null)
            {
                // First click: it becomes both the start point and the base point, and a redraw
                // lets the rubber band start following the cursor.
                frompt = new DALVEREX.Genamo.Point2d(pos);
                base.BasePoint = new DALVEREX.Genamo.Point2d(frompt);

                CoreAPI.Echo(CoreAPI.NotifyString(LTF.SpecifySecondPoint));
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            }
            else
            {
                topt = new DALVEREX.Genamo.Point2d(pos);
                // Second click: the angle is measured from frompt to topt, and setting InputResult
                // afterwards ends the input.
                this.SelectedAngle = frompt.Angle(topt);
                CoreAPI.EchoLine(Format.AngleToString(CoreAPI.CurrentDrawing, SelectedAngle, false, false));
                this.InputResult = InputResult.OK;
            }
        }

        public override void OnKeyDown(System.Windows.Forms.KeyEventArgs ke)
        {
            if (CoreAPI.IsDefaultKey(ke))
            {
                // The default key accepts defangle, or 0 when there is none, and ends the input
                // with Default rather than OK.
                if (defangle == null)
                    this.SelectedAngle = 0;
                else
                    this.SelectedAngle = defangle.Value;
                CoreAPI.EchoLine(Format.AngleToString(CoreAPI.CurrentDrawing, SelectedAngle, false, false));
                this.InputResult = InputResult.Default;
            }
            else
            {
                base.OnKeyDown(ke);
            }
        }

        /// <summary>
        /// Opens a text window prefilled with the typed character and loops until a valid
        /// expression is accepted or the window is dismissed.
        /// </summary>
        protected override void ShowNumericEntryWin(char ch)
        {
            string input = new string(ch, 1);
            bool done = false;
            // False for the first showing. It becomes true after an invalid entry, before the
            // window is shown again.
            bool first = false;
            while (!done)
            {
                if (InputStringForm.Show(this.prompt, ad.ajm.dkb(), ref input, first, true, false))
                {
                    double cnt;
                    try
                    {
                        string remaining = input;
                        // Solve consumes text from remaining. Anything left over after trimming is
                        // treated as invalid, as is any exception Solve throws, and both show the
                        // error and loop.
                        cnt = ExpressionSolver.Solve(ref remaining);
                        if (remaining.Trim() != ad.ajm.dkb())
                            throw new Exception();
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show(LTF.InvalidValue);
                        first = true;
                        continue;
                    }

                    // The typed value is in the drawing's default angular units and is converted
                    // to RadiansCCW, so SelectedAngle is in the same units as a clicked angle.
                    this.SelectedAngle = UnitConverter.Convert(cnt, UnitType.DefaultAngularUnits, UnitType.RadiansCCW);
                    CoreAPI.EchoLine(Format.AngleToString(CoreAPI.CurrentDrawing, SelectedAngle, false, false));
                    this.InputResult = InputResult.OK;
                    done = true;
                }
                else
                {
                    // Dismissing the window leaves InputResult unchanged, so the input step stays
                    // active.
                    done = true;
                }
            }
        }

        public override string GetRunningText(DALVEREX.Genamo.Point2d cursorpos)
        {
            if (this.BasePoint == null)
                return base.GetRunningText(cursorpos);

            // ComputeAnchorPoint adjusts a new copy, so the caller's cursorpos is not modified.
            // The text then shows the angle from the base point to the adjusted cursor.
            DALVEREX.Genamo.Point2d _cursorpos = new DALVEREX.Genamo.Point2d(cursorpos);

            ComputeAnchorPoint(ref _cursorpos, this.BasePoint);

            double angle = this.BasePoint.Angle(_cursorpos);

            return Format.AngleToString(CoreAPI.CurrentDrawing, angle, true, true);
        }
    }

    /// <summary>
    /// Takes the second corner of a rectangle whose first corner is fixed. SelectedBox combines
    /// both corners once the base class has a SelectedPoint.
    /// </summary>
    public class InputBox : InputPoint
    {
        private InputBoxMode mode;
        private DALVEREX.Genamo.Point2d firstcorner;

        public InputBox(DALVEREX.Genamo.Point2d firstcorner, InputBoxMode mode)
            : base(null, GetPointFlags.None)
        {
            this.mode = mode;
            this.firstcorner = firstcorner;
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            // Both corners are handled in screen pixels: the first corner is converted from world
            // coordinates and the cursor is already in screen coordinates.
            Turtle.Point2i fpoint = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, this.firstcorner);
            int gx1 = fpoint.X;
            int gy1 = fpoint.Y;
            int gx2 = s.CursorPosition.X;
            int gy2 = s.CursorPosition.Y;

            int color;
            // WindowZoom always uses the dashed style and the first color. CrossingWindow uses
            // them only when dragged leftward: a first corner at x=200 and cursor at x=150 gives
            // dashed, while cursor x=250 gives solid with the second color.
            if (mode == InputBoxMode.WindowZoom || (mode == InputBoxMode.CrossingWindow && gx2 < gx1))
            {
                color = 0x008000;
                s.GetPainter().LineStyle = Turtle.LineStyle.Dashed;
            }
            else
            {
                color = 0x0000FF;
                s.GetPainter().LineStyle = Turtle.LineStyle.Solid;
            }

            // A zero-width or zero-height box collapses to a line segment instead of a rectangle.
            if (gy1 == gy2 || gx1 == gx2)
            {
                s.DrawLine(gx1, gy1, gx2, gy2);
            }
            else
            {
                s.DrawRectangle(gx1, gy1, gx2, gy2);
            }

            Turtle.Painter p = s.GetPainter();
            // Resetting attributes clears the outline style before the translucent fill. Opacity
            // goes back to 1.0 so later drawing is not translucent.
            p.ResetAttributes();
            p.Color = color;
            p.Opacity = 0.15;
            p.FillRectangle(gx1, gy1, gx2, gy2);
            p.Opacity = 1.0;

            base.OnPaintTempGraphics(s);
        }

        public override void TriggerMouseDown(Genamo.Point2d pos)
        {

            base.TriggerMouseDown(pos);
        }

        public override void OnActivate(bool active)
        {
            base.OnActivate(active);
            // Set after the base activation so that Point snapping replaces whatever the base
            // chose.
            base.snaptype = ObjectSnapType.Point;
        }

        public DALVEREX.Genamo.Extents2d SelectedBox
        {
            get
            {
                // Built anew on each read from firstcorner and the base's SelectedPoint.
                return new Genamo.Extents2d(this.firstcorner, base.SelectedPoint);
            }
        }

    }

    /// <summary>
    /// Collects a distance from two clicks, the default key, or a typed expression converted to
    /// Millimeter.
    /// </summary>
    public class InputDistance : InputPoint
    {
        protected string prompt;
        protected double? defdist;

        public double SelectedDistance;
        private DALVEREX.Genamo.Point2d topt;

        public InputDistance(string prompt, DALVEREX.Genamo.Point2d basepoint, double? defaultdist)
            : base(basepoint, GetPointFlags.SetLastPoint)
        {
            this.prompt = prompt;
            this.defdist = defaultdist;
        }

        public override void OnActivate(bool active)
        {
            if (active)
            {
                SelectedDistance = 0;
                topt = null;

                if (defdist != null)
                    CoreAPI.Echo(this.MakePrompt(prompt, Format.DistToString(CoreAPI.CurrentDrawing, defdist.Value, false, false)));
                else
                    CoreAPI.Echo(this.MakePrompt(prompt, null));
            }

            // The base activation runs after the local reset, for both activation and
            // deactivation.
            base.OnActivate(active);
        }

        public override string GetRunningText(DALVEREX.Genamo.Point2d cursorpos)
        {
            if (this.BasePoint == null)
                return base.GetRunningText(cursorpos);

            return CalcRunningTextAngleDist(this.BasePoint, cursorpos);
        }

        protected override void OnMouseDown(DALVEREX.Genamo.Point2d pos)
        {
            // First click when no base point was given: it becomes the base point and the prompt
            // asks for the second point.
            if (this.BasePoint == null)
            {
                this.BasePoint = new DALVEREX.Genamo.Point2d(pos);
                CoreAPI.Echo(CoreAPI.NotifyString(LTF.SpecifySecondPoint));
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            }
            else
            {
                topt = new DALVEREX.Genamo.Point2d(pos);
                // Second click: the distance is from the base point to the click, and the input
                // ends with OK.
                this.SelectedDistance = this.BasePoint.Distance(topt);
                CoreAPI.EchoLine(Format.DistToString(CoreAPI.CurrentDrawing, SelectedDistance, false, false));
                this.InputResult = InputResult.OK;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            }
        }

        public override void OnKeyDown(System.Windows.Forms.KeyEventArgs ke)
        {
            if (CoreAPI.IsDefaultKey(ke))
            {
                // With no default the distance is 0 and the echoed line is not formatted. Either
                // way the result is Default.
                if (defdist == null)
                {
                    this.SelectedDistance = 0;
                    CoreAPI.EchoLine(ad.ajm.dkb());
                }
                else
                {
                    this.SelectedDistance = defdist.Value;
                    CoreAPI.EchoLine(Format.DistToString(CoreAPI.CurrentDrawing, SelectedDistance, false, false));
                }
                this.InputResult = InputResult.Default;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            }
            else
            {
                base.OnKeyDown(ke);
            }
        }

        protected override void ShowNumericEntryWin(char ch)
        {
            string input = new string(ch, 1);
            bool done = false;
            bool first = false;
            while (!done)
            {
                if (InputStringForm.Show(this.prompt, ad.ajm.dkb(), ref input, first, true, false))
                {
                    double cnt;
                    try
                    {
                        string remaining = input;
                        // Blank input is rejected before solving and goes through the same
                        // error-and-retry path as a bad expression.
                        if (remaining.Trim() == ad.ajm.dkb()) throw new Exception();
                        cnt = ExpressionSolver.Solve(ref remaining);
                        if (remaining.Trim() != ad.ajm.dkb())
                            throw new Exception();
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show(LTF.InvalidValue);
                        first = true;
                        continue;
                    }

                    // The typed value is in the drawing's default linear units and is stored in
                    // Millimeter.
                    this.SelectedDistance = UnitConverter.Convert(cnt, UnitType.DefaultLinearUnits, UnitType.Millimeter);
                    CoreAPI.EchoLine(Format.DistToString(CoreAPI.CurrentDrawing, SelectedDistance, false, false));
                    this.InputResult = InputResult.OK;
                    done = true;
                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                }
                else
                {
                    done = true;
                }
            }
        }
    }

    /// <summary>
    /// Picks one entity by clicking. Candidates under the pick box must pass every Filter handler,
    /// then CycleSelection chooses among them.
    /// </summary>
    public class InputEntity : EventSink
    {
        /// <summary>
        /// An entity is accepted only if every subscribed handler returns true.
        /// </summary>
        public event EntityFilterDelegate Filter;

        public InputEntity()
        {
            // The parameterless constructor always rejects entities on locked layers.
            this.AddLockFilter();
        }


        public InputEntity(bool allow_locked)
        {
            // Passing allow_locked as true skips the locked-layer filter, so locked entities can
            // be picked.
            if(!allow_locked)
            {
                AddLockFilter();
            }
        }

        private void AddLockFilter()
        {
            this.Filter += new EntityFilterDelegate(delegate(Entity e)
            {
                // Entities without a layer pass this filter.
                if (e.Layer != null && e.Layer.Data.Locked)
                    return false;

                return true;
            });
        }

        private bool FilterEntity(Entity e)
        {
            if (this.Filter == null) return true;

            // Each handler is invoked separately because calling a bool multicast delegate
            // directly returns only the last handler's result. Checking stops at the first false.
            Delegate[] list = this.Filter.GetInvocationList();
            foreach (EntityFilterDelegate d in list)
            {
                if (d(e) == false) return false;
            }

            return true;
        }

        DALVEREX.Genamo.LinkListNode<Entity> selectedent;
        Genamo.Point2d pickpoint;

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            DrawHairCross(s, false, true);
        }


        public override void OnActivate(bool active)
        {
            if (active)
            {
                // Activation clears the previous pick. Deactivation redraws the view.
                selectedent = null;
            }
            else
            {
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            }
        }

        private List<Genamo.LinkListNode<Entity>> FilterEntities(List<Genamo.LinkListNode<Entity>> ents)
        {
            // With no Filter, the same list instance is returned unchanged.
            if (this.Filter == null)
                return ents;

            List<Genamo.LinkListNode<Entity>> newlist = new List<Genamo.LinkListNode<Entity>>();
            foreach (Genamo.LinkListNode<Entity> n in ents)
            {
                if (this.FilterEntity(n.Data))
                    newlist.Add(n);
            }

            return newlist;
        }

        protected override void OnMouseDown(Genamo.Point2d pos)
        {
            pickpoint = new Genamo.Point2d(pos);
            List<Genamo.LinkListNode<Entity>> ents;
            // A pick box around the click in world coordinates defines the candidate entities.
            Genamo.Extents2d pickbox = DirectDrawUtil.GetWorldPickBox(CoreAPI.CurrentDrawing, pos);
            InputSelect.FindEntsInBox(true, pickbox, out ents, CoreAPI.CurrentDrawing, null);
            ents = this.FilterEntities(ents);
            if (ents.Count > 0)
            {
                // CycleSelection marks one candidate as Selected. The third argument is false
                // while Control is held.
                CoreUtil.CycleSelection(ents, false, !CoreAPI.IsControlDown());

                foreach (Genamo.LinkListNode<Entity> n in ents)
                {
                    if (n.Data.Selected == true)
                    {
                        // The marked entity becomes the result and its Selected flag is cleared.
                        // The base handler still runs before OK ends the input.
                        n.Data.Selected = false;
                        this.selectedent = n;
                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                        base.OnMouseDown(pos);
                        this.InputResult = DALVEREX.DORROTRA.InputResult.OK;
                        return;
                    }
                }
                // If no candidate ended up marked, the view is redrawn and the input continues. An
                // empty candidate list does nothing at all.
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            }
        }

        public override void OnKeyDown(System.Windows.Forms.KeyEventArgs ke)
        {
            // Escape gives Cancel and the default key gives Default. The base handler receives
            // every key in all cases.
            if (ke.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                this.InputResult = InputResult.Cancel;
            }
            else if (CoreAPI.IsDefaultKey(ke))
            {
                this.InputResult = InputResult.Default;
            }
            base.OnKeyDown(ke);
        }

        public DALVEREX.Genamo.LinkListNode<Entity> SelectedEntity
        {
            get { return this.selectedent; }
            set { this.selectedent = value; }
        }

        public DALVEREX.Genamo.Point2d PickedPoint
        {
            get { return this.pickpoint; }
            set { this.pickpoint = value; }
        }
    }
    /// <summary>
    /// Runs a modeless form as an input step. Hiding the form, or closing it with anything other
    /// than DialogResult Cancel, ends with OK. Closing with Cancel ends with Cancel.
    /// </summary>
    public class InputNonModalDialog : EventSink
    {
        protected System.Windows.Forms.Form frm;

        /// <summary>
        /// Whether OnIdle last saw the cursor over the form and gave it focus.
        /// </summary>
        bool focused;
        /// <summary>
        /// Makes the first OnIdle after activation apply the focus and opacity state whatever
        /// focused holds.
        /// </summary>
        bool first;

        /// <summary>
        /// If true, when moving the mouse out of the dialog, the dialog will
        /// become transparent.
        /// </summary>
        public bool UseTransperancy;
        /// <summary>
        /// If true, pressing the Escape button key closes the dialog.
        /// </summary>
        public bool ObeyEscape = true;

        /// <summary>
        /// Optional callback that draws temporary graphics while the form is open.
        /// </summary>
        public NonModalPaintDelegate paint;

        public InputNonModalDialog(System.Windows.Forms.Form frm)
        {
            this.frm = frm;

            this.frm.TopMost = false;
            // The main form owns the dialog, and TopMost is switched off.
            this.frm.Owner = Program.MainForm;

            // KeyPreview lets the form's KeyDown handler see keys before its child controls do.
            this.frm.KeyPreview = true;

            frm.KeyDown += new System.Windows.Forms.KeyEventHandler(delegate(object sender, System.Windows.Forms.KeyEventArgs args)
                {
                    if (ObeyEscape && args.KeyCode == System.Windows.Forms.Keys.Escape)
                        this.frm.Close();

                    if (args.KeyCode == System.Windows.Forms.Keys.Tab)
                    {
                        // Tab moves forward. Shift alone moves backward; Shift combined with
                        // another modifier still moves forward.
                        this.frm.SelectNextControl(
                            frm.ActiveControl == null ? frm : frm.ActiveControl,
                            System.Windows.Forms.Control.ModifierKeys != System.Windows.Forms.Keys.Shift,
                            true, true, true);
                        // Suppressing the key stops the focused control from also handling Tab.
                        args.SuppressKeyPress = true;
                    }

                    // Return clicks the active control only when it is a Button and the form is
                    // visible.
                    if (args.KeyCode == System.Windows.Forms.Keys.Return && this.frm.Visible == true)
                    {
                        System.Windows.Forms.Button hotbutton = frm.ActiveControl as System.Windows.Forms.Button;
                        if(hotbutton != null)
                        {
                            hotbutton.PerformClick();
                        }
                    }
                }
            );
        }

        public override void OnActivate(bool active)
        {
            if (active == true)
            {
                focused = false;
                first = true;

                // Handlers are attached on each activation. OnIdle runs once before Show so the
                // focus and opacity state is set up front.
                this.frm.FormClosed += new System.Windows.Forms.FormClosedEventHandler(frm_FormClosed);
                this.frm.VisibleChanged += new EventHandler(frm_VisibleChanged);
                this.OnIdle();
                this.frm.Show();
            }
            base.OnActivate(active);
        }

        void frm_VisibleChanged(object sender, EventArgs e)
        {
            // A hidden form counts as finished with OK.
            if(this.frm.Visible == false)
            {
                this.InputResult = InputResult.OK;
            }
        }

        void frm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            if (frm.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                this.InputResult = InputResult.Cancel;
            else
                this.InputResult = InputResult.OK;
        }

        public override void OnKeyDown(System.Windows.Forms.KeyEventArgs ke)
        {
            base.OnKeyDown(ke);

            // Escape also reaches this step through the main window. It closes the form only while
            // the form is visible and ObeyEscape is set.
            if (ObeyEscape && ke.KeyCode == System.Windows.Forms.Keys.Escape && this.frm != null && this.frm.Visible == true)
                this.frm.Close();
        }

        /// <summary>
        /// Clicks in the drawing are ignored while the dialog is open.
        /// </summary>
        protected override void OnMouseDown(Genamo.Point2d pos)
        {
            
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            if (this.paint != null)
                this.paint(s);
            base.OnPaintTempGraphics(s);
        }

        public void FocusDrawingPanel()
        {
            Program.MainForm.FocusViewport();
        }

        public override void OnIdle()
        {
            // A form whose DialogResult is OK or Cancel is closed here, which raises FormClosed
            // and sets InputResult.
            if (this.frm.DialogResult == System.Windows.Forms.DialogResult.OK ||
                this.frm.DialogResult == System.Windows.Forms.DialogResult.Cancel)
            {
                this.frm.Close();
            }

            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(this.frm.Left, this.frm.Top, this.frm.Width, this.frm.Height);

            // The form rectangle and Cursor.Position are both in screen coordinates. While the
            // middle button is held the cursor never counts as over the form.
            bool mouseover = rect.Contains(System.Windows.Forms.Cursor.Position) && !CoreAPI.IsMiddleMouseDown();

            // Entering the form gives it focus and full opacity. For example, on the first run
            // with the cursor outside, the else branch sets opacity 0.5 and focused to false.
            if ((!focused || this.first) && mouseover)
            {
                this.frm.Focus();
                if (this.UseTransperancy)
                    this.frm.Opacity = 1.0;
                focused = true;
            }
            else if ((focused || this.first) && !mouseover)
            {
                if (this.UseTransperancy)
                    this.frm.Opacity = 0.5;
                focused = false;
            }

            this.first = false;
        }
    }
}
