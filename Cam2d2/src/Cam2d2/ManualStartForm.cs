/*
 * Runs a modal dialog for manual start settings: a compensation side, a piercing type, a
 * fixed-length flag and a lead length. ManualStartForm_Shown loads these values from UserConfig
 * into the controls each time the form appears, and OkBtn_Click writes them back under the same
 * keys. The Compensation property keeps the picture and the combo in step, and a click on the
 * picture cycles through the sides. Callers read the results through the public properties once
 * the dialog returns.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Summary description for ManualStartForm.
	/// </summary>
	public class ManualStartForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OkBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Holds the current side; the Compensation getter reads it directly, with no separate
		/// field.
		/// </summary>
		private CompensationCombo compensationCombo1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label1;
		private PiercingCombo piercingCombo1;
		private System.Windows.Forms.CheckBox checkBox1;
		/// <summary>
		/// The designer gives it a minimum of 0 and a starting value of 4, edited in millimetres
		/// or, for US units, inches.
		/// </summary>
		private DALVEREX.DORROTRA.UniEdit LengthEdit;

		public ManualStartForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Translator.TranslateForm(this, true);

			// Preset values
			Compensation = Compensation.ToolOnLeft;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManualStartForm));
			this.OkBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.compensationCombo1 = new CompensationCombo();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.LengthEdit = new DALVEREX.DORROTRA.UniEdit();
			this.piercingCombo1 = new PiercingCombo();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox2.SuspendLayout();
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
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.CancelBtn, ad.ajm.dkq());
			this.CancelBtn.Name = ad.ajm.dkq();
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.compensationCombo1);
			this.groupBox1.Controls.Add(this.pictureBox1);
			resources.ApplyResources(this.groupBox1, ad.ajm.dte());
			this.groupBox1.Name = ad.ajm.dte();
			this.groupBox1.TabStop = false;
			// 
			// compensationCombo1
			// 
			resources.ApplyResources(this.compensationCombo1, ad.ajm.fka());
			this.compensationCombo1.Name = ad.ajm.fka();
			this.compensationCombo1.SelectedCompensation = Cam2d2.Compensation.ToolOnLeft;
			this.compensationCombo1.SelectedIndexChanged += new System.EventHandler(this.compensationCombo1_SelectedIndexChanged);
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, ad.ajm.dkz());
			this.pictureBox1.Name = ad.ajm.dkz();
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(ad.ajm.edq())));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, ad.ajm.iit());
			this.imageList1.Images.SetKeyName(1, ad.ajm.iiu());
			this.imageList1.Images.SetKeyName(2, ad.ajm.iiv());
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.checkBox1);
			this.groupBox2.Controls.Add(this.LengthEdit);
			this.groupBox2.Controls.Add(this.piercingCombo1);
			this.groupBox2.Controls.Add(this.label1);
			resources.ApplyResources(this.groupBox2, ad.ajm.dxl());
			this.groupBox2.Name = ad.ajm.dxl();
			this.groupBox2.TabStop = false;
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, ad.ajm.dkw());
			this.checkBox1.Name = ad.ajm.dkw();
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			this.checkBox1.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
			// 
			// LengthEdit
			// 
			this.LengthEdit.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			this.LengthEdit.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LengthEdit.EditValue = 4;
			resources.ApplyResources(this.LengthEdit, ad.ajm.iiw());
			this.LengthEdit.MinValue = 0F;
			this.LengthEdit.MinValueEnabled = true;
			this.LengthEdit.Name = ad.ajm.iiw();
			this.LengthEdit.TextBackColor = System.Drawing.SystemColors.Window;
			this.LengthEdit.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.LengthEdit.Value = 4;
			// 
			// piercingCombo1
			// 
			resources.ApplyResources(this.piercingCombo1, ad.ajm.fty());
			this.piercingCombo1.Name = ad.ajm.fty();
			this.piercingCombo1.SelectedPiercingType = PiercingType.Direct;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, ad.ajm.dlb());
			this.label1.Name = ad.ajm.dlb();
			// 
			// ManualStartForm
			// 
			this.AcceptButton = this.OkBtn;
			resources.ApplyResources(this, ad.ajm.dlf());
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OkBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = ad.ajm.iix();
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ManualStartForm_Load);
			this.Shown += new System.EventHandler(this.ManualStartForm_Shown);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Settings are saved only on OK; Cancel leaves the stored values as they were.
		/// </summary>
		private void OkBtn_Click(object sender, System.EventArgs e) {
			// The section name and the four keys must match those read in ManualStartForm_Shown,
			// or saved values will not come back.
			using(UserConfig uc = new UserConfig(ad.ajm.iiq(), false, false)) {
				uc[ad.ajm.iir()] = checkBox1.Checked;
				uc[ad.ajm.fjo()] = Compensation;
				// The length is stored even when the box is unchecked and the editor is disabled.
				uc[ad.ajm.iis()] = LengthEdit.Value;
				uc[ad.ajm.gom()] = piercingCombo1.SelectedPiercingType;
			}
			// Setting DialogResult on a modally shown form closes it, so this comes after the
			// settings are written.
			DialogResult = DialogResult.OK;
		}

		private void CancelBtn_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.Cancel;
		}

		private void ManualStartForm_Load(object sender, System.EventArgs e) {
		}

		/// <summary>
		/// The setter keeps the picture and the combo in step; ToolOnLeft, ToolOnRight and Off use
		/// images 0, 1 and 2, and any other value shows image 0.
		/// </summary>
		public Compensation Compensation {
			get {

				return compensationCombo1.SelectedCompensation;
				
			}
			set {
				// Starting at 0 gives the fallback image for values that match no case.
				int index = 0;
				switch(value) {
					case Compensation.ToolOnLeft: index = 0; break;
					case Compensation.ToolOnRight: index = 1; break;
					case Compensation.Off: index = 2; break;
				} // End Switch
				pictureBox1.Image = imageList1.Images[index];
				// The picture is already updated when the combo's own change handler fires.
				compensationCombo1.SelectedCompensation = value;

			}
		} // End Property Compensation

		/// <summary>
		/// These properties read the controls directly, so after Cancel they return what was on
		/// screen rather than the stored values.
		/// </summary>
		public PiercingType Piercing {
			get {
				return piercingCombo1.SelectedPiercingType;
			}
		}

		public bool FixedLength {
			get {
				return checkBox1.Checked;
			} // End Get
		} // End Property FixedLength

		public double LeadLength {
			get {
				return LengthEdit.Value;
			} // End Get
		} // End Property LeadLength

		private void compensationCombo1_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Routes a combo choice through the setter so the picture follows it.
			Compensation = compensationCombo1.SelectedCompensation;
		}

		private void pictureBox1_Click(object sender, System.EventArgs e) {
		
		}

		/// <summary>
		/// Each click on the picture steps the side through Off, ToolOnLeft, ToolOnRight and back
		/// to Off.
		/// </summary>
		private void pictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// A value outside the three listed cases leaves the side unchanged.
			switch(Compensation) {
				case Compensation.Off: Compensation = Compensation.ToolOnLeft; break;
				case Compensation.ToolOnLeft:	Compensation = Compensation.ToolOnRight; break;
				case Compensation.ToolOnRight:	Compensation = Compensation.Off; break;
			} // End Switch
		} // End Fct pictureBox1_MouseDown

		private void checkBox1_CheckStateChanged(object sender, System.EventArgs e) {
		}

		/// <summary>
		/// The lead length can be edited only while the fixed-length box is checked.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, System.EventArgs e) {
			// Also runs when ManualStartForm_Shown restores the stored flag and thereby changes
			// the box.
			LengthEdit.Enabled = checkBox1.Checked;
		}

		/// <summary>
		/// Stored values override the designer and constructor presets on each showing. With
		/// nothing stored, the defaults are unchecked, ToolOnRight, a length of 4.0 and NearInside.
		/// </summary>
		private void ManualStartForm_Shown(object sender, System.EventArgs e) {
			using (UserConfig uc = new UserConfig(ad.ajm.iiq(), false, false)) {
				checkBox1.Checked = uc.Bool(ad.ajm.iir(), false);
				// A stored integer outside the named values still reaches the setter, which then
				// shows image 0.
				Compensation = (Compensation)uc.Int(ad.ajm.fjo(), (int)Compensation.ToolOnRight);
				LengthEdit.Value = uc.Real(ad.ajm.iis(), 4.0);
				piercingCombo1.SelectedPiercingType = (PiercingType)uc.Int(ad.ajm.gom(), (int)PiercingType.Direct);
			}
		} // End Fct ManualStartForm_Shown
	} // End Class ManualStartForm
} // End NameSpace Cam2d2
