/*
 * A modal dialog for editing a TubeFeatureWrap's name, quality, position, angle and normal-cutting
 * flag. The constructor keeps the feature, the Shown handler copies its fields into the controls,
 * and the OK handler copies them back into it. Enter also goes through OK because button1 is the
 * AcceptButton. Escape and button2 close the dialog with Cancel without touching the feature.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.Tube
{
	/// <summary>
	/// Summary description for WrapForm.
	/// </summary>
	public class WrapForm : System.Windows.Forms.Form
	{

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox Username;
		private DALVEREX.DORROTRA.UniEdit Angle;
		private DALVEREX.DORROTRA.UniEdit Pos;
		private System.Windows.Forms.Label label2;
		private Cam2d2.QualityCombo qualityCombo1;
		private System.Windows.Forms.CheckBox Normal;
        TubeFeatureWrap f;
        /// <summary>
        /// Edits the given feature in place.
        /// </summary>
        public WrapForm(TubeFeatureWrap hole)
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the controls it translates already exist.
            Translator.TranslateForm(this, true);

            // Both the Shown handler and the OK handler use this same feature.
            f = hole;
        }
        /// <summary>
        /// Controls are filled from the feature each time the form is shown, not in the
        /// constructor.
        /// </summary>
        private void WrapForm_Shown(object sender, System.EventArgs e)
        {
            Username.Text = f.Username;
            qualityCombo1.SelectedQuality = f.Quality;

            Pos.Value = f.Pos;
            Angle.Value = f.Angle;
            Normal.Checked = f.NormalCutting;
            
            // Focusing the name and selecting it all lets typing replace the old name at once.
            Username.Focus();
            Username.SelectAll();
        }

        /// <summary>
        /// Only the OK button writes back. Cancel leaves the feature unchanged.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            // This handler runs before ShowDialog returns OK, so the caller sees the new values as
            // soon as the dialog closes.
            f.Username = Username.Text;
            f.Quality = qualityCombo1.SelectedQuality;
            f.Pos = Pos.Value;
            // Angle.Value is in radians CCW while the control edits degrees from 0 to 360.
            f.Angle = Angle.Value;
            f.NormalCutting = Normal.Checked;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WrapForm));
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.Username = new System.Windows.Forms.TextBox();
			this.Angle = new DALVEREX.DORROTRA.UniEdit();
			this.Pos = new DALVEREX.DORROTRA.UniEdit();
			this.label2 = new System.Windows.Forms.Label();
			this.qualityCombo1 = new Cam2d2.QualityCombo();
			this.Normal = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
            resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// Username
			// 
            resources.ApplyResources(this.Username, "Username");
			this.Username.Name = "Username";
			// 
			// Angle
			// 
			this.Angle.DecimalPlaces = 2;
			this.Angle.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.Angle.EditValue = 0;
            resources.ApplyResources(this.Angle, "Angle");
			this.Angle.MaxValue = 360;
			this.Angle.MinValue = 0;
			this.Angle.Name = "Angle";
			this.Angle.TextBackColor = System.Drawing.SystemColors.Window;
			this.Angle.USDecimalPlaces = 2;
			this.Angle.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
			// 
			// Pos
			// 
			this.Pos.DecimalPlaces = 2;
			this.Pos.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Pos.EditValue = 0;
            resources.ApplyResources(this.Pos, "Pos");
			this.Pos.MaxValue = 0;
			this.Pos.MinValue = 0;
			this.Pos.Name = "Pos";
			this.Pos.TextBackColor = System.Drawing.SystemColors.Window;
			this.Pos.USDecimalPlaces = 3;
			this.Pos.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			// 
			// label2
			// 
            resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// qualityCombo1
			// 
            resources.ApplyResources(this.qualityCombo1, "qualityCombo1");
			this.qualityCombo1.Name = "qualityCombo1";
			this.qualityCombo1.SelectedQuality = Cam2d2.Quality.Medium;
			// 
			// Normal
			// 
            resources.ApplyResources(this.Normal, "Normal");
			this.Normal.Name = "Normal";
			this.Normal.UseVisualStyleBackColor = true;
			// 
			// WrapForm
			// 
			this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.Controls.Add(this.Normal);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.qualityCombo1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.Username);
			this.Controls.Add(this.Angle);
			this.Controls.Add(this.Pos);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "اسم";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Shown += new System.EventHandler(this.WrapForm_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
