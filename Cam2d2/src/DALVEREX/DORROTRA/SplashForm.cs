/*
 * Shows a borderless, topmost splash bitmap at startup and closes it again. TryShow is the only
 * way to create the form, because the constructor is private. It closes the form after the
 * two-second timer fires or when the picture is clicked. The static IsShown flag is set just
 * before Show and cleared in FormClosed, so other code can tell whether the splash is on screen
 * without holding a reference to it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
	public class SplashForm : Form
	{
		private Bitmap bmp;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Timer timer1;

		/// <summary>
		/// This flag is static because TryShow creates the form and keeps no reference to it.
		/// </summary>
		public static bool IsShown;
		
		private SplashForm()
		{
			InitializeComponent();
			Translator.TranslateForm(this);
		}
		
		public static void TryShow()
		{
			// The shared folder comes first, so a bitmap there takes precedence over the one in
			// the resource folder; if neither file exists, nothing is shown.
			string path = CoreAPI.PathShared + "_DALVEREX_SPLASH.BMP";
			if (!System.IO.File.Exists(path)) {
				path = CoreAPI.PathRes + "_DALVEREX_SPLASH.BMP";
				if (!System.IO.File.Exists(path)) return;
			}
			
			// Any failure while loading or showing is swallowed, so startup goes on without a
			// splash.
			try {
				SplashForm frm = new SplashForm();
				frm.bmp = Bitmap.FromFile(path) as Bitmap;
				frm.pictureBox1.Image = frm.bmp;
				frm.Width = frm.bmp.Width;
				frm.Height = frm.bmp.Height;
				IsShown = true;
				frm.Show();
				// The timer starts only after Show, and with its 2000 ms interval it closes the
				// form about two seconds later.
				frm.timer1.Enabled = true;
				// DoEvents lets the new form paint before control returns to the caller.
				Application.DoEvents();
			} catch (Exception) {
				// not important, continue
			}
		}
		
		void pictureBox1_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
		void SplashForm_Click(object sender, System.EventArgs e)
		{
			
		}
		
		void timer1_Tick(object sender, System.EventArgs e)
		{
			// Stopping the timer first keeps it from ticking again.
			timer1.Enabled = false;
			Close();
		}

		void SplashForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			IsShown = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			this.panel1.Controls.Add(this.pictureBox1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
			this.timer1.Interval = 2000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SplashForm_FormClosed);
			this.Click += new System.EventHandler(this.SplashForm_Click);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
