/*
 * Maintains the list of custom applications, which are Lisp scripts and .API libraries, and the
 * toolbar buttons built from it. ReloadCustomApps rebuilds CoreAPI.LoadedApps by evaluating the
 * config file as Lisp, where each app-load form adds one entry, then appends library callbacks
 * that no form named, then recreates the buttons group by group. The dialog edits
 * CoreAPI.LoadedApps in place and keeps grid row i matched to list index i, because every handler
 * looks entries up by row index. Execute keeps copies so Cancel can restore them, while OK saves
 * the list and reloads it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DORROTRA.ILISP;
using DALVEREX.DORROTRA.RPTools;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// One app entry: the script or library path, the display name, the toolbar group, the icon,
	/// whether it gets a button (Used), and for libraries the callback taken from
	/// CoreAPI.DllCallbacks.
	/// </summary>
	public class LoadedApp
	{
		public string UniqueID;
		public string Name;
		public string Path;
		public Image Image;
		public string Group;
		public bool Used;
		public bool Isdll;
		public Action Callback;
		/// <summary>
		/// Copies each field; Image and Callback stay shared references, so a snapshot keeps the
		/// old values of fields that are later reassigned on the live entry.
		/// </summary>
		public LoadedApp(LoadedApp l)
		{
			UniqueID = l.UniqueID;
			Path = l.Path;
			Name = l.Name;
			Image = l.Image;
			Group = l.Group;
			Used = l.Used;
			Isdll = l.Isdll;
			Callback = l.Callback;
		}
		public LoadedApp(string path, string name, string group, Image image, bool used, bool isdll, Action a, string uniqueid)
		{
			UniqueID = uniqueid;
			Path = path;
			Name = name;
			Image = image;
			Group = group;
			Used = used;
			Isdll = isdll;
			Callback = a;
		}
		public override string ToString()
		{
			return Name;
		}
	}
	public class CommandAppLoad : Form, IUserCommand
	{
		/// <summary>
		/// Set to true by pictureBox1_Click after an icon is replaced.
		/// </summary>
		bool needs_toolbar_refresh;
		private IContainer components;
		private Button button2;
		private Button button3;
		private OpenFileDialog openFileDialog1;
		private OpenFileDialog openImageDialog;
		private SaveFileDialog saveFileDialog1;
		private DataGridView dataGridView1;
		private Button button8;
		private Button button7;
		private Button button10;
		private Button button11;
		private Button EditScriptBtn;
		private PictureBox pictureBox1;
		private DataGridViewCheckBoxColumn Column4;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column5;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column3;
		/// <summary>
		/// Copies of CoreAPI.LoadedApps taken when Execute opens the dialog; button3_Click puts
		/// them back so Cancel undoes edits made in place.
		/// </summary>
		List<LoadedApp> appList = new List<LoadedApp>();
        public CommandAppLoad()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }

		#region IUserCommand (+Command +DirectCommand?) implementieren
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.LoadApp;
			unique_id = "{325BCFF1-5FA0-4988-9D7A-7D4DE15EBC2E}";
		}
		#endregion
		/// <summary>
		/// Both Save and ReloadCustomApps use this path under CoreAPI.PathData.
		/// </summary>
		static string AppConfigFile
		{
			get
			{
				return CoreAPI.PathData + "/CustomApps.cfg";
			}
		}
		/// <summary>
		/// The snapshot is taken before the dialog opens, and the grid is filled in list order so
		/// that row indices match list indices.
		/// </summary>
		public void Execute()
		{
			appList.Clear();
			foreach (LoadedApp l in CoreAPI.LoadedApps)
			{
				appList.Add(new LoadedApp(l));
			}

			dataGridView1.Rows.Clear();
			foreach (LoadedApp l in CoreAPI.LoadedApps)
			{
				int item = dataGridView1.Rows.Add(new object[]{
					l.Used, 
					l.Name, 
					l.Path,
					l.Group,
					l.Isdll?"DLL":"LISP"});
				// Rows whose script or library file is missing on disk are shown in red.
				if (!File.Exists(l.Path)) dataGridView1.Rows[item].DefaultCellStyle.ForeColor = Color.Red;
			}
			UpdateImage();
			// Any result other than OK, including closing the window, restores the snapshot.
			if (ShowDialog() != DialogResult.OK)
				button3_Click(this, EventArgs.Empty);
		}


		/// <summary>
		/// Splits at the first '@': "Drill@Tools" gives name "Drill" and group "Tools", while
		/// "Drill" keeps its name and gets group LTF.APPS. An empty name yields no parts, so the
		/// name stays unchanged and the group is the default.
		/// </summary>
		internal static void SplitAppNameGroup(ref string name, out string group)
		{
			string[] a = name.Split(new Char[] { '@' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length >= 1)
				name = a[0];
			if (a.Length == 2)
				group = a[1];
			else
				group = LTF.APPS ;
		}
		/// <summary>
		/// Returns null for null input or for any decoding or image error, so bad icon text leaves
		/// the app without an image instead of stopping the load. The stream stays open, which
		/// Image.FromStream needs for the life of the image.
		/// </summary>
		private static Image Base64ToImage(string imageb64)
		{
			if (imageb64 == null) return null;
			try
			{
				MemoryStream ms = new MemoryStream(System.Convert.FromBase64String(imageb64));
				ms.Position = 0;
				return Image.FromStream(ms);
			}
			catch(Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// Refills the live list from the snapshot copies; the dialog's Cancel button and Execute
		/// both call it.
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			CoreAPI.LoadedApps.Clear();
			foreach (LoadedApp l in appList)
			{
				CoreAPI.LoadedApps.Add(l);
			}
            DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Save must run first, because ReloadCustomApps clears the list and rebuilds it from the
		/// file just written, which also refreshes the toolbar.
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			Save();
			ReloadCustomApps(true);
            DialogResult = DialogResult.OK;
		}
		void Save()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(";eems backup app list file");
			for (int i = 0 ; i < dataGridView1.Rows.Count ; i++)
			{
				// Checkbox state is copied into Used by row index, and a null cell counts as
				// unchecked.
				CoreAPI.LoadedApps[i].Used = (dataGridView1.Rows[i].Cells[0].Value != null) && (bool)dataGridView1.Rows[i].Cells[0].Value;
			}
			foreach(LoadedApp l in CoreAPI.LoadedApps)
			{
				// Each entry becomes one Lisp form of the shape (app-load "name@group" "path"
				// "image"-or-nil "id" 1/0), as ReloadCustomApps reads it back. Name and group are
				// joined with '@' so SplitAppNameGroup can separate them again on load.
				sb.Append("(app-load " + LispEngine.Prin1String(l.Name + "@" + l.Group) + " " + LispEngine.Prin1String(l.Path) + " ");
				// Entries without a Bitmap icon are written as '(), which app-load reads as nil
				// and so as no image.
				string imageb64 = ImageToBase64(l.Image);
				if (imageb64 == null)
					sb.Append("'() ");
				else
				{
					sb.Append(LispEngine.Prin1String(imageb64) + " ");
				}
				// Used is written as 1 or 0, and app-load treats only 1 as shown.
				sb.Append(LispEngine.Prin1String(l.UniqueID) + " " + (l.Used?"1":"0") + ")\n");
			}
			File.WriteAllText(AppConfigFile, sb.ToString());
			return;
		}
		/// <summary>
		/// Encodes a Bitmap as PNG Base64 with line breaks and returns null for any other image
		/// type. An encoding error shows its message and returns null, so that entry is saved
		/// without an icon.
		/// </summary>
		string ImageToBase64(Image image)
		{
			try
			{
				Bitmap d = image as Bitmap;
				if (d == null) return null;
				System.IO.MemoryStream ms = new System.IO.MemoryStream();
				d.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				ms.Position = 0;
				return System.Convert.ToBase64String(ms.ToArray(), Base64FormattingOptions.InsertLineBreaks);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
				return null;
			}
		}
		/// <summary>
		/// Replaces a PathRoot prefix with %ROOT%, then checks the result for the shared Appcode
		/// directory prefix and replaces that with %APPCODE%; other paths pass unchanged.
		/// </summary>
		static string ToMacro(string filename)
		{
			string apppath = Path.Combine(CoreAPI.PathShared, "Appcode") + Path.DirectorySeparatorChar;
			if (filename.StartsWith(CoreAPI.PathRoot)) filename = "%ROOT%" + filename.Substring(CoreAPI.PathRoot.Length);
			if (filename.StartsWith(apppath)) filename = "%APPCODE%" + filename.Substring(apppath.Length);
			return filename;
		}
		/// <summary>
		/// Reverses the prefixes: "%APPCODE%tool.lsp" becomes Path.Combine(PathShared, "Appcode",
		/// "tool.lsp"). Paths without a prefix pass unchanged.
		/// </summary>
		static string FromMacro(string macro)
		{
			if (macro.StartsWith("%ROOT%")) macro = Path.Combine(CoreAPI.PathRoot, macro.Substring("%ROOT%".Length));
			if (macro.StartsWith("%APPCODE%")) macro = Path.Combine(CoreAPI.PathShared, "Appcode", macro.Substring("%APPCODE%".Length));
			return macro;
		}

		/// <summary>
		/// The edit and move buttons are enabled only while a row is selected, and the picture box
		/// shows that entry's icon or nothing.
		/// </summary>
		void UpdateImage()
		{
			LoadedApp l = SelectedApp;
			if (l == null)
			{
				EditScriptBtn.Enabled = false;
				button7.Enabled = false;
				button8.Enabled = false;
				pictureBox1.Image = null;
				pictureBox1.Refresh();
				return;
			}
			EditScriptBtn.Enabled = true;
			button7.Enabled = true;
			button8.Enabled = true;
			pictureBox1.Image = l.Image;
			pictureBox1.Refresh();
		}
		internal static void ReloadCustomApps(bool update_layout)
		{
			// Disposing a control removes it from its parent, so the loop strips buttons from the
			// end until only the first numcontrols controls remain; a negative count is treated as
			// zero.
			int numcontrols = MainForm.AppToolbarNumControls;
			RPToolBarTabArea toolbararea = MainForm.AppToolbar;
			if (toolbararea == null)
				return;
			while (toolbararea.Controls.Count > Math.Max(0, numcontrols)) 
				toolbararea.Controls[toolbararea.Controls.Count - 1].Dispose();
			// Groups in the order they first appear in the file; this order decides the toolbar
			// layout.
			List<string> group_order = new List<string>();
			CoreAPI.LoadedApps.Clear();
			CoreAPI.DllCallbacks.Clear();
			LispEngine engine = new LispEngine();
			// Arguments are "name@group", path, an icon string or nil, then an optional id and an
			// optional used flag, which defaults to 1. The form always returns nil.
			engine.Defun("app-load", delegate(LispEngine L, Cons args)
			{
				string pathname = null;
				string imageb64 = null;
				string name = null, group;
				string uniqueid = "";
				object image64 = null;
				L.GetStringArg(ref args, ref name);
				L.GetStringArg(ref args, ref pathname);
				L.GetArg(ref args, ref image64, true);
				int used_int = 1;
				if (args != null) L.GetStringArg(ref args, ref uniqueid);
				if (args != null) L.GetIntArg(ref args, ref used_int);
				pathname = FromMacro(pathname);
				imageb64 = image64 as string;
				Image image = Base64ToImage(imageb64);
				SplitAppNameGroup(ref name, out group);
				if (group_order.IndexOf(group) < 0) group_order.Add(group);
				bool isdll = false;
				// Paths ending in .API, in any case, are loaded as libraries; if loading fails, or
				// no loaded callback has this id, the entry is dropped. The library's icon is used
				// only when the file gave none.
				if (pathname.ToUpperInvariant().EndsWith(".API"))
				{
					if (!CoreAPI.LoadAPILibrary(pathname))
						return null;
					isdll = true;
				}
				Action a = null;
				if (isdll)
				{
					foreach (DllAPIInfo info in CoreAPI.DllCallbacks)
					{
						if (info.UniqueId == uniqueid)
						{
							a = info.Callback;
							if (info.Img != null && imageb64 == null)
								image = info.Img;
							break;
						}
					}
				}
				if (isdll && a == null) return null;
				LoadedApp l = new LoadedApp(pathname, name, group, image, used_int == 1, isdll, a, uniqueid);
				CoreAPI.LoadedApps.Add(l);
				return null;
			});
			// Without a config file the list stays empty before the library pass below.
			if (File.Exists(AppConfigFile))
				engine.Load(AppConfigFile);
			// Every registered callback that no app-load form named is appended as a shown entry
			// in the default group. Buttons are only built for groups in group_order, so these get
			// buttons only when some form used that group name.
			foreach(DllAPIInfo info in CoreAPI.DllCallbacks)
			{
				bool found = false;
				foreach (LoadedApp l in CoreAPI.LoadedApps)
					if (l.UniqueID == info.UniqueId)
					{
						found = true;
						break;
					}
				if (!found)
				{
					LoadedApp l = new LoadedApp(info.File, info.Name, LTF.APPS, info.Img, true, true, info.Callback, info.UniqueId);
					CoreAPI.LoadedApps.Add(l);
				}
			}
			// Each shown entry in the group gets a button labelled with its list index as a
			// string; script entries also get a right-click edit item tagged with their path. A
			// group is finished only if it received a button.
			foreach (string group in group_order)
			{
				bool gfound = false; 
				for (int i = 0; i < CoreAPI.LoadedApps.Count; i++)
				{
					LoadedApp l = CoreAPI.LoadedApps[i];
					if (l.Used && l.Group == group)
					{
						gfound = true;
						RPToolButton button = toolbararea.AddButton(l.Name, l.Image, i.ToString(), true);
						button.Click += AppButtonClick;
						if (!l.Isdll)
						{
							ToolStripItem menu_item = button.AddRightMenuItem(LTF.EditScript, null);
							menu_item.Tag = l.Path;
							menu_item.Click += AppEditScriptClick;
						}
					}
				}
				if (gfound)
					toolbararea.FinishGroup(group);
			}
			if (update_layout)
				toolbararea.UpdateLayout();
		}
		/// <summary>
		/// Hands the tagged script path and an edit caption to MainForm, then runs the user command
		/// with that id.
		/// </summary>
		static void AppEditScriptClick(object sender, EventArgs e)
		{
			System.Windows.Forms.ToolStripMenuItem tsmi = sender as System.Windows.Forms.ToolStripMenuItem;
			if (tsmi == null) return;
			MainForm.SetAppToRun(tsmi.Tag as string, LTF.Edit + ": " + tsmi.Tag?.ToString());
			Program.MainForm.RunUserCommand("A8F56E78-16A7-426C-B5A6-BA11888AE424");
		}
		/// <summary>
		/// Hands the button's UniqueID and caption to MainForm, then runs the user command with
		/// that id.
		/// </summary>
		static void AppButtonClick(object sender, EventArgs e)
		{
			RPToolButton tb = sender as RPToolButton;
			if (tb == null) return;
			MainForm.SetAppToRun(tb.UniqueID, tb.Caption);
			Program.MainForm.RunUserCommand("{360C531F-AFD6-4469-8B64-AFD5739FAE5B}");
		}

		private void CommandAppLoad_KeyDown(object sender, KeyEventArgs e)
		{
		}

		private void CommandAppLoad_Load(object sender, EventArgs e)
		{
			
		}

		/// <summary>
		/// Creates the Appcode directory if it is missing, ignoring any failure, and starts the
		/// file dialog there. The duplicate check compares paths without regard to case.
		/// </summary>
		private void button10_Click(object sender, EventArgs e)
		{
			string dir = Path.Combine(CoreAPI.PathShared, "Appcode");
			if (!Directory.Exists(dir))
			{
				try
				{
					Directory.CreateDirectory(dir);
				}
				catch(Exception)
				{
				}
			}
			openFileDialog1.InitialDirectory = dir;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				string pname = openFileDialog1.FileName;
				foreach (LoadedApp l in CoreAPI.LoadedApps)
				{
					if (pname.ToUpperInvariant() == l.Path.ToUpperInvariant())
					{
						MessageBox.Show("File already loaded");
						return;
					}
				}
				// The dialog accepts names that do not exist yet, so a new script file is created
				// empty and added with its file name as the display name.
				if (pname.ToUpperInvariant().EndsWith(".LSP"))
				{
					if (!File.Exists(pname))
					{
						File.WriteAllText(pname, "");
					}
					LoadedApp l = new LoadedApp(pname, Path.GetFileNameWithoutExtension(pname), LTF.APPS, null, true, false, null, "");
					CoreAPI.LoadedApps.Add(l);
					int item = dataGridView1.Rows.Add(new object[]{
						l.Used, 
						l.Name, 
						l.Path,
						l.Group,
						l.Isdll?"DLL":"LISP"});
					dataGridView1.Rows[item].Selected = true;
					return;
				}
				if (pname.ToUpperInvariant().EndsWith(".API"))
				{
					if (!File.Exists(pname))
					{
						return;
					}
					// Only the callbacks that this load appended become entries: with 3 callbacks
					// before and 5 after, indices 3 and 4 are added.
					int oriapis = CoreAPI.DllCallbacks.Count;
					if (CoreAPI.LoadAPILibrary(pname))
					{
						for (int i = oriapis ; i < CoreAPI.DllCallbacks.Count ; i++)
						{
							DllAPIInfo d = CoreAPI.DllCallbacks[i];
							LoadedApp l = new LoadedApp(d.File, d.Name, LTF.APPS, d.Img, true, true, d.Callback, d.UniqueId);
							CoreAPI.LoadedApps.Add(l);
							int item = dataGridView1.Rows.Add(new object[]{
								l.Used, 
								l.Name, 
								l.Path,
								l.Group,
								l.Isdll?"DLL":"LISP"});
							dataGridView1.Rows[item].Selected = true;
						}
					}
					else
					{
						MessageBox.Show("DLL not valid");
					}
					return;
				}
				MessageBox.Show("Invalid file");
			}
		}
		/// <summary>
		/// Removes the same index from the list and from the grid. It then selects the row now at
		/// that position, or the new last row: deleting index 4 of 5 rows leaves 4 rows, so index 3
		/// is selected.
		/// </summary>
		private void button11_Click(object sender, EventArgs e)
		{
			DataGridViewRow l = CurrentRow;
			if (l == null) return;
			if (MessageBox.Show(LTF.AreYouSure, LTF.Delete, MessageBoxButtons.YesNo) == DialogResult.No) return;
			int curr = l.Index;
			CoreAPI.LoadedApps.RemoveAt(l.Index);
			dataGridView1.Rows.RemoveAt(l.Index);
			if (curr >= dataGridView1.Rows.Count) curr--;
			if (curr >= 0) dataGridView1.Rows[curr].Selected = true;
		}

		/// <summary>
		/// EditAppForm.Apply may replace the entry; the result goes back at the row's index, and
		/// the name and group cells are refreshed.
		/// </summary>
		private void EditScriptBtn_Click(object sender, EventArgs e)
		{
			if (CurrentRow == null) return;
			LoadedApp l = SelectedApp;
			if (EditAppForm.Apply(ref l))
			{
				CoreAPI.LoadedApps[CurrentRow.Index] = l;
				CurrentRow.Cells[1].Value = l.Name;
				CurrentRow.Cells[3].Value = l.Group;
				UpdateImage();
			}
		}
		/// <summary>
		/// MultiSelect is off, so at most one row is selected and this returns it.
		/// </summary>
		DataGridViewRow CurrentRow
		{
			get 
			{ 
				if (dataGridView1.SelectedRows.Count > 0) 
					return dataGridView1.SelectedRows[dataGridView1.SelectedRows.Count - 1]; 
				return null; 
			}
		}
		/// <summary>
		/// Relies on grid row order matching CoreAPI.LoadedApps.
		/// </summary>
		LoadedApp SelectedApp
		{
			get
			{
				if (CurrentRow == null) return null;
				return CoreAPI.LoadedApps[CurrentRow.Index];
			}
		}

		private void dataGridView1_SelectionChanged(object sender, EventArgs e)
		{
			UpdateImage();
		}

		/// <summary>
		/// Images that are not 32×32 are redrawn into a new 32×32 bitmap, so a 64×48 picture is
		/// squeezed without keeping its aspect ratio. The new icon changes the live entry and is
		/// written only on OK.
		/// </summary>
		private void pictureBox1_Click(object sender, EventArgs e)
		{
			LoadedApp l = SelectedApp;
			if (l == null) return;
			if (openImageDialog.ShowDialog() != DialogResult.OK) return;
			try
			{
				Image newimage = Image.FromFile(openImageDialog.FileName);
				if (newimage.Width != 32 || newimage.Height != 32)
				{
					Bitmap b = new Bitmap(32, 32);
					using (Graphics g = Graphics.FromImage(b))
					{
						g.InterpolationMode = InterpolationMode.HighQualityBicubic;
						g.DrawImage(newimage, 0, 0, 32, 32);
						newimage = b;
					}
				}
				l.Image = newimage;
				needs_toolbar_refresh = true;
				UpdateImage();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Swaps the entry with the one above and moves the same row object up; the top row stays
		/// put.
		/// </summary>
		private void button7_Click(object sender, EventArgs e)
		{
			DataGridViewRow r = CurrentRow;
			if (r == null) return;
			if (r.Index <= 0) return;
			int currrow = r.Index;
			LoadedApp l = CoreAPI.LoadedApps[currrow];
			CoreAPI.LoadedApps[currrow] = CoreAPI.LoadedApps[currrow - 1];
			CoreAPI.LoadedApps[currrow - 1] = l;
			DataGridViewRow r2 = dataGridView1.Rows[currrow];
			dataGridView1.Rows.RemoveAt(currrow);
			dataGridView1.Rows.Insert(currrow - 1, r2);
			dataGridView1.Rows[currrow - 1].Selected = true;
		}

		/// <summary>
		/// Swaps the entry with the one below and moves the same row object down; numrows is the
		/// last index, so the last row stays put.
		/// </summary>
		private void button8_Click(object sender, EventArgs e)
		{
			DataGridViewRow r = CurrentRow;
			if (r == null) return;
			int numrows = dataGridView1.Rows.Count - 1;
			if (r.Index >= numrows) return;
			int currrow = r.Index;
			LoadedApp l = CoreAPI.LoadedApps[currrow];
			CoreAPI.LoadedApps[currrow] = CoreAPI.LoadedApps[currrow + 1];
			CoreAPI.LoadedApps[currrow + 1] = l;
			DataGridViewRow r2 = dataGridView1.Rows[currrow];
			dataGridView1.Rows.RemoveAt(currrow);
			dataGridView1.Rows.Insert(currrow + 1, r2);
			dataGridView1.Rows[currrow + 1].Selected = true;
		}

		/// <summary>
		/// Only script entries whose file exists open in the Lisp editor, as a modal window.
		/// </summary>
		private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (CurrentRow == null) return;
			if (SelectedApp.Isdll) return;
			if (!File.Exists(SelectedApp.Path))
			{
				MessageBox.Show(LTF.FileNotFound);
				return;
			}
			Cam2d2.LispEditor.LispEditForm3.CreateForAppEdit(new Cam2d2.DORROTRALispEngine(), null, SelectedApp.Path).ShowDialog();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Column order is checkbox, name, path, group, type, which matches the arrays built in
		/// Execute and button10_Click; only the checkbox column can be edited.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CommandAppLoad));
			button2 = new Button();
			button3 = new Button();
			openFileDialog1 = new OpenFileDialog();
			openImageDialog = new OpenFileDialog();
			saveFileDialog1 = new SaveFileDialog();
			dataGridView1 = new DataGridView();
			Column4 = new DataGridViewCheckBoxColumn();
			Column1 = new DataGridViewTextBoxColumn();
			Column5 = new DataGridViewTextBoxColumn();
			Column2 = new DataGridViewTextBoxColumn();
			Column3 = new DataGridViewTextBoxColumn();
			button8 = new Button();
			button7 = new Button();
			button10 = new Button();
			button11 = new Button();
			EditScriptBtn = new Button();
			pictureBox1 = new PictureBox();
			((ISupportInitialize)dataGridView1).BeginInit();
			((ISupportInitialize)pictureBox1).BeginInit();
			SuspendLayout();
			// 
			// button2
			// 
			resources.ApplyResources(button2, "button2");
			button2.Name = "button2";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new EventHandler(button2_Click);
			// 
			// button3
			// 
			resources.ApplyResources(button3, "button3");
			button3.DialogResult = DialogResult.Cancel;
			button3.Name = "button3";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new EventHandler(button3_Click);
			// 
			// openFileDialog1
			// 
			openFileDialog1.CheckFileExists = false;
			openFileDialog1.DefaultExt = "lsp";
			resources.ApplyResources(openFileDialog1, "openFileDialog1");
			// 
			// openImageDialog
			// 
			openImageDialog.FileName = "openFileDialog2";
			resources.ApplyResources(openImageDialog, "openImageDialog");
			// 
			// saveFileDialog1
			// 
			resources.ApplyResources(saveFileDialog1, "saveFileDialog1");
			// 
			// dataGridView1
			// 
			dataGridView1.AllowUserToAddRows = false;
			dataGridView1.AllowUserToDeleteRows = false;
			dataGridView1.AllowUserToResizeRows = false;
			resources.ApplyResources(dataGridView1, "dataGridView1");
			dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView1.Columns.AddRange(new DataGridViewColumn[] { Column4, Column1, Column5, Column2, Column3 });
			dataGridView1.MultiSelect = false;
			dataGridView1.Name = "dataGridView1";
			dataGridView1.RowHeadersVisible = false;
			dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dataGridView1.CellDoubleClick += new DataGridViewCellEventHandler(dataGridView1_CellDoubleClick);
			dataGridView1.SelectionChanged += new EventHandler(dataGridView1_SelectionChanged);
			// 
			// Column4
			// 
			Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
			resources.ApplyResources(Column4, "Column4");
			Column4.Name = "Column4";
			// 
			// Column1
			// 
			resources.ApplyResources(Column1, "Column1");
			Column1.Name = "Column1";
			Column1.ReadOnly = true;
			Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column5
			// 
			Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(Column5, "Column5");
			Column5.Name = "Column5";
			Column5.ReadOnly = true;
			Column5.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			resources.ApplyResources(Column2, "Column2");
			Column2.Name = "Column2";
			Column2.ReadOnly = true;
			Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			resources.ApplyResources(Column3, "Column3");
			Column3.Name = "Column3";
			Column3.ReadOnly = true;
			Column3.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// button8
			// 
			resources.ApplyResources(button8, "button8");
			button8.Image = StdBtnIcons.Down1;
			button8.Name = "button8";
			button8.UseVisualStyleBackColor = true;
			button8.Click += new EventHandler(button8_Click);
			// 
			// button7
			// 
			resources.ApplyResources(button7, "button7");
			button7.Image = StdBtnIcons.Up1;
			button7.Name = "button7";
			button7.UseVisualStyleBackColor = true;
			button7.Click += new EventHandler(button7_Click);
			// 
			// button10
			// 
			resources.ApplyResources(button10, "button10");
			button10.Image = StdBtnIcons.add1;
			button10.Name = "button10";
			button10.UseVisualStyleBackColor = true;
			button10.Click += new EventHandler(button10_Click);
			// 
			// button11
			// 
			resources.ApplyResources(button11, "button11");
			button11.Image = StdBtnIcons.remove1;
			button11.Name = "button11";
			button11.UseVisualStyleBackColor = true;
			button11.Click += new EventHandler(button11_Click);
			// 
			// EditScriptBtn
			// 
			resources.ApplyResources(EditScriptBtn, "EditScriptBtn");
			EditScriptBtn.FlatAppearance.BorderSize = 0;
			EditScriptBtn.Image = StdBtnIcons.Edit;
			EditScriptBtn.Name = "EditScriptBtn";
			EditScriptBtn.UseVisualStyleBackColor = true;
			EditScriptBtn.Click += new EventHandler(EditScriptBtn_Click);
			// 
			// pictureBox1
			// 
			resources.ApplyResources(pictureBox1, "pictureBox1");
			pictureBox1.BorderStyle = BorderStyle.FixedSingle;
			pictureBox1.Name = "pictureBox1";
			pictureBox1.TabStop = false;
			pictureBox1.Click += new EventHandler(pictureBox1_Click);
			// 
			// CommandAppLoad
			// 
			AcceptButton = button2;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = button3;
			Controls.Add(pictureBox1);
			Controls.Add(EditScriptBtn);
			Controls.Add(button10);
			Controls.Add(button11);
			Controls.Add(button8);
			Controls.Add(button7);
			Controls.Add(dataGridView1);
			Controls.Add(button3);
			Controls.Add(button2);
			KeyPreview = true;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CommandAppLoad";
			ShowIcon = false;
			ShowInTaskbar = false;
			Load += new EventHandler(CommandAppLoad_Load);
			KeyDown += new KeyEventHandler(CommandAppLoad_KeyDown);
			((ISupportInitialize)dataGridView1).EndInit();
			((ISupportInitialize)pictureBox1).EndInit();
			ResumeLayout(false);
		}
	}
}
