/*
 * Offers the given table formats in a list and returns the choice through three properties.
 * Current is the highlighted format when the form closed, and ResetTable and RemoveFormat are
 * flags set by their buttons. LoadStandardFormats separately builds the full set of stock designs
 * from the colour triples that TableFormat exposes.
 */
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// Chooses the design of a table among the standard ones (TableFormat's Table1 to Table11 in
    /// each colour set); or resets the table to plain borders, or removes its design.
    /// </summary>
    internal class SelectStandardTableForm : Form
    {
        private readonly ListBox list = new ListBox();

        public TableFormat Current { get; private set; }

        public bool ResetTable { get; private set; }

        public bool RemoveFormat { get; private set; }

        public SelectStandardTableForm(TableFormat current, System.Collections.Generic.Dictionary<string, TableFormat> formats)
        {
            Text = LTF.Default;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(330, 300);
            list.SetBounds(8, 8, 314, 250);
            foreach (TableFormat format in formats.Values)
                list.Items.Add(format);
            list.SelectedItem = current;
            // Double-click and the OK button close the dialog only when an item is selected. OK
            // has no DialogResult of its own, so with nothing selected the dialog stays open.
            list.DoubleClick += (s, e) => { if (list.SelectedItem != null) DialogResult = DialogResult.OK; };
            var ok = new Button { Text = LTF.OK };
            // Reset and Delete close with OK even when nothing is selected. Their Click handlers
            // set the flag before the modal loop closes the form, so the caller can tell them from
            // a plain OK only by ResetTable and RemoveFormat.
            var reset = new Button { Text = LTF.Reset, DialogResult = DialogResult.OK };
            var remove = new Button { Text = LTF.Delete, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
            ok.SetBounds(8, 266, 75, 26);
            reset.SetBounds(88, 266, 75, 26);
            remove.SetBounds(168, 266, 75, 26);
            cancel.SetBounds(247, 266, 75, 26);
            ok.Click += (s, e) => { if (list.SelectedItem != null) DialogResult = DialogResult.OK; };
            reset.Click += (s, e) => ResetTable = true;
            remove.Click += (s, e) => RemoveFormat = true;
            Controls.AddRange(new Control[] { list, ok, reset, remove, cancel });
            // No AcceptButton is set, so Enter does not confirm a choice.
            CancelButton = cancel;
            // Runs on every close, Cancel included, so Current holds the highlighted item even
            // then; the caller must check the dialog result first.
            FormClosed += (s, e) => Current = list.SelectedItem as TableFormat;
        }

        /// <summary>
        /// The standard designs: Table1 to Table11 in each colour set of TableFormat, named by
        /// design and set ("3-2": Table3 in the second set).
        /// </summary>
        public static System.Collections.Generic.List<TableFormat> LoadStandardFormats()
        {
            var formats = new System.Collections.Generic.List<TableFormat>();
            System.Drawing.Color[][] sets =
            {
                new[] { TableFormat.T1a, TableFormat.T1b, TableFormat.T1c },
                new[] { TableFormat.T2a, TableFormat.T2b, TableFormat.T2c },
                new[] { TableFormat.T3a, TableFormat.T3b, TableFormat.T3c },
                new[] { TableFormat.T4a, TableFormat.T4b, TableFormat.T4c },
                new[] { TableFormat.T5a, TableFormat.T5b, TableFormat.T5c },
                new[] { TableFormat.T6a, TableFormat.T6b, TableFormat.T6c },
                new[] { TableFormat.T7a, TableFormat.T7b, TableFormat.T7c },
            };
            // Seven colour sets times twelve designs give 84 formats, grouped by set and, within a
            // set, in design order 1, 2, 3, 4, 5, 5b, 6 to 11.
            for (int i = 0; i < sets.Length; i++)
            {
                System.Drawing.Color a = sets[i][0], b = sets[i][1], c = sets[i][2];
                // The suffix is the 1-based set number: for the third set (i = 2), Table5b is
                // named "5b-3".
                string n = "-" + (i + 1);
                // Table1 uses only the first colour, and Table2 and Table3 use the first two;
                // Table1 and Table6 also take 1.0f.
                formats.Add(TableFormat.Table1("1" + n, a, 1.0f));
                formats.Add(TableFormat.Table2("2" + n, a, b));
                formats.Add(TableFormat.Table3("3" + n, a, b));
                formats.Add(TableFormat.Table4("4" + n, a, b, c));
                formats.Add(TableFormat.Table5("5" + n, a, b, c));
                formats.Add(TableFormat.Table5b("5b" + n, a, b, c));
                formats.Add(TableFormat.Table6("6" + n, a, b, c, 1.0f));
                formats.Add(TableFormat.Table7("7" + n, a, b, c));
                formats.Add(TableFormat.Table8("8" + n, a, b, c));
                formats.Add(TableFormat.Table9("9" + n, a, b, c));
                formats.Add(TableFormat.Table10("10" + n, a, b, c));
                formats.Add(TableFormat.Table11("11" + n, a, b, c));
            }
            return formats;
        }
    }
}
