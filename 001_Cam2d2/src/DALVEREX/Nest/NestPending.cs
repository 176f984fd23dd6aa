using DALVEREX.DORROTRA.Report3;

namespace DALVEREX.Nest
{
    /// <summary>
    /// The nest texts by key; like Lex, each is empty (see PLAN.md, hidden strings).
    /// </summary>
    internal static class RG
    {
        public static string G(string key)
        {
            return "";
        }
    }

    /// <summary>
    /// The report data set's names the nest report fills (RunReport3.CreateDataset): the nest
    /// table and the sheets table, and their count, yield, area and tool-length columns.
    /// </summary>
    internal static class T
    {
        internal static class Id
        {
            public const string LINQ_NET_Query_Builder = DataStruct2.TableNest;
            public const string VseNestReportTemplate = DataStruct2.TableSheet;
            public const string Title_or_Caption = DataStruct2.TableParts;
            public const string TJEngineering1 = DataStruct2.YieldPercentage;
            public const string TJIconV2 = DataStruct2.PartForceYieldPercentage;
            public const string SubCaption = DataStruct2.ScrapTotArea;
            public const string Url = DataStruct2.NestArea;
            public const string text = DataStruct2.UsageScrap;
        }
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// The angles the strip nest turns its parts by.
    /// </summary>
    internal static class Constant
    {
        public const double PI = System.Math.PI;
        public const double PIby2 = System.Math.PI / 2;
        public const double TwoPI = System.Math.PI * 2;
    }

    /// <summary>
    /// How a nest result takes its colour: from its layer, its block, or the current colour
    /// (the logical colour numbers of DALVEREX.DORROTRA.LogicalColor).
    /// </summary>
    internal enum ColorMethod
    {
        byLayer = DALVEREX.DORROTRA.LogicalColor.ByLayer,
        byBlock = DALVEREX.DORROTRA.LogicalColor.ByBlock,
        byEntity = DALVEREX.DORROTRA.LogicalColor.Undefined
    }

    /// <summary>
    /// The licence features of the nest commands.
    /// </summary>
    internal enum DD_MODE
    {
        FIGURE_NEST
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// The 1D nest's texts by key; like Lex, each is empty (see PLAN.md, hidden strings).
    /// </summary>
    internal static class Resources
    {
        public static string Get(params long[] key)
        {
            return "";
        }
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// The single nest dialog's settings: the configuration it is kept in and its key; like Lex,
    /// texts without a key here are empty.
    /// </summary>
    internal static class MST
    {
        public static string f3032 { get { return ""; } }
        public static string f3033 { get { return ""; } }
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// How a part may be turned: only by its own rotations, or freely (every 10 degrees).
    /// </summary>
    internal static class RotationType
    {
        public const int Fixed = 0;
        public const int Free = 1;
    }
}

namespace DALVEREX.Nest
{
    using System.Windows.Forms;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// The automatic nest dialog: the parts to nest with their quantities, the distance between
    /// parts (the material's to start with) and the nest direction. Nest closes it with OK, Add
    /// parts with Retry (CommandAutoNest picks more and shows it again), Close with Cancel.
    /// </summary>
    public class NestForm : Form
    {
        public NestInfo nestdata = new NestInfo(1.0);

        readonly ListBox parts = new ListBox();
        readonly TextBox distance = new TextBox();
        readonly ComboBox direction = new ComboBox();

        public NestForm(Cam2d2.Material2 mat, Cam2d2.Machine2 mac)
        {
            nestdata.PartDistance = mat.PartDistance;
            Text = LTF._Nest;
            ClientSize = new System.Drawing.Size(360, 300);
            parts.SetBounds(10, 10, 340, 190);
            Controls.Add(parts);
            Controls.Add(new Label { Text = LTF.Distance, Left = 10, Top = 213, Width = 100 });
            distance.SetBounds(115, 210, 80, 20);
            Controls.Add(distance);
            direction.DropDownStyle = ComboBoxStyle.DropDownList;
            direction.Items.AddRange(new object[] { NestDirection.Horizontal, NestDirection.Vertical, NestDirection.Auto });
            direction.SetBounds(205, 210, 145, 20);
            Controls.Add(direction);
            Button nest = new Button { Text = LTF._Nest, Left = 10, Top = 265, Width = 100 };
            nest.Click += (s, e) =>
            {
                nestdata.PartDistance = Format.ParseReal(distance.Text, nestdata.PartDistance);
                nestdata.Direction = (NestDirection)direction.SelectedItem;
                if (nestdata.Parts.Count > 0)
                    DialogResult = DialogResult.OK;
            };
            Controls.Add(nest);
            Button add = new Button { Text = LTF.SelectParts, Left = 120, Top = 265, Width = 100, DialogResult = DialogResult.Retry };
            Controls.Add(add);
            Button close = new Button { Text = LTF.Close, Left = 250, Top = 265, Width = 100, DialogResult = DialogResult.Cancel };
            Controls.Add(close);
            CancelButton = close;
        }

