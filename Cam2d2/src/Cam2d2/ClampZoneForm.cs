/*
 * Dialog that edits the clamp settings of the current machine. On load it fetches the machine
 * through CamAPI.GetMatMacOrDefault and copies the use-clamps flag and the four margins into the
 * controls. Only the OK handler writes them back to that same Machine2 and saves it, so Cancel
 * leaves the machine untouched. Apply shows the dialog modally and returns true only when it
 * closes with OK.
 */
using DALVEREX.Genamo;
using System;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DALVEREX.DORROTRA.Nest2;

namespace Cam2d2
{
	public class ClampZoneForm : System.Windows.Forms.Form
	{
		private Machine2 mac;
		private System.ComponentModel.IContainer components;
		private DALVEREX.DORROTRA.UniEdit ClampTop;
		private System.Windows.Forms.Label label103;
		private DALVEREX.DORROTRA.UniEdit ClampBottom;
		private System.Windows.Forms.Label label102;
		private DALVEREX.DORROTRA.UniEdit ClampRight;
		private System.Windows.Forms.Label label101;
		private DALVEREX.DORROTRA.UniEdit ClampLeft;
		private System.Windows.Forms.Label label100;
		private DALVEREX.DORROTRA.Nest2.CheckGroupBox UseClamps;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;

		public ClampZoneForm()
		{
			this.InitializeComponent();
			// Runs after InitializeComponent because the controls must exist before they can be
			// translated.
			Translator.TranslateForm(this, true);
		}

		public static bool Apply()
		{
			// The using block disposes the form once ShowDialog returns, whatever the result.
			using (ClampZoneForm dlg = new ClampZoneForm())
				if (DialogResult.OK == dlg.ShowDialog())
					return true;
			return false;
		}

		private void ClampZoneForm_Load(object sender, EventArgs e)
		{
			// load the values
			Material2 tempmat;
			// Only the machine is kept, and mac is set here alone, so the OK handler depends on
			// Load having run first.
			CamAPI.GetMatMacOrDefault(out tempmat, out mac);
			UseClamps.Checked = mac.UseClamps;
			ClampLeft.Value = mac.ClampLeft;
			ClampRight.Value = mac.ClampRight;
			ClampBottom.Value = mac.ClampBottom;
			ClampTop.Value = mac.ClampTop;
		}


