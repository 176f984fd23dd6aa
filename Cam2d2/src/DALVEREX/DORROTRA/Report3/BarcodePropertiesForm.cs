/*
 * A modal dialog that edits a BarcodeFrame's barcode through the preview control txBarcodeControl1
 * rather than directly. Load copies the frame's barcode bc into the preview. The type, text,
 * length, show-text and property-grid edits change only the preview. button1 (OK) copies the
 * preview back into bc and writes the chosen name to bc and the frame. Edit returns true only when
 * the dialog ends with OK. button3 offers column names of the table named by table, and its child
 * tables, as name choices.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TXTextControl;
using TXTextControl.Barcode;
using TXTextControl.DataVisualization;
using TXTextControl.DocumentServer.DataSources;

namespace DALVEREX.DORROTRA.Report3;

public class BarcodePropertiesForm : Form
{
	private BarcodeFrame barcode;

	private string table;

	private DataSourceManager ds;

	/// <summary>
	/// The frame's live barcode, written only by button1_Click.
	/// </summary>
	private TXBarcodeControl bc;

	private IContainer components;

	private GroupBox groupBox3;

	private CheckBox checkBox1;

	private Label label1;

	private NumericUpDown numericUpDown1;

	private ComboBox comboBox1;

	private Label label3;

	private Label label2;

	private TextBox textBox1;

	private GroupBox groupBox1;

	private TXBarcodeControl txBarcodeControl1;

	private Button button1;

	private Button button2;

	private PropertyGrid propertyGrid1;

	private GroupBox groupBox2;

	private Button button3;

	private Label label4;

	private TextBox textBox2;

	public BarcodePropertiesForm(BarcodeFrame barcode, string table, DataSourceManager ds)
	{
		InitializeComponent();
		this.barcode = barcode;
		this.ds = ds;
		this.table = table;
		bc = barcode.Barcode;
	}

	public static bool Edit(BarcodeFrame barcode, string table, DataSourceManager ds)
	{
		using (BarcodePropertiesForm barcodePropertiesForm = new BarcodePropertiesForm(barcode, table, ds))
		{
			if (barcodePropertiesForm.ShowDialog() == DialogResult.OK)
			{
				return true;
			}
		}
		return false;
	}

	private void BarcodePropertiesForm_Load(object sender, EventArgs e)
	{
		txBarcodeControl1.BarcodeType = bc.BarcodeType;
		txBarcodeControl1.ForeColor = bc.ForeColor;
		txBarcodeControl1.BackColor = bc.BackColor;
		// The order is type, then that type's default text, then UpperTextLength, then the saved
		// text, so the length and text are applied after the type has changed.
		txBarcodeControl1.Text = TXBarcodeControl.GetDefaultText(txBarcodeControl1.BarcodeType);
		txBarcodeControl1.UpperTextLength = bc.UpperTextLength;
		txBarcodeControl1.Text = bc.Text;
		txBarcodeControl1.ShowText = bc.ShowText;
		txBarcodeControl1.Angle = bc.Angle;
		txBarcodeControl1.Alignment = bc.Alignment;
		ColorProps selectedObject = new ColorProps(txBarcodeControl1);
		propertyGrid1.SelectedObject = selectedObject;
		textBox2.Text = barcode.Name;
		// The name box and its picker are disabled when table equals ad.ajm.dkb().
		groupBox2.Enabled = table != ad.ajm.dkb();
		string[] names = Enum.GetNames(typeof(BarcodeType));
		foreach (string item in names)
		{
			comboBox1.Items.Add(item);
		}
		// Setting SelectedIndex raises comboBox1_SelectedIndexChanged. Because the type matches
		// bc, that handler fills textBox1 and numericUpDown1 from the preview. Filling textBox1 in
		// turn runs textBox1_TextChanged.
		comboBox1.SelectedIndex = comboBox1.Items.IndexOf(txBarcodeControl1.BarcodeType.ToString());
		checkBox1.Checked = txBarcodeControl1.ShowText;
	}

	private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
	{
		txBarcodeControl1.BarcodeType = (BarcodeType)Enum.Parse(typeof(BarcodeType), comboBox1.Text, ignoreCase: true);
		// Keeping the original type restores its text and length. A different type gets that
		// type's default text and the minimum length.
		bool sameType = txBarcodeControl1.BarcodeType == bc.BarcodeType;
		if (sameType)
		{
			textBox1.Text = txBarcodeControl1.Text;
		}
		else
		{
			textBox1.Text = TXBarcodeControl.GetDefaultText(txBarcodeControl1.BarcodeType);
		}
		try
		{
			// Read before the bounds change: if NumericUpDown clamps Value to a new bound, it
			// raises ValueChanged, which overwrites the preview's UpperTextLength.
			int upperTextLength = txBarcodeControl1.UpperTextLength;
			numericUpDown1.Maximum = TXBarcodeControl.GetMaximumTextLength(txBarcodeControl1.BarcodeType);
			numericUpDown1.Minimum = TXBarcodeControl.GetMinimumTextLength(txBarcodeControl1.BarcodeType);
			if (sameType)
			{
				numericUpDown1.Value = upperTextLength;
			}
			else
			{
				numericUpDown1.Value = numericUpDown1.Minimum;
			}
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message);
		}
	}

	private void textBox1_TextChanged(object sender, EventArgs e)
	{
		int maximumTextLength = TXBarcodeControl.GetMaximumTextLength(txBarcodeControl1.BarcodeType);
		int minimumTextLength = TXBarcodeControl.GetMinimumTextLength(txBarcodeControl1.BarcodeType);
		int length = textBox1.Text.Length;
		// A length outside the type's range is marked red and the preview is left unchanged.
		if (length < minimumTextLength || length > maximumTextLength)
		{
			textBox1.ForeColor = Color.Red;
			return;
		}
		// UpperTextLength is first raised to cover both the old and the new text, then set to the
		// new length once the text is accepted. Example: old text of 8 characters, new of 5 gives
		// 8, then 5.
		txBarcodeControl1.UpperTextLength = Math.Max(length, txBarcodeControl1.Text.Length);
		if (TXBarcodeControl.IsTextValid(txBarcodeControl1.BarcodeType, textBox1.Text, out string _))
		{
			textBox1.ForeColor = Color.Black;
			txBarcodeControl1.Text = textBox1.Text;
			txBarcodeControl1.UpperTextLength = length;
		}
		else
		{
			textBox1.ForeColor = Color.Red;
		}
	}

	private void numericUpDown1_ValueChanged(object sender, EventArgs e)
	{
		try
		{
			txBarcodeControl1.UpperTextLength = (int)numericUpDown1.Value;
		}
		catch (Exception)
		{
			// If the preview rejects the value, the spinner is reset to the length the preview
			// still holds.
			numericUpDown1.Value = txBarcodeControl1.UpperTextLength;
		}
	}

	/// <summary>
	/// Owner-draws an item as its name followed by a swatch filled with the colour of that name,
	/// 110 pixels to the right.
	/// </summary>
	private void comboBox2_DrawItem(object sender, DrawItemEventArgs e)
	{
		Graphics graphics = e.Graphics;
		Rectangle bounds = e.Bounds;
		if (e.Index >= 0)
		{
			string text = ((ComboBox)sender).Items[e.Index].ToString();
			Font font = new Font(ad.ajm.eez(), 9f, FontStyle.Regular);
			Brush brush = new SolidBrush(Color.FromName(text));
			graphics.DrawString(text, font, Brushes.Black, bounds.X, bounds.Top);
			graphics.FillRectangle(brush, bounds.X + 110, bounds.Y + 5, bounds.Width - 10, bounds.Height - 10);
		}
	}

	private void checkBox1_CheckedChanged(object sender, EventArgs e)
	{
		txBarcodeControl1.ShowText = checkBox1.Checked;
	}

	/// <summary>
	/// button1's DialogResult is OK, so the form closes after this copy runs. Cancel copies nothing
	/// back.
	/// </summary>
	private void button1_Click(object sender, EventArgs e)
	{
		bc.BarcodeType = txBarcodeControl1.BarcodeType;
		bc.ForeColor = txBarcodeControl1.ForeColor;
		bc.BackColor = txBarcodeControl1.BackColor;
		int length = txBarcodeControl1.Text.Length;
		// Same widen-then-narrow step as textBox1_TextChanged, applied to bc around its text
		// change.
		bc.UpperTextLength = Math.Max(length, bc.Text.Length);
		bc.Text = txBarcodeControl1.Text;
		bc.ShowText = txBarcodeControl1.ShowText;
		bc.UpperTextLength = length;
		bc.Angle = txBarcodeControl1.Angle;
		bc.Alignment = txBarcodeControl1.Alignment;
		bc.Name = textBox2.Text;
		barcode.Name = textBox2.Text;
	}

	/// <summary>
	/// Builds the menu on each click. The first item is tagged ad.ajm.dkb(). Each column of the
	/// matching table is tagged with its name. Each child table, except one named ad.ajm.onx(),
	/// becomes a submenu whose items are tagged with the child name, ad.ajm.dtz() and the column
	/// name.
	/// </summary>
	private void button3_Click(object sender, EventArgs e)
	{
		ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
		ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(ad.ajm.onw());
		toolStripMenuItem.Tag = ad.ajm.dkb();
		toolStripMenuItem.Click += Itm_Click;
		contextMenuStrip.Items.Add(toolStripMenuItem);
		DataTableInfo[] dataTables = ds.DataTables;
		foreach (DataTableInfo dataTableInfo in dataTables)
		{
			if (!(dataTableInfo.TableName == table))
			{
				continue;
			}
			DataColumnInfo[] columns = dataTableInfo.Columns;
			foreach (DataColumnInfo dataColumnInfo in columns)
			{
				ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem(dataColumnInfo.ColumnName);
				toolStripMenuItem2.Tag = dataColumnInfo.ColumnName;
				toolStripMenuItem2.Click += Itm_Click;
				contextMenuStrip.Items.Add(toolStripMenuItem2);
			}
			DataTableInfo[] childTables = dataTableInfo.ChildTables;
			foreach (DataTableInfo dataTableInfo2 in childTables)
			{
				if (dataTableInfo2.TableName == ad.ajm.onx())
				{
					continue;
				}
				ToolStripMenuItem toolStripMenuItem3 = new ToolStripMenuItem(dataTableInfo2.TableName);
				contextMenuStrip.Items.Add(toolStripMenuItem3);
				DataColumnInfo[] columns2 = dataTableInfo2.Columns;
				foreach (DataColumnInfo dataColumnInfo2 in columns2)
				{
					ToolStripMenuItem toolStripMenuItem4 = new ToolStripMenuItem(dataColumnInfo2.ColumnName);
					toolStripMenuItem4.Tag = dataTableInfo2.TableName + ad.ajm.dtz() + dataColumnInfo2.ColumnName;
					toolStripMenuItem4.Click += Itm_Click;
					toolStripMenuItem3.DropDownItems.Add(toolStripMenuItem4);
				}
			}
		}
		contextMenuStrip.Show(Cursor.Position);
	}

	private void Itm_Click(object sender, EventArgs e)
	{
		// Submenu headers have no handler, so only tagged leaf items reach here, and the tag
		// becomes the name.
		if (sender is ToolStripMenuItem toolStripMenuItem)
		{
			textBox2.Text = (string)toolStripMenuItem.Tag;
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
		groupBox3 = new System.Windows.Forms.GroupBox();
		groupBox2 = new System.Windows.Forms.GroupBox();
		button3 = new System.Windows.Forms.Button();
		label4 = new System.Windows.Forms.Label();
		textBox2 = new System.Windows.Forms.TextBox();
		propertyGrid1 = new System.Windows.Forms.PropertyGrid();
		checkBox1 = new System.Windows.Forms.CheckBox();
		label1 = new System.Windows.Forms.Label();
		numericUpDown1 = new System.Windows.Forms.NumericUpDown();
		comboBox1 = new System.Windows.Forms.ComboBox();
		label3 = new System.Windows.Forms.Label();
		label2 = new System.Windows.Forms.Label();
		textBox1 = new System.Windows.Forms.TextBox();
		groupBox1 = new System.Windows.Forms.GroupBox();
		txBarcodeControl1 = new TXTextControl.Barcode.TXBarcodeControl();
		button1 = new System.Windows.Forms.Button();
		button2 = new System.Windows.Forms.Button();
		groupBox3.SuspendLayout();
		groupBox2.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)numericUpDown1).BeginInit();
		groupBox1.SuspendLayout();
		SuspendLayout();
		groupBox3.Controls.Add(groupBox2);
		groupBox3.Controls.Add(propertyGrid1);
		groupBox3.Controls.Add(checkBox1);
		groupBox3.Controls.Add(label1);
		groupBox3.Controls.Add(numericUpDown1);
		groupBox3.Controls.Add(comboBox1);
		groupBox3.Controls.Add(label3);
		groupBox3.Controls.Add(label2);
		groupBox3.Controls.Add(textBox1);
		groupBox3.Location = new System.Drawing.Point(12, 12);
		groupBox3.Name = ad.ajm.dzj();
		groupBox3.Size = new System.Drawing.Size(320, 293);
		groupBox3.TabIndex = 12;
		groupBox3.TabStop = false;
		groupBox3.Text = ad.ajm.klw();
		groupBox2.Controls.Add(button3);
		groupBox2.Controls.Add(label4);
		groupBox2.Controls.Add(textBox2);
		groupBox2.Location = new System.Drawing.Point(13, 216);
		groupBox2.Name = ad.ajm.dxl();
		groupBox2.Size = new System.Drawing.Size(290, 67);
		groupBox2.TabIndex = 16;
		groupBox2.TabStop = false;
		groupBox2.Text = ad.ajm.ony();
		button3.Location = new System.Drawing.Point(259, 30);
		button3.Name = ad.ajm.dku();
		button3.Size = new System.Drawing.Size(25, 23);
		button3.TabIndex = 8;
		button3.Text = ad.ajm.dvf();
		button3.UseVisualStyleBackColor = true;
		button3.Click += new System.EventHandler(button3_Click);
		label4.AutoSize = true;
		label4.Location = new System.Drawing.Point(8, 16);
		label4.Name = ad.ajm.ebw();
		label4.Size = new System.Drawing.Size(29, 13);
		label4.TabIndex = 6;
		label4.Text = ad.ajm.onz();
		textBox2.Location = new System.Drawing.Point(11, 32);
		textBox2.Name = ad.ajm.fbk();
		textBox2.ReadOnly = true;
		textBox2.Size = new System.Drawing.Size(247, 20);
		textBox2.TabIndex = 7;
		propertyGrid1.CommandsVisibleIfAvailable = false;
		propertyGrid1.HelpVisible = false;
		propertyGrid1.Location = new System.Drawing.Point(13, 140);
		propertyGrid1.Name = ad.ajm.dxk();
		propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.NoSort;
		propertyGrid1.Size = new System.Drawing.Size(290, 69);
		propertyGrid1.TabIndex = 15;
		propertyGrid1.ToolbarVisible = false;
		checkBox1.AutoSize = true;
		checkBox1.Checked = true;
		checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
		checkBox1.Location = new System.Drawing.Point(13, 117);
		checkBox1.Name = ad.ajm.dkw();
		checkBox1.Size = new System.Drawing.Size(77, 17);
		checkBox1.TabIndex = 8;
		checkBox1.Text = ad.ajm.ooa();
		checkBox1.UseVisualStyleBackColor = true;
		checkBox1.CheckedChanged += new System.EventHandler(checkBox1_CheckedChanged);
		label1.AutoSize = true;
		label1.Location = new System.Drawing.Point(10, 25);
		label1.Name = ad.ajm.dlb();
		label1.Size = new System.Drawing.Size(74, 13);
		label1.TabIndex = 2;
		label1.Text = ad.ajm.oob();
		numericUpDown1.Location = new System.Drawing.Point(190, 41);
		numericUpDown1.Name = ad.ajm.fbi();
		numericUpDown1.Size = new System.Drawing.Size(113, 20);
		numericUpDown1.TabIndex = 7;
		numericUpDown1.ValueChanged += new System.EventHandler(numericUpDown1_ValueChanged);
		comboBox1.FormattingEnabled = true;
		comboBox1.Location = new System.Drawing.Point(13, 41);
		comboBox1.Name = ad.ajm.dwy();
		comboBox1.Size = new System.Drawing.Size(171, 21);
		comboBox1.TabIndex = 3;
		comboBox1.SelectedIndexChanged += new System.EventHandler(comboBox1_SelectedIndexChanged);
		label3.AutoSize = true;
		label3.Location = new System.Drawing.Point(187, 25);
		label3.Name = ad.ajm.eav();
		label3.Size = new System.Drawing.Size(96, 13);
		label3.TabIndex = 6;
		label3.Text = ad.ajm.ooc();
		label2.AutoSize = true;
		label2.Location = new System.Drawing.Point(10, 70);
		label2.Name = ad.ajm.dtj();
		label2.Size = new System.Drawing.Size(28, 13);
		label2.TabIndex = 4;
		label2.Text = ad.ajm.mcr();
		textBox1.Location = new System.Drawing.Point(13, 86);
		textBox1.Name = ad.ajm.elw();
		textBox1.Size = new System.Drawing.Size(290, 20);
		textBox1.TabIndex = 5;
		textBox1.TextChanged += new System.EventHandler(textBox1_TextChanged);
		groupBox1.Controls.Add(txBarcodeControl1);
		groupBox1.Location = new System.Drawing.Point(12, 311);
		groupBox1.Name = ad.ajm.dte();
		groupBox1.Padding = new System.Windows.Forms.Padding(10);
		groupBox1.Size = new System.Drawing.Size(320, 131);
		groupBox1.TabIndex = 10;
		groupBox1.TabStop = false;
		groupBox1.Text = ad.ajm.ood();
		txBarcodeControl1.AdditionalText = ad.ajm.dkb();
		txBarcodeControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
		txBarcodeControl1.BarcodeType = TXTextControl.Barcode.BarcodeType.Automatic;
		txBarcodeControl1.ForeColor = System.Drawing.Color.Black;
		txBarcodeControl1.Location = new System.Drawing.Point(13, 26);
		txBarcodeControl1.Name = ad.ajm.ooe();
		txBarcodeControl1.Size = new System.Drawing.Size(294, 99);
		txBarcodeControl1.TabIndex = 0;
		txBarcodeControl1.Text = ad.ajm.oof();
		txBarcodeControl1.UpperTextLength = 5;
		button1.DialogResult = System.Windows.Forms.DialogResult.OK;
		button1.Location = new System.Drawing.Point(93, 448);
		button1.Name = ad.ajm.dlc();
		button1.Size = new System.Drawing.Size(75, 23);
		button1.TabIndex = 13;
		button1.Text = ad.ajm.duw();
		button1.UseVisualStyleBackColor = true;
		button1.Click += new System.EventHandler(button1_Click);
		button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		button2.Location = new System.Drawing.Point(174, 448);
		button2.Name = ad.ajm.dky();
		button2.Size = new System.Drawing.Size(75, 23);
		button2.TabIndex = 14;
		button2.Text = ad.ajm.duv();
		button2.UseVisualStyleBackColor = true;
		base.AcceptButton = button1;
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.CancelButton = button2;
		base.ClientSize = new System.Drawing.Size(343, 479);
		base.Controls.Add(button2);
		base.Controls.Add(button1);
		base.Controls.Add(groupBox3);
		base.Controls.Add(groupBox1);
		base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = ad.ajm.oog();
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		Text = ad.ajm.ooh();
		base.Load += new System.EventHandler(BarcodePropertiesForm_Load);
		groupBox3.ResumeLayout(false);
		groupBox3.PerformLayout();
		groupBox2.ResumeLayout(false);
		groupBox2.PerformLayout();
		((System.ComponentModel.ISupportInitialize)numericUpDown1).EndInit();
		groupBox1.ResumeLayout(false);
		ResumeLayout(false);
	}
}
