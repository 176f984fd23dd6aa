/*
 * Dialog that estimates yearly time and abrasive figures from a simulation result plus user
 * inputs. Apply shows it modally; on load the yearly hours come from the current machine, every
 * Validated event on the three inputs reruns UpdateEdits to refresh the two read-only outputs, and
 * the single button stores the hours back on the machine and closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public class AnalyzeYearTime : System.Windows.Forms.Form
	{
		private DALVEREX.DORROTRA.UniEdit Hours;
		private Label label3;
		private DALVEREX.DORROTRA.UniEdit Piercing;
		private Label label1;
		private DALVEREX.DORROTRA.UniEdit Speed;
		private Label label2;
		private Label label4;
		private Label label5;
		private Button button1;
		private DALVEREX.DORROTRA.UniEdit SavedAbrasive;
		private DALVEREX.DORROTRA.UniEdit SavedTime;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private System.ComponentModel.IContainer components;
		private SimNodeInfo info;
		private double sandweight;
		public AnalyzeYearTime(SimNodeInfo i, double sandweight)
		{
			InitializeComponent();
			Translator.TranslateForm(this, true);
			info = i;
			this.sandweight = sandweight;
		}
		public static void Apply(SimNodeInfo i, double sandweight)
		{
			using (AnalyzeYearTime ot=new AnalyzeYearTime(i, sandweight))
				ot.ShowDialog();
		}

		void AnalyzeYearTime_Load(object sender, System.EventArgs e)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			Hours.Value=mac.ProductionTimePerYear;
			UpdateEdits();
		}

		/// <summary>
		/// Because speed is derived from the old cut time, CutLengthTime equals
		/// OldCutTimeSec/speedfac. Example: 100 s cut, Speed 25 gives 80 s; 20 pierces at 0.5 s add
		/// 10 s, so NewTimeSec is 30. With 2000 h per year, facperyear is 72000 and SavedTime is
		/// 600 h. A zero TotalTime or CuttingLength makes the divisions give infinity or NaN.
		/// </summary>
		void UpdateEdits()
		{
			double YearTimeSec = Hours.Value*60*60;
			double OldCutTimeSec = info.TotalTime*0.001;
			double OldPierceSec = Piercing.Value*info.Total.PierceCount;
			double speedfac = 1.0+Speed.Value*0.01;
			double speed =info.Total.CuttingLength/OldCutTimeSec;
			double CutLengthTime = info.Total.CuttingLength/(speed*speedfac);
			double NewTimeSec = OldCutTimeSec - CutLengthTime + OldPierceSec;
			double facperyear = YearTimeSec/OldCutTimeSec;
			double NewTimePerYear = facperyear*NewTimeSec;
			SavedTime.Value = NewTimePerYear/3600.0;
			// Share of the year not spent on the new time, e.g. 0.7 above, so abrasive uses
			// sandweight times 0.3 per run.
			double NewTimeFac = (YearTimeSec-NewTimePerYear)/YearTimeSec;
			SavedAbrasive.Value = facperyear*(sandweight-sandweight*NewTimeFac);
		}

		void Speed_Validated(object sender, System.EventArgs e)
		{
			UpdateEdits();			
		}

		void Piercing_Validated(object sender, System.EventArgs e)
		{
			UpdateEdits();			
		}

		void button1_Click(object sender, System.EventArgs e)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			// button1 is both accept and cancel button with DialogResult Cancel, so saving happens
			// here and the dialog then closes.
			mac.ProductionTimePerYear = Hours.Value;
			mac.Save();
		}

		void Hours_Validated(object sender, System.EventArgs e)
		{
			UpdateEdits();			
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			label3 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			button1 = new System.Windows.Forms.Button();
			SavedTime = new DALVEREX.DORROTRA.UniEdit();
			SavedAbrasive = new DALVEREX.DORROTRA.UniEdit();
			Speed = new DALVEREX.DORROTRA.UniEdit();
			Piercing = new DALVEREX.DORROTRA.UniEdit();
			Hours = new DALVEREX.DORROTRA.UniEdit();
			groupBox1 = new System.Windows.Forms.GroupBox();
			groupBox2 = new System.Windows.Forms.GroupBox();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label3
			// 
			label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label3.Location = new System.Drawing.Point(6, 16);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(168, 19);
			label3.TabIndex = 63;
			label3.Text = "";
			label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label1
			// 
			label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label1.Location = new System.Drawing.Point(6, 42);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(168, 19);
			label1.TabIndex = 65;
			label1.Text = "";
			label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label2.Location = new System.Drawing.Point(6, 68);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(168, 19);
			label2.TabIndex = 67;
			label2.Text = "Speed";
			label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label4
			// 
			label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label4.Location = new System.Drawing.Point(6, 16);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(168, 19);
			label4.TabIndex = 69;
			label4.Text = "";
			label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label5
			// 
			label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label5.Location = new System.Drawing.Point(6, 42);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(168, 19);
			label5.TabIndex = 71;
			label5.Text = "";
			label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// button1
			// 
			button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button1.Location = new System.Drawing.Point(138, 201);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 72;
			button1.Text = "";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			// 
			// SavedTime
			// 
			SavedTime.DecimalPlaces = 1;
			SavedTime.DefaultColor = System.Drawing.Color.Blue;
			SavedTime.EditUnit = DALVEREX.DORROTRA.UnitType.Hour;
			SavedTime.EditValue = 0d;
			SavedTime.FixedDecimals = true;
			SavedTime.Location = new System.Drawing.Point(180, 42);
			SavedTime.Margin = new System.Windows.Forms.Padding(4);
			SavedTime.Name = "SavedTime";
			SavedTime.ReadOnly = true;
			SavedTime.Size = new System.Drawing.Size(103, 24);
			SavedTime.SuffixMode = true;
			SavedTime.TabIndex = 76;
			SavedTime.TextBackColor = System.Drawing.SystemColors.Window;
			SavedTime.TextForeColor = System.Drawing.SystemColors.WindowText;
			SavedTime.USDecimalPlaces = 0;
			// 
			// SavedAbrasive
			// 
			SavedAbrasive.DecimalPlaces = 2;
			SavedAbrasive.DefaultColor = System.Drawing.Color.Blue;
			SavedAbrasive.EditUnit = DALVEREX.DORROTRA.UnitType.KiloGram;
			SavedAbrasive.EditValue = 0d;
			SavedAbrasive.FixedDecimals = true;
			SavedAbrasive.Location = new System.Drawing.Point(180, 16);
			SavedAbrasive.Margin = new System.Windows.Forms.Padding(4);
			SavedAbrasive.Name = "SavedAbrasive";
			SavedAbrasive.ReadOnly = true;
			SavedAbrasive.Size = new System.Drawing.Size(103, 24);
			SavedAbrasive.SuffixMode = true;
			SavedAbrasive.TabIndex = 75;
			SavedAbrasive.TextBackColor = System.Drawing.SystemColors.Window;
			SavedAbrasive.TextForeColor = System.Drawing.SystemColors.WindowText;
			SavedAbrasive.USDecimalPlaces = 2;
			SavedAbrasive.USEditUnit = DALVEREX.DORROTRA.UnitType.USPound;
			// 
			// Speed
			// 
			Speed.DecimalPlaces = 2;
			Speed.DefaultColor = System.Drawing.Color.Blue;
			Speed.EditValue = 0d;
			Speed.FixedDecimals = true;
			Speed.Location = new System.Drawing.Point(181, 68);
			Speed.Margin = new System.Windows.Forms.Padding(4);
			Speed.Name = "Speed";
			Speed.Size = new System.Drawing.Size(103, 24);
			Speed.SuffixMode = true;
			Speed.SymbolText = "";
			Speed.TabIndex = 66;
			Speed.TextBackColor = System.Drawing.SystemColors.Window;
			Speed.TextForeColor = System.Drawing.SystemColors.WindowText;
			Speed.USDecimalPlaces = 0;
			Speed.Validated += new System.EventHandler(Speed_Validated);
			// 
			// Piercing
			// 
			Piercing.DecimalPlaces = 2;
			Piercing.DefaultColor = System.Drawing.Color.Blue;
			Piercing.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			Piercing.EditValue = 0d;
			Piercing.FixedDecimals = true;
			Piercing.Location = new System.Drawing.Point(181, 42);
			Piercing.Margin = new System.Windows.Forms.Padding(4);
			Piercing.Name = "Piercing";
			Piercing.Size = new System.Drawing.Size(103, 24);
			Piercing.SuffixMode = true;
			Piercing.TabIndex = 64;
			Piercing.TextBackColor = System.Drawing.SystemColors.Window;
			Piercing.TextForeColor = System.Drawing.SystemColors.WindowText;
			Piercing.USDecimalPlaces = 0;
			Piercing.Validated += new System.EventHandler(Piercing_Validated);
			// 
			// Hours
			// 
			Hours.DecimalPlaces = 0;
			Hours.DefaultColor = System.Drawing.Color.Blue;
			Hours.EditUnit = DALVEREX.DORROTRA.UnitType.Hour;
			Hours.EditValue = 0d;
			Hours.FixedDecimals = true;
			Hours.Location = new System.Drawing.Point(181, 16);
			Hours.Margin = new System.Windows.Forms.Padding(4);
			Hours.Name = "Hours";
			Hours.Size = new System.Drawing.Size(103, 24);
			Hours.SuffixMode = true;
			Hours.TabIndex = 62;
			Hours.TextBackColor = System.Drawing.SystemColors.Window;
			Hours.TextForeColor = System.Drawing.SystemColors.WindowText;
			Hours.USDecimalPlaces = 0;
			Hours.Validated += new System.EventHandler(Hours_Validated);
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(Hours);
			groupBox1.Controls.Add(label3);
			groupBox1.Controls.Add(label1);
			groupBox1.Controls.Add(Piercing);
			groupBox1.Controls.Add(label2);
			groupBox1.Controls.Add(Speed);
			groupBox1.Location = new System.Drawing.Point(12, 12);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(326, 100);
			groupBox1.TabIndex = 77;
			groupBox1.TabStop = false;
			groupBox1.Text = "";
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(label4);
			groupBox2.Controls.Add(label5);
			groupBox2.Controls.Add(SavedTime);
			groupBox2.Controls.Add(SavedAbrasive);
			groupBox2.Location = new System.Drawing.Point(12, 118);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(326, 75);
			groupBox2.TabIndex = 78;
			groupBox2.TabStop = false;
			groupBox2.Text = "";
			// 
			// AnalyzeYearTime
			// 
			AcceptButton = button1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = button1;
			ClientSize = new System.Drawing.Size(350, 234);
			this.Controls.Add(groupBox2);
			this.Controls.Add(groupBox1);
			this.Controls.Add(button1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			this.Name = "AnalyzeYearTime";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "";
			Load += new System.EventHandler(AnalyzeYearTime_Load);
			groupBox1.ResumeLayout(false);
			groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
