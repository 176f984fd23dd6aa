/*
 * Lets the user pick a font, preview it, browse its glyphs and type text into the current drawing
 * through a CurvedTextWriter that lays characters along a polyline. The selected list item plus
 * the bold and italic toggles make a font ID, which is stored as the current CAD font and pushed,
 * with the height and alignment radios, into the writer by TrySetHeightAndFontOnWriter. Keystrokes
 * and double-clicked glyph cells both go through AddChar to the writer, and the redraw handler
 * draws its caret. The buttons and the close box do not act themselves: Do records an Action in
 * UserAction and hides the form, which is kept alive between uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using Math = System.Math;
using Point = System.Drawing.Point;
using Point2d = DALVEREX.Genamo.Point2d;
using Poly2d = DALVEREX.Genamo.Poly2d;
using Timer = System.Windows.Forms.Timer;
using TXTextControlWP = TXTextControl.TextControl;
using DALVEREX.DORROTRA.SignMaker.FontTracer;

namespace DALVEREX.DORROTRA.SignMaker.FontTracer
{
    public class FontTracerForm : System.Windows.Forms.Form
    {        
        /// <summary>
        /// Last requested action, set by Do just before the form hides; nothing in this class reads
        /// it back.
        /// </summary>
        public Action UserAction;
        /// <summary>
        /// Glyphs of the current font in grid order, four per row; replaced by UpdateGrid and
        /// indexed by CharFromRowCol.
        /// </summary>
        private List<char> chars;
        /// <summary>
        /// Receives typed characters and owns the list of created entities; replaced by WriteOnPoly
        /// each time a new path is chosen.
        /// </summary>
        CurvedTextWriter writer;
        /// <summary>
        /// One-shot flag: set by Do, consumed by the next Activated event to hand keyboard focus
        /// back to the drawing panel.
        /// </summary>
        private bool focusviewport;

        public FontTracerForm()
        {
            // Translation runs after InitializeComponent so that all controls exist to be
            // relabelled.
            InitializeComponent();
            Translator.TranslateForm(this, true);

            // Gives picturePreview an Image sized to its client area before the first preview is
            // drawn.
            Bitmap bitmap = new Bitmap(picturePreview.ClientSize.Width, picturePreview.ClientSize.Height);
            picturePreview.Image = bitmap;

            // Runs before any writer exists, so the font and height it sets reach the writer only
            // when PlaceCursorInCenterOfScreen creates it below.
            this.InitializeFontlist();
            this.InitilizeGrid();
            this.HideSymbols();
            this.PlaceCursorInCenterOfScreen();
        }

        /// <summary>
        /// Non-null after construction, because the constructor always creates a writer through
        /// PlaceCursorInCenterOfScreen.
        /// </summary>
        public List<LinkListNode<Entity>> GetCreatedEntities() {
            return writer.CreatedEntities;
        }

        internal void SetExplodedText(bool v) {
            this.ExplodeText.Checked = v;
        }

        /// <summary>
        /// Starts typing at the middle of the visible view on a straight two-point path running
        /// 1000 world units along +X from that point.
        /// </summary>
        private void PlaceCursorInCenterOfScreen() {

            Point2d cursor = this.GetCenterOfScreenInWorldCoordinates();
            Point2d endpoint = new Point2d(cursor);
            endpoint.Translate(1000, 0);

            this.WriteOnPoly(new Poly2d(new Point2d[] { cursor, endpoint }), cursor);
        }

        private Point2d GetCenterOfScreenInWorldCoordinates() {
            return DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing).Center;
        }

        /// <summary>
        /// Does nothing until a writer exists; otherwise asks it to draw its caret with the
        /// redraw's drawer.
        /// </summary>
        public void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
        {
            if (writer != null)
            {
                writer.DrawCaret(e.Drawer);
            }
        }

        /// <summary>
        /// With gridbitmapsize 100 the grid is 419 by 400 pixels: four 100-pixel columns plus 19
        /// pixels of room on the right, and four rows high.
        /// </summary>
        private void InitilizeGrid()
        {
            this.grid.Width = 4 * gridbitmapsize + 19;
            this.grid.Height = 4 * gridbitmapsize;
            this.grid.Columns[0].Width = gridbitmapsize;
            this.grid.Columns[1].Width = gridbitmapsize;
            this.grid.Columns[2].Width = gridbitmapsize;
            this.grid.Columns[3].Width = gridbitmapsize;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The symbol panel counts as hidden when the client width reaches no more than 5
            // pixels past the grid's left edge, so this button toggles between the two widths.
            if(this.ClientSize.Width <= grid.Left + 5) {
            	ShowSymbols();
            } else {
				HideSymbols();
            }
        }

		private void HideSymbols() {
			// Cutting the client width at grid.Left leaves everything left of the grid visible and
			// the grid itself off the form.
			this.ClientSize = new System.Drawing.Size(this.grid.Left, this.ClientSize.Height);
		}

		private void ShowSymbols() {
			// Widens the form so the grid is followed by a margin equal to the font list's left
			// margin.
			this.ClientSize = new System.Drawing.Size(this.grid.Right + this.fontlist.Left, this.ClientSize.Height);
		}
		
        internal bool GetExplodeText()
        {
            return this.ExplodeText.Checked;
        }

        private void InitializeFontlist()
        {
            //строку вида "DejaVuSerif Normal 14" разбираем на составляющие
            string str_orig = CAD.CadAPI.Variables.CurrentFont;

            string fontFamily;
            bool isBold, isItalic;
            // ParsePangoString fills the out values in all cases; they are used for the family
            // match only when it reports success, but the bold and italic values below are applied
            // regardless.
            bool parsed = Turtle.FontUtils.ParsePangoString(str_orig, out fontFamily, out isBold, out isItalic);

            //строки заполняем шрифтами
			this.fontlist.Items.Clear();
	            foreach (EnumeratedFont font in EntityText.EnumerateFonts()) {
	                var item = new ListViewItem(font.Name);
	                // Fonts whose ID starts with "VF:Ar:" get no icon; all others show image 0 of
	                // imageList1.
	                item.ImageIndex = font.FontID.StartsWith("VF:Ar:") ? -1 : 0;
	                item.Tag = font;
	                //если имя шрифта совпадает с текущим шрифтом, то его надо подсветить
	            	if (parsed && fontFamily.ToLowerInvariant() == font.Name.ToLowerInvariant()) {
	                    item.Selected = true;
	                }
	                this.fontlist.Items.Add(item);
	            }

            // Changing Checked raises CheckedChanged, which runs UpdateChangeFont and writes the
            // current font back with these flags.
            this.boldToggle.Checked = isBold;
            this.italicToggle.Checked = isItalic;
        }

        private void btnHeight_Click(object sender, EventArgs e)
        {
            Do(Action.PickHeight);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Do(Action.Close);
        }

        private void FontTracerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled unless the application exits or the system shuts down, so the
            // form is otherwise only hidden and its writer, cache and choices survive to the next
            // show. The close request is passed on through UserAction like the buttons.
            if (e.CloseReason != CloseReason.ApplicationExitCall && e.CloseReason != CloseReason.WindowsShutDown) {
                e.Cancel = true;//window only may be hidden
            }
            Do(Action.Close);
        }

        private void CloseForm()
        {
            Do(Action.Close);
        }

        private void btnObjectCursor_Click(object sender, EventArgs e)
        {
            Do(Action.PickObjectAndSide);
        }

        /// <summary>
        /// Every button and the close box end here: the action is stored and the form hidden, and
        /// focusviewport makes the next activation focus the drawing panel.
        /// </summary>
        private void Do(Action action)
        {
            this.focusviewport = true;
            this.UserAction = action;
            Visible = false;
        }

        

        #region Font preview
        private void edPreview_TextChanged(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        /// <summary>
        /// Null unless exactly one item is selected and its Tag holds an EnumeratedFont; the list
        /// is single-select, so this is the one selected font.
        /// </summary>
        EnumeratedFont CurrentEnumeratedFont
        {
            get
            {
                if (fontlist.SelectedItems.Count != 1)
                {
                    return null;
                }
                return fontlist.SelectedItems[0].Tag as EnumeratedFont;
            }
        }

        string CurrentFontID
        {
            get
            {
                if (CurrentEnumeratedFont == null)
                {
                    return null;
                }
                return CurrentEnumeratedFont.FontID;
            }
        }        

        private void fontlist_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateChangeFont();
        }

        /// <summary>
        /// Font list, bold, italic and both alignment radio groups all call this: it saves the
        /// styled font ID as the current CAD font, then refreshes the preview, the glyph grid and
        /// the writer, in that order.
        /// </summary>
        private void UpdateChangeFont()
        {
            if (CurrentEnumeratedFont == null) {
            	return;
            }
            
			string newFont = CurrentEnumeratedFont.FontID;
			
			ApplyBoldItalic(ref newFont, boldToggle.Checked, italicToggle.Checked);
						
            CAD.CadAPI.Variables.CurrentFont = newFont;
			
    		this.UpdatePreview();
            this.UpdateGrid();
            this.TrySetHeightAndFontOnWriter();
        }
        
        /// <summary>
        /// Appends a "::" marker and then B and/or I; for example "Arial" becomes "Arial::BI" with
        /// both set, "Arial::I" with italic only, and stays "Arial" with neither.
        /// </summary>
        private static void ApplyBoldItalic(ref string fontid, bool bold, bool italic) {
			if (bold || italic) {
			 	fontid += "::";
			} 
			
			if (bold) {
				fontid += "B";
			} 
			
			if (italic) {
				fontid += "I";
			}
        }
 
        /// <summary>
        /// Height is applied only when positive and the font only when one is selected, so a
        /// non-positive height leaves the writer's height unchanged; a full redraw follows either
        /// way.
        /// </summary>
        private void TrySetHeightAndFontOnWriter()
        {
            if (writer == null)
            {
                return;
            }
            if (this.height > 0) {
	            writer.SetHeight(height);
            }

            if (CurrentEnumeratedFont != null) {
            	string fontid = CurrentEnumeratedFont.FontID;
				ApplyBoldItalic(ref fontid, boldToggle.Checked, italicToggle.Checked);
				
				TextJustify vert = CAD.TextJustify.Left;
				if (this.AlignCenter.Checked) {
					vert = TextJustify.Center;
				} else if (this.AlignTop.Checked) {
					vert = TextJustify.Right;
				}
				
				TextJustify horiz = CAD.TextJustify.Left;
				if (this.ACenter.Checked) {
					horiz = TextJustify.Center;
				} else if (this.ARight.Checked) {
					horiz = TextJustify.Right;
				}
				
				this.writer.SetFont(fontid, vert, horiz);
            }
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }
        #endregion

        #region Grid

        /// <summary>
        /// Side, in pixels, of each glyph cell image and of every grid column.
        /// </summary>
        private readonly int gridbitmapsize = 100;

        /// <summary>
        /// Rendered glyph images keyed by character code; valid only for the current font and
        /// style, so UpdateGrid disposes and drops all of them on every font change.
        /// </summary>
        Dictionary<int, Bitmap> cache = new Dictionary<int, Bitmap>();

        private void ClearCache()
        {
            foreach (var bitmap in cache.Values)
            {
                bitmap.Dispose();
            }
            cache.Clear();
        }

        private void UpdatePreview()
        {
            SelectFontForm.FontPreviewInPictureBox(picturePreview, this.CurrentEnumeratedFont, this.boldToggle.Checked, this.italicToggle.Checked, this.edPreview.Text);
        }

        /// <summary>
        /// The first visible row is remembered before rebinding and restored only when it was not
        /// the top row and still exists in the new font's glyph list.
        /// </summary>
        private void UpdateGrid()
        {
            int topRow = 0;
            if (grid.Rows.Count > 0)
            {
                topRow = grid.FirstDisplayedCell.RowIndex;
            }

            // chars must be replaced before the grid is rebound, because cell painting reads it
            // directly.
            chars = EntityText.EnumerateGlyphs(CurrentFontID);
            lblSymbolCount.Text = chars.Count.ToString();
            ClearCache();
            // The grid gets only a row count from CharDataSource; what each cell shows comes from
            // grid_CellPainting.
            grid.DataSource = new CharDataSource(chars);
            if (topRow != 0 && topRow < grid.Rows.Count)
            {
                grid.FirstDisplayedScrollingRowIndex = topRow;
            }
        }

        private void grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            DataGridViewCell cell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];

            char character = '\0';
            // Cells past the end of the last row have no glyph: the out-of-range lookup throws,
            // character stays '\0', and only the background and border are drawn.
            try
            {
                character = this.CharFromRowCol(e.RowIndex, e.ColumnIndex);
            }
            catch
            { }

            if (cell != null)
            {
                Rectangle rectangle = e.CellBounds;
                Point location = e.CellBounds.Location;
                e.PaintBackground(e.CellBounds, true);

                // A character with code 0 is treated as an empty cell.
                if (character != 0)
                {
                    Image image = GetImage(character);
                    e.Graphics.DrawImage(image, e.CellBounds.Location);
                    DrawCodepoint(e, character);
                }
                e.Graphics.DrawRectangle(Pens.Black, e.CellBounds);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Row-major with four columns: with ten glyphs, row 2 column 1 maps to index 9, and row 2
        /// column 2 to 10, which is out of range.
        /// </summary>
        private char CharFromRowCol(int row, int col)
        {
            return chars[row * 4 + col];
        }

        private void DrawCodepoint(DataGridViewCellPaintingEventArgs e, char ch)
        {
            // Selected cells draw their code in white with no halo; others draw it in blue over a
            // white halo.
            bool isSelected = (e.State & DataGridViewElementStates.Selected) > 0;

            Brush color = isSelected ? Brushes.White : Brushes.DodgerBlue;

            // For 'A' the text is the number 65, a space, a carriage return and the character
            // itself.
            string text = ((int)ch).ToString() + " \x000D" + ch.ToString();

            using (Font font = new Font("Arial", 8f))
            {
                SizeF sizeF = e.Graphics.MeasureString(text, font);
                float x = e.CellBounds.Left + e.CellBounds.Width / 2f - sizeF.Width / 2f;
                // The label sits in a 20-pixel band at the bottom of the cell, horizontally
                // centred by its measured width.
                float y = e.CellBounds.Bottom - 20;
                float width = e.CellBounds.Width - 2;
                float height = 20;
                
                RectangleF codeRectangle = new RectangleF(x, y, width, height);
                if (isSelected == false)
                {
                    // The four white copies, one pixel off in different directions, form a halo
                    // that keeps the blue text readable over the glyph.
                    e.Graphics.DrawString(text, font, Brushes.White, x - 1, y - 1);
                    e.Graphics.DrawString(text, font, Brushes.White, x + 1, y - 1);
                    e.Graphics.DrawString(text, font, Brushes.White, x, y - 1);
                    e.Graphics.DrawString(text, font, Brushes.White, x, y + 1);
                }
                e.Graphics.DrawString(text, font, color, codeRectangle);
            }
        }


        private Image GetImage(int index)
        {
            if (cache.ContainsKey(index))
            {
                return cache[index];
            }
            else
            {
                // On a cache miss the glyph is laid out as a text entity inside a 100-unit square
                // and rendered to a new 100-pixel bitmap, which the cache then keeps.
                ImageDumper2 dumper = new ImageDumper2();


                //create entity
                string guh = new string((char)index, 1);
                
                string fontid = this.CurrentFontID;
                ApplyBoldItalic(ref fontid, this.boldToggle.Checked, this.italicToggle.Checked);
                
                // Placed at x 50 and y 40 with a height of 40 units, centred horizontally.
                EntityText entity = new EntityText(fontid, guh, new Point2d(gridbitmapsize * 0.5, 40), 0, gridbitmapsize * 0.4);
                entity.XJustify = TextJustify.Center;
                entity.YJustify = TextJustify.Left;
                entity.Color = -1;
                List<Entity> entitiesToImageDump = new List<Entity>();
                entitiesToImageDump.Add(entity);

                //scale entity if it doesnt fit cell height
                double actualHeight = entity.Extents.Height;
                double maxHeight = gridbitmapsize * 0.4;
                if (actualHeight > maxHeight)
                {
                    entity.Height *= maxHeight / actualHeight;
                    entity.Uncache();
                }

                Extents2d extents = new Extents2d(0, 0, gridbitmapsize, gridbitmapsize);
                Bitmap ret = new Bitmap(gridbitmapsize, gridbitmapsize);
                dumper.CreateImage(entitiesToImageDump, gridbitmapsize, gridbitmapsize, extents, ret, 0, Color.Transparent, true, true);
                cache[index] = ret;
                return ret;
            }
        }

        #endregion

        /// <summary>
        /// Text height passed to the writer; starts at 1 until SetHeight supplies another value.
        /// </summary>
        private double height = 1;

        /// <summary>
        /// Stores the height, mirrors it in HeightEdit and pushes it to the writer immediately.
        /// </summary>
        internal void SetHeight(double height) {
        	this.height = height;
        	this.HeightEdit.Value = height;
            TrySetHeightAndFontOnWriter();
        }

        private void edHeight_Validated(object sender, EventArgs e)
        {
            TrySetHeightAndFontOnWriter();
        }

        private void btnHorisontal_Click(object sender, EventArgs e)
        {
            Do(Action.PickLinearCursorPoint);
        }

        /// <summary>
        /// Each new path gets a fresh writer; carrying over the old writer's created entities keeps
        /// GetCreatedEntities reporting everything written since the form was built.
        /// </summary>
        public void WriteOnPoly(Poly2d poly2d, Point2d pt)
        {
            List<LinkListNode<Entity>> previously_created = new List<LinkListNode<Entity>>();
            if (writer != null) {
                previously_created = writer.CreatedEntities;
            }

            writer = new CurvedTextWriter(CoreAPI.CurrentDrawing, poly2d, pt);
            //once you have written do not delete it
            writer.CreatedEntities.AddRange(previously_created);

            TrySetHeightAndFontOnWriter();
        }

        /// <summary>
        /// Input is dropped until both a writer and a selected font exist. Carriage return starts a
        /// new line and backspace deletes, each with a soft redraw; tab becomes four spaces, and
        /// tab and plain characters request no redraw here.
        /// </summary>
        internal void AddChar(char c) {
            if (writer == null || CurrentEnumeratedFont == null)
            {
                return;
            }
            
            if(c == '\x000D') {
            	writer.Newline();
            	CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            	return;
            }
            
            if(c == '\b') {
            	writer.DelChar();
            	CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            	return;
            }
            
            if(c == '\t') {
            	writer.AddChar(' ');
            	writer.AddChar(' ');
            	writer.AddChar(' ');
            	writer.AddChar(' ');
            	return;
            }

            writer.AddChar(c);
        }
        
        /// <summary>
        /// Deletes without requesting a redraw, unlike the backspace path in AddChar.
        /// </summary>
        internal void DelChar() {
        	if (writer != null) {
        		writer.DelChar();
        	}
        }

        /// <summary>
        /// Runs once after each Do, so the drawing panel gets focus when the form is next activated
        /// rather than on every activation.
        /// </summary>
        private void FontTracerForm_Activated(object sender, EventArgs e) {
            if (this.focusviewport) {
                CoreAPI.FocusDrawingPanel();
                this.focusviewport = false;
            }
        }

        private void grid_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			int index = e.RowIndex * 4 + e.ColumnIndex;
			// Checked before indexing: with ten glyphs, a double-click on row 2 column 3 gives
			// index 11 and is ignored.
			if (chars == null || e.RowIndex < 0 || e.ColumnIndex < 0 || index >= chars.Count) {
				return;
			}
        	char c = this.CharFromRowCol(e.RowIndex, e.ColumnIndex);
			this.AddChar(c);
		}

		internal object GetHeight()
		{
			return this.height;
		}

		/// <summary>
		/// An out-of-range index is swallowed after the selection was cleared, leaving no font
		/// selected; a valid index raises SelectedIndexChanged and so updates the font.
		/// </summary>
		internal void SetFontIndex(int fontindex)
		{
			try {
				this.fontlist.SelectedIndices.Clear();
				this.fontlist.Items[fontindex].Selected = true;
			} catch {}
		}

		/// <summary>
		/// Returns 0 both for the first font and when nothing is selected.
		/// </summary>
		internal int GetFontIndex()
		{
			try {
				return this.fontlist.SelectedIndices[0];
			} catch {
				return 0;
			}
		}

        /// <summary>
        /// Requests recorded by Do in UserAction; each button maps to one value.
        /// </summary>
        public enum Action
        {
            Close,
            PickHeight,
            PickObjectAndSide,
            PickLinearCursorPoint,
        }

		/// <summary>
		/// While the height editor is active, or focus is in the preview or height box, or the key
		/// is Up or Down, keys pass through normally; all others are marked handled.
		/// </summary>
		private void FontTracerForm_KeyDown(object sender, KeyEventArgs e) {
			if (this.ActiveControl == HeightEdit) {
				e.Handled = false;
				return;
			}
			
			if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || this.edPreview.Focused || this.HeightEdit.Focused) {
				e.Handled = false;
			} else {
				e.Handled = true;
			}
		}
		
		/// <summary>
		/// Typed characters go to the writer only when neither the preview box nor the height
		/// editor has focus, and are marked handled so no control receives them.
		/// </summary>
		void FontTracerForm_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (this.edPreview.Focused || this.HeightEdit.Focused) {
				return;
			}
			if (this.ActiveControl == HeightEdit) {
				return;
			}
			
			e.Handled = true;
			this.AddChar(e.KeyChar);
		}
		
		/// <summary>
		/// Read-only list that gives the grid a row count of ceil(glyphs / 4); its items are
		/// placeholders, the change methods do nothing, and cell contents come from painting.
		/// </summary>
		private class CharDataSource : IList
        {
            private readonly int rows;
            public CharDataSource(List<char> chars)
            {
                int value = chars.Count;
                this.rows = NumberOfRowsFromCharacterCount(value);
            }

            /// <summary>
            /// For example 10 glyphs give 3 rows, 8 give 2 and 0 give 0.
            /// </summary>
            private static int NumberOfRowsFromCharacterCount(int input)
            {
                return (int)Math.Ceiling(input / 4d);
            }

            public int Add(object value)
            {
                return 0;
            }

            public void Clear()
            {
            }

            public bool Contains(object value)
            {
                return false;
            }

            public int IndexOf(object value)
            {
                return 0;
            }

            public void Insert(int index, object value)
            {
            }

            public bool IsFixedSize
            {
                get { return true; }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public void Remove(object value)
            {
            }

            public void RemoveAt(int index)
            {
            }

            public object this[int index]
            {
                get
                {
                    return ' ';
                }
                set
                {
                }
            }

            public void CopyTo(Array array, int index)
            {
            }

            public int Count
            {
                get { return rows; }
            }

            public bool IsSynchronized
            {
                get { return true; }
            }

            public object SyncRoot
            {
                get { return rows; }
            }

            public IEnumerator GetEnumerator()
            {
                for (int i = 0; i < rows; i++)
                {
                    yield return 0;
                }
            }
        }

		private void boldToggle_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateChangeFont();
		}

		private void italicToggle_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateChangeFont();
		}

		/// <summary>
		/// All three vertical radios share this handler, so one switch runs it for both the radio
		/// being cleared and the one being checked.
		/// </summary>
		private void AlignBottom_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateChangeFont();
		}

		private void HeightEdit_Validated(object sender, EventArgs e)
		{
			this.SetHeight(this.HeightEdit.Value);
		}

		/// <summary>
		/// Shared by the three horizontal radios; each switch likewise runs it twice, once per
		/// radio whose state changes.
		/// </summary>
		private void ALeft_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateChangeFont();
		}

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView fontlist;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button btnSymbols;
        private System.Windows.Forms.Button btnPickHeight;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox edPreview;
        private System.Windows.Forms.Button btnHorisontal;
        private System.Windows.Forms.Button btnObjectCursor;
        private System.Windows.Forms.DataGridView grid;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.PictureBox picturePreview;
        private System.Windows.Forms.Label lblSymbolCount;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.CheckBox italicToggle;
        private System.Windows.Forms.CheckBox boldToggle;
        private System.Windows.Forms.CheckBox ExplodeText;
        private System.Windows.Forms.RadioButton AlignBottom;
        private System.Windows.Forms.RadioButton AlignCenter;
        private System.Windows.Forms.RadioButton AlignTop;
        public UniEdit HeightEdit;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton ALeft;
        private System.Windows.Forms.RadioButton ACenter;
        private System.Windows.Forms.RadioButton ARight;

        /// <summary>
        /// components holds only imageList1, the single component created with the container.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FontTracerForm));
            this.fontlist = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnSymbols = new System.Windows.Forms.Button();
            this.btnPickHeight = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.edPreview = new System.Windows.Forms.TextBox();
            this.picturePreview = new System.Windows.Forms.PictureBox();
            this.btnHorisontal = new System.Windows.Forms.Button();
            this.btnObjectCursor = new System.Windows.Forms.Button();
            this.grid = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblSymbolCount = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.italicToggle = new System.Windows.Forms.CheckBox();
            this.boldToggle = new System.Windows.Forms.CheckBox();
            this.ExplodeText = new System.Windows.Forms.CheckBox();
            this.AlignBottom = new System.Windows.Forms.RadioButton();
            this.AlignCenter = new System.Windows.Forms.RadioButton();
            this.AlignTop = new System.Windows.Forms.RadioButton();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HeightEdit = new UniEdit();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ALeft = new System.Windows.Forms.RadioButton();
            this.ACenter = new System.Windows.Forms.RadioButton();
            this.ARight = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picturePreview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // fontlist
            // 
            this.fontlist.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this.fontlist.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.fontlist.HideSelection = false;
            this.fontlist.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("fontlist.Items")))});
            resources.ApplyResources(this.fontlist, "fontlist");
            this.fontlist.MultiSelect = false;
            this.fontlist.Name = "fontlist";
            this.fontlist.SmallImageList = this.imageList1;
            this.fontlist.TabStop = false;
            this.fontlist.UseCompatibleStateImageBehavior = false;
            this.fontlist.View = System.Windows.Forms.View.Details;
            this.fontlist.SelectedIndexChanged += new System.EventHandler(this.fontlist_SelectedIndexChanged);
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "font");
            // 
            // btnSymbols
            // 
            resources.ApplyResources(this.btnSymbols, "btnSymbols");
            this.btnSymbols.Name = "btnSymbols";
            this.btnSymbols.UseVisualStyleBackColor = true;
            this.btnSymbols.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnPickHeight
            // 
            this.btnPickHeight.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.btnPickHeight, "btnPickHeight");
            this.btnPickHeight.Name = "btnPickHeight";
            this.btnPickHeight.UseVisualStyleBackColor = true;
            this.btnPickHeight.Click += new System.EventHandler(this.btnHeight_Click);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.edPreview);
            this.groupBox1.Controls.Add(this.picturePreview);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // edPreview
            // 
            resources.ApplyResources(this.edPreview, "edPreview");
            this.edPreview.Name = "edPreview";
            this.edPreview.TextChanged += new System.EventHandler(this.edPreview_TextChanged);
            // 
            // picturePreview
            // 
            this.picturePreview.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.picturePreview, "picturePreview");
            this.picturePreview.Name = "picturePreview";
            this.picturePreview.TabStop = false;
            // 
            // btnHorisontal
            // 
            resources.ApplyResources(this.btnHorisontal, "btnHorisontal");
            this.btnHorisontal.Name = "btnHorisontal";
            this.btnHorisontal.UseVisualStyleBackColor = true;
            this.btnHorisontal.Click += new System.EventHandler(this.btnHorisontal_Click);
            // 
            // btnObjectCursor
            // 
            resources.ApplyResources(this.btnObjectCursor, "btnObjectCursor");
            this.btnObjectCursor.Name = "btnObjectCursor";
            this.btnObjectCursor.UseVisualStyleBackColor = true;
            this.btnObjectCursor.Click += new System.EventHandler(this.btnObjectCursor_Click);
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeColumns = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.BackgroundColor = System.Drawing.Color.White;
            this.grid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Raised;
            resources.ApplyResources(this.grid, "grid");
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.grid.ColumnHeadersVisible = false;
            this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grid.MultiSelect = false;
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.RowHeadersVisible = false;
            this.grid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.grid.RowTemplate.Height = 100;
            this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.grid.ShowEditingIcon = false;
            this.grid.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.grid_CellMouseDoubleClick);
            this.grid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.grid_CellPainting);
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // Column4
            // 
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            // 
            // lblSymbolCount
            // 
            resources.ApplyResources(this.lblSymbolCount, "lblSymbolCount");
            this.lblSymbolCount.Name = "lblSymbolCount";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // italicToggle
            // 
            resources.ApplyResources(this.italicToggle, "italicToggle");
            this.italicToggle.Name = "italicToggle";
            this.italicToggle.UseVisualStyleBackColor = true;
            this.italicToggle.CheckedChanged += new System.EventHandler(this.italicToggle_CheckedChanged);
            // 
            // boldToggle
            // 
            resources.ApplyResources(this.boldToggle, "boldToggle");
            this.boldToggle.Name = "boldToggle";
            this.boldToggle.UseVisualStyleBackColor = true;
            this.boldToggle.CheckedChanged += new System.EventHandler(this.boldToggle_CheckedChanged);
            // 
            // ExplodeText
            // 
            resources.ApplyResources(this.ExplodeText, "ExplodeText");
            this.ExplodeText.Name = "ExplodeText";
            this.ExplodeText.UseVisualStyleBackColor = true;
            // 
            // AlignBottom
            // 
            resources.ApplyResources(this.AlignBottom, "AlignBottom");
            this.AlignBottom.Checked = true;
            this.AlignBottom.Name = "AlignBottom";
            this.AlignBottom.TabStop = true;
            this.AlignBottom.UseVisualStyleBackColor = true;
            this.AlignBottom.CheckedChanged += new System.EventHandler(this.AlignBottom_CheckedChanged);
            // 
            // AlignCenter
            // 
            resources.ApplyResources(this.AlignCenter, "AlignCenter");
            this.AlignCenter.Name = "AlignCenter";
            this.AlignCenter.UseVisualStyleBackColor = true;
            this.AlignCenter.CheckedChanged += new System.EventHandler(this.AlignBottom_CheckedChanged);
            // 
            // AlignTop
            // 
            resources.ApplyResources(this.AlignTop, "AlignTop");
            this.AlignTop.Name = "AlignTop";
            this.AlignTop.UseVisualStyleBackColor = true;
            this.AlignTop.CheckedChanged += new System.EventHandler(this.AlignBottom_CheckedChanged);
            // 
            // dataGridViewTextBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn3
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn4
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4");
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            // 
            // HeightEdit
            // 
            this.HeightEdit.DecimalMode = DecimalMode.LinearUnits;
            this.HeightEdit.DefaultColor = System.Drawing.Color.Blue;
            this.HeightEdit.EditUnit = UnitType.DefaultLinearUnits;
            this.HeightEdit.EditValue = 0D;
            resources.ApplyResources(this.HeightEdit, "HeightEdit");
            this.HeightEdit.Name = "HeightEdit";
            this.HeightEdit.TextBackColor = System.Drawing.SystemColors.Window;
            this.HeightEdit.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.HeightEdit.USEditUnit = UnitType.DefaultLinearUnits;
            this.HeightEdit.ValueUnit = UnitType.Millimeter;
            this.HeightEdit.Validated += new System.EventHandler(this.HeightEdit_Validated);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.AlignBottom);
            this.panel1.Controls.Add(this.AlignCenter);
            this.panel1.Controls.Add(this.AlignTop);
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.ALeft);
            this.panel2.Controls.Add(this.ACenter);
            this.panel2.Controls.Add(this.ARight);
            this.panel2.Name = "panel2";
            // 
            // ALeft
            // 
            resources.ApplyResources(this.ALeft, "ALeft");
            this.ALeft.Checked = true;
            this.ALeft.Name = "ALeft";
            this.ALeft.TabStop = true;
            this.ALeft.UseVisualStyleBackColor = true;
            this.ALeft.CheckedChanged += new System.EventHandler(this.ALeft_CheckedChanged);
            // 
            // ACenter
            // 
            resources.ApplyResources(this.ACenter, "ACenter");
            this.ACenter.Name = "ACenter";
            this.ACenter.UseVisualStyleBackColor = true;
            this.ACenter.CheckedChanged += new System.EventHandler(this.ALeft_CheckedChanged);
            // 
            // ARight
            // 
            resources.ApplyResources(this.ARight, "ARight");
            this.ARight.Name = "ARight";
            this.ARight.UseVisualStyleBackColor = true;
            this.ARight.CheckedChanged += new System.EventHandler(this.ALeft_CheckedChanged);
            // 
            // FontTracerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.HeightEdit);
            this.Controls.Add(this.ExplodeText);
            this.Controls.Add(this.italicToggle);
            this.Controls.Add(this.boldToggle);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.lblSymbolCount);
            this.Controls.Add(this.btnObjectCursor);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnHorisontal);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnPickHeight);
            this.Controls.Add(this.btnSymbols);
            this.Controls.Add(this.fontlist);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FontTracerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Activated += new System.EventHandler(this.FontTracerForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FontTracerForm_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FontTracerForm_KeyDown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FontTracerForm_KeyPress);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picturePreview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
