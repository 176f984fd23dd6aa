/*
 * Shows a modal dialog that turns a feed rate and a radius into an acceleration (feed² / radius /
 * 3600) and hands it back to the caller. Apply creates the form and shows it. The Load handler and
 * the shared Validated handler both call UpdateAcc, which writes the public acc field and the
 * label. When the dialog closes with OK, Apply copies acc out before the form is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    public class CentripitalCalcForm : Form
    {
        /// <summary>
        /// Only UpdateAcc writes this, and Apply reads it after the dialog has closed, so it holds
        /// the result of the last recompute.
        /// </summary>
        public double acc;
        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
        /// </summary>
        private IContainer components = null;
        private UniEdit Radius;
        private UniEdit Feed;
        private Label label1;
        private Button button1;
        private Button button2;
        public CentripitalCalcForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns true only when the dialog closes with OK; on any other result acc stays 0 and
        /// the result is false.
        /// </summary>
        public static bool Apply(out double acc)
        {
            acc = 0;
            using (CentripitalCalcForm f = new CentripitalCalcForm())
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    acc = f.acc;
                    return true;
                }
            }
            return false;
        }

        private void button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Computes the initial value from the designer defaults so the label is filled before the
        /// user edits anything.
        /// </summary>
        private void CentripitalCalcForm_Load(object sender, EventArgs e)
        {
            UpdateAcc();
        }

        /// <summary>
        /// Update Acceleration Label based on current Values
        /// </summary>
        private void UpdateAcc()
        {
            // Feed is mm/min, so squaring it and dividing by 3600 (60²) gives mm²/s². Example:
            // 1800 mm/min with a 3 mm radius gives 1800² / 3 / 3600 = 300 mm/s².
            double feed = this.Feed.Value;
            // feed is mm/min convert to mm/sec
            double fscube = this.Radius.Value;
            // radius in mm
            this.acc = (feed * feed) / fscube / 3600;
            // in mm/sec^2
            this.label1.Text = acc.ToString(Mesg.a3k, CultureInfo.InvariantCulture);
        }
        #region Event Handlers
        /// <summary>
        /// Both edits share this handler, so the result refreshes only after focus leaves an edit.
        /// </summary>
        private void uniEdit1_Validated(object sender, EventArgs e)
        {
            this.UpdateAcc();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both edits start at the values used in the UpdateAcc example (feed 1800, radius 3). Feed
        /// is bounded to 100 through 99000 and shows one decimal place in metric units.
        /// </summary>
        private void InitializeComponent()
        {
            this.Radius = new UniEdit();
            this.Feed = new UniEdit();
            this.label1 = new Label();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            // 
            // Radius
            // 
            this.Radius.DefaultColor = Color.Blue;
            this.Radius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Radius.EditValue = 3;
            this.Radius.Location = new Point(41, 27);
            this.Radius.Name = "Radius";
            this.Radius.TextBackColor = SystemColors.Window;
            this.Radius.TextForeColor = SystemColors.WindowText;
            this.Radius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Radius.Value = 3;
            this.Radius.Validated += new System.EventHandler(this.uniEdit1_Validated);
            // 
            // Feed
            // 
            this.Feed.DecimalPlaces = 1;
            this.Feed.DefaultColor = Color.Blue;
            this.Feed.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Feed.EditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            this.Feed.EditValue = 1800;
            this.Feed.FixedDecimals = true;
            this.Feed.Location = new Point(41, 5);
            this.Feed.MaxValue = 99000D;
            this.Feed.MaxValueEnabled = true;
            this.Feed.MinValue = 100D;
            this.Feed.MinValueEnabled = true;
            this.Feed.Name = "Feed";
            this.Feed.TextBackColor = SystemColors.Window;
            this.Feed.TextForeColor = SystemColors.WindowText;
            this.Feed.USDecimalPlaces = 2;
            this.Feed.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Feed.USEditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            this.Feed.Value = 1800;
            this.Feed.Validated += new System.EventHandler(this.uniEdit1_Validated);
            // 
            // label1
            // 
            this.label1.Location = new Point(138, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(70, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "label1";
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(138, 64);
            this.button1.Name = "button1";
            this.button1.Size = new Size(73, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.Location = new Point(222, 64);
            this.button2.Name = "button2";
            this.button2.Size = new Size(73, 23);
            this.button2.TabIndex = 4;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // CentripitalCalcForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(314, 101);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Feed);
            this.Controls.Add(this.Radius);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CentripitalCalcForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "CentripitalCalcForm";
            this.Load += new System.EventHandler(this.CentripitalCalcForm_Load);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
