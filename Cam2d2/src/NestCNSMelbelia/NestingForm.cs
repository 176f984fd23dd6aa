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
    class NestingForm : Form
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

        public NestingForm(List<LinkListNode<Entity>> parts, List<LinkListNode<Entity>> sheets, List<LinkListNode<Entity>> obstacles, bool renest, bool curmat, bool start)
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
                    BeginInvoke(() => Respond(LTF.PerformNest));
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
