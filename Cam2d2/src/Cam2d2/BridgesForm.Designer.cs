namespace Cam2d2 {
	partial class BridgesForm {
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button OkBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Label label1;
		private CompensationCombo compensationCombo1;
		private System.Windows.Forms.Label label3;
		private DALVEREX.DORROTRA.UniEdit uniEdit1;
		private System.Windows.Forms.CheckBox checkBox1;
		internal LeadCombo leadCombo1;

		protected override void Dispose( bool disposing ) {
			if( disposing && ( components != null ) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( BridgesForm ) );
			this.OkBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.compensationCombo1 = new CompensationCombo();
			this.leadCombo1 = new LeadCombo();
			this.SuspendLayout();
			// 
			// OkBtn
			// 
			resources.ApplyResources( this.OkBtn, ad.ajm.dkp() );
			this.OkBtn.Name = ad.ajm.dkp();
			this.OkBtn.UseVisualStyleBackColor = true;
			this.OkBtn.Click += new System.EventHandler( this.OkBtn_Click );
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources( this.CancelBtn, ad.ajm.dkq() );
			this.CancelBtn.Name = ad.ajm.dkq();
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler( this.CancelBtn_Click );
			// 
			// label1
			// 
			resources.ApplyResources( this.label1, ad.ajm.dlb() );
			this.label1.Name = ad.ajm.dlb();
			// 
			// label3
			// 
			resources.ApplyResources( this.label3, ad.ajm.eav() );
			this.label3.Name = ad.ajm.eav();
			// 
			// uniEdit1
			// 
			this.uniEdit1.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
			this.uniEdit1.EditValue = 0D;
			resources.ApplyResources( this.uniEdit1, ad.ajm.edt() );
			this.uniEdit1.MaxValue = 1000D;
			this.uniEdit1.MaxValueEnabled = true;
			this.uniEdit1.MinValue = -1000D;
			this.uniEdit1.MinValueEnabled = true;
			this.uniEdit1.Name = ad.ajm.edt();
			this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit1.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			// 
			// checkBox1
			// 
			resources.ApplyResources( this.checkBox1, ad.ajm.dkw() );
			this.checkBox1.Name = ad.ajm.dkw();
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// compensationCombo1
			// 
			resources.ApplyResources( this.compensationCombo1, ad.ajm.fka() );
			this.compensationCombo1.Name = ad.ajm.fka();
			this.compensationCombo1.SelectedCompensation = Cam2d2.Compensation.ToolOnLeft;
			// 
			// leadCombo1
			// 
			resources.ApplyResources( this.leadCombo1, ad.ajm.fkb() );
			this.leadCombo1.Name = ad.ajm.fkb();
			// 
			// BridgesForm
			// 
			this.AcceptButton = this.OkBtn;
			resources.ApplyResources( this, ad.ajm.dlf() );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.Controls.Add( this.compensationCombo1 );
			this.Controls.Add( this.leadCombo1 );
			this.Controls.Add( this.label3 );
			this.Controls.Add( this.checkBox1 );
			this.Controls.Add( this.uniEdit1 );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.CancelBtn );
			this.Controls.Add( this.OkBtn );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = ad.ajm.grz();
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.BridgesForm_FormClosing );
			this.Shown += new System.EventHandler( this.BridgesForm_Shown );
			this.ResumeLayout( false );
			this.PerformLayout();
		}
	}
}
