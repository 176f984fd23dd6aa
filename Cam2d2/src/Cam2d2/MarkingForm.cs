/*
 * Lets the user pick a marking attribute from an editable list and start a single or multiple
 * marking action, optionally as special marking. On Shown it fills the list, check boxes and radio
 * buttons from user config and the current machine. On every close, OK or Cancel alike, it writes
 * all of them back to the same config keys. OK and button3 differ only in the MarkingAction they
 * record before setting DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Summary description for MarkingForm.
	/// </summary>
	public class MarkingForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OkBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		internal System.Windows.Forms.CheckBox ExcludeContours;
		internal System.Windows.Forms.CheckBox ConnectToPart;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		internal System.Windows.Forms.ComboBox AttribCombo;
		/// <summary>
		/// Set only by OK or button3; after Cancel it keeps whatever value it had before.
		/// </summary>
		public MarkingAction Action;
		public bool SpecialMarking;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MarkingForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Translator.TranslateForm(this, true);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkingForm));
			this.OkBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.AttribCombo = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.ExcludeContours = new System.Windows.Forms.CheckBox();
			this.ConnectToPart = new System.Windows.Forms.CheckBox();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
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
			resources.ApplyResources(this.CancelBtn, ad.ajm.dkq());
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Name = ad.ajm.dkq();
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// AttribCombo
			// 
			resources.ApplyResources(this.AttribCombo, ad.ajm.ijb());
			this.AttribCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.AttribCombo.FormattingEnabled = true;
			this.AttribCombo.Name = ad.ajm.ijb();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, ad.ajm.dlb());
			this.label1.Name = ad.ajm.dlb();
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, ad.ajm.dlc());
			this.button1.Name = ad.ajm.dlc();
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, ad.ajm.dky());
			this.button2.Name = ad.ajm.dky();
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, ad.ajm.dku());
			this.button3.Name = ad.ajm.dku();
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// ExcludeContours
			// 
			resources.ApplyResources(this.ExcludeContours, ad.ajm.ijc());
			this.ExcludeContours.Checked = true;
			this.ExcludeContours.CheckState = System.Windows.Forms.CheckState.Checked;
			this.ExcludeContours.Name = ad.ajm.ijc();
			this.ExcludeContours.UseVisualStyleBackColor = true;
			// 
			// ConnectToPart
			// 
			resources.ApplyResources(this.ConnectToPart, ad.ajm.ijd());
			this.ConnectToPart.Checked = true;
			this.ConnectToPart.CheckState = System.Windows.Forms.CheckState.Checked;
			this.ConnectToPart.Name = ad.ajm.ijd();
			this.ConnectToPart.UseVisualStyleBackColor = true;
			// 
			// radioButton1
			// 
			resources.ApplyResources(this.radioButton1, ad.ajm.dtg());
			this.radioButton1.Name = ad.ajm.dtg();
			this.radioButton1.TabStop = true;
			this.radioButton1.UseVisualStyleBackColor = true;
			// 
			// radioButton2
			// 
			resources.ApplyResources(this.radioButton2, ad.ajm.dtf());
			this.radioButton2.Name = ad.ajm.dtf();
			this.radioButton2.TabStop = true;
			this.radioButton2.UseVisualStyleBackColor = true;
			// 
			// MarkingForm
			// 
			this.AcceptButton = this.OkBtn;
			resources.ApplyResources(this, ad.ajm.dlf());
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.radioButton1);
			this.Controls.Add(this.ExcludeContours);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.ConnectToPart);
			this.Controls.Add(this.AttribCombo);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OkBtn);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = ad.ajm.ije();
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MarkingForm_FormClosing);
			this.Shown += new System.EventHandler(this.MarkingForm_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void OkBtn_Click(object sender, System.EventArgs e) {
			// radioButton2 can be checked only when the machine allows special marking; see
			// MarkingForm_Shown.
			SpecialMarking = radioButton2.Checked;
			Action = MarkingAction.Multi;
			DialogResult = DialogResult.OK;
		}

		private void CancelBtn_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Runs on every close, Cancel included, so list edits and check box changes are saved even
		/// when no marking action is chosen.
		/// </summary>
		private void MarkingForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
			using(UserConfig uc = new UserConfig(ad.ajm.iiy(), false, false)) {
				// All items are joined into one string under a single key; MarkingForm_Shown
				// splits that string again on ';'.
				string[] attribs = new string[AttribCombo.Items.Count];
				for(int i=0;i<AttribCombo.Items.Count;i++) {
					attribs[i] = AttribCombo.Items[i].ToString();
				}
				string s = string.Join(ad.ajm.ejy(), attribs);
				uc[ad.ajm.hyo()] = s;
				uc[ad.ajm.ico()] = ConnectToPart.Checked;
				uc[ad.ajm.iiz()] = ExcludeContours.Checked;
				uc[ad.ajm.grx()] = AttribCombo.Text;
                // Saved as the negation of radioButton1; MarkingForm_Shown reads it back to decide
                // whether to check radioButton2.
                uc[ad.ajm.ija()] = !radioButton1.Checked;
			}
		}

		private void AttributeCombo_Load(object sender, System.EventArgs e) {
		
		}

		private void button3_Click(object sender, System.EventArgs e) {			
			SpecialMarking = radioButton2.Checked;
			Action = MarkingAction.Single;
			DialogResult = DialogResult.OK;
		}

		private void button1_Click(object sender, System.EventArgs e) {
			string s = ad.ajm.dkb();
			if (DALVEREX.DORROTRA.InputStringForm.Show(LTF.Attribute, ad.ajm.dkb(), ref s, false,false, false)) {
				// Semicolons become commas because the saved list is split on ';' when the form is
				// shown again, which would otherwise turn this entry into several.
				s = s.Replace(';', ',');
				// Items.Add makes no duplicate check and returns the new item's position, which is
				// then selected.
				int index = AttribCombo.Items.Add(s);
				AttribCombo.SelectedIndex = index;
			} // End If Show
		}

		private void button2_Click(object sender, System.EventArgs e) {
			int index = AttribCombo.SelectedIndex;
			if (index>=0) {
				AttribCombo.Items.RemoveAt(index);
				// Moves the selection to a neighbour. Removing index 2 of 3 items leaves 2 items,
				// so the index drops to 1; removing the only item gives -1, and nothing is
				// selected.
				if (index>=AttribCombo.Items.Count) index--;
				if (index>=0) AttribCombo.SelectedIndex = index;
			} // End If Count
		}

		private void MarkingForm_Shown(object sender, System.EventArgs e) {
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
            // radioButton1 is the default; the saved flag can switch to radioButton2 only when the
            // machine allows it.
            radioButton1.Checked = true;
            radioButton2.Enabled = mac.MarkingSpecial;
            // Cleared first so the list holds only the entries from the saved string.
            AttribCombo.Items.Clear();
            using (UserConfig uc = new UserConfig(ad.ajm.iiy(), false, false)) {
                if (uc.Bool(ad.ajm.ija(), false) && radioButton2.Enabled) radioButton2.Checked = true;
                string s = uc.String(ad.ajm.hyo(), ad.ajm.dkb());
                string[] attribs = s.Split(';');
                AttribCombo.Items.AddRange(attribs);
                ConnectToPart.Checked = uc.Bool(ad.ajm.ico(), true);
                ExcludeContours.Checked = uc.Bool(ad.ajm.iiz(), true);
                string attrib = uc.String(ad.ajm.grx(), ad.ajm.dkb());
                // IndexOf returns -1 when the saved attribute is no longer in the list, which
                // leaves the combo with no selection.
                AttribCombo.SelectedIndex = AttribCombo.Items.IndexOf(attrib);
            }
        } // End Fct MarkingForm_Shown
	}
}
