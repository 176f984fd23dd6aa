/*
 * A Windows Forms dialog that collects circle parts with quantities and lets the user choose
 * spacing, a start corner and a nest direction, then reports the choice through public fields and
 * Action. AddPart fills the parts list, UpdatePartList copies it into the grid, and selection
 * changes drive the part preview, the size label and the Quantity box. Start corner and direction
 * come from two combos whose indices pick one of fifteen preview glyphs. The form is hidden rather
 * than closed by its action buttons, so the caller reads Action and the copied values afterwards.
 * Combo and checkbox choices persist through UserConfig, while spacing is kept per drawing in a
 * static dictionary.
 */
namespace DALVEREX.Nest;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

public class CircleNestForm : Form
{
	/// <summary>
	/// Result code for the caller: 0 when shown, 1 from button12, 2 from button4, 3 from button3,
	/// and -1 from button2 or when the window closes.
	/// </summary>
	public int Action;

	/// <summary>
	/// Set from the material on Shown and from PartDistance when button4 or button3 is clicked.
	/// </summary>
	public double partdist;

	/// <summary>
	/// Copied from checkBox2 only by button4 and button3.
	/// </summary>
	public bool removeparts;

	private Machine2 mac;

	private Material2 mat;

	private List<Bitmap> images = new List<Bitmap>();

	/// <summary>
	/// Each entry is also the value of the first cell in its grid row, which is how handlers get
	/// from a row back to its part.
	/// </summary>
	public List<R11Rect> parts = new List<R11Rect>();

	/// <summary>
	/// Stays Auto until button4 or button3 casts Dir.SelectedIndex to it, so combo position maps
	/// straight to the enum value.
	/// </summary>
	public NestDirection direction = NestDirection.Auto;

	/// <summary>
	/// Cast from Corner.SelectedIndex by button4 and button3, the same way as direction.
	/// </summary>
	public StartCorner corner;

	/// <summary>
	/// Static, so the spacing per drawing outlives this form and is shared by all its instances
	/// until the process ends.
	/// </summary>
	private static Dictionary<Drawing, double> dists = new Dictionary<Drawing, double>();

	private IContainer components = null;

	private CheckBox checkBox2;

	private Button button4;

	private Button button3;

	private Button button2;

	private Panel panel1;

	private DataGridView dataGridView1;

	private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

	private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

	private UniEdit Quantity;

	private Button button11;

	private Button button12;

	private Label label4;

	private PictureBox pictureBox1;

	private GroupBox groupBox2;

	private PictureBox pictureBox2;

	private UniEdit PartDistance;

	private ComboBox Dir;

	private ComboBox Corner;

	private DataGridViewTextBoxColumn Column1;

	private DataGridViewTextBoxColumn Column2;

	public CircleNestForm()
	{
		InitializeComponent();
		Translator.TranslateForm(this, true);
		// The order of these fifteen glyphs must match the corner*3+direction index in
		// Dir_SelectedIndexChanged; inserting or reordering one shifts every preview.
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
		// mat supplies the default part spacing used in the Shown handler.
		CamAPI.GetMatMacOrDefault(out mat, out mac);
		using (UserConfig userConfig = new UserConfig(ad.ajm.jrq(), false, false))
		{
			checkBox2.Checked = userConfig.Bool(ad.ajm.jrr(), true);
			// Setting SelectedIndex fires Dir_SelectedIndexChanged, so the preview glyph is chosen
			// here already.
			Dir.SelectedIndex = userConfig.Int(ad.ajm.fvy(), 2);
			Corner.SelectedIndex = userConfig.Int(ad.ajm.hcv(), 4);
		}
	}

