/*
 * Shows a modal dialog that asks for a sheet's width and height through two unit-aware edit boxes,
 * with uniEdit1 giving the width and uniEdit2 the height. The OK handler checks both values and
 * sets DialogResult only when they pass. The caller reads the public fields SheetWidth and
 * SheetHeight after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
 
namespace Cam2d2
{
	public class EnterStandardSheetForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		private DALVEREX.DORROTRA.UniEdit uniEdit1;
		private DALVEREX.DORROTRA.UniEdit uniEdit2;

		public double SheetWidth = 0;
		public double SheetHeight = 0;

		public EnterStandardSheetForm()
		{
			//
			// Required for Win Form Designer support
			//
			InitializeComponent();
			Translator.TranslateForm(this,true);
		}


		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnterStandardSheetForm));
            this.OKBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
            this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
            this.SuspendLayout();
            // 
            // OKBtn
            // 
            resources.ApplyResources(this.OKBtn, "OKBtn");
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.UseVisualStyleBackColor = true;
            this.OKBtn.Click += new System.EventHandler(this.button1_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.button2_Click);
            // 
            // uniEdit2
            // 
            this.uniEdit2.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit2.EditValue = 0D;
            resources.ApplyResources(this.uniEdit2, "uniEdit2");
            this.uniEdit2.MinValue = 0.1D;
            this.uniEdit2.MinValueEnabled = true;
            this.uniEdit2.Name = "uniEdit2";
            this.uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // uniEdit1
            // 
            this.uniEdit1.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit1.EditValue = 0D;
            resources.ApplyResources(this.uniEdit1, "uniEdit1");
            this.uniEdit1.MinValue = 0.1D;
            this.uniEdit1.MinValueEnabled = true;
            this.uniEdit1.Name = "uniEdit1";
            this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // EnterStandardSheetForm
            // 
            this.AcceptButton = this.OKBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.uniEdit2);
            this.Controls.Add(this.uniEdit1);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OKBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterStandardSheetForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Both fields are assigned before the checks, so a rejected value stays in them if the
			// user then cancels.
			SheetWidth = uniEdit1.Value;
			SheetHeight = uniEdit2.Value;
			
			// A value below 0.1 shows a message, moves focus to the failing box and returns
			// without setting DialogResult, so the dialog stays open.
			if (SheetWidth<0.1)
			{
				MessageBox.Show(LTF.InvalidValue);
				this.uniEdit1.Focus();
				return;
			}

			if (SheetHeight<0.1)
			{
				MessageBox.Show(LTF.InvalidValue);
				this.uniEdit2.Focus();
				return;
			}			
			this.DialogResult = DialogResult.OK;

		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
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
	}

}
