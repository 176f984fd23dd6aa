/*
 * Lists the sample model files found in the Samples folder under CoreAPI.PathRes and returns the
 * chosen file's full path in SelectedFile. Each item shows the file's base name, with a same-named
 * .jpg as its thumbnail when one exists. The dict maps that base name back to the file name with
 * its extension, so the double-click and OK handlers rebuild the path from the item text.
 * Selecting an item reads a sibling .url file to fill the link label, and clicking the label
 * starts the stored link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
	public class SamplesForm : Form
	{
		private IContainer components;

		private ListView listView1;

		private ImageList imageList1;

		private Panel panel1;

		private Button button2;

		private Button button1;

		private LinkLabel linkLabel1;

		/// <summary>
		/// Stays empty when OK is pressed with nothing selected, because button1 closes the dialog
		/// with OK either way.
		/// </summary>
		public string SelectedFile = "";

		/// <summary>
		/// Keys are base names and values are file names with extension. Two samples sharing a base
		/// name, such as gear.prt and gear.dat, overwrite each other here, and both still add items
		/// with the same text.
		/// </summary>
		private Dictionary<string, string> dict = new Dictionary<string, string>();

		/// <summary>
		/// Empty means a click on the link label starts the label text itself.
		/// </summary>
		private string Link = "";

		public SamplesForm()
		{
			InitializeComponent();
		}

		private void SamplesForm_Load(object sender, EventArgs e)
		{
			linkLabel1.Text = "";
			linkLabel1.Enabled = false;
			try
			{
				// Any exception, such as a missing folder or an unreadable image, is swallowed by
				// the empty catch, and the list keeps whatever was added before it.
				string[] files = Directory.GetFiles(DALVEREX.DORROTRA.CoreAPI.PathRes + "Samples\\", "*.*");
				foreach (string file in files)
				{
					if (ValidModelFile(file))
					{
						string fileName = Path.GetFileName(file);
						string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file);
						string thumbnail = DALVEREX.DORROTRA.CoreAPI.PathRes + "Samples\\" + fileNameWithoutExtension + ".jpg";
						if (File.Exists(thumbnail))
						{
							Image image = Image.FromFile(thumbnail);
							if (image != null)
							{
								// The image key equals the item's image key, so the ListView finds
								// this thumbnail by name.
								imageList1.Images.Add(fileNameWithoutExtension, image);
								listView1.Items.Add(fileNameWithoutExtension, fileNameWithoutExtension);
							}
						}
						else
						{
							// "unknown" is the key given to the designer image at index 0.
							listView1.Items.Add(fileNameWithoutExtension, "unknown");
						}
						dict[fileNameWithoutExtension] = fileName;
					}
				}
			}
			catch
			{
			}
		}

		private bool ValidModelFile(string s)
		{
			// Upper-casing makes the check case-insensitive, for example "gear.prt" becomes
			// "GEAR.PRT" and matches ".PRT".
			s = s.ToUpper();
			string[] extensions = new string[8] { ".DAT", ".OCC", ".DOC", ".PRZ", ".PRT", ".BXP", ".BXS", ".BIS" };
			foreach (string extension in extensions)
			{
				if (s.EndsWith(extension))
				{
					return true;
				}
			}
			return false;
		}

		private void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (listView1.SelectedItems.Count < 1)
			{
				return;
			}
			ListViewItem listViewItem = listView1.SelectedItems[0];
			SelectedFile = DALVEREX.DORROTRA.CoreAPI.PathRes + "Samples\\" + dict[listViewItem.Text];
			// Setting DialogResult closes the modal dialog with OK.
			base.DialogResult = DialogResult.OK;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			if (listView1.SelectedItems.Count >= 1)
			{
				ListViewItem listViewItem = listView1.SelectedItems[0];
				SelectedFile = DALVEREX.DORROTRA.CoreAPI.PathRes + "Samples\\" + dict[listViewItem.Text];
			}
		}

		private void listView1_SelectedIndexChanged(object sender, EventArgs e)
		{
			Link = "";
			linkLabel1.Enabled = false;
			linkLabel1.Text = "";
			if (listView1.SelectedItems.Count < 1)
			{
				return;
			}
			ListViewItem listViewItem = listView1.SelectedItems[0];
			// For a selected "gear" backed by gear.prt, this looks for Samples\gear.url.
			string path = Path.ChangeExtension(DALVEREX.DORROTRA.CoreAPI.PathRes + "Samples\\" + dict[listViewItem.Text], ".url");
			if (File.Exists(path))
			{
				string[] lines = File.ReadAllLines(path);
				// With two or more lines, the first is the caption and the second is the target. A
				// single line serves as both. An empty file leaves the label disabled.
				if (lines.Length > 1)
				{
					linkLabel1.Text = lines[0];
					Link = lines[1];
					linkLabel1.Enabled = true;
				}
				else if (lines.Length != 0)
				{
					Link = lines[0];
					linkLabel1.Text = lines[0];
					linkLabel1.Enabled = true;
				}
			}
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (Link != "")
			{
				System.Diagnostics.Process.Start(Link);
			}
			else
			{
				System.Diagnostics.Process.Start(linkLabel1.Text);
			}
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cam2d2.Bev5xV2.SamplesForm));
			this.listView1 = new System.Windows.Forms.ListView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.panel1.SuspendLayout();
			base.SuspendLayout();
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.HideSelection = false;
			this.listView1.LargeImageList = this.imageList1;
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.SelectedIndexChanged += new System.EventHandler(listView1_SelectedIndexChanged);
			this.listView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(listView1_MouseDoubleClick);
			this.imageList1.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList1.ImageStream");
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "unknown");
			this.panel1.Controls.Add(this.linkLabel1);
			this.panel1.Controls.Add(this.button2);
			this.panel1.Controls.Add(this.button1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			resources.ApplyResources(this.button2, "button2");
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.button1, "button1");
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(button1_Click);
			resources.ApplyResources(this.linkLabel1, "linkLabel1");
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.TabStop = true;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkLabel1_LinkClicked);
			base.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CancelButton = this.button2;
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.panel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SamplesForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			base.Load += new System.EventHandler(SamplesForm_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