	/// <summary>
	/// Rows for added parts appear only after UpdatePartList, which the Shown handler calls.
	/// </summary>
	public void AddPart(LinkListNode<Entity> p, Circle2d c,
		int qty)
	{
		// A part already in the list is skipped, so calling again with a new quantity changes
		// nothing.
		foreach (R11Rect part in parts)
		{
			// Parts are matched by reference on the inner Part object, not by name.
			if ((p.Data as EntityPart).Part.Part == (part.n.Data as EntityPart).Part.Part)
			{
				return;
			}
		}
		R11Rect r = new R11Rect();
		r.area = (p.Data as EntityPart).Part.Part.Original.Area;
		r.n = p;
		r.c = c;
		r.name = (p.Data as EntityPart).Part.Part.Name;
		// Negative quantities are stored as zero.
		r.qty = Math.Max(0, qty);
		// The circle's extents are used both for the world highlight and for the width and height
		// label.
		r.bb = c.Extents;
		r.rotate = true;
		List<Entity> list = new List<Entity>();
		list.Add(p.Data as EntityPart);
		ImageDumper2 imageDumper = new ImageDumper2();
		// The preview is rendered once at the picture box's current size and reused on every later
		// selection.
		r.img = imageDumper.CreateImage(list, pictureBox1.Width, pictureBox1.Height, 5, Color.Black, true, true);
		parts.Add(r);
	}

	/// <summary>
	/// Outlines the bounding box of every selected grid row in world coordinates, not only the
	/// first one.
	/// </summary>
	public void SystemEvents_OnRedrawWorld(object sender,
		RedrawEventArgs e)
	{
		e.Drawer.SetPen(false, 4, 16776960);
		for (int i = 0; i < dataGridView1.RowCount; i++)
		{
			if (dataGridView1.Rows[i].Selected)
			{
				Extents2d bBox = (dataGridView1.Rows[i].Cells[0].Value as R11Rect).bb;
				e.Drawer.DrawWorldRectangle(bBox.Left, bBox.Bottom, bBox.Right, bBox.Top);
			}
		}
	}

	private void RectangleNestR11Form_Shown(object sender, EventArgs e)
	{
		// Reset on each showing so a code from an earlier display does not carry over.
		Action = 0;
		PartDistance.Value = mat.PartDistance;
		partdist = mat.PartDistance;
		// These defaults hold only if the user config has no stored values.
		Dir.SelectedIndex = 2;
		Corner.SelectedIndex = 4;
		using (UserConfig userConfig = new UserConfig(ad.ajm.jrq(), false, false))
		{
			checkBox2.Checked = userConfig.Bool(ad.ajm.jrr(), true);
			Dir.SelectedIndex = userConfig.Int(ad.ajm.fvy(), 2);
			Corner.SelectedIndex = userConfig.Int(ad.ajm.hcv(), 4);
		}
		// A spacing stored for this drawing overrides the material default set just above.
		if (dists.ContainsKey(CoreAPI.CurrentDrawing))
		{
			PartDistance.Value = dists[CoreAPI.CurrentDrawing];
		}
		else
		{
			PartDistance.Value = mat.PartDistance;
		}
		UpdatePartList();
	}

	/// <summary>
	/// Rebuilds the grid from parts, dropping any rows not in the list.
	/// </summary>
	public void UpdatePartList()
	{
		dataGridView1.Rows.Clear();
		foreach (R11Rect part in parts)
		{
			dataGridView1.Rows.Add(part, part.qty);
		}
		// Called directly so the preview and label follow the refilled grid; the handler ignores
		// its arguments.
		dataGridView1_SelectionChanged(this, null);
	}

	private void dataGridView1_SelectionChanged(object sender, EventArgs e)
	{
		// A redraw is requested on every selection change, including the direct calls from
		// UpdatePartList and DeleteParts.
		CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		int row = -1;
		if (dataGridView1.SelectedRows.Count > 0)
		{
			// With several rows selected, only the first one drives the preview, label and
			// Quantity.
			row = dataGridView1.SelectedRows[0].Index;
		}
		R11Rect r11Rect = null;
		// A row whose quantity cell is empty is treated like no selection.
		if (row >= 0 && dataGridView1.Rows[row].Cells[1].Value != null)
		{
			r11Rect = dataGridView1.Rows[row].Cells[0].Value as R11Rect;
			Quantity.Value = r11Rect.qty;
		}
		if (r11Rect == null)
		{
			// Painted directly rather than through Image, so the previous part image stays set and
			// can show again on the next repaint.
			Graphics graphics = pictureBox1.CreateGraphics();
			graphics.Clear(Color.Black);
			graphics.Dispose();
			label4.Text = ad.ajm.dkb();
		}
		else
		{
			pictureBox1.Image = r11Rect.img;
			// One decimal place for metric units, none for inch.
			string arg = Format.RealToString(r11Rect.bb.Width, (UnitConverter.UnitSystem != UnitSystem.USInch) ? 1 : 0, true);
			string arg2 = Format.RealToString(r11Rect.bb.Height, (UnitConverter.UnitSystem != UnitSystem.USInch) ? 1 : 0, true);
			label4.Text = arg + ad.ajm.jrs() + arg2;
		}
	}