        public void AddPart(Cam2d2.EntityPart prt)
        {
            if (prt == null)
                return;
            foreach (NestPartInfo pi in nestdata.Parts)
                if (pi.Prt.Part.Part == prt.Part.Part)
                    return;
            nestdata.AddPart(prt);
            UpdateList();
        }

        public void Init()
        {
            distance.Text = Format.DistToString(CoreAPI.CurrentDrawing, nestdata.PartDistance, true);
            direction.SelectedItem = nestdata.Direction;
            UpdateList();
        }

        /// <summary>
        /// One line a part: its name and the quantity still to nest.
        /// </summary>
        public void UpdateList()
        {
            parts.Items.Clear();
            foreach (NestPartInfo pi in nestdata.Parts)
                parts.Items.Add(pi.Prt.Part.Part.Name + "  " + pi.Quantity);
        }
    }
}

namespace DALVEREX.Nest
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Cam2d2;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// The free-shape automatic nest dialog (CommandAutoNestR11): the parts with the quantities
    /// still to nest, the sheets and the obstacles. Nest places copies of the parts on the sheets
    /// (NFPSNest, largest first, turned by quarter turns); the other buttons hide the form with
    /// Action 1 (more parts), 2 (more sheets), 3 (pick a nest area); Close ends with -1.
    /// </summary>
    public class NestR11Form : Form
    {
        class PartItem
        {
            public LinkListNode<Entity> node;
            public Region2d region;
            public int qty;
            public override string ToString()
            {
                return (node.Data as EntityPart).Part.Part.Name + "  " + qty;
            }
        }

        public int Action;
        readonly List<PartItem> parts = new List<PartItem>();
        readonly List<EntitySheet> sheets = new List<EntitySheet>();
        readonly List<Region2d> obstacles = new List<Region2d>();
        readonly ListBox partList = new ListBox();
        readonly ListBox sheetList = new ListBox();
        readonly NumericUpDown quantity = new NumericUpDown();
        readonly TextBox distance = new TextBox();
        double partdist;

        public NestR11Form()
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            partdist = mat != null ? mat.PartDistance : 0;
            Text = LTF.Auto;
            ClientSize = new System.Drawing.Size(420, 330);
            partList.SetBounds(10, 10, 250, 230);
            partList.SelectedIndexChanged += (s, e) =>
            {
                PartItem p = partList.SelectedItem as PartItem;
                if (p != null)
                    quantity.Value = Math.Min(quantity.Maximum, p.qty);
            };
            Controls.Add(partList);
            sheetList.SetBounds(270, 10, 140, 230);
            Controls.Add(sheetList);
            quantity.Maximum = 100000;
            quantity.SetBounds(10, 250, 80, 20);
            quantity.ValueChanged += (s, e) =>
            {
                PartItem p = partList.SelectedItem as PartItem;
                if (p != null && p.qty != (int)quantity.Value)
                {
                    p.qty = (int)quantity.Value;
                    partList.Items[partList.SelectedIndex] = p;
                }
            };
            Controls.Add(quantity);
            Controls.Add(new Label { Text = LTF.Distance, Left = 110, Top = 253, Width = 70 });
            distance.SetBounds(185, 250, 75, 20);
            Controls.Add(distance);
            Button nest = new Button { Text = LTF._Nest, Left = 10, Top = 290, Width = 75 };
            nest.Click += (s, e) => { partdist = Format.ParseReal(distance.Text, partdist); RunNest(); };
            Controls.Add(nest);
            AddButton(LTF.SelectParts, 90, 1);
            AddButton(LTF.SelectSheets, 170, 2);
            AddButton(LTF.PickNestArea, 250, 3);
            Button close = new Button { Text = LTF.Close, Left = 330, Top = 290, Width = 80, DialogResult = DialogResult.Cancel };
            close.Click += (s, e) => { Action = -1; Close(); };
            Controls.Add(close);
            CancelButton = close;
            FormClosing += (s, e) => Action = -1;
            Shown += (s, e) => distance.Text = Format.DistToString(CoreAPI.CurrentDrawing, partdist, true);
        }

        void AddButton(string text, int left, int action)
        {
            Button b = new Button { Text = text, Left = left, Top = 290, Width = 75 };
            b.Click += (s, e) => { Action = action; Hide(); };
            Controls.Add(b);
        }

        public void AddSheet(EntitySheet sheet)
        {
            if (sheet != null && !sheets.Contains(sheet))
                sheets.Add(sheet);
            UpdateSheetList();
        }

        public void AddObstacle(LinkListNode<Entity> node)
        {
            obstacles.Add(node.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy));
        }

