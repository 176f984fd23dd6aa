/*
 * Edits a toolpath's optional-loop settings in a modal dialog built in InitializeComponent.
 * ShowOptionalLoops loads the caller's values into the controls and writes them back through its
 * ref parameters only on OK; a false return means they are untouched. The Tilt edit is disabled
 * while TiltByMachine is checked, both at load and on every toggle.
 */
using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// The optional loop settings of a toolpath: minimal loops, the loop tilt (or the machine's
    /// head tilt), the turn angle, the loop type (0 extended cuts, 1 tangent arcs, 2 line-arc-line)
    /// and the smallest loop radius.
    /// </summary>
    public class OptionalLoopsForm : Form
    {
        private CheckBox Minimal;
        private UniEdit Tilt;
        private CheckBox TiltByMachine;
        private UniEdit Angle;
        private ComboBox LoopType;
        private UniEdit MinRadius;
        private Button OkBtn;
        private Button CancelBtn;

        public OptionalLoopsForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this);
        }

        /// <summary>
        /// Shows the settings for tp; they are changed only when the user accepts them.
        /// </summary>
        public static bool ShowOptionalLoops(ref bool minimal, ref double tilt, ref bool tiltbymachine, ref double angle, ref int looptype, ref double minradius, EntityToolPath tp)
        {
            using (OptionalLoopsForm f = new OptionalLoopsForm())
            {
                f.Text = tp.Name;
                f.Minimal.Checked = minimal;
                f.Tilt.Value = tilt;
                f.TiltByMachine.Checked = tiltbymachine;
                // The CheckedChanged handler fires only when Checked actually changes, so this
                // line sets Tilt's state directly, whatever the incoming value.
                f.Tilt.Enabled = !tiltbymachine;
                f.Angle.Value = angle;
                // Clamps looptype to the three items, 0 to 2: -1 becomes 0 and 7 becomes 2, so
                // SelectedIndex is never set out of range.
                f.LoopType.SelectedIndex = Math.Max(0, Math.Min(looptype, f.LoopType.Items.Count - 1));
                f.MinRadius.Value = minradius;
                if (f.ShowDialog() != DialogResult.OK)
                    return false;
                minimal = f.Minimal.Checked;
                tilt = f.Tilt.Value;
                tiltbymachine = f.TiltByMachine.Checked;
                angle = f.Angle.Value;
                looptype = f.LoopType.SelectedIndex;
                minradius = f.MinRadius.Value;
                return true;
            }
        }

        private void TiltByMachine_CheckedChanged(object sender, EventArgs e)
        {
            Tilt.Enabled = !TiltByMachine.Checked;
        }

        private void InitializeComponent()
        {
            this.Minimal = new System.Windows.Forms.CheckBox();
            this.Tilt = new DALVEREX.DORROTRA.UniEdit();
            this.TiltByMachine = new System.Windows.Forms.CheckBox();
            this.Angle = new DALVEREX.DORROTRA.UniEdit();
            this.LoopType = new System.Windows.Forms.ComboBox();
            this.MinRadius = new DALVEREX.DORROTRA.UniEdit();
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Minimal
            // 
            this.Minimal.Location = new System.Drawing.Point(12, 12);
            this.Minimal.Name = "Minimal";
            this.Minimal.Size = new System.Drawing.Size(260, 20);
            this.Minimal.TabIndex = 0;
            this.Minimal.Text = "Minimal loops";
            // 
            // labels
            // 
            label1.Location = new System.Drawing.Point(12, 43);
            label1.Size = new System.Drawing.Size(100, 20);
            label1.Text = "Tilt";
            label2.Location = new System.Drawing.Point(12, 95);
            label2.Size = new System.Drawing.Size(100, 20);
            label2.Text = "Angle";
            label3.Location = new System.Drawing.Point(12, 121);
            label3.Size = new System.Drawing.Size(100, 20);
            label3.Text = "Loop type";
            label4.Location = new System.Drawing.Point(12, 147);
            label4.Size = new System.Drawing.Size(100, 20);
            label4.Text = "Min. radius";
            // 
            // Tilt
            // 
            this.Tilt.DecimalPlaces = 2;
            this.Tilt.Location = new System.Drawing.Point(120, 40);
            this.Tilt.Name = "Tilt";
            this.Tilt.Size = new System.Drawing.Size(150, 20);
            this.Tilt.TabIndex = 1;
            // 
            // TiltByMachine
            // 
            this.TiltByMachine.Location = new System.Drawing.Point(120, 66);
            this.TiltByMachine.Name = "TiltByMachine";
            this.TiltByMachine.Size = new System.Drawing.Size(150, 20);
            this.TiltByMachine.TabIndex = 2;
            this.TiltByMachine.Text = "By machine";
            this.TiltByMachine.CheckedChanged += new System.EventHandler(this.TiltByMachine_CheckedChanged);
            // 
            // Angle
            // 
            this.Angle.DecimalPlaces = 2;
            this.Angle.Location = new System.Drawing.Point(120, 92);
            this.Angle.Name = "Angle";
            this.Angle.Size = new System.Drawing.Size(150, 20);
            this.Angle.TabIndex = 3;
            // 
            // LoopType
            // 
            this.LoopType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LoopType.Items.AddRange(new object[] { "Extended", "Arc", "Line-arc-line" });
            this.LoopType.Location = new System.Drawing.Point(120, 118);
            this.LoopType.Name = "LoopType";
            this.LoopType.Size = new System.Drawing.Size(150, 21);
            this.LoopType.TabIndex = 4;
            // 
            // MinRadius
            // 
            this.MinRadius.DecimalPlaces = 2;
            this.MinRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.MinRadius.Location = new System.Drawing.Point(120, 144);
            this.MinRadius.Name = "MinRadius";
            this.MinRadius.Size = new System.Drawing.Size(150, 20);
            this.MinRadius.TabIndex = 5;
            // 
            // OkBtn
            // 
            this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkBtn.Location = new System.Drawing.Point(116, 180);
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.Size = new System.Drawing.Size(75, 24);
            this.OkBtn.TabIndex = 6;
            this.OkBtn.Text = "OK";
            this.OkBtn.UseVisualStyleBackColor = true;
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(197, 180);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 24);
            this.CancelBtn.TabIndex = 7;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            // 
            // OptionalLoopsForm
            // 
            this.AcceptButton = this.OkBtn;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(284, 216);
            this.Controls.Add(this.Minimal);
            this.Controls.Add(label1);
            this.Controls.Add(this.Tilt);
            this.Controls.Add(this.TiltByMachine);
            this.Controls.Add(label2);
            this.Controls.Add(this.Angle);
            this.Controls.Add(label3);
            this.Controls.Add(this.LoopType);
            this.Controls.Add(label4);
            this.Controls.Add(this.MinRadius);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.CancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionalLoopsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
