using System;
using System.ComponentModel;
using System.Globalization;
using DALVEREX.DORROTRA;

namespace NestCNSMelbelia
{
    /// <summary>
    /// Shows a sheet value in the property grid with two decimals; typed text is read back through
    /// Format.ParseReal.
    /// </summary>
    class CostConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double && destinationType == typeof(string))
                return Format.RealToString((double)value, 2);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s != null)
                return Format.ParseReal(s);
            return base.ConvertFrom(context, culture, value);
        }
    }
}

namespace NestCNSMelbelia
{
    /// <summary>
    /// Shows a distance in the sheet property grid. The property has already turned it into the
    /// drawing's unit, so only the drawing's linear precision is applied; typed text is read back
    /// through Format.ParseReal.
    /// </summary>
    class DistConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double && destinationType == typeof(string))
                return Format.RealToString((double)value, CoreAPI.CurrentDrawing.Variables.LinearPrecision);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s != null)
                return Format.ParseReal(s);
            return base.ConvertFrom(context, culture, value);
        }
    }
}

namespace NestCNSMelbelia
{
    using System.Collections.Generic;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// One engine solution: its figures for the result list and one SolutionSheet per physical
    /// sheet, which AddToDrawing places in the drawing.
    /// </summary>
    class Solution
    {
        public string Name;
        public CNS.Solution CNSSolution;
        public string Ratio, LastWidth, LastHeight;
        public int Layouts, Sheets, Parts, Fillers, totparts;
        public List<SolutionSheet> SheetSolutions = new List<SolutionSheet>();

        public Solution(string name, CNS.Solution solution)
        {
            Name = name;
            CNSSolution = solution;
        }

        public void AddSheetSolution(SolutionSheet s)
        {
            SheetSolutions.Add(s);
        }

        /// <summary>
        /// Puts each solution sheet in the drawing: the first use of a sheet nests on the sheet
        /// itself, every further use on a copy of it set gap to the right of the last one. The parts
        /// are copies of their part entities moved by their matrices (and the copy's offset).
        /// Each sheet adds to es a list of the sheet node followed by its part nodes. redraw and
        /// softRedraw refresh the view afterwards (the LISP caller passes neither).
        /// </summary>
        public void AddToDrawing(double gap, bool redraw, bool softRedraw, List<List<object>> es)
        {
            Dictionary<SheetProperties, int> used = new Dictionary<SheetProperties, int>();
            Dictionary<SheetProperties, double> right = new Dictionary<SheetProperties, double>();
            foreach (SolutionSheet ss in SheetSolutions)
            {
                SheetProperties sp = ss.Sheets[0];
                int k;
                used.TryGetValue(sp, out k);
                used[sp] = k + 1;
                if (!right.ContainsKey(sp)) right[sp] = sp.bborig.Right;
                Vector2d pos;
                LinkListNode<Entity> sheetnode;
                if (k < sp.Copies.Count)
                {
                    pos = sp.Positions[k];
                    sheetnode = sp.Copies[k];
                }
                else
                {
                    pos = new Vector2d(right[sp] + gap - sp.bborig.Left, 0);
                    right[sp] += gap + sp.bborig.Width;
                    Entity sc = sp.n.Data.Copy();
                    sc.Transform(Matrix2d.CreateTranslation(pos.x, pos.y));
                    sheetnode = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, sc);
                    sp.Positions.Add(pos);
                    sp.Copies.Add(sheetnode);
                }
                List<object> added = new List<object> { sheetnode };
                for (int i = 0; i < ss.Parts.Count; i++)
                {
                    // A flipped part becomes a mirrored part definition (TransformConvert), as the
                    // part keeps no mirroring in its matrix.
                    List<Entity> placed = new List<Entity>();
                    ss.Parts[i].partnode.Data.TransformConvert(ss.PartMatrix[i] * Matrix2d.CreateTranslation(pos.x, pos.y), placed);
                    foreach (Entity e in placed)
                        added.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e));
                }
                es.Add(added);
            }
            if (redraw) CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            else if (softRedraw) CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }
    }
}

