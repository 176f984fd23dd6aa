/*
 * Lets the user edit a table of feeds against TAC, VOC and LAG values for one material and
 * machine, and plots one of the three curves beside it. The grid is the only source of curve data:
 * a validated cell, the test-data button and the Load handler all rebuild TVL's three point lists
 * from the rows through GetPoints, then call Update and repaint. The paint handler picks the curve
 * from the radio buttons. It stretches that curve's values so both axes span the same range and
 * fits the result into the panel. It then draws the axes, TVL's fitted line or polyline, the
 * points and the selected row's point. Saving wraps TVL in a TVLMat, writes it to a chosen file
 * and applies it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System.Globalization;
using DALVEREX;

namespace Cam2d2 {
    /// <summary>
    /// A dialog owning both the editable table and the plot; all drawing and data updates run on
    /// the UI thread through the grid, radio button, button and paint handlers wired in
    /// InitializeComponent.
    /// </summary>
    public class TACVOCLAGForm : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Material whose name, thickness, display name and quality feed the title, the thickness
        /// field and the saved file.
        /// </summary>
        Material2 mat;
        /// <summary>
        /// Machine whose cut parameter seeds a fresh TVLData and whose name is written when saving.
        /// </summary>
        Machine2 mac;

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DataGridView dataGridView1;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

        private System.Windows.Forms.Button button3;
        private UniEdit uniEdit1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;

        private System.Windows.Forms.DataGridViewTextBoxColumn Feed;
        private System.Windows.Forms.DataGridViewTextBoxColumn TAC;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;

        /// <summary>
        /// Shared by the grid, the three plots and saving; Load sets its thickness and cut
        /// parameter, while UpdateTAC replaces its point lists with what the grid holds, so points
        /// set before that call do not survive it.
        /// </summary>
        private TVLData TVL = new TVLData();

        private System.Windows.Forms.Button button5;
       
        /// <summary>
        /// Load dereferences mat and mac, so neither may be null by the time the form is shown.
        /// </summary>
        public TACVOCLAGForm(Material2 mat, Machine2 mac) {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.mat = mat;
            this.mac = mac;
        }     

        /// <summary>
        /// Splits an arc in half recursively until its midpoint lies within 0.25 of its chord
        /// midpoint, then draws the chord. tan(atan(bulge)/2) is the bulge of each half.
        /// </summary>
        private void DrawArc(System.Drawing.Drawing2D.GraphicsPath path, Arc2d arc) {
            // Paths reach here already in screen coordinates, so the 0.25 tolerance is a quarter
            // pixel; for shallow arcs each halving cuts the sagitta to about a quarter, so a 4 px
            // sagitta becomes roughly 1 and then 0.25, ending in about three levels.
            Point2d mid = arc.MidPoint;
            Point2d mid2 = (arc.Start + arc.End) * 0.5;
            if (mid.Distance(mid2) < 0.25) {
                path.AddLine((float)arc.Start.x, (float)arc.Start.y, (float)arc.End.x, (float)arc.End.y);
            } else {
                double tan = Math.Tan(0.5 * Math.Atan(arc.Bulge));
                DrawArc(path, new Arc2d(arc.Start, mid, tan));
                DrawArc(path, new Arc2d(mid, arc.End, tan));
            }
        }

        /// <summary>
        /// Fills a thick-by-thick square centred on pt; thick 6 at (100, 50) covers x 97 to 103 and
        /// y 47 to 53.
        /// </summary>
        private void PaintPoint (Graphics g, Point2d pt, Color col, int thick) {
            using (Brush b = new SolidBrush(col)) {
                g.FillRectangle(b, (float)(pt.x - thick * 0.5), (float)(pt.y - thick * 0.5), (float)thick, (float)thick);
            }
        }
 
        /// <summary>
        /// Solid lines are drawn one pixel thicker than dotted lines of the same thickness value.
        /// </summary>
        private void PaintPoly(Graphics g, Poly2d poly, Color color, bool dot, int thick) {
            // A dotted call with thick 0 gives a GDI+ pen of width 0, which draws one pixel wide
            // regardless of scaling.
            using (Pen p = new Pen(color, dot? thick: thick + 1)) {
                if (dot) p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                // Straight segments go in directly and curved ones as DrawArc chords, all into one
                // path drawn by a single DrawPath call.
                foreach (Arc2d a in poly) {
                    if (a.Linear) {
                        path.AddLine((float)a.Start.x, (float)a.Start.y, (float)a.End.x, (float)a.End.y);
                    } else {
                        DrawArc(path, a);
                    }
                }
                g.DrawPath(p, path);
            }
        }

        private void dataGridView1_CellValidated(object sender, System.Windows.Forms.DataGridViewCellEventArgs e) {
            // Fires whenever a cell finishes validation, including when the user leaves a cell
            // without changing it, so curves are rebuilt on every cell exit.
            UpdateTAC();
        }

        /// <summary>
        /// Rebuilds all three curves from the grid on every validated cell, then repaints the plot.
        /// </summary>
        private void UpdateTAC() {
            DataGridView dg = dataGridView1;
            // Each GetPoints call builds a new list from the grid and replaces TVL's list, so the
            // grid stays the source of truth and Update always runs on all three fresh lists.
            TVL.TAC = GetPoints(dg);
            TVL.VOC = GetPoints(dg, 2);
            TVL.LAG = GetPoints(dg, 3);
            TVL.Update();
            // Refresh repaints synchronously, so the plot matches the grid before this method
            // returns.
            panel1.Refresh();
        }

        /// <summary>
        /// Empty cells and cells showing the placeholder text read as zero instead of failing to
        /// parse.
        /// </summary>
        private double CellToDouble(DataGridViewCell c) {
            if (c.Value == null) return 0;
            string s = c.Value.ToString();
            if (s == Language.gkx()) return 0;
            return Format.ParseReal(s);
        }

        /// <summary>
        /// Builds points of (feed, value) from column 0 and the given column (1 TAC, 2 VOC, 3 LAG).
        /// Rows with a null or placeholder cell in either column are skipped. The result is sorted
        /// by feed, which PaintScale relies on for its lowest and highest labels.
        /// </summary>
        private List<Point2d> GetPoints(DataGridView dg, int row = 1) {
            List<Point2d> pts = new List<Point2d>();
            foreach (DataGridViewRow r in dg.Rows) { 
                // The grid's new-row line has null cells, so these checks skip it along with any
                // half-filled row.
                if (r.Cells[0].Value != null && r.Cells[row].Value != null) {
                    string s = r.Cells[0].Value.ToString();
                    string t = r.Cells[row].Value.ToString();
                    if (s != Language.gkx() && t != Language.gkx()) {
                        double rx = Format.ParseReal(r.Cells[0].Value.ToString());
                        double ry = Format.ParseReal(r.Cells[row].Value.ToString());
                        pts.Add(new Point2d(rx, ry));
                    }
                }
            }
            // List.Sort is unstable, so rows sharing a feed may come out in either order.
            pts.Sort(
                delegate(Point2d a, Point2d b) {
                return a.x.CompareTo(b.x);
            }
            );
            return pts;
        }

        private void button3_Click(object sender, System.EventArgs e) {
            // Existing rows are dropped, so manual edits are lost when loading test data.
            dataGridView1.Rows.Clear();
            List<TestCutData> data = new List<TestCutData>();
            foreach (TestCutData t in CommandCuttingLAB.AluData) {
                // Only test cuts whose thickness matches the edited thickness are loaded, sorted
                // by feed so the rows ascend.
                if (Calc.Equals(t.Thickness, uniEdit1.Value)) data.Add(t);
            }
            data.Sort(
                delegate(TestCutData a, TestCutData b) {
                return a.Feed.CompareTo(b.Feed);
            }
            );
            foreach (TestCutData t in data) {
                // Table values are 1.04 minus the measured bottom and top widths; a bottom width
                // of 0.98 gives a TAC of 0.06.
                double tac = 1.04 - t.BotWidth, lag = t.LAG;
                double voc = 1.04 - t.TopWidth;
                // Values are written with the invariant culture, so the text uses a period as
                // decimal separator whatever the user's locale; feeds use the Language.dwu format
                // and the three values the Language.dvk format.
                dataGridView1.Rows.Add(new object[] { 
                    t.Feed.ToString(Language.dwu(),CultureInfo.InvariantCulture),
                    tac.ToString(Language.dvk(), CultureInfo.InvariantCulture), 
                    voc.ToString(Language.dvk(), CultureInfo.InvariantCulture), 
                    lag.ToString(Language.dvk(), CultureInfo.InvariantCulture)});
            }
            // Recomputes the curves from the freshly filled rows and repaints.
            UpdateTAC();
        }

        private void panel1_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
            // radioButton3 has no test of its own: LAG is drawn whenever neither of the first two
            // buttons is checked.
            if (radioButton1.Checked) {
                DrawTAC(sender, e);
            } else if (radioButton2.Checked) {
                DrawVOC(sender, e);
            } else {
                DrawLAG(sender, e);
            }
        }

        private void DrawLAG(object sender, System.Windows.Forms.PaintEventArgs e) {
            // sender is panel1, whose size becomes the fit target.
            Panel pnl = sender as Panel;
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Clearing before the point-count check means an early return still leaves a blank
            // gray plot instead of a stale one.
            g.Clear(Color.DarkGray);
            // LAG needs only one point because the origin is added to its extents below; TAC and
            // VOC need two.
            if (TVL.LAG.Count < 1) return;
            double feed = -1.0;
            // MultiSelect is off, so only the first selected cell matters and its row's feed
            // column gives the feed to highlight; selecting the empty new row gives feed 0 through
            // CellToDouble.
            if (dataGridView1.SelectedCells.Count > 0) {
                feed = CellToDouble(dataGridView1.Rows[dataGridView1.SelectedCells[0].RowIndex].Cells[0]);
            }
            Extents2d ext = new Extents2d();
            foreach (Point2d p in TVL.LAG) { ext.Append(p); }
            // Scale factor that stretches y so the data's y-range matches its x-range; the fitted
            // plot then uses the panel evenly instead of flattening small y values. Example: feeds
            // 100..500 (width 400) and values 0.02..0.10 (height 0.08) give fx = 5000. A single
            // point or equal y values make the height zero, and then no stretch is applied.
            double fx = ext.Height > 0 ? ext.Width / ext.Height : 1.0;
            ext = new Extents2d();
            // Unlike the TAC and VOC plots, the origin is added to the extents so the LAG axis
            // always starts at zero and one point is enough to plot.
            ext.Append(new Point2d(0, 0));
            foreach (Point2d p in TVL.LAG) {
                ext.Append(new Point2d(p.x, p.y * fx));
            }
            // border goes to both CalcFit and PaintScale, which draws the axes at half of it, 25
            // px in from the edges.
            int border = 50;
            Extents2d target = new Extents2d();
            // target spans the whole panel in pixels, from (0, 0) to its width and height.
            target.Append(new Extents2d(0, 0, pnl.Width, pnl.Height));
            // Fit the stretched data into the panel with a 50 px margin, then flip y and shift by
            // the panel height so larger values draw higher, as screen y grows downward.
            Matrix2d m = Calc.CalcFit(target, border, ext) * Matrix2d.CreateScaling(1, -1) * Matrix2d.CreateTranslation(0, pnl.Height);
            List<Point2d> pts = new List<Point2d>();
            Point2d selpt = null;
            foreach (Point2d p in TVL.LAG) {
                // Each point is copied before stretching and transforming, so TVL.LAG keeps its
                // data units for the feed comparison and for PaintScale's label text.
                Point2d pt = new Point2d(p);
                pt.y *= fx;
                pt.Transform(m);
                pts.Add(pt);
                // Marks the point whose feed equals the feed of the selected grid row; feed stays
                // -1 when nothing is selected, so no point matches unless a feed is -1.
                if (Calc.Equals(p.x, feed)) selpt = new Point2d(pt);
            }
            // PaintScale gets both lists: data points for the label text and the matching screen
            // points for where each label goes.
            PaintScale(g, target, TVL.LAG, pts, border);
            Line2d l = TVL.GetLALine();
            if (l != null) {
                // The fitted line is in data units, so it gets the same y stretch and screen
                // transform as the points, in that order, to lie on them.
                l.Transform(Matrix2d.CreateScaling(1, fx));
                l.Transform(m);
                PaintPoly(g, l.ToPoly(),Color.Red, false, 1);
            }
            // Drawing order sets layering: line first, then yellow points, then the red selected
            // point on top, one pixel larger so it covers its yellow square.
            foreach (Point2d p in pts) {
                PaintPoint(g, p, Color.Yellow, 6);
            }
            if (selpt != null) {
                PaintPoint(g, selpt, Color.Red, 7);
            }
        }


        /// <summary>
        /// Follows the same steps as DrawLAG but without the origin in the extents, and it adds a
        /// dotted polyline through the points, drawn last over everything else.
        /// </summary>
        private void DrawVOC(object sender, System.Windows.Forms.PaintEventArgs e) {
            Panel pnl = sender as Panel;
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.Clear(Color.DarkGray);
            // Needs at least two points: PaintScale reads the first and last point, and one point
            // gives a zero-height range for fx.
            if (TVL.VOC.Count < 2) return;
            double feed = -1.0;
            if (dataGridView1.SelectedCells.Count > 0) {
                feed = CellToDouble(dataGridView1.Rows[dataGridView1.SelectedCells[0].RowIndex].Cells[0]);
            }
            Extents2d ext = new Extents2d();
            foreach (Point2d p in TVL.VOC) { ext.Append(p); }
            double fx = ext.Height > 0 ? ext.Width / ext.Height : 1.0;
            ext = new Extents2d();
            foreach (Point2d p in TVL.VOC) {
                ext.Append(new Point2d(p.x, p.y * fx));
            }
            int border = 50;
            Extents2d target = new Extents2d();
            target.Append(new Extents2d(0, 0, pnl.Width, pnl.Height));
            Matrix2d m = Calc.CalcFit(target, border, ext) * Matrix2d.CreateScaling(1, -1) * Matrix2d.CreateTranslation(0, pnl.Height);
            List<Point2d> pts = new List<Point2d>();
            Point2d selpt = null;
            // dotpts collects points already mapped to the screen, so PaintPoly draws it with no
            // further transform; it follows TVL.VOC, which GetPoints sorted by feed.
            Poly2d dotpts = new Poly2d();
            foreach (Point2d p in TVL.VOC) {
                Point2d pt = new Point2d(p);
                pt.y *= fx;
                pt.Transform(m);
                pts.Add(pt);
                dotpts.Add(pt);
                if (Calc.Equals(p.x, feed)) selpt = new Point2d(pt);
            }
            PaintScale(g, target, TVL.VOC, pts, border);
            // The polyline from TVL.GetVOCPoly also gets the fx stretch first and m second,
            // because m was built for stretched values.
            Poly2d p2 = TVL.GetVOCPoly();
            if (p2 != null) {
                p2.Transform(Matrix2d.CreateScaling(1, fx));
                p2.Transform(m);
                PaintPoly(g, p2,Color.Red, false, 1);
            }
            foreach (Point2d p in pts) {
                PaintPoint(g, p, Color.Yellow, 6);
            }
            if (selpt != null) {
                PaintPoint(g, selpt, Color.Red, 7);
            }
            // Thin dotted dark blue line joining neighbouring points in feed order, drawn over the
            // red curve.
            PaintPoly(g, dotpts, Color.DarkBlue, true, 0);
        }

        /// <summary>
        /// Matches DrawVOC step for step but reads TVL.TAC and TVL.GetTACPoly, so a layout change
        /// to one plot reaches the other only if made in both.
        /// </summary>
        private void DrawTAC(object sender, System.Windows.Forms.PaintEventArgs e) {
            Panel pnl = sender as Panel;
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.Clear (Color.DarkGray);
            // Same two-point minimum as the VOC plot.
            if (TVL.TAC.Count < 2) return;
            double feed = -1.0;
            if (dataGridView1.SelectedCells.Count > 0) {
                feed = CellToDouble(dataGridView1.Rows[dataGridView1.SelectedCells[0].RowIndex].Cells[0]);
            }
            Extents2d ext = new Extents2d();
            foreach (Point2d p in TVL.TAC) { ext.Append(p); }
            double fx = ext.Height > 0 ? ext.Width / ext.Height : 1.0;
            ext = new Extents2d();
            foreach (Point2d p in TVL.TAC) {
                ext.Append(new Point2d(p.x, p.y * fx));
            }
            int border = 50;
            Extents2d target = new Extents2d();
            target.Append(new Extents2d(0, 0, pnl.Width, pnl.Height));
            Matrix2d m = Calc.CalcFit(target, border, ext) * Matrix2d.CreateScaling(1, -1) * Matrix2d.CreateTranslation(0, pnl.Height);
            List<Point2d> pts = new List<Point2d>();
            Point2d selpt = null;
            Poly2d dotpts = new Poly2d();
            foreach (Point2d p in TVL.TAC) {
                Point2d pt = new Point2d(p);
                pt.y *= fx;
                pt.Transform(m);
                pts.Add(pt);
                dotpts.Add(pt);
                // Compares the data feed, not the screen x, with the selected row's feed.
                if (Calc.Equals(p.x, feed)) selpt = new Point2d(pt);
            }
            PaintScale(g, target, TVL.TAC, pts, border);
            Poly2d p2 = TVL.GetTACPoly();
            if (p2 != null) {
                p2.Transform(Matrix2d.CreateScaling(1, fx));
                p2.Transform(m);
                PaintPoly(g, p2, Color.Red, false, 1);
            }
            foreach (Point2d p in pts) {
                PaintPoint(g, p, Color.Yellow, 6);
            }
            if (selpt != null) {
                PaintPoint(g, selpt, Color.Red, 7);
            }
            PaintPoly(g, dotpts, Color.DarkBlue, true, 0);
        }

        /// <summary>
        /// Draws the axes and labels the lowest and highest values and feeds at their screen
        /// positions. pts and screenpts must be non-empty, in the same order, and sorted by feed.
        /// </summary>
        private void PaintScale(Graphics g, Extents2d target, List<Point2d> pts, List<Point2d> screenpts, int border) {
            // Flips y about the panel height, turning y measured up from the bottom into screen y;
            // with a 378 px tall panel, y 25 becomes 353.
            Matrix2d m = Matrix2d.CreateScaling(1, -1) * Matrix2d.CreateTranslation(0, target.Height);
            // bot and top are the first and last points by feed, so the value labels show the
            // values at the lowest and highest feed, which need not be the smallest and largest
            // values.
            Point2d bot = pts[0], top = pts[pts.Count - 1];
            Point2d sbot = screenpts[0], stop = screenpts[screenpts.Count - 1];
            // Half the border: 25 px with the border of 50 that every caller passes.
            int thick = border / 2;
            Poly2d border1 = new Poly2d();
            // Vertical axis at x = thick, running from thick above the bottom to thick below the
            // top once flipped.
            border1.Add(thick, thick); border1.Add(thick, target.Height - thick);
            Poly2d border2 = new Poly2d();
            // Horizontal axis at a fixed y of 25, equal to thick while border is 50; after the
            // flip it sits 25 px above the bottom edge.
            border2.Add(thick, thick); border2.Add(target.Width - thick, 25);

            border1.Transform(m);
            border2.Transform(m);
            PaintPoly(g, border2,Color.White, false, 0);
            PaintPoly(g, border1,Color.White, false, 0);
            StringFormat fmt = new StringFormat();

            // Centres each value label vertically on its point's screen y.
            fmt.LineAlignment = StringAlignment.Center;
            g.DrawString(bot.y.ToString(Language.dvk()), SystemFonts.DefaultFont, Brushes.White, thick, (int)sbot.y, fmt);
            g.DrawString(top.y.ToString(Language.dvk()), SystemFonts.DefaultFont, Brushes.White, thick, (int)stop.y, fmt);
            // Feed labels start at the points' screen x, 3 px below the horizontal axis; with a
            // 378 px panel that is y = 356.
            g.DrawString(bot.x.ToString(Language.dwu()), SystemFonts.DefaultFont, Brushes.White, (int)sbot.x, (int)(target.Height - thick) + 3);
            g.DrawString(top.x.ToString(Language.dwu()), SystemFonts.DefaultFont, Brushes.White, (int)stop.x, (int)(target.Height - thick) + 3); 
        }

        private void TACVOCLAGForm_Load(object sender, EventArgs e) {
            double t = mat.SelectedThickness.Thickness;
            TVLData tvl = null;
            if (tvl != null) {
                TVL = new TVLData(tvl);
                TVL.Update();
                List<double> feeds = new List<double>();
                foreach (Point2d p in TVL.TAC) feeds.Add(p.x);
                foreach (Point2d p in TVL.VOC) feeds.Add(p.x);
                foreach (Point2d p in TVL.LAG) feeds.Add(p.x);
                feeds.Sort();
                // Feeds from all three curves are merged; ones within 0.01 of each other count as
                // one row.
                feeds = Calc.Unique(feeds, 0.01);
                foreach (double f in feeds) {
                    double tac = TVL.GetTac(f);
                    double voc = TVL.GetVoc(f);
                    double lag = TVL.GetLag(f);
                    // A measured LAG point at this feed replaces the interpolated value.
                    foreach (Point2d lagpt in TVL.LAG) {
                        if (Calc.Equals(lagpt.x, f)) {
                            lag = lagpt.y;
                            break;
                        }
                    }
                    dataGridView1.Rows.Add(new object[] {
                        f.ToString(Language.dwu(),CultureInfo.InvariantCulture),
                        tac.ToString(Language.dvk(), CultureInfo.InvariantCulture),
                        voc.ToString(Language.dvk(), CultureInfo.InvariantCulture),
                        lag.ToString(Language.dvk(), CultureInfo.InvariantCulture)});

                }
            } else {
                // Starts from fresh data for the machine's cut parameter and the material
                // thickness.
                TVL = new TVLData(mac.CutPar, mat.Thickness);
            }
            // The title joins the material name, TVL's thickness in the Language.dwu format and
            // TVL's cut parameter, so it reflects TVL as set just above.
            this.Text = mat.Name + " : " + TVL.Thickness.ToString(Language.dwu()) + " : " + TVL.CutPar;
            // Seeds the thickness field with the material thickness, so the test-data button loads
            // cuts for this thickness unless the user edits it.
            uniEdit1.Value = mat.Thickness;
            // Fills the curves from the grid after the thickness is set.
            UpdateTAC();
        }

        private Arc2d CalcLagArc(double thickness, double lag) {
            Point2d center = new Point2d(0, 0), end = new Point2d(-lag, -thickness);
            return Arc2d.CreateSED(center, end, Math.PI * 1.5);
        }

        /// <summary>
        /// button1 has DialogResult OK and is the form's AcceptButton, so the dialog closes with OK
        /// once this handler returns.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e) {
            double t = mat.SelectedThickness.Thickness;
            TVLData tvl = null;
            if (tvl == null) {
                tvl = new TVLData(mac.CutPar, mat.Thickness);
            }
            tvl.LAG.Clear();
            tvl.TAC.Clear();
            tvl.VOC.Clear();
            tvl.LAG.AddRange(TVL.LAG);
            tvl.TAC.AddRange(TVL.TAC);
            tvl.VOC.AddRange(TVL.VOC);
        }

        /// <summary>
        /// Shared CheckedChanged handler for all three radio buttons; a switch raises it for the
        /// button losing and the one gaining the check, and the repeated Invalidate calls merge
        /// into one repaint.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, System.EventArgs e) {
            panel1.Invalidate();
        }

        private void dataGridView1_SelectionChanged(object sender, System.EventArgs e) {
            // Selecting a value cell switches the plot to that column's curve; the feed column
            // keeps the current curve.
            if (dataGridView1.SelectedCells.Count == 1) {
                int colidx = dataGridView1.SelectedCells[0].ColumnIndex;
                if (colidx == 1) radioButton1.Checked = true;
                else if (colidx == 2) radioButton2.Checked = true;
                else if (colidx == 3) radioButton3.Checked = true;
            }
            // Repaints even without a column change so the red marker follows the newly selected
            // row.
            panel1.Invalidate();
        }

        private void button4_Click(object sender, System.EventArgs e) {
        }

        private void button5_Click(object sender, EventArgs e) {
            // The filter text comes from Language.gko; cancelling the dialog writes and applies
            // nothing.
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = Language.gko();
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // The file holds one curve set, TVL, tagged with its cut parameter, the material's
                // display name and quality joined by Language.dlp, the machine name and one
                // comment line from Language.gkr.
                TVLMat tvlmat = new TVLMat();
                tvlmat.tvls.Add(TVL);
                tvlmat.cutpar = TVL.CutPar;
                tvlmat.material = mat.DisplayName + Language.dlp() + mat.SelectedQuality.Name;
                tvlmat.machine = mac.Name;
                tvlmat.comments.Add(Language.gkr());
                tvlmat.Save(sfd.FileName, true);
                // The saved set is also applied directly after writing the file.
                TVLForm.Apply(ref tvlmat, Language.gkx(), 1.0);
            }
        }

        /// <summary>
        /// Designer disposal: components is released only on an explicit Dispose, before the base
        /// form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column order Feed, TAC, Column4, Column5 fixes the indices 0 to 3 that GetPoints,
        /// the selection handler and the row arrays rely on; Column4 shares its header with
        /// radioButton2 and Column5 with radioButton3, tying columns 2 and 3 to the VOC and LAG
        /// plots. The grid allows one selected cell at a time and starts editing on entry, and
        /// radioButton1 starts checked so the TAC plot shows first.
        /// </summary>
        private void InitializeComponent() {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Feed = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TAC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.button5 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.uniEdit1 = new UniEdit();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(280, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(471, 378);
            this.panel1.TabIndex = 5;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Beige;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Feed,
            this.TAC,
            this.Column4,
            this.Column5});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Left;
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(280, 378);
            this.dataGridView1.TabIndex = 4;
            this.dataGridView1.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValidated);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // Feed
            // 
            this.Feed.HeaderText = "Feed";
            this.Feed.Name = "Feed";
            this.Feed.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // TAC
            // 
            this.TAC.HeaderText = "TAC";
            this.TAC.Name = "TAC";
            this.TAC.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TAC.Width = 58;
            // 
            // Column4
            // 
            this.Column4.HeaderText = Language.ftk();
            this.Column4.Name = "Column4";
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column4.Width = 58;
            // 
            // Column5
            // 
            this.Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column5.HeaderText = Language.fte();
            this.Column5.Name = "Column5";
            this.Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(313, 30);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 6;
            this.button1.Text = Language.duw();
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(394, 30);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 7;
            this.button2.Text = Language.duv();
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(593, 7);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 9;
            this.button3.Text = Language.fmd();
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.button5);
            this.panel3.Controls.Add(this.button4);
            this.panel3.Controls.Add(this.radioButton3);
            this.panel3.Controls.Add(this.radioButton2);
            this.panel3.Controls.Add(this.radioButton1);
            this.panel3.Controls.Add(this.button1);
            this.panel3.Controls.Add(this.button3);
            this.panel3.Controls.Add(this.button2);
            this.panel3.Controls.Add(this.uniEdit1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 378);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(751, 65);
            this.panel3.TabIndex = 11;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(508, 30);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(75, 23);
            this.button5.TabIndex = 15;
            this.button5.Text = Language.gku();
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button4
            // 
            this.button4.Image = StdBtnIcons.Add;
            this.button4.Location = new System.Drawing.Point(205, 3);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(75, 23);
            this.button4.TabIndex = 14;
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(7, 45);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(46, 17);
            this.radioButton3.TabIndex = 13;
            this.radioButton3.Text = Language.fte();
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(7, 26);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(47, 17);
            this.radioButton2.TabIndex = 12;
            this.radioButton2.Text = Language.ftk();
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(7, 7);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(46, 17);
            this.radioButton1.TabIndex = 11;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "TAC";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // uniEdit1
            // 
            this.uniEdit1.EditValue = 0D;
            this.uniEdit1.Location = new System.Drawing.Point(674, -6);
            this.uniEdit1.Name = "uniEdit1";
            this.uniEdit1.Size = new System.Drawing.Size(72, 36);
            this.uniEdit1.TabIndex = 10;
            this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "Feed";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.HeaderText = "TAC";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.HeaderText = Language.ftk();
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn3.Width = 58;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn4.HeaderText = Language.fte();
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // TACVOCLAGForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(751, 443);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel3);
            this.Name = "TACVOCLAGForm";
            this.Text = "TACVOCLAGForm";
            this.Load += new System.EventHandler(this.TACVOCLAGForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
