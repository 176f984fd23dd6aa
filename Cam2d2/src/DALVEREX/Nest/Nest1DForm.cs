/*
 * Takes piece lengths and counts from a grid, packs them onto bars of one stock length with a kerf
 * between neighbouring pieces, lists each bar's pieces and leftover, and paints the bars in the
 * world view. Nest rebuilds the bars list and the barlength field and then asks for a redraw.
 * Redraw reads those same fields, so the two must stay in step. The constructor does not attach
 * Redraw to the world-redraw event; on close it detaches it and forces one more redraw, so the
 * bars disappear from the view.
 */
namespace DALVEREX.Nest
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// One-dimensional nesting: pieces of given lengths and quantities cut from stock bars of one
    /// length, each cut taking the kerf. Nest fills the bars longest piece first (first fit
    /// decreasing); the bars are listed with their pieces and rest, and drawn in the view (Redraw)
    /// one above the other from the origin.
    /// </summary>
    public class Nest1DForm : Form
    {
        readonly DataGridView pieces = new DataGridView();
        readonly NumericUpDown stock = new NumericUpDown();
        readonly NumericUpDown kerf = new NumericUpDown();
        readonly ListBox result = new ListBox();
        /// <summary>
        /// One list per bar holding its piece lengths in placement order; filled by Nest and read
        /// by Redraw.
        /// </summary>
        readonly List<List<double>> bars = new List<List<double>>();
        /// <summary>
        /// The stock length of the last Nest, so Redraw draws with that value even if the stock
        /// field was changed since.
        /// </summary>
        double barlength;

        public Nest1DForm()
        {
            Text = LTF._Nest;
            ClientSize = new System.Drawing.Size(460, 360);
            pieces.SetBounds(10, 10, 200, 300);
            pieces.Columns.Add("Length", "Length");
            pieces.Columns.Add("Qty", "Qty");
            pieces.AllowUserToAddRows = true;
            Controls.Add(pieces);
            Controls.Add(new Label { Text = "Stock", Left = 220, Top = 13, Width = 60 });
            stock.DecimalPlaces = 2;
            stock.Maximum = 1000000;
            stock.Value = 6000;
            stock.SetBounds(285, 10, 100, 20);
            Controls.Add(stock);
            Controls.Add(new Label { Text = "Kerf", Left = 220, Top = 41, Width = 60 });
            kerf.DecimalPlaces = 2;
            kerf.Maximum = 1000;
            kerf.SetBounds(285, 38, 100, 20);
            Controls.Add(kerf);
            result.SetBounds(220, 70, 230, 240);
            result.HorizontalScrollbar = true;
            Controls.Add(result);
            Button nest = new Button { Text = LTF._Nest, Left = 10, Top = 322, Width = 90 };
            nest.Click += (s, e) => Nest();
            Controls.Add(nest);
            Button close = new Button { Text = LTF.Close, Left = 360, Top = 322, Width = 90, DialogResult = DialogResult.Cancel };
            close.Click += (s, e) => Close();
            Controls.Add(close);
            CancelButton = close;
            FormClosed += (s, e) =>
            {
                // Detach before the last redraw so the final repaint no longer draws the bars.
                SystemEvents.OnRedrawWorld -= Redraw;
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            };
        }

        void Nest()
        {
            List<double> todo = new List<double>();
            foreach (DataGridViewRow row in pieces.Rows)
            {
                if (row.IsNewRow)
                    continue;
                // An unreadable length becomes 0 and is skipped below; an unreadable quantity
                // counts as 1.
                double len = Format.ParseReal(Convert.ToString(row.Cells[0].Value), 0);
                double qty = Format.ParseReal(Convert.ToString(row.Cells[1].Value), 1);
                // The quantity is truncated, so 2.9 gives two pieces; zero or a negative value
                // gives none.
                for (int i = 0; i < (int)qty; i++)
                    if (len > 0)
                        todo.Add(len);
            }
            // b.CompareTo(a) sorts longest first, which makes the loop below first fit decreasing.
            todo.Sort((a, b) => b.CompareTo(a));
            barlength = (double)stock.Value;
            double cut = (double)kerf.Value;
            bars.Clear();
            List<double> used = new List<double>();
            List<double> toolong = new List<double>();
            foreach (double len in todo)
            {
                // A piece longer than the stock fits no bar and is listed apart; a piece exactly
                // as long still fits.
                if (len > barlength)
                {
                    toolong.Add(len);
                    continue;
                }
                int b = 0;
                // a piece after another takes the kerf of the cut between them
                while (b < bars.Count && used[b] + cut + len > barlength)
                    b++;
                if (b == bars.Count)
                {
                    bars.Add(new List<double>());
                    // A new bar starts at minus the kerf, so its first piece adds cut + len and
                    // leaves used equal to len. Example with stock 6000 and kerf 3: a 4000 piece
                    // gives used 4000; a 1990 piece then needs 4000 + 3 + 1990 = 5993, which is at
                    // most 6000, so it joins that bar.
                    used.Add(-cut);
                }
                bars[b].Add(len);
                used[b] += cut + len;
            }
            result.Items.Clear();
            for (int b = 0; b < bars.Count; b++)
                result.Items.Add((b + 1) + ": " + string.Join(" + ", bars[b].ConvertAll(l => Format.RealToString(l, 2))) + "  (" + Format.RealToString(barlength - used[b], 2) + ")");
            // Pieces that fit no bar follow after all bars, marked with a leading >.
            foreach (double len in toolong)
                result.Items.Add("> " + Format.RealToString(len, 2));
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }

        /// <summary>
        /// Draws each bar (its outline) and its pieces, a bar every 1.5 bar heights upwards; the
        /// height is a fiftieth of the bar length.
        /// </summary>
        public void Redraw(object sender, RedrawEventArgs e)
        {
            // Nothing to draw before the first Nest, or when no piece fitted.
            if (bars.Count == 0)
                return;
            // Example: a 6000 bar is 120 high and bar b sits at y = 180·b, leaving 60 between
            // bars.
            double h = barlength / 50;
            double cut = (double)kerf.Value;
            for (int b = 0; b < bars.Count; b++)
            {
                double y = b * h * 1.5;
                e.Drawer.SetPen(true, 1, 0x808080);
                e.Drawer.DrawWorldRectangle(0, y, barlength, y + h);
                e.Drawer.SetPen(false, 2, 0xFFFF00);
                double x = 0;
                foreach (double len in bars[b])
                {
                    e.Drawer.DrawWorldRectangle(x, y, x + len, y + h);
                    // Each piece starts after the previous one plus the kerf, matching how Nest
                    // counted the used length.
                    x += len + cut;
                }
            }
        }
    }
}
