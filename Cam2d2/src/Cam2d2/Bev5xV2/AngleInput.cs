/*
 * Modal dialog for editing one angle. GetAngle builds it around the caller's value, shows it, and
 * on OK copies selectedangle back through its ref argument. The edit control's edit unit is
 * degrees CCW and its value unit is radians CCW, so Value, and therefore ang, is in radians.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    public class AngleInput : System.Windows.Forms.Form, DALVEREX.DORROTRA.IHelpIDOverride
    {
        /// <summary>
        /// Starts as the constructor angle and changes only in the OK click handler.
        /// </summary>
        public double selectedangle;

        public AngleInput(double angle)
        {
            InitializeComponent();

            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);

            Angle.Value = angle;
            selectedangle = angle;
        }

        public string HelpID { get { return "angleinput"; } }

        /// <summary>
        /// On Cancel or close this returns false and leaves ang untouched. The using block disposes
        /// the form once ShowDialog returns.
        /// </summary>
        public static bool GetAngle(ref double ang)
        {
            using (AngleInput f = new AngleInput(ang))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    ang = f.selectedangle;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Enter also reaches this handler through AcceptButton. It runs before ShowDialog returns
        /// OK, so GetAngle reads the edited value.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            selectedangle = Angle.Value;
        }

        private void AngleInput_Shown(object sender, EventArgs e)
        {
            // Selecting the text lets the first keystroke replace the whole value.
            Angle.SelectAll();
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();

            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AngleInput));
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.Angle = new DALVEREX.DORROTRA.UniEdit();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // Angle
            // 
            this.Angle.DecimalPlaces = 2;
            this.Angle.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.Angle.EditValue = 0;
            resources.ApplyResources(this.Angle, "Angle");
            this.Angle.Name = "Angle";
            this.Angle.TextBackColor = System.Drawing.SystemColors.Window;
            this.Angle.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            // 
            // AngleInput
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.Angle);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AngleInput";
            this.Shown += new System.EventHandler(this.AngleInput_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private DALVEREX.DORROTRA.UniEdit Angle;
        private System.ComponentModel.IContainer components;
    }
}
