namespace Beldevan
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// The rectangle nest dialog: the parts to nest (count and area) and the sheets to nest them
    /// on, one row each: name, width, height, thickness and whether it is a low-e sheet. OK gives
    /// the sheets as boxes from the origin, one after the other along x.
    /// </summary>
    internal class NestForm : Form
    {
        public List<Extents2d> Sheets = new List<Extents2d>();
        public List<double> thickness = new List<double>();
        public List<string> sheetnames = new List<string>();
        public List<bool> lowes = new List<bool>();

        readonly DataGridView grid = new DataGridView();

        public NestForm(List<SwRect> rects)
        {
            double area = 0;
            foreach (SwRect r in rects)
                area += r.area;
            ClientSize = new System.Drawing.Size(520, 300);
            Controls.Add(new Label { Text = rects.Count + " / " + Format.AreaToString(CoreAPI.CurrentDrawing, area, true, true), Left = 10, Top = 10, Width = 500 });
            grid.SetBounds(10, 35, 500, 220);
            grid.Columns.Add("Name", LTF.Name);
            grid.Columns.Add("Width", LTF.Width);
            grid.Columns.Add("Height", LTF.Height);
            grid.Columns.Add("Thickness", LTF.Thickness);
            grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "LowE", HeaderText = "Low-E" });
            Controls.Add(grid);
            Button ok = new Button { Text = LTF.OK, Left = 350, Top = 265, Width = 75 };
            ok.Click += (s, e) => { if (ReadSheets()) DialogResult = DialogResult.OK; };
            Controls.Add(ok);
            Button cancel = new Button { Text = LTF.Cancel, Left = 435, Top = 265, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.Add(cancel);
            CancelButton = cancel;
        }

        /// <summary>
        /// The rows with a width and height; false (nothing read) when there is none.
        /// </summary>
        bool ReadSheets()
        {
            Sheets.Clear(); thickness.Clear(); sheetnames.Clear(); lowes.Clear();
            double x = 0;
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.IsNewRow) continue;
                double w = Format.ParseReal(row.Cells[1].Value as string ?? "", 0);
                double h = Format.ParseReal(row.Cells[2].Value as string ?? "", 0);
                if (w <= 0 || h <= 0) continue;
                Sheets.Add(new Extents2d(x, 0, x + w, h));
                x += w + 100;
                thickness.Add(Format.ParseReal(row.Cells[3].Value as string ?? "", 0));
                sheetnames.Add(row.Cells[0].Value as string ?? "");
                lowes.Add(row.Cells[4].Value is bool && (bool)row.Cells[4].Value);
            }
            return Sheets.Count > 0;
        }
    }
}
