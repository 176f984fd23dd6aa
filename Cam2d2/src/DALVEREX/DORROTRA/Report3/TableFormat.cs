/*
 * Defines named table styles as stacks of cell-format layers and applies them either to a TX Text
 * Control table or to a 5-by-5 preview drawn with GDI+. For each cell, GetPriority picks the
 * layers that cover it: whole table, column parity, row parity, first column and header. The
 * colour and border getters walk that list so later layers override earlier ones. Apply and Draw
 * both pass cell positions through these same getters, so the preview and the document agree.
 * RowCount and ColCount are shared state that must be set before the getters run, because the
 * bottom and right edges depend on them. Save and Load turn a style into delimited text and back.
 */
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using TXTextControl;

namespace DALVEREX.DORROTRA.Report3
{

    /// <summary>
    /// A named style whose seven layers are combined per cell; the static factory methods build
    /// preset styles from colours passed in by the caller.
    /// </summary>
    public class TableFormat
    {

        /// <summary>
        /// ToString returns this, and Save writes it first with separator characters replaced so
        /// the name cannot split the saved record.
        /// </summary>
        public string Name = "";
        /// <summary>
        /// Base layer for every cell: white background, black border and text, width 1, all six
        /// border flags on. The other layers start with no borders and transparent colours, so they
        /// change only what a preset sets on them.
        /// </summary>
        public TableCellFormat Table = new TableCellFormat(Color.White, Color.Black, Color.Black, 1.0f);
        public TableCellFormat Header = new TableCellFormat();
        public TableCellFormat EvenRows = new TableCellFormat();
        public TableCellFormat OddRows = new TableCellFormat();
        public TableCellFormat EvenColumns = new TableCellFormat();
        public TableCellFormat OddColumns = new TableCellFormat();
        public TableCellFormat FirstColumn = new TableCellFormat();

        /// <summary>
        /// Grid size read by GetBottom and GetRight to find the last row and column. Apply copies
        /// it from the real table and Draw forces 5 by 5, so whichever ran last decides how edges
        /// are judged.
        /// </summary>
        int RowCount = 5;
        int ColCount = 5;

        public TableFormat() { }


        //Black & white
        public static Color T1a = Color.FromArgb(0, 0, 0);
        /// <summary>
        /// The black-and-white set uses explicit channel values, while the other sets below are
        /// each built with ColorUtil.RGBToColor from one integer.
        /// </summary>
        public static Color T1b = Color.FromArgb(153, 153, 153);
        public static Color T1c = Color.FromArgb(204, 204, 204);

        //Blue
        public static Color T2a = ColorUtil.RGBToColor(5210557);
        public static Color T2b = ColorUtil.RGBToColor(12111076);
        public static Color T2c = ColorUtil.RGBToColor(14411249);

        //Red
        public static Color T3a = ColorUtil.RGBToColor(12603469);
        public static Color T3b = ColorUtil.RGBToColor(15055031);
        public static Color T3c = ColorUtil.RGBToColor(15915995);

        //Green
        public static Color T4a = ColorUtil.RGBToColor(10206041);
        public static Color T4b = ColorUtil.RGBToColor(14083004);
        public static Color T4c = ColorUtil.RGBToColor(15397341);

        //Purple
        public static Color T5a = ColorUtil.RGBToColor(8414370);
        public static Color T5b = ColorUtil.RGBToColor(13418713);
        public static Color T5c = ColorUtil.RGBToColor(15065068);

        //Aqua
        public static Color T6a = ColorUtil.RGBToColor(4959430);
        public static Color T6b = ColorUtil.RGBToColor(11984360);
        public static Color T6c = ColorUtil.RGBToColor(14348019);

        //Orange
        public static Color T7a = ColorUtil.RGBToColor(16225862);
        public static Color T7b = ColorUtil.RGBToColor(16503988);
        public static Color T7c = ColorUtil.RGBToColor(16640473);

