/*
 * Collects one point from typed text in a modal dialog. EnterPoint builds the form with the
 * keystroke that opened it, seeds LastPoint and LastAngle, shows the dialog, and on OK copies
 * ResPoint and ResRelative out to the caller. Every edit of PointEdit is filtered by the key
 * handlers and reparsed to enable or disable the angle controls. OK parses the text as one or two
 * expressions, converts them from the default units, and builds either a cartesian or a polar
 * result. The relative-point choice is kept in user config between openings.
 */
using System;
using System.Windows.Forms;
using DALVEREX.Genamo;
using System.Drawing;
using System.Globalization;
using System.Xml.Serialization;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Modal dialog that returns either an absolute point, a point relative to the drawing's last
    /// point, or a polar offset given as distance plus angle.
    /// </summary>
    internal class EnterPointForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Matched in PointEdit_KeyDown to flip the relative-point box; its text is also put at the
        /// front of that box's label in Load.
        /// </summary>
        ShortCutEx toggle = new ShortCutEx(ShortKeys.EnterPointToggleRelative);
        /// <summary>
        /// Set by EnterPoint; added to the typed angle when the relative-angle box is checked.
        /// </summary>
        private double LastAngle;
        /// <summary>
        /// Base for relative and polar results; EnterPoint fills it with a copy of the drawing's
        /// last point before the dialog is shown.
        /// </summary>
        Point2d LastPoint;
        /// <summary>
        /// Defaults used only until the constructor reads the stored flags; Load then copies them
        /// into the check boxes.
        /// </summary>
        private bool relpoint = true;
        private bool relang=false;
        /// <summary>
        /// Filled by an 'as' cast in EnterPoint, so it is null when the caller is not an
        /// InputPoint; it is used only for the cursor-angle shortcut in OkBtn_Click.
        /// </summary>
        InputPoint parent;
        /// <summary>
        /// Results read by EnterPoint after OK; ResRelative stays null for absolute input.
        /// </summary>
        Point2d ResPoint;
        Vector2d ResRelative;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button OkBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.TextBox PointEdit;
        private System.Windows.Forms.CheckBox RelativePointCheck;
        private System.Windows.Forms.CheckBox RelativeAngleCheck;
        private System.Windows.Forms.Button deg135;
        private System.Windows.Forms.Button deg90;
        private System.Windows.Forms.Button deg45;
        private System.Windows.Forms.Button deg180;
        private System.Windows.Forms.Button deg0;
        private System.Windows.Forms.Button deg315;
        private System.Windows.Forms.Button deg270;
        private System.Windows.Forms.Button deg225;
        private System.Windows.Forms.TextBox AngleEdit;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// Only the relative-point flag is ever written back on close; the relative-angle flag is
        /// read here but never saved.
        /// </summary>
        private EnterPointForm(char firstchar)
        {
            using (UserConfig config = new UserConfig(ad.ajm.mcz(), false, false))
            {
                relpoint = config.Bool(ad.ajm.mda(), true);
                relang = config.Bool(ad.ajm.mdb(), false);
            }
            // Must run before PointEdit is touched below, because the controls are created there.
            InitializeComponent();
            Translator.TranslateForm(this, true);
            // The keystroke that opened the dialog becomes the first character of the edit, and
            // the caret is placed after it so typing continues naturally.
            PointEdit.Text = new string(firstchar, 1);
            PointEdit.Select(1, 0);
        }

        private void CancelBtn_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes the modal dialog, so ShowDialog returns Cancel and
            // EnterPoint reports no point.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Exactly one of pt or rad is set by ParsePoint: a comma-separated pair fills pt, a single
        /// value fills rad.
        /// </summary>
        private void OkBtn_Click(object sender, System.EventArgs e)
        {
            // Null means the value was not given; the branches below use this to choose between
            // pair and polar input.
            double? rad = null;
            Point2d pt = null;
            double? angle = null;

            // pars point
            if (!ParsePoint(ref pt, ref rad))
            {
                // The dialog stays open and focus goes back to the point field so the text can be
                // corrected.
                MessageBox.Show(LTF.InvalidValue);
                PointEdit.Focus();
                return;
            }

            // pars angle
            if (AngleEdit.Enabled)
            {
                // An angle field equal to this value takes the angle from the last point toward
                // the anchor-adjusted cursor position.
                if (AngleEdit.Text == ad.ajm.dkb())
                {
                    // The cursor is passed by ref so ComputeAnchorPoint can move it before the
                    // angle is measured.
                    Point2d cursor = CoreAPI.CursorWorldPosition;
                    parent.ComputeAnchorPoint(ref cursor, LastPoint);
                    angle = LastPoint.Angle(cursor);
                }
                else if (!ParseAngle(ref angle))
                {
                    MessageBox.Show(LTF.InvalidValue);
                    AngleEdit.Focus();
                    return;
                }
            }

            // A pair of coordinates wins over polar input; the angle field is ignored even if it
            // was filled.
            if (!ReferenceEquals(pt, null))
            {
                if (RelativePointCheck.Checked)
                {
                    // Relative input is stored as an offset, e.g. last point (10,5) plus typed
                    // "3,4" gives (13,9) with offset (3,4).
                    ResRelative = new Vector2d(pt.x, pt.y);
                    ResPoint = LastPoint + ResRelative;
                }
                else
                {
                    // A null offset tells the caller the point was typed as absolute.
                    ResRelative = null;
                    ResPoint = pt;
                }
            }
            else if (rad.HasValue)
            {
                // A lone distance needs an angle; without one the dialog stays open.
                if (!angle.HasValue)
                {
                    MessageBox.Show(ad.ajm.mdc());
                    return;
                }
                // we have a radius and an angle
                // polar coordinates
                double ang = angle.Value;
                // With the box checked, a typed 0 continues in the direction of LastAngle.
                if (RelativeAngleCheck.Checked)
                    ang += LastAngle;

                // Polar result is measured from the last point, so distance 10 at 90 degrees from
                // (0,0) gives (0,10).
                ResPoint = LastPoint.Polar(ang, rad.Value);
                // Built from the same angle and distance, so it equals the step from LastPoint to
                // ResPoint.
                ResRelative = Vector2d.CreateFromAngleAndLength(ang, rad.Value);
            }
            else
            {
                MessageBox.Show(ad.ajm.mdd());
                return;
            }

            // Setting OK closes the dialog; EnterPoint then reads ResPoint and ResRelative.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Button labels are generated in the drawing's angular units at 45 degree steps, 0 through
        /// 315, so they match what the user types.
        /// </summary>
        private void EnterPointForm_Load(object sender, System.EventArgs e)
        {
            Drawing drw = CoreAPI.CurrentDrawing;
            double a = 0;
            deg0.Text = Format.AngleToString(drw, a, 2, false, false, drw.Variables.AngularUnits);
            // Math.PI / 4 is 45 degrees in radians, so eight steps cover 0 through 315.
            a += Math.PI / 4;
            deg45.Text = Format.AngleToString(drw, a, 2, false, false, drw.Variables.AngularUnits);
            a += Math.PI / 4;
            deg90.Text = Format.AngleToString(drw, a, 2, false, false, drw.Variables.AngularUnits);
            a += Math.PI / 4;
            deg135.Text = Format.AngleToString(drw, a, 2, false, false, drw.Variables.AngularUnits);
            a += Math.PI / 4;
            deg180.Text = Format.AngleToString(drw, a, 2, false, false, drw.Variables.AngularUnits);
            a += Math.PI / 4;
            deg225.Text = Format.AngleToString(drw, a, 2, false, false, drw.Variables.AngularUnits);
            a += Math.PI / 4;
            deg270.Text = Format.AngleToString(drw, a, 2, false, false, drw.Variables.AngularUnits);
            a += Math.PI / 4;
            deg315.Text = Format.AngleToString(drw, a, 2, false, false, drw.Variables.AngularUnits);

            // The label shows the shortcut text, a separator and the translated word.
            RelativePointCheck.Text = ShortKeys.EnterPointToggleRelative + ad.ajm.dvy() + LTF.Relative;
            RelativePointCheck.Checked = relpoint;
            RelativeAngleCheck.Checked = relang;
        }

        /// <summary>
        /// Control characters such as backspace are always allowed so editing keys keep working.
        /// </summary>
        bool IsValidKey(char c, bool allow_comma)
        {
            if (c < ' ')
                return true;

            // Base set of allowed characters; the comma is added only for the point field, so the
            // angle field takes a single value.
            string allowed_keys = ad.ajm.mde();

            if (allow_comma)
                allowed_keys += ad.ajm.dty();

            return allowed_keys.IndexOf(c) >= 0;
        }

        /// <summary>
        /// Returns false when the parser consumed nothing, detected by the remaining string being
        /// as long as the input.
        /// </summary>
        private bool ParseNumber(ref string str, out double val)
        {
            // On success str is shortened to the text the parser did not consume, so the caller
            // can continue from there.
            string newstr;
            double result = Format.ParseReal(str, out newstr);

            if (newstr.Length == str.Length)
            {
                val = 0.0;
                return false;
            }
            else
            {
                str = newstr;
                val = result;
                return true;
            }
        }
        /// <summary>
        /// Solve consumes the leading expression and leaves the rest in str; an empty rest means
        /// one value, a leading comma means a second value follows.
        /// </summary>
        private bool ParsePoint(ref Point2d pt, ref double? rad)
        {
            string str = PointEdit.Text;
            double val;
            try
            {
                // Any exception from the solver counts as invalid input and not as a crash.
                val = ExpressionSolver.Solve(ref str);
            }
            catch 
            {
                return false;
            }

            // Typed values are in the default linear units and are stored in millimetres.
            if (str.Length == 0)
            {
                rad = UnitConverter.Convert(val, UnitType.DefaultLinearUnits, UnitType.Millimeter);
                return true;
            }

            if (str[0] == ',')
            {
                // The comma is dropped so the second expression starts at its first digit or sign.
                str = str.Remove(0, 1);
                double second;
                try
                {
                    second = ExpressionSolver.Solve(ref str);
                }
                catch
                {
                    return false;
                }

                // Both coordinates go through the same conversion to millimetres, so pair and
                // single-distance input use one unit.
                pt = new Point2d(
                    UnitConverter.Convert(val, UnitType.DefaultLinearUnits, UnitType.Millimeter),
                    UnitConverter.Convert(second, UnitType.DefaultLinearUnits, UnitType.Millimeter));
                return true;
            }

            // Any other trailing text makes the input invalid.
            return false;
        }
        /// <summary>
        /// On a solver exception ang is left as it was, which is null when called from OkBtn_Click.
        /// </summary>
        private bool ParseAngle(ref double? ang)
        {
            double res;
            string str = AngleEdit.Text;
            try
            {
                res = ExpressionSolver.Solve(ref str);
            }
            catch
            {
                return false;
            }
            // Angles are typed in the default angular units and converted to counter-clockwise
            // radians.
            ang = UnitConverter.Convert(res, UnitType.DefaultAngularUnits, UnitType.RadiansCCW);
            return true;
        }

        /// <summary>
        /// The angle field and quick-angle buttons are enabled only while the text parses as a
        /// single distance.
        /// </summary>
        private void PointEdit_TextChanged(object sender, System.EventArgs e)
        {
            // Runs on every edit. For example "25" enables the angle controls, while "3,4" or text
            // that does not parse disables them.
            Point2d pt = null;
            double? rad = null;
            bool angle_state = false;
            if (ParsePoint(ref pt, ref rad))
                angle_state = rad.HasValue;

            AngleEdit.Enabled = angle_state;
            deg0.Enabled = angle_state;
            deg45.Enabled = angle_state;
            deg90.Enabled = angle_state;
            deg135.Enabled = angle_state;
            deg180.Enabled = angle_state;
            deg225.Enabled = angle_state;
            deg270.Enabled = angle_state;
            deg315.Enabled = angle_state;
        }

        private void PointEdit_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Flips relative mode without leaving the edit box, and marks the key as handled.
            if (toggle.MatchesKeyEvent(e))
            {
                RelativePointCheck.Checked = !RelativePointCheck.Checked;
                e.Handled = true;
                return;
            }
        }

        private void PointEdit_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Space confirms like Enter and is then filtered out, since it is not an allowed key.
            if (e.KeyChar == ' ')
            {
                // Marking the space as handled keeps it out of the text; OkBtn_Click may close the
                // dialog before the key check below runs.
                e.Handled = true;
                OkBtn_Click(sender, null);
            }

            // The comma is allowed here so the point field can hold an x,y pair.
            if (!IsValidKey(e.KeyChar, true))
            {
                e.Handled = true;
                return;
            }
        }

        private void AngleEdit_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Same space-to-confirm behaviour as the point field.
            if (e.KeyChar == ' ')
            {
                e.Handled = true;
                OkBtn_Click(sender, null);
            }

            // No comma is allowed, since the angle field takes one value.
            if (!IsValidKey(e.KeyChar, false))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Shared handler for all eight angle buttons; each button's Tag holds its angle as an
        /// integer in degrees.
        /// </summary>
        private void deg315_Click(object sender, System.EventArgs e)
        {
            Control ctl = sender as Control;
            if (ctl != null)
            {
                string str = ctl.Tag as string;
                if (str != null)
                {
                    // The degree value is converted to the drawing's angular units, so the text
                    // matches the button label made in Load.
                    double ang = UnitConverter.Convert(
                        int.Parse(str), 
                        UnitType.DegreesCCW, 
                        CoreAPI.CurrentDrawing.Variables.AngularUnits);
                    // Written with invariant culture so the expression solver reads the decimal
                    // point consistently.
                    AngleEdit.Text = ang.ToString(CultureInfo.InvariantCulture);
                    // A button click confirms at once, as if OK had been pressed with this angle
                    // typed.
                    OkBtn_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Returns true with the point and its offset (the offset is null for absolute input), or
        /// false with both set to null when the dialog is cancelled.
        /// </summary>
        public static bool EnterPoint(EventSink parent, char firstchar, double lastangle, out Point2d point, out Vector2d relativity)
        {
            // The using block disposes the form after ShowDialog returns, after the results have
            // been read.
            using (EnterPointForm f = new EnterPointForm(firstchar))
            {
                // A copy of the drawing's last point is taken, so the dialog cannot change the
                // stored value.
                f.LastPoint = new Point2d(CoreAPI.CurrentDrawing.Variables.LastPoint);
                f.LastAngle = lastangle;
                f.parent = parent as InputPoint;

                // ShowDialog blocks until a handler sets DialogResult, which the OK paths do only
                // after a successful parse.
                if (f.ShowDialog() == DialogResult.OK)
                {
                    point = f.ResPoint;
                    relativity = f.ResRelative;
                    return true;
                }
                else
                {
                    point = null;
                    relativity = null;
                    return false;
                }
            }
        }

        private void EnterPointForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            using (UserConfig config = new UserConfig(ad.ajm.mcz(), false, false))
            {
                // Saved whenever the form closes, whether by OK or cancel, so the relative-point
                // choice persists either way.
                config[ad.ajm.mda()] = RelativePointCheck.Checked;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container exists only when the designer adds components to it, hence
            // the null check.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes and positions come from the resource file by each control's name. All eight angle
        /// buttons share deg315_Click, and each button's Tag selects its angle. AcceptButton makes
        /// Enter run OkBtn_Click, and CancelButton makes Escape cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnterPointForm));
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.PointEdit = new System.Windows.Forms.TextBox();
            this.RelativePointCheck = new System.Windows.Forms.CheckBox();
            this.RelativeAngleCheck = new System.Windows.Forms.CheckBox();
            this.deg135 = new System.Windows.Forms.Button();
            this.deg90 = new System.Windows.Forms.Button();
            this.deg45 = new System.Windows.Forms.Button();
            this.deg180 = new System.Windows.Forms.Button();
            this.deg0 = new System.Windows.Forms.Button();
            this.deg315 = new System.Windows.Forms.Button();
            this.deg270 = new System.Windows.Forms.Button();
            this.deg225 = new System.Windows.Forms.Button();
            this.AngleEdit = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // OkBtn
            // 
            resources.ApplyResources(this.OkBtn, ad.ajm.dkp());
            this.OkBtn.Name = ad.ajm.dkp();
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
            // 
            // CancelBtn
            // 
            resources.ApplyResources(this.CancelBtn, ad.ajm.dkq());
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Name = ad.ajm.dkq();
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // PointEdit
            // 
            resources.ApplyResources(this.PointEdit, ad.ajm.mdf());
            this.PointEdit.Name = ad.ajm.mdf();
            this.PointEdit.TextChanged += new System.EventHandler(this.PointEdit_TextChanged);
            this.PointEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PointEdit_KeyDown);
            this.PointEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.PointEdit_KeyPress);
            // 
            // RelativePointCheck
            // 
            resources.ApplyResources(this.RelativePointCheck, ad.ajm.mdg());
            this.RelativePointCheck.Name = ad.ajm.mdg();
            this.RelativePointCheck.TabStop = false;
            this.RelativePointCheck.UseVisualStyleBackColor = true;
            // 
            // RelativeAngleCheck
            // 
            resources.ApplyResources(this.RelativeAngleCheck, ad.ajm.mdh());
            this.RelativeAngleCheck.Name = ad.ajm.mdh();
            this.RelativeAngleCheck.TabStop = false;
            this.RelativeAngleCheck.UseVisualStyleBackColor = true;
            // 
            // deg135
            // 
            resources.ApplyResources(this.deg135, ad.ajm.mdi());
            this.deg135.Name = ad.ajm.mdi();
            this.deg135.TabStop = false;
            this.deg135.Tag = ad.ajm.mdj();
            this.deg135.UseVisualStyleBackColor = true;
            this.deg135.Click += new System.EventHandler(this.deg315_Click);
            // 
            // deg90
            // 
            resources.ApplyResources(this.deg90, ad.ajm.mdk());
            this.deg90.Name = ad.ajm.mdk();
            this.deg90.TabStop = false;
            this.deg90.Tag = ad.ajm.fwo();
            this.deg90.UseVisualStyleBackColor = true;
            this.deg90.Click += new System.EventHandler(this.deg315_Click);
            // 
            // deg45
            // 
            resources.ApplyResources(this.deg45, ad.ajm.mdl());
            this.deg45.Name = ad.ajm.mdl();
            this.deg45.TabStop = false;
            this.deg45.Tag = ad.ajm.jui();
            this.deg45.UseVisualStyleBackColor = true;
            this.deg45.Click += new System.EventHandler(this.deg315_Click);
            // 
            // deg180
            // 
            resources.ApplyResources(this.deg180, ad.ajm.mdm());
            this.deg180.Name = ad.ajm.mdm();
            this.deg180.TabStop = false;
            this.deg180.Tag = ad.ajm.fwp();
            this.deg180.UseVisualStyleBackColor = true;
            this.deg180.Click += new System.EventHandler(this.deg315_Click);
            // 
            // deg0
            // 
            resources.ApplyResources(this.deg0, ad.ajm.mdn());
            this.deg0.Name = ad.ajm.mdn();
            this.deg0.TabStop = false;
            this.deg0.Tag = ad.ajm.dmw();
            this.deg0.UseVisualStyleBackColor = true;
            this.deg0.Click += new System.EventHandler(this.deg315_Click);
            // 
            // deg315
            // 
            resources.ApplyResources(this.deg315, ad.ajm.mdo());
            this.deg315.Name = ad.ajm.mdo();
            this.deg315.TabStop = false;
            this.deg315.Tag = ad.ajm.mdp();
            this.deg315.UseVisualStyleBackColor = true;
            this.deg315.Click += new System.EventHandler(this.deg315_Click);
            // 
            // deg270
            // 
            resources.ApplyResources(this.deg270, ad.ajm.mdq());
            this.deg270.Name = ad.ajm.mdq();
            this.deg270.TabStop = false;
            this.deg270.Tag = ad.ajm.fwq();
            this.deg270.UseVisualStyleBackColor = true;
            this.deg270.Click += new System.EventHandler(this.deg315_Click);
            // 
            // deg225
            // 
            resources.ApplyResources(this.deg225, ad.ajm.mdr());
            this.deg225.Name = ad.ajm.mdr();
            this.deg225.TabStop = false;
            this.deg225.Tag = ad.ajm.mds();
            this.deg225.UseVisualStyleBackColor = true;
            this.deg225.Click += new System.EventHandler(this.deg315_Click);
            // 
            // AngleEdit
            // 
            resources.ApplyResources(this.AngleEdit, ad.ajm.mdt());
            this.AngleEdit.Name = ad.ajm.mdt();
            this.AngleEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.AngleEdit_KeyPress);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, ad.ajm.dlb());
            this.label1.Name = ad.ajm.dlb();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Glyphs.compass;
            resources.ApplyResources(this.pictureBox1, ad.ajm.dkz());
            this.pictureBox1.Name = ad.ajm.dkz();
            this.pictureBox1.TabStop = false;
            // 
            // EnterPointForm
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources(this, ad.ajm.dlf());
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.AngleEdit);
            this.Controls.Add(this.deg315);
            this.Controls.Add(this.deg270);
            this.Controls.Add(this.deg225);
            this.Controls.Add(this.deg0);
            this.Controls.Add(this.deg180);
            this.Controls.Add(this.deg45);
            this.Controls.Add(this.deg90);
            this.Controls.Add(this.deg135);
            this.Controls.Add(this.RelativeAngleCheck);
            this.Controls.Add(this.RelativePointCheck);
            this.Controls.Add(this.PointEdit);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ad.ajm.mdu();
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EnterPointForm_FormClosed);
            this.Load += new System.EventHandler(this.EnterPointForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
