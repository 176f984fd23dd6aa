/*
 * Builds a saved query over one table of a SQLite database under CoreAPI.PathShared and turns it
 * into SQL text. OrganizerFilter holds the condition rows, sort keys and chosen columns, and its
 * Sql() joins Cols, Table, Where and Sort. Each OrganizerFilterItem renders one condition and can
 * swap a marker value for the current material, machine, regid or a date relative to now.
 * OrganizerFilterForm edits a filter in place: its Shown handler loads the column descriptions
 * into a grid and a checklist, and its OK handler writes the rows and checked columns back into
 * that same object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.DB;

namespace DALVEREX.DORROTRA.Organizer
{
	/// <summary>
	/// Holds one column description read from the database; ToString returns Display, so list
	/// controls show that text.
	/// </summary>
	public class OrganizerDisplayInfo
	{
		public string Name { get; set; }
		public string Display { get; set; }
		public string description;
		public int type;
		public int width;

		/// <summary>
		/// Name stays null here, while Display and description start as ad.ajm.dkb().
		/// </summary>
		public OrganizerDisplayInfo()
		{
			Display = ad.ajm.dkb();
			description = ad.ajm.dkb();
			type = 0;
			width = 0;
		}
		public OrganizerDisplayInfo(string name, string display, string description, int type, int width)
		{
			this.Name = name;
			this.Display = display;
			this.description = description;
			this.type = type;
			this.width = width;
		}

		public override string ToString()
		{
			return Display;
		}
	}

	[Serializable]
	public class OrganizerFilterItem
	{
		/// <summary>
		/// Static, so one value is shared by all items; it starts at -1 and is substituted when an
		/// item's value is the regid marker.
		/// </summary>
		public static int regid = -1;

		/// <summary>
		/// Chooses the connector written before this condition; it is ignored when the condition is
		/// the first one emitted.
		/// </summary>
		public bool and;
		public string id;
		public string op;
		public string value;

		public OrganizerFilterItem()
		{
		}
		public OrganizerFilterItem(bool and, string id, string op, string value)
		{
			this.and = and;
			this.id = id;
			this.op = op;
			this.value = value;
		}

		/// <summary>
		/// andor is false for the first emitted condition, so no connector is written. Each marker
		/// is accepted in two spellings and replaced by a live value. Markers that need the
		/// material or the machine return ad.ajm.dkb() when that object is null, and Where then
		/// drops the whole condition.
		/// </summary>
		public string Sql(bool andor)
		{
			//Info: var for comparation:
			Cam2d2.Material2 m = Cam2d2.CamAPI.Variables.Mat2;
			Cam2d2.Machine2 k = Cam2d2.CamAPI.Variables.Mac2;

			int unit_system = (int)CoreAPI.CurrentDrawing.Variables.UnitSystem;

			string sandor = ad.ajm.dkb();
			if (andor && and) sandor = ad.ajm.qqq();
			else if (andor && !and) sandor = ad.ajm.qqr();
			string svalue = value;

			//Info: use actually value as comparison:
			if ((value == ad.ajm.qqs()) || (value == ad.ajm.qqt()))
			{
				if (m == null) return ad.ajm.dkb();
				svalue = m.Name;
			}
			else if ((value == ad.ajm.qqu()) || (value == ad.ajm.qqv()))
			{
				if (m == null) return ad.ajm.dkb();
				svalue = m.SelectedQuality.Name;
			}
			else if ((value == ad.ajm.qqw()) || (value == ad.ajm.qqx()))
			{
				if (m == null) return ad.ajm.dkb();
				// Thickness is formatted with Format.DistToString against the current drawing, so
				// the text follows that drawing's units.
				svalue = Format.DistToString(CoreAPI.CurrentDrawing, m.Thickness, true, false, 2, 3);
			}
			else if ((value == ad.ajm.qqy()) || (value == ad.ajm.qqz()))
			{
				if (k == null) return ad.ajm.dkb();
				svalue = k.Name;
			}
			else if ((value == ad.ajm.qra()) || (value == ad.ajm.qrb()))
			{
				if (k == null) return ad.ajm.dkb();
				// The machine type is compared as its integer enum value.
				svalue = ((int)k.Type).ToString();
			}
			else if ((value == ad.ajm.qrc()) || (value == ad.ajm.qrd()))
			{
				svalue = regid.ToString();
			}
			else if ((value == ad.ajm.qre()) || (value == ad.ajm.qrf()))
			{
				// Dates pass through OrganizerForm.ToBorlandDate and are written with the
				// invariant culture, so the number text does not change with the user's locale.
				svalue = OrganizerForm.ToBorlandDate(DateTime.Now).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			else if ((value == ad.ajm.qrg()) || (value == ad.ajm.qrh()))
			{
				// Example: the last-week marker on day D yields ToBorlandDate(D - 7 days). The
				// month markers use a flat 30 days, not calendar months.
				TimeSpan ts = TimeSpan.FromDays(7);
				svalue = OrganizerForm.ToBorlandDate(DateTime.Now - ts).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			else if ((value == ad.ajm.qri()) || (value == ad.ajm.qrj()))
			{
				TimeSpan ts = TimeSpan.FromDays(7);
				svalue = OrganizerForm.ToBorlandDate(DateTime.Now + ts).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			else if ((value == ad.ajm.qrk()) || (value == ad.ajm.qrl()))
			{
				TimeSpan ts = TimeSpan.FromDays(30);
				svalue = OrganizerForm.ToBorlandDate(DateTime.Now - ts).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			else if ((value == ad.ajm.qrm()) || (value == ad.ajm.qrn()))
			{
				TimeSpan ts = TimeSpan.FromDays(30);
				svalue = OrganizerForm.ToBorlandDate(DateTime.Now + ts).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			//Info: escape quotes of the compared value:
			if (svalue != null) svalue = svalue.Replace("'", "''");

			//Info: return sql clause:
			return ad.ajm.dne() + sandor + ad.ajm.hhj() + id + ad.ajm.dne() + op + ad.ajm.omz() + svalue + ad.ajm.jzi();
		}
	}

	[Serializable]
	public class OrganizerFilter
	{
		public List<OrganizerFilterItem> filter;
		/// <summary>
		/// When this list is empty, Cols falls back to ad.ajm.qql() instead of naming columns.
		/// </summary>
		public List<string> columns = new List<string>();
		public string table;
		public string name = ad.ajm.dkb();
		public List<Pair<string, bool>> sorting;	//Info: Pair<id,true if ascending>

		//Info: constructors:
		public OrganizerFilter()
		{
			filter = new List<OrganizerFilterItem>();
			sorting = new List<Pair<string, bool>>();
			columns = new List<string>();
		}
		/// <summary>
		/// Unlike the other constructors, this one keeps the columns list from the field
		/// initializer.
		/// </summary>
		public OrganizerFilter(string table, string name)
		{
			this.table = table;
			this.name = name;
			filter = new List<OrganizerFilterItem>();
			sorting = new List<Pair<string, bool>>();
		}
		/// <summary>
		/// Deep copy through CopyData: items and sort pairs are new objects, so editing the copy
		/// leaves f unchanged.
		/// </summary>
		public OrganizerFilter(OrganizerFilter f)
		{
			filter = new List<OrganizerFilterItem>();
			sorting = new List<Pair<string, bool>>();
			CopyData(f);
		}

		public void Add(OrganizerFilterItem f)
		{
			filter.Add(f);
		}
		public void Add(string sortid, bool ascend)
		{
			sorting.Add(new Pair<string, bool>(sortid, ascend));
		}
		public void Clear()
		{
			filter.Clear();
			sorting.Clear();
		}

		/// <summary>
		/// Clears every list first, so repeated calls replace the data rather than append to it.
		/// </summary>
		public void CopyData(OrganizerFilter from)
		{
			this.table = from.table;
			this.name = from.name;
			filter.Clear();
			sorting.Clear();
			columns.Clear();
			foreach (OrganizerFilterItem x in from.filter) filter.Add(new OrganizerFilterItem(x.and, x.id, x.op, x.value));
			foreach (Pair<string, bool> x in from.sorting) sorting.Add(new Pair<string, bool>(x.First, x.Second));
			foreach (string x in from.columns) columns.Add(x);
		}

		public string Sql()
		{
			string where = Where();
			// The ad.ajm.qqi() prefix is added only when at least one condition produced text.
			if (where != ad.ajm.dkb()) where = ad.ajm.qqi() + where;
			return ad.ajm.qqj() + Cols() + ad.ajm.qqk() + Table() + where + Sort();
		}

		/// <summary>
		/// Works on a copy, so forcing in pfh and gjd never changes the stored columns. gdz is left
		/// out of the output. Example: columns [a] gives qqm + dty + a + dty + pfh + dty + gjd +
		/// dne.
		/// </summary>
		public string Cols()
		{
			string col = ad.ajm.qql();
			if (this.columns.Count > 0) {
				List<string> cols = new List<string>();
				foreach (string x in this.columns) cols.Add(x);
				if (!cols.Contains(ad.ajm.pfh())) cols.Add(ad.ajm.pfh());
				if (!cols.Contains(ad.ajm.gjd())) cols.Add(ad.ajm.gjd());
				col = ad.ajm.qqm();
				foreach (string s in cols) if (s != ad.ajm.gdz()) col += ad.ajm.dty() + s;
				col += ad.ajm.dne();
			}
			return col;
		}

		public string Table()
		{
			return table;
		}

		public string Where()
		{
			string w = ad.ajm.dkb();
			// Becomes true only after a condition actually produced text, so a dropped condition
			// does not count as the first one. Example: with items A (material marker, no
			// material), B and C, A is dropped, B is written without a connector, and C gets its
			// own connector.
			bool first = false;
			for (int i = 0; i < filter.Count; ++i) {
				string s = filter[i].Sql(first);
				if (s != ad.ajm.dkb()) {
					w += s;
					first = true;
				}
			}
			return w;
		}

		public string Sort()
		{
			// Example with two keys: qqn + k1 + dne + dir1 + ees + k2 + dne + dir2, where dir is
			// qqp for ascending and qqo otherwise. No separator follows the last key.
			string s = sorting.Count > 0 ? ad.ajm.qqn() : ad.ajm.dkb();
			for (int i = 0; i < sorting.Count; ++i) {
				s += sorting[i].First + ad.ajm.dne() + (sorting[i].Second ? ad.ajm.qqp() : ad.ajm.qqo());
				if (i < sorting.Count - 1) s += ad.ajm.ees();
			}
			return s;
		}

		public override string ToString()
		{
			return name;
		}
	}

	/// <summary>
	/// Changes go straight into the OrganizerFilter passed to the constructor; Cancel leaves it
	/// untouched.
	/// </summary>
	public class OrganizerFilterForm : Form
	{
		//Info: constructor:
		public OrganizerFilterForm(OrganizerFilter filter)
		{
			this.filter = filter;
			InitializeComponent();
			Translator.TranslateForm(this, true);
		}

		//Info: hide the tab of visible columns:
		public void HideVisibleColumns()
		{
			tabControl1.TabPages.RemoveAt(1);
		}

		private void OkBtn_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void CancelBtn_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void OrganizerFilterForm_Shown(object sender, EventArgs e)
		{
			//Info: some initialisations ****************************************/
			dtp = new DateTimePicker();
			dtp.ValueChanged += new EventHandler(dtp_ValueChanged);
			// The picker is hosted as an extra menu item after the eleven designer items.
			contextMenuStrip1.Items.Add(new ToolStripControlHost(dtp));

			//Info: Read data from database *************************************/
			DBSQLite3 db = DBSQLite3.Create(CoreAPI.PathShared + ad.ajm.gja());
			List<Row> res = db.Select(ad.ajm.qrz() + filter.table + ad.ajm.ekc());
			descriptions = new Dictionary<string, OrganizerDisplayInfo>();
			List<OrganizerDisplayInfo> cmboValues = new List<OrganizerDisplayInfo>();
			foreach (Row r in res) {
				OrganizerDisplayInfo odi = new OrganizerDisplayInfo(r.AsString(ad.ajm.qsa()), r.AsString(ad.ajm.qsb()), r.AsString(ad.ajm.qsc()), r.AsInt(ad.ajm.icp()), r.AsInt(ad.ajm.fjp()));
				// A repeated name overwrites its dictionary entry, but each row still goes into
				// the combo box list.
				descriptions[r.AsString(ad.ajm.qsa())] = odi;
				cmboValues.Add(odi);
			}

			//Info: combobox for columns 1 shown at start:
			DataGridViewComboBoxColumn cmb = dataGridView1.Columns[1] as DataGridViewComboBoxColumn;
			cmb.ValueMember = ad.ajm.eju();
			cmb.DisplayMember = ad.ajm.ecy();
			// Column 1 cells hold the ValueMember of these entries, so a stored item.id shows
			// correctly only if it matches a loaded value.
			cmb.DataSource = cmboValues;

			//Info: fill grid filter items:
			dataGridView1.Rows.Clear();
			foreach (OrganizerFilterItem item in filter.filter) {
				int index = dataGridView1.Rows.Add();
				dataGridView1.Rows[index].Cells[0].Value = item.and ? ad.ajm.qse() : ad.ajm.qsd();
				dataGridView1.Rows[index].Cells[1].Value = item.id;
				dataGridView1.Rows[index].Cells[2].Value = item.op;
				dataGridView1.Rows[index].Cells[3].Value = item.value;
			}

			//Info: fill check list view visible columns:
			res = db.Select(ad.ajm.qrz() + filter.table + ad.ajm.qsf());
			foreach (Row r in res) {
				string id = r.AsString(ad.ajm.qsa());
				string name = Translator.GetString(r.AsString(ad.ajm.qsb()));
				int v = checkedListBox1.Items.Add(name);
				if (filter.columns.Contains(id)) checkedListBox1.SetItemChecked(v, true);
			}
		}

		private void dtp_ValueChanged(object sender, EventArgs e)
		{
			// Does nothing until a button cell has chosen a target cell.
			if (cell == null || dtp == null) return;
			cell.Value = dtp.Value.ToShortDateString();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// A new row uses the and connector, column gdz, operator kmc and value ad.ajm.dkb().
			OrganizerFilterItem item = new OrganizerFilterItem(true, ad.ajm.gdz(), ad.ajm.kmc(), ad.ajm.dkb());
			int index = dataGridView1.Rows.Add();
			dataGridView1.Rows[index].Cells[0].Value = item.and ? ad.ajm.qse() : ad.ajm.qsd();
			dataGridView1.Rows[index].Cells[1].Value = item.id;
			dataGridView1.Rows[index].Cells[2].Value = item.op;
			dataGridView1.Rows[index].Cells[3].Value = item.value;
		}

		private void button2_Click(object sender, EventArgs e)
		{
			// MultiSelect is off, so at most one row is removed.
			if (dataGridView1.SelectedCells.Count > 0) dataGridView1.Rows.RemoveAt(dataGridView1.SelectedCells[0].RowIndex);
		}

		/// <summary>
		/// Rebuilds the conditions in grid order. A row counts as and only when its first cell
		/// reads qse.
		/// </summary>
		private void OkBtn_Click_1(object sender, EventArgs e)
		{
			//Info: filter items ************************************************/
			filter.filter.Clear();
			foreach (DataGridViewRow row in dataGridView1.Rows) {
				bool and = row.Cells[0].Value.ToString() == ad.ajm.qse();
				string id = row.Cells[1].Value.ToString();
				string op = row.Cells[2].Value.ToString();
				string value = row.Cells[3].Value.ToString();
				filter.Add(new OrganizerFilterItem(and, id, op, value));
			}

			//Info: visible columns *********************************************/
			filter.columns.Clear();

			//Info: Read data from database:
			DBSQLite3 db = DBSQLite3.Create(CoreAPI.PathShared + ad.ajm.gja());
			List<Row> res = db.Select(ad.ajm.qrz() + filter.table + ad.ajm.qsf());
			int index = 0;
			// gdz goes in first. If nothing else is checked, the list keeps only gdz and is
			// cleared below, so Cols falls back to its default. For example, no checked boxes
			// leaves columns empty.
			filter.columns.Add(ad.ajm.gdz());
			foreach (Row r in res) {
				string dval = r.AsString(ad.ajm.qsa());
				if (dval == ad.ajm.gdz()) {
					// The index still advances past the gdz row because Shown added that row to
					// the checklist too, which keeps the indexes aligned.
					index++; //Info: skip id column
					continue;
				}
				if (checkedListBox1.GetItemChecked(index)) filter.columns.Add(dval);
				index++;
			}
			if (filter.columns.Count == 1) filter.columns.Clear();

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0) return; //Info: ignore header line

			// Only the button column opens the menu, and its choice goes to the value cell, column
			// 3, of the same row.
			if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewButtonCell) {
				cell = dataGridView1.Rows[e.RowIndex].Cells[3] as DataGridViewTextBoxCell;
				contextMenuStrip1.Show(Cursor.Position);
			}
		}

		private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			if (cell == null) return;
			int index = contextMenuStrip1.Items.IndexOf(e.ClickedItem);
			// The clicked item's position selects the entry in special, which follows the order of
			// the menu items, and the result is prefixed with ad.ajm.jha().
			cell.Value = ad.ajm.jha() + special[index];
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The grid columns added here are, in order, connector, column id, operator, value and
		/// button; the handlers use these as cell indexes 0 to 4.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrganizerFilterForm));
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column5 = new System.Windows.Forms.DataGridViewButtonColumn();
			this.panel1 = new System.Windows.Forms.Panel();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.OkBtn = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.materialToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.qualityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.thicknessToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.machineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.machineTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.regDIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.todayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lastWeekToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nextWeekToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lastMonthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nextMonthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.panel1.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeColumns = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5});
			this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowTemplate.Height = 24;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.Column1.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
			this.Column1.FillWeight = 68.30885F;
			this.Column1.Frozen = true;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Items.AddRange(new object[] {
            "and",
            "or"});
			this.Column1.Name = "Column1";
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.Column2.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
			this.Column2.FillWeight = 68.30885F;
			this.Column2.Frozen = true;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			// 
			// Column3
			// 
			this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.Column3.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
			this.Column3.FillWeight = 68.30885F;
			this.Column3.Frozen = true;
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Items.AddRange(new object[] {
            "=",
            ">",
            "<",
            ">=",
            "<=",
            "!=",
            "contains",
            "is null"});
			this.Column3.Name = "Column3";
			// 
			// Column4
			// 
			this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column4.FillWeight = 68.30885F;
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column5
			// 
			this.Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			resources.ApplyResources(this.Column5, "Column5");
			this.Column5.Name = "Column5";
			this.Column5.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column5.Text = "<-";
			this.Column5.UseColumnTextForButtonValue = true;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.CancelBtn);
			this.panel1.Controls.Add(this.OkBtn);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.CancelBtn, "CancelBtn");
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.UseVisualStyleBackColor = true;
			// 
			// OkBtn
			// 
			resources.ApplyResources(this.OkBtn, "OkBtn");
			this.OkBtn.Name = "OkBtn";
			this.OkBtn.UseVisualStyleBackColor = true;
			this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click_1);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.Image = global::DALVEREX.DORROTRA.Glyphs.stdbtn_remove;
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Image = global::DALVEREX.DORROTRA.Glyphs.stdbtn_add;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.materialToolStripMenuItem,
            this.qualityToolStripMenuItem,
            this.thicknessToolStripMenuItem,
            this.machineToolStripMenuItem,
            this.machineTypeToolStripMenuItem,
            this.regDIToolStripMenuItem,
            this.todayToolStripMenuItem,
            this.lastWeekToolStripMenuItem,
            this.nextWeekToolStripMenuItem,
            this.lastMonthToolStripMenuItem,
            this.nextMonthToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.contextMenuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip1_ItemClicked);
			// 
			// materialToolStripMenuItem
			// 
			this.materialToolStripMenuItem.Name = "materialToolStripMenuItem";
			resources.ApplyResources(this.materialToolStripMenuItem, "materialToolStripMenuItem");
			// 
			// qualityToolStripMenuItem
			// 
			this.qualityToolStripMenuItem.Name = "qualityToolStripMenuItem";
			resources.ApplyResources(this.qualityToolStripMenuItem, "qualityToolStripMenuItem");
			// 
			// thicknessToolStripMenuItem
			// 
			this.thicknessToolStripMenuItem.Name = "thicknessToolStripMenuItem";
			resources.ApplyResources(this.thicknessToolStripMenuItem, "thicknessToolStripMenuItem");
			// 
			// machineToolStripMenuItem
			// 
			this.machineToolStripMenuItem.Name = "machineToolStripMenuItem";
			resources.ApplyResources(this.machineToolStripMenuItem, "machineToolStripMenuItem");
			// 
			// machineTypeToolStripMenuItem
			// 
			this.machineTypeToolStripMenuItem.Name = "machineTypeToolStripMenuItem";
			resources.ApplyResources(this.machineTypeToolStripMenuItem, "machineTypeToolStripMenuItem");
			// 
			// regDIToolStripMenuItem
			// 
			this.regDIToolStripMenuItem.Name = "regDIToolStripMenuItem";
			resources.ApplyResources(this.regDIToolStripMenuItem, "regDIToolStripMenuItem");
			// 
			// todayToolStripMenuItem
			// 
			this.todayToolStripMenuItem.Name = "todayToolStripMenuItem";
			resources.ApplyResources(this.todayToolStripMenuItem, "todayToolStripMenuItem");
			// 
			// lastWeekToolStripMenuItem
			// 
			this.lastWeekToolStripMenuItem.Name = "lastWeekToolStripMenuItem";
			resources.ApplyResources(this.lastWeekToolStripMenuItem, "lastWeekToolStripMenuItem");
			// 
			// nextWeekToolStripMenuItem
			// 
			this.nextWeekToolStripMenuItem.Name = "nextWeekToolStripMenuItem";
			resources.ApplyResources(this.nextWeekToolStripMenuItem, "nextWeekToolStripMenuItem");
			// 
			// lastMonthToolStripMenuItem
			// 
			this.lastMonthToolStripMenuItem.Name = "lastMonthToolStripMenuItem";
			resources.ApplyResources(this.lastMonthToolStripMenuItem, "lastMonthToolStripMenuItem");
			// 
			// nextMonthToolStripMenuItem
			// 
			this.nextMonthToolStripMenuItem.Name = "nextMonthToolStripMenuItem";
			resources.ApplyResources(this.nextMonthToolStripMenuItem, "nextMonthToolStripMenuItem");
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.button2);
			this.tabPage1.Controls.Add(this.dataGridView1);
			this.tabPage1.Controls.Add(this.button1);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.checkedListBox1);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// checkedListBox1
			// 
			this.checkedListBox1.CheckOnClick = true;
			resources.ApplyResources(this.checkedListBox1, "checkedListBox1");
			this.checkedListBox1.FormattingEnabled = true;
			this.checkedListBox1.Name = "checkedListBox1";
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn1.FillWeight = 68.30885F;
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// OrganizerFilterForm
			// 
			this.AcceptButton = this.OkBtn;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.panel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OrganizerFilterForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Shown += new System.EventHandler(this.OrganizerFilterForm_Shown);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.contextMenuStrip1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private OrganizerFilter filter;
		private Dictionary<string, OrganizerDisplayInfo> descriptions;
		private System.ComponentModel.IContainer components;
		private DataGridView dataGridView1;
		private Panel panel1;
		private Button CancelBtn;
		private Button OkBtn;
		private Button button1;
		private Button button2;
		/// <summary>
		/// The value cell that the context menu and the date picker write into; CellClick sets it.
		/// </summary>
		private DataGridViewTextBoxCell cell;
		/// <summary>
		/// Listed in the same order as the eleven designer context menu items.
		/// </summary>
		private string[] special = new string[] { ad.ajm.qro(), ad.ajm.qrp(), ad.ajm.qrq(), ad.ajm.qrr(), ad.ajm.qrs(), ad.ajm.qrt(), ad.ajm.qru(), ad.ajm.qrv(), ad.ajm.qrw(), ad.ajm.qrx(), ad.ajm.qry() };
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem materialToolStripMenuItem;
		private ToolStripMenuItem thicknessToolStripMenuItem;
		private ToolStripMenuItem machineToolStripMenuItem;
		private ToolStripMenuItem machineTypeToolStripMenuItem;
		private ToolStripMenuItem regDIToolStripMenuItem;
		private ToolStripMenuItem todayToolStripMenuItem;
		private ToolStripMenuItem lastWeekToolStripMenuItem;
		private ToolStripMenuItem nextWeekToolStripMenuItem;
		private ToolStripMenuItem lastMonthToolStripMenuItem;
		private ToolStripMenuItem nextMonthToolStripMenuItem;
		private ToolStripMenuItem qualityToolStripMenuItem;
		private DateTimePicker dtp;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private CheckedListBox checkedListBox1;
		private DataGridViewComboBoxColumn Column1;
		private DataGridViewComboBoxColumn Column2;
		private DataGridViewComboBoxColumn Column3;
		private DataGridViewTextBoxColumn Column4;
		private DataGridViewButtonColumn Column5;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
	}
}