        /// <summary>
        /// Full grid in colour c from the base layer; the header layer adds a horizontal line of
        /// width lw, which lands only on the header's bottom edge because GetTop reads BTop, not
        /// BInnerH, for row 0.
        /// </summary>
        public static TableFormat Table1(String name, Color c, float lw)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = c;
            f.Header.BorderColor = c;
            f.Header.BorderWidth = lw;
            f.Header.BInnerH = true;
            return f;
        }
        /// <summary>
        /// No outer frame; each body row draws inner lines and its bottom edge in c1, odd rows are
        /// shaded c2, and the header's bottom line is width 2. Row 0 counts as an even row, so
        /// EvenRows also gives the header its vertical separators.
        /// </summary>
        public static TableFormat Table2(String name, Color c1, Color c2)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = c1;
            // With every base flag off, an edge appears only where a later layer turns a flag on;
            // otherwise the getters fall back to width 0 and nothing is drawn.
            f.Table.BordersClear();
            f.Header.BorderColor = c1;
            f.Header.BorderWidth = 2;
            f.Header.BInnerH = true;
            f.OddRows.BackColor = c2;
            f.OddRows.BorderColor = c1;
            f.OddRows.BordersInner();
            f.OddRows.BBot = true;
            f.EvenRows.BorderColor = c1;
            f.EvenRows.BordersInner();
            f.EvenRows.BBot = true;
            return f;
        }
        /// <summary>
        /// Same as Table2 but with a width-1 header rule and a white first column; FirstColumn
        /// comes after the row layers in GetPriority, so its white replaces the c2 shading in odd
        /// rows.
        /// </summary>
        public static TableFormat Table3(String name, Color c1, Color c2)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = c1;
            f.Table.BordersClear();
            f.Header.BorderColor = c1;
            f.Header.BorderWidth = 1.0f;
            f.Header.BInnerH = true;
            f.OddRows.BackColor = c2;
            f.OddRows.BorderColor = c1;
            f.OddRows.BordersInner();
            f.OddRows.BBot = true;
            f.EvenRows.BorderColor = c1;
            f.EvenRows.BordersInner();
            f.EvenRows.BBot = true;
            f.FirstColumn.BackColor = Color.White;
            // Turning flags off here does not remove borders already chosen by earlier layers,
            // because the getters only override when a flag is true.
            f.FirstColumn.BordersClear();
            return f;
        }
        /// <summary>
        /// A full c2 grid, a header filled with c1 and given inner lines in c1, and odd rows (the
        /// second and fourth in the preview) shaded c3.
        /// </summary>
        public static TableFormat Table4(String name, Color c1, Color c2, Color c3)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = c2;
            f.Header.BorderColor = c1;
            f.Header.BackColor = c1;
            f.Header.BordersInner();
            f.OddRows.BackColor = c3;
            return f;
        }
        /// <summary>
        /// White grid lines throughout; header and first column filled c1, odd rows c2, even rows
        /// c3.
        /// </summary>
        public static TableFormat Table5(String name, Color c1, Color c2, Color c3)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = Color.White;
            f.Header.BorderColor = Color.White;
            f.Header.BackColor = c1;
            f.Header.BInnerH = true;
            f.OddRows.BackColor = c2;
            f.EvenRows.BackColor = c3;
            f.FirstColumn.BackColor = c1;
            return f;
        }
        /// <summary>
        /// Like Table5 with black lines and a white first column; the corner cell (0,0) still gets
        /// c1 because Header is added after FirstColumn in GetPriority.
        /// </summary>
        public static TableFormat Table5b(String name, Color c1, Color c2, Color c3)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = Color.Black;
            f.Header.BorderColor = Color.Black;
            f.Header.BackColor = c1;
            f.Header.BInnerH = true;
            f.OddRows.BackColor = c2;
            f.EvenRows.BackColor = c3;
            f.FirstColumn.BackColor = Color.White;
            return f;
        }
        /// <summary>
        /// Full grid in c2, a header rule of width lw in c2, and odd rows shaded c3.
        /// </summary>
        public static TableFormat Table6(String name, Color c1, Color c2, Color c3, float lw)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = c2;
            f.Header.BorderColor = c2;
            f.Header.BorderWidth = lw;
            f.Header.BInnerH = true;
            f.OddRows.BackColor = c3;
            return f;
        }
        /// <summary>
        /// No frame or body lines; only the header's bottom rule, width 2 in c2, plus c3 shading on
        /// odd rows.
        /// </summary>
        public static TableFormat Table7(String name, Color c1, Color c2, Color c3)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = c2;
            f.Table.BordersClear();
            f.Header.BorderColor = c2;
            f.Header.BorderWidth = 2;
            f.Header.BInnerH = true;
            f.OddRows.BackColor = c3;
            return f;
        }
        /// <summary>
        /// The base layer keeps only top, bottom and inner horizontal lines in c2 at width 1; the
        /// header's bottom line is width 2 and odd rows are shaded c3.
        /// </summary>
        public static TableFormat Table8(String name, Color c1, Color c2, Color c3)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = c2;
            f.Table.BordersClear();
            f.Table.BInnerH = true;
            f.Table.BTop = true;
            f.Table.BBot = true;
            f.Header.BorderColor = c2;
            f.Header.BorderWidth = 2;
            f.Header.BInnerH = true;
            f.OddRows.BackColor = c3;
            return f;
        }
        /// <summary>
        /// All borders in c1 except inner verticals, with a c1 header fill; the outer left and
        /// right edges remain because they read BLeft and BRight, not BInnerV.
        /// </summary>
        public static TableFormat Table9(String name, Color c1, Color c2, Color c3)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = c1;
            f.Table.BordersAll();
            f.Table.BInnerV = false;
            f.Header.BackColor = c1;
            return f;
        }
        /// <summary>
        /// As Table9, but with lines in c2 and odd rows shaded c3.
        /// </summary>
        public static TableFormat Table10(String name, Color c1, Color c2, Color c3)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = c2;
            f.Table.BordersAll();
            f.Table.BInnerV = false;
            f.Header.BackColor = c1;
            f.OddRows.BackColor = c3;
            return f;
        }
        /// <summary>
        /// Only the table's top and bottom edges and a width-2 rule under the header, all in c1.
        /// </summary>
        public static TableFormat Table11(String name, Color c1, Color c2, Color c3)
        {
            TableFormat f = new TableFormat();
            f.Name = name;
            f.Table.BorderColor = c1;
            f.Table.BordersClear();
            f.Table.BTop = true;
            f.Table.BBot = true;
            f.Header.BorderColor = c1;
            f.Header.BInnerH = true;
            f.Header.BorderWidth = 2;
            return f;
        }
        public override String ToString()
        {
            return Name;
        }
        /// <summary>
        /// Parts are joined with XElem.Sub in a fixed order (name, Table, Header, EvenRows,
        /// OddRows, EvenColumns, OddColumns, FirstColumn), and Load reads them back by that index.
        /// </summary>
        public String Save()
        {
            return Name.Replace(XElem.Separator, XElem.SeparatorReplacement) + XElem.Sub
                 + Table.Save() + XElem.Sub
                 + Header.Save() + XElem.Sub
                 + EvenRows.Save() + XElem.Sub
                 + OddRows.Save() + XElem.Sub
                 + EvenColumns.Save() + XElem.Sub
                 + OddColumns.Save() + XElem.Sub
                 + FirstColumn.Save();
        }
        /// <summary>
        /// Splits on newline and expects eight parts in Save's order; fewer parts throw
        /// IndexOutOfRangeException. It reads Save's output correctly only when XElem.Sub is a
        /// newline.
        /// </summary>
        public static TableFormat Load(String s)
        {
            TableFormat f = new TableFormat();
            String[] a = s.Split('\n');
            f.Name = a[0];
            f.Table = TableCellFormat.Load(a[1]);
            f.Header = TableCellFormat.Load(a[2]);
            f.EvenRows = TableCellFormat.Load(a[3]);
            f.OddRows = TableCellFormat.Load(a[4]);
            f.EvenColumns = TableCellFormat.Load(a[5]);
            f.OddColumns = TableCellFormat.Load(a[6]);
            f.FirstColumn = TableCellFormat.Load(a[7]);
            return f;
        }

        //=========================================================================================
        //  Apply Format to Table
        //=========================================================================================
        public void Apply(Table t, TextControl tx)
        {

            // Recording the whole pass as one undo action lets a single undo restore every cell;
            // SuspendLayout, paired with ResumeLayout below, holds back relayout until all cells
            // are changed.
            tx.BeginUndoAction(Txt.Apply_table_formatting);
            tx.SuspendLayout();

            tx.RulerBar.Enabled = false;
            tx.VerticalRulerBar.Enabled = false;
            tx.UseWaitCursor = false;

            // The getters compare against these counts, so they must come from the real table
            // before the loop; otherwise the last row or column would be judged by the 5-by-5
            // preview size left by Draw.
            RowCount = t.Rows.Count;
            ColCount = t.Columns.Count;

            foreach (TableCell tc in t.Cells)
            {
                tx.Selection.Start = tc.Start - 1;
                // TX Text Control numbers rows and columns from 1, while GetPriority and the
                // getters use 0-based positions in which row 0 is the header and column 0 the
                // first column.
                int row = tc.Row - 1;
                int col = tc.Column - 1;

                TXTextControl.TableCellFormat cf = tc.CellFormat;

                // The resolved colour is written only when it differs from the cell's current
                // value; each border below follows the same compare-then-set pattern.
                Color back = GetCellColor(row, col);
                if (cf.BackColor != back)
                {
                    cf.BackColor = back;
                }

                Color c;
                float lw;

                // Widths are stored as floats in the style and multiplied by 20, then truncated,
                // for the document: 1.0 becomes 20 and 1.5 becomes 30. An edge no layer enabled
                // gets width 0.
                GetLeft(out c, out lw, row, col);
                if (cf.LeftBorderColor != c)
                {
                    cf.LeftBorderColor = c;
                }
                if (cf.LeftBorderWidth != (int)(lw * 20))
                {
                    cf.LeftBorderWidth = (int)(lw * 20);
                }

                GetRight(out c, out lw, row, col);
                if (cf.RightBorderColor != c)
                {
                    cf.RightBorderColor = c;
                }
                if (cf.RightBorderWidth != (int)(lw * 20))
                {
                    cf.RightBorderWidth = (int)(lw * 20);
                }

                GetBottom(out c, out lw, row, col);
                if (cf.BottomBorderColor != c)
                {
                    cf.BottomBorderColor = c;
                }
                if (cf.BottomBorderWidth != (int)(lw * 20))
                {
                    cf.BottomBorderWidth = (int)(lw * 20);
                }

                GetTop(out c, out lw, row, col);
                if (cf.TopBorderColor != c)
                {
                    cf.TopBorderColor = c;
                }
                if (cf.TopBorderWidth != (int)(lw * 20))
                {
                    cf.TopBorderWidth = (int)(lw * 20);
                }
            }
            // Layout is resumed and the rulers re-enabled before the undo action is closed, so
            // every change made in the loop falls inside it.
            tx.ResumeLayout();

            tx.RulerBar.Enabled = true;
            tx.VerticalRulerBar.Enabled = true;

            tx.EndUndoAction();
        }

        public System.Drawing.Image img;

        //=========================================================================================
        //  Draw Table on Picture Box
        //=========================================================================================
        internal void Draw(System.Drawing.Graphics g, int w, int h)
        {

            // The preview always shows 5 by 5 cells; this also overwrites the shared counts that a
            // previous Apply may have set.
            RowCount = 5;
            ColCount = 5;

            // Three pixels are held back on each side and cells are offset by 3, leaving room for
            // lines and their caps past the cell rectangles. For w = 106 each cell is (106 - 6) /
            // 5 = 20 pixels wide; any remainder of the integer division stays blank.
            w -= 6;
            h -= 6;

            int rw = w / ColCount;
            int rh = h / RowCount;

            //Cells
            for (int row = RowCount - 1; row >= 0; row--)
            {
                for (int col = ColCount - 1; col >= 0; col--)
                {
                    Rectangle cell = new Rectangle(col * rw + 3, row * rh + 3, rw, rh);
                    FillCell(g, cell, row, col);
                }
            }

            //Borders
            for (int row = RowCount - 1; row >= 0; row--)
            {
                for (int col = ColCount - 1; col >= 0; col--)
                {
                    // Borders are drawn in a second pass after all fills, so no fill paints over a
                    // shared edge. Going from the last cell back to (0,0) means the header row and
                    // first column draw last, and their lines sit on top where edges are shared.
                    Rectangle cell = new Rectangle(col * rw + 3, row * rh + 3, rw, rh);
                    DrawCell(g, cell, row, col);
                }
            }
        }

        //=========================================================================================
        //  Property Priority
        //=========================================================================================
        private List<TableCellFormat> GetPriority(int row, int col)
        {
            // Layers run from weakest to strongest. Cell (0,0) gets Table, EvenColumns, EvenRows,
            // FirstColumn, Header, so Header wins any property it sets. Parity uses 0-based
            // indexes, so the second row (index 1) is odd.
            List<TableCellFormat> l = new List<TableCellFormat>();
            l.Add(Table);
            if (col % 2 == 0)
            {
                l.Add(EvenColumns);
            }
            else
            {
                l.Add(OddColumns);
            }
            if (row % 2 == 0)
            {
                l.Add(EvenRows);
            }
            else
            {
                l.Add(OddRows);
            }
            if (col == 0) l.Add(FirstColumn);
            if (row == 0) l.Add(Header);
            return l;
        }

        //=========================================================================================
        //  Fill Cells with solid color
        //=========================================================================================
        private void FillCell(System.Drawing.Graphics g, Rectangle cell, int row, int col)
        {
            SolidBrush back = new SolidBrush(GetCellColor(row, col));
            g.FillRectangle(back, cell);
        }

        //=========================================================================================
        //  Draw Cell 
        //=========================================================================================
        private void DrawCell(System.Drawing.Graphics g, Rectangle cell, int row, int col)
        {
            //border
            Color left;
            float lwl;
            // All four edges come from the same getters that Apply uses, so the preview matches
            // the document.
            GetLeft(out left, out lwl, row, col);

            Color right;
            float lwr;
            GetRight(out right, out lwr, row, col);

            Color bot;
            float lwb;
            GetBottom(out bot, out lwb, row, col);

            Color top;
            float lwt;
            GetTop(out top, out lwt, row, col);

            //Draw Lines
            Pen pl = new Pen(left, lwl);
            Pen pr = new Pen(right, lwr);
            Pen pb = new Pen(bot, lwb);
            Pen pt = new Pen(top, lwt);

            // Square caps extend each line by half its width at both ends, so lines meeting at a
            // corner join without a gap.
            pl.SetLineCap(System.Drawing.Drawing2D.LineCap.Square, System.Drawing.Drawing2D.LineCap.Square, System.Drawing.Drawing2D.DashCap.Flat);
            pr.SetLineCap(System.Drawing.Drawing2D.LineCap.Square, System.Drawing.Drawing2D.LineCap.Square, System.Drawing.Drawing2D.DashCap.Flat);
            pb.SetLineCap(System.Drawing.Drawing2D.LineCap.Square, System.Drawing.Drawing2D.LineCap.Square, System.Drawing.Drawing2D.DashCap.Flat);
            pt.SetLineCap(System.Drawing.Drawing2D.LineCap.Square, System.Drawing.Drawing2D.LineCap.Square, System.Drawing.Drawing2D.DashCap.Flat);

            Color back = GetCellColor(row, col);
            // Text is black on backgrounds brighter than 0.5 and white otherwise; pure white
            // (brightness 1.0) gives black text.
            Color front = back.GetBrightness() > 0.5 ? Color.Black : Color.White;
            Pen p = new Pen(Color.Gray);
            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

            //Draw Text
            DrawText(g, cell, "Text", front, back);

            //Draw Borders
            if (lwl > 0 && left != Color.Transparent) g.DrawLine(pl, cell.Left, cell.Top, cell.Left, cell.Bottom);
            // An edge is drawn only if its width is above 0 and its colour is not
            // Color.Transparent. The text was drawn first, so borders cover it. Right and bottom
            // lines run along cell.Right and cell.Bottom, the same pixels as the next cell's left
            // and top.
            if (lwr > 0 && right != Color.Transparent) g.DrawLine(pr, cell.Right, cell.Top, cell.Right, cell.Bottom);
            if (lwb > 0 && bot != Color.Transparent) g.DrawLine(pb, cell.Left, cell.Bottom, cell.Right, cell.Bottom);
            if (lwt > 0 && top != Color.Transparent) g.DrawLine(pt, cell.Left, cell.Top, cell.Right, cell.Top);
        }

        //=========================================================================================
        //  Choose Property values based on priority
        //=========================================================================================
        private Color GetCellColor(int row, int col)
        {
            // Starts from white and keeps the last non-transparent BackColor in priority order, so
            // a Transparent layer changes nothing.
            Color def = Color.White;
            List<TableCellFormat> l = GetPriority(row, col);
            foreach (TableCellFormat tcf in l)
            {
                if (tcf.BackColor != Color.Transparent) def = tcf.BackColor;
            }
            return def;
        }
        private Color GetTextColor(int row, int col)
        {
            // Same rule as GetCellColor applied to TextColor, except the result stays Transparent
            // when no layer sets a colour.
            Color def = Color.Transparent;
            List<TableCellFormat> l = GetPriority(row, col);
            foreach (TableCellFormat tcf in l)
            {
                if (tcf.TextColor != Color.Transparent) def = tcf.TextColor;
            }
            return def;
        }

        //=========================================================================================
        //  Choose border color and width based on cell position
        //=========================================================================================
        private void GetTop(out Color c, out float lw, int row, int col)
        {
            // Defaults to black with width 0, which callers treat as no edge. Row 0's top follows
            // BTop and every other row's top follows BInnerH. A layer whose flag is false leaves
            // the earlier choice, so layers can add or restyle edges but never remove them. When
            // several layers set the flag, the last one wins, taking its colour and width
            // together.
            c = Color.Black;
            lw = 0;
            List<TableCellFormat> l = GetPriority(row, col);
            foreach (TableCellFormat tcf in l)
            {
                if (row == 0 && tcf.BTop)
                {
                    c = tcf.BorderColor;
                    lw = tcf.BorderWidth;
                }
                else if (row > 0 && tcf.BInnerH)
                {
                    c = tcf.BorderColor;
                    lw = tcf.BorderWidth;
                }
            }
        }
        private void GetBottom(out Color c, out float lw, int row, int col)
        {
            // Mirrors GetTop: the last row (RowCount - 1) uses BBot and other rows use BInnerH, so
            // the result depends on RowCount being current.
            c = Color.Black;
            lw = 0;
            List<TableCellFormat> l = GetPriority(row, col);
            foreach (TableCellFormat tcf in l)
            {
                if (row == RowCount - 1 && tcf.BBot)
                {
                    c = tcf.BorderColor;
                    lw = tcf.BorderWidth;
                }
                else if (row < RowCount - 1 && tcf.BInnerH)
                {
                    c = tcf.BorderColor;
                    lw = tcf.BorderWidth;
                }
            }
        }
        private void GetRight(out Color c, out float lw, int row, int col)
        {
            // The last column (ColCount - 1) uses BRight and other columns use BInnerV, so the
            // result depends on ColCount.
            c = Color.Black;
            lw = 0;
            List<TableCellFormat> l = GetPriority(row, col);
            foreach (TableCellFormat tcf in l)
            {
                if (col == ColCount - 1 && tcf.BRight)
                {
                    c = tcf.BorderColor;
                    lw = tcf.BorderWidth;
                }
                else if (col < ColCount - 1 && tcf.BInnerV)
                {
                    c = tcf.BorderColor;
                    lw = tcf.BorderWidth;
                }
            }
        }
        private void GetLeft(out Color c, out float lw, int row, int col)
        {
            // Column 0 uses BLeft and the others use BInnerV. An inner vertical edge is thus
            // resolved twice, as the right of one cell and the left of the next, each from that
            // cell's own layer list.
            c = Color.Black;
            lw = 0;
            List<TableCellFormat> l = GetPriority(row, col);
            foreach (TableCellFormat tcf in l)
            {
                if (col == 0 && tcf.BLeft)
                {
                    c = tcf.BorderColor;
                    lw = tcf.BorderWidth;
                }
                else if (col > 0 && tcf.BInnerV)
                {
                    c = tcf.BorderColor;
                    lw = tcf.BorderWidth;
                }
            }
        }

        //=========================================================================================
        //  Draw Text 
        //=========================================================================================
        private void DrawText(System.Drawing.Graphics g, Rectangle cell, String text, Color col, Color back)
        {

            // Font size is 60% of the cell height in pixels; a 20-pixel row gives 12.
            int fs = (int)(cell.Height * 0.6);
            // Below 10 pixels a short centred line is drawn instead of text. For a 30-pixel-wide
            // cell, (int)21 * 0.5 = 10.5 truncates to 10, so the line runs from left + 10 to right
            // - 10.
            if (fs < 10)
            {
                Pen cp = back.GetBrightness() > 0.5 ? Pens.Black : Pens.White;
                int p = (int)((int)(cell.Width * 0.7) * 0.5);
                int h = (int)(cell.Y + cell.Height * 0.5);
                g.DrawLine(cp, cell.Left + p, h, cell.Right - p, h);
                return;
            }
            // The font is sized in pixels to fit the cell; TextRenderer centres the text both ways
            // and fills behind it with the cell colour.
            using (Font f = new Font(Constants.StandardFont, fs, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                TextFormatFlags mask = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                TextRenderer.DrawText(g, text, f, cell, col, back, mask);
            }
        }

    }

    //=========================================================================================
    //  Formatted Cell (or Header, or First Column, etc...)
    //=========================================================================================
    public class TableCellFormat
    {

        /// <summary>
        /// BLeft, BRight, BTop and BBot act only on the table's outer edges, while BInnerH and
        /// BInnerV act only between cells, as the TableFormat getters read them.
        /// </summary>
        public bool BLeft = false;
        public bool BRight = false;
        public bool BBot = false;
        public bool BTop = false;
        public bool BInnerH = false;
        public bool BInnerV = false;
        /// <summary>
        /// BorderWidth is a pen width in the preview and is scaled by 20 for the document;
        /// Transparent back and text colours mean the value comes from an earlier layer.
        /// </summary>
        public float BorderWidth = 1;
        public Color BorderColor = Color.Black;
        public Color BackColor = Color.Transparent;
        public Color TextColor = Color.Transparent;


        public TableCellFormat() { }

        /// <summary>
        /// Builds a fully bordered layer; TableFormat uses it for the base Table layer so every
        /// edge has a value before the other layers are applied.
        /// </summary>
        public TableCellFormat(Color back, Color border, Color text, float lw)
        {
            BackColor = back;
            BorderColor = border;
            TextColor = text;
            BorderWidth = lw;
            BLeft = true;
            BRight = true;
            BTop = true;
            BBot = true;
            BInnerH = true;
            BInnerV = true;
        }

        public void BordersClear()
        {
            BLeft = false;
            BRight = false;
            BBot = false;
            BTop = false;
            BInnerH = false;
            BInnerV = false;
        }
        public void BordersAll()
        {
            BLeft = true;
            BRight = true;
            BBot = true;
            BTop = true;
            BInnerH = true;
            BInnerV = true;
        }
        public void BordersOuter()
        {
            // Clears first, so any inner flags that were set before are dropped.
            BordersClear();
            BLeft = true;
            BRight = true;
            BBot = true;
            BTop = true;
        }
        public void BordersInner()
        {
            // Clears first, so outer flags are dropped and only inner lines remain.
            BordersClear();
            BInnerV = true;
            BInnerH = true;
        }

        public String Save()
        {
            // Writes nineteen fields separated by XElem.Separator: width, the six flags as 1 or 0
            // (left, right, bottom, top, inner H, inner V), then ARGB of the border, back and text
            // colours. InvariantCulture keeps the decimal point, so width 1.5 is written as 1.5 in
            // every locale.
            return BorderWidth.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                (BLeft ? "1" : "0") + XElem.Separator +
                (BRight ? "1" : "0") + XElem.Separator +
                (BBot ? "1" : "0") + XElem.Separator +
                (BTop ? "1" : "0") + XElem.Separator +
                (BInnerH ? "1" : "0") + XElem.Separator +
                (BInnerV ? "1" : "0") + XElem.Separator +
                BorderColor.A.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                BorderColor.R.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                BorderColor.G.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                BorderColor.B.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                BackColor.A.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                BackColor.R.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                BackColor.G.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                BackColor.B.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                TextColor.A.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                TextColor.R.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                TextColor.G.ToString(CultureInfo.InvariantCulture) + XElem.Separator +
                TextColor.B.ToString(CultureInfo.InvariantCulture);
        }
        public static TableCellFormat Load(String s)
        {
            TableCellFormat f = new TableCellFormat();
            // Splits on ';' and reads fields by the same index as Save; fewer than 19 fields throw
            // IndexOutOfRangeException and non-numeric fields a FormatException. A flag is true
            // only for the value 1.
            String[] a = s.Split(';');
            f.BorderWidth = float.Parse(a[0], CultureInfo.InvariantCulture);
            f.BLeft = int.Parse(a[1], CultureInfo.InvariantCulture) == 1;
            f.BRight = int.Parse(a[2], CultureInfo.InvariantCulture) == 1;
            f.BBot = int.Parse(a[3], CultureInfo.InvariantCulture) == 1;
            f.BTop = int.Parse(a[4], CultureInfo.InvariantCulture) == 1;
            f.BInnerH = int.Parse(a[5], CultureInfo.InvariantCulture) == 1;
            f.BInnerV = int.Parse(a[6], CultureInfo.InvariantCulture) == 1;
            f.BorderColor = Color.FromArgb(int.Parse(a[7], CultureInfo.InvariantCulture), int.Parse(a[8], CultureInfo.InvariantCulture), int.Parse(a[9], CultureInfo.InvariantCulture), int.Parse(a[10], CultureInfo.InvariantCulture));
            f.BackColor = Color.FromArgb(int.Parse(a[11], CultureInfo.InvariantCulture), int.Parse(a[12], CultureInfo.InvariantCulture), int.Parse(a[13], CultureInfo.InvariantCulture), int.Parse(a[14], CultureInfo.InvariantCulture));
            f.TextColor = Color.FromArgb(int.Parse(a[15], CultureInfo.InvariantCulture), int.Parse(a[16], CultureInfo.InvariantCulture), int.Parse(a[17], CultureInfo.InvariantCulture), int.Parse(a[18], CultureInfo.InvariantCulture));

            // Color.FromArgb with alpha 0 does not compare equal to Color.Transparent, because
            // Color equality also checks known-colour state. Replacing such colours keeps the !=
            // Color.Transparent tests working, so a saved transparent colour still means the value
            // comes from an earlier layer.
            if (f.BorderColor.A == 0) f.BorderColor = Color.Transparent;
            if (f.BackColor.A == 0) f.BackColor = Color.Transparent;
            if (f.TextColor.A == 0) f.TextColor = Color.Transparent;

            return f;
        }
    }
}
