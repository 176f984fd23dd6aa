/*
 * Shows a message as an underlined, hand-cursor label in a fixed dialog. Clicking the label passes
 * the stored help tag to CoreAPI.ShowHelpDoc, and the single OK button closes the form.
 */
using System;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Form that displays an alert and a hyperlink to the help page for that alert.
	/// </summary>
	public class LispAlertHelpForm : Form
	{
		private string helptag;
		private System.ComponentModel.IContainer components;
		private Label label1;
		private Button button1;

		/// <summary>
		/// Create a new <see cref="T:DALVEREX.DORROTRA.LispAlertHelpForm" /> with the given title (caption), message and help tag.
		/// </summary>
		/// <param name="caption">
		/// The caption.
		/// </param>
		/// <param name="message">
		/// The message.
		/// </param>
		/// <param name="helptag">
		/// The help tag.
		/// </param>
		public LispAlertHelpForm(string caption, string message, string helptag)
		{
			this.InitializeComponent();
			this.label1.Text = message;
			this.Text = caption;
			this.helptag = helptag;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// The button is both AcceptButton and CancelButton, so Enter and Escape also close the
			// dialog.
			base.Close();
		}

		private void label1_Click(object sender, EventArgs e)
		{
			CoreAPI.ShowHelpDoc(this.helptag);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.button1 = new Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Cursor = Cursors.Hand;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, 0);
			this.label1.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(407, 38);
			this.label1.TabIndex = 0;
			this.label1.Text = "Alert";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.label1.Click += new EventHandler(this.label1_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(177, 54);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 1;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			// 
			// LispAlertHelpForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.button1;
			this.ClientSize = new System.Drawing.Size(431, 87);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LispAlertHelpForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Alert";
			this.ResumeLayout(false);
		}
	}
}
