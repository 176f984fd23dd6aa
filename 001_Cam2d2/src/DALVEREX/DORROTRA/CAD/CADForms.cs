// The dialogs and the copy/paste part that the CAD entities and commands call and nobody
// declares (written from their callers); kept apart from CAD.2.cs, which holds only plain holders.
namespace DALVEREX.DORROTRA.CAD
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using DALVEREX.Genamo;

    /// <summary>
    /// The small dialogs of the CAD entities and commands: fields in rows, OK and Cancel below.
    /// </summary>
    public class CadInputForm : Form
    {
        readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };

        public CadInputForm(string caption)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Button ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(table);
            Controls.Add(buttons);
        }

        public T AddRow<T>(string label, T control) where T : Control
        {
            control.Width = 200;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// The number in a text box, typed with a point or the culture's decimal separator.
        /// </summary>
        public static bool ReadDouble(TextBox tb, out double value)
        {
            return double.TryParse(tb.Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        public static string WriteDouble(double value)
        {
            return value.ToString("0.######", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A circle's size, typed as radius or diameter (the other follows).
    /// </summary>
    public static class RadiusDiameterInputForm
    {
        public static bool Apply(ref double radius)
        {
            using (CadInputForm f = new CadInputForm(LTF.Radius))
            {
                TextBox r = f.AddRow(LTF.Radius, new TextBox { Text = CadInputForm.WriteDouble(radius) });
                TextBox d = f.AddRow(LTF.Diameter, new TextBox { Text = CadInputForm.WriteDouble(radius * 2) });
                double v;
                r.TextChanged += delegate { if (r.Focused && CadInputForm.ReadDouble(r, out v)) d.Text = CadInputForm.WriteDouble(v * 2); };
                d.TextChanged += delegate { if (d.Focused && CadInputForm.ReadDouble(d, out v)) r.Text = CadInputForm.WriteDouble(v / 2); };
                if (f.ShowDialog(Program.MainForm) != DialogResult.OK || !CadInputForm.ReadDouble(r, out v) || v <= 0)
                    return false;
                radius = v;
                return true;
            }
        }
    }

    /// <summary>
    /// A dimension's text.
    /// </summary>
    public static class DimTextForm
    {
        public static bool Apply(ref string text)
        {
            using (CadInputForm f = new CadInputForm(LTF.Text))
            {
                TextBox t = f.AddRow(LTF.Text, new TextBox { Text = text });
                if (f.ShowDialog(Program.MainForm) != DialogResult.OK)
                    return false;
                text = t.Text;
                return true;
            }
        }
    }

    /// <summary>
    /// The text and height of the selected texts, changed together (undoable).
    /// </summary>
    public class EditTextForm : CadInputForm
    {
        readonly TextBox text = new TextBox { Multiline = true, Height = 80, AcceptsReturn = true };
        readonly TextBox height = new TextBox();

        public EditTextForm() : base(LTF.Text)
        {
            AddRow(LTF.Text, text);
            AddRow(LTF.Height, height);
        }

        public void ShowEditText(List<LinkListNode<Entity>> texts)
        {
            if (texts.Count == 0)
                return;
            EntityText first = (EntityText)texts[0].Data;
            text.Text = first.Text.Replace("\n", Environment.NewLine);
            height.Text = CadInputForm.WriteDouble(first.Height);
            if (ShowDialog(Program.MainForm) != DialogResult.OK)
                return;
            double h;
            bool newheight = CadInputForm.ReadDouble(height, out h) && h > 0;
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            foreach (LinkListNode<Entity> e in texts)
            {
                EntityText et = (EntityText)e.Data.Copy();
                et.Text = text.Text.Replace("\r\n", "\n");
                if (newheight)
                    et.Height = h;
                CoreAPI.ReplaceEntity(drw, e, et);
            }
            CoreAPI.Redraw();
        }
    }

    /// <summary>
    /// The import options: place the files side by side (with the spacing between them) or
    /// insert each by hand, and whether each gets its name as a text.
    /// </summary>
    public static class CommandImportForm
    {
        public static bool Apply(ref bool sideBySide, ref bool doText, ref double allSpacing)
        {
            using (CadInputForm f = new CadInputForm(LTF.Import))
            {
                CheckBox side = f.AddRow("", new CheckBox { Text = LTF.Automatic, Checked = sideBySide });
                CheckBox txt = f.AddRow("", new CheckBox { Text = LTF.Text, Checked = doText });
                TextBox spacing = f.AddRow(LTF.Distance, new TextBox { Text = CadInputForm.WriteDouble(allSpacing) });
                double v;
                if (f.ShowDialog(Program.MainForm) != DialogResult.OK)
                    return false;
                sideBySide = side.Checked;
                doText = txt.Checked;
                if (CadInputForm.ReadDouble(spacing, out v))
                    allSpacing = v;
                return true;
            }
        }
    }

    /// <summary>
    /// The nodes of a polyline (x, y, bulge) in a grid; an edited cell changes the polyline at
    /// once (undoable), the edge of the selected row is highlighted in the view.
    /// </summary>
    public class PolylineEditorForm : Form
    {
        LinkListNode<Entity> node;
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
        readonly CheckBox closed = new CheckBox { Dock = DockStyle.Bottom };
        bool filling;

        public PolylineEditorForm(LinkListNode<Entity> pl)
        {
            node = pl;
            Text = LTF.Polyline;
            Size = new Size(320, 360);
            StartPosition = FormStartPosition.Manual;
            grid.Columns.Add("x", "X");
            grid.Columns.Add("y", "Y");
            grid.Columns.Add("b", LTF.Bulge);
            closed.Text = LTF.Close;
            Controls.Add(grid);
            Controls.Add(closed);
            Fill();
            grid.CellValueChanged += delegate { if (!filling) Apply(); };
            closed.CheckedChanged += delegate { if (!filling) Apply(); };
            grid.SelectionChanged += delegate { CoreAPI.UpdateGFX(UpdateGFXMode.Overlay); };
        }

        Poly2d Poly { get { return ((EntityPoly)node.Data).Poly; } }

        void Fill()
        {
            filling = true;
            grid.Rows.Clear();
            foreach (PolyPoint2d p in Poly.Points)
                grid.Rows.Add(CadInputForm.WriteDouble(p.x), CadInputForm.WriteDouble(p.y), CadInputForm.WriteDouble(p.Bulge));
            closed.Checked = Poly.Closed;
            filling = false;
        }

        void Apply()
        {
            Poly2d p = new Poly2d();
            foreach (DataGridViewRow row in grid.Rows)
            {
                double x, y, b;
                if (!Read(row.Cells[0], out x) || !Read(row.Cells[1], out y) || !Read(row.Cells[2], out b))
                    return;
                p.Add(x, y, b);
            }
            p.Closed = closed.Checked;
            EntityPoly ep = (EntityPoly)node.Data.Copy();
            ep.Poly.Points.Clear();
            ep.Poly.Points.AddRange(p.Points);
            ep.Poly.Closed = p.Closed;
            ep.Uncache();
            node = CoreAPI.ReplaceEntity(CoreAPI.GetDrawingOrExcept(), node, ep);
            CoreAPI.Redraw();
        }

        static bool Read(DataGridViewCell c, out double v)
        {
            return double.TryParse(Convert.ToString(c.Value).Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v);
        }

        /// <summary>
        /// Draws the edge that starts at the selected node.
        /// </summary>
        public void HighlightEdge(Turtle.Painter p)
        {
            if (grid.CurrentRow == null)
                return;
            int i = grid.CurrentRow.Index;
            Poly2d poly = Poly;
            if (i >= poly.EdgeCount)
                return;
            Arc2d a = poly.Arc(i);
            p.Color = CoreAPI.DefaultJigRGB;
            p.DrawArcT(a.X1, a.Y1, a.X2, a.Y2, a.Bulge);
        }
    }
}

namespace DALVEREX.DORROTRA.CAD
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using DALVEREX.Genamo;

    /// <summary>
    /// The CAD part of copy and paste (ModuleBoot hooks it to the host's copy and paste events):
    /// a copy also carries the texts as plain text and, when asked, a picture of the entities.
    /// A paste places the program's own copy (the drawing file CommandCopy wrote, named under
    /// its format) at a picked point; else a picture or plain text from elsewhere becomes an
    /// image or a text entity.
    /// </summary>
    public static class CutCopyPaste
    {
        const int BitmapSize = 800;

        public static void Copy(Drawing drw, List<LinkListNode<Entity>> ents, DataObject dobj, bool copybitmap)
        {
            List<Entity> list = new List<Entity>();
            Extents2d ext = new Extents2d();
            StringBuilder text = new StringBuilder();
            foreach (LinkListNode<Entity> e in ents)
            {
                list.Add(e.Data);
                ext.Append(e.Data.Extents);
                EntityText et = e.Data as EntityText;
                if (et != null)
                    text.AppendLine(et.Text);
            }
            if (text.Length > 0)
                dobj.SetText(text.ToString());
            if (copybitmap && list.Count > 0 && ext.Width + ext.Height > 0)
            {
                double f = BitmapSize / System.Math.Max(ext.Width, ext.Height);
                int w = System.Math.Max(1, (int)(ext.Width * f)), h = System.Math.Max(1, (int)(ext.Height * f));
                Bitmap bmp = new ImageDumper2().CreateImage(drw, list, w, h, ext, 10, Color.White, true);
                if (bmp != null)
                    dobj.SetImage(bmp);
            }
        }

        public static bool Paste(IDataObject dobj)
        {
            foreach (string format in dobj.GetFormats())
            {
                string fn = format.StartsWith(ad.ajm.xgk()) ? dobj.GetData(format) as string : null;
                if (fn == null || !System.IO.File.Exists(fn))
                    continue;
                CoreAPI.Echo(LTF.SpecifyPoint + " <Return> = 0,0, <Backspace> = Exit : ");
                CoreAPI.InsertFile(fn, System.IO.Path.GetFileNameWithoutExtension(fn), null, true, true);
                CoreAPI.EchoLine("");
                return true;
            }
            Image img = dobj.GetDataPresent(DataFormats.Bitmap) ? dobj.GetData(DataFormats.Bitmap) as Image : null;
            string text = img == null && dobj.GetDataPresent(DataFormats.UnicodeText) ? dobj.GetData(DataFormats.UnicodeText) as string : null;
            if (img == null && string.IsNullOrEmpty(text))
                return false;
            Point2d p;
            if (CoreAPI.GetPoint(out p, null, LTF.SpecifyPoint) != InputResult.OK)
                return true;
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            if (img != null)
                CoreAPI.AddEntity(drw, new EntityImage(img, p.x, p.y, 0, 1, 1));
            else
                CoreAPI.AddEntity(drw, new EntityText(CadAPI.Variables.CurrentFontText, text.Replace("\r\n", "\n"), p, 0, CadAPI.Variables.TextHeight));
            CoreAPI.Redraw();
            return true;
        }
    }
}
