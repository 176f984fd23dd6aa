/*
 * Dialog for tile-cutting options: grout offset, a no-nesting flag, lead-in and lead-out lengths,
 * piercing type, compensation and a text colour. Showing it loads the saved values from user
 * settings into the controls. The colour swatch opens a picker that updates TextCol. The OK button
 * saves every value back to the same settings and copies them into the public fields for the
 * caller to read once the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Summary description for TileCutForm.
	/// </summary>
	public class TileCutForm : System.Windows.Forms.Form
	{
		private PiercingCombo EPiercing;
		private System.Windows.Forms.Label label1;
        
		private UniEdit ELeadin;
		private UniEdit ELeadout;
		private System.Windows.Forms.CheckBox ECompensate;
		private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private UniEdit EGrout;
        private Panel TextColor;
        private Label label5;
        private CheckBox NoNesting;

        /// <summary>
        /// These public fields are the dialog's output; they receive the control values only in
        /// button1_Click, so after Cancel they keep their initial values.
        /// </summary>
        public PiercingType piercing = PiercingType.Stationary;
		public double grout;
        public bool nonest;
        public double leadin;
		public double leadout;
		public bool compensate;
        public bool labels;
        /// <summary>
        /// Encoded as SetColor reads it: 0 to 255 is a palette index and a negative number is an
        /// RGB value stored as its negative.
        /// </summary>
        public int TextCol = 254;
		private System.ComponentModel.IContainer components;
        
		public TileCutForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Runs after InitializeComponent so the controls it translates already exist.
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
		}

		/// <summary>
		/// Saves to user settings before the public fields are set; the text colour is only saved,
		/// since TextCol is already kept up to date by the colour picker.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
            using (UserConfig uc = new UserConfig(Labels.IDS_IGEMSLIbrary, false, false))
            {
                uc[Labels.IDS_GridOffset] = EGrout.Value;
                uc[Labels.IDS_NoNesting] = NoNesting.Checked;
                uc[Labels.LeadIn] = ELeadin.Value;
                uc[Labels.LeadOut] = ELeadout.Value;
                // The enum is stored as an int and cast back when the form is shown, so the two
                // places must use the same key and conversion.
                uc[Labels.Piercing] = (int)EPiercing.SelectedPiercingType;
                uc[Labels.UseCompensation] = ECompensate.Checked;
                uc[Labels.IDS_TextColor] = TextCol;
            }
            grout = EGrout.Value;
            nonest = this.NoNesting.Checked;
            leadin = ELeadin.Value;
            leadout = ELeadout.Value;
            piercing = EPiercing.SelectedPiercingType;
            compensate = ECompensate.Checked;
        }



        /// <summary>
        /// Settings are read on Shown, so the designer defaults are overwritten whenever a saved
        /// value exists; the defaults are 4 for lead-in and lead-out and 254 for the text colour.
        /// </summary>
        private void TileCutForm_Shown(object sender, EventArgs e)
        {
            using (UserConfig uc = new UserConfig(Labels.IDS_IGEMSLIbrary, false, false))
            {
                EGrout.Value = uc.Real(Labels.IDS_GridOffset, 0);
                NoNesting.Checked = uc.Bool(Labels.IDS_NoNesting, false);
                ELeadin.Value = uc.Real(Labels.LeadIn, 4);
                ELeadout.Value = uc.Real(Labels.LeadOut, 4);
                // A stored int is cast straight to PiercingType, so a missing key gives 0 rather
                // than the designer's Direct.
                EPiercing.SelectedPiercingType = (PiercingType)uc.Int(Labels.Piercing, 0);
                ECompensate.Checked = uc.Bool(Labels.UseCompensation, false);
                TextCol = uc.Int(Labels.IDS_TextColor, 254);

            }
            // Paints the swatch from the loaded TextCol so it matches the stored value.
            TextColor.BackColor = SetColor(TextCol);
        }

        /// <summary>
        /// Negative values hold an RGB value stored as its negative; 0 to 255 index the current
        /// palette; anything above 255 shows black.
        /// </summary>
        private Color SetColor(int p)
        {
            if (p < 0) return ColorUtil.RGBToColor(-p);
            if (p > 255) return Color.Black;
            return ColorUtil.RGBToColor(ColorUtil.CurrentPalette[p]);
        }
        private void TextColor_Click(object sender, EventArgs e)
        {
            // c is passed by ref, and the swatch and TextCol change only when SelectColor returns
            // true; otherwise the previous colour stays.
            int c = TextCol;
            if (ColorForm.SelectColor(Labels.IDS_MarkTextColor, false, false, ref c, false))
            {
                TextColor.BackColor = ColorUtil.RGBToColor(ColorUtil.CurrentPalette[c]);
                TextCol = c;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TileCutForm));
            this.label1 = new System.Windows.Forms.Label();
            this.ECompensate = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.TextColor = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.EGrout = new DALVEREX.DORROTRA.UniEdit();
            this.ELeadout = new DALVEREX.DORROTRA.UniEdit();
            this.ELeadin = new DALVEREX.DORROTRA.UniEdit();
            this.EPiercing = new Cam2d2.PiercingCombo();
            this.NoNesting = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ECompensate
            // 
            resources.ApplyResources(this.ECompensate, "ECompensate");
            this.ECompensate.Name = "ECompensate";
            this.ECompensate.UseVisualStyleBackColor = true;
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
            // TextColor
            // 
            this.TextColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.TextColor, "TextColor");
            this.TextColor.Name = "TextColor";
            this.TextColor.Click += new System.EventHandler(this.TextColor_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // EGrout
            // 
            this.EGrout.DefaultColor = System.Drawing.Color.Blue;
            this.EGrout.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.EGrout.EditValue = 0D;
            resources.ApplyResources(this.EGrout, "EGrout");
            this.EGrout.MinValue = 0D;
            this.EGrout.MinValueEnabled = true;
            this.EGrout.Name = "EGrout";
            this.EGrout.TextBackColor = System.Drawing.SystemColors.Window;
            this.EGrout.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.EGrout.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ELeadout
            // 
            this.ELeadout.DefaultColor = System.Drawing.Color.Blue;
            this.ELeadout.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ELeadout.EditValue = 0D;
            resources.ApplyResources(this.ELeadout, "ELeadout");
            this.ELeadout.MinValue = 0D;
            this.ELeadout.MinValueEnabled = true;
            this.ELeadout.Name = "ELeadout";
            this.ELeadout.TextBackColor = System.Drawing.SystemColors.Window;
            this.ELeadout.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ELeadout.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ELeadin
            // 
            this.ELeadin.DefaultColor = System.Drawing.Color.Blue;
            this.ELeadin.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ELeadin.EditValue = 0D;
            resources.ApplyResources(this.ELeadin, "ELeadin");
            this.ELeadin.MinValue = 0D;
            this.ELeadin.MinValueEnabled = true;
            this.ELeadin.Name = "ELeadin";
            this.ELeadin.TextBackColor = System.Drawing.SystemColors.Window;
            this.ELeadin.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ELeadin.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // EPiercing
            // 
            resources.ApplyResources(this.EPiercing, "EPiercing");
            this.EPiercing.Name = "EPiercing";
            this.EPiercing.SelectedPiercingType = Cam2d2.PiercingType.Direct;
            // 
            // NoNesting
            // 
            resources.ApplyResources(this.NoNesting, "NoNesting");
            this.NoNesting.Name = "NoNesting";
            this.NoNesting.UseVisualStyleBackColor = true;
            // 
            // TileCutForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.NoNesting);
            this.Controls.Add(this.TextColor);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.EGrout);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.ECompensate);
            this.Controls.Add(this.ELeadout);
            this.Controls.Add(this.ELeadin);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.EPiercing);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TileCutForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.TileCutForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
