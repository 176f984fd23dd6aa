/*
 * Edits a caller-owned PuzzleInput in place: its Rows and Columns seed two spinners, and only OK
 * copies the spinner values back, so Cancel leaves the object unchanged.
 */
using System;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.CAD.Puzzle
{
    /// <summary>
    /// Asks for the rows and columns; OK writes them into the PuzzleInput it was given.
    /// </summary>
    public class PuzzleForm : Form
    {
        /// <summary>
        /// Shared with the caller, who reads the updated values from it after the dialog closes.
        /// </summary>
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
            // Limits are set before Value because a value outside the range is rejected, and the
            // default maximum of 100 would otherwise cap the start values.
            rows.Minimum = cols.Minimum = 1;
            rows.Maximum = cols.Maximum = 1000;
            // Math.Max lifts zero or negative input to the minimum, so Rows 0 shows as 1.
            rows.Value = Math.Max(1, input.Rows);
            cols.Value = Math.Max(1, input.Columns);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 40, Top = 75, Width = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 125, Top = 75, Width = 75 };
            // Cancel has no handler like this one, so input keeps its old values.
            ok.Click += (s, e) => { this.input.Rows = (int)rows.Value; this.input.Columns = (int)cols.Value; };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { lr, lc, rows, cols, ok, cancel });
        }
    }
}