	/// <summary>
	/// Applies the quantity to every selected row, updating both the part object and the visible
	/// cell; the cast drops any fraction.
	/// </summary>
	private void Quantity_Validated(object sender, EventArgs e)
	{
		for (int i = 0; i < dataGridView1.RowCount; i++)
		{
			if (dataGridView1.Rows[i].Selected)
			{
				// Each row holds its part in the first cell, so the part is taken from the row and
				// stays correct whatever order the grid shows.
				(dataGridView1.Rows[i].Cells[0].Value as R11Rect).qty = (int)Quantity.Value;
				dataGridView1.Rows[i].Cells[1].Value = (int)Quantity.Value;
			}
		}
	}

	private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Delete)
		{
			DeleteParts();
		}
	}

	private void DeleteParts()
	{
		// Removal is by reference, so only the entry shown in that row goes, even if another entry
		// looks equal.
		foreach (DataGridViewRow selectedRow in dataGridView1.SelectedRows)
		{
			R11Rect r11Rect = selectedRow.Cells[0].Value as R11Rect;
			for (int i = 0; i < parts.Count; i++)
			{
				if (parts[i] == r11Rect)
				{
					parts.RemoveAt(i);
					break;
				}
			}
		}
		// Removing every selected row one by one would change the selection during enumeration, so
		// a full selection clears the grid in one step.
		if (dataGridView1.SelectedRows.Count == dataGridView1.Rows.Count)
		{
			dataGridView1.Rows.Clear();
		}
		else
		{
			foreach (DataGridViewRow selectedRow2 in dataGridView1.SelectedRows)
			{
				dataGridView1.Rows.Remove(selectedRow2);
			}
		}
		dataGridView1_SelectionChanged(this, null);
	}

	private void button12_Click(object sender, EventArgs e)
	{
		// Hide rather than close keeps the form, its part list and Action readable by the caller.
		Action = 1;
		base.Hide();
	}

	/// <summary>
	/// Does not hide the form itself; the button's DialogResult is set to OK in
	/// InitializeComponent.
	/// </summary>
	private void button2_Click(object sender, EventArgs e)
	{
		SaveSettings();
		Action = -1;
	}

	private void button11_Click(object sender, EventArgs e)
	{
		DeleteParts();
	}

	private void button4_Click(object sender, EventArgs e)
	{
		partdist = PartDistance.Value;
		corner = (StartCorner)Corner.SelectedIndex;
		direction = (NestDirection)Dir.SelectedIndex;
		removeparts = checkBox2.Checked;
		Action = 2;
		if (dists.ContainsKey(CoreAPI.CurrentDrawing))
		{
			// Only this button and button3 store the spacing; cancelling keeps the old value for
			// the drawing.
			dists[CoreAPI.CurrentDrawing] = partdist;
		}
		else
		{
			dists.Add(CoreAPI.CurrentDrawing, partdist);
		}
		SaveSettings();
		base.Hide();
	}

	/// <summary>
	/// Same as button4_Click except that Action becomes 3.
	/// </summary>
	private void button3_Click(object sender, EventArgs e)
	{
		partdist = PartDistance.Value;
		corner = (StartCorner)Corner.SelectedIndex;
		direction = (NestDirection)Dir.SelectedIndex;
		removeparts = checkBox2.Checked;
		Action = 3;
		if (dists.ContainsKey(CoreAPI.CurrentDrawing))
		{
			dists[CoreAPI.CurrentDrawing] = partdist;
		}
		else
		{
			dists.Add(CoreAPI.CurrentDrawing, partdist);
		}
		SaveSettings();
		base.Hide();
	}

	private void RectangleNestR11Form_FormClosing(object sender, FormClosingEventArgs e)
	{
		// Closing the window counts as cancel even after Action was set by an earlier button.
		Action = -1;
		SaveSettings();
	}

	/// <summary>
	/// Writes the same three keys that the constructor and Shown read back; spacing is not stored
	/// here, only in dists.
	/// </summary>
	private void SaveSettings()
	{
		using UserConfig userConfig = new UserConfig(ad.ajm.jrq(), false, false);
		userConfig[ad.ajm.jrr()] = checkBox2.Checked;
		userConfig[ad.ajm.fvy()] = Dir.SelectedIndex;
		userConfig[ad.ajm.hcv()] = Corner.SelectedIndex;
	}

	private void pictureBox2_MouseDown(object sender,
		MouseEventArgs e)
	{
		// Clicking the preview steps through all fifteen combinations: direction cycles 0,1,2, and
		// only when it wraps from 2 does the corner advance, wrapping after 4.
		if (Dir.SelectedIndex == 2)
		{
			Dir.SelectedIndex = 0;
			// Each assignment fires Dir_SelectedIndexChanged, so the preview updates twice and
			// ends on the new pair.
			Corner.SelectedIndex = (Corner.SelectedIndex + 1) % 5;
		}
		else
		{
			Dir.SelectedIndex = (Dir.SelectedIndex + 1) % 3;
		}
	}

	/// <summary>
	/// Handles both combos, since Corner's SelectedIndexChanged is wired to this method as well.
	/// </summary>
	private void Dir_SelectedIndexChanged(object sender,
		EventArgs e)
	{
		int corner = Corner.SelectedIndex;
		int direction = Dir.SelectedIndex;
		// SelectedIndex is -1 while a combo has no selection, which would give a negative index,
		// so it is clamped to zero.
		if (corner < 0)
		{
			corner = 0;
		}
		if (direction < 0)
		{
			direction = 0;
		}
		// Row-major index into images: each of the five corners owns three consecutive glyphs, one
		// per direction. Corner 1 with direction 2 gives 1*3+2 = 5; the largest is 4*3+2 = 14, the
		// last of the fifteen glyphs.
		int index = corner * 3 + direction;
		pictureBox2.Image = images[index];
	}

	/// <summary>
	/// Releases designer components when disposing, then lets the base form release its controls.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the layout from resources; Dir gets three items and Corner five, which matches the
	/// fifteen glyphs, and pictureBox2 starts on the glyph at images index 2 until a combo
	/// selection replaces it.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(DALVEREX.Nest.CircleNestForm));
		System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
		System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
		System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
		this.checkBox2 = new System.Windows.Forms.CheckBox();
		this.button4 = new System.Windows.Forms.Button();
		this.button3 = new System.Windows.Forms.Button();
		this.button2 = new System.Windows.Forms.Button();
		this.panel1 = new System.Windows.Forms.Panel();
		this.groupBox2 = new System.Windows.Forms.GroupBox();
		this.pictureBox2 = new System.Windows.Forms.PictureBox();
		this.PartDistance = new DALVEREX.DORROTRA.UniEdit();
		this.Dir = new System.Windows.Forms.ComboBox();
		this.Corner = new System.Windows.Forms.ComboBox();
		this.button11 = new System.Windows.Forms.Button();
		this.button12 = new System.Windows.Forms.Button();
		this.label4 = new System.Windows.Forms.Label();
		this.pictureBox1 = new System.Windows.Forms.PictureBox();
		this.Quantity = new DALVEREX.DORROTRA.UniEdit();
		this.dataGridView1 = new System.Windows.Forms.DataGridView();
		this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.panel1.SuspendLayout();
		this.groupBox2.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)this.pictureBox2).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.dataGridView1).BeginInit();
		base.SuspendLayout();
		componentResourceManager.ApplyResources(this.checkBox2, ad.ajm.dkv());
		this.checkBox2.Name = ad.ajm.dkv();
		this.checkBox2.UseVisualStyleBackColor = true;
		componentResourceManager.ApplyResources(this.button4, ad.ajm.dkt());
		this.button4.Name = ad.ajm.dkt();
		this.button4.UseVisualStyleBackColor = true;
		this.button4.Click += new System.EventHandler(button4_Click);
		componentResourceManager.ApplyResources(this.button3, ad.ajm.dku());
		this.button3.Name = ad.ajm.dku();
		this.button3.UseVisualStyleBackColor = true;
		this.button3.Click += new System.EventHandler(button3_Click);
		this.button2.DialogResult = System.Windows.Forms.DialogResult.OK;
		componentResourceManager.ApplyResources(this.button2, ad.ajm.dky());
		this.button2.Name = ad.ajm.dky();
		this.button2.UseVisualStyleBackColor = true;
		this.button2.Click += new System.EventHandler(button2_Click);
		this.panel1.Controls.Add(this.groupBox2);
		this.panel1.Controls.Add(this.button11);
		this.panel1.Controls.Add(this.button12);
		this.panel1.Controls.Add(this.label4);
		this.panel1.Controls.Add(this.pictureBox1);
		this.panel1.Controls.Add(this.Quantity);
		this.panel1.Controls.Add(this.checkBox2);
		this.panel1.Controls.Add(this.button2);
		this.panel1.Controls.Add(this.button4);
		this.panel1.Controls.Add(this.button3);
		componentResourceManager.ApplyResources(this.panel1, ad.ajm.dkr());
		this.panel1.Name = ad.ajm.dkr();
		this.groupBox2.Controls.Add(this.pictureBox2);
		this.groupBox2.Controls.Add(this.PartDistance);
		this.groupBox2.Controls.Add(this.Dir);
		this.groupBox2.Controls.Add(this.Corner);
		componentResourceManager.ApplyResources(this.groupBox2, ad.ajm.dxl());
		this.groupBox2.Name = ad.ajm.dxl();
		this.groupBox2.TabStop = false;
		this.pictureBox2.Image = DALVEREX.DORROTRA.Glyphs.bottom_left_auto;
		componentResourceManager.ApplyResources(this.pictureBox2, ad.ajm.hfe());
		this.pictureBox2.Name = ad.ajm.hfe();
		this.pictureBox2.TabStop = false;
		this.pictureBox2.MouseDown += new System.Windows.Forms.MouseEventHandler(pictureBox2_MouseDown);
		this.PartDistance.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
		this.PartDistance.EditValue = 0.0;
		componentResourceManager.ApplyResources(this.PartDistance, ad.ajm.dzs());
		this.PartDistance.MinValue = 0.0;
		this.PartDistance.MinValueEnabled = true;
		this.PartDistance.Name = ad.ajm.dzs();
		this.PartDistance.TextBackColor = System.Drawing.SystemColors.Window;
		this.PartDistance.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
		this.Dir.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.Dir.FormattingEnabled = true;
		this.Dir.Items.AddRange(new object[3]
		{
			componentResourceManager.GetString(ad.ajm.jrt()),
			componentResourceManager.GetString(ad.ajm.jru()),
			componentResourceManager.GetString(ad.ajm.jrv())
		});
		componentResourceManager.ApplyResources(this.Dir, ad.ajm.fvy());
		this.Dir.Name = ad.ajm.fvy();
		this.Dir.SelectedIndexChanged += new System.EventHandler(Dir_SelectedIndexChanged);
		this.Corner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.Corner.FormattingEnabled = true;
		this.Corner.Items.AddRange(new object[5]
		{
			componentResourceManager.GetString(ad.ajm.jrw()),
			componentResourceManager.GetString(ad.ajm.jrx()),
			componentResourceManager.GetString(ad.ajm.jry()),
			componentResourceManager.GetString(ad.ajm.jrz()),
			componentResourceManager.GetString(ad.ajm.jsa())
		});
		componentResourceManager.ApplyResources(this.Corner, ad.ajm.hcv());
		this.Corner.Name = ad.ajm.hcv();
		this.Corner.SelectedIndexChanged += new System.EventHandler(Dir_SelectedIndexChanged);
		componentResourceManager.ApplyResources(this.button11, ad.ajm.dtc());
		this.button11.Name = ad.ajm.dtc();
		this.button11.UseVisualStyleBackColor = true;
		this.button11.Click += new System.EventHandler(button11_Click);
		componentResourceManager.ApplyResources(this.button12, ad.ajm.dtb());
		this.button12.Name = ad.ajm.dtb();
		this.button12.UseVisualStyleBackColor = true;
		this.button12.Click += new System.EventHandler(button12_Click);
		componentResourceManager.ApplyResources(this.label4, ad.ajm.ebw());
		this.label4.Name = ad.ajm.ebw();
		this.pictureBox1.BackColor = System.Drawing.Color.Black;
		this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		componentResourceManager.ApplyResources(this.pictureBox1, ad.ajm.dkz());
		this.pictureBox1.Name = ad.ajm.dkz();
		this.pictureBox1.TabStop = false;
		this.Quantity.DecimalPlaces = 0;
		this.Quantity.EditValue = 0.0;
		componentResourceManager.ApplyResources(this.Quantity, ad.ajm.dyi());
		this.Quantity.MinValue = 0.0;
		this.Quantity.MinValueEnabled = true;
		this.Quantity.Name = ad.ajm.dyi();
		this.Quantity.TextBackColor = System.Drawing.SystemColors.Window;
		this.Quantity.USDecimalPlaces = 0;
		this.Quantity.Validated += new System.EventHandler(Quantity_Validated);
		this.dataGridView1.AllowUserToAddRows = false;
		this.dataGridView1.AllowUserToDeleteRows = false;
		this.dataGridView1.AllowUserToResizeRows = false;
		dataGridViewCellStyle.BackColor = System.Drawing.Color.Beige;
		this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle;
		this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
		this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
		this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.dataGridView1.Columns.AddRange(this.Column1, this.Column2);
		componentResourceManager.ApplyResources(this.dataGridView1, ad.ajm.gdd());
		this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
		this.dataGridView1.Name = ad.ajm.gdd();
		this.dataGridView1.ReadOnly = true;
		this.dataGridView1.RowHeadersVisible = false;
		this.dataGridView1.RowTemplate.Height = 24;
		this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
		this.dataGridView1.SelectionChanged += new System.EventHandler(dataGridView1_SelectionChanged);
		this.dataGridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(dataGridView1_KeyDown);
		componentResourceManager.ApplyResources(this.Column1, ad.ajm.drz());
		this.Column1.Name = ad.ajm.drz();
		this.Column1.ReadOnly = true;
		dataGridViewCellStyle2.Format = ad.ajm.dsa();
		dataGridViewCellStyle2.NullValue = null;
		this.Column2.DefaultCellStyle = dataGridViewCellStyle2;
		componentResourceManager.ApplyResources(this.Column2, ad.ajm.dsb());
		this.Column2.Name = ad.ajm.dsb();
		this.Column2.ReadOnly = true;
		componentResourceManager.ApplyResources(this.dataGridViewTextBoxColumn1, ad.ajm.dtk());
		this.dataGridViewTextBoxColumn1.Name = ad.ajm.dtk();
		this.dataGridViewTextBoxColumn1.ReadOnly = true;
		dataGridViewCellStyle3.Format = ad.ajm.dsa();
		dataGridViewCellStyle3.NullValue = null;
		this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle3;
		componentResourceManager.ApplyResources(this.dataGridViewTextBoxColumn2, ad.ajm.dsw());
		this.dataGridViewTextBoxColumn2.Name = ad.ajm.dsw();
		componentResourceManager.ApplyResources(this, ad.ajm.dlf());
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.Controls.Add(this.dataGridView1);
		base.Controls.Add(this.panel1);
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = ad.ajm.jsb();
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(RectangleNestR11Form_FormClosing);
		base.Shown += new System.EventHandler(RectangleNestR11Form_Shown);
		this.panel1.ResumeLayout(false);
		this.panel1.PerformLayout();
		this.groupBox2.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)this.pictureBox2).EndInit();
		((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
		((System.ComponentModel.ISupportInitialize)this.dataGridView1).EndInit();
		base.ResumeLayout(false);
	}
}
