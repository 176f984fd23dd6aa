/*
 * Gives the CAM commands one static entry point. It reads the machine and material stored in the
 * current drawing, and can prompt for them. It builds sheets and parts, finds sheets, parts and
 * cut orders in model space, and tests whether a part lies on a sheet by checking one point. It
 * also merges parts and refreshes CAM entities after settings change. The process-wide settings in
 * camvars are loaded from and saved to an XML file. The per-drawing settings are read through
 * Variables. Selection helpers wrap arbitrary regions in temporary sketch entities so the user can
 * pick them, then map each pick back to its source object.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Turtle;
using Ionic.Zip;

namespace Cam2d2 {

    public static class CamAPI {
        /// <summary>
        /// Process-wide settings shared by all drawings, unlike Variables, which lives in each
        /// drawing. LoadSystemVariables replaces it as a whole and SaveSystemVariables writes it
        /// out. Until a file is loaded it holds a freshly constructed default instance.
        /// </summary>
        static CAMSystemVariables camvars = new CAMSystemVariables();


        /// <summary>
        /// Reads the current drawing's machine and material. If either is missing, or the selected
        /// thickness is not available for the machine type, MacMatForm2 is shown prefilled with
        /// what exists, and the choices are stored only on OK. True means both are set and
        /// compatible. With no current drawing it returns false with null outs. A cancelled dialog
        /// or a still-unusable pair also gives false, possibly with non-null outs.
        /// </summary>
        public static bool GetMatMac(out Material2 mat, out Machine2 mac) {
            mat = null;
            mac = null;
            // With no drawing, or no CAMVariables object in it, there is nowhere to store a
            // choice, so no dialog is shown.
            if (Variables == null)
                return false;

            mac = Variables.Mac2;
            mat = Variables.Mat2;
            if (mat == null || mac == null || !mat.SelectedThickness.AvailableForType(mac.Type)) {
                MacMatForm2 f = new MacMatForm2(mac, mat);
                if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    Variables.Mac2 = f.SelectedMachine;
                    Variables.Mat2 = f.SelectedMaterial;
                }

            }
            // Read again because the dialog writes its choices into Variables, not into the outs,
            // and then checked again against the same rule.
            mac = Variables.Mac2;
            mat = Variables.Mat2;
            if (mat == null || mac == null || !mat.SelectedThickness.AvailableForType(mac.Type))
                return false;

            return true;
        }

        /// <summary>
        /// Builds the stock-sheet library file name from material, quality and displayed thickness.
        /// It picks the metric or imperial folder from the drawing's unit system and loads the file
        /// through the path overload. When no valid machine/material pair can be had, it returns an
        /// empty list, possibly after prompting the user.
        /// </summary>
        public static List<EntitySheet> GetDBSheets() {
            List<EntitySheet> res = new List<EntitySheet>();


            Machine2 mac;
            Material2 mat;
            if (!GetMatMac(out mat, out mac))
                return res;

            // Colons and the micro sign are then replaced by underscores, so a name such as
            // Mat_Q_1:5.DIG becomes Mat_Q_1_5.DIG. A colon is not allowed in a Windows file name.
            string file = mat.Name + "_" + mat.SelectedQuality.Name + "_" + mat.DisplayThickness(CoreAPI.CurrentDrawing) + ".DIG";
            file = file.Replace(":", "_");
            file = file.Replace("µ", "_");
            // Any unit system other than Metric selects the imperial folder.
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            string path = CoreAPI.PathShared + @"DB\sheets\Metric\" + file;
            if (!metric)
                path = CoreAPI.PathShared + @"DB\sheets\imperial\" + file;

            return GetDBSheets(path);
        }

        /// <summary>
        /// Reads a DIG file into a scratch Drawing that is never added to the document, then
        /// collects the sheets found in its model space. A missing file yields an empty list rather
        /// than an exception.
        /// </summary>
        public static List<EntitySheet> GetDBSheets(string path) {
            List<EntitySheet> res = new List<EntitySheet>();
            if (!File.Exists(path))
                return res;

            Stream str = File.Open(path, FileMode.Open, FileAccess.Read);
            Drawing dobj = new Drawing();
            Extents2d ext = new Extents2d();
            Point2d centerpt;
            FileReaderDIG dig = new FileReaderDIG();
            // The extents and centre point are outputs filled by the reader and are not used
            // afterwards.
            dig.ReadStream(str, dobj, dobj.ModelSpace, ref ext, out centerpt, true);

            str.Close();

            CoreAPI.TraverseEntities(dobj.ModelSpace.Data, delegate (LinkListNode<Entity> ent) {
                EntitySheet s = ent.Data as EntitySheet;
                if (s != null) {
                    // A new EntitySheet is built from each found sheet, so the list holds new
                    // entities rather than the scratch drawing's own objects.
                    res.Add(new EntitySheet(s));
                }
            });

            return res;
        }

        /// <summary>
        /// Groups part instances by the guid of their PartDef, skipping non-part nodes. Each pair
        /// holds the first instance met for that definition as its representative, plus every
        /// instance sharing the guid in input order. Example: instances A1, B1, A2 of definitions A
        /// and B give (A1, [A1, A2]) and (B1, [B1]).
        /// </summary>
        internal static List<Pair<EntityPart, List<EntityPart>>> CountParts(List<LinkListNode<Entity>> parts) {

            Dictionary<Guid, List<EntityPart>> dict = new Dictionary<Guid, List<EntityPart>>();
            Dictionary<EntityPart, Guid> dictguid = new Dictionary<EntityPart, Guid>();

            foreach (LinkListNode<Entity> p in parts) {
                if (p.Data is EntityPart) {
                    EntityPart epart = p.Data as EntityPart;
                    PartDef part = epart.Part.Part;
                    if (!dict.ContainsKey(part.guid)) {
                        dict[part.guid] = new List<EntityPart>();
                        // Only the first instance per guid is recorded here, which is what makes
                        // it the representative of its group.
                        dictguid[epart] = part.guid;
                    }
                    dict[part.guid].Add(epart);
                }
            }
            List<Pair<EntityPart, List<EntityPart>>> r = new List<Pair<EntityPart, List<EntityPart>>>();
            foreach (KeyValuePair<EntityPart, Guid> p in dictguid)
                r.Add(new Pair<EntityPart, List<EntityPart>>(p.Key, dict[p.Value]));

            return r;
        }

        /// <summary>
        /// Wraps the single polygon in a one-member Region2d and delegates to the region overload.
        /// </summary>
        public static LinkListNode<Entity> CreateSheet(Poly2d pl, double collar = 0, string name = "") {
            return CreateSheet(new Region2d { pl }, collar, name);
        }

        /// <summary>
        /// Creates a sheet with its label hidden, the default sheet text height from system
        /// variables and clamp zones off. It adds the sheet to the current drawing and returns the
        /// new node. The collar goes to the EntitySheet constructor unchanged.
        /// </summary>
        public static LinkListNode<Entity> CreateSheet(Region2d g, double collar = 0, string name = "") {
            Entity ent = new EntitySheet(name, g, collar);

            EntitySheet sheet = (EntitySheet)ent;
            sheet.ShowText = false;
            sheet.TextHeight = SystemVariables.DefaultSheetTextHeight;
            sheet.UseClampZones = false;

            return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ent);
        }

        /// <summary>
        /// Makes parts from a region without showing a dialog. Name, quantity and customer defaults
        /// come from system variables, and the date defaults to now. Cut, marking and engraving
        /// qualities and the delete-regions flag come from the stored user config. The geometry
        /// option is the one CreatePartForm remembers for this drawing, and partnametext may then
        /// override some of these.
        /// </summary>
        public static List<LinkListNode<Entity>> CreatePartAuto(Region2d reg, string partnametext = "") {
            Material2 mat;
            Machine2 mac;

            // Never prompts. When the drawing has no machine or material, new default objects are
            // used.
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            string defname = SystemVariables.DefaultPartName;
            int defqty = SystemVariables.PartQuantity;
            DateTime defdate = DateTime.Now;
            string defcust = SystemVariables.DefaultCustomerName;
            int cutq = 0;
            int markq = 0;
            int engraveq = 0;
            bool deletergns = false;
            // Load last used values.
            using (UserConfig ucfg = new UserConfig("damask_cut", false, false)) {
                // Stored values are integers, cast to Quality when passed on. 2 is the fallback
                // when a key is absent.
                cutq = ucfg.Int("quality", 2);
                markq = ucfg.Int("quality_marking", 2);
                engraveq = ucfg.Int("qualify_engraving", 2);
                deletergns = ucfg.Bool("delete_regions", false);
            }


            // True unless CreatePartForm has stored an option for the current drawing.
            bool g = true;
            if (CreatePartForm.geometryopt.ContainsKey(CoreAPI.CurrentDrawing))
                g = CreatePartForm.geometryopt[CoreAPI.CurrentDrawing];

            bool curvefit = SystemVariables.CurveFit;

            bool usetextnames = SystemVariables.UseTextAsName;


            // Any text except the literal (none), an empty string included, goes through the
            // parser. Only the fields it returns override the defaults. Text-as-name is switched
            // off in every such case, because the name now comes from partnametext or the default.
            if (partnametext != "(none)") {

                string custom = null;
                int? qty;
                string cust = null;
                DateTime? dt;
                CreatePartNameFilterMapForm.Parse(partnametext, out custom, out qty, out cust, out dt);
                if (custom != null)
                    defname = custom;
                if (qty.HasValue)
                    defqty = qty.Value;
                if (cust != null)
                    defcust = cust;
                if (dt.HasValue)
                    defdate = dt.Value;

                usetextnames = false;
            }

            return CreatePartForm.Apply(defname, reg, false, mac, defqty, g, defcust, defdate,
                curvefit, null, (Quality)cutq, (Quality)markq, (Quality)engraveq, deletergns, SystemVariables.CreateToolpath, usetextnames);
        }

        /// <summary>
        /// Creates parts with fixed settings rather than the stored ones: medium qualities for all
        /// three operations, customer (none), no curve fitting, no toolpath, regions kept and text
        /// names off. It uses the current machine, or a default one if none is set.
        /// </summary>
        public static List<LinkListNode<Entity>> CreatePart(Region2d reg, int qty = 1, string name="") {
            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            return CreatePartForm.Apply(name, reg, false, mac, qty, false, "(none)", DateTime.Now,
                false, null, Quality.Medium, Quality.Medium, Quality.Medium, false, false, false);
        }
        /// <summary>
        /// Takes element 0 of the created list, so Apply must return at least one node for the
        /// polygon or this throws.
        /// </summary>
        public static LinkListNode<Entity> CreatePart(Poly2d pl, int qty = 1, string name = "") {
            return CreatePart(new Region2d() { pl }, qty, name)[0];
        }

        /// <summary>
        /// Collects the sheet entities themselves, not their nodes, from the current model space.
        /// </summary>
        public static List<EntitySheet> FindAllSheets() {
            List<EntitySheet> sheets = new List<EntitySheet>();
            CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate (LinkListNode<Entity> ent) {
                EntitySheet s = ent.Data as EntitySheet;
                if (s != null)
                    sheets.Add(s);
            });
            return sheets;
        }
        /// <summary>
        /// Distinct part definitions used in the drawing. A definition is skipped if the same
        /// object or its guid was already taken, so two PartDef objects sharing a guid count once,
        /// and the first one met is kept.
        /// </summary>
        public static List<PartDef> FindAllPartDefs(bool voidparts = false) {
            Set<Guid> added = new Set<Guid>();
            Set<PartDef> r = new Set<PartDef>();

            foreach (LinkListNode<Entity> n in FindAllParts()) {
                PartDef p = (n.Data as EntityPart).Part.Part;
                if (p.VoidPart && !voidparts)
                    continue;
                if (r.Contains(p) || added.Contains(p.guid))
                    continue;
                r.Add(p);
                added.Add(p.guid);
            }
            return r.ToList();
        }
        /// <summary>
        /// For one sheet, returns one pair per part definition that has instances inside it. The
        /// pair holds a representative instance and the summed Tools.Count of those instances. Each
        /// matching instance is also appended to allpartsinsheet, which the caller must pass
        /// non-null. Example: two instances with 2 and 3 tools give a count of 5.
        /// </summary>
        public static List<Pair<EntityPart, int>> FindAllPartsOnSheet(EntitySheet sht, bool voidparts, List<EntityPart> allpartsinsheet) {
            // The sheet's extents are read once here so that each IsPartInsideSheet call can run
            // its cheap box test before the exact one.
            Pair<EntitySheet, Extents2d> sheet = new Pair<EntitySheet, Extents2d>(sht, sht.Extents);

            Dictionary<Guid, Pair<EntityPart, int>> res = new Dictionary<Guid, Pair<EntityPart, int>>();
            foreach (LinkListNode<Entity> n in FindAllParts()) {
                EntityPart p = n.Data as EntityPart;
                PartDef part = p.Part.Part;
                if (part.VoidPart && !voidparts)
                    continue;
                if (!IsPartInsideSheet(p, sheet))
                    continue;
                allpartsinsheet.Add(p);
                if (!res.ContainsKey(part.guid))
                    res[part.guid] = new Pair<EntityPart, int>(p, 0);
                res[part.guid].Second += (p.Tools.Count);
            }

            List<Pair<EntityPart, int>> r = new List<Pair<EntityPart, int>>();
            foreach (KeyValuePair<Guid, Pair<EntityPart, int>> n in res) {
                r.Add(new Pair<EntityPart, int>(n.Value.First, n.Value.Second));
            }
            return r;
        }

        /// <summary>
        /// Returns the nodes of parts inside the sheet, then parts outside it that share a cut
        /// order with those parts, then the cut orders themselves, each node once. Any cut order
        /// touching a part on the sheet pulls in all of its parts, so the result may reach past the
        /// sheet.
        /// </summary>
        public static List<LinkListNode<Entity>> FindAllEntityPartsAndCutordersOnSheet(EntitySheet sht, bool voidparts = false) {
            Pair<EntitySheet, Extents2d> sheet = new Pair<EntitySheet, Extents2d>(sht, sht.Extents);

            List<LinkListNode<Entity>> res = new List<LinkListNode<Entity>>();
            Set<LinkListNode<Entity>> catmp = new Set<LinkListNode<Entity>>();
            Set<LinkListNode<Entity>> paradded = new Set<LinkListNode<Entity>>();

            foreach (LinkListNode<Entity> n in CamAPI.FindAllParts()) {
                EntityPart p = n.Data as EntityPart;
                PartDef part = p.Part.Part;
                if (part.VoidPart && !voidparts)
                    continue;
                if (!IsPartInsideSheet(p, sheet))
                    continue;
                // CutOrderOfPart gives the first cut order whose nodes reference this exact node,
                // or null.
                LinkListNode<Entity> c = CamAPI.CutOrderOfPart(n);
                if (c != null)
                    catmp.Add(c);
                res.Add(n);
                paradded.Add(n);
            }

            // Parts of the collected cut orders come after the directly found parts. paradded
            // prevents a part from being listed twice, and cut-order nodes without a part are
            // ignored.
            foreach (LinkListNode<Entity> n in catmp.ToList()) {
                EntityCutOrder eco = n.Data as EntityCutOrder;
                foreach (CutOrderNode cur in eco.Nodes) {
                    if (cur.PartNode != null) {
                        if (!paradded.Contains(cur.PartNode)) {
                            res.Add(cur.PartNode);
                            paradded.Add(cur.PartNode);
                        }
                    }
                }
            }

            // Cut orders are appended last, after all part nodes.
            res.AddRange(catmp.ToList());

            return res;
        }

        /// <summary>
        /// Walks the current model space and returns the nodes of part entities. Void parts are
        /// included only when voidparts is true.
        /// </summary>
        public static List<LinkListNode<Entity>> FindAllParts(bool voidparts = false) {
            List<LinkListNode<Entity>> parts = new List<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate (LinkListNode<Entity> ent) {
                EntityPart p = ent.Data as EntityPart;
                if (p != null) {
                    if (voidparts || !p.Part.Part.VoidPart)
                        parts.Add(ent);
                }
            });
            return parts;
        }

        /// <summary>
        /// Largest tool diameter for the current machine and material, or defaults if unset. It
        /// starts from the machine's maximum, replaced by the thickness's plasma value on a plasma
        /// machine, then raised to the machine's tool diameter if that is larger. Example: maximum
        /// 10, plasma value 6 and tool diameter 8 on a plasma machine give 8.
        /// </summary>
        public static double MaxToolDiameter() {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            double res = mac.MaxToolDiameter;
            if (mac.Type == MachineType.PLASMA)
                res = mat.SelectedThickness.PlasmaMaxToolDiameter;
            if (mac.ToolDiameter > res)
                res = mac.ToolDiameter;


            return res;
        }

        /// <summary>
        /// Merges part and joinparts into a new EntityPart with a fresh PartDef. The first pass
        /// finds the world extents of all the sources' geometry. Each source is then copied through
        /// its own matrix combined with a shift that puts those extents' lower-left corner at the
        /// origin. The result's matrix is the inverse shift, so the merged part appears where the
        /// sources were. part is appended to the caller's joinparts list.
        /// </summary>
        public static EntityPart JoinParts(EntityPart part, List<EntityPart> joinparts) {

            Extents2d ext = new Extents2d();
            foreach (EntityPart p in joinparts) {
                foreach (PartPoly pl in p.Part.Part.Geometry) {
                    PartPoly pl2 = new PartPoly(pl, true);
                    pl2.Transform(p.Matrix);
                    ext.Append(pl2.Extents);
                }
            }
            foreach (PartPoly pl in part.Part.Part.Geometry) {
                PartPoly pl2 = new PartPoly(pl, true);
                pl2.Transform(part.Matrix);
                ext.Append(pl2.Extents);
            }


            EntityPart res = new EntityPart(new PartInstance(new PartDef()), new Matrix2d());

            // Example: world extents starting at (100, 50) give a shift of (-100, -50), and
            // m.Inverse at the end places the merged part back at (100, 50).
            Matrix2d m = Matrix2d.CreateTranslation(-ext.Left, -ext.Bottom);

            // part goes last, so its operation indexes are offset by the counts of all the other
            // sources.
            joinparts.Add(part);

            foreach (EntityPart ep in joinparts) {
                // List sizes before this source is copied; they become the offsets for its
                // operation indexes.
                int ggeo = res.Part.Part.Geometry.Count;
                int gatt = res.Part.Part.AttachedObjects.Count;
                int gotr = res.Part.Part.OtherObjects.Count;
                // Combines the source's own placement with the shift to the common origin; every
                // copied object of this source uses it.
                Matrix2d pm = ep.Matrix * m;
                foreach (PartPoly pl in ep.Part.Part.Geometry) {
                    PartPoly pl2 = new PartPoly(pl, true);
                    pl2.Transform(pm);
                    res.Part.Part.Geometry.Add(pl2);
                    ext.Append(pl.Extents);
                }
                foreach (Poly2d pl in ep.Part.Part.Original) {
                    Poly2d pl2 = new Poly2d(pl);
                    pl2.Transform(pm);
                    res.Part.Part.Original.Add(pl2);
                }
                foreach (PartPoly pl in ep.Part.Part.OtherObjects) {
                    PartPoly pl2 = new PartPoly(pl, true);
                    pl2.Transform(pm);
                    res.Part.Part.OtherObjects.Add(pl2);
                }
                foreach (Entity pl in ep.Part.Part.AttachedObjects) {
                    Entity pl2 = pl.Copy();
                    pl2.Transform(pm);
                    res.Part.Part.AttachedObjects.Add(pl2);
                }
                // Operations are copied and pointed at the new definition. Cut caches are
                // invalidated because their geometry has moved, while point and rapid operations
                // carry coordinates and are moved by the same matrix.
                foreach (PrepBase p in ep.Part.Operations) {
                    PrepBase pb = p.Copy();
                    pb.Part = res.Part.Part;
                    if (pb is PrepCut)
                        (pb as PrepCut).InvalidateCache();
                    if (pb is PrepPoint)
                        (pb as PrepPoint).Transform(pm);
                    if (pb is PrepRapid)
                        (pb as PrepRapid).Points.Transform(pm);
                    // Operation indexes now refer to the merged lists, so each is raised by the
                    // list size held before this source. Example: after earlier sources added 3
                    // contours, a contour operation with index 1 becomes 4. Any other source keeps
                    // its index.
                    switch (pb.Source) {
                        case CuttingSource.AttachedObject:
                            pb.Index += gatt;
                            break;
                        case CuttingSource.Contour:
                            pb.Index += ggeo;
                            break;
                        case CuttingSource.OtherObject:
                            pb.Index += gotr;
                            break;
                    }

                    res.Part.OperationsAdd(pb);
                }
            }
            res.Matrix = m.Inverse;
            // The void flag is taken from part alone, not from joinparts.
            res.Part.Part.VoidPart = part.Part.Part.VoidPart;
            return res;
        }

        /// <summary>
        /// Circular piercing gives the material's piercing diameter, plus the machine's tool
        /// diameter unless the material's selected machine type is plasma. Drilling gives the
        /// machine's drill diameter, and any other type gives 0. Example: piercing 2.0 and tool 0.3
        /// on a non-plasma setting give 2.3.
        /// </summary>
        public static double DeterminePierceDiameter(Machine2 mac, Material2 mat, PiercingType piercing) {
            double r = 0;
            if (piercing == PiercingType.Circular) {
                if (mat.SelectedMachineType == MachineType.PLASMA)
                    r = mat.PiercingDiameter; //assume plasma does not have tooldiameter
                else
                    r = mat.PiercingDiameter + mac.ToolDiameter;
            } else if (piercing == PiercingType.Drilling) {
                r = mac.DrillDiameter;
            }
            return r;
        }

        /// <summary>
        /// Maps each part-definition guid to the summed Tools.Count of its non-void instances whose
        /// test point lies inside a sheet. Definitions whose parts have geometry appear even with a
        /// count of 0. A part inside two overlapping sheets is counted once per sheet.
        /// </summary>
        public static Dictionary<Guid, int> CountPartsOnSheets() {
            Dictionary<Guid, int> res = new Dictionary<Guid, int>();
            List<Pair<EntitySheet, Extents2d>> sheets = new List<Pair<EntitySheet, Extents2d>>();
            foreach(EntitySheet s in CamAPI.FindAllSheets()) {
                // Uses the geometry's extents for the box test, whereas the single-sheet methods
                // use the sheet's Extents.
                sheets.Add(new Pair<EntitySheet, Extents2d>(s, s.Geometry.Extents));
            }
            foreach(EntityPart p in FindAllEntityPart()) {
                Region2d pl = p.ToRegion();
                // The region is cleaned and emptied polygons are removed before the empty check,
                // so parts with only degenerate geometry are skipped.
                pl.Clean();
                pl.RemoveEmptyPolys();
                if (pl.Count <= 0)
                    continue;
                if (p.Part.Part.VoidPart)
                    continue;
                PartDef part = p.Part.Part;
                if (!res.ContainsKey(part.guid))
                    res[part.guid] = 0;
                
                // The test point is the first vertex, or, when the first polygon has an edge, the
                // midpoint of its first arc offset by -0.001 to move it off the contour, where a
                // containment test would be unreliable.
                Point2d pointinpart = pl[0].Points[0];
                if(pl[0].EdgeCount>0) {
                    pointinpart = pl[0].Arc(0).Offset(-0.001).MidPoint;
                }
                foreach(Pair<EntitySheet, Extents2d> s in sheets) {
                    // The bounding-box test runs first, and the exact geometry test only when it
                    // passes.
                    if(s.Second.Contains(pointinpart) && s.First.Geometry.Contains(pointinpart)) {
                        res[part.guid] += p.Tools.Count;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// True when the part's test point lies in any of the sheets. Empty regions and void parts
        /// give false. Unlike CountPartsOnSheets, the region is not cleaned first.
        /// </summary>
        public static bool IsPartInsideSheets(EntityPart prog, List<Pair<EntitySheet, Extents2d>> sheets) {

            Region2d pl = prog.ToRegion();
            if (pl.Count <= 0)
                return false;
            if (prog.Part.Part.VoidPart)
                return false;

            Point2d pointinpart = pl[0].Points[0];
            if (pl[0].EdgeCount > 0) {
                pointinpart = pl[0].Arc(0).Offset(-0.001).MidPoint;
            }
            foreach (Pair<EntitySheet, Extents2d> s in sheets) {
                if (s.Second.Contains(pointinpart) && s.First.Geometry.Contains(pointinpart)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same point test against a single sheet. Void parts are not excluded here, so callers
        /// filter them beforehand.
        /// </summary>
        public static bool IsPartInsideSheet(EntityPart prog, Pair<EntitySheet, Extents2d> sheet) {

            Region2d pl = prog.ToRegion();
            if (pl.Count <= 0)
                return false;

            Point2d pointinpart = pl[0].Points[0];
            if (pl[0].EdgeCount > 0) {
                pointinpart = pl[0].Arc(0).Offset(-0.001).MidPoint;
            }
            if (sheet.Second.Contains(pointinpart) && sheet.First.Geometry.Contains(pointinpart)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gathers part entities, not nodes, through the parameterless TraverseEntities overload.
        /// </summary>
        private static List<EntityPart> FindAllEntityPart() {
            List<EntityPart> res = new List<EntityPart>();
            CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e) {
                if (e.Data is EntityPart)
                    res.Add(e.Data as EntityPart);
            });
            return res;
        }
        /// <summary>
        /// Refreshes CAM entities after machine, material or database changes. If MachineDB.sdb
        /// exists, parts whose DBID has no CAM_PlotDataLink row get DBID -1. Parts are then
        /// re-optimized for plasma and have their caches cleared at entity, instance and definition
        /// level. Their bevels are updated from oldthickness to the current material thickness. Cut
        /// orders and sheets only have their caches cleared.
        /// </summary>
        public static void UpdateCAMEnts(double oldthickness = -1) {
            Material2 mat;
            Machine2 mac;

            DBSQLite3 db = null;
            bool checkdb = false;
            if(File.Exists(CoreAPI.PathShared + @"DB\MachineDB.sdb")) {
                db = DBSQLite3.Create(CoreAPI.PathShared + @"DB\MachineDB.sdb");
                // checkdb gates the per-part lookups below; without the database file it stays
                // false and no query runs.
                checkdb = CoreAPI.clu("SELECT * FROM cam_plotdatalink", true, true, true);
            }

            // Stays -1 when the drawing has no material, matching the default of oldthickness.
            double newtthick = -1;
            if(Variables.Mat2!=null) {
                newtthick = Variables.Mat2.Thickness;
            }

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e) {
                if (e.Data is EntityPart) {
                    EntityPart ep = e.Data as EntityPart;
                    if(checkdb && ep.Part.Part.DBID>=0) {
                        // One query per part whose DBID is 0 or more; an empty result unlinks the
                        // part.
                        if(db.Select("SELECT * FROM CAM_PlotDataLink WHERE ID="+ep.Part.Part.DBID.ToString()).Count<=0) {
                            ep.Part.Part.DBID = -1;
                        }
                    }
                    ep.ReoptimizePlasmaPart(mat, mac);
                    ep.Uncache();
                    ep.Part.Uncache();
                    ep.Part.Part.UpdateBevel(oldthickness, newtthick);
                    ep.Part.Part.Uncache();
                }
                else if (e.Data is EntityCutOrder || e.Data is EntitySheet) {
                    e.Data.Uncache();
                }
            });
        }

        /// <summary>
        /// Never returns null outs. A missing drawing, variables object, machine or material is
        /// replaced by a new default object, and the defaults are not stored back into the drawing.
        /// </summary>
        public static void GetMatMacOrDefault(out Material2 mat, out Machine2 mac) {
            mac = null;
            mat = null;
            CAMVariables var = CamAPI.Variables;
            if (var != null)
                mac = var.Mac2;
            if (mac == null) {
                mac = new Machine2();
            }
            if (var != null)
                mat = var.Mat2;
            if (mat == null) {
                mat = new Material2();
            }
        }
        /// <summary>
        /// Same fallbacks for the given drawing instead of the current one; drw must not be null.
        /// </summary>
        public static void GetMatMacOrDefault(Drawing drw, out Material2 mat, out Machine2 mac) {
            mac = null;
            mat = null;
            CAMVariables var = drw.DrawingObjects[CAMVariables.static_name] as CAMVariables;
            
            if (var != null)
                mac = var.Mac2;
            if (mac == null) {
                mac = new Machine2();
            }
            if (var != null)
                mat = var.Mat2;
            if (mat == null) {
                mat = new Material2();
            }
        }
        #region CAM Variables and stuffs

        /// <summary>
        /// Serializes camvars as XML into cam2dvariables.xml in the data folder, overwriting any
        /// earlier file. The writer is closed even when serialization throws, but the exception
        /// still reaches the caller.
        /// </summary>
        internal static void SaveSystemVariables() {
            string filename = CoreAPI.PathData + @"\cam2dvariables.xml";
            XmlSerializer serializer = new XmlSerializer(typeof(CAMSystemVariables));

            TextWriter writer = new StreamWriter(filename);
            try {
                serializer.Serialize(writer, camvars);
            }
            finally {
                writer.Close();
            }
        }

        /// <summary>
        /// Replaces camvars from the XML file when it exists. A missing file keeps the current
        /// values. A failure while reading or deserializing shows a message box instead of
        /// throwing.
        /// </summary>
        internal static void LoadSystemVariables() {
            string filename = CoreAPI.PathData + @"\cam2dvariables.xml";
            if (!File.Exists(filename))
                return;
            try {
                XmlSerializer serializer = new XmlSerializer(typeof(CAMSystemVariables));

                TextReader reader = new StreamReader(filename);
                camvars = serializer.Deserialize(reader) as CAMSystemVariables;
                reader.Close();
            } catch {
                MessageBox.Show("Error reading system variables file.");
            }
        }

        /// <summary>
        /// The process-wide settings held in camvars.
        /// </summary>
        public static CAMSystemVariables SystemVariables {
            get {
                return camvars;
            }
        }

        /// <summary>
        /// The CAMVariables object stored under its static name in the current drawing. It is null
        /// when there is no drawing or the stored object is missing or of another type.
        /// </summary>
        public static CAMVariables Variables {
            get {
                Drawing d = CoreAPI.CurrentDrawing;
                if (d == null)
                    return null;
                return d.DrawingObjects[CAMVariables.static_name] as CAMVariables;
            }
        }

        #endregion
        #region Selection Interface

        /// <summary>
        /// Lets the user pick part entities, starting from the existing selection. Returns null on
        /// cancel, otherwise the chosen nodes.
        /// </summary>
        public static List<LinkListNode<Entity>> SelectParts() {
            InputSelect ip = new InputSelect(LTF.SelectParts, null, InputSelectStyle.UseExisting);
            ip.Filter += delegate (Entity e) {
                return e is EntityPart;
            };
            if (ip.Activate() == InputResult.Cancel)
                return null;

            return ip.SelectedEntites;
        }

        /// <summary>
        /// Same as SelectParts, filtered to sheets.
        /// </summary>
        public static List<LinkListNode<Entity>> SelectSheets() {
            InputSelect ip = new InputSelect(LTF.SelectSheets, null, InputSelectStyle.UseExisting);
            ip.Filter += delegate (Entity e) {
                return e is EntitySheet;
            };
            if (ip.Activate() == InputResult.Cancel)
                return null;

            return ip.SelectedEntites;
        }
        /// <summary>
        /// Uses the standard single-part prompt.
        /// </summary>
        public static LinkListNode<Entity> SelectPart() {
            return SelectPart(LTF.SelectPart);
        }

        /// <summary>
        /// Uses the standard single-sheet prompt.
        /// </summary>
        public static LinkListNode<Entity> SelectSheet() {
            return SelectSheet(LTF.SelectSheet);
        }

        /// <summary>
        /// With useexisting, a pre-selection holding exactly one part is returned without
        /// prompting. The whole selection is cleared first in every case, so other selected
        /// entities are deselected. Otherwise, or with zero or several selected parts, the user
        /// picks one part, and anything but OK gives null.
        /// </summary>
        public static LinkListNode<Entity> SelectPart(string prompt, bool useexisting = false) {
            if (useexisting) {
                List<LinkListNode<Entity>> selected = new List<LinkListNode<Entity>>();
                CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e) {
                    if (e.Data.Selected && e.Data is EntityPart) {
                        selected.Add(e);
                    }
                });
                CoreAPI.UnselectAll();

                if (selected.Count == 1)
                    return selected[0];
            }

            LinkListNode<Entity> r = null;
            InputResult res = CoreAPI.SelectEntity(out r, prompt, null, (Entity e) => {
                return e is EntityPart;
            });
            if (res != InputResult.OK)
                return null;
            return r;
        }

        /// <summary>
        /// Asks for one sheet; anything but OK gives null.
        /// </summary>
        public static LinkListNode<Entity> SelectSheet(string prompt) {
            LinkListNode<Entity> r = null;
            InputResult res = CoreAPI.SelectEntity(out r, prompt, null, e => e is EntitySheet);
            if (res != InputResult.OK)
                return null;
            return r;
        }

        /// <summary>
        /// Asks for one cut order; anything but OK gives null.
        /// </summary>
        public static LinkListNode<Entity> SelectCutorder(string prompt) {
            LinkListNode<Entity> r = null;
            InputResult res = CoreAPI.SelectEntity(out r, prompt, null, e => e is EntityCutOrder);
            if (res != InputResult.OK)
                return null;
            return r;
        }

        /// <summary>
        /// Any entity type may be picked; its ToPoly result is returned, and cancel gives null.
        /// </summary>
        public static Poly2d SelectPoly(string prompt) {
            LinkListNode<Entity> r = null;
            InputResult res = CoreAPI.SelectEntity(out r, prompt);
            if (res != InputResult.OK)
                return null;
            return r.Data.ToPoly();
        }

        /// <summary>
        /// Nodes of every cut order that TraverseEntities visits.
        /// </summary>
        public static List<LinkListNode<Entity>> FindAllCutOrders() {
            List<LinkListNode<Entity>> res = new List<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e) {
                if (e.Data is EntityCutOrder)
                    res.Add(e);
            });
            return res;
        }

        /// <summary>
        /// First cut order with a node pointing at this exact part node, compared by reference, or
        /// null if none does.
        /// </summary>
        public static LinkListNode<Entity> CutOrderOfPart(LinkListNode<Entity> part) {
            foreach (LinkListNode<Entity> c in FindAllCutOrders()) {
                EntityCutOrder cc = c.Data as EntityCutOrder;
                foreach (CutOrderNode nd in cc.Nodes)
                    if (nd.PartNode != null && nd.PartNode == part) {
                        return c;
                    }
            }
            return null;
        }
        /// <summary>
        /// Matches by the part entity's Guid in AssociatedParts rather than by node; part must hold
        /// an EntityPart.
        /// </summary>
        public static LinkListNode<Entity> CutOrderOfAssocPart(LinkListNode<Entity> part) {
            foreach (LinkListNode<Entity> c in FindAllCutOrders()) {
                EntityCutOrder cc = c.Data as EntityCutOrder;
                if(cc.AssociatedParts.Contains((part.Data as EntityPart).Guid))
                        return c;
            }
            return null;
        }
        /// <summary>
        /// Lets the user pick among regions that are not in the drawing. Each region is wrapped in
        /// a temporary EntityRegionSketch and handed to InputSelect as a custom entity. A redraw
        /// handler paints the selected ones while the prompt runs and is removed on every return
        /// path. Picks map back through dict to the caller's Region2d objects. Returns OK with at
        /// least one region, Default when OK gave none, or the prompt's own result otherwise.
        /// </summary>
        public static InputResult SelectRegions(IEnumerable<Region2d> source, out List<Region2d> result, bool allow_singlepick, string prompt,
            List<Poly2d> selgeom = null
            ) {
            result = new List<Region2d>();
            LinkList<Entity> ls = new LinkList<Entity>();
            List<LinkListNode<Entity>> CustomEnts = new List<LinkListNode<Entity>>();

            Dictionary<Entity, Region2d> dict = new Dictionary<Entity, Region2d>();

            foreach (Region2d r in source) {
                EntityRegionSketch ee = new EntityRegionSketch(r);
                // Keys are the sketch entities, so a Region2d passed twice produces two separate
                // pickable entries.
                dict[ee] = r;
                LinkListNode<Entity> node = ls.AddLast(ee);
                CustomEnts.Add(node);
            }

            InputSelect r2 = new InputSelect(prompt, null, InputSelectStyle.Reselect);
            r2.CustomEnts = CustomEnts;
            r2.EnableSinglePick = allow_singlepick;

            // Paints only the sketches currently selected, tagging the painter with each node
            // first.
            EventHandler<RedrawEventArgs> deleg = new EventHandler<RedrawEventArgs>(delegate (object sender, RedrawEventArgs e) {
                Matrix2d mat = new Matrix2d();
                RegenData rdata = CoreAPI.CurrentDrawing.CreateRegenData();
                foreach (LinkListNode<Entity> n in CustomEnts) {
                    e.painter.Tag = n;
                    if (n.Data.Selected) {
                        n.Data.DirectDraw(e.painter, rdata, DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                    }
                }
            });
            SystemEvents.OnRedrawWorld += deleg;
            InputResult inpres = r2.Activate();
            if (inpres != InputResult.OK) {
                SystemEvents.OnRedrawWorld -= deleg;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                return inpres;
            }
            SystemEvents.OnRedrawWorld -= deleg;

            // When the caller asks, the selection shapes the user drew are appended to selgeom.
            if (selgeom != null)
                selgeom.AddRange(r2.SelectionGeometry);

            foreach (LinkListNode<Entity> n in r2.SelectedEntites) {
                Region2d r = dict[n.Data];
                result.Add(r);
            }
            // A full redraw after a completed pick, where a cancelled prompt only gets a soft
            // redraw.
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            if (result.Count <= 0)
                return InputResult.Default;
            return InputResult.OK;
        }

        /// <summary>
        /// Builds pickable regions from the current model space. For each part it can offer other
        /// objects, external (counter-clockwise) and internal contours, attached points and
        /// attached texts, all moved by the part matrix. Other entities, except sheets and cut
        /// orders, give their own region when external is set. Each region maps to a MultiObject
        /// naming its node, source and index, and the picked ones are returned after an OK.
        /// </summary>
        public static InputResult SelectMultiplePartObjects(bool contours_ext, bool contours_int, bool otherobjects, bool points, bool texts, bool external,
            out List<MultiObject> selected, Func<Poly2d, MultiObject, bool> filter, bool skipinkjets = false, bool skipvoidparts = false,
            bool selposinfo=false) {

            selected = new List<MultiObject>();
            Dictionary<Region2d, MultiObject> dict = new Dictionary<Region2d, MultiObject>();
            List<Region2d> regg = new List<Region2d>();
            LinkListNode<Entity> n = CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.First;

            while (n != null) {
                if (n.Data is EntityPart) {
                    EntityPart p = n.Data as EntityPart;
                    if (skipvoidparts && p.Part.Part.VoidPart) {
                        n = n.Next;
                        continue;
                    }
                    // Void parts without operations are always left out; void parts that have
                    // operations are left out only with skipvoidparts.
                    if (p.Part.Part.VoidPart && p.Part.OperationsCount <= 0) {
                        n = n.Next;
                        continue;
                    }
                    if (otherobjects) {
                        for (int i = 0; i < p.Part.Part.OtherObjects.Count; i++) {
                            PartPoly pp = p.Part.Part.OtherObjects[i];
                            if (skipinkjets && pp.IsInkjet)
                                continue;
                            MultiObject mo = new MultiObject(n, CuttingSource.OtherObject, i);
                            Poly2d pl = pp.ToPoly();
                            if (filter != null && !filter(pl, mo))
                                continue;
                            Region2d r = new Region2d(new Poly2d[] { pl });
                            r.Transform(p.Matrix);
                            regg.Add(r);
                            dict.Add(r, mo);
                        }
                    }
                    if (contours_ext | contours_int) {
                        for (int i = 0; i < p.Part.Part.Geometry.Count; i++) {
                            PartPoly pp = p.Part.Part.Geometry[i];
                            MultiObject mo = new MultiObject(n, CuttingSource.Contour, i);
                            Poly2d pl = pp.ToPoly();
                            // Counter-clockwise contours count as external and all others as
                            // internal. Example: with only contours_int set, a counter-clockwise
                            // outline is skipped.
                            bool isext = pl.Direction == Direction.CounterClockwise;
                            if (!(isext && contours_ext || !isext && contours_int))
                                continue;
                            // The filter sees the polygon in part coordinates, before the part
                            // matrix is applied.
                            if (filter != null && !filter(pl, mo))
                                continue;
                            Region2d r = new Region2d(new Poly2d[] { pl });
                            r.Transform(p.Matrix);
                            regg.Add(r);
                            dict.Add(r, mo);
                        }
                    }
                    if (points) {
                        // Points and texts share the AttachedObjects index space, and each pass
                        // keeps only its own entity type.
                        for (int i = 0; i < p.Part.Part.AttachedObjects.Count; i++) {
                            MultiObject mo = new MultiObject(n, CuttingSource.AttachedObject, i);
                            Entity po = p.Part.Part.AttachedObjects[i];
                            if (po is EntityPoint) {
                                Poly2d pl = new Poly2d();
                                pl.Add((po as EntityPoint).Point);
                                Region2d r = new Region2d(new Poly2d[] { pl });
                                r.Transform(p.Matrix);
                                regg.Add(r);
                                dict.Add(r, mo);
                            }
                        }
                    }
                    if (texts) {
                        for (int i = 0; i < p.Part.Part.AttachedObjects.Count; i++) {
                            MultiObject mo = new MultiObject(n, CuttingSource.AttachedObject, i);
                            Entity po = p.Part.Part.AttachedObjects[i];
                            if (po is EntityText) {
                                Region2d r = po.ToRegion();
                                r.Transform(p.Matrix);
                                regg.Add(r);
                                dict.Add(r, mo);
                            }
                        }
                    }
                } else {
                    if (external) {
                        if (!(n.Data is EntitySheet || n.Data is EntityCutOrder)) {
                            MultiObject mo = new MultiObject(n, CuttingSource.None, -1);
                            Region2d r = n.Data.ToRegion();
                            // Regions with no polygon are skipped, and the filter is given only
                            // the region's first polygon.
                            if(r.Count > 0) {
                                if(filter==null || filter(r[0], mo)) {
                                    regg.Add(r);
                                    dict.Add(r, mo);
                                }
                            }
                        }
                    }
                } 
                n = n.Next;
            }

            List<Poly2d> selectionpos = new List<Poly2d>();
            List<Region2d> res;
            // Single pick is disabled here, and the selection shapes are kept for SetSelectionPos.
            InputResult inpr = SelectRegions(regg, out res, false, LTF.SelectObjects, selectionpos);
            
            if (inpr != InputResult.OK)
                return inpr;
            foreach(Region2d r in res) {
                MultiObject mo = dict[r];
                if(selposinfo) {
                    mo.SetSelectionPos(selectionpos);
                }
                selected.Add(mo);
            }

            return InputResult.OK;
        }

        /// <summary>
        /// Groups objects by their owning part node. Non-part objects come first as one list, if
        /// there are any, followed by one list per part node, each in input order.
        /// </summary>
        public static List<List<MultiObject>> SplitMultiObjects(IEnumerable<MultiObject> objs) {
            List<MultiObject> outside = new List<MultiObject>();
            Dictionary<LinkListNode<Entity>, List<MultiObject>> dict = new Dictionary<LinkListNode<Entity>, List<MultiObject>>();

            foreach (MultiObject m in objs) {
                if (m.Part.Data is EntityPart) {
                    if (!dict.ContainsKey(m.Part))
                        dict[m.Part] = new List<MultiObject>();
                    dict[m.Part].Add(m);
                } else {
                    outside.Add(m);
                }
            }

            List<List<MultiObject>> r = new List<List<MultiObject>>();
            if (outside.Count > 0)
                r.Add(outside);
            r.AddRange(dict.Values);


            return r;
        }

        #endregion
        #region Helper
        /// <summary>
        /// Draws txt beside a model position. The point is mapped to screen pixels and shifted
        /// right by the zero-point pixel radius, and the text height is twice that radius.
        /// </summary>
        internal static void DrawCutoderNC(Painter painter, double posx, double posy, string txt) {
            painter.Transform.Apply(posx, posy, out double x, out double y, true);
            int radius = SystemVariables.ZeroPointPixelRadius;
            painter.DrawText(txt, x + radius, y, radius * 2, 0, TextAlign.BottomLeft);
        }
        /// <summary>
        /// Draws the zero-point mark at a model position. It is a circle of ZeroPointPixelRadius
        /// pixels plus a filled path of two opposite quarter sectors. The path is a quarter arc, a
        /// straight line through the centre and another quarter arc, closed by the fill back
        /// through the centre.
        /// </summary>
        internal static void DrawZeroMark(Painter painter, double posx, double posy, bool selected = false) {
            painter.Transform.Apply(posx, posy, out double x, out double y, true);
            painter.AntiGrain = true;
            painter.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Foreground);
            int radius = SystemVariables.ZeroPointPixelRadius;
            painter.DrawCircle(x, y, radius);

            // Bulge for a quarter-circle sweep; it is negated for the second arc.
            double bulge = GeomUtil.GetArcBulgeFromSweepAngle(Math.PI / 2);
            GFXPath path = new GFXPath();
            path.MoveTo(x + radius, y);
            path.ArcTo(x, y + radius, bulge);
            path.LineTo(x, y - radius);
            path.ArcTo(x - radius, y, -bulge);

            // Each 8-bit channel is 128, a mid grey, so a selected mark differs from the
            // foreground colour used for the circle.
            if (selected)
                painter.Color = 128 << 16 | 128 << 8 | 128;
            painter.FillPath(path);

        }


        /// <summary>
        /// Loads the machine by name, then the material for the thickness with quality (none). If
        /// that succeeds, the material is loaded again by its resolved name with the quality the
        /// first load selected. mat stays null when the first load finds nothing.
        /// </summary>
        internal static void FindBestMacMat(string machine, string material, double thickness, out Machine2 mac, out Material2 mat, Drawing drw) {
            mac = Machine2.Load(machine);
            mat = Material2.Load(material, thickness, "(none)", drw);
            if (mat != null)
                mat = Material2.Load(mat.Name, thickness, mat.SelectedQuality.Name, drw);
        }

        /// <summary>
        /// Offers every cut operation of every part as a pickable region. The region is the cut
        /// path plus its inner and outer bounds at half the tool diameter, moved by the part
        /// matrix. Each part owning a picked cut is replaced in the drawing by a copy with its own
        /// PartInstance and copied operations. Parts already in old are not replaced again, and old
        /// also records the new ones. Returns each picked PrepCut with its node, or an empty list
        /// on cancel.
        /// </summary>
        internal static List<Pair<PrepCut, LinkListNode<Entity>>> SelectPrepCuts(Set<LinkListNode<Entity>> old = null) {


            Machine2 mac;
            Material2 mat;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            Dictionary<Region2d, int> all = new Dictionary<Region2d, int>();
            Dictionary<Region2d, LinkListNode<Entity>> prts = new Dictionary<Region2d, LinkListNode<Entity>>();
            List<Region2d> regs = new List<Region2d>();
            CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> ent) {
                if (ent.Data is EntityPart) {
                    EntityPart p = ent.Data as EntityPart;
                    for (int i = 0; i < p.Part.OperationsCount; i++) {
                        PrepBase op = p.Part.OperationsGet(i);
                        if (op is PrepCut) {
                            PrepCut c = op as PrepCut;
                            Region2d r = new Region2d();
                            Poly2d inner, outer;
                            // Half the tool diameter on both sides gives the band the tool sweeps,
                            // which is what the user clicks on.
                            Poly2d o = c.Cutting(out inner,out outer, mac.ToolDiameter / 2, mac.ToolDiameter / 2).ToPoly();
                            r.Add(o);
                            r.Add(inner);
                            r.Add(outer);
                            r.Transform(p.Matrix);
                            all.Add(r, i);
                            prts.Add(r, ent);
                        }
                    }
                }
            });
            regs.AddRange(all.Keys);

            List<Region2d> res;
            if (CamAPI.SelectRegions(regs, out res, false, LTF.SelectObjects) != InputResult.OK)
                return new List<Pair<PrepCut, LinkListNode<Entity>>>();


            List<Pair<PrepCut, LinkListNode<Entity>>> r2 = new List<Pair<PrepCut, LinkListNode<Entity>>>();
            Set<LinkListNode<Entity>> prtdone = new Set<LinkListNode<Entity>>();
            // Passing old shares the record of replaced parts across several calls.
            if (old != null)
                prtdone = old;
            foreach (Region2d r in res) {
                LinkListNode<Entity> prt = prts[r];
                LinkListNode<Entity> newprt = prt;
                // prtdone keeps a part from being replaced twice when several of its cuts are
                // picked.
                if (!prtdone.Contains(prt)) {
                    EntityPart parto = prt.Data as EntityPart;
                    EntityPart partn = new EntityPart(parto);
                    partn.Part = new PartInstance(parto.Part, false);
                    newprt = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, prt, partn);
                    // The copy starts with no operations and then receives copies of the
                    // original's, in the same order, each pointed at the copy's definition.
                    partn.Part.OperationsClear();
                    Dictionary<PrepCut4, PrepCut4> dict = new Dictionary<PrepCut4, PrepCut4>();
                    foreach (PrepBase pb in parto.Part.Operations) {
                        PrepBase nb = pb.Copy();
                        if (nb is PrepCut4)
                            dict[pb as PrepCut4] = nb as PrepCut4;
                        partn.Part.OperationsAdd(nb);
                        nb.Part = partn.Part.Part;
                    }
                    prtdone.Add(prt);
                }
                prts[r] = newprt;
            }

            foreach(Region2d r in res) {
                LinkListNode<Entity> prt = prts[r];
                // The operation index saved while listing is reused on the copy, which works
                // because operations were copied in their original order.
                PrepCut c = (prt.Data as EntityPart).Part.OperationsGet(all[r]) as PrepCut;
                r2.Add(new Pair<PrepCut, LinkListNode<Entity>>(c, prt));
            }

            return r2;

        }

        /// <summary>
        /// Like SelectPrepCuts, but each part's contours and other objects are also offered. Picked
        /// cuts are returned as pairs. Picked contours are recorded in cntrdict as contour indexes
        /// under the part's current node. Picked other objects are not reported. old tracks
        /// replaced parts and must not be null.
        /// </summary>
        internal static List<Pair<PrepCut, LinkListNode<Entity>>> SelectPrepCuts2(Dictionary<LinkListNode<Entity>, List<int>> cntrdict, Set<LinkListNode<Entity>> old) {


            Machine2 mac;
            Material2 mat;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            Dictionary<Region2d, int> all = new Dictionary<Region2d, int>();
            Dictionary<Region2d, LinkListNode<Entity>> prts = new Dictionary<Region2d, LinkListNode<Entity>>();
            List<Region2d> regs = new List<Region2d>();
            Dictionary<Region2d, int> cntridx = new Dictionary<Region2d, int>();
            Set<Region2d> otherregs = new Set<Region2d>();
            CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> ent) {
                if (ent.Data is EntityPart) {
                    EntityPart p = ent.Data as EntityPart;
                    for (int i = 0; i < p.Part.Part.Geometry.Count; i++) {
                        Region2d r = new Region2d(new Poly2d[] { p.Part.Part.Geometry[i].ToPoly() });
                        r.Transform(p.Matrix);
                        prts.Add(r, ent);
                        regs.Add(r);
                        // Contours and other objects share cntridx; other objects are also listed
                        // in otherregs, so their index is never reported as a contour.
                        cntridx.Add(r, i);
                    }
                    for (int i = 0; i < p.Part.Part.OtherObjects.Count; i++) {
                        Region2d r = new Region2d(new Poly2d[] { p.Part.Part.OtherObjects[i].ToPoly() });
                        r.Transform(p.Matrix);
                        prts.Add(r, ent);
                        regs.Add(r);
                        cntridx.Add(r, i);
                        otherregs.Add(r);
                    }
                    for (int i = 0; i < p.Part.OperationsCount; i++) {
                        PrepBase op = p.Part.OperationsGet(i);
                        if (op is PrepCut) {
                            PrepCut c = op as PrepCut;
                            Region2d r = new Region2d();
                            Poly2d inner, outer;
                            // Same band as in SelectPrepCuts: the cut path with inner and outer
                            // bounds at half the tool diameter.
                            Poly2d o = c.Cutting(out inner, out outer, mac.ToolDiameter / 2, mac.ToolDiameter / 2).ToPoly();
                            r.Add(o);
                            r.Add(inner);
                            r.Add(outer);
                            r.Transform(p.Matrix);
                            all.Add(r, i);
                            prts.Add(r, ent);
                        }
                    }
                }
            });
            regs.AddRange(all.Keys);

            List<Region2d> res;
            if (CamAPI.SelectRegions(regs, out res, false, LTF.SelectObjects) != InputResult.OK)
                return new List<Pair<PrepCut, LinkListNode<Entity>>>();


            List<Pair<PrepCut, LinkListNode<Entity>>> r2 = new List<Pair<PrepCut, LinkListNode<Entity>>>();
            Set<LinkListNode<Entity>> prtdone =old;
            foreach (Region2d r in regs) {
                LinkListNode<Entity> prt = prts[r];
                LinkListNode<Entity> newprt = prt;
                if (!prtdone.Contains(prt)) {
                    EntityPart parto = prt.Data as EntityPart;
                    EntityPart partn = new EntityPart(parto);
                    partn.Part = new PartInstance(parto.Part, false);
                    newprt = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, prt, partn);
                    partn.Part.OperationsClear();
                    foreach (PrepBase pb in parto.Part.Operations) {
                        PrepBase nb = pb.Copy();
                        partn.Part.OperationsAdd(nb);
                        nb.Part = partn.Part.Part;
                    }
                    prtdone.Add(prt);
                }
                prts[r] = newprt;
            }

            foreach (Region2d r in res) {
                LinkListNode<Entity> prt = prts[r];
                EntityPart p = prt.Data as EntityPart;
                // Regions in all are cuts. Contour regions go to cntrdict, and other-object
                // regions, present in otherregs, fall through both tests.
                if (all.ContainsKey(r)) {
                    PrepCut c = p.Part.OperationsGet(all[r]) as PrepCut;
                    r2.Add(new Pair<PrepCut, LinkListNode<Entity>>(c, prt));
                }else if (!otherregs.Contains(r)) {
                    if (!cntrdict.ContainsKey(prt))
                        cntrdict[prt] = new List<int>();
                    // cntridx holds the contour's position in the definition's Geometry list.
                    cntrdict[prt].Add(cntridx[r]);
                }
            }

            return r2;

        }
        #endregion

        /// <summary>
        /// The name of the CAM module's own settings (UserConfig); a hidden string.
        /// </summary>
        public static string AppName => ad.ajm.zca();

        /// <summary>
        /// The licence module of the NC output (CoreAPI.IsValidOrWarn); a hidden string.
        /// </summary>
        public static string KXNC_KEY => ad.ajm.zcb();

        /// <summary>
        /// The licence module of the part organizer (CoreAPI.clu); a hidden string.
        /// </summary>
        public static string cSPpfp => ad.ajm.zcc();

        /// <summary>
        /// A sheet of the polygon (see CreateSheet), drawn in the given colour.
        /// </summary>
        public static LinkListNode<Entity> CreateSheet(Poly2d pl, double collar, System.Drawing.Color color) {
            LinkListNode<Entity> n = CreateSheet(pl, collar);
            // The colour is converted with ColorUtil and set on the node that CreateSheet has
            // already added to the drawing.
            n.Data.Color = ColorUtil.ColorToDORROTRAInt(color);
            return n;
        }

        /// <summary>
        /// A part of the polygon (see CreatePart), drawn in the given colour.
        /// </summary>
        public static LinkListNode<Entity> CreatePart(Poly2d pl, int qty, System.Drawing.Color color) {
            LinkListNode<Entity> n = CreatePart(pl, qty);
            // The colour is set on the first node returned by CreatePart, after it is in the
            // drawing.
            n.Data.Color = ColorUtil.ColorToDORROTRAInt(color);
            return n;
        }
    }
}
