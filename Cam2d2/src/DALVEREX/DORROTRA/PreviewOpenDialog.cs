/*
 * Shows a preview image and an info text for the file selected in an extended open-file dialog.
 * When the selected name changes, the dialog asks CoreAPI for a reader that can handle the file
 * and takes that reader's preview image and extra text. Wildcard patterns, folders, unknown file
 * types and files with no image get a gray placeholder with a cross. The refresh button, or the
 * ForceFilePreview setting, builds a preview through DIGFileIO for the last remembered file.
 * SetPreviewImage owns each image it receives and disposes the old one when a new one replaces it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CustomControls.Controls;
namespace DALVEREX.DORROTRA
{
	public class PreviewOpenDialog : OpenFileDialogEx
	{	
		/// <summary>
		/// The last name that passed the wildcard and folder checks, kept for button1_Click; it
		/// stays null until such a name arrives.
		/// </summary>
		string currentFileName;
		System.ComponentModel.IContainer components;
		System.Windows.Forms.GroupBox groupBox1;
		System.Windows.Forms.PictureBox pictureBox1;
		public System.Windows.Forms.Label ExInfoLabel;
		System.Windows.Forms.Button button1;
		
		public PreviewOpenDialog()
		{
			InitializeComponent();
			ExInfoLabel.Text = "";
		}

		public override void OnFileNameChanged(string filename)
		{
			// A name containing '*' is a filter pattern and a directory is not a file, so neither
			// gets a reader lookup.
			if (filename.Contains("*") || System.IO.Directory.Exists(filename)) {
				ClearPreview("");
				return;
			}
			currentFileName = filename;
			IFileReader filereaderHandler = CoreAPI.FindFileReaderForFile(filename, false);
			if (filereaderHandler == null) {
				ClearPreview("");
				return;
			}
			string extrainfo = "";
			Image im = filereaderHandler.GetPreviewImage(filename, ref extrainfo);
			if (im==null) {
				// try to read DIG/DXF anyway if specified
				if (CoreAPI.SystemVariables.ForceFilePreview) {
					// button1_Click reads currentFileName, which was set just above, so the forced
					// preview is for this file; the reader's extra text is dropped because the
					// forced path shows "".
					this.button1_Click(this, new EventArgs());
				} else {
					ClearPreview(extrainfo);
				}
				return;
			}
			SetPreviewImage(im, extrainfo);
		}
		
		public override void OnFolderNameChanged(string folderName)
		{
			ClearPreview("");
		}
		
		public void ClearPreview(string extrainfo)
		{
			// A new 200x150 bitmap is needed on every call, because SetPreviewImage disposes
			// whatever image the picture box held before; the two lines from corner to corner draw
			// the cross.
			Bitmap bm1 = new Bitmap(200,150);
			using (Graphics g = Graphics.FromImage(bm1)) {
				g.Clear(Color.Gray);
				g.DrawLine(Pens.Black, 0,0,200,150);
				g.DrawLine(Pens.Black, 200,0,0,150);
			}
			SetPreviewImage(bm1, extrainfo);
		}

		void SetPreviewImage(Image img, string extrainfo)
		{
			// The old image is disposed here, so an image passed in must not be used by the caller
			// afterwards.
			if (pictureBox1.Image!=null) {
				pictureBox1.Image.Dispose();
				pictureBox1.Image = null;
			}
			pictureBox1.Image = img;
			pictureBox1.Invalidate();
			if (extrainfo==null) {
				ExInfoLabel.Text = "";
			} else {
				ExInfoLabel.Text = extrainfo;
			}
		}
		
		void button1_Click(object sender, EventArgs e)
		{
			if (currentFileName==null) return;
			IFileReader filereaderHandler = CoreAPI.FindFileReaderForFile(currentFileName, false);
			if (filereaderHandler == null) {
				ClearPreview("");
				return;
			}
			Image im = DIGFileIO.DefaultForcePreviewImage(currentFileName);
			if (im==null) {
				ClearPreview("");
				return;
			}
			SetPreviewImage(im, "");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components!=null )
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.ExInfoLabel = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Location = new System.Drawing.Point(0, 30);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(211, 189);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Preview";
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(3, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(205, 170);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.ExInfoLabel.AutoSize = true;
			this.ExInfoLabel.Location = new System.Drawing.Point(3, 238);
			this.ExInfoLabel.Name = "ExInfoLabel";
			this.ExInfoLabel.Size = new System.Drawing.Size(16, 13);
			this.ExInfoLabel.TabIndex = 1;
			this.ExInfoLabel.Text = ad.ajm.hyl();
			this.button1.Image = DALVEREX.DORROTRA.Properties.Resources.refresh_icon;
			this.button1.Location = new System.Drawing.Point(173, 225);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(38, 38);
			this.button1.TabIndex = 2;
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.ExInfoLabel);
			this.Controls.Add(this.groupBox1);
			this.Name = "PreviewOpenDialog";
			this.Size = new System.Drawing.Size(216, 270);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
