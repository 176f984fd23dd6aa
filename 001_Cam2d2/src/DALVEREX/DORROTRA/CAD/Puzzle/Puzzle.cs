using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD.Puzzle.Internal;

namespace DALVEREX.DORROTRA.CAD.Puzzle
{
    /// <summary>
    /// The rows and columns of pieces that CommandPuzzle draws.
    /// </summary>
    public class PuzzleInput
    {
        public int Rows = 3;
        public int Columns = 4;
    }

    /// <summary>
    /// Asks for the rows and columns; OK writes them into the PuzzleInput it was given.
    /// </summary>
    public class PuzzleForm : Form
    {
        PuzzleInput input;
        NumericUpDown rows = new NumericUpDown();
        NumericUpDown cols = new NumericUpDown();

        public PuzzleForm(PuzzleInput input)
        {
            this.input = input;
            Text = LTF.Puzzle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(220, 110);
            Label lr = new Label { Text = "Rows", Left = 10, Top = 12, Width = 80 };
            Label lc = new Label { Text = "Columns", Left = 10, Top = 42, Width = 80 };
            rows.SetBounds(100, 10, 100, 20);
            cols.SetBounds(100, 40, 100, 20);
            rows.Minimum = cols.Minimum = 1;
            rows.Maximum = cols.Maximum = 1000;
            rows.Value = Math.Max(1, input.Rows);
            cols.Value = Math.Max(1, input.Columns);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 40, Top = 75, Width = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 125, Top = 75, Width = 75 };
            ok.Click += (s, e) => { this.input.Rows = (int)rows.Value; this.input.Columns = (int)cols.Value; };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { lr, lc, rows, cols, ok, cancel });
        }
    }

    namespace Internal
    {
        public class Util
        {
            /// <summary>
            /// The scale of one head (two units wide) so that it takes a third of the smaller
            /// side of a piece.
            /// </summary>
            public double GetScale(double w, double h, int rows, int cols)
            {
                return Math.Min(w / cols, h / rows) / 6;
            }
        }

        /// <summary>
        /// Catmull-Rom spline through the points; the first and last points only steer the ends.
        /// </summary>
        public class RPSpline
        {
            List<Point2d> points;

            public RPSpline(IEnumerable<Point2d> points)
            {
                this.points = new List<Point2d>(points);
            }

            public Poly2d ToPoly(int nodesPerSegment)
            {
                Poly2d pl = new Poly2d();
                for (int i = 1; i < points.Count - 2; i++)
                {
                    Point2d p0 = points[i - 1], p1 = points[i], p2 = points[i + 1], p3 = points[i + 2];
                    for (int j = 0; j < nodesPerSegment; j++)
                    {
                        double t = (double)j / nodesPerSegment, t2 = t * t, t3 = t2 * t;
                        pl.Add(0.5 * (2 * p1.x + (p2.x - p0.x) * t + (2 * p0.x - 5 * p1.x + 4 * p2.x - p3.x) * t2 + (3 * p1.x - p0.x - 3 * p2.x + p3.x) * t3),
                               0.5 * (2 * p1.y + (p2.y - p0.y) * t + (2 * p0.y - 5 * p1.y + 4 * p2.y - p3.y) * t2 + (3 * p1.y - p0.y - 3 * p2.y + p3.y) * t3));
                    }
                }
                if (points.Count >= 3) pl.Add(points[points.Count - 2].x, points[points.Count - 2].y);
                return pl;
            }
        }

        public static class PuzzleLine
        {
            // One head on the unit scale, with a guide point at each end.
            static readonly Point2d[] head = {
                new Point2d(-2, 0), new Point2d(-1, 0), new Point2d(-0.3, 0.1), new Point2d(-0.35, 0.45),
                new Point2d(-0.6, 0.9), new Point2d(0, 1.2), new Point2d(0.6, 0.9), new Point2d(0.35, 0.45),
                new Point2d(0.3, 0.1), new Point2d(1, 0), new Point2d(2, 0) };

            /// <summary>
            /// The cut from p1 to p2 with one head in the middle of each of the heads pieces along
            /// it; each head points to a random side.
            /// </summary>
            public static Poly2d ComputePuzzleLine2(Random r, Point2d p1, Point2d p2, double scale, int heads)
            {
                Poly2d pl = new Poly2d();
                pl.Add(p1.x, p1.y);
                double ang = p1.Angle(p2);
                for (int i = 0; i < heads; i++)
                {
                    HeadInsert h = new HeadInsert(head);
                    if (r.Next(2) == 0) h.Flip();
                    h.Scale(scale);
                    h.Rotate(ang);
                    double t = (i + 0.5) / heads;
                    h.Translate(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t);
                    foreach (PolyPoint2d p in h.ToPoly(15).Points) pl.Add(p.x, p.y);
                }
                pl.Add(p2.x, p2.y);
                return pl;
            }
        }
    }
}