        /// <summary>
        /// A part (once per part definition) with its ordered quantity less the ones already on
        /// sheets (counts by part guid).
        /// </summary>
        public void AddPart(Dictionary<Guid, int> counts, LinkListNode<Entity> node)
        {
            EntityPart ep = node.Data as EntityPart;
            if (ep == null || ep.Part.Part.VoidPart)
                return;
            foreach (PartItem p in parts)
                if ((p.node.Data as EntityPart).Part.Part == ep.Part.Part)
                    return;
            int qty = ep.Part.Part.Quantity;
            int done;
            if (counts.TryGetValue(ep.Part.Part.guid, out done))
                qty -= done;
            parts.Add(new PartItem { node = node, region = new Region2d(ep.CollisionGeometry(true, true, true, false)), qty = Math.Max(0, qty) });
            UpdatePartList();
        }

        public void UpdatePartList()
        {
            partList.Items.Clear();
            foreach (PartItem p in parts)
                partList.Items.Add(p);
        }

        public void UpdateSheetList()
        {
            sheetList.Items.Clear();
            foreach (EntitySheet s in sheets)
                sheetList.Items.Add(string.IsNullOrEmpty(s.Name) ? s.Extents.ToString() : s.Name);
        }

        /// <summary>
        /// Nests the quantities on the sheets and adds the placed copies to the drawing; the
        /// quantities left are what did not fit.
        /// </summary>
        void RunNest()
        {
            if (parts.Count == 0 || sheets.Count == 0)
                return;
            double size = 0;
            foreach (EntitySheet s in sheets)
                size = Math.Max(size, Math.Max(s.Geometry.Extents.Width, s.Geometry.Extents.Height));
            NFPSNest nest = new NFPSNest(new NestR11Settings(), new NestR11Optimizer(), partdist, Math.Max(0.5, size / 1000));
            List<Pair<double, bool>> rots = new List<Pair<double, bool>>();
            for (int i = 0; i < 4; i++)
                rots.Add(new Pair<double, bool>(i * Calc.halfpi, false));
            foreach (PartItem p in parts)
            {
                if (p.qty <= 0 || p.region.Count == 0)
                    continue;
                // each part grown by half the distance keeps the distance to the next
                Region2d reg = partdist > 0 ? p.region.Offset(partdist * 0.5) : p.region;
                NFPSPart np = new NFPSPart(reg, p.node, Math.Abs(reg.Area), rots, nest.SheetTransform, false, 0);
                nest.Add(new NFPSGroup(np), p.qty);
            }
            // the obstacles grown by the other half keep the whole distance to the parts
            List<Region2d> grown = obstacles.ConvertAll(o => partdist > 0 ? o.Offset(partdist * 0.5) : o);
            for (int i = 0; i < sheets.Count; i++)
            {
                // the sheet less its collar, so the parts grown by half the distance keep it
                double off = sheets[i].CollarWidth - partdist * 0.5;
                Region2d usable = off > 0 ? new Region2d(sheets[i].Geometry).Offset(-off) : new Region2d(sheets[i].Geometry);
                nest.AddSheet(sheets[i].Name ?? "", usable, new Region2d(sheets[i].Geometry), grown);
            }
            nest.Sort();
            nest.MutateSortArea();
            NFPSTotalResult res = nest.Nest();
            if (res == null)
                return;
            foreach (NFPSSheetResult sr in res.Res)
                foreach (NFPSVariant v in sr.Parts)
                {
                    NFPSPart np = v.part;
                    Pair<double, bool> rot = np.rots[v.idx];
                    Matrix2d m = np.mat;
                    if (rot.Second)
                        m = m * Matrix2d.CreateScaling(1, -1);
                    m = m * Matrix2d.CreateRotation(rot.First) * np.sheet * Matrix2d.CreateTranslation(v.pos.x, v.pos.y) * sr.SheetMatrix * nest.SheetTransformInverse;
                    Entity e = np.ent.Data.Copy();
                    e.Transform(m);
                    CoreAPI.CurrentDrawing.AddEntity(e);
                    foreach (PartItem p in parts)
                        if (p.node == np.ent)
                            p.qty--;
                }
            UpdatePartList();
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }
    }
}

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
        readonly List<List<double>> bars = new List<List<double>>();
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
                double len = Format.ParseReal(Convert.ToString(row.Cells[0].Value), 0);
                double qty = Format.ParseReal(Convert.ToString(row.Cells[1].Value), 1);
                for (int i = 0; i < (int)qty; i++)
                    if (len > 0)
                        todo.Add(len);
            }
            todo.Sort((a, b) => b.CompareTo(a));
            barlength = (double)stock.Value;
            double cut = (double)kerf.Value;
            bars.Clear();
            List<double> used = new List<double>();
            List<double> toolong = new List<double>();
            foreach (double len in todo)
            {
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
                    used.Add(-cut);
                }
                bars[b].Add(len);
                used[b] += cut + len;
            }
            result.Items.Clear();
            for (int b = 0; b < bars.Count; b++)
                result.Items.Add((b + 1) + ": " + string.Join(" + ", bars[b].ConvertAll(l => Format.RealToString(l, 2))) + "  (" + Format.RealToString(barlength - used[b], 2) + ")");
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
            if (bars.Count == 0)
                return;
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
                    x += len + cut;
                }
            }
        }
    }
}
