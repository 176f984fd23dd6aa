/*
 * Shows every layer of the current drawing in a grid, one row per layer, and edits the layers in
 * place. Each row's Tag holds the layer's list node, and UpdateRow copies that layer's state into
 * the cells and redraws. Clicks on the flag and style columns change the layer and then refresh
 * the row, while the colour, linetype and lineweight cells are painted by hand. New copies the
 * single selected layer under a validated name, and Erase first moves or erases the entities that
 * use a layer. SelectCurrent keeps the current layer's row selected after loading, after showing
 * the form and after erasing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using DALVEREX.Genamo;
namespace DALVEREX.DORROTRA
{
	public class LayerForm : Form
	{
		/// <summary>
		/// Shared by all instances and loaded once by the static constructor; UpdateRow and
		/// Grid_CellClick pick one image from each pair by the layer's flag.
		/// </summary>
		static private Bitmap bmp_visible;
		static private Bitmap bmp_invisible;
		static private Bitmap bmp_locked;
		static private Bitmap bmp_unlocked;
		static private Bitmap bmp_plot;
		static private Bitmap bmp_noplot;
		static private Bitmap bmp_current;
		static private Bitmap bmp_unchecked;

		private System.ComponentModel.IContainer components;
		private DataGridView Grid;
		private Button btnErase;
		private Button button3;
		private Button btnFilter;
		private Button btnOK;
		private Panel panel1;
		private Button button1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private DataGridViewTextBoxColumn ColName;
		private DataGridViewImageColumn ColVisible;
		private DataGridViewImageColumn ColLocked;
		private DataGridViewImageColumn ColPlot;
		private DataGridViewImageColumn ColColor;
		private DataGridViewImageColumn LineType;
		private DataGridViewImageColumn ColLineweight;
		private DataGridViewTextBoxColumn ColCount;
		private DataGridViewImageColumn Column1;

		static LayerForm()
		{
			bmp_visible = Glyphs.layer_visible;
			bmp_invisible = Glyphs.layer_hidden;
			bmp_locked = Glyphs.layer_locked;
			bmp_unlocked = Glyphs.layer_unlocked;
			bmp_plot = Glyphs.layer_print;
			bmp_noplot = Glyphs.layer_noprint;
			bmp_current = Glyphs.layer_checked;
			bmp_unchecked = Glyphs.layer_unchecked;
		}

		/// <summary>
		/// Creates nine cells to match the nine grid columns; the values are placeholders that
		/// UpdateRow overwrites, and the 30-pixel height leaves room for the painted colour blob
		/// and line samples.
		/// </summary>
		private void CreateRowCells(DataGridViewRow row)
		{
			row.CreateCells(Grid,
			                LTF.NA,
			                null, null, null, null, null, null,
			                LTF.Zero,
			                null);
			row.Height = 30;
		}

		/// <summary>
		/// Scans the entity list of every block, model space included, and counts entities whose
		/// layer is this exact node; UpdateRow calls it for every row, so each refresh walks the
		/// whole drawing.
		/// </summary>
		private int CountObjects(LinkListNode<Layer> l)
		{
			int count = 0;
			foreach(BlockDefinition b in CoreAPI.CurrentDrawing.Blocks)
			{
				if (b != null)
					for (LinkListNode<Entity> ent = b.Entities.First; ent != null; ent = ent.Next)
						if (ent.Data.Layer == l)
							count++;
			}
			return count;
		}

		/// <summary>
		/// Rows are added in the drawing's layer order, and each Tag is the layer node that all
		/// handlers read back.
		/// </summary>
		public LayerForm()
		{
			InitializeComponent();
			Translator.TranslateForm(this, true);
			Drawing drw = CoreAPI.CurrentDrawing;
			for (LinkListNode<Layer> iter = drw.Layers.First; iter != null; iter = iter.Next)
			{
				DataGridViewRow row = new DataGridViewRow();
				row.Tag = iter;
				CreateRowCells(row);
				Grid.Rows.Add(row);
			}
			// SelectCurrent below repeats this selection and refreshes every row again.
			LinkListNode<Layer> cur = drw.Variables.CurrentLayer;
			foreach(DataGridViewRow row in Grid.Rows)
			{
				UpdateRow(row);
				if (row.Tag as LinkListNode<Layer> == cur)
					row.Selected = true;
			}
			SelectCurrent();
		}

		/// <summary>
		/// Stops renaming of the drawing's Layer0 row (column 0) and any edit of the object count
		/// column (7).
		/// </summary>
		private void Grid_CellBeginEdit(object sender,
		                                DataGridViewCellCancelEventArgs e)
		{
			if (e.ColumnIndex == 0)
			{
				LinkListNode<Layer> iter = Grid.Rows[e.RowIndex].Tag as LinkListNode<Layer>;
				if (iter != null &&
				    iter == CoreAPI.CurrentDrawing.Layer0)
				{ // Can not change "0" name.
					e.Cancel = true;
					return;
				}
			}
			else if (e.ColumnIndex == 7)
			{
				e.Cancel = true;
				return;
			}
		}

		/// <summary>
		/// Values follow the column order; colour, linetype and lineweight get null because
		/// Grid_CellPainting draws them from the layer.
		/// </summary>
		private void UpdateRow(DataGridViewRow row)
		{
			LinkListNode<Layer> layiter = row.Tag as LinkListNode<Layer>;
			Layer lay = layiter.Data;
			row.SetValues(lay.Name,
			              lay.Visible ? bmp_visible : bmp_invisible,
			              lay.Locked ? bmp_locked : bmp_unlocked,
			              lay.Plot ? bmp_plot : bmp_noplot,
			              null,
			              null, null,
			              CountObjects(layiter),
			              layiter == CoreAPI.CurrentDrawing.Variables.CurrentLayer ? bmp_current : bmp_unchecked);
			CoreAPI.Redraw();
		}

		/// <summary>
		/// Uses the selection fore colour on selected rows so painted text and lines stay readable
		/// on the highlight; a new brush and pen are made for each call.
		/// </summary>
		private static void FindBrushAndPen(DataGridView grid,
		                                    DataGridViewCellPaintingEventArgs e,
		                                    out Brush brush,
		                                    out Pen pen)
		{
			DataGridViewCellStyle style = grid.DefaultCellStyle;
			bool selected = grid.Rows[e.RowIndex].Selected;
			brush = new SolidBrush(selected ? style.SelectionForeColor : style.ForeColor);
			pen = new Pen(brush);
		}

		private void Grid_CellPainting(object sender,
		                               DataGridViewCellPaintingEventArgs e)
		{
			// The header row has index -1 and no layer in its Tag.
			if (e.RowIndex < 0) return;
			Brush brush; Pen pen;
			FindBrushAndPen(Grid, e, out brush, out pen);
			Layer l = (Grid.Rows[e.RowIndex].Tag as LinkListNode<Layer>).Data;
			const int str_indent = 20;
			const int image_indent = 2;
			// The colour blob sits 2 pixels in and is centred as if 16 pixels tall; the name
			// starts at 20 pixels, so with a 30-pixel row the blob top is at Top+7.
			if (e.ColumnIndex == 4 && e.RowIndex >= 0)
			{
				e.PaintBackground(e.CellBounds, true);
				CoreUtil.DrawColorBlob(e.Graphics, l.ColorIndex,
				                       e.CellBounds.Left + image_indent,
				                       e.CellBounds.Top + e.CellBounds.Height / 2 - 8);
				string str = CoreUtil.ColorName(l.ColorIndex);
				SizeF sz = e.Graphics.MeasureString(str, Grid.Font);
				e.Graphics.DrawString(str, Grid.Font, brush,
				                      e.CellBounds.Left + str_indent,
				                      e.CellBounds.Top + e.CellBounds.Height / 2 - sz.Height / 2);
				e.Handled = true;
			}
			else if (e.ColumnIndex == 5 && e.RowIndex >= 0)
			{
				e.PaintBackground(e.CellBounds, true);
				LineTypeNewForm.DrawLinetype(e.Graphics, l.LineTypeID, Grid.Font, e.CellBounds, pen.Color);
				e.Handled = true;
			}
			else if (e.ColumnIndex == 6)
			{
				e.PaintBackground(e.CellBounds, true);
				const int indent = 2;
				// The weight sample spans Left+2 to Left+34, and its name is drawn at Left+36.
				CoreUtil.DrawLWTScaleImage(e.Graphics, pen.Color, LineWeight.LineWeightMillimeter(l.LineWeightID),
				                           e.CellBounds.Left+indent, e.CellBounds.Left+indent+32,
				                           e.CellBounds.Top + e.CellBounds.Height / 2);
				string str = LineWeight.LineWeightName(l.LineWeightID);
				SizeF sz = e.Graphics.MeasureString(str, Grid.Font);
				e.Graphics.DrawString(str, Grid.Font, brush,
				                      e.CellBounds.Left + indent + 32 + indent,
				                      e.CellBounds.Top + e.CellBounds.Height / 2 - sz.Height / 2);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Trims the name through ref, so the caller keeps the trimmed text. Rejects LTF.NA, any
		/// character of LTF.InvalidLetters, and any case-insensitive match with another row's
		/// layer. Passing the edited row as dontcheck lets an unchanged name pass; null checks
		/// every row. "Walls " becomes "Walls" and fails if a row holds "WALLS".
		/// </summary>
		private bool ValidateLayerName(ref string layname, DataGridViewRow dontcheck)
		{
			layname = layname.Trim();
			if (layname == LTF.NA)
				return false;
			if (layname.LastIndexOfAny(LTF.InvalidLetters.ToCharArray()) != -1)
				return false; // not allowed.
			foreach (DataGridViewRow row in Grid.Rows)
			{
				if (row != dontcheck)
				{
					LinkListNode<Layer> iter = row.Tag as LinkListNode<Layer>;
					Layer l = iter.Data;
					if (layname.ToUpper() == l.Name.ToUpper())
						return false; // already exists
				}
			}
			return true;
		}

		private void Grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == 0)
			{ //changing name
				string layname = (string)Grid.Rows[e.RowIndex].Cells[0].Value;
				DataGridViewRow dontcheck = Grid.Rows[e.RowIndex];
				if (!ValidateLayerName(ref layname, dontcheck))
				{
					MessageBox.Show(LTF.NotPossible);
					// On rejection this puts the layer's unchanged name back into the cell.
					UpdateRow(dontcheck);
				}
				else
				{
					(dontcheck.Tag as LinkListNode<Layer>).Data.Name = layname;
					UpdateRow(dontcheck);
				}
			}
		}

		/// <summary>
		/// Setting DialogResult closes the dialog when it is shown modally; the double-click
		/// handler also calls this with null arguments.
		/// </summary>
		private void button5_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Needs at least one row; it is only called right after a row is added.
		/// </summary>
		private void SelectLastRow()
		{
			Grid.ClearSelection();
			Grid.Rows[Grid.Rows.Count-1].Selected = true;
		}

		private void button3_Click(object sender, EventArgs e)
		{ // New
			// Moves focus off the grid before the selection is read.
			panel1.Focus();
			DataGridViewSelectedRowCollection selectedrows = Grid.SelectedRows;
			Layer source;
			string newlayname;
			if (selectedrows.Count != 1)
			{
				MessageBox.Show(LTF.NotPossible);
				return;
			}
			else
			{
				source = (selectedrows[0].Tag as LinkListNode<Layer>).Data;
			}
			// Asks again until the name is valid or the user cancels. A fresh suggestion is
			// computed on every pass, so a rejected name is not shown again.
			while (true)
			{
				newlayname = FigureNewLayerNameSuggestion();
				if (!InputStringForm.Show(LTF.Name, LTF.Copy, ref newlayname, true, false, false))
					return;
				if (ValidateLayerName(ref newlayname, null))
					break;
				MessageBox.Show(LTF.NotPossible);
			}
			Layer l = new Layer(source); l.Name =newlayname;
			LinkListNode<Layer> layiter = CoreAPI.CurrentDrawing.AddLayer(l);
			DataGridViewRow row = new DataGridViewRow();
			row.Tag = layiter;
			CreateRowCells(row);
			Grid.Rows.Add(row);
			SelectLastRow();
			UpdateRow(row);
		}

		/// <summary>
		/// Tries LTF.Layer followed by 1, 2, … up to 9999 and returns the first valid name. If 1
		/// and 2 are taken, it returns LTF.Layer + "3"; if none is free, it returns the last try
		/// and the caller's check rejects it.
		/// </summary>
		private string FigureNewLayerNameSuggestion()
		{
			string layname = LTF.NA;
			for (int n = 1; n < 10000; n++)
			{
				layname = LTF.Layer + n.ToString();
				if (ValidateLayerName(ref layname, null))
					break;
			}
			return layname;
		}

		/// <summary>
		/// Asks for confirmation first. Layers named LTF.Zero are skipped and counted, and the
		/// count is reported at the end.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{ // Erase
			panel1.Focus();
			DataGridViewSelectedRowCollection selectedrows = Grid.SelectedRows;
			int zsRemaining = 0;
			if (MessageBox.Show(this, LTF.AreYouSure, LTF.Delete, MessageBoxButtons.YesNo) != DialogResult.Yes)
				return ;
			foreach (DataGridViewRow row in selectedrows)
			{
				LinkListNode<Layer> layiter = row.Tag as LinkListNode<Layer>;
				Layer l = layiter.Data;
				if (l.Name == LTF.Zero)
				{
					zsRemaining++;
					continue;
				}
				if (row.Selected)
				{
					// The current layer is read before the erase so the erased node can still be
					// compared with it.
					LinkListNode<Layer> cur = CoreAPI.CurrentDrawing.Variables.CurrentLayer;
					EliminateLayerDependencies(layiter);
					CoreAPI.CurrentDrawing.EraseLayer(layiter);
					Grid.Rows.Remove(row);
					if (layiter == cur)
						SetLayer0ToCurrent();
				}
			}
			SelectCurrent();
			CoreAPI.Redraw();
			if (zsRemaining != 0)
				MessageBox.Show(zsRemaining.ToString() + " " + LTF.ObjectsCouldNotBeDeleted);
		}

		/// <summary>
		/// Finds the layer by the name LTF.Zero rather than through drw.Layer0; if no layer has
		/// that name, the current layer stays unchanged.
		/// </summary>
		private void SetLayer0ToCurrent()
		{
			for (LinkListNode<Layer> iter = CoreAPI.CurrentDrawing.Layers.First; iter != null; iter = iter.Next)
			{
				if (iter.Data.Name == LTF.Zero)
				{
					CoreAPI.CurrentDrawing.Variables.CurrentLayer = iter;
					break;
				}
			}
		}

		/// <summary>
		/// The dictionary only serves as a set of layers. Every entity in the drawing is set to
		/// selected or unselected, so entities on unselected layers are deselected.
		/// </summary>
		private void button4_Click(object sender, EventArgs e)
		{ // Select Objects
			Dictionary<Layer, int> selectedlayers = new Dictionary<Layer, int>();
			foreach (DataGridViewRow row in Grid.Rows)
			{
				if (row.Selected)
					selectedlayers.Add((row.Tag as LinkListNode<Layer>).Data, 0);
			}
			CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> ent)
			                         { ent.Data.Selected = selectedlayers.ContainsKey(ent.Data.Layer.Data); });
			CoreAPI.Redraw();
		}

		/// <summary>
		/// Orders false before true.
		/// </summary>
		private int CompareBool(bool b1, bool b2)
		{
			if (b1 == b2) return 0;
			if (b1 == false && b2 == true) return -1;
			return 1;
		}

		/// <summary>
		/// Compares the layers, not the cells, because image cells hold bitmaps. Names and linetype
		/// names are compared without case, and colours by index difference. For columns 7 and 8
		/// the result stays at 0 while still marked handled.
		/// </summary>
		private void Grid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
		{
			Layer l1 = (Grid.Rows[e.RowIndex1].Tag as LinkListNode<Layer>).Data;
			Layer l2 = (Grid.Rows[e.RowIndex2].Tag as LinkListNode<Layer>).Data;
			if (e.Column.Index == 0)
				e.SortResult = l1.Name.ToUpper().CompareTo(l2.Name.ToUpper());
			else if (e.Column.Index == 1)
				e.SortResult = CompareBool(l1.Visible, l2.Visible);
			else if (e.Column.Index == 2)
				e.SortResult = CompareBool(l1.Locked, l2.Locked);
			else if (e.Column.Index == 3)
				e.SortResult = CompareBool(l1.Plot, l2.Plot);
			else if (e.Column.Index == 4)
				e.SortResult = l1.ColorIndex - l2.ColorIndex;
			else if (e.Column.Index == 5)
				e.SortResult = l1.LineType.Data.Name.ToUpper().CompareTo(l2.LineType.Data.Name.ToUpper());
			else if (e.Column.Index == 6)
				e.SortResult = l1.LineWeightID.CompareTo(l2.LineWeightID);
			e.Handled = true;
		}

		/// <summary>
		/// Column indices follow InitializeComponent: 1 visible, 2 locked, 3 plot, 4 colour, 5
		/// linetype, 6 lineweight, 8 current.
		/// </summary>
		private void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0) return;
			DataGridViewRow row = Grid.Rows[e.RowIndex];
			LinkListNode<Layer> layiter = row.Tag as LinkListNode<Layer>;
			Layer lay = (row.Tag as LinkListNode<Layer>).Data;
			if (e.ColumnIndex == 1)
			{ // toggle visible
				lay.Visible = !lay.Visible;
				UpdateRow(row);
			}
			else if (e.ColumnIndex == 2)
			{ // toggle lock
				lay.Locked = !lay.Locked;
				UpdateRow(row);
			}
			else if (e.ColumnIndex == 3)
			{ // toggle plot
				lay.Plot = !lay.Plot;
				UpdateRow(row);
			}
			else if (e.ColumnIndex == 4)
			{ // color picker
				int color = lay.ColorIndex;
				if (ColorForm.SelectColor(LTF.Color, false, false, ref color, false))
				{
					lay.ColorIndex = color;
					UpdateRow(row);
				}
			}
			else if (e.ColumnIndex == 5)
			{ // linetype picker
				LineTypeID ltid;
				if (CommandLinetypeNew.GetLinetype(out ltid, lay.LineTypeID, false))
				{
					lay.LineTypeID = ltid;
					UpdateRow(row);
				}
			}
			else if (e.ColumnIndex == 6)
			{ // lineweight picker
				LineWeightID lwt = lay.LineWeightID;
				System.Windows.Forms.Application.DoEvents();
				if (LineWeightForm.SelectLineWeight(ref lwt, true))
				{
					lay.LineWeightID = lwt;
					UpdateRow(row);
				}
			}
			else if (e.ColumnIndex == 8)
			{ // set current
				// Only the current-layer images are rewritten here, not the whole row through
				// UpdateRow.
				CoreAPI.CurrentDrawing.Variables.CurrentLayer = layiter;
				foreach(DataGridViewRow r in Grid.Rows)
					r.Cells[8].Value = bmp_unchecked;
				Grid.Rows[e.RowIndex].Cells[8].Value = bmp_current;
			}
		}

		private void Grid_SelectionChanged(object sender, EventArgs e)
		{
			btnErase.Enabled = (Grid.SelectedRows.Count >= 1);
			btnFilter.Enabled = Grid.SelectedRows.Count > 0;
		}

		private void LayerForm_MouseClick(object sender, MouseEventArgs e)
		{ // Force selected row to be the current layer on ANY mouse click.
			SelectCurrent();
		}

		/// <summary>
		/// Selects only the current layer's row and refreshes every row, so each call walks all
		/// entities once per row.
		/// </summary>
		private void SelectCurrent()
		{
			Drawing drw = CoreAPI.CurrentDrawing;
			LinkListNode<Layer> cur = drw.Variables.CurrentLayer;
			foreach (DataGridViewRow row in Grid.Rows)
			{
				LinkListNode<Layer> iter = row.Tag as LinkListNode<Layer>;
				row.Selected = (iter == cur);
				UpdateRow(row);
			}
		}

		private void LayerForm_Shown(object sender, EventArgs e)
		{
			SelectCurrent();
		}

		private void Grid_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			this.button5_Click(sender, null);
		}

		/// <summary>
		/// KeyPreview lets the form see Delete before the grid, and it runs the same confirmed
		/// erase as the button.
		/// </summary>
		private void LayerForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
				this.button1_Click(btnErase, new EventArgs());
		}

		/// <summary>
		/// Refuses Layer0 with a message. For every other layer, model-space entities on it are
		/// erased and entities in other blocks are replaced by copies on Layer0.
		/// </summary>
		private void EliminateLayerDependencies(LinkListNode<Layer> layiter)
		{
			Drawing drw = CoreAPI.CurrentDrawing;
			BlockDefinition model = drw.ModelSpace.Data;

			if (layiter == drw.Layer0)
			{
				MessageBox.Show(LTF.CantEliminateZ);
				return;
			}
			for (LinkListNode<BlockDefinition> biter = drw.Blocks.First; biter != null; biter = biter.Next)
			{ // on layer deletion, erase the objects on it from model space and
			  // redefine those in other blocks onto layer0.
				LinkListNode<Entity> ent = biter.Data.Entities.First;
				while (ent != null)
				{
					if (biter == drw.ModelSpace)
					{
						if (ent.Data.Layer == layiter)
						{
							// Next is read before EraseEntity, so the walk carries on from the
							// following node.
							LinkListNode<Entity> nextent = ent.Next;
							drw.EraseEntity(ent);
							ent = nextent;
							continue;
						}
					}
					else
					{
						if (ent.Data.Layer == layiter)
						{
							Entity newent = ent.Data.Copy();
							newent.Layer = drw.Layer0;
							CoreAPI.ReplaceEntity(drw, ent, newent);
						}
					}
					ent = ent.Next;
				}
			}
		}
		/// <summary>
		/// Clears the drawing's entity selection only; the grid's row selection is left as it is.
		/// </summary>
		void button1_Click_1(object sender, EventArgs e)
		{ // Unselect All
			CoreAPI.CurrentDrawing.UnselectAll();
			btnFilter.Enabled = Grid.SelectedRows.Count > 0;
			CoreAPI.Redraw();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The order of the columns in AddRange fixes the indices 0 to 8 that the cell handlers
		/// test.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle rowHeaderStyle = new DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerForm));
			this.Grid = new DataGridView();
			this.btnErase = new Button();
			this.button3 = new Button();
			this.btnFilter = new Button();
			this.btnOK = new Button();
			this.panel1 = new Panel();
			this.button1 = new Button();
			this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
			this.ColName = new DataGridViewTextBoxColumn();
			this.ColVisible = new DataGridViewImageColumn();
			this.ColLocked = new DataGridViewImageColumn();
			this.ColPlot = new DataGridViewImageColumn();
			this.ColColor = new DataGridViewImageColumn();
			this.LineType = new DataGridViewImageColumn();
			this.ColLineweight = new DataGridViewImageColumn();
			this.ColCount = new DataGridViewTextBoxColumn();
			this.Column1 = new DataGridViewImageColumn();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// Grid
			this.Grid.AllowUserToAddRows = false;
			this.Grid.AllowUserToDeleteRows = false;
			this.Grid.AllowUserToResizeRows = false;
			this.Grid.BackgroundColor = SystemColors.Control;
			this.Grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.Grid.Columns.AddRange(new DataGridViewColumn[] {
				this.ColName,
				this.ColVisible,
				this.ColLocked,
				this.ColPlot,
				this.ColColor,
				this.LineType,
				this.ColLineweight,
				this.ColCount,
				this.Column1});
			resources.ApplyResources(this.Grid, "Grid");
			this.Grid.Name = "Grid";
			rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			rowHeaderStyle.BackColor = SystemColors.Control;
			rowHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			rowHeaderStyle.ForeColor = SystemColors.WindowText;
			rowHeaderStyle.SelectionBackColor = SystemColors.Desktop;
			rowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
			rowHeaderStyle.WrapMode = DataGridViewTriState.True;
			this.Grid.RowHeadersDefaultCellStyle = rowHeaderStyle;
			this.Grid.RowHeadersVisible = false;
			this.Grid.RowTemplate.DefaultCellStyle.BackColor = SystemColors.Control;
			this.Grid.RowTemplate.DefaultCellStyle.ForeColor = Color.Black;
			this.Grid.RowTemplate.DefaultCellStyle.SelectionBackColor = Color.RoyalBlue;
			this.Grid.RowTemplate.DefaultCellStyle.SelectionForeColor = Color.White;
			this.Grid.RowTemplate.DividerHeight = 2;
			this.Grid.RowTemplate.Resizable = DataGridViewTriState.False;
			this.Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.Grid.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.Grid_CellBeginEdit);
			this.Grid.CellClick += new DataGridViewCellEventHandler(this.Grid_CellClick);
			this.Grid.CellEndEdit += new DataGridViewCellEventHandler(this.Grid_CellEndEdit);
			this.Grid.CellPainting += new DataGridViewCellPaintingEventHandler(this.Grid_CellPainting);
			this.Grid.SelectionChanged += new EventHandler(this.Grid_SelectionChanged);
			this.Grid.SortCompare += new DataGridViewSortCompareEventHandler(this.Grid_SortCompare);
			// btnErase
			resources.ApplyResources(this.btnErase, "btnErase");
			this.btnErase.FlatAppearance.BorderSize = 0;
			this.btnErase.Image = StdBtnIcons.Remove;
			this.btnErase.Name = "btnErase";
			this.btnErase.UseVisualStyleBackColor = true;
			this.btnErase.Click += new EventHandler(this.button1_Click);
			// button3
			resources.ApplyResources(this.button3, "button3");
			this.button3.FlatAppearance.BorderSize = 0;
			this.button3.Image = StdBtnIcons.Add;
			this.button3.Name = "button3";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new EventHandler(this.button3_Click);
			// btnFilter
			resources.ApplyResources(this.btnFilter, "btnFilter");
			this.btnFilter.Name = "btnFilter";
			this.btnFilter.UseVisualStyleBackColor = true;
			this.btnFilter.Click += new EventHandler(this.button4_Click);
			// btnOK
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new EventHandler(this.button5_Click);
			// panel1
			this.panel1.Controls.Add(this.button1);
			this.panel1.Controls.Add(this.btnFilter);
			this.panel1.Controls.Add(this.btnErase);
			this.panel1.Controls.Add(this.btnOK);
			this.panel1.Controls.Add(this.button3);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// button1
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click_1);
			// dataGridViewTextBoxColumn1
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			// dataGridViewTextBoxColumn2
			this.dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			// ColName
			resources.ApplyResources(this.ColName, "ColName");
			this.ColName.Name = "ColName";
			// ColVisible
			resources.ApplyResources(this.ColVisible, "ColVisible");
			this.ColVisible.Name = "ColVisible";
			this.ColVisible.SortMode = DataGridViewColumnSortMode.Automatic;
			// ColLocked
			resources.ApplyResources(this.ColLocked, "ColLocked");
			this.ColLocked.Name = "ColLocked";
			this.ColLocked.SortMode = DataGridViewColumnSortMode.Automatic;
			// ColPlot
			resources.ApplyResources(this.ColPlot, "ColPlot");
			this.ColPlot.Name = "ColPlot";
			this.ColPlot.SortMode = DataGridViewColumnSortMode.Automatic;
			// ColColor
			resources.ApplyResources(this.ColColor, "ColColor");
			this.ColColor.Name = "ColColor";
			this.ColColor.SortMode = DataGridViewColumnSortMode.Automatic;
			// LineType
			resources.ApplyResources(this.LineType, "LineType");
			this.LineType.Name = "LineType";
			this.LineType.SortMode = DataGridViewColumnSortMode.Automatic;
			// ColLineweight
			resources.ApplyResources(this.ColLineweight, "ColLineweight");
			this.ColLineweight.Name = "ColLineweight";
			this.ColLineweight.SortMode = DataGridViewColumnSortMode.Automatic;
			// ColCount
			this.ColCount.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.ColCount, "ColCount");
			this.ColCount.Name = "ColCount";
			// Column1
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			// LayerForm
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.Grid);
			this.Controls.Add(this.panel1);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LayerForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Shown += new EventHandler(this.LayerForm_Shown);
			this.KeyDown += new KeyEventHandler(this.LayerForm_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