		/// <summary>
		/// button1 carries DialogResult.OK, so the form closes after this handler finishes writing
		/// the values.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			// save the values
			mac.UseClamps = UseClamps.Checked;
			mac.ClampLeft = ClampLeft.Value;
			mac.ClampRight = ClampRight.Value;
			mac.ClampBottom = ClampBottom.Value;
			mac.ClampTop = ClampTop.Value;
			// Setting the fields alone changes only the in-memory object.
			mac.Save();		// you have to explicitly save for the changes to take hold
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.ClampTop = new DALVEREX.DORROTRA.UniEdit();
			this.label103 = new System.Windows.Forms.Label();
			this.ClampBottom = new DALVEREX.DORROTRA.UniEdit();
			this.label102 = new System.Windows.Forms.Label();
			this.ClampRight = new DALVEREX.DORROTRA.UniEdit();
			this.label101 = new System.Windows.Forms.Label();
			this.ClampLeft = new DALVEREX.DORROTRA.UniEdit();
			this.label100 = new System.Windows.Forms.Label();
			this.UseClamps = new DALVEREX.DORROTRA.Nest2.CheckGroupBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.UseClamps.SuspendLayout();
			this.SuspendLayout();
			// 
			// ClampTop
			// 
			this.ClampTop.DefaultColor = System.Drawing.Color.Blue;
			this.ClampTop.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.ClampTop.EditValue = 0;
			this.ClampTop.FixedDecimals = true;
			this.ClampTop.Location = new System.Drawing.Point(122, 101);
			this.ClampTop.Margin = new System.Windows.Forms.Padding(4);
			this.ClampTop.MaxValue = 500;
			this.ClampTop.MinValue = 0;
			this.ClampTop.MinValueEnabled = true;
			this.ClampTop.Name = "ClampTop";
			this.ClampTop.Size = new System.Drawing.Size(124, 24);
			this.ClampTop.SuffixMode = true;
			this.ClampTop.TabIndex = 19;
			this.ClampTop.TextBackColor = System.Drawing.SystemColors.Window;
			this.ClampTop.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			// 
			// label103
			// 
			this.label103.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label103.Location = new System.Drawing.Point(15, 101);
			this.label103.Name = "label103";
			this.label103.Size = new System.Drawing.Size(100, 20);
			this.label103.TabIndex = 20;
			this.label103.Text = "Top";
			this.label103.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ClampBottom
			// 
			this.ClampBottom.DefaultColor = System.Drawing.Color.Blue;
			this.ClampBottom.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.ClampBottom.EditValue = 0;
			this.ClampBottom.FixedDecimals = true;
			this.ClampBottom.Location = new System.Drawing.Point(122, 76);
			this.ClampBottom.Margin = new System.Windows.Forms.Padding(4);
			this.ClampBottom.MaxValue = 500;
			this.ClampBottom.MinValue = 0;
			this.ClampBottom.MinValueEnabled = true;
			this.ClampBottom.Name = "ClampBottom";
			this.ClampBottom.Size = new System.Drawing.Size(124, 24);
			this.ClampBottom.SuffixMode = true;
			this.ClampBottom.TabIndex = 17;
			this.ClampBottom.TextBackColor = System.Drawing.SystemColors.Window;
			this.ClampBottom.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			// 
			// label102
			// 
			this.label102.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label102.Location = new System.Drawing.Point(15, 76);
			this.label102.Name = "label102";
			this.label102.Size = new System.Drawing.Size(100, 20);
			this.label102.TabIndex = 18;
			this.label102.Text = "Bottom";
			this.label102.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ClampRight
			// 
			this.ClampRight.DefaultColor = System.Drawing.Color.Blue;
			this.ClampRight.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.ClampRight.EditValue = 0;
			this.ClampRight.FixedDecimals = true;
			this.ClampRight.Location = new System.Drawing.Point(122, 50);
			this.ClampRight.Margin = new System.Windows.Forms.Padding(4);
			this.ClampRight.MaxValue = 500;
			this.ClampRight.MinValue = 0;
			this.ClampRight.MinValueEnabled = true;
			this.ClampRight.Name = "ClampRight";
			this.ClampRight.Size = new System.Drawing.Size(124, 24);
			this.ClampRight.SuffixMode = true;
			this.ClampRight.TabIndex = 15;
			this.ClampRight.TextBackColor = System.Drawing.SystemColors.Window;
			this.ClampRight.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			// 
			// label101
			// 
			this.label101.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label101.Location = new System.Drawing.Point(15, 50);
			this.label101.Name = "label101";
			this.label101.Size = new System.Drawing.Size(100, 20);
			this.label101.TabIndex = 16;
			this.label101.Text = "Right";
			this.label101.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ClampLeft
			// 
			this.ClampLeft.DefaultColor = System.Drawing.Color.Blue;
			this.ClampLeft.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.ClampLeft.EditValue = 0;
			this.ClampLeft.FixedDecimals = true;
			this.ClampLeft.Location = new System.Drawing.Point(122, 25);
			this.ClampLeft.Margin = new System.Windows.Forms.Padding(4);
			this.ClampLeft.MaxValue = 500;
			this.ClampLeft.MinValue = 0;
			this.ClampLeft.MinValueEnabled = true;
			this.ClampLeft.Name = "ClampLeft";
			this.ClampLeft.Size = new System.Drawing.Size(124, 24);
			this.ClampLeft.SuffixMode = true;
			this.ClampLeft.TabIndex = 13;
			this.ClampLeft.TextBackColor = System.Drawing.SystemColors.Window;
			this.ClampLeft.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			// 
			// label100
			// 
			this.label100.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label100.Location = new System.Drawing.Point(15, 25);
			this.label100.Name = "label100";
			this.label100.Size = new System.Drawing.Size(100, 20);
			this.label100.TabIndex = 14;
			this.label100.Text = "Left";
			this.label100.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// UseClamps
			// 
			this.UseClamps.Checked = false;
			this.UseClamps.Controls.Add(this.ClampTop);
			this.UseClamps.Controls.Add(this.ClampLeft);
			this.UseClamps.Controls.Add(this.label103);
			this.UseClamps.Controls.Add(this.label101);
			this.UseClamps.Controls.Add(this.ClampRight);
			this.UseClamps.Controls.Add(this.ClampBottom);
			this.UseClamps.Controls.Add(this.label102);
			this.UseClamps.Controls.Add(this.label100);
			this.UseClamps.Location = new System.Drawing.Point(12, 12);
			this.UseClamps.Name = "UseClamps";
			this.UseClamps.Size = new System.Drawing.Size(253, 133);
			this.UseClamps.TabIndex = 21;
			this.UseClamps.Text = "Use Clamps";
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(62, 151);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 22;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(143, 151);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 23;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// ClampZoneForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(280, 181);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.UseClamps);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ClampZoneForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Use Clamps";
			this.Load += new System.EventHandler(this.ClampZoneForm_Load);
			this.UseClamps.ResumeLayout(false);
			this.UseClamps.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
