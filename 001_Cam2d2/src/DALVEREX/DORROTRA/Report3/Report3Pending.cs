using System.Windows.Forms;

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// Edits a merge field's format (MergeFieldFormat) in a property grid, showing the field's
    /// current value as it would be written.
    /// </summary>
    internal class FieldPropertiesForm : Form
    {
        private FieldPropertiesForm(string name, MergeFieldFormat format, object value)
        {
            Text = name;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 400);
            var sample = new Label { Dock = DockStyle.Top, Height = 24, Text = System.Convert.ToString(value) };
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = format };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.AddRange(new Control[] { grid, sample, buttons });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// True when the user accepts; the format is edited in place.
        /// </summary>
        public static bool Edit(string name, MergeFieldFormat format, object value)
        {
            using (var form = new FieldPropertiesForm(name, format, value))
                return form.ShowDialog() == DialogResult.OK;
        }
    }
}

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// Asks which kind of table to insert in a report: a table, a labels table or a label-printer
    /// table (Report3Form's choices 0, 1, 2).
    /// </summary>
    internal class SelectTableForm : Form
    {
        private readonly ListBox list = new ListBox();

        private SelectTableForm()
        {
            Text = "Insert table";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(240, 150);
            list.SetBounds(8, 8, 224, 100);
            list.Items.AddRange(new object[] { "Table", "Labels", "Label printer" });
            list.SelectedIndex = 0;
            list.DoubleClick += (s, e) => DialogResult = DialogResult.OK;
            var ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
            ok.SetBounds(76, 116, 75, 26);
            cancel.SetBounds(157, 116, 75, 26);
            Controls.AddRange(new Control[] { list, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The chosen kind, -1 when cancelled.
        /// </summary>
        public static int Select()
        {
            using (var form = new SelectTableForm())
                return form.ShowDialog() == DialogResult.OK ? form.list.SelectedIndex : -1;
        }
    }
}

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
            list.DoubleClick += (s, e) => { if (list.SelectedItem != null) DialogResult = DialogResult.OK; };
            var ok = new Button { Text = LTF.OK };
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
            CancelButton = cancel;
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
            for (int i = 0; i < sets.Length; i++)
            {
                System.Drawing.Color a = sets[i][0], b = sets[i][1], c = sets[i][2];
                string n = "-" + (i + 1);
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

    /// <summary>
    /// A sheet of labels, in millimetres: the labels across, each label's size, the space between
    /// two labels and the page margins.
    /// </summary>
    internal class LabelSheet
    {
        public int Columns { get; set; } = 3;
        public double Width { get; set; } = 70;
        public double Height { get; set; } = 37;
        public double Space { get; set; }
        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    /// <summary>
    /// Asks for the label sheet to print a table's records on (the last one is offered again).
    /// </summary>
    internal static class LabelForm
    {
        private static LabelSheet last = new LabelSheet();

        /// <summary>The sheet, null when cancelled.</summary>
        public static LabelSheet SelectLabel(string table)
        {
            var sheet = new LabelSheet { Columns = last.Columns, Width = last.Width, Height = last.Height, Space = last.Space, Left = last.Left, Right = last.Right, Top = last.Top, Bottom = last.Bottom };
            using (var form = new Form())
            {
                var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = sheet, ToolbarVisible = false };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
                var cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                form.Controls.AddRange(new Control[] { grid, buttons });
                form.Text = LTF.Label + " " + table;
                form.ClientSize = new System.Drawing.Size(320, 300);
                form.StartPosition = FormStartPosition.CenterParent;
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK || sheet.Columns < 1)
                    return null;
            }
            last = sheet;
            return sheet;
        }
    }
}

namespace DORROTRA.Report2
{
    /// <summary>
    /// Chooses a report template among the files of a folder that match the pattern; template is
    /// the file name chosen (the current one is selected at first).
    /// </summary>
    internal class SelectReportForm : Form
    {
        private readonly ListBox list = new ListBox();

        public string template;

        public SelectReportForm(string path, string template, string pattern)
        {
            this.template = template;
            Text = System.IO.Path.GetFileName(path.TrimEnd('\\', '/'));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(300, 260);
            list.SetBounds(8, 8, 284, 210);
            foreach (string file in System.IO.Directory.GetFiles(path, pattern))
                list.Items.Add(System.IO.Path.GetFileName(file));
            list.SelectedItem = System.IO.Path.GetFileName(template ?? "");
            list.DoubleClick += (s, e) => { if (list.SelectedItem != null) DialogResult = DialogResult.OK; };
            var ok = new Button { Text = DALVEREX.DORROTRA.LTF.OK };
            var cancel = new Button { Text = DALVEREX.DORROTRA.LTF.Cancel, DialogResult = DialogResult.Cancel };
            ok.SetBounds(136, 226, 75, 26);
            cancel.SetBounds(217, 226, 75, 26);
            ok.Click += (s, e) => { if (list.SelectedItem != null) DialogResult = DialogResult.OK; };
            Controls.AddRange(new Control[] { list, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            FormClosed += (s, e) => { if (DialogResult == DialogResult.OK) this.template = (string)list.SelectedItem; };
        }
    }
}