namespace NestCNSMelbelia
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// The nesting dialog: it lists the parts and sheets to nest and holds the engine order. A
    /// button sets Response and hides the form, which hands control back to CommandMelbelia.Apply;
    /// Close (Cancel) ends the command.
    /// </summary>
    class Form1 : Form
    {
        public string Response = LTF.EmptyString;
        public bool performnest;
        public CNS.Order order;
        public Dictionary<CNS.Part, PartProperties> dictparts = new Dictionary<CNS.Part, PartProperties>();
        public Dictionary<CNS.Sheet, SheetProperties> dictsheets = new Dictionary<CNS.Sheet, SheetProperties>();
        public NestSettings Settings = new NestSettings();

        List<PartProperties> Parts = new List<PartProperties>();
        List<SheetProperties> Sheets = new List<SheetProperties>();
        ListBox partlist = new ListBox();
        ListBox sheetlist = new ListBox();

        public Form1(List<LinkListNode<Entity>> parts, List<LinkListNode<Entity>> sheets, List<LinkListNode<Entity>> obstacles, bool renest, bool curmat, bool start)
        {
            ClientSize = new System.Drawing.Size(460, 330);
            partlist.SetBounds(10, 10, 215, 270);
            sheetlist.SetBounds(235, 10, 215, 270);
            Controls.Add(partlist);
            Controls.Add(sheetlist);
            int x = 10;
            AddButton(LTF.AddPartButton, ref x);
            AddButton(LTF.AttachNestParts, ref x);
            AddButton(LTF.AddSheetsButton, ref x);
            AddButton(LTF.SelectSheetsOnDrawing, ref x);
            AddButton(LTF.PerformNest, ref x);
            Button close = new Button { Text = LTF.Close, DialogResult = DialogResult.Cancel, Left = x, Top = 290, Width = 70 };
            close.Click += (s, e) => Close();
            Controls.Add(close);

            order = CNS.NewLaunchingOrder();
            // A renest's parts are the copies on its sheet: each is one part to nest again.
            foreach (LinkListNode<Entity> n in parts)
                AddPart(n, false, renest);
            List<Pair<Region2d, bool>> os = new List<Pair<Region2d, bool>>();
            foreach (LinkListNode<Entity> ob in obstacles)
            {
                Region2d r = ob.Data.ToRegion();
                r.Normalize();
                if (ob.Data is Cam2d2.EntityPart)
                    r = new Region2d((ob.Data as Cam2d2.EntityPart).CollisionGeometry(true, true, true, false));
                os.Add(new Pair<Region2d, bool>(r, ob.Data is Cam2d2.EntityPart));
            }
            SortSheets(sheets);
            foreach (LinkListNode<Entity> n in sheets)
                AddSheet(n, os, false);
            CalcPartdDict();
            SortPartList();
            SortSheetList();
            // With start set the nest runs as soon as the dialog is shown.
            performnest = start;
            VisibleChanged += (s, e) =>
            {
                if (Visible && performnest)
                {
                    performnest = false;
                    BeginInvoke((Action)(() => Respond(LTF.PerformNest)));
                }
            };
        }

        void AddButton(string text, ref int x)
        {
            Button b = new Button { Text = text, Left = x, Top = 290, Width = 70 };
            b.Click += (s, e) => Respond(text);
            Controls.Add(b);
            x += 75;
        }

        void Respond(string r)
        {
            if (r == LTF.PerformNest)
            {
                CalcPartdDict();
                RegisterSheets();
            }
            Response = r;
            Hide();
        }

        /// <summary>
        /// Sheets in the list that are not in the order yet are added to it.
        /// </summary>
        void RegisterSheets()
        {
            double dist = PartDistance();
            foreach (SheetProperties sp in Sheets)
            {
                if (dictsheets.ContainsValue(sp)) continue;
                dictsheets[sp.AddSheetToOrder(order, 0, 0, dist * 0.5, (Settings.NestDirection == ObjectiveEnum.Automatic) && !Settings.Torch.Use)] = sp;
            }
        }

        /// <summary>
        /// The distance between parts: the material's, or the settings' own.
        /// </summary>
        double PartDistance()
        {
            if (!Settings.PartDistanceByMaterial)
                return Settings.PartDistance;
            Cam2d2.Material2 mat; Cam2d2.Machine2 mac; Cam2d2.CamAPI.GetMatMacOrDefault(out mat, out mac);
            return mat.PartDistance;
        }

        /// <summary>
        /// Adds a part once, and a part definition once (its quantity is for all its copies),
        /// save a renest's copies (one), each nested again; a part already listed is skipped.
        /// update refreshes the list.
        /// </summary>
        public void AddPart(LinkListNode<Entity> n, bool update, bool one = false)
        {
            Cam2d2.PartDef pdef = new Cam2d2.PartDef();
            if (n.Data is Cam2d2.EntityPart)
                pdef = (n.Data as Cam2d2.EntityPart).Part.Part;
            foreach (PartProperties p in Parts)
                if (p.partnode == n || !one && p.pdef == pdef) return;
            System.Drawing.Color pcolor = ColorUtil.DORROTRAIntToColor(117);
            if (pdef.PartColor.HasValue && CoreAPI.SystemVariables.ColoredParts)
                pcolor = pdef.PartColor.Value;
            // Of the ordered quantity only what is not on a sheet yet is nested.
            int onsheets;
            Cam2d2.CamAPI.CountPartsOnSheets().TryGetValue(pdef.guid, out onsheets);
            Parts.Add(one ? new PartProperties(n, 1, pcolor) : new PartProperties(n, pcolor, onsheets));
            if (update) SortPartList();
        }

        /// <summary>
        /// Attaches an object to the part selected in the list, so it moves with the part.
        /// </summary>
        public void AttachToPart(LinkListNode<Entity> n)
        {
            PartProperties p = partlist.SelectedItem as PartProperties;
            if (p != null && !p.AttachedObjects.Contains(n))
                p.AttachedObjects.Add(n);
        }

        public SheetProperties AddSheet(LinkListNode<Entity> n, List<Pair<Region2d, bool>> obst, bool update)
        {
            SheetProperties sp = new SheetProperties(n, obst);
            Sheets.Add(sp);
            if (update) SortSheetList();
            return sp;
        }

        /// <summary>
        /// The sheets the dialog nests on become the given ones, largest first.
        /// </summary>
        public void SortSheets(List<LinkListNode<Entity>> sheets)
        {
            sheets.Sort((a, b) => (b.Data as Cam2d2.EntitySheet).Geometry.Area.CompareTo((a.Data as Cam2d2.EntitySheet).Geometry.Area));
            Sheets.Clear();
            dictsheets.Clear();
        }

        public void SortSheetList()
        {
            sheetlist.Items.Clear();
            foreach (SheetProperties sp in Sheets) sheetlist.Items.Add(sp);
        }

        /// <summary>
        /// Lists the parts with the largest first.
        /// </summary>
        public void SortPartList()
        {
            Parts.Sort((a, b) => b.geometry.Area.CompareTo(a.geometry.Area));
            partlist.Items.Clear();
            foreach (PartProperties p in Parts) partlist.Items.Add(p);
        }

        /// <summary>
        /// Parts still to be nested go into a fresh order with the part distance as its interpart
        /// gap (the engine cannot take parts out of one); dictparts maps the engine parts back,
        /// the sheets are registered again.
        /// </summary>
        public void CalcPartdDict()
        {
            CNS.DeleteLaunchingOrder(order);
            order = CNS.NewLaunchingOrder();
            CNS.SetInterpartGap(order, PartDistance());
            dictsheets.Clear();
            dictparts.Clear();
            foreach (PartProperties p in Parts)
            {
                if (p.Quantity <= 0) continue;
                p.AddPartToOrder(order, false, Settings.Mirror);
                dictparts[p.cnspart] = p;
            }
        }

        /// <summary>
        /// Takes the parts that the solution placed off the quantities still to nest, and the
        /// sheets it used off the sheets' quantities.
        /// </summary>
        public void ModifyQuantity(Solution s)
        {
            foreach (SolutionSheet ss in s.SheetSolutions)
            {
                foreach (SheetProperties sp in ss.Sheets)
                    if (sp.Quantity > 0) sp.Quantity--;
                foreach (PartProperties p in ss.Parts)
                {
                    if (p.Quantity > 0) p.Quantity--;
                    p.QuantityOnSheets++;
                }
            }
            SortPartList();
            SortSheetList();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            CNS.DeleteLaunchingOrder(order);
            base.OnFormClosed(e);
        }
    }
}

