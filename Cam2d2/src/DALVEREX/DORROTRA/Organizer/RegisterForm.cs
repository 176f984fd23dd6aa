/*
 * Registers drawn parts as rows in the ordered-parts table of a shared SQLite file, then hands
 * each part to the machine's register script. The dialog shows one row per part with its id, name,
 * quantity and produced count. On OK it can first link unregistered parts to existing rows by
 * name, then gives the whole run one register id. It then inserts new rows or updates linked ones,
 * writes each part's geometry and runs the script once per part. RegisterParts does the same
 * without the dialog, and it inserts every part as a new row. The shared state is parts, the list
 * rows built from it in the same order, and produced, keyed by part guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.DB;
using DORROTRA.ILISP;

namespace DALVEREX.DORROTRA.Organizer
{
    /// <summary>
    /// Dialog that registers the drawn parts as orders in the shared DORROTRA.db, records produced
    /// counts, can link parts to existing orders by name, saves each part's geometry and runs the
    /// machine's register script once per part.
    /// </summary>
    public class RegisterForm : Form
    {
        /// <summary>
        /// Kept by reference and index-aligned with the list rows built in RegisterForm_Shown,
        /// because the OK loop and AutoReplaceAll read parts[i] for row i.
        /// </summary>
        public List<LinkListNode<Entity>> parts = new List<LinkListNode<Entity>>();
        /// <summary>
        /// Register id shared by every row written in one OK run; set in OkBtn_Click_1 before
        /// SavePart reads it.
        /// </summary>
        public  int regid;
        /// <summary>
        /// Produced counts keyed by part guid; stays empty unless the dialog is opened in produce
        /// mode, so every count reads as 0.
        /// </summary>
        Dictionary<System.Guid, int> produced = new Dictionary<Guid, int>();
        /// <summary>
        /// Parts whose DBID was set by linking in this dialog, so that Cancel can put them back to
        /// -1.
        /// </summary>
        Set<PartDef> ReplacedParts = new Set<PartDef>();
        /// <summary>
        /// Filled by GetMatMacOrDefault in OkBtn_Click_1; SavePart reads its thickness, density,
        /// name and quality.
        /// </summary>
        Material2 mat;
        Machine2 mac;
        List<EntityCutOrder> orders = new List<EntityCutOrder>();
        List<EntitySheet> sheets = new List<EntitySheet>();

        /// <summary>
        /// Copied from checkBox2 when OK is pressed, for the caller to read after the dialog
        /// closes.
        /// </summary>
        public bool StartOrganizer = false;

        /// <summary>
        /// Without producemode the given counts are ignored and the empty dictionary is kept, so no
        /// produced quantity is recorded.
        /// </summary>
        public RegisterForm(List<LinkListNode<Entity>> prts, bool producemode, Dictionary<Guid, int> ProdCount, List<EntityCutOrder> orders, List<EntitySheet> sheets)
        {
            parts = prts;
            InitializeComponent();
            Translator.TranslateForm(this, true);
            if (producemode)
                produced = ProdCount;
            this.orders = orders;
            this.sheets = sheets;
        }

        #region Överlagrade händelsehanterare
        /// <summary>
        /// Setting DialogResult on a modal form closes it with that result.
        /// </summary>
        private void OkBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void RegisterForm_Shown(object sender, EventArgs e)
        {
            // Loads the last checkbox states; the second argument to Bool is the default used when
            // no value is stored. The FormClosing handler writes back the same keys.
            using (UserConfig config = new UserConfig(@"Taldavik2.RegForm", false, false))
            {
                checkBox1.Checked = config.Bool("SaveThumbnails", true);
                checkBox2.Checked = config.Bool("StartOrg", true);
                AutoReplace.Checked = config.Bool("AutoReplace", false);
                UpdateQty.Checked = config.Bool("UpdateQty", false);
                RemoveReleased.Checked = config.Bool("RemoveReleased", true);
            }

            groupBox1.Visible = true;
            // Shrinks the client area so the form ends at the bottom of the button panel.
            ClientSize = new System.Drawing.Size(ClientSize.Width, panel1.Bottom);

            foreach (LinkListNode<Entity> node in parts)
            {
                EntityPart ep = node.Data as EntityPart;
                int id = ep.Part.Part.DBID;
                List<string> tmp = new List<string>();
                // A negative DBID marks a part with no database row yet, shown as the "new" text
                // instead of a number.
                if (id >= 0)
                    tmp.Add(id.ToString());
                else
                    tmp.Add(LTF.New);
                tmp.Add(ep.Part.Part.Name);
                tmp.Add(ep.Part.Part.Quantity.ToString());

                int p = 0;
                // A part with no entry in produced shows 0; for example, guid G mapped to 3 shows
                // 3.
                if (produced.ContainsKey(ep.Part.Part.guid))
                    p = produced[ep.Part.Part.guid];
                tmp.Add(p.ToString());

                // The part is stored in the row's Tag so that the selection and replace handlers
                // can read it back from the row.
                listView1.Items.Add(new ListViewItem(tmp.ToArray())).Tag = ep;
            }

            // Selecting the first row raises SelectedIndexChanged, which draws its preview.
            if (listView1.Items.Count > 0)
                listView1.Items[0].Selected = true;
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The picture is cleared and the replace button disabled first, so nothing stays from
            // the previous row when the selection becomes empty.
            pictureBox1.Image = null;
            ReplaceBtn.Enabled = false;
            if (listView1.SelectedItems.Count > 0)
            {
                EntityPart ep = listView1.SelectedItems[0].Tag as EntityPart;
                // Linking by hand is offered only for parts that are not registered yet (DBID <
                // 0).
                ReplaceBtn.Enabled = ep.Part.Part.DBID < 0;
                ToolConfig tc = ep.Tools;
                // The tool config is swapped for a one-tool copy only while the image is drawn,
                // then restored at the end of the block.
                ep.Tools = ToolConfig.CreateFromTools(1, ep.Tools.Distance, ep.Tools.Dir);
                ImageDumper2 id = new ImageDumper2();
                List<Entity> l = new List<Entity>();
                l.Add(ep);
                // Draws only this part, sized to the picture box, using the system gradient-top
                // colour as the background argument.
                pictureBox1.Image = id.CreateImage(l, pictureBox1.Width, pictureBox1.Height, 0, ColorUtil.RGBToColor(CoreAPI.SystemVariables.RGBGradientTop), true, true);
                pictureBox1.Refresh();
                ep.Tools = tc;
            }
        }

        private void OkBtn_Click_1(object sender, EventArgs e)
        {
            // Holds list row indices to skip entirely; AutoReplaceAll adds a row when its chooser
            // was declined.
            List<int> ignr = new List<int>();
            if (AutoReplace.Checked)
            {
                // Linking runs before any database writes, so linked parts already carry their
                // existing DBID when SavePart sees them.
                ignr = AutoReplaceAll();
            }
            
            StartOrganizer = checkBox2.Checked;
            OkBtn.Enabled = false;
            CancelBtn.Enabled = false;
            // Fills the mat and mac fields that SavePart uses for every row in this run.
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            var dbfile = DBSQLite3.Create(CoreAPI.PathShared + @"\DORROTRA.db");
            // The register id is one past the highest kept: 1 in an empty table. If the max query
            // yields no row, a RegNumber row is written to SQLiteTable_TaldavikInfo instead.
            regid = 1;
            List<Row> data = dbfile.Select(@"Select Max(RegisterID) as RegisterID FROM SQLiteTable_TaldavikOrderedParts");
            if (data.Count > 0)
                regid = data[0].AsInt("RegisterID") + 1;
            else
            {
                Row r = new Row();
                r["Key"] = "RegNumber";
                r["RegisterID"] = 1;
                dbfile.Insert("SQLiteTable_TaldavikInfo", r);
            }
            // Makes sure the ordered-parts table exists in this file with the listed columns.
            dbfile.SQL("CREATE TABLE IF NOT EXISTS SQLiteTable_TaldavikOrderedParts (OrderedID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,PartID Integer, ProdID integer, OrderedBy Varchar(30), Cust Varchar(30), DeliveryDate Varchar(10), OrderedDate Varchar(10), RegisterID Integer, Width Varchar(10), Height Varchar(10), Area Varchar(10), Weight float, Length Varchar(10), Vertcount Integer,Material Varchar(20), Quality Varchar(30), Thickness Varchar(20), Machine Varchar(20), MachType Integer)");

            // The bar ends full even when rows are skipped, because Value is set to i + 1 for
            // every row.
            progressBar1.Maximum = listView1.Items.Count;

            List<EntityPart> lall = new List<EntityPart>();
            List<int> oldids = new List<int>();
            List<int> prodcnts = new List<int>();
            List<LinkListNode<Entity>> nodes = new List<LinkListNode<Entity>>();

            // Runs over the list rows but reads parts[i], so both must be the same length and
            // order. lall, oldids, prodcnts and nodes are appended together and stay index-aligned
            // for LispScript.
            for (int i = 0; i < listView1.Items.Count; ++i)
            {
                progressBar1.Value = i + 1;
                if (!ignr.Contains(i))
                {
                    EntityPart ep = parts[i].Data as EntityPart;
                    int p = 0;
                    // Same lookup as in the list: 0 when the guid has no produced entry.
                    if (produced.ContainsKey(ep.Part.Part.guid))
                        p = produced[ep.Part.Part.guid];
                    prodcnts.Add(p);
                    // Taken before SavePart, because SavePart can replace the DBID with a new row
                    // id or with -1.
                    oldids.Add(ep.Part.Part.DBID);
                    SavePart(parts[i], p, dbfile, checkBox1.Checked, RemoveReleased.Checked);
                    if (UpdateQty.Checked)
                        ep.Part.Part.Quantity -= p;
                    lall.Add(ep);
                    nodes.Add(parts[i]);
                }
            }
            // Redraws the drawing after the parts' DBIDs and quantities have changed.
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            LispScript(lall, oldids, orders, sheets, prodcnts, nodes);
        }

        /// <summary>
        /// Reads the current machine's register script file and does nothing if it is missing.
        /// Otherwise one Lisp engine runs the whole script text once per part, after its variables
        /// are overwritten with that part's values. parts, oldids, prodcnt and partnodes are read
        /// at the same index i, so each must have at least parts.Count items.
        /// </summary>
        public static void LispScript(List<EntityPart> parts, List<int> oldids, List<EntityCutOrder> orders, List<EntitySheet> sheets, List<int> prodcnt, List<LinkListNode<Entity>> partnodes)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            var ordernames = new List<object>();
            foreach (var order in orders)
                ordernames.Add(order.NCFile.Replace('\\', '/'));

            var shnames = new List<object>();
            foreach (var sh in sheets)
                shnames.Add(sh.Name);

            string fn = mac.OrganizerRegisterFile;
            if (File.Exists(fn))
            {
                string txt = File.ReadAllText(fn);
                CoreLisp engine = new CoreLisp();
                for (int i = 0; i < parts.Count; ++i)
                {
                    EntityPart p = parts[i];
                    List<object> datelist = new List<object>();
                    datelist.Add(p.Part.Part.Date.Year);
                    datelist.Add(p.Part.Part.Date.Month);
                    datelist.Add(p.Part.Part.Date.Day);
                    engine["nodeptr"] = partnodes[i];
                    engine["partname"] = p.Part.Part.Name;
                    engine["qty"] = p.Part.Part.Quantity;
                    engine["customer"] = p.Part.Part.Customer;
                    // The part date goes in as a three-item list of year, month and day.
                    engine["date"] = LispEngine.ArrayToList(datelist);
                    engine["dbid"] = p.Part.Part.DBID;
                    engine["oldid"] = oldids[i];
                    engine["material"] = m.Name;
                    engine["quality"] = m.SelectedQuality.Name;
                    engine["thickness"] = m.Thickness;
                    engine["machine"] = mac.Name;
                    engine["machtype"] = mac.Type;
                    engine["area"] = p.Part.Part.Original.Area;
                    // Same weight formula as the database rows; for example, area 1,000,000,
                    // thickness 10 and density 7850 give 1e6 × 10 × 7850 × 1e-9 = 78.5.
                    engine["weight"] = p.Part.Part.Original.Area * m.Thickness * m.Density * 1e-9;
                    engine["length"] = p.Part.Part.Original.Length;
                    engine["width"] = p.Part.Part.Original.Extents.Width;
                    engine["height"] = p.Part.Part.Original.Extents.Height;
                    engine["cuttime"] = CalcCutTime(p.Part.Part);
                    engine["prodcnt"] = prodcnt[i];
                    engine["outputfiles"] = LispEngine.ArrayToList(ordernames);
                    engine["sheetnames"] = LispEngine.ArrayToList(shnames);
                    // The second argument labels this run of the script text.
                    engine.DoString(txt, "OrganizerRegister");
                }
            }
        }

        /// <summary>
        /// Sums edge length divided by feed over every edge of the recalculated path of each
        /// polygon, then multiplies by 60. For example, a 600-long edge at feed 1200 adds 0.5,
        /// which gives 30. Edges with a feed of zero or less add nothing.
        /// </summary>
        private static double CalcCutTime(PartDef partDef)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            double t = 0;
            var ssp = mac.SpeedMode;
            // Machine-set speeds are switched to CNC mode only for this calculation; the saved
            // mode is put back at the end.
            if (ssp == SpeedMode.ByMachine)
                mac.SpeedMode = SpeedMode.ByCNC;
            foreach (PartPoly poly in partDef.Geometry)
            {
                List<DALVEREX.Genamo.Vector3d> pict2 = null;
                // Recomputes each polygon as a left-side cut with the current material and
                // machine, so the edges carry feed values.
                PartPoly ppnew = Abrasive2.Calculate(poly, Side.Left, false, m, mac, BevelMode.None, false, true, Quality.None, ref pict2, false);
                for (int i = 0; i < ppnew.EdgeCount; ++i)
                {
                    double len = ppnew.Arc(i).Length;
                    double feed = ppnew[i].Feed;
                    if (feed > 0)
                        t += len / feed;
                }
            }
            mac.SpeedMode = ssp;
            return t * 60;
        }

        /// <summary>
        /// Registers every given part as a new row without the dialog: Prod is 0, InProd equals
        /// Qty, and Released comes from the flag. It returns the id from each insert in input
        /// order, whatever its value. Only parts with a non-negative id get their geometry saved
        /// and are passed to the script, with empty order and sheet lists, an old id of -1 and a
        /// produced count of 0.
        /// </summary>
        public static List<int> RegisterParts(List<LinkListNode<Entity>> parts, bool released)
        {
            Material2 m;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out m, out mac);
            var dbfile = DBSQLite3.Create(CoreAPI.PathShared + @"\DORROTRA.db");
            // Same register id rule as OkBtn_Click_1: one past the highest RegisterID in the
            // table.
            int regid = 1;
            List<Row> data = dbfile.Select(@"Select Max(RegisterID) as RegisterID FROM SQLiteTable_TaldavikOrderedParts");
            if (data.Count > 0)
                regid = data[0].AsInt("RegisterID") + 1;
            else
            {
                Row r = new Row();
                r["Key"] = "RegNumber";
                r["RegisterID"] = 1;
                dbfile.Insert("SQLiteTable_TaldavikInfo", r);
            }
            dbfile.SQL("CREATE TABLE IF NOT EXISTS SQLiteTable_TaldavikOrderedParts (OrderedID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,PartID Integer, ProdID integer, OrderedBy Varchar(30), Cust Varchar(30), DeliveryDate Varchar(10), OrderedDate Varchar(10), RegisterID Integer, Width Varchar(10), Height Varchar(10), Area Varchar(10), Weight float, Length Varchar(10), Vertcount Integer,Material Varchar(20), Quality Varchar(30), Thickness Varchar(20), Machine Varchar(20), MachType Integer)");

            List<int> ires = new List<int>();

            List<EntityPart> lall = new List<EntityPart>();
            List<LinkListNode<Entity>> nodes = new List<LinkListNode<Entity>>();
            List<int> oldids = new List<int>();
            List<int> prodcnts = new List<int>();

            foreach (LinkListNode<Entity> node in parts)
            {
                oldids.Add(-1);
                prodcnts.Add(0);
                EntityPart ep = node.Data as EntityPart;
                // Trimmed in place, so the drawing keeps the trimmed customer name as well.
                ep.Part.Part.Customer = ep.Part.Part.Customer.Trim();
                bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
                // Thickness uses the Metric test while the sizes below use the USInch test, so a
                // drawing in any other unit system gets its thickness in inches and its sizes in
                // millimetres.
                string mattxt = Format.DistToString(CoreAPI.CurrentDrawing, m.Thickness, metric ? 2 : 3, true, false, metric ? UnitType.Millimeter : UnitType.Inch);

                bool usinch = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch;
                
                double weight = ep.Part.Part.Original.Area * m.Thickness * m.Density * 1e-9;
                double usweight = UnitConverter.Convert(weight, UnitType.KiloGram, UnitType.USPound);
                
                Row insRow = new Row();
                insRow["Qty"] = ep.Part.Part.Quantity;
                insRow["Prod"] = 0;
                insRow["InProd"] = ep.Part.Part.Quantity;
                insRow["Released"] = released ? 1 : 0;
                insRow["Partname"] = ep.Part.Part.Name;
                insRow["Cust"] = ep.Part.Part.Customer;
                insRow["Scheddate"] = OrganizerForm.ToBorlandDate(ep.Part.Part.Date);
                insRow["Regdate"] = OrganizerForm.ToBorlandDate(DateTime.Now);
                insRow["RegisterID"] = regid;
                insRow["Width"] = Format.DistToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Extents.Width, usinch ? 3 : 2, true, false, usinch ? UnitType.Inch : UnitType.Millimeter);
                insRow["Height"] = Format.DistToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Extents.Height, usinch ? 3 : 2, true, false, usinch ? UnitType.Inch : UnitType.Millimeter);
                insRow["Area"] = Format.AreaToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Area, 3, true, false, usinch ? UnitType.SquareFoot : UnitType.Meter);
                // Stored rounded to 2 decimals, converted to US pounds only in the USInch system.
                insRow["Weight"] = Math.Round(usinch ? usweight : weight, 2);
                insRow["Length"] = Format.DistToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Length, usinch ? 4 : 3, true, false, usinch ? UnitType.Inch : UnitType.Millimeter);
                insRow["NumIcons"] = ep.Part.Part.Original.Count;
                insRow["MaterialName"] = m.Name;
                insRow["QualityName"] = m.SelectedQuality.Name;
                insRow["Thickness"] = mattxt;
                insRow["MachineName"] = mac.Name;
                insRow["MachineType"] = (int)mac.Type;
                // The part takes the id returned by Insert, and later registrations and the
                // geometry file name depend on it.
                ep.Part.Part.DBID = dbfile.Insert("SQLiteTable_TaldavikOrderedParts", insRow);
                ires.Add(ep.Part.Part.DBID);

                if (ep.Part.Part.DBID >= 0)
                {
                    // Geometry goes either to the SQL store through OrganizerForm or to a .cmp
                    // file in the shared folder named after the DBID.
                    if (CoreAPI.SystemVariables.OrganizerUseMySQL)
                    {
                        OrganizerForm.SetSQLPart(ep.Part.Part.DBID, ep);
                    }
                    else
                    {
                        List<LinkListNode<Entity>> l = new List<LinkListNode<Entity>>();
                        l.Add(node);
                        CoreAPI.WriteBlock(CoreAPI.PathShared + @"\" + ep.Part.Part.DBID.ToString() + @".cmp", l, true, ep.Extents.BottomLeft, true);
                    }
                    lall.Add(ep);
                    nodes.Add(node);
                }
            }
            var ores = new List<EntityCutOrder>();
            var shs = new List<EntitySheet>();
            LispScript(lall, oldids, ores, shs, prodcnts, nodes);
            return ires;
        }

        /// <summary>
        /// Inserts a new row for an unregistered part, or updates the linked row, then saves the
        /// part's geometry under its DBID. The mat, mac and regid fields must be set first. The
        /// releasedforproduction flag only applies to new rows; remrel only applies to linked ones.
        /// </summary>
        private void SavePart(LinkListNode<Entity> ent, int produced, DBSQLite3 db, bool releasedforproduction = true, bool remrel = true)
        {
            EntityPart ep = ent.Data as EntityPart;
            ep.Part.Part.Customer = ep.Part.Part.Customer.Trim();
            if (ep.Part.Part.DBID >= 0)
            {
                // A linked DBID is checked against the ProdID column; if no row has it, the part
                // falls back to being inserted as new.
                List<Row> ps = db.Select(@"Select * from SQLiteTable_TaldavikOrderedParts Where ProdID = " + ep.Part.Part.DBID.ToString());
                if (ps.Count <= 0)
                    ep.Part.Part.DBID = -1;
            }
            
            Row insRow;
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            string mattxt = Format.DistToString(CoreAPI.CurrentDrawing, mat.Thickness, metric ? 2 : 3, true, false, metric ? UnitType.Millimeter : UnitType.Inch);

            bool usinch = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch;
            
            double weight = ep.Part.Part.Original.Area * mat.Thickness * mat.Density * 1e-9;
            double usweight = UnitConverter.Convert(weight, UnitType.KiloGram, UnitType.USPound);
            
            if (ep.Part.Part.DBID < 0)
            {
                insRow = new Row();
                insRow["Qty"] = ep.Part.Part.Quantity;
                insRow["Prod"] = produced;
                // InProd is what is still to make; for example, Qty 10 with 3 produced gives 7.
                insRow["InProd"] = ep.Part.Part.Quantity - produced;
                insRow["Released"] = releasedforproduction ? 1 : 0;
                insRow["Partname"] = ep.Part.Part.Name;
                insRow["Cust"] = ep.Part.Part.Customer;
                insRow["Scheddate"] = OrganizerForm.ToBorlandDate(ep.Part.Part.Date);
                insRow["Regdate"] = OrganizerForm.ToBorlandDate(DateTime.Now);
                insRow["RegisterID"] = regid;
                insRow["Width"] = Format.DistToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Extents.Width, usinch ? 3 : 2, true, false, usinch ? UnitType.Inch : UnitType.Millimeter);
                insRow["Height"] = Format.DistToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Extents.Height, usinch ? 3 : 2, true, false, usinch ? UnitType.Inch : UnitType.Millimeter);
                insRow["Area"] = Format.AreaToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Area, 3, true, false, usinch ? UnitType.SquareFoot : UnitType.Meter);
                insRow["Weight"] = Math.Round(usinch ? usweight : weight, 2);
                insRow["Length"] = Format.DistToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Length, usinch ? 4 : 3, true, false, usinch ? UnitType.Inch : UnitType.Millimeter);
                insRow["NumIcons"] = ep.Part.Part.Original.Count;
                insRow["MaterialName"] = mat.Name;
                insRow["QualityName"] = mat.SelectedQuality.Name;
                insRow["Thickness"] = mattxt;
                insRow["MachineName"] = mac.Name;
                insRow["MachineType"] = (int)mac.Type;
                ep.Part.Part.DBID = db.Insert("SQLiteTable_TaldavikOrderedParts", insRow);
            }
            else
            {
                // Produced pieces are added to the existing count, so 4 on a row holding 6 gives
                // 10, and the row is marked released. Zero leaves both untouched.
                if (produced > 0)
                {
                    db.SQL("Update SQLiteTable_TaldavikOrderedParts set " +
                    "Prod = Prod + " + produced.ToString() +
                    " Where OrderedID = " + ep.Part.Part.DBID.ToString());
                    db.SQL("Update SQLiteTable_TaldavikOrderedParts set Released = 1 Where OrderedID = " + ep.Part.Part.DBID.ToString());
                }
                if (remrel)
                    db.SQL("Update SQLiteTable_TaldavikOrderedParts set RegisterID = 0, Released = 0 Where ProdID = " + ep.Part.Part.DBID.ToString());
                // Only descriptive columns and the register id are overwritten here; Qty, Prod,
                // InProd and Released keep their stored values.
                insRow = new Row();
                insRow["Partname"] = ep.Part.Part.Name;
                insRow["Cust"] = ep.Part.Part.Customer;
                insRow["Scheddate"] = OrganizerForm.ToBorlandDate(ep.Part.Part.Date);
                insRow["Regdate"] = OrganizerForm.ToBorlandDate(DateTime.Now);
                insRow["RegisterID"] = regid;
                insRow["Width"] = Format.DistToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Extents.Width, usinch ? 3 : 2, true, false, usinch ? UnitType.Inch : UnitType.Millimeter);
                insRow["Height"] = Format.DistToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Extents.Height, usinch ? 3 : 2, true, false, usinch ? UnitType.Inch : UnitType.Millimeter);
                insRow["Area"] = Format.AreaToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Area, 3, true, false, usinch ? UnitType.SquareFoot : UnitType.Meter);
                insRow["Weight"] = Math.Round(usinch ? usweight : weight, 2);
                insRow["Length"] = Format.DistToString(CoreAPI.CurrentDrawing, ep.Part.Part.Original.Length, usinch ? 4 : 3, true, false, usinch ? UnitType.Inch : UnitType.Millimeter);
                insRow["NumIcons"] = ep.Part.Part.Original.Count;
                insRow["MaterialName"] = mat.Name;
                insRow["QualityName"] = mat.SelectedQuality.Name;
                insRow["Thickness"] = mattxt;
                insRow["MachineName"] = mac.Name;
                insRow["MachineType"] = (int)mac.Type;
                db.Update("SQLiteTable_TaldavikOrderedParts", "OrderedID = " + ep.Part.Part.DBID.ToString(), insRow);
            }
            // A part whose insert returned a negative id gets no geometry saved.
            if (ep.Part.Part.DBID < 0)
                return;
            ToolConfig tc = ep.Tools;
            // Geometry is saved with a one-tool copy of the tool config; the original is put back
            // at the end.
            ep.Tools = ToolConfig.CreateFromTools(1, ep.Tools.Distance, ep.Tools.Dir);
            if (CoreAPI.SystemVariables.OrganizerUseMySQL)
            {
                OrganizerForm.SetSQLPart(ep.Part.Part.DBID, ep);
            }
            else
            {
                List<LinkListNode<Entity>> l = new List<LinkListNode<Entity>>();
                l.Add(ent);
                CoreAPI.WriteBlock(CoreAPI.PathShared + @"\" + ep.Part.Part.DBID.ToString() + @".cmp", l, true, ep.Extents.BottomLeft, true);
            }
            ep.Tools = tc;
        }

        private void RegisterForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Writes the same keys that RegisterForm_Shown reads, so the next dialog starts with
            // these choices.
            using (UserConfig config = new UserConfig(@"Taldavik2.RegForm", false, false))
            {
                config["SaveThumbnails"] = checkBox1.Checked;
                config["StartOrg"] = checkBox2.Checked;
                config["AutoReplace"] = AutoReplace.Checked;
                config["UpdateQty"] = UpdateQty.Checked;
                config["RemoveReleased"] = RemoveReleased.Checked;
            }
        }

        /// <summary>
        /// Doubles every double quote, because the name is placed inside a double-quoted SQL
        /// literal; for example, a"b becomes a""b. Null is returned unchanged.
        /// </summary>
        private static string QuoteSql(string s)
        {
            return s == null ? s : s.Replace("\"", "\"\"");
        }

        private void ReplaceBtn_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count <= 0)
                return;
            EntityPart ep = listView1.SelectedItems[0].Tag as EntityPart;

            var db = DBSQLite3.Create(CoreAPI.PathShared + @"\DORROTRA.db");
            // Candidates are rows with the same part name and a nonzero ProdID. The chooser gets
            // each row's ProdID as the id.
            List<Row> res = db.Select(@"Select * from SQLiteTable_TaldavikOrderedParts Where PartName = """ + QuoteSql(ep.Part.Part.Name) + @""" AND ProdID != 0");
            if (res.Count <= 0)
            {
                MessageBox.Show(LTF.No_Candidate);
                return;
            }
            List<int> ids = new List<int>();
            List<string> names = new List<string>();
            foreach (Row row in res)
            {
                // Every candidate has the same part name because of the query filter, so the
                // chooser tells them apart by id.
                names.Add(row.AsString("PartName"));
                ids.Add(row.AsInt("ProdID"));
            }
            // A negative result means nothing was chosen, and the part stays unregistered.
            int id = RegisterReplaceForm.RegisterReplacePart(ids, names);
            if (id >= 0)
            {
                ep.Part.Part.DBID = id;
                listView1.SelectedItems[0].SubItems[0].Text = id.ToString();
                // Recorded so that Cancel can undo the link.
                ReplacedParts.Add(ep.Part.Part);
            }
        }

        /// <summary>
        /// Asks for a link for each unregistered part that has name matches. Rows with no
        /// candidates are left to be inserted as new. Rows whose chooser was declined are returned,
        /// so the OK loop skips them and writes neither a row nor a script call. Row i is read from
        /// parts[i], so parts must match the list order.
        /// </summary>
        private List<int> AutoReplaceAll()
        {
            List<int> ignr = new List<int>();
            var db = DBSQLite3.Create(CoreAPI.PathShared + @"\DORROTRA.db");
            for (int i = 0; i < listView1.Items.Count; ++i)
            {
                EntityPart ep = parts[i].Data as EntityPart;
                if (ep.Part.Part.DBID < 0)
                {
                    List<Row> res = db.Select(@"Select * from SQLiteTable_TaldavikOrderedParts Where PartName = """ + QuoteSql(ep.Part.Part.Name) + @""" AND ProdID != 0");
                    if (res.Count <= 0)
                    {
                        continue;
                    }
                    List<int> ids = new List<int>();
                    List<string> names = new List<string>();
                    foreach (Row row in res)
                    {
                        names.Add(row.AsString("PartName"));
                        ids.Add(row.AsInt("ProdID"));
                    }
                    int id = RegisterReplaceForm.RegisterReplacePart(ids, names);
                    if (id >= 0)
                    {
                        ep.Part.Part.DBID = id;
                        listView1.Items[i].SubItems[0].Text = id.ToString();
                        ReplacedParts.Add(ep.Part.Part);
                    }
                    else
                    {
                        ignr.Add(i);
                    }
                }
            }
            return ignr;
        }

        private void CancelBtn_Click_1(object sender, EventArgs e)
        {
            // Puts each linked part back to -1, unregistered, since no row was written for it.
            foreach (PartDef pd in ReplacedParts)
                pd.DBID = -1;
        }

        /// <summary>
        /// Runs only when a row is selected, but matches every unregistered row without asking. It
        /// takes the ProdID of the first candidate row.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count <= 0)
                return;
            var db = DBSQLite3.Create(CoreAPI.PathShared + @"\DORROTRA.db");
            for (int i = 0; i < listView1.Items.Count; ++i)
            {
                EntityPart ep = listView1.Items[i].Tag as EntityPart;
                if (ep.Part.Part.DBID < 0)
                {
                    List<Row> res = db.Select(@"Select * from SQLiteTable_TaldavikOrderedParts Where PartName = """ + QuoteSql(ep.Part.Part.Name) + @""" AND ProdID != 0");
                    if (res.Count <= 0)
                    {
                        continue;
                    }
                    // Takes the first row the query returns; a negative ProdID leaves the part
                    // unlinked.
                    var id = res[0].AsInt("ProdID");
                    if (id >= 0)
                    {
                        ep.Part.Part.DBID = id;
                        listView1.Items[i].SubItems[0].Text = id.ToString();
                        ReplacedParts.Add(ep.Part.Part);
                    }
                }
            }
        }

        #endregion

        #region Windows Form Designer-genererad kod

        /// <summary>
        /// Rensa alla använda resurser.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer components only on an explicit dispose, not during
            // finalization.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RegisterForm));
            this.panel1 = new Panel();
            this.RemoveReleased = new CheckBox();
            this.UpdateQty = new CheckBox();
            this.AutoReplace = new CheckBox();
            this.checkBox2 = new CheckBox();
            this.checkBox1 = new CheckBox();
            this.CancelBtn = new Button();
            this.OkBtn = new Button();
            this.groupBox1 = new GroupBox();
            this.button1 = new Button();
            this.ReplaceBtn = new Button();
            this.progressBar1 = new ProgressBar();
            this.listView1 = new ListView();
            this.columnHeader9 = new ColumnHeader();
            this.columnHeader10 = new ColumnHeader();
            this.columnHeader11 = new ColumnHeader();
            this.columnHeader12 = new ColumnHeader();
            this.pictureBox1 = new PictureBox();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader4 = new ColumnHeader();
            this.columnHeader6 = new ColumnHeader();
            this.columnHeader7 = new ColumnHeader();
            this.columnHeader8 = new ColumnHeader();
            this.openFileDialog1 = new OpenFileDialog();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.RemoveReleased);
            this.panel1.Controls.Add(this.UpdateQty);
            this.panel1.Controls.Add(this.AutoReplace);
            this.panel1.Controls.Add(this.checkBox2);
            this.panel1.Controls.Add(this.checkBox1);
            this.panel1.Controls.Add(this.CancelBtn);
            this.panel1.Controls.Add(this.OkBtn);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // RemoveReleased
            // 
            resources.ApplyResources(this.RemoveReleased, "RemoveReleased");
            this.RemoveReleased.Checked = true;
            this.RemoveReleased.CheckState = CheckState.Checked;
            this.RemoveReleased.Name = "RemoveReleased";
            this.RemoveReleased.UseVisualStyleBackColor = true;
            // 
            // UpdateQty
            // 
            resources.ApplyResources(this.UpdateQty, "UpdateQty");
            this.UpdateQty.Name = "UpdateQty";
            this.UpdateQty.UseVisualStyleBackColor = true;
            // 
            // AutoReplace
            // 
            resources.ApplyResources(this.AutoReplace, "AutoReplace");
            this.AutoReplace.Name = "AutoReplace";
            this.AutoReplace.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Checked = true;
            this.checkBox2.CheckState = CheckState.Checked;
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = CheckState.Checked;
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click_1);
            // 
            // OkBtn
            // 
            this.OkBtn.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.OkBtn, "OkBtn");
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click_1);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.ReplaceBtn);
            this.groupBox1.Controls.Add(this.progressBar1);
            this.groupBox1.Controls.Add(this.listView1);
            this.groupBox1.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ReplaceBtn
            // 
            resources.ApplyResources(this.ReplaceBtn, "ReplaceBtn");
            this.ReplaceBtn.Name = "ReplaceBtn";
            this.ReplaceBtn.UseVisualStyleBackColor = true;
            this.ReplaceBtn.Click += new System.EventHandler(this.ReplaceBtn_Click);
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Style = ProgressBarStyle.Continuous;
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader9,
            this.columnHeader10,
            this.columnHeader11,
            this.columnHeader12});
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.listView1.HideSelection = false;
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // columnHeader9
            // 
            resources.ApplyResources(this.columnHeader9, "columnHeader9");
            // 
            // columnHeader10
            // 
            resources.ApplyResources(this.columnHeader10, "columnHeader10");
            // 
            // columnHeader11
            // 
            resources.ApplyResources(this.columnHeader11, "columnHeader11");
            // 
            // columnHeader12
            // 
            resources.ApplyResources(this.columnHeader12, "columnHeader12");
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // columnHeader6
            // 
            resources.ApplyResources(this.columnHeader6, "columnHeader6");
            // 
            // columnHeader7
            // 
            resources.ApplyResources(this.columnHeader7, "columnHeader7");
            // 
            // columnHeader8
            // 
            resources.ApplyResources(this.columnHeader8, "columnHeader8");
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // RegisterForm
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.RegisterForm_FormClosing);
            this.Shown += new System.EventHandler(this.RegisterForm_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #endregion
        /// <summary>
        /// Designer fields. checkBox1 is stored under SaveThumbnails and checkBox2 under StartOrg;
        /// the other checkboxes use their own names as keys.
        /// </summary>
        private IContainer components;
        private Panel panel1;
        private Button CancelBtn;
        private Button OkBtn;
        private GroupBox groupBox1;
        private PictureBox pictureBox1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeader8;
        private ListView listView1;
        private ColumnHeader columnHeader9;
        private ColumnHeader columnHeader10;
        private ColumnHeader columnHeader11;
        private OpenFileDialog openFileDialog1;
        private ColumnHeader columnHeader12;
        private ProgressBar progressBar1;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private Button ReplaceBtn;
        private Button button1;
        private CheckBox AutoReplace;
        private CheckBox UpdateQty;
        private CheckBox RemoveReleased;
    }
}
