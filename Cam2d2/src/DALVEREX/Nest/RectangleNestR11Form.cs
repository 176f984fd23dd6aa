/*
 * A dialog that lists parts for rectangle nesting, lets the user set each part's quantity and
 * whether it may rotate, and picks the part spacing, start corner and direction. The caller adds
 * parts with AddPart and then shows the form. On Shown, the form resets its defaults, reloads the
 * user config and rebuilds the grid from parts. Grid rows hold the same R11Rect objects as parts,
 * so the editors change parts in place, and the selection drives the preview, the size label and
 * the world outline. The exit buttons copy control values into the public fields and hide the form
 * for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Cam2d2;
using static DALVEREX.DORROTRA.Format;

namespace DALVEREX.Nest
{
	/// <summary>
	/// Reports the user's choice through Action: 0 on first show, 1 from button12, 2 from button4,
	/// 3 from button3, and -1 from button2 or closing. The buttons only hide the form, so the
	/// caller can read the fields and show it again.
	/// </summary>
	public class RectangleNestR11Form:Form
	{
		/// <summary>
		/// Ordered by corner, then by direction, so that corner * 3 + direction picks the glyph.
		/// Five corners times three directions gives 15 entries.
		/// </summary>
		List<Bitmap> images = new List<Bitmap>();
		/// <summary>
		/// Shared with the grid rows by reference. The caller reads qty and rotate back from here
		/// after the form hides.
		/// </summary>
		public List<R11Rect> parts = new List<R11Rect>();
		Machine2 mac;
		Material2 mat;
		/// <summary>
		/// True only while dataGridView1_SelectionChanged loads a row into the editors.
		/// </summary>
		bool update;
		public int Action;
		public NestDirection direction = NestDirection.Auto;
		/// <summary>
		/// Set to the material spacing on each show. It takes the edited value only from button4 or
		/// button3.
		/// </summary>
		public double partdist;
		public bool removeparts;
		/// <summary>
		/// Written only by button4 and button3, so after any other exit, this and removeparts keep
		/// their values from an earlier run.
		/// </summary>
		public StartCorner corner;
		/// <summary>
		/// Kept apart from the dictionary in RectangleNestForm, so each dialog remembers its own
		/// spacing per drawing.
		/// </summary>
		private static Dictionary<DALVEREX.DORROTRA.Drawing, double> dists = new Dictionary<DORROTRA.Drawing, double>();

		private IContainer components;
		private CheckBox checkBox2;
		private Button button4;
		private Button button3;
		private Button button2;
		private Panel panel1;
		private DataGridView dataGridView1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private DORROTRA.UniEdit Quantity;
		private ComboBox Rotation;
		private Label label5;
		private Button button11;
		private Button button12;
		private Label label4;
		private PictureBox pictureBox1;
		private GroupBox groupBox2;
		private PictureBox pictureBox2;
		private DORROTRA.UniEdit PartDistance;
		private ComboBox Dir;
		private ComboBox Corner;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column4;

		public RectangleNestR11Form()
		{
			InitializeComponent();
			DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
			images.Add(Glyphs.left_bottom_to_top);
			images.Add(Glyphs.bottom_left_to_right);
			images.Add(Glyphs.bottom_left_auto);
			images.Add(Glyphs.right_bottom_to_top);
			images.Add(Glyphs.bottom_right_to_left);
			images.Add(Glyphs.bottom_right_auto);
			images.Add(Glyphs.right_top_to_bottom);
			images.Add(Glyphs.top_right_to_left);
			images.Add(Glyphs.top_right_auto);
			images.Add(Glyphs.left_top_to_bottom);
			images.Add(Glyphs.top_left_to_right);
			images.Add(Glyphs.top_left_auto);
			images.Add(Glyphs.auto_hor);
			images.Add(Glyphs.auto_ver);
			images.Add(Glyphs.auto_auto);
			// mat supplies the default spacing used in Shown.
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			// Read default settings
			using (var reg = new DALVEREX.DORROTRA.UserConfig("RectNest", false, false))
			{
				checkBox2.Checked = reg.Bool("Remove", true);
				// Dir is set before Corner, so the glyph goes to index 2 first (the corner still
				// counts as 0). Once Corner is set to 4, the glyph becomes 4 * 3 + 2 = 14,
				// auto_auto.
				Dir.SelectedIndex = reg.Int("Dir", 2);
				Corner.SelectedIndex = reg.Int("Corner", 4);
			}
		}

		/// <summary>
		/// A part whose Part is already listed is ignored, and the first entry's box and quantity
		/// stay. A negative quantity becomes 0. p.Data must be an EntityPart.
		/// </summary>
		public void AddPart(LinkListNode<DALVEREX.DORROTRA.Entity> p, Extents2d bb, int qty)
		{
			foreach(R11Rect r in parts)
				if(((r.n.Data as EntityPart).Part.Part) == ((p.Data as EntityPart).Part.Part))
					return;
			R11Rect pr = new R11Rect();
			pr.n = p;
			pr.name = (p.Data as EntityPart).Part.Part.Name;
			pr.qty = Math.Max(0, qty);
			pr.bb = bb;
			// New parts may rotate by default.
			pr.rotate = true;
			List<DALVEREX.DORROTRA.Entity> g = new List<Entity>();
			g.Add(p.Data as EntityPart);
			ImageDumper2 d = new ImageDumper2();
			// The preview is rendered once, at pictureBox1's size when the part is added.
			pr.img = d.CreateImage(g, pictureBox1.Width, pictureBox1.Height, 5, Color.Black, true, true);

			// No row appears until UpdatePartList runs, which Shown does.
			parts.Add(pr);
		}

		public void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
		{
			// Boxes are drawn from bb in world coordinates, so they line up with the drawing
			// whatever the grid order.
			e.Drawer.SetPen(false, 4, 0xFFFF00);
			for(int i = 0; i < dataGridView1.RowCount; i++)
			{
				if(dataGridView1.Rows[i].Selected)
				{
					// Column 0 holds the R11Rect itself.
					R11Rect rect = (R11Rect) dataGridView1.Rows[i].Cells[0].Value;
					e.Drawer.DrawWorldRectangle(rect.bb.Left, rect.bb.Bottom, rect.bb.Right, rect.bb.Top);
				}
			}
		}

		/// <summary>
		/// Hard defaults are set first, then user settings override them. Spacing comes from this
		/// drawing's remembered value, otherwise from the material.
		/// </summary>
		private void RectangleNestR11Form_Shown(object sender, EventArgs e)
		{
			Action = 0;
			PartDistance.Value = mat.PartDistance;
			// The field may show a remembered spacing below, but partdist stays at the material
			// value until a nest button is pressed.
			partdist = mat.PartDistance;
			Dir.SelectedIndex = 2;
			Corner.SelectedIndex = 4;
			// Read default settings
			using (var reg = new DALVEREX.DORROTRA.UserConfig("RectNest", false, false))
			{
				checkBox2.Checked = reg.Bool("Remove", true);
				Dir.SelectedIndex = reg.Int("Dir", 2);
				Corner.SelectedIndex = reg.Int("Corner", 4);
			}

			// Keyed by the CurrentDrawing object and static, so the value outlives this form
			// instance.
			if (dists.ContainsKey(DORROTRA.CoreAPI.CurrentDrawing))
				PartDistance.Value = dists[DORROTRA.CoreAPI.CurrentDrawing];
			else
				PartDistance.Value = mat.PartDistance;
			UpdatePartList();
		}

		public void UpdatePartList()
		{
			// Each row holds its part in the first cell, so the quantity and rotation handlers take
			// the part from the row whatever order the grid shows.
			dataGridView1.Rows.Clear();
			foreach(R11Rect r in parts)
			{
				// Column 2 shows text, not a bool; Rotation_SelectedIndexChanged writes the same
				// two strings.
				dataGridView1.Rows.Add(new object[]{r, r.qty, r.rotate ? LTF.Yes : LTF.No});
			}
			// e is null here, which the handler allows because it never reads e.
			dataGridView1_SelectionChanged(this, null);
		}

		private void dataGridView1_SelectionChanged(object sender, EventArgs e)
		{
			// Redraws so SystemEvents_OnRedrawWorld outlines the new selection.
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			int idx = -1;

			// With several rows selected, only the first selected row fills the editors, but edits
			// apply to all selected rows.
			if(dataGridView1.SelectedRows.Count > 0)
				idx = dataGridView1.SelectedRows[0].Index;

			R11Rect r = null;
			if(idx >= 0 && dataGridView1.Rows[idx].Cells[1].Value != null)
			{
				r = (R11Rect) dataGridView1.Rows[idx].Cells[0].Value;
				// Stops Rotation_SelectedIndexChanged from copying this row's value onto every
				// selected row.
				update = true;
				Quantity.Value = r.qty;
				Rotation.SelectedIndex = r.rotate ? 0 : 1;
				update = false;
			}

			if(r == null)
			{
				// Draws black directly on the control, since no part is selected to show.
				Graphics g = pictureBox1.CreateGraphics();
				g.Clear(Color.Black);
				g.Dispose();
				label4.Text = LTF.WidthxLength;
			}
			else
			{
				pictureBox1.Image = r.img;
				// Width and height use millimetres in a metric unit system and inches otherwise.
				string s1 = RealToString(r.bb.Width, UnitConverter.UnitSystem == UnitSystem.Metric ? UnitType.Millimeter : UnitType.Inch, true);
				string s2 = RealToString(r.bb.Height, UnitConverter.UnitSystem == UnitSystem.Metric ? UnitType.Millimeter : UnitType.Inch, true);

				label4.Text = s1 + LTF.X + s2;
			}
		}

		/// <summary>
		/// Runs when the editor loses focus after validation. Quantity allows no decimals and has a
		/// minimum of 0, so the cast keeps a non-negative whole number.
		/// </summary>
		private void Quantity_Validated(object sender, EventArgs e)
		{
			for(int i = 0; i < dataGridView1.RowCount; i++)
			{
				if(dataGridView1.Rows[i].Selected)
				{
					// Applies to every selected row.
					((R11Rect) dataGridView1.Rows[i].Cells[0].Value).qty = (int) Quantity.Value;
					dataGridView1.Rows[i].Cells[1].Value = (int) Quantity.Value;
				}
			}
		}

		private void Rotation_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(update)
				return;
			for(int i = 0; i < dataGridView1.RowCount; i++)
			{
				if(dataGridView1.Rows[i].Selected)
				{
					((R11Rect) dataGridView1.Rows[i].Cells[0].Value).rotate = Rotation.SelectedIndex == 0;
					dataGridView1.Rows[i].Cells[2].Value = Rotation.SelectedIndex == 0 ? LTF.Yes : LTF.No;
				}
			}
		}

		private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
		{
			// The grid blocks user row deletion, so this key and button11 are the only ways to
			// remove parts.
			if(e.KeyCode == Keys.Delete)
				DeleteParts();
		}

		/// <summary>
		/// Removes entries from parts by reference before removing the rows, so both lists keep the
		/// same order.
		/// </summary>
		void DeleteParts()
		{
			foreach(DataGridViewRow r in dataGridView1.SelectedRows)
			{
				// remove from parts list!
				R11Rect obj = (R11Rect) r.Cells[0].Value;
				// Matches by reference, so two entries with equal fields are never confused.
				for(int i = 0; i < parts.Count; i++)
					if(parts[i] == obj)
					{
						parts.RemoveAt(i);
						break;
					}
			}
			// When every row is selected, the grid is cleared in one call instead of row by row.
			if(dataGridView1.SelectedRows.Count == dataGridView1.Rows.Count)
				dataGridView1.Rows.Clear();
			else
			{
				foreach(DataGridViewRow r in dataGridView1.SelectedRows)
					dataGridView1.Rows.Remove(r);
			}
			// Refreshes the preview, label and outline for the new selection.
			dataGridView1_SelectionChanged(this, null);
		}

		private void button12_Click(object sender, EventArgs e)
		{
			// Saves no settings and reads no fields; the caller decides what 1 means.
			Action = 1;
			Hide();
		}

		void button2_Click(object sender, System.EventArgs e)
		{
			// button2 has DialogResult.OK, so on a modal form it also closes it, and FormClosing
			// runs again afterwards.
			SaveSettings();
			Action = -1;
		}

		void button11_Click(object sender, System.EventArgs e)
		{
			DeleteParts();
		}

		void button4_Click(object sender, System.EventArgs e)
		{
			// Identical to button3_Click except for the Action value.
			partdist = PartDistance.Value;
			// Combo indices are cast directly to the enums, so the item order in Corner and Dir
			// must match StartCorner and NestDirection.
			corner = (StartCorner) Corner.SelectedIndex;
			direction = (NestDirection) Dir.SelectedIndex;
			removeparts = checkBox2.Checked;
			Action = 2;
			// Stores the spacing for this drawing so the next Shown restores it.
			if (dists.ContainsKey(DORROTRA.CoreAPI.CurrentDrawing))
				dists[DORROTRA.CoreAPI.CurrentDrawing] = partdist;
			else
				dists.Add(DORROTRA.CoreAPI.CurrentDrawing, partdist);

			SaveSettings();
			Hide();
		}

		void button3_Click(object sender, System.EventArgs e)
		{
			partdist = PartDistance.Value;
			corner = (StartCorner) Corner.SelectedIndex;
			direction = (NestDirection) Dir.SelectedIndex;
			removeparts = checkBox2.Checked;
			Action = 3;
			if (dists.ContainsKey(DORROTRA.CoreAPI.CurrentDrawing))
				dists[DORROTRA.CoreAPI.CurrentDrawing] = partdist;
			else
				dists.Add(DORROTRA.CoreAPI.CurrentDrawing, partdist);

			SaveSettings();
			Hide();
		}

		void RectangleNestR11Form_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Any real close reports -1, even after a nest button has set another value and hidden
			// the form.
			Action = -1;
			SaveSettings();
		}

		/// <summary>
		/// Only the checkbox and the two combo indices are persisted. Spacing lives in dists for
		/// the session only.
		/// </summary>
		void SaveSettings()
		{
			// Save settings
			using (var reg = new DALVEREX.DORROTRA.UserConfig("RectNest", false, false))
			{
				reg["Remove"] = checkBox2.Checked;
				reg["Dir"] = Dir.SelectedIndex;
				reg["Corner"] = Corner.SelectedIndex;
			}
		}

		private void pictureBox2_MouseDown(object sender, MouseEventArgs e)
		{
			// Each click advances the direction. After the last direction it wraps to 0 and moves
			// to the next corner, so repeated clicks walk through all 15 glyphs. Example: corner
			// 4, direction 2 becomes corner 0, direction 0.
			if(Dir.SelectedIndex == 2)
			{
				Dir.SelectedIndex = 0;
				Corner.SelectedIndex = (Corner.SelectedIndex + 1) % 5;
			}
			else
				Dir.SelectedIndex = (Dir.SelectedIndex + 1) % 3;
		}

		private void Dir_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Shared by Dir and Corner, and an empty selection counts as 0. Example: corner 1,
			// direction 2 gives index 5, bottom_right_auto.
			int c = Corner.SelectedIndex;
			int d = Dir.SelectedIndex;
			if(c < 0)
				c = 0;
			if(d < 0)
				d = 0;
			int index = c * 3 + d;
			// Corner has five items and Dir has three, so index stays within 0 to 14, the range of
			// images.
			pictureBox2.Image = images[index];
		}

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The grid is read-only with full-row selection, so values change only through Quantity
		/// and Rotation. Dir and Corner share one handler, and pictureBox2 starts on the glyph for
		/// index 2.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RectangleNestR11Form));
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			checkBox2 = new CheckBox();
			button4 = new Button();
			button3 = new Button();
			button2 = new Button();
			panel1 = new Panel();
			groupBox2 = new GroupBox();
			pictureBox2 = new PictureBox();
			PartDistance = new DORROTRA.UniEdit();
			Dir = new ComboBox();
			Corner = new ComboBox();
			button11 = new Button();
			button12 = new Button();
			label4 = new Label();
			pictureBox1 = new PictureBox();
			Quantity = new DORROTRA.UniEdit();
			Rotation = new ComboBox();
			label5 = new Label();
			dataGridView1 = new DataGridView();
			Column1 = new DataGridViewTextBoxColumn();
			Column2 = new DataGridViewTextBoxColumn();
			Column4 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
			dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
			panel1.SuspendLayout();
			groupBox2.SuspendLayout();
			((ISupportInitialize) pictureBox2).BeginInit();
			((ISupportInitialize) pictureBox1).BeginInit();
			((ISupportInitialize) dataGridView1).BeginInit();
			SuspendLayout();
			// 
			// checkBox2
			// 
			resources.ApplyResources(checkBox2, "checkBox2");
			checkBox2.Name = "checkBox2";
			checkBox2.UseVisualStyleBackColor = true;
			// 
			// button4
			// 
			resources.ApplyResources(button4, "button4");
			button4.Name = "button4";
			button4.UseVisualStyleBackColor = true;
			button4.Click += new EventHandler(button4_Click);
			// 
			// button3
			// 
			resources.ApplyResources(button3, "button3");
			button3.Name = "button3";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new EventHandler(button3_Click);
			// 
			// button2
			// 
			button2.DialogResult = DialogResult.OK;
			resources.ApplyResources(button2, "button2");
			button2.Name = "button2";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new EventHandler(button2_Click);
			// 
			// panel1
			// 
			panel1.Controls.Add(groupBox2);
			panel1.Controls.Add(button11);
			panel1.Controls.Add(button12);
			panel1.Controls.Add(label4);
			panel1.Controls.Add(pictureBox1);
			panel1.Controls.Add(Quantity);
			panel1.Controls.Add(Rotation);
			panel1.Controls.Add(label5);
			panel1.Controls.Add(checkBox2);
			panel1.Controls.Add(button2);
			panel1.Controls.Add(button4);
			panel1.Controls.Add(button3);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(pictureBox2);
			groupBox2.Controls.Add(PartDistance);
			groupBox2.Controls.Add(Dir);
			groupBox2.Controls.Add(Corner);
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			// 
			// pictureBox2
			// 
			pictureBox2.Image = Glyphs.bottom_left_auto;
			resources.ApplyResources(pictureBox2, "pictureBox2");
			pictureBox2.Name = "pictureBox2";
			pictureBox2.TabStop = false;
			pictureBox2.MouseDown += new MouseEventHandler(pictureBox2_MouseDown);
			// 
			// PartDistance
			// 
			PartDistance.EditUnit = DORROTRA.UnitType.Millimeter;
			PartDistance.EditValue = 0D;
			resources.ApplyResources(PartDistance, "PartDistance");
			PartDistance.MinValue = 0D;
			PartDistance.MinValueEnabled = true;
			PartDistance.Name = "PartDistance";
			PartDistance.TextBackColor = SystemColors.Window;
			PartDistance.USEditUnit = DORROTRA.UnitType.Inch;
			// 
			// Dir
			// 
			Dir.DropDownStyle = ComboBoxStyle.DropDownList;
			Dir.FormattingEnabled = true;
			Dir.Items.AddRange(new object[] {resources.GetString("Dir.Items"), resources.GetString("Dir.Items1"), resources.GetString("Dir.Items2")});
			resources.ApplyResources(Dir, "Dir");
			Dir.Name = "Dir";
			Dir.SelectedIndexChanged += new EventHandler(Dir_SelectedIndexChanged);
			// 
			// Corner
			// 
			Corner.DropDownStyle = ComboBoxStyle.DropDownList;
			Corner.FormattingEnabled = true;
			Corner.Items.AddRange(new object[]
				{resources.GetString("Corner.Items"), resources.GetString("Corner.Items1"), resources.GetString("Corner.Items2"), resources.GetString("Corner.Items3"), resources.GetString("Corner.Items4")});
			resources.ApplyResources(Corner, "Corner");
			Corner.Name = "Corner";
			Corner.SelectedIndexChanged += new EventHandler(Dir_SelectedIndexChanged);
			// 
			// button11
			// 
			resources.ApplyResources(button11, "button11");
			button11.Name = "button11";
			button11.UseVisualStyleBackColor = true;
			button11.Click += new EventHandler(button11_Click);
			// 
			// button12
			// 
			resources.ApplyResources(button12, "button12");
			button12.Name = "button12";
			button12.UseVisualStyleBackColor = true;
			button12.Click += new EventHandler(button12_Click);
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// pictureBox1
			// 
			pictureBox1.BackColor = Color.Black;
			pictureBox1.BorderStyle = BorderStyle.Fixed3D;
			resources.ApplyResources(pictureBox1, "pictureBox1");
			pictureBox1.Name = "pictureBox1";
			pictureBox1.TabStop = false;
			// 
			// Quantity
			// 
			Quantity.DecimalPlaces = 0;
			Quantity.EditValue = 0D;
			resources.ApplyResources(Quantity, "Quantity");
			Quantity.MinValue = 0D;
			Quantity.MinValueEnabled = true;
			Quantity.Name = "Quantity";
			Quantity.TextBackColor = SystemColors.Window;
			Quantity.USDecimalPlaces = 0;
			Quantity.Validated += new EventHandler(Quantity_Validated);
			// 
			// Rotation
			// 
			Rotation.DropDownStyle = ComboBoxStyle.DropDownList;
			Rotation.FormattingEnabled = true;
			Rotation.Items.AddRange(new object[] {resources.GetString("Rotation.Items"), resources.GetString("Rotation.Items1")});
			resources.ApplyResources(Rotation, "Rotation");
			Rotation.Name = "Rotation";
			Rotation.SelectedIndexChanged += new EventHandler(Rotation_SelectedIndexChanged);
			// 
			// label5
			// 
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			// 
			// dataGridView1
			// 
			dataGridView1.AllowUserToAddRows = false;
			dataGridView1.AllowUserToDeleteRows = false;
			dataGridView1.AllowUserToResizeRows = false;
			dataGridViewCellStyle1.BackColor = Color.Beige;
			dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
			dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dataGridView1.BackgroundColor = SystemColors.Window;
			dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView1.Columns.AddRange(new DataGridViewColumn[] {Column1, Column2, Column4});
			resources.ApplyResources(dataGridView1, "dataGridView1");
			dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
			dataGridView1.Name = "dataGridView1";
			dataGridView1.ReadOnly = true;
			dataGridView1.RowHeadersVisible = false;
			dataGridView1.RowTemplate.Height = 24;
			dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dataGridView1.SelectionChanged += new EventHandler(dataGridView1_SelectionChanged);
			dataGridView1.KeyDown += new KeyEventHandler(dataGridView1_KeyDown);
			// 
			// Column1
			// 
			resources.ApplyResources(Column1, "Column1");
			Column1.Name = "Column1";
			Column1.ReadOnly = true;
			// 
			// Column2
			// 
			dataGridViewCellStyle2.Format = "N0";
			dataGridViewCellStyle2.NullValue = null;
			Column2.DefaultCellStyle = dataGridViewCellStyle2;
			resources.ApplyResources(Column2, "Column2");
			Column2.Name = "Column2";
			Column2.ReadOnly = true;
			// 
			// Column4
			// 
			resources.ApplyResources(Column4, "Column4");
			Column4.Name = "Column4";
			Column4.ReadOnly = true;
			// 
			// dataGridViewTextBoxColumn1
			// 
			resources.ApplyResources(dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			dataGridViewTextBoxColumn1.ReadOnly = true;
			// 
			// dataGridViewTextBoxColumn2
			// 
			dataGridViewCellStyle3.Format = "N0";
			dataGridViewCellStyle3.NullValue = null;
			dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle3;
			resources.ApplyResources(dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
			dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			// 
			// RectangleNestR11Form
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(dataGridView1);
			Controls.Add(panel1);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "RectangleNestR11Form";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosing += new FormClosingEventHandler(RectangleNestR11Form_FormClosing);
			Shown += new EventHandler(RectangleNestR11Form_Shown);
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			groupBox2.ResumeLayout(false);
			((ISupportInitialize) pictureBox2).EndInit();
			((ISupportInitialize) pictureBox1).EndInit();
			((ISupportInitialize) dataGridView1).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}
}
