/*
 * Modal dialog for editing the sheet inventory settings held in SystemVariables: three size limits
 * and four factors. Load copies the current values into the edit controls, OK copies them back and
 * closes the dialog, and Cancel closes it without writing anything. The constructor builds the
 * controls before the form is translated.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using static Cam2d2.CamAPI;


namespace Cam2d2
{
	/// <summary>
	/// Summary description for InventorySettingsForm.
	/// </summary>
	public class InventorySettingsForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private Button OkBtn;
        private Button CancelBtn;
        /// <summary>
        /// uniEdit1 to uniEdit3 are set up in InitializeComponent with EditUnit Millimeter and
        /// USEditUnit Inch.
        /// </summary>
        private DALVEREX.DORROTRA.UniEdit uniEdit1;
        private Panel panel3;
        private Panel panel2;
        private Panel panel1;
        private DALVEREX.DORROTRA.UniEdit uniEdit2;
        private DALVEREX.DORROTRA.UniEdit uniEdit3;
        private PictureBox pictureBox1;
        /// <summary>
        /// The four factor edits are set up in InitializeComponent with DecimalPlaces 2 and
        /// USDecimalPlaces 3.
        /// </summary>
        private DALVEREX.DORROTRA.UniEdit FacLarge;
        private DALVEREX.DORROTRA.UniEdit FacMedium;
        private DALVEREX.DORROTRA.UniEdit FacSmall;
        private DALVEREX.DORROTRA.UniEdit FacScrap;

        public InventorySettingsForm()
		{
			// This must run first so that the controls and their resource texts exist when
			// TranslateForm is applied to the form.
			InitializeComponent();
			
			DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
		}

        /// <summary>
        /// Writes the edits back to the global settings only on OK; Cancel leaves them unchanged.
        /// </summary>
        private void OkBtn_Click(object sender, EventArgs e)
        {
            // uniEdit1, uniEdit2 and uniEdit3 hold the large, medium and small limits, matching
            // how Load fills them.
            SystemVariables.SheetInventoryLarge = uniEdit1.Value;
            SystemVariables.SheetInventoryMedium = uniEdit2.Value;
            SystemVariables.SheetInventorySmall = uniEdit3.Value;

            // Each factor goes back to the same variable Load read it from, so this order differs
            // from Load's with no effect.
            SystemVariables.SheetInventorySmallFactor = FacSmall.Value;
            SystemVariables.SheetInventoryMediumFactor = FacMedium.Value;
            SystemVariables.SheetInventoryLargeFactor = FacLarge.Value;
            SystemVariables.SheetInventoryScrapFactor = FacScrap.Value;

            // Setting DialogResult closes the modal dialog and returns OK to the caller.
            DialogResult = DialogResult.OK;
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Replaces the designer's 0 defaults with the current settings each time the dialog loads.
        /// </summary>
        private void InventorySettingsForm_Load(object sender, EventArgs e)
        {
            uniEdit1.Value = SystemVariables.SheetInventoryLarge;
            uniEdit2.Value = SystemVariables.SheetInventoryMedium;
            uniEdit3.Value = SystemVariables.SheetInventorySmall;

            // The designer's MinValue and MaxValue bound the factor edits to 0..1.
            FacSmall.Value = SystemVariables.SheetInventorySmallFactor;
            FacMedium.Value = SystemVariables.SheetInventoryMediumFactor;
            FacLarge.Value = SystemVariables.SheetInventoryLargeFactor;
            FacScrap.Value = SystemVariables.SheetInventoryScrapFactor;

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Managed components are released only on explicit disposal, not from the finalizer.
			if( disposing )
			{
				// InitializeComponent never assigns components, so it stays null and this check
				// skips the call.
				if(components != null)
					components.Dispose();
			}
			// The base Form disposal releases the window and the child controls added in
			// InitializeComponent.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InventorySettingsForm));
            OkBtn = new Button();
            CancelBtn = new Button();
            uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
            panel3 = new Panel();
            panel2 = new Panel();
            panel1 = new Panel();
            uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
            uniEdit3 = new DALVEREX.DORROTRA.UniEdit();
            pictureBox1 = new PictureBox();
            FacLarge = new DALVEREX.DORROTRA.UniEdit();
            FacMedium = new DALVEREX.DORROTRA.UniEdit();
            FacSmall = new DALVEREX.DORROTRA.UniEdit();
            FacScrap = new DALVEREX.DORROTRA.UniEdit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            SuspendLayout();
            // 
            // OkBtn
            // 
            resources.ApplyResources(OkBtn, "OkBtn");
            OkBtn.Name = "OkBtn";
            OkBtn.UseVisualStyleBackColor = true;
            OkBtn.Click += new EventHandler(OkBtn_Click);
            // 
            // CancelBtn
            // 
            resources.ApplyResources(CancelBtn, "CancelBtn");
            CancelBtn.Name = "CancelBtn";
            CancelBtn.UseVisualStyleBackColor = true;
            CancelBtn.Click += new EventHandler(CancelBtn_Click);
            // 
            // uniEdit1
            // 
            uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            uniEdit1.EditValue = 0D;
            uniEdit1.FixedDecimals = true;
            resources.ApplyResources(uniEdit1, "uniEdit1");
            uniEdit1.Name = "uniEdit1";
            uniEdit1.TextBackColor = SystemColors.Window;
            uniEdit1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // panel3
            // 
            panel3.BackColor = Color.Cyan;
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // 
            // panel2
            // 
            panel2.BackColor = Color.Blue;
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // panel1
            // 
            panel1.BackColor = Color.Red;
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // uniEdit2
            // 
            uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            uniEdit2.EditValue = 0D;
            uniEdit2.FixedDecimals = true;
            resources.ApplyResources(uniEdit2, "uniEdit2");
            uniEdit2.Name = "uniEdit2";
            uniEdit2.TextBackColor = SystemColors.Window;
            uniEdit2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // uniEdit3
            // 
            uniEdit3.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            uniEdit3.EditValue = 0D;
            uniEdit3.FixedDecimals = true;
            resources.ApplyResources(uniEdit3, "uniEdit3");
            uniEdit3.Name = "uniEdit3";
            uniEdit3.TextBackColor = SystemColors.Window;
            uniEdit3.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // pictureBox1
            // 
            pictureBox1.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // FacLarge
            // 
            FacLarge.DecimalPlaces = 2;
            FacLarge.EditValue = 0D;
            FacLarge.FixedDecimals = true;
            resources.ApplyResources(FacLarge, "FacLarge");
            FacLarge.MaxValue = 1D;
            FacLarge.MaxValueEnabled = true;
            FacLarge.MinValue = 0D;
            FacLarge.MinValueEnabled = true;
            FacLarge.Name = "FacLarge";
            FacLarge.TextBackColor = SystemColors.Window;
            FacLarge.USDecimalPlaces = 3;
            // 
            // FacMedium
            // 
            FacMedium.DecimalPlaces = 2;
            FacMedium.EditValue = 0D;
            FacMedium.FixedDecimals = true;
            resources.ApplyResources(FacMedium, "FacMedium");
            FacMedium.MaxValue = 1D;
            FacMedium.MaxValueEnabled = true;
            FacMedium.MinValue = 0D;
            FacMedium.MinValueEnabled = true;
            FacMedium.Name = "FacMedium";
            FacMedium.TextBackColor = SystemColors.Window;
            FacMedium.USDecimalPlaces = 3;
            // 
            // FacSmall
            // 
            FacSmall.DecimalPlaces = 2;
            FacSmall.EditValue = 0D;
            FacSmall.FixedDecimals = true;
            resources.ApplyResources(FacSmall, "FacSmall");
            FacSmall.MaxValue = 1D;
            FacSmall.MaxValueEnabled = true;
            FacSmall.MinValue = 0D;
            FacSmall.MinValueEnabled = true;
            FacSmall.Name = "FacSmall";
            FacSmall.TextBackColor = SystemColors.Window;
            FacSmall.USDecimalPlaces = 3;
            // 
            // FacScrap
            // 
            FacScrap.DecimalPlaces = 2;
            FacScrap.EditValue = 0D;
            FacScrap.FixedDecimals = true;
            resources.ApplyResources(FacScrap, "FacScrap");
            FacScrap.MaxValue = 1D;
            FacScrap.MaxValueEnabled = true;
            FacScrap.MinValue = 0D;
            FacScrap.MinValueEnabled = true;
            FacScrap.Name = "FacScrap";
            FacScrap.TextBackColor = SystemColors.Window;
            FacScrap.USDecimalPlaces = 3;
            // 
            // InventorySettingsForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(FacScrap);
            Controls.Add(FacSmall);
            Controls.Add(FacMedium);
            Controls.Add(FacLarge);
            Controls.Add(pictureBox1);
            Controls.Add(uniEdit3);
            Controls.Add(uniEdit2);
            Controls.Add(panel3);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Controls.Add(uniEdit1);
            Controls.Add(CancelBtn);
            Controls.Add(OkBtn);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InventorySettingsForm";
            ShowInTaskbar = false;
            Load += InventorySettingsForm_Load;
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
		#endregion
    }
}
