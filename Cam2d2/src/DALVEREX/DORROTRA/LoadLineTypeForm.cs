/*
 * Lets the user pick line types from a fixed catalogue shown in a grid, then reports the picks
 * through LoadedLineTypes. The constructor builds one LineType per row and keeps it in the row's
 * Tag. The cells themselves hold no values, so everything that needs a line type reads it from
 * Tag: painting, sorting and the OK handler. CellPainting draws each row's name, description and a
 * scaled sample of its dash pattern. OK, a double-click on a row, or Enter copies the selected
 * rows' line types into LoadedLineTypes and closes the dialog with OK.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DALVEREX.DORROTRA
{
	public partial class LoadLineTypeForm : Form
	{
		/// <summary>
		/// Filled only by button1_Click. The caller reads it after ShowDialog returns OK.
		/// </summary>
		public List<LineType> LoadedLineTypes = new List<LineType>();

		public LoadLineTypeForm()
		{
			InitializeComponent();
			Translator.TranslateForm(this, true);
			// The rows appear in this order until the user sorts a column. Each call passes a
			// name, a description, and the numbers given to the LineType constructor.
			PushLineType("Solid", "Solid", 4, 1);
			PushLineType("Dash", "Dash", 4, 1, 0, 1);
			PushLineType("Center", "Center", 4, 1, 0, 1, 0, 1);
			PushLineType("Hidden", "Hidden", 0, 2);
			PushLineType("ACAD_ISO02W100", "ISO dash __ __ _", 12.7, 6.35, 12.7, 6.35, 0, 6.35);
			PushLineType("ACAD_ISO03W100", "ISO dash __ __", 6.35, 3.175, 6.35, 3.175, 0, 3.175);
			PushLineType("ACAD_ISO04W100", "ISO long-dash dash", 25.4, 12.7, 25.4, 12.7, 0, 12.7);
			PushLineType("Border", "Border __ __ .", 31.75, 6.35, 6.35, 6.35);
			PushLineType("DIVIDE", "Divide . . .", 19.05, 3.175, 3.175, 3.175);
			PushLineType("ECCENTRIC", "Eccentric _ . _ .", 63.5, 12.7, 12.7, 12.7);
			PushLineType("CENTER", "Center ____ _ ____ _ ", 12.7, 6.35, 0, 6.35);
			PushLineType("ACAD_ISO09W100", "Dot . . . . . . . . . . . . . . . . . . . ", 6.35, 3.175, 0, 3.175);
			PushLineType("BORDER", "Border __ _ __ _ __ _", 25.4, 12.7, 0, 12.7);
			PushLineType("DOT", "Dot ..............................................", 12.7, 6.35);
			PushLineType("DOT2", "Dot (.5x) ........................................", 6.35, 3.175);
			PushLineType("DOTX", "Dot (2x) ...................", 25.4, 12.7);
			PushLineType("DASHDOT", "Dash dot __ . __ . __ . __ . __ . __ . ", 12.7, 6.35, 0, 6.35, 0, 6.35);
			PushLineType("DASHDOT2", "Dash dot (.5x) _._._._._._._._._._._._._._._._._._._._._._.", 6.35, 3.175, 0, 3.175, 0, 3.175);
			PushLineType("DASHDOTX", "Dash dot (2x) ____  ____  ____  ____  ____  ____  ____  ___", 25.4, 12.7, 0, 12.7, 0, 12.7);
			PushLineType("DASHED", "Dash ____ ____ ____ ____ ____ ____ ____ ____ ___", 0, 6.35);
			PushLineType("DASHED2", "Dash (.5x) ___ ___ ___ ___ ___ ___ ___ ___ ___ ___ ___", 0, 3.175);
			PushLineType("DASHEDX", "Dash (2x) ________    ________    ________    _______", 0, 12.7);
			PushLineType("HIDDEN", "Hidden  ____ ____ ____ ____ ___", 6.35, 3.175);
			PushLineType("HIDDEN2", "Hidden (.5x) _ _ _ _ _ _ _ _ _ _", 3.175, 1.5875);
			PushLineType("HIDDENX", "Hidden (2x)    ____    ____    ", 12.7, 6.35);
			PushLineType("Border2", "Border (2x) ________     ________     ______", 31.75, 6.35, 6.35, 6.35, 6.35, 6.35);
			PushLineType("BORDERX2", "Border2 ____ ____ ____ ____ ____ ____ ____ ____", 15.875, 3.175, 3.175, 3.175, 3.175, 3.175);
			PushLineType("BORDER2X2", "Border (2x) ____  ____  ____  ____  ____  ___", 63.5, 12.7, 12.7, 12.7, 12.7, 12.7);
			PushLineType("PHANTOM", "Phantom ________  ________  ________  _", 12, 3);
			PushLineType("PHANTOM2", "Phantom2 ____________  ____________  ____________  ____", 12, 18);
			PushLineType("PHANTOMX", "Phantom (2x) _ _ _    ____    ____  ", 24, 3, 0, 3);
			PushLineType("PHANTOMX2", "Phantom2 (2x) _ _ _    ____    ____    ____  ", 24, 3, 0, 3, 0, 3);
			PushLineType("PHANTOMX4", "Phantom (4x) _ _ _ _ _    ____              ____   ________  ", 24, 3, 0, 3, 0, 3, 0, 3);
			PushLineType("TINYDOT", " Dot .................... ", 0, 3);
			PushLineType("CENTER2", "Center (.5x) ________        ___        ____", 24, 3, 6, 3);
			PushLineType("CENTERX", "Center (2x)     ________               ________     ______", 24, 3, 6, 3, 6, 3);
			PushLineType("CENTER1X2", "Center2      ____   _   ____   _   ____   _   ___", 12, 3, 0, 3);
			PushLineType("CENTERX2", "Center (2x)    ____    ____       _          _", 12, 3, 12, 3, 0, 3);
			PushLineType("CENTERX1_2", "Center2 (2x) _____     _     _____     _     ____", 12, 3, 0, 3, 0, 3);
			PushLineType("CENTER2X2", "Center (4x)   ____    ____       _          _          _", 12, 3, 12, 3, 0, 3, 0, 3);
			PushLineType("CENTERX1_2_2", "Center2 (4x)   _____     _     _____     _     _____     _", 12, 3, 0, 3, 0, 3, 0, 3);
			PushLineType("CENTER2X2_2", "Center (5x)   ____    ____       _          _          _          _", 12, 3, 12, 3, 0, 3, 0, 3, 0, 3);
		}
		void PushLineType(String name, String description, params double[] data)
		{
			LineType lt = new LineType(name, description, data);
			// Rows.Add() returns the new row's index, and that index is used to attach the
			// LineType as the row's Tag.
			int ndx = Grid.Rows.Add();
			Grid.Rows[ndx].Tag = lt;
		}

		private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// A negative row index is the column header. Returning before Handled is set leaves
			// the header to default painting.
			if (e.RowIndex<0)
				return;
			LineType lt = Grid.Rows[e.RowIndex].Tag as LineType;
			if (lt == null)
				return;
			if (e.ColumnIndex==0)
			{
				// PaintBackground with true also paints the selection highlight, so selected rows
				// still look selected under the custom text.
				e.PaintBackground(e.CellBounds, true);
				String s = lt.Name;
				var size = e.Graphics.MeasureString(s, Grid.Font);
				Brush brush = Brushes.Blue;
				e.Graphics.DrawString(s, Grid.Font, brush, 
					e.CellBounds.Left, 
					e.CellBounds.Top + (e.CellBounds.Height / 2) - (size.Height / 2));
			}
			else if(e.ColumnIndex==1)
			{
				e.PaintBackground(e.CellBounds, true);
				String s = lt.Description;
				var size = e.Graphics.MeasureString(s, Grid.Font);
				Brush brush = Brushes.Blue;
				e.Graphics.DrawString(s, Grid.Font, brush,
					e.CellBounds.Left,
					e.CellBounds.Top + (e.CellBounds.Height / 2) - (size.Height / 2));

				double len = 0;
				foreach (double d in lt.Pattern)
					len += d;
				// The sample is stretched by an integer factor so one pattern repeat spans about
				// 500 pixels. For example, a Pattern summing to 19.05 gives 500/19.05 ≈ 26.2,
				// truncated to 26, so the sample covers about 495 pixels. Math.Max keeps the
				// factor at 1 or more.
				int scale = Math.Max(1, (int)(500 / len));
				len *= scale;
				// The sample starts 4 pixels to the right of the description text.
				int left = e.CellBounds.Left + (int)size.Width + 4;
				int right = left + (int)len;
				// The clip keeps a sample wider than the cell inside it. ResetClip afterwards
				// stops the clip from affecting later painting on the same Graphics.
				e.Graphics.SetClip(e.CellBounds, CombineMode.Intersect);
				lt.DrawPreviewLine(e.Graphics,Pens.Black,
					scale/2,
					left, right, 
					e.CellBounds.Top + (e.CellBounds.Height / 2));
				e.Graphics.ResetClip();
			}
			// Setting Handled suppresses the grid's default painting for this cell, so only the
			// custom drawing shows.
			e.Handled = true;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Scans every row rather than SelectedRows. Rows whose Tag is not a LineType are
			// skipped.
			foreach( DataGridViewRow row in Grid.Rows)
			{
				if (row.Selected)
				{
					LineType lt = row.Tag as LineType;
					if (lt != null)
						LoadedLineTypes.Add(lt);
				}
			}
			// Setting DialogResult on a modal form closes it, and ShowDialog returns OK.
			DialogResult = DialogResult.OK;
		}

		private void button2_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void Grid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
		{
			// The grid compares rows by the LineType in each row's Tag, because the cells carry no
			// values.
			LineType row1 = (LineType)Grid.Rows[e.RowIndex1].Tag;
			LineType row2 = (LineType)Grid.Rows[e.RowIndex2].Tag;
			// The first column sorts by Name and any other column by Description. Both strings are
			// upper-cased first, so letter case does not change the order.
			if (e.Column.Index == 0)
				e.SortResult = row1.Name.ToUpper().CompareTo(row2.Name.ToUpper());
			else
				e.SortResult = row1.Description.ToUpper().CompareTo(row2.Description.ToUpper());

		}

		private void Grid_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A header double-click has a negative row index and is ignored. A double-click on a
			// row accepts the current selection, the same as OK.
			if (e.RowIndex >= 0)
				button1_Click(sender, e);
		}

		private void Grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0)
				button1_Click(sender, e);
		}

		private void Grid_SelectionChanged(object sender, EventArgs e)
		{
			// OK is enabled only when exactly one row is selected.
			button1.Enabled = Grid.SelectedRows.Count == 1;
		}
	}
}
