/*
 * Shows a small tool window for choosing the next manual step. Each button stores a ManualMode in
 * CurrentMode and hides the form instead of closing it, so the caller can keep one instance and
 * read CurrentMode, SelectedQuality and the loop fields after the form hides. UpdateGUI, run on
 * Load, reloads the loop settings from user config and enables the buttons to match CuttingActive.
 * The loop button edits those settings through LoopsForm and writes them straight back to the same
 * config keys.
 */
using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Summary description for ManualForm.
	/// </summary>
	public class ManualForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button RapidBtn;
		private System.Windows.Forms.Button StartBtn;
		private System.Windows.Forms.Button LineBtn;
		private System.Windows.Forms.Button NextBtn;
		private System.Windows.Forms.Button FollowToBtn;
		private System.Windows.Forms.Button UndoBtn;
		private System.Windows.Forms.Button DoneBtn;
		/// <summary>
		/// Keeps the last chosen mode while the form is hidden; ManualForm_Shown uses it to put
		/// focus back on that mode's button.
		/// </summary>
		public ManualMode CurrentMode;
		public bool CuttingActive;
		public bool LoopActive;
		/// <summary>
		/// This initial value holds only until UpdateGUI runs; if the config key is missing,
		/// UpdateGUI sets ToolOnRight, not ToolOnLeft.
		/// </summary>
		public Compensation LoopSide = Compensation.ToolOnLeft;
		public double LoopThreshold;
		public double LoopRadius;
		private QualityCombo qualityCombo1;
		public Quality DefaultQuality = Quality.Medium;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ManualForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must follow InitializeComponent, because it works on the form whose controls that
			// method creates.
			Translator.TranslateForm(this, true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null) {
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManualForm));
			this.RapidBtn = new System.Windows.Forms.Button();
			this.StartBtn = new System.Windows.Forms.Button();
			this.LineBtn = new System.Windows.Forms.Button();
			this.NextBtn = new System.Windows.Forms.Button();
			this.FollowToBtn = new System.Windows.Forms.Button();
			this.UndoBtn = new System.Windows.Forms.Button();
			this.DoneBtn = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.qualityCombo1 = new QualityCombo();
			this.SuspendLayout();
			// 
			// RapidBtn
			// 
			resources.ApplyResources(this.RapidBtn, ad.ajm.iii());
			this.RapidBtn.Name = ad.ajm.iii();
			this.RapidBtn.UseVisualStyleBackColor = true;
			this.RapidBtn.Click += new System.EventHandler(this.RapidBtn_Click);
			// 
			// StartBtn
			// 
			resources.ApplyResources(this.StartBtn, ad.ajm.iij());
			this.StartBtn.Name = ad.ajm.iij();
			this.StartBtn.UseVisualStyleBackColor = true;
			this.StartBtn.Click += new System.EventHandler(this.StartBtn_Click);
			// 
			// LineBtn
			// 
			resources.ApplyResources(this.LineBtn, ad.ajm.iik());
			this.LineBtn.Name = ad.ajm.iik();
			this.LineBtn.UseVisualStyleBackColor = true;
			this.LineBtn.Click += new System.EventHandler(this.LineBtn_Click);
			// 
			// NextBtn
			// 
			resources.ApplyResources(this.NextBtn, ad.ajm.iil());
			this.NextBtn.Name = ad.ajm.iil();
			this.NextBtn.UseVisualStyleBackColor = true;
			this.NextBtn.Click += new System.EventHandler(this.NextBtn_Click);
			// 
			// FollowToBtn
			// 
			resources.ApplyResources(this.FollowToBtn, ad.ajm.iim());
			this.FollowToBtn.Name = ad.ajm.iim();
			this.FollowToBtn.UseVisualStyleBackColor = true;
			this.FollowToBtn.Click += new System.EventHandler(this.FollowToBtn_Click);
			// 
			// UndoBtn
			// 
			resources.ApplyResources(this.UndoBtn, ad.ajm.iin());
			this.UndoBtn.Name = ad.ajm.iin();
			this.UndoBtn.UseVisualStyleBackColor = true;
			this.UndoBtn.Click += new System.EventHandler(this.UndoBtn_Click);
			// 
			// DoneBtn
			// 
			resources.ApplyResources(this.DoneBtn, ad.ajm.iio());
			this.DoneBtn.Name = ad.ajm.iio();
			this.DoneBtn.UseVisualStyleBackColor = true;
			this.DoneBtn.Click += new System.EventHandler(this.DoneBtn_Click);
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, ad.ajm.dlc());
			this.button1.Name = ad.ajm.dlc();
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// qualityCombo1
			// 
			resources.ApplyResources(this.qualityCombo1, ad.ajm.ftz());
			this.qualityCombo1.Name = ad.ajm.ftz();
			this.qualityCombo1.SelectedQuality = Quality.Medium;
			// 
			// ManualForm
			// 
			resources.ApplyResources(this, ad.ajm.dlf());
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.button1);
			this.Controls.Add(this.qualityCombo1);
			this.Controls.Add(this.DoneBtn);
			this.Controls.Add(this.UndoBtn);
			this.Controls.Add(this.FollowToBtn);
			this.Controls.Add(this.NextBtn);
			this.Controls.Add(this.LineBtn);
			this.Controls.Add(this.StartBtn);
			this.Controls.Add(this.RapidBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = ad.ajm.iip();
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ManualForm_FormClosing);
			this.Load += new System.EventHandler(this.ManualForm_Load);
			this.Shown += new System.EventHandler(this.ManualForm_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ManualForm_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Load is raised once per form instance, so a caller that changes CuttingActive later has
		/// to call UpdateGUI itself for the buttons to follow.
		/// </summary>
		private void ManualForm_Load(object sender, System.EventArgs e) {
			UpdateGUI();
		}

		/// <summary>
		/// Reloads the four loop settings from user config and uses the literal defaults for any
		/// missing key. It then enables Line, Next and FollowTo only while cutting is active, and
		/// Start only while it is not; Rapid, Undo and Done are left as they are.
		/// </summary>
		public void UpdateGUI() {
			// Lin-Loop -Toggels the Buttons on and off
			using(UserConfig uc = new UserConfig(ad.ajm.iid(), false, false)) {
				LoopActive = uc.Bool(ad.ajm.iie(), false);
				LoopThreshold = uc.Real(ad.ajm.iif(), 0.5235987755982988);
				LoopRadius = uc.Real(ad.ajm.iig(), 2);
				// The enum is stored as its int value, so it is cast back here.
				LoopSide = (Compensation)uc.Int(ad.ajm.iih(), (int)Compensation.ToolOnRight);
			}
			LineBtn.Enabled = CuttingActive;
			NextBtn.Enabled = CuttingActive;
			FollowToBtn.Enabled = CuttingActive;
			StartBtn.Enabled = !CuttingActive;
			StartPosition = FormStartPosition.Manual;
		} // End Fct UpdateGUI

		/// <summary>
		/// Hiding instead of closing keeps the instance and its fields alive, so the caller can
		/// still read CurrentMode afterwards.
		/// </summary>
		private void EndDlg(ManualMode mode) {
			CurrentMode = mode;
			Visible = false;						
		} // End Fct EndDlg

		internal Quality SelectedQuality {
			get { return qualityCombo1.SelectedQuality; }
		} // End Fct SelectedQuality

		private void RapidBtn_Click(object sender, System.EventArgs e) {
			EndDlg(ManualMode.Rapid);
		} // End Fct RapidBtn_Click

		private void StartBtn_Click(object sender, System.EventArgs e) {
			EndDlg(ManualMode.Start);
		} // End Fct StartBtn_Click

		private void LineBtn_Click(object sender, System.EventArgs e) {
			EndDlg(ManualMode.Line);
		} // End Fct LineBtn_Click

		private void NextBtn_Click(object sender, System.EventArgs e) {
			EndDlg(ManualMode.Next);
		} // End Fct NextBtn_Click

		private void FollowToBtn_Click(object sender, System.EventArgs e) {
			EndDlg(ManualMode.FollowTo);
		} // End Fct FollowToBtn_Click

		private void EventsBtn_Click(object sender, System.EventArgs e) {
			EndDlg(ManualMode.Events);
		} // End Fct EventsBtn_Click

		private void UndoBtn_Click(object sender, System.EventArgs e) {
			EndDlg(ManualMode.Undo);
		} // End Fc UndoBtn_Click

		private void DoneBtn_Click(object sender, System.EventArgs e) {
			EndDlg(ManualMode.Done);
		} // End Fct DoneBtn_Click

		private void CancelBtn_Click(object sender, System.EventArgs e) {
			EndDlg(ManualMode.Cancel);
		} // End Fct CancelBtn_Click
		
		/// <summary>
		/// Shown fires only the first time a form is displayed, so the quality reset and focus
		/// restore run once per instance. Modes with no case here leave the focus unchanged.
		/// </summary>
		private void ManualForm_Shown(object sender, System.EventArgs e) {
			qualityCombo1.SelectedQuality = DefaultQuality;
			switch(CurrentMode) {
				case ManualMode.Rapid: RapidBtn.Focus(); break;
				case ManualMode.Start: StartBtn.Focus(); break;
				case ManualMode.Line: LineBtn.Focus(); break;
				case ManualMode.Next: NextBtn.Focus(); break;
				case ManualMode.FollowTo: FollowToBtn.Focus(); break;
				case ManualMode.Undo: UndoBtn.Focus(); break;
				case ManualMode.Done: DoneBtn.Focus(); break;
			} // End Swith
		} // End Fct ManualForm_Shown

		/// <summary>
		/// KeyPreview is set, so Escape reaches this handler even while a button has focus, and it
		/// counts as a Cancel choice.
		/// </summary>
		private void ManualForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode==Keys.Escape) EndDlg(ManualMode.Cancel);
		} // End Fct ManualForm_KeyDown

		/// <summary>
		/// Opens LoopsForm with the current loop values and, when ShowDialog returns, saves
		/// whatever its controls hold; the dialog result is not checked.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e) {
			using(LoopsForm lf = new LoopsForm(LoopActive, LoopThreshold, LoopRadius, LoopSide)) {
				lf.ShowDialog();
				using(UserConfig uc = new UserConfig(ad.ajm.iid(), false, false)) {
					uc[ad.ajm.iie()] = LoopActive = lf.LoopEnabled.Checked;
					uc[ad.ajm.iif()] = LoopThreshold = lf.Threshold.Value;
					uc[ad.ajm.iig()] = LoopRadius = lf.Radius.Value;
					// The combo index is shifted by one to get the Compensation value, so index 0
					// stores 1. The same expression sets LoopSide on the next line, which keeps
					// the config and the field equal.
					uc[ad.ajm.iih()] = (int)((Compensation)lf.Uncomp.SelectedIndex + 1);
					LoopSide = (Compensation)lf.Uncomp.SelectedIndex + 1;
				}
			}
		} // End Fct button1_Click

		/// <summary>
		/// Cancelling the close and hiding turns the title-bar close into a hide. The form is
		/// therefore not disposed this way, and CurrentMode keeps its previous value.
		/// </summary>
		private void ManualForm_FormClosing(object sender, FormClosingEventArgs e) {
			e.Cancel = true;
			Visible = false;
		} // End Fct ManualForm_FormClosing
	} // End Class ManualForm
} // End NameSpace Cam2d2
