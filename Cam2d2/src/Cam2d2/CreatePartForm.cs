/*
 * Turns a selected set of closed contours into part entities in the current drawing. The region is
 * split into separate outlines, and identical outlines can optionally be merged into one part with
 * a quantity. Each part is named from a template or from visible text inside it, moved so its
 * lower-left corner is at the origin, and given the other selected objects that belong to it. It
 * is then added as an EntityPart whose transform puts it back in place. The OK handler takes its
 * options from the dialog and saves them as defaults; the static Apply runs the same steps from
 * arguments. The next '#' part number, the customer list and the script list are kept in files
 * under CoreAPI.PathShared: they are read on load or show and written back when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.Organizer;
using NestCNSMelbelia;
using System.Text.RegularExpressions;
using System.Linq;
using Newtonsoft.Json;
using DALVEREX;
using DALVEREX.Genamo;

namespace Cam2d2
{
    /// <summary>
    /// Modal dialog that collects the part options. After DialogResult.OK the caller reads Action
    /// to learn which button closed it, and reads AddedParts and ScriptName for the results.
    /// </summary>
    public class CreatePartForm : Form
    {
        Set<Entity> contoursource;
        /// <summary>
        /// Region the parts are cut from. The OK handler splits it, and the preview draws its
        /// polylines in the foreground colour.
        /// </summary>
        Region2d contours;
        /// <summary>
        /// Last rendered preview, also assigned to pictureBox1.Image.
        /// </summary>
        Image preview;
        /// <summary>
        /// Remembers the GeometryOptimization checkbox for each drawing, keyed by the Drawing
        /// object. Being static, it outlives each dialog instance; a drawing with no entry starts
        /// checked.
        /// </summary>
        public static Dictionary<Drawing, bool> geometryopt = new Dictionary<Drawing, bool>();
        /// <summary>
        /// Extra entities offered for attachment. When the contours give a single part, all of them
        /// are attached. With several parts, each one goes only to the parts that contain its
        /// start, end or midpoint. The preview draws them in magenta.
        /// </summary>
        private List<LinkListNode<Entity>> otherobjects = new List<LinkListNode<Entity>>();
        private Machine2 machine;
        /// <summary>
        /// Set to CreatePart by OK and to OtherObjects by button1, just before the dialog returns
        /// OK.
        /// </summary>
        public CreatePartAction Action;
        /// <summary>
        /// Entity nodes of the parts created by the OK handler; left unset by every other exit.
        /// </summary>
        public List<LinkListNode<Entity>> AddedParts;
        /// <summary>
        /// Next number substituted for '#' in part names. It starts at 1 and is reloaded from the
        /// PartCounter file in CreatePart_Shown. GetPartName advances it, button3 can edit it, and
        /// FormClosing writes it back.
        /// </summary>
        int partcounter = 1;
        /// <summary>
        /// Set only when a script other than the "None" entry is selected and its file exists;
        /// otherwise it stays empty.
        /// </summary>
        public string ScriptName = "";
        /// <summary>
        /// User1 to User5 are filled through UserVariablesForm by reference and copied onto every
        /// part the OK handler creates.
        /// </summary>
        string User1 = "";
        string User2 = "";
        string User3 = "";
        string User4 = "";
        string User5 = "";

        /// Lit le compteur de pièces
        static private int ReadPartCounter()
        {
            int partcnt = 1;
            string path = CoreAPI.PathShared + @"\PartCounter";
            if (File.Exists(path) && !int.TryParse(File.ReadAllText(path), out partcnt)) partcnt = 1;
            return partcnt;
        }

        // Le filtre pour le nom des pièces
        public static string TextFilterString = "";

        public CreatePartForm(Machine2 machine, Set<Entity> contoursource, Region2d contours)
        {
            // The controls must exist before translation and before the combos and checkboxes
            // below are filled.
            InitializeComponent();
            Translator.TranslateForm(this, true);
            this.contoursource = contoursource;
            this.contours = contours;
            LoadCustomerCombo();
            LoadScriptsCombo();
            PartNameEdit.Text = CamAPI.SystemVariables.DefaultPartName;
            checkBox1.Checked = CamAPI.SystemVariables.UseTextAsName;
            // GeometryOptimization
            if (geometryopt.ContainsKey(CoreAPI.CurrentDrawing)) GeometryOptimization.Checked = geometryopt[CoreAPI.CurrentDrawing];
            else GeometryOptimization.Checked = true;
            // Set directly because the designer already checks GeometryOptimization, so setting it
            // to true again raises no CheckedChanged event to update OptDiam.
            OptDiam.Enabled = GeometryOptimization.Checked;
            CurveFit.Checked = CamAPI.SystemVariables.CurveFit;
            CreateToolpath.Checked = CamAPI.SystemVariables.CreateToolpath;
            // Same reason: the CheckedChanged handler does not run when the value does not change.
            button5.Enabled = CreateToolpath.Checked;
            AutoQuantity.Checked = CamAPI.SystemVariables.AutoQuantity;
            uniEdit1.Value = CamAPI.SystemVariables.PartQuantity;
            this.machine = machine;
            // Default optimisation diameter is the largest tool diameter, or the machine's tool
            // diameter plus 0.1 if that is bigger. Example: MaxToolDiameter 2.0 with machine 2.5
            // gives 2.6; with machine 1.5 it gives 2.0.
            double newdiam = CamAPI.MaxToolDiameter();
            if (machine.ToolDiameter > newdiam)
            {
                newdiam = machine.ToolDiameter + 0.1;
            }
            OptDiam.Value = newdiam;
        }

        /// <summary>
        /// Fills the script list. Index 0 is always a "None" placeholder, followed by one entry per
        /// line of Script.txt. If the file is missing or unreadable, only the placeholder remains.
        /// </summary>
        private void LoadScriptsCombo()
        {
            Scripts.Items.Clear();
            Scripts.Items.Add("---" + LTF.None + "----");
            try
            {
                List<string> res = new List<string>(File.ReadLines(CoreAPI.PathShared + @"\Script.txt"));
                foreach (string s in res)
                    Scripts.Items.Add(s);
            }
            catch (Exception exc)
            {
            }
            // A default name that is not in the list yields -1, which is mapped to the
            // placeholder.
            int index = Scripts.Items.IndexOf(CamAPI.SystemVariables.DefaultScriptsName);
            if (index < 0) index = 0;
            Scripts.SelectedIndex = index;
        }

        /// <summary>
        /// Fills the customer list from Customer.txt, one entry per line; any read error leaves it
        /// empty. The designer sets Sorted, so entries appear alphabetically, not in file order.
        /// </summary>
        private void LoadCustomerCombo()
        {
            CustomerCombo.Items.Clear();
            try
            {
                List<string> res = new List<string>(File.ReadLines(CoreAPI.PathShared + @"\Customer.txt"));
                CustomerCombo.Items.AddRange(res.ToArray());
            }
            catch (Exception exc)
            {
            }
            // If the default customer is not listed, IndexOf gives -1, which leaves nothing
            // selected and the combo text empty.
            CustomerCombo.SelectedIndex = CustomerCombo.Items.IndexOf(CamAPI.SystemVariables.DefaultCustomerName);
        }

        /// <summary>
        /// The same list is read by CreatePreviewImage and by the OK handler, so the caller sets it
        /// before the dialog is shown.
        /// </summary>
        public List<LinkListNode<Entity>> OtherObjects
        {
            get
            {
                return otherobjects;
            }
            set
            {
                otherobjects = value;
            }
        }

        /// <summary>
        /// Replaces every occurrence of old with n, except where old directly follows '['. Trace
        /// with orig "[#]#", old "#", n "\d": "[]]#", then "[]]\d", then "[#]\d". A '#' inside
        /// brackets stays literal.
        /// </summary>
        static private string WCMatchReplace(string orig, string old, string n)
        {
            return orig.Replace("[" + old, "[]").Replace(old, n).Replace("[]", "[" + old);
        }

        /// <summary>
        /// Turns a wildcard list into anchored, case-insensitive regular expressions and returns
        /// true at the first entry that matches source. Commas separate entries, and ",," is first
        /// turned into "." so it is not split. In each entry, '?' becomes any single character, '#'
        /// becomes a digit and "[A-Z]" becomes "[a-z]"; other characters pass to Regex unchanged.
        /// Example: "P-###,A?" gives "^P-\d\d\d$" and "^A.$", so "p-123" and "ax" match but "P-12"
        /// does not.
        /// </summary>
        static private bool MatchString(string source, string pattern)
        {
            // Does the string match one of the patterns?
            // Create array of correctly formatted pattern strings
            //  Replace the commas in the options as we cannot split on a replaced comma
            pattern = pattern.Replace(",,", ".");
            // Array of pattern match strings - search/options
            string[] arrMatchString = pattern.Split(',');

            // Let's replace the characters with wildcards so that the Regular Expressions will have the correct info
            for (int i = 0; i < arrMatchString.Length; i++)
            {
                arrMatchString[i].Replace(".", ",");
                arrMatchString[i] = WCMatchReplace(arrMatchString[i], "?", ".");
                arrMatchString[i] = WCMatchReplace(arrMatchString[i], "[A-Z]", @"[a-z]");
                arrMatchString[i] = WCMatchReplace(arrMatchString[i], "#", @"\d");
                RegexOptions options = RegexOptions.IgnoreCase;
                // The ^ and $ anchors mean the whole text must match, not just a substring.
                Regex reg = new Regex(@"^" + arrMatchString[i] + "$", options);
                if (reg.IsMatch(source)) return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the name for one part. With usetextaspartname, it gathers visible model-space
        /// texts whose selection-box centre or base point lies inside partreg or within 0.001 of
        /// it, keeping only those that pass TextFilterString. One hit is returned as is, with no
        /// '#' or '&amp;' substitution. Several hits highlight the outline in red and ask the user
        /// to choose; cancelling returns null, which makes callers stop creating parts. With no
        /// hits, or without text mode, the srcname template is used.
        /// </summary>
        static private string GetPartName(string srcname, Region2d partreg, bool usetextaspartname, ref int partcnt)
        {
            string partname = srcname;
            if (usetextaspartname)
            {
                var names = new List<string>();
                CoreAPI.TraverseEntities(
                CoreAPI.CurrentDrawing.ModelSpace.Data,
                  (LinkListNode<Entity> e) =>
                  {
                      if ((e.Data is EntityText) && e.Data.Layer.Data.Visible)
                      {
                          EntityText ent = e.Data as EntityText;
                          Point2d datum = ent.BasePoint;
                          Point2d center = ent.SelectionExtents.Center;
                          // An empty region cannot contain a text, so it collects nothing.
                          if (partreg.Count > 0)
                          {
                              if ((partreg.Distance(center) < .001 || partreg.Contains(center)) ||
                                  (partreg.Distance(datum) < .001 || partreg.Contains(datum)))
                              {
                                  if (string.IsNullOrWhiteSpace(TextFilterString) || MatchString(ent.Text, TextFilterString))
                                  {
                                      names.Add(ent.Text);
                                  }
                              }
                          }
                      }
                  });
                if (names.Count > 0)
                {
                    if (names.Count == 1)
                        return names[0];
                    // Temporary red outline of the part so the user can see which texts are in
                    // question. It is erased on both the confirm and cancel paths.
                    var addedtext = CadAPI.AddRegion(partreg, CadColor.Red); // Zeigt zu überprüfende Texte
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    partname = names[0];
                    if (InputStringForm.Show(LTF.PartText, LTF.Name, ref partname, false, false, true, names.ToArray()))
                    {
                        CoreAPI.CurrentDrawing.EraseEntities(addedtext);
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        return partname;
                    }
                    else
                    {
                        CoreAPI.CurrentDrawing.EraseEntities(addedtext);
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        return null;
                    }
                }
            }
            // Every '#' gets the same number, and the counter then goes up by one per part.
            // Example: "P#-&" with counter 7 in drawing plate.dxf gives "P7-plate", and the
            // counter becomes 8.
            if (partname.IndexOf('#') >= 0)
            {
                partname = partname.Replace("#", partcnt.ToString());
                ++partcnt;
            }
            if (partname.IndexOf("&") >= 0)
            {
                // An unsaved drawing has a null FileName, so '&' becomes an empty string.
                string name = Path.GetFileNameWithoutExtension(CoreAPI.CurrentDrawing.FileName ?? "");
                partname = partname.Replace("&", name);
            }
            return partname;
        }
        /// <summary>
        /// Creates the parts without the dialog, from the given options, and returns the new entity
        /// nodes in creation order. It follows the same steps as the OK handler, with these
        /// differences: holes are not reordered, parts with empty geometry are not skipped, a null
        /// otherobjects list is allowed, and the part counter is read from and written back to the
        /// PartCounter file. Organizer registration also comes before toolpath creation here.
        /// </summary>
        static public List<LinkListNode<Entity>> Apply(string partname,
            Region2d contours, bool autoquantity, Machine2 machine, int quantity,
            bool geometryoptimization, string customer, DateTime date, bool curvefit, List<LinkListNode<Entity>> otherobjects,
            Quality q1, Quality q2, Quality q3, bool addtoorganizer, bool createtoolpath, bool usetextaspartname)
        {
            partname = partname.Trim();
            if (partname == "") partname = CamAPI.SystemVariables.DefaultPartName;
            // Try to split the region in multiple regions.
            var splits = new Region2d(contours).NormalizeSplit();
            var autoquantlut = new Dictionary<Region2d, int>();
            // CalcAutoQuantity rewrites splits to hold one representative per group of identical
            // shapes and records the group size under that same Region2d. The lookup below works
            // because it uses those same objects as keys.
            if (autoquantity) CalcAutoQuantity(splits, autoquantlut, GrainType.Free);
            List<LinkListNode<Entity>> addedparts = new List<LinkListNode<Entity>>();
            double newdiam = CamAPI.MaxToolDiameter();
            if (machine.ToolDiameter > newdiam)
            {
                newdiam = machine.ToolDiameter + 0.1;
            }
            // Read here so names continue from the last stored value; written back after the loop.
            int partcnt = ReadPartCounter();
            foreach (Region2d reg in splits)
            {
                // Splits with area at or below 1e-6 are skipped before naming, so they do not use
                // up a counter number.
                if (reg.Area <= 0.000001) continue;
                // Computed in Region extents: enough to support all transformation
                Region2d draw_utilis = reg;
                var extents = draw_utilis.Extents;

                // The copy is moved and curve-fitted, leaving the split region, which is also the
                // lookup key, unchanged.
                Region2d pr = new Region2d(draw_utilis);

                string name = GetPartName(partname, pr, usetextaspartname, ref partcnt);
                // A cancelled text choice stops creating further parts.
                if (name == null) break;
                // Puts the lower-left corner of the extents at the origin; tm below is the inverse
                // shift. Example: extents left 100, bottom 50 moves the geometry by (-100, -50),
                // and the part is placed with a (100, 50) translation, back where it was drawn.
                pr.Translate(-extents.Left, -extents.Bottom);
                if (curvefit)
                {
                    // Arc-fitting tolerance of 0.02 drawing units.
                    double r = 0.02;
                    pr = pr.ArcFit(r);
                }
                Matrix2d tm = Matrix2d.CreateTranslation(extents.Left, extents.Bottom);
                var cf = ContourFlags.None;
                if (machine.DefaultTAC) cf |= ContourFlags.TaperOn;
                // Auto mode uses the group count and manual mode uses quantity. A diameter of 0
                // passed to PartDef stands for no geometry optimisation.
                PartDef def = new PartDef(pr, name, autoquantity ? autoquantlut[reg] : quantity, geometryoptimization? newdiam:0, cf);
                def.Customer = customer;
                def.Date = date;
                if (usetextaspartname)
                {
                    string name_; int? qty_; string customer_; DateTime? date_;

                    // The chosen text can carry quantity, customer and date as well as a name;
                    // only the fields Parse returns as non-null replace the values set above.
                    CreatePartNameFilterMapForm.Parse(name, out name_, out qty_, out customer_, out date_);
                    if (name_ != null) def.Name = name_;
                    if (qty_ != null) def.Quantity = (int)qty_;
                    if (customer_ != null) def.Customer = customer_;
                    if (date_ != null) def.Date = (DateTime)date_;
                }

                // The same shift applied to pr, so attached objects line up with the part's local
                // geometry.
                Matrix2d mbm = Matrix2d.CreateTranslation(-extents.Left, -extents.Bottom);
                if (otherobjects != null)
                    foreach (LinkListNode<Entity> ent in otherobjects)
                    {
                        // With a single part, every object is attached wherever it lies. Curve
                        // entities become PartPoly entries in OtherObjects; any other entity is
                        // copied into AttachedObjects with a continuous line type and magenta
                        // colour.
                        if (splits.Count == 1)
                        {
                            if (IsOtherObject(ent.Data))
                            {
                                Poly2d pl_ = ent.Data.ToPoly();
                                pl_.Transform(mbm);
                                def.OtherObjects.Add(new PartPoly(pl_));
                            }
                            else
                            {
                                var clonedent = OtherObjectCopy(ent);
                                clonedent.Transform(mbm);
                                clonedent.LineType = CoreAPI.CurrentDrawing.Continuous;
                                clonedent.Color = CadColor.Magenta;
                                def.AttachedObjects.Add(clonedent);
                            }
                        }
                        else
                        {
                            // With several parts, an object is attached only if its polyline's
                            // start, end or midpoint lies in this part. Copied entities here keep
                            // their own line type.
                            Poly2d pl_ = ent.Data.ToPoly();
                            pl_.Transform(mbm);
                            if (def.Contains(pl_.Start) || def.Contains(pl_.End) || def.Contains(pl_.Midpoint()))
                            {
                                if (IsOtherObject(ent.Data))
                                {
                                    def.OtherObjects.Add(new PartPoly(pl_));
                                }
                                else
                                {
                                    var clonedent = OtherObjectCopy(ent);
                                    clonedent.Transform(mbm);
                                    clonedent.Color = CadColor.Magenta;
                                    def.AttachedObjects.Add(clonedent);
                                }
                            }
                        }
                    }
                // Runs after all objects are collected so overlaps between them are merged.
                JoinOtherObjects(def);
                def.SetQuality(q1, q2, q3);
                EntityPart entpart = new EntityPart(def, tm);
                addedparts.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, entpart));
            }
            // The released flag comes from the OrganizerReleasedPart user setting, which defaults
            // to true.
            if (addtoorganizer) RegisterForm.RegisterParts(addedparts, GetIfReleased());
            if (createtoolpath && addedparts.Count > 0)
            {
                // The toolpath form is never shown. It is loaded and saved so that the stored
                // cutting settings are in effect, and then the automatic contour cut runs on all
                // new parts.
                CommandContourCut cc = new CommandContourCut();
                ContourCutForm f = new ContourCutForm(false);
                f.AutoForm_Load(null, null);
                f.SaveSettings();
                cc.Init();
                cc.PerformAutoAlgorithm(f, addedparts, null);
            }
            // Written even when a cancelled text choice stopped the loop early, so numbers already
            // used are not issued again.
            WritePartCounter(partcnt);

            // Collects each distinct, non-void PartDef, checked by both reference and guid, and
            // passes them together to the automatic colouring.
            if (CoreAPI.SystemVariables.ColoredParts)
            {
                List<LinkListNode<Entity>> res = addedparts;
                Set<Guid> created = new Set<Guid>();
                Set<PartDef> toppartdef = new Set<PartDef>();
                foreach (LinkListNode<Entity> entclone in res)
                {
                    PartDef pdb = ((EntityPart)entclone.Data).Part.Part;
                    if (!pdb.VoidPart && !toppartdef.Contains(pdb) && !created.Contains(pdb.guid))
                    {
                        toppartdef.Add(pdb);
                        created.Add(pdb.guid);
                    }
                }
                CommandAutoColorParts.Apply(toppartdef.ToList());
            }
            return addedparts;
        }
        private static bool GetIfReleased()
        {
            using (UserConfig cfg = new UserConfig(CamAPI.AppName, false, false))
            {
                return (cfg.Bool("OrganizerReleasedPart", true));
            }
        }
        /// <summary>
        /// OK handler. It saves the quality and organizer settings, then creates the parts from the
        /// controls much as Apply does, but it also reorders holes, skips parts left with no
        /// geometry and uses the form's partcounter. Afterwards it applies colour and user values,
        /// optionally creates toolpaths and registers parts, stores the dialog values as defaults
        /// and closes with OK.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            using (UserConfig cfg = new UserConfig(CamAPI.AppName, false, false))
            {
                cfg["ContourQuality1"] = (int)qualityCombo1.SelectedQuality;
                cfg["ContourQuality2"] = (int)qualityCombo2.SelectedQuality;
                cfg["ContourQuality3"] = (int)qualityCombo3.SelectedQuality;
                cfg["AddToOrganizer"] = AddToOrganizer.Checked;
            }
            string partname = PartNameEdit.Text.Trim();
            if (partname == "") partname = CamAPI.SystemVariables.DefaultPartName;
            // Try to split the region in multiple regions.
            var splits = new Region2d(contours).NormalizeSplit();
            var autoquantlut = new Dictionary<Region2d, int>();
            if (AutoQuantity.Checked)
            {
                var curs = this.Cursor;
                try
                {
                    // Wait cursor while identical shapes are matched; finally restores it even if
                    // matching throws.
                    this.Cursor = Cursors.WaitCursor;
                    CalcAutoQuantity(splits, autoquantlut, GrainType.Free);
                }
                finally
                {
                    this.Cursor = curs;
                }
            }
            List<LinkListNode<Entity>> addedparts = new List<LinkListNode<Entity>>();
            double newdiam = CamAPI.MaxToolDiameter();
            if (machine.ToolDiameter > newdiam)
            {
                newdiam = machine.ToolDiameter + 0.1;
            }
            // Parts use the diameter typed in OptDiam; the value computed above is replaced.
            newdiam = OptDiam.Value;
            foreach (Region2d reg_ in splits)
            {
                if (reg_.Area <= 0.000001) continue;
                // Ordering the holes
                SortHoles(reg_);
                // Computed in Region extents: enough to support all transformation
                Region2d draw_utilis = reg_;
                var extents = draw_utilis.Extents;

                Region2d pr = new Region2d(draw_utilis);
                // The form's counter is passed by reference, so button3 shows the advanced value
                // and FormClosing stores it.
                string name = GetPartName(partname, pr, checkBox1.Checked, ref partcounter);
                if (name == null) break;
                pr.Translate(-extents.Left, -extents.Bottom);
                if (CurveFit.Checked)
                {
                    double r = 0.02;
                    pr = pr.ArcFit(r);
                }
                Matrix2d toWorldcm = Matrix2d.CreateTranslation(extents.Left, extents.Bottom);
                PartDef def = new PartDef(pr, name, AutoQuantity.Checked ? autoquantlut[reg_] : (int)uniEdit1.Value,
                    GeometryOptimization.Checked ? newdiam : 0, machine.DefaultTAC?ContourFlags.TaperOn:0);
                // A part whose geometry is empty, for example after arc fitting, is not added and
                // does not use a quantity entry.
                if (def.Geometry.Count > 0)
                {
                    def.Customer = CustomerCombo.Text;
                    def.Date = dateTimePicker1.Value;
                    if (checkBox1.Checked)
                    {
                        string name_; int? qty_; string customer_; DateTime? date_;

                        CreatePartNameFilterMapForm.Parse(name, out name_, out qty_, out customer_, out date_);
                        if (name_ != null) def.Name = name_;
                        if (qty_ != null) def.Quantity = (int)qty_;
                        if (customer_ != null) def.Customer = customer_;
                        if (date_ != null) def.Date = (DateTime)date_;
                    }

                    Matrix2d fromWorldtm = Matrix2d.CreateTranslation(-extents.Left, -extents.Bottom);
                    // Same attachment rules as in Apply; this loop runs over the list without a
                    // null check.
                    foreach (LinkListNode<Entity> ent in otherobjects)
                    {
                        if (splits.Count == 1)
                        {
                            if (IsOtherObject(ent.Data))
                            {
                                Poly2d pl_ = ent.Data.ToPoly();
                                pl_.Transform(fromWorldtm);
                                def.OtherObjects.Add(new PartPoly(pl_));
                            }
                            else
                            {
                                var clonedent = OtherObjectCopy(ent);
                                clonedent.Transform(fromWorldtm);
                                clonedent.LineType = CoreAPI.CurrentDrawing.Continuous;
                                clonedent.Color = CadColor.Magenta;
                                def.AttachedObjects.Add(clonedent);
                            }
                        }
                        else
                        {
                            Poly2d pl_ = ent.Data.ToPoly();
                            pl_.Transform(fromWorldtm);
                            if (def.Contains(pl_.Start) || def.Contains(pl_.End) || def.Contains(pl_.Midpoint()))
                            {
                                if (IsOtherObject(ent.Data))
                                {
                                    def.OtherObjects.Add(new PartPoly(pl_));
                                }
                                else
                                {
                                    var clonedent = OtherObjectCopy(ent);
                                    clonedent.Transform(fromWorldtm);
                                    clonedent.Color = CadColor.Magenta;
                                    def.AttachedObjects.Add(clonedent);
                                }
                            }
                        }
                    }
                    JoinOtherObjects(def);
                    def.SetQuality(qualityCombo1.SelectedQuality, qualityCombo2.SelectedQuality, qualityCombo3.SelectedQuality);
                    EntityPart entpart = new EntityPart(def, toWorldcm);
                    addedparts.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, entpart));
                }
            }
        

            if (CoreAPI.SystemVariables.ColoredParts)
            {
                List<LinkListNode<Entity>> res = addedparts;
                Set<Guid> created = new Set<Guid>();
                Set<PartDef> toppartdef = new Set<PartDef>();
                foreach (LinkListNode<Entity> entclone in res)
                {
                    PartDef pdb = ((EntityPart)entclone.Data).Part.Part;
                    if (!pdb.VoidPart && !toppartdef.Contains(pdb) && !created.Contains(pdb.guid))
                    {
                        toppartdef.Add(pdb);
                        created.Add(pdb.guid);
                    }
                }
                CommandAutoColorParts.Apply(toppartdef.ToList());
            }

            // An empty button text marks an explicit colour chosen by the user. Because this runs
            // after automatic colouring, the chosen colour wins for these parts, and ColoredParts
            // is switched on for later use.
            if (ColorBtn.Text == "")
            {
                // Unique color was applied to all selected parts 
                CoreAPI.SystemVariables.ColoredParts = true;
                foreach (var p in addedparts)
                {
                    ((EntityPart)p.Data).Part.Part.PartColor = ColorBtn.BackColor;
                }
            }
            // Copies the five user values onto every new part, including when they are still
            // empty.
            foreach (var p in addedparts)
            {
                ((EntityPart)p.Data).Part.Part.User1 = User1;
                ((EntityPart)p.Data).Part.Part.User2 = User2;
                ((EntityPart)p.Data).Part.Part.User3 = User3;
                ((EntityPart)p.Data).Part.Part.User4 = User4;
                ((EntityPart)p.Data).Part.Part.User5 = User5;
            }
            if (CreateToolpath.Checked && addedparts.Count > 0)
            {
                CommandContourCut cc = new CommandContourCut();
                ContourCutForm f = new ContourCutForm(false);
                // Same silent load-and-save of the cutting settings as in Apply, this time with
                // the dialog as owner.
                f.AutoForm_Load(this, null);
                f.SaveSettings();
                cc.Init();
                cc.PerformAutoAlgorithm(f, addedparts, null);
            }
            // Registers parts only if the checkbox is visible; CreatePart_Load hides it when the
            // licence check fails or Organizer.config is missing.
            if (AddToOrganizer.Visible && AddToOrganizer.Checked) RegisterForm.RegisterParts(addedparts, GetIfReleased());
            // The trimmed text is stored even when empty, although this run replaced an empty name
            // with the default.
            CamAPI.SystemVariables.DefaultPartName = PartNameEdit.Text.Trim();
            CamAPI.SystemVariables.DefaultCustomerName = CustomerCombo.Text;
            CamAPI.SystemVariables.DefaultScriptsName = Scripts.Text;
            CamAPI.SystemVariables.UseTextAsName = checkBox1.Checked;
            // Stored per drawing, not globally like the other options.
            geometryopt[CoreAPI.CurrentDrawing]= GeometryOptimization.Checked;
            CamAPI.SystemVariables.CurveFit = CurveFit.Checked;
            CamAPI.SystemVariables.CreateToolpath = CreateToolpath.Checked;
            CamAPI.SystemVariables.AutoQuantity = AutoQuantity.Checked;
            CamAPI.SystemVariables.PartQuantity = (int)uniEdit1.Value;

            AddedParts = addedparts;
            // Index 0 is the "None" placeholder; a listed file that no longer exists is ignored.
            if (Scripts.SelectedIndex > 0 && File.Exists(Scripts.Text))
            {
                ScriptName = Scripts.Text;
            }
            this.Action = CreatePartAction.CreatePart;
            // Setting DialogResult closes the modal dialog with OK.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Il peut y avoir des trous dans une pièce. On les trie par ordre vertical et horizontal.
        /// </summary>
        /// <param name="reg"></param>
        private void SortHoles(Region2d reg)
        {
            List<Poly2d> poly = reg.Polys;
            if (poly.Count <= 2)
            {
                return;
            }
            PointSortZigZag sort = new PointSortZigZag(false, true, SheetCorner.UpperLeft, false, 3.0);
            List<Point2d> pts = new List<Point2d>();
            Dictionary<Point2d, Poly2d> lut = new Dictionary<Point2d, Poly2d>();
            var extents = reg.Extents;
            for (int i = 1; i < poly.Count; ++i)
            {
                Poly2d pl = poly[i];
                Point2d cntr = pl.Centroid;
                pts.Add(cntr);
                // The centroid maps back to its polyline once the points are sorted.
                lut[cntr] = pl;
            }

            // Sorting starts from the top-left of the region's extents.
            List<Point2d> order = sort.Sort(pts, extents.TopLeft, null);
            List<Poly2d> newpoly = new List<Poly2d>();
            newpoly.Add(poly[0]);
            foreach (Point2d pt in order)
            {
                newpoly.Add(lut[pt]);
            }
            // Assigning Polys puts the new order into the region that the caller goes on to use.
            reg.Polys = newpoly;
        }

        /// <summary>
        /// Joins the part's other-object polylines with a 1e-6 tolerance so touching or overlapping
        /// pieces merge. Results no longer than 0.001 are dropped.
        /// </summary>
        private static void JoinOtherObjects(PartDef def)
        {
            // Remove overlaps from OtherObjects
            Join2d j = new Join2d();
            foreach (PartPoly pp in def.OtherObjects)
            {
                j.Add(pp.ToPoly());
            }
            var joined = j.Compute(1e-6);
            def.OtherObjects.Clear();
            foreach (Poly2d p in joined)
            {
                if (p.IsLongerThan(.001)) def.OtherObjects.Add(new PartPoly(p));
            }
        }

        /// <summary>
        /// True for polyline, line, arc, circle, ellipse and spline entities, which are stored as
        /// PartPoly geometry. Any other entity type is copied as an attached entity.
        /// </summary>
        private static bool IsOtherObject(Entity e)
        {
            if (e is EntityPoly)
            {
                return true;
            }
            if (e is EntityLine)
            {
                return true;
            }
            if (e is EntityArc)
            {
                return true;
            }
            if (e is EntityCircle)
            {
                return true;
            }
            if (e is EntityEllipse)
            {
                return true;
            }
            if (e is EntitySpline)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Groups identical regions by comparing each remaining region with every later one, so the
        /// work grows with the square of the count. Matches are set to null so they are skipped
        /// from then on. Example: [A, B, A2, C] with A2 matching A gives counts A=2, B=1, C=1, and
        /// parts becomes [A, B, C]. An empty list returns at once and changes nothing.
        /// </summary>
        static private void CalcAutoQuantity(List<Region2d> parts, Dictionary<Region2d, int> autoquantlut, GrainType grain)
        {
            //समान पार्ट्स
            List<Region2d> donotremb = new List<Region2d>();

            double total = parts.Count;
            if (total <= 0) return;
            for (int i = 0; i < parts.Count; ++i)
            {
                if (parts[i] != null)
                {
                    // Progress is the fraction of outer positions passed, i / count.
                    CoreAPI.SetProgress(i / total);
                    donotremb.Add(parts[i]);
                    autoquantlut[parts[i]] = 1;
                    for (int j = i + 1; j < parts.Count; ++j)
                    {
                        if (parts[j] != null)
                        {
                            if (GeometryMatcher.IsSameRegion(parts[i], parts[j], grain))
                            {
                                ++autoquantlut[parts[i]];
                                parts[j] = null;
                            }
                        }
                    }
                }
            }
            // Replaces the caller's list with the representatives, in their original order.
            parts.Clear();
            parts.AddRange(donotremb);
        }

        static private Entity OtherObjectCopy(LinkListNode<Entity> ent)
        {
            // Attached entities are copies, so moving them does not move the drawing's originals.
            return ent.Data.Copy();
        }

        /// <summary>
        /// Adds each polyline of the region to the drawing with colour p.
        /// </summary>
        private static void AddRegion(Region2d b, int p)
        {
            foreach (Poly2d pl in b.Polys)
            {
                CadAPI.AddPoly(pl, p);
            }
        }
        /// <summary>
        /// Draws the contours in the foreground colour and the other objects in magenta. Points
        /// stay as points; any other entity is turned into polylines through ToRegion with a 0.001
        /// tolerance. The image is rendered at the picture box size on the top gradient colour.
        /// </summary>
        private void CreatePreviewImage()
        {
            List<Entity> ents = new List<Entity>();
            foreach (var p in contours)
            {
                EntityPoly entpoly = new EntityPoly(p);
                entpoly.Color = CadColor.Foreground;
                ents.Add(entpoly);
            }
            foreach (var ent in otherobjects)
            {
                var data = ent.Data;
                if (data is EntityPoint)
                {
                    var pt = new EntityPoint((data as EntityPoint).Point);
                    pt.Color = CadColor.Magenta;
                    ents.Add(pt);
                    continue;
                }
                Region2d test = data.ToRegion(0.001);
                foreach (var p in test.Polys)
                {
                    EntityPoly entpoly = new EntityPoly(p);
                    entpoly.Color = CadColor.Magenta;
                    ents.Add(entpoly);
                }
            }
            ImageDumper2 dmp = new ImageDumper2();
            Color backgroundcolor = ColorUtil.RGBToColor(CoreAPI.SystemVariables.RGBGradientTop);
            preview = dmp.CreateImage(ents, pictureBox1.Width, pictureBox1.Height, 4, backgroundcolor, true, true);
            pictureBox1.Image = preview;
        }

        /// <summary>
        /// Closes with OK but with Action set to OtherObjects and no parts created. The quality
        /// settings are still saved, as in the OK handler.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            using (UserConfig cfg = new UserConfig(CamAPI.AppName, false, false))
            {
                cfg["ContourQuality1"] = (int)qualityCombo1.SelectedQuality;
                cfg["ContourQuality2"] = (int)qualityCombo2.SelectedQuality;
                cfg["ContourQuality3"] = (int)qualityCombo3.SelectedQuality;
                cfg["AddToOrganizer"] = AddToOrganizer.Checked;
            }

            Action = CreatePartAction.OtherObjects;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void CreatePart_Shown(object sender, EventArgs e)
        {
            using (UserConfig cfg = new UserConfig(CamAPI.AppName, false, false))
            {
                // Qualities are stored as ints and default to 2 when missing.
                qualityCombo1.SelectedQuality = (Quality)cfg.Int("ContourQuality1", 2);
                qualityCombo2.SelectedQuality = (Quality)cfg.Int("ContourQuality2", 2);
                qualityCombo3.SelectedQuality = (Quality)cfg.Int("ContourQuality3", 2);
                AddToOrganizer.Checked = (cfg.Bool("AddToOrganizer", false));
            }
            // The counter is reloaded here, replacing the field's initial 1, and button3 shows it.
            partcounter = ReadPartCounter();
            SetIndexButtonText();
            OK.Focus();
            TextFilter.ForeColor = string.IsNullOrWhiteSpace(TextFilterString) ? Color.Red : Color.Green;
        }

        /// <summary>
        /// létrejöttkor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreatePart_Load(object sender, EventArgs e)
        {
            // The preview is drawn on Load, after InitializeComponent has given pictureBox1 its
            // size.
            CreatePreviewImage();
            // Both the CoreAPI.clu call and the existence of Organizer.config must pass for the
            // checkbox to show.
            this.AddToOrganizer.Visible = CoreAPI.clu(CamAPI.cSPpfp, true, false, true);
            if (!File.Exists(CoreAPI.PathShared + @"\Organizer.config")) this.AddToOrganizer.Visible = false;


        }

        /// <summary>
        /// Lets the user set the counter between 0 and 1000000000. Cancelling keeps the old value,
        /// but the button text is refreshed in either case.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            int pnum = this.partcounter;
            if (CoreAPI.GetInt(ref pnum, LTF.Counter, new int?(0), new int?(1000000000)) == InputResult.OK)
                this.partcounter = pnum;
            SetIndexButtonText();
        }

        private void SetIndexButtonText()
        {
            button3.Text = "#" + partcounter;
        }

        /// <summary>
        /// The manual quantity field is disabled while automatic quantity is on.
        /// </summary>
        private void AutoQuantity_CheckedChanged(object sender, EventArgs e)
        {
            uniEdit1.Enabled = !AutoQuantity.Checked;
        }

        /// <summary>
        /// Adds a customer typed by the user, replacing ';' with ','. Because the combo is sorted,
        /// Add returns the sorted position, which is then selected.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            string c = "";
            if (InputStringForm.Show(LTF.Customer, "", ref c, false, false, false))
            {
                c = c.Replace(';', ',');
                int i = CustomerCombo.Items.Add(c);
                CustomerCombo.SelectedIndex = i;
            }
        }

        /// <summary>
        /// Removes the selected customer and selects the entry now at the same position, or the new
        /// last one. An emptied list is left with no selection.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            int i = CustomerCombo.SelectedIndex;
            if (i < 0) return;
            CustomerCombo.Items.RemoveAt(i);
            if (i >= CustomerCombo.Items.Count) i--;
            if (i >= 0) CustomerCombo.SelectedIndex = i;
        }

        /// <summary>
        /// Runs on every close, OK or Cancel. It saves the quality settings and the counter, so
        /// numbers used by OK persist. Customer.txt is rewritten from the combo, and Script.txt
        /// from every entry except the placeholder. Write errors are ignored.
        /// </summary>
        private void CreatePart_FormClosing(object sender, FormClosingEventArgs e)
        {
            using (UserConfig cfg = new UserConfig(CamAPI.AppName, false, false))
            {
                cfg["ContourQuality1"] = (int)qualityCombo1.SelectedQuality;
                cfg["ContourQuality2"] = (int)qualityCombo2.SelectedQuality;
                cfg["ContourQuality3"] = (int)qualityCombo3.SelectedQuality;
                cfg["AddToOrganizer"] = AddToOrganizer.Checked;
            }
            WritePartCounter(partcounter);

            List<string> cno = new List<string>();
            for (int i = 0; i < CustomerCombo.Items.Count; ++i)
            {
                cno.Add(CustomerCombo.Items[i].ToString());
            }
            try
            {
                File.WriteAllLines(CoreAPI.PathShared + @"\Customer.txt", cno.ToArray());
            }
            catch (Exception exc)
            {
            }

            List<string> scr = new List<string>();
            // Starts at 1 so the "None" placeholder is not saved as a script.
            for (int i = 1; i < Scripts.Items.Count; ++i)
            {
                scr.Add(Scripts.Items[i].ToString());
            }
            try
            {
                File.WriteAllLines(CoreAPI.PathShared + @"\Script.txt", scr.ToArray());
            }
            catch (Exception exc)
            {
            }

        }

        /// <summary>
        /// Записывает в файл значение счётчика деталей
        /// </summary>
        /// <param name="cnt"></param>
        static private void WritePartCounter(int cnt)
        {
            string path = CoreAPI.PathShared + @"\PartCounter";
            try
            {
                File.WriteAllText(path, cnt.ToString());
            }
            catch (Exception exc)
            {
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // The text filter only matters when texts are used as names.
            TextFilter.Enabled = checkBox1.Checked;
        }

        private void TextFilter_Click(object sender, EventArgs e)
        {
            // After the filter dialog is confirmed, the pattern is reloaded from the TextFilter
            // user setting into the static string.
            if (CreatePartNameFilterMapForm.Apply())
            {
                using (UserConfig cd = new UserConfig(CamAPI.AppName, false, false))
                {
                    TextFilterString = cd.String("TextFilter", "");
                }
            }
            TextFilter.ForeColor = string.IsNullOrWhiteSpace(TextFilterString) ? Color.Red : Color.Green;
        }

        /// <summary>
        /// Widens the drop-down to fit the widest item, adding the scrollbar width when the items
        /// exceed MaxDropDownItems; it never narrows it. Example: width 120, widest text 150, 12
        /// items against 8 allowed and a 17-pixel scrollbar gives 167.
        /// </summary>
        private void CustomerCombo_DropDown(object sender, EventArgs e)
        {
            ComboBox senderComboBox = (ComboBox)sender;
            int width = senderComboBox.DropDownWidth;
            Graphics g = senderComboBox.CreateGraphics();
            Font font = senderComboBox.Font;
            int vertScrollBarWidth =
                (senderComboBox.Items.Count > senderComboBox.MaxDropDownItems)
                ? SystemInformation.VerticalScrollBarWidth : 0;

            int newWidth;
            foreach (string s in ((ComboBox)sender).Items)
            {
                newWidth = (int)g.MeasureString(s, font).Width
                    + vertScrollBarWidth;
                if (width < newWidth)
                {
                    width = newWidth;
                }
            }
            senderComboBox.DropDownWidth = width;
        }

        private void button5_Click(object sender, EventArgs e)
        {
            // Opens the contour-cut settings dialog on its own, for editing the settings used when
            // toolpaths are created.
            using (var dlg = new ContourCutForm(true))
            {
                dlg.ShowDialog();
            }
        }

        private void CreateToolpath_CheckedChanged(object sender, EventArgs e)
        {
            button5.Enabled = CreateToolpath.Checked;
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            // Gray one-pixel border around the preview.
            ControlPaint.DrawBorder(e.Graphics, pictureBox1.ClientRectangle,
                           Color.Gray, ButtonBorderStyle.Solid);
        }

        private void UserVariablesBtn_Click(object sender, EventArgs e)
        {
            // Edits the five user values in place through ref parameters.
            UserVariablesForm.Apply(ref User1, ref User2, ref User3, ref User4, ref User5);
        }

        private void Scripts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The placeholder at index 0 has no file, so it can be neither edited nor removed.
            EditScriptBtn.Enabled = Scripts.SelectedIndex > 0;
            RemoveScriptBtn.Enabled = Scripts.SelectedIndex > 0;
        }

        /// <summary>
        /// Opens the selected script file in the Lisp editor, or shows a message if the file is
        /// missing.
        /// </summary>
        private void EditScriptBtn_Click(object sender, EventArgs e)
        {
            if (!File.Exists(Scripts.Text))
            {
                MessageBox.Show(LTF.FileNotFound);
                return;
            }
            var engine = new DORROTRALispEngine();
            var f = Cam2d2.LispEditor.LispEditForm3.CreateForAppEdit(engine, null, Scripts.Text);
            f.ShowDialog();
        }

        /// <summary>
        /// CheckFileExists is off, so a new name can be chosen; the file is then created empty. It
        /// is added to the list only if it exists afterwards, and a failed creation is ignored.
        /// </summary>
        private void AddScriptBtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Lisp File (*.lsp)|*.lsp|All Files (*.*)|*.*";
            dlg.DefaultExt = ".lsp";
            dlg.CheckFileExists = false;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    if (!File.Exists(dlg.FileName)) File.Create(dlg.FileName).Dispose();
                }
                catch (Exception exc)
                {
                }
                if (File.Exists(dlg.FileName))
                {
                    int i = Scripts.Items.Add(dlg.FileName);
                    Scripts.SelectedIndex = i;
                }
            }
        }

        /// <summary>
        /// Removes the selected script and selects the entry at the same position, or the previous
        /// one when the last was removed.
        /// </summary>
        private void RemoveScriptBtn_Click(object sender, EventArgs e)
        {
            int i = Scripts.SelectedIndex;
            if (i < 0) return;
            Scripts.Items.RemoveAt(i);
            if (i >= Scripts.Items.Count) i--;
            if (i >= 0) Scripts.SelectedIndex = i;
        }

        private void GeometryOptimization_CheckedChanged(object sender, EventArgs e)
        {
            OptDiam.Enabled = GeometryOptimization.Checked;
        }

        /// <summary>
        /// Warns when the optimisation diameter is not larger than the machine's tool diameter.
        /// </summary>
        private void OptDiam_Validated(object sender, EventArgs e)
        {
            if (OptDiam.Value <= machine.ToolDiameter)
                MessageBox.Show("Warning: Control the result! Max tool compensation is not accomplished.");
        }

        private void ColorBtn_MouseDown(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Opens the colour picker, starting from the explicit colour if one is set, otherwise red.
        /// On confirm, the button shows the colour and its text is cleared, which marks it as
        /// explicit.
        /// </summary>
        private void ColorColor(object sender, EventArgs e)
        {
            int cll = CadColor.Red;
            if (ColorBtn.Text == "")
                cll = ColorUtil.ColorToDORROTRAInt(ColorBtn.BackColor);
            if (ColorForm.SelectColor(DALVEREX.DORROTRA.LTF.Color, true, cancancel: true, ref cll))
            {
                ColorBtn.BackColor = ColorUtil.DORROTRAIntToColor(cll);
                ColorBtn.Text = "";
            }
        }

        /// <summary>
        /// Restores automatic colour: default background and the Automatic caption.
        /// </summary>
        private void ColorAuto(object sender, EventArgs e)
        {
            ColorBtn.BackColor = SystemColors.Control;
            ColorBtn.Text = DALVEREX.DORROTRA.LTF.Automatic;
        }

        /// <summary>
        /// Toggles the colour state. An explicit colour reverts to automatic at once; otherwise the
        /// picker opens, starting at red.
        /// </summary>
        private void ColorBtn_Click(object sender, EventArgs e)
        {
            groupBox2.Focus();
            if (ColorBtn.Text == "")
            {
                ColorBtn.BackColor = SystemColors.Control;
                ColorBtn.Text = DALVEREX.DORROTRA.LTF.Automatic;
                return;
            }
            int cll = CadColor.Red;
            if (ColorForm.SelectColor(DALVEREX.DORROTRA.LTF.Color, true, cancancel: true, ref cll))
            {
                ColorBtn.BackColor = ColorUtil.DORROTRAIntToColor(cll);
                ColorBtn.Text = "";
            }
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Child controls, created and laid out in InitializeComponent.
        /// </summary>
        private Button OK;
        private Button Cancel;
        private TextBox PartNameEdit;
        private CheckBox checkBox1;
        private DateTimePicker dateTimePicker1;
        private Button button3;
        private CheckBox GeometryOptimization;
        private PictureBox pictureBox1;
        private Button button1;
        private QualityCombo qualityCombo1;
        private Label label4;
        /// <summary>
        /// Manual part quantity: whole numbers, minimum 1.
        /// </summary>
        private UniEdit uniEdit1;
        private CheckBox AutoQuantity;
        private CheckBox CurveFit;
        private CheckBox CreateToolpath;
        private QualityCombo qualityCombo2;
        private Label label2;
        private ComboBox CustomerCombo;
        private Button button2;
        private Button button4;
        private QualityCombo qualityCombo3;
        private Label label6;
        private CheckBox AddToOrganizer;
        private Button TextFilter;
        private Button button5;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Label label3;
        private Label label7;
        private Label label1;
        private GroupBox groupBox3;
        private Button UserVariablesBtn;
        private Button RemoveScriptBtn;
        private Button AddScriptBtn;
        private ComboBox Scripts;
        private Button EditScriptBtn;
        private Label label5;
        /// <summary>
        /// Optimisation diameter, edited in millimetres or in inches in US mode, minimum 0.
        /// </summary>
        private UniEdit OptDiam;
        /// <summary>
        /// Empty text means an explicit colour is chosen; the Automatic caption means automatic
        /// colouring.
        /// </summary>
        private Button ColorBtn;
        private Label label8;

        /// <summary>
        /// Standard designer dispose: releases components when disposing, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout and event wiring. OK runs button1_Click, button1 runs button1_Click_1,
        /// and Cancel closes with DialogResult.Cancel. AcceptButton and CancelButton bind Enter and
        /// Esc. The form's Load, Shown and FormClosing are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreatePartForm));
            this.OK = new Button();
            this.Cancel = new Button();
            this.PartNameEdit = new TextBox();
            this.checkBox1 = new CheckBox();
            this.dateTimePicker1 = new DateTimePicker();
            this.button3 = new Button();
            this.GeometryOptimization = new CheckBox();
            this.label4 = new Label();
            this.AutoQuantity = new CheckBox();
            this.pictureBox1 = new PictureBox();
            this.button1 = new Button();
            this.CurveFit = new CheckBox();
            this.CreateToolpath = new CheckBox();
            this.label2 = new Label();
            this.CustomerCombo = new ComboBox();
            this.button2 = new Button();
            this.button4 = new Button();
            this.label6 = new Label();
            this.AddToOrganizer = new CheckBox();
            this.TextFilter = new Button();
            this.button5 = new Button();
            this.groupBox1 = new GroupBox();
            this.groupBox2 = new GroupBox();
            this.ColorBtn = new Button();
            this.label8 = new Label();
            this.UserVariablesBtn = new Button();
            this.label3 = new Label();
            this.label7 = new Label();
            this.label1 = new Label();
            this.uniEdit1 = new UniEdit();
            this.groupBox3 = new GroupBox();
            this.OptDiam = new UniEdit();
            this.qualityCombo3 = new QualityCombo();
            this.qualityCombo1 = new QualityCombo();
            this.qualityCombo2 = new QualityCombo();
            this.RemoveScriptBtn = new Button();
            this.AddScriptBtn = new Button();
            this.Scripts = new ComboBox();
            this.EditScriptBtn = new Button();
            this.label5 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // OK
            // 
            resources.ApplyResources(this.OK, "OK");
            this.OK.Name = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new EventHandler(this.button1_Click);
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // PartNameEdit
            // 
            resources.ApplyResources(this.PartNameEdit, "PartNameEdit");
            this.PartNameEdit.Name = "PartNameEdit";
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Format = DateTimePickerFormat.Short;
            resources.ApplyResources(this.dateTimePicker1, "dateTimePicker1");
            this.dateTimePicker1.Name = "dateTimePicker1";
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // GeometryOptimization
            // 
            resources.ApplyResources(this.GeometryOptimization, "GeometryOptimization");
            this.GeometryOptimization.Checked = true;
            this.GeometryOptimization.CheckState = CheckState.Checked;
            this.GeometryOptimization.Name = "GeometryOptimization";
            this.GeometryOptimization.UseVisualStyleBackColor = true;
            this.GeometryOptimization.CheckedChanged += new EventHandler(this.GeometryOptimization_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // AutoQuantity
            // 
            resources.ApplyResources(this.AutoQuantity, "AutoQuantity");
            this.AutoQuantity.Name = "AutoQuantity";
            this.AutoQuantity.UseVisualStyleBackColor = true;
            this.AutoQuantity.CheckedChanged += new EventHandler(this.AutoQuantity_CheckedChanged);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new PaintEventHandler(this.pictureBox1_Paint);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click_1);
            // 
            // CurveFit
            // 
            resources.ApplyResources(this.CurveFit, "CurveFit");
            this.CurveFit.Checked = true;
            this.CurveFit.CheckState = CheckState.Checked;
            this.CurveFit.Name = "CurveFit";
            this.CurveFit.UseVisualStyleBackColor = true;
            // 
            // CreateToolpath
            // 
            resources.ApplyResources(this.CreateToolpath, "CreateToolpath");
            this.CreateToolpath.Name = "CreateToolpath";
            this.CreateToolpath.UseVisualStyleBackColor = true;
            this.CreateToolpath.CheckedChanged += new EventHandler(this.CreateToolpath_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // CustomerCombo
            // 
            this.CustomerCombo.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.CustomerCombo.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.CustomerCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.CustomerCombo.FormattingEnabled = true;
            resources.ApplyResources(this.CustomerCombo, "CustomerCombo");
            this.CustomerCombo.Name = "CustomerCombo";
            this.CustomerCombo.Sorted = true;
            this.CustomerCombo.DropDown += new EventHandler(this.CustomerCombo_DropDown);
            // 
            // button2
            // 
            this.button2.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Image = StdBtnIcons.remove1;
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // button4
            // 
            this.button4.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.button4, "button4");
            this.button4.Image = StdBtnIcons.add1;
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // AddToOrganizer
            // 
            resources.ApplyResources(this.AddToOrganizer, "AddToOrganizer");
            this.AddToOrganizer.Name = "AddToOrganizer";
            this.AddToOrganizer.UseVisualStyleBackColor = true;
            // 
            // TextFilter
            // 
            this.TextFilter.ForeColor = Color.Red;
            resources.ApplyResources(this.TextFilter, "TextFilter");
            this.TextFilter.Name = "TextFilter";
            this.TextFilter.UseVisualStyleBackColor = true;
            this.TextFilter.Click += new EventHandler(this.TextFilter_Click);
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new EventHandler(this.button5_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.TextFilter);
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.PartNameEdit);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.ColorBtn);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.UserVariablesBtn);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.AutoQuantity);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.uniEdit1);
            this.groupBox2.Controls.Add(this.dateTimePicker1);
            this.groupBox2.Controls.Add(this.AddToOrganizer);
            this.groupBox2.Controls.Add(this.CustomerCombo);
            this.groupBox2.Controls.Add(this.button2);
            this.groupBox2.Controls.Add(this.button4);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // ColorBtn
            // 
            resources.ApplyResources(this.ColorBtn, "ColorBtn");
            this.ColorBtn.Name = "ColorBtn";
            this.ColorBtn.UseVisualStyleBackColor = true;
            this.ColorBtn.Click += new EventHandler(this.ColorBtn_Click);
            this.ColorBtn.MouseDown += new MouseEventHandler(this.ColorBtn_MouseDown);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // UserVariablesBtn
            // 
            resources.ApplyResources(this.UserVariablesBtn, "UserVariablesBtn");
            this.UserVariablesBtn.Name = "UserVariablesBtn";
            this.UserVariablesBtn.UseVisualStyleBackColor = true;
            this.UserVariablesBtn.Click += new EventHandler(this.UserVariablesBtn_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // uniEdit1
            // 
            this.uniEdit1.DecimalPlaces = 0;
            this.uniEdit1.DefaultColor = Color.Blue;
            this.uniEdit1.EditValue = 1D;
            resources.ApplyResources(this.uniEdit1, "uniEdit1");
            this.uniEdit1.MaxValueEnabled = true;
            this.uniEdit1.MinValue = 1D;
            this.uniEdit1.MinValueEnabled = true;
            this.uniEdit1.Name = "uniEdit1";
            this.uniEdit1.SuffixMode = true;
            this.uniEdit1.TextBackColor = SystemColors.Window;
            this.uniEdit1.TextForeColor = SystemColors.WindowText;
            this.uniEdit1.Value = 1D;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.OptDiam);
            this.groupBox3.Controls.Add(this.GeometryOptimization);
            this.groupBox3.Controls.Add(this.CurveFit);
            this.groupBox3.Controls.Add(this.CreateToolpath);
            this.groupBox3.Controls.Add(this.button5);
            this.groupBox3.Controls.Add(this.qualityCombo3);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.qualityCombo1);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.qualityCombo2);
            this.groupBox3.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // OptDiam
            // 
            this.OptDiam.DefaultColor = Color.Blue;
            this.OptDiam.EditUnit = UnitType.Millimeter;
            this.OptDiam.EditValue = 0D;
            resources.ApplyResources(this.OptDiam, "OptDiam");
            this.OptDiam.MinValue = 0D;
            this.OptDiam.MinValueEnabled = true;
            this.OptDiam.Name = "OptDiam";
            this.OptDiam.SuffixMode = true;
            this.OptDiam.TextBackColor = SystemColors.Window;
            this.OptDiam.TextForeColor = SystemColors.WindowText;
            this.OptDiam.USEditUnit = UnitType.Inch;
            this.OptDiam.Validated += new EventHandler(this.OptDiam_Validated);
            // 
            // qualityCombo3
            // 
            resources.ApplyResources(this.qualityCombo3, "qualityCombo3");
            this.qualityCombo3.Name = "qualityCombo3";
            this.qualityCombo3.SelectedQuality = Quality.Medium;
            // 
            // qualityCombo1
            // 
            resources.ApplyResources(this.qualityCombo1, "qualityCombo1");
            this.qualityCombo1.Name = "qualityCombo1";
            this.qualityCombo1.SelectedQuality = Quality.Medium;
            // 
            // qualityCombo2
            // 
            resources.ApplyResources(this.qualityCombo2, "qualityCombo2");
            this.qualityCombo2.Name = "qualityCombo2";
            this.qualityCombo2.SelectedQuality = Quality.Medium;
            // 
            // RemoveScriptBtn
            // 
            this.RemoveScriptBtn.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.RemoveScriptBtn, "RemoveScriptBtn");
            this.RemoveScriptBtn.Image = StdBtnIcons.remove1;
            this.RemoveScriptBtn.Name = "RemoveScriptBtn";
            this.RemoveScriptBtn.UseVisualStyleBackColor = true;
            this.RemoveScriptBtn.Click += new EventHandler(this.RemoveScriptBtn_Click);
            // 
            // AddScriptBtn
            // 
            this.AddScriptBtn.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.AddScriptBtn, "AddScriptBtn");
            this.AddScriptBtn.Image = StdBtnIcons.add1;
            this.AddScriptBtn.Name = "AddScriptBtn";
            this.AddScriptBtn.UseVisualStyleBackColor = true;
            this.AddScriptBtn.Click += new EventHandler(this.AddScriptBtn_Click);
            // 
            // Scripts
            // 
            this.Scripts.DropDownStyle = ComboBoxStyle.DropDownList;
            this.Scripts.FormattingEnabled = true;
            resources.ApplyResources(this.Scripts, "Scripts");
            this.Scripts.Name = "Scripts";
            this.Scripts.SelectedIndexChanged += new EventHandler(this.Scripts_SelectedIndexChanged);
            // 
            // EditScriptBtn
            // 
            this.EditScriptBtn.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.EditScriptBtn, "EditScriptBtn");
            this.EditScriptBtn.Image = StdBtnIcons.Edit;
            this.EditScriptBtn.Name = "EditScriptBtn";
            this.EditScriptBtn.UseVisualStyleBackColor = true;
            this.EditScriptBtn.Click += new EventHandler(this.EditScriptBtn_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // CreatePartForm
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.EditScriptBtn);
            this.Controls.Add(this.Scripts);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.RemoveScriptBtn);
            this.Controls.Add(this.AddScriptBtn);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreatePart";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.CreatePart_FormClosing);
            this.Load += new EventHandler(this.CreatePart_Load);
            this.Shown += new EventHandler(this.CreatePart_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
