/*
 * Edits grid spacing and grid display mode in a modal dialog. The constructor stores the starting
 * values in the public fields, Load copies them into the controls, and OK copies the control
 * values back into those fields. The caller reads GridDX, GridDY and GridMode after the dialog
 * closes; on Cancel they keep their starting values.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA {
	public class GridForm : System.Windows.Forms.Form {
		public double GridDX;
		public double GridDY;
        public GridMode GridMode;

		private System.ComponentModel.IContainer components;
		private DALVEREX.DORROTRA.UniEdit DX;
		private DALVEREX.DORROTRA.UniEdit DY;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton Points;
		private System.Windows.Forms.RadioButton Lines;
		private System.Windows.Forms.Button OkBtn;
		private System.Windows.Forms.Button CancelBtn;

		public GridForm(double grid_dx, double grid_dy, GridMode gridmode) {
			InitializeComponent();
			Translator.TranslateForm(this, true);

			this.GridDX = grid_dx;
			this.GridDY = grid_dy;
            this.GridMode = gridmode;
		}

		private void GridForm_Load(object sender, System.EventArgs e)
		{
            // Any mode other than Lines shows as Points.
            if (this.GridMode == GridMode.Lines) {
                this.Lines.Checked = true;
            }
            else {
                this.Points.Checked = true;
            }

			this.DX.Value = this.GridDX;
			this.DY.Value = this.GridDY;
		}

		private void CancelBtn_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void OkBtn_Click(object sender, System.EventArgs e)
		{
			this.GridDX = DX.Value;
			this.GridDY = DY.Value;

            // Only two radio buttons exist, so an unchecked Lines always means Points.
            if (Lines.Checked) {
                this.GridMode = GridMode.Lines;
            }
            else {
                this.GridMode = GridMode.Points;

            }
			// OkBtn has no DialogResult set in the designer, so the handler sets it here, and that
			// closes the modal dialog; a soft redraw is then requested.
			this.DialogResult= DialogResult.OK;
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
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
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GridForm));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.Points = new System.Windows.Forms.RadioButton();
			this.Lines = new System.Windows.Forms.RadioButton();
			this.OkBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.DY = new DALVEREX.DORROTRA.UniEdit();
			this.DX = new DALVEREX.DORROTRA.UniEdit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
            this.groupBox1.Controls.Add(this.Points);
            this.groupBox1.Controls.Add(this.Lines);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// Points
			// 
			resources.ApplyResources(this.Points, "Points");
			this.Points.Name = "Points";
			this.Points.TabStop = true;
			this.Points.UseVisualStyleBackColor = true;
			// 
			// Lines
			// 
			resources.ApplyResources(this.Lines, "Lines");
			this.Lines.Name = "Lines";
			this.Lines.TabStop = true;
			this.Lines.UseVisualStyleBackColor = true;
			// 
			// OkBtn
			// 
			resources.ApplyResources(this.OkBtn, "OkBtn");
			this.OkBtn.Name = "OkBtn";
			this.OkBtn.UseVisualStyleBackColor = true;
			this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
			// 
			// CancelBtn
			// 
			resources.ApplyResources(this.CancelBtn, "CancelBtn");
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// DY
			// 
			resources.ApplyResources(this.DY, "DY");
			this.DY.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			this.DY.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
			this.DY.EditValue = 0;
			this.DY.MaxValueEnabled = true;
			this.DY.MinValue = 1E-06;
			this.DY.MinValueEnabled = true;
			this.DY.Name = "DY";
			this.DY.TextBackColor = System.Drawing.SystemColors.Window;
			this.DY.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			// 
			// DX
			// 
			resources.ApplyResources(this.DX, "DX");
			this.DX.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			this.DX.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
			this.DX.EditValue = 0;
			this.DX.MaxValueEnabled = true;
			this.DX.MinValue = 1E-06;
			this.DX.MinValueEnabled = true;
			this.DX.Name = "DX";
			this.DX.TextBackColor = System.Drawing.SystemColors.Window;
			this.DX.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			// 
			// GridForm
			// 
			this.AcceptButton = this.OkBtn;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkBtn);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.DY);
			this.Controls.Add(this.DX);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GridForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.GridForm_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}

	}
}
