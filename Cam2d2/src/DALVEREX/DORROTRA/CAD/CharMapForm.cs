/*
 * Shows the glyphs of one font as a four-column grid of rendered bitmaps and passes a
 * double-clicked character to the caller's writechar callback. Each time the form becomes visible
 * it reloads the glyph list and rebuilds the grid. Cells are owner-painted from bitmaps rendered
 * on first use and cached per character code until the font changes or the form closes. Closing
 * only hides the form, so one instance is reused.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public partial class CharMapForm : Form
	{
		/// <summary>
		/// The cache owns its bitmaps; ClearCache disposes them before emptying it.
		/// </summary>
		Dictionary<int, Bitmap> cache = new Dictionary<int, Bitmap>();
		private Action<char> writechar;
		private int bitmapsize = 100;
		List<char> chars;
		string fontid;

		public CharMapForm(Action<char> writechar, string fontid)
		{
			this.InitializeComponent();

			Translator.TranslateForm(this, true);
			// Four 100-pixel columns plus 19 pixels, and four rows high.
			grid.Width	= 4*bitmapsize+19;
			grid.Height	= 4*bitmapsize;
			grid.Columns[0].Width = bitmapsize;
			grid.Columns[1].Width = bitmapsize;
			grid.Columns[2].Width = bitmapsize;
			grid.Columns[3].Width = bitmapsize;
			
			panel1.Top = grid.Bottom + 4;
			this.SetFont(fontid);
			this.writechar = writechar;
		}
		public void SetFont(string fontid)
		{
			// Bitmaps drawn in the old font must not be reused. The grid itself is refilled on the
			// next show.
			this.ClearCache();
			this.fontid = fontid;
		}

		void ClearCache()
		{
			foreach( Bitmap bmp in cache.Values )
				bmp.Dispose();
			cache.Clear();
		}

		void PopulateGrid()
		{
			grid.Rows.Clear();
			List<char> row = new List<char>();
			for (int i = 0; i < chars.Count; i++)
			{
				row.Add(chars[i]);
				// Chars go into rows of four. The remainder is padded with '\0': 9 chars give two
				// full rows plus one row with a single char. A count divisible by four, including
				// zero, still adds one all-'\0' row.
				if( row.Count == 4 )
				{
					int j = grid.Rows.Add( new object[] { row[0], row[1], row[2], row[3] } );
					grid.Rows[j].Height = this.bitmapsize;
					row.Clear();
				}
			}

			while( row.Count < 4 )
				row.Add('\0');

			grid.Rows.Add( new object[] { row[0], row[1], row[2], row[3] } );
			grid.Rows[grid.Rows.Count-1].Height = this.bitmapsize;
		}

		#region Event handlers

		private void TempForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Cancelling the close keeps the form and its handle alive for the next show.
			e.Cancel = true;
			this.Hide();
			this.ClearCache();
		}

		private DataGridViewCell GetEventCell(DataGridViewCellEventArgs e)
		{
			return grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
		}
		private void grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			char ch = (char)grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
			// Padding cells hold '\0' and are ignored.
			if( ch != '\0' )
				writechar( ch );
		}
			
		private void grid_CellPainting(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
		{
			DataGridViewCell cell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
			if( cell == null )
				return;

			// Cells without a value return before Handled is set, so default painting applies.
			if( cell.Value == null )
				return;
			
			char ch = (char)cell.Value;
			e.PaintBackground( e.CellBounds, true );
			if(ch != '\0')
			{
				Image img = GetImage(ch);			
				e.Graphics.DrawImage( img, e.CellBounds.Location );

				// A 20-pixel strip at the cell bottom shows the code in decimal with the
				// character.
				float x = e.CellBounds.Left + 5;
				float y= e.CellBounds.Bottom - 20;
				float width = e.CellBounds.Width - 2;
				float height = 20;
				RectangleF rect2 = new RectangleF(x,y,width,height);
				using (Font fnt = new Font("Courier New", 8)) {
					e.Graphics.DrawString( string.Format( "{0} ('{1}')", (int)ch, ch ), fnt, Brushes.Blue, rect2 );
				}
			}
			
			e.Graphics.DrawRectangle( Pens.Black, e.CellBounds );
			// Stops the grid from also drawing the char value as text.
			e.Handled = true;
		}

		private Image GetImage(int index)
		{
			if( cache.ContainsKey(index) )
				return cache[index];

			ImageDumper2 img = new ImageDumper2();

			string ts = new string((char)index,1);
			List<Entity> ents = new List<Entity>();
			// The text is 60 units high for a 100-pixel bitmap. The view window is centred on the
			// text horizontally, spans ls in both directions and starts 15 units below the
			// baseline.
			EntityText ete = new EntityText( fontid, ts, Point2d.Origo, 0, bitmapsize-40 );

			ete.Color = -1;
			ents.Add( ete );

			int off = -15;
			Point2d center = ete.Extents.Center;
			double ls = CadAPI.GetFontLineSpacing(this.fontid, this.bitmapsize-2-2) * 0.6;
			Extents2d extents = new Extents2d( center.x - ls*0.5, off, center.x + ls*0.5, ls+off );

			Bitmap bmp = new Bitmap(bitmapsize,bitmapsize);
			img.CreateImage( ents, bitmapsize, bitmapsize, extents, bmp, 0, Color.Transparent, true, true );
			cache[index] = bmp;
		
			return bmp;
		}

		private void grid_SelectionChanged(object sender, EventArgs e)
		{
			lblUnicode.Text = "";
			// Any cast failure on the selected value leaves the label blank.
			if( grid.SelectedCells.Count != 1 ) return;
			DataGridViewCell selecteditem = grid.SelectedCells[ 0 ];
			try
			{
				char ch = (char)selecteditem.Value;
				string hex = Char2Hex( ch );
				lblUnicode.Text = hex;
			}
			catch{}
		}

		static private string Char2Hex(char ch)
		{
			// A char is at most FFFF, so the result is always exactly four digits. For example,
			// 'A' gives "0041".
			return string.Format( "{0:X}", (int)ch ).PadLeft( 4, '0' );
		}

		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Hide();	
		}

		private void CharMapForm_KeyDown(object sender, KeyEventArgs e)
		{
			// Because && binds tighter than ||, this means Ctrl+M or a plain Escape. KeyPreview
			// lets the form see these keys before the grid.
			if(e.Control && e.KeyCode==Keys.M || e.KeyCode==Keys.Escape)
			{
				this.Hide();
			}
		}

		private void CharMapForm_VisibleChanged(object sender, System.EventArgs e)
		{
			if( !this.Visible ) return;

			// Re-read on every show, so a SetFont made while the form was hidden takes effect
			// here.
			chars = EntityText.EnumerateGlyphs( fontid );
			PopulateGrid();
		}
	}
}