namespace NestCNSMelbelia
{
    /// <summary>
    /// The module's texts by key; like Lex, each is empty (see PLAN.md, hidden strings).
    /// </summary>
    internal static class T
    {
        public static string H304(string key)
        {
            return "";
        }
    }

    /// <summary>
    /// The unique ids the nesting commands register under.
    /// </summary>
    internal static class GuidGenerator
    {
        public const string CNSNest = "NestCNSMelbelia.CNSNest";
        public const string CNS_NestPart = "NestCNSMelbelia.CNS_NestPart";
    }

    /// <summary>
    /// The colour-parts command: its name (a text without a key here: empty) and unique id.
    /// </summary>
    internal static class DORROTRACommandInfo
    {
        public static string CmdAutoColorParts { get { return ""; } }
        public const string CmdIdAutoColorParts = "NestCNSMelbelia.AutoColorParts";
    }

    /// <summary>
    /// A property shown in the property grid under another name; all else is the wrapped one's.
    /// </summary>
    internal class DisplayNamePropertyDescriptor : PropertyDescriptor
    {
        readonly PropertyDescriptor inner;
        readonly string displayname;

        public DisplayNamePropertyDescriptor(PropertyDescriptor inner, string displayname) : base(inner)
        {
            this.inner = inner;
            this.displayname = displayname;
        }

