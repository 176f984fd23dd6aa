/*
 * Collects parts, sheets and obstacles through AddPart, AddSheet and AddObstacle, runs a
 * free-shape nest on them and adds the placed copies to the current drawing. The caller reads
 * Action after the form returns: 1, 2 or 3 mean the form only hid itself, keeping its lists for a
 * later Show, while -1 means it closed. Each part's remaining count lives in its PartItem and
 * drops by one per placed copy, so another Nest places only what is still missing.
 */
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
        /// <summary>
        /// One part definition in the list: the drawing node of the entity to copy, its collision
        /// region and how many copies are still to place; ToString gives the text shown.
        /// </summary>
        class PartItem
        {
            public LinkListNode<Entity> node;
            public Region2d region;
            public int qty;
            public override string ToString()
            {
                // node.Data is taken as an EntityPart here; AddPart stores only nodes that are
                // one.
                return (node.Data as EntityPart).Part.Part.Name + "  " + qty;
            }
        }

        /// <summary>
        /// Set to 1, 2 or 3 by the hiding buttons, and to -1 whenever the form closes, by any path.
        /// </summary>
        public int Action;
        readonly List<PartItem> parts = new List<PartItem>();
        readonly List<EntitySheet> sheets = new List<EntitySheet>();
        readonly List<Region2d> obstacles = new List<Region2d>();
        readonly ListBox partList = new ListBox();
        readonly ListBox sheetList = new ListBox();
        readonly NumericUpDown quantity = new NumericUpDown();
        readonly TextBox distance = new TextBox();
        /// <summary>
        /// The gap kept between nested parts, to obstacles and to the sheet collar; it starts from
        /// the material's part distance, or 0 without a material, and each Nest rereads the text
        /// box with the current value passed as the fallback.
        /// </summary>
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
                // The check stops a needless update when the selection handler sets the value from
                // the item itself; assigning the item back into the list makes it show the new
                // count.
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
            // Every close, including the title bar, leaves Action at -1.
            FormClosing += (s, e) => Action = -1;
            Shown += (s, e) => distance.Text = Format.DistToString(CoreAPI.CurrentDrawing, partdist, true);
        }

        void AddButton(string text, int left, int action)
        {
            Button b = new Button { Text = text, Left = left, Top = 290, Width = 75 };
            // Hide rather than Close keeps the form and its lists alive for the next Show.
            b.Click += (s, e) => { Action = action; Hide(); };
            Controls.Add(b);
        }

        public void AddSheet(EntitySheet sheet)
        {
            // A null or already listed sheet is not added again, but the list is refreshed anyway.
            if (sheet != null && !sheets.Contains(sheet))
                sheets.Add(sheet);
            UpdateSheetList();
        }

        public void AddObstacle(LinkListNode<Entity> node)
        {
            // The obstacle is turned into a region once here, flattened to the system accuracy.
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
            // Only the first node of each part definition is kept; later copies of the same part
            // are ignored.
            foreach (PartItem p in parts)
                if ((p.node.Data as EntityPart).Part.Part == ep.Part.Part)
                    return;
            // Example: 10 ordered with 4 already on sheets gives 6; more on sheets than ordered is
            // clamped to 0 below.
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
            // The last argument grows with the largest sheet side: a 3000 by 1500 sheet gives 3,
            // and it is never less than 0.5.
            NFPSNest nest = new NFPSNest(new NestR11Settings(), new NestR11Optimizer(), partdist, Math.Max(0.5, size / 1000));
            List<Pair<double, bool>> rots = new List<Pair<double, bool>>();
            // Four rotations, a quarter turn apart, none of them mirrored.
            for (int i = 0; i < 4; i++)
                rots.Add(new Pair<double, bool>(i * Calc.halfpi, false));
            foreach (PartItem p in parts)
            {
                // Parts with nothing left to place or with an empty region are skipped.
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
                // Example: collar 10 and distance 4 shrink the sheet by 8; when the distance is at
                // least twice the collar, the whole sheet is used.
                Region2d usable = off > 0 ? new Region2d(sheets[i].Geometry).Offset(-off) : new Region2d(sheets[i].Geometry);
                // The full sheet geometry goes along with the usable one, and every sheet gets the
                // same grown obstacles.
                nest.AddSheet(sheets[i].Name ?? "", usable, new Region2d(sheets[i].Geometry), grown);
            }
            nest.Sort();
            nest.MutateSortArea();
            NFPSTotalResult res = nest.Nest();
            // Without a result, the drawing and the counts stay unchanged.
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
                    // The placement is the product, in this order, of the part's matrix, the
                    // optional mirror, the chosen rotation, the part's sheet matrix, the offset
                    // found by the nest, the sheet matrix and the inverse of the nest's sheet
                    // transform; changing the order would misplace the copies.
                    m = m * Matrix2d.CreateRotation(rot.First) * np.sheet * Matrix2d.CreateTranslation(v.pos.x, v.pos.y) * sr.SheetMatrix * nest.SheetTransformInverse;
                    // A copy of the node's entity is placed, so the original part stays where it
                    // is.
                    Entity e = np.ent.Data.Copy();
                    e.Transform(m);
                    CoreAPI.CurrentDrawing.AddEntity(e);
                    // Each placed copy lowers its part's remaining count by one.
                    foreach (PartItem p in parts)
                        if (p.node == np.ent)
                            p.qty--;
                }
            UpdatePartList();
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }
    }
}