        public override string DisplayName { get { return string.IsNullOrEmpty(displayname) ? inner.DisplayName : displayname; } }
        public override Type ComponentType { get { return inner.ComponentType; } }
        public override bool IsReadOnly { get { return inner.IsReadOnly; } }
        public override Type PropertyType { get { return inner.PropertyType; } }
        public override bool CanResetValue(object component) { return inner.CanResetValue(component); }
        public override object GetValue(object component) { return inner.GetValue(component); }
        public override void ResetValue(object component) { inner.ResetValue(component); }
        public override void SetValue(object component, object value) { inner.SetValue(component, value); }
        public override bool ShouldSerializeValue(object component) { return inner.ShouldSerializeValue(component); }
    }
}

namespace NestTELDARAMelbelia
{
    /// <summary>
    /// Where the sheet storage keeps its sheets: a drawing in a folder of the shared folder.
    /// </summary>
    internal static class SOptions
    {
        public const string CodeSheets = "SheetStorage";
        public const string Sheets = CodeSheets + "/Sheets.dig";
    }
}

namespace NestCNSMelbelia
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using DALVEREX.DORROTRA;
    using Turtle;

    /// <summary>
    /// The nest result: the engine computes the order for the settings' run time when the form is
    /// shown; the view shows the sheets and the placed parts (Highlight) while the form is open.
    /// Accept puts the solution in the drawing (FinalSolution says what it placed); Cancel puts
    /// nothing.
    /// </summary>
    class ResultForm : Form
    {
        public Form1 nstfrm;
        public Solution FinalSolution;

        readonly CNS.Order order;
        readonly Dictionary<CNS.Part, PartProperties> dictparts;
        readonly Dictionary<CNS.Sheet, SheetProperties> dictsheets;
        readonly NestSettings settings;
        readonly bool debug;
        readonly Label info = new Label();
        readonly Button accept = new Button();

        public ResultForm(CNS.Order order, Dictionary<CNS.Part, PartProperties> dictparts, Dictionary<CNS.Sheet, SheetProperties> dictsheets, NestSettings settings, bool debug)
        {
            this.order = order;
            this.dictparts = dictparts;
            this.dictsheets = dictsheets;
            this.settings = settings;
            this.debug = debug;
            FinalSolution = new Solution(LTF.EmptyString, default(CNS.Solution));

            ClientSize = new System.Drawing.Size(300, 150);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Text = LTF.CNSNest;
            info.SetBounds(10, 10, 280, 95);
            Controls.Add(info);
            accept.Text = LTF.OK;
            accept.SetBounds(130, 115, 75, 25);
            accept.Enabled = false;
            accept.Click += (s, e) => Accept();
            Controls.Add(accept);
            Button cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
            cancel.SetBounds(215, 115, 75, 25);
            cancel.Click += (s, e) => Close();
            Controls.Add(cancel);
            Shown += (s, e) => BeginInvoke((Action)Compute);
        }

        void Compute()
        {
            Cursor = Cursors.WaitCursor;
            CNS.UnLockLaunchingOrder(order, CoreAPI.GetNestCode());
            if (debug)
                CNS.GenerateLaunchingOrderProblem(order, CoreAPI.PathData + @"\order.txt");
            CNS.Computation comp = CNS.LaunchLocalComputation(order, settings.Runtime);
            CNS.WaitComputationTermination(comp);
            int totparts = 0;
            foreach (PartProperties p in dictparts.Values)
                totparts += p.Quantity;
            Solution s = LISPMelbelia.RegisterSolution(CNS.GetSolution(comp), dictsheets, dictparts, totparts);
            Cursor = Cursors.Default;
            if (s == null)
            {
                info.Text = LTF.No_Candidate;
                return;
            }
            FinalSolution = s;
            info.Text = s.Parts + " / " + s.totparts + "\n" + s.Sheets + " (" + s.Layouts + ")\n" + s.Ratio + "\n" + s.LastWidth + " x " + s.LastHeight;
            accept.Enabled = true;
            CoreAPI.Redraw();
        }

        void Accept()
        {
            FinalSolution.AddToDrawing(10, true, false, new List<List<object>>());
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Draws the solution's sheets and placed parts over the view.
        /// </summary>
        public void Highlight(Painter p)
        {
            foreach (SolutionSheet ss in FinalSolution.SheetSolutions)
            {
                p.Color = ColorUtil.White;
                foreach (GFXPath path in ss.SheetPaths)
                    p.DrawPathT(path);
                p.Color = ColorUtil.Yellow;
                foreach (GFXPath path in ss.PartPaths)
                    p.DrawPathT(path);
            }
        }
    }
}

namespace NestCNSMelbelia
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// What common cut means, opened from the nest settings' Common cut entry (CommonCutEditor):
    /// two parts placed edge to edge, the edge they share cut once (drawn thick).
    /// </summary>
    public class CommonCutForm : Form
    {
        readonly Panel picture = new Panel();

        public CommonCutForm()
        {
            Text = "Common cut";
            ClientSize = new Size(320, 220);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            picture.SetBounds(10, 10, 300, 160);
            picture.BackColor = Color.White;
            picture.Paint += Picture_Paint;
            Controls.Add(picture);
            Button ok = new Button { Text = "OK", Left = 220, Top = 182, Width = 90, DialogResult = DialogResult.OK };
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
        }

        void Picture_Paint(object sender, PaintEventArgs e)
        {
            using (Pen part = new Pen(Color.Gray, 1))
            using (Pen cut = new Pen(Color.Red, 3))
            {
                e.Graphics.DrawRectangle(part, 40, 30, 110, 100);
                e.Graphics.DrawRectangle(part, 150, 30, 110, 100);
                e.Graphics.DrawLine(cut, 150, 30, 150, 130);
            }
        }
    }
}
