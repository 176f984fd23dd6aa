/*
 * Builds a nesting report for the sheets the user selects. It gathers the non-void parts placed on
 * those sheets, totals counts, areas and utilization for each sheet, averages them and passes the
 * figures to one of two report engines. Execute wraps each selected sheet in a SheetInv, then
 * walks all drawing entities and uses FindSheet to assign each part to a sheet. SheetInv.AddPart
 * accumulates area and the bounding box for each placed copy, so every part must be added before
 * Execute reads the totals. The NewReports system variable picks the DataSet-based report or the
 * string-keyed template report.
 */
using Cam2d2;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.Report3;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
namespace DALVEREX.Nest
{
    class CommandNestReport : IUserCommand
    {
        /// <summary>
        /// Supplies the command's display name and id; shortkey is left unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.NestReport;
            unique_id = LT.Eng.ناشهکبٸنگبٸپگبیگنشبنکرز;
        }
        public void Execute()
        {
            if (!CoreAPI.clu(LT.Eng.oiaugiuwieufoisyfisygeih)) { return; }
            InputSelect isel = new InputSelect(LTF.SelectSheets, null, InputSelectStyle.UseExisting);
            // Only sheet entities can be picked, so every selected node can be wrapped in a
            // SheetInv.
            isel.Filter += delegate(Entity e) { return e is EntitySheet; };
            if (isel.Activate() != InputResult.OK) { return; }
            List<SheetInv> sheets = new List<SheetInv>();
            foreach (LinkListNode<Entity> ent in isel.SelectedEntites) { sheets.Add(new SheetInv(ent)); }
            if (sheets.Count <= 0) { return; }
            Drawing drw = CoreAPI.CurrentDrawing;

            // partdefs is keyed by part definition guid and pairs the definition with a running
            // sum of Tools.Count over its assigned instances. parts keeps every assigned part node
            // in traversal order for the DataSet report.
            Dictionary<Guid, Pair<PartDef, int>> partdefs = new Dictionary<Guid, Pair<PartDef, int>>();
            List<LinkListNode<Entity>> parts = new List<LinkListNode<Entity>>();

            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> ent)
            {
                if (ent.Data is EntityPart)
                {
                    EntityPart p = ent.Data as EntityPart;
                    // Void parts are neither assigned to a sheet nor counted.
                    if (p.Part.Part.VoidPart) { return; }
                    SheetInv s = FindSheet(p, sheets);
                    if (s != null)
                    {
                        s.AddPart(ent);
                        // The per-definition quantity adds Tools.Count rather than 1, so two
                        // instances with 3 and 1 tools give 4.
                        int cnt = p.Tools.Count;
                        if (!partdefs.ContainsKey(p.Part.Part.guid)) { partdefs[p.Part.Part.guid] = new Pair<PartDef, int>(p.Part.Part, cnt); }
                        else { partdefs[p.Part.Part.guid].Second += cnt; }
                        parts.Add(ent);
                    }
                }
            });
            // si counts only sheets that received at least one copy, so empty selected sheets do
            // not lower the averages.
            int si = 0;
            int tot = 0;
            double util = 0, utilbox = 0;
            double partarea = 0, sheetarea = 0;
            foreach (SheetInv inv in sheets)
            {
                if (inv.partcount <= 0) { continue; }
                si++;
                tot += inv.partcount;
                util += inv.util;
                utilbox += inv.utilbox;
                partarea += inv.area_parts;
                sheetarea += inv.area_sheet;
            }
            // If no selected sheet holds a part, no report is produced.
            if (si <= 0) { return; }
            // util is the mean of the per-sheet ratios, not total part area over total sheet area.
            // For example, sheets at 0.5 and 0.9 give 0.7, which becomes 70 after the scaling by
            // 100.
            util /= si;
            utilbox /= si;
            util *= 100;
            utilbox *= 100;

            if (CoreAPI.SystemVariables.NewReports)
            {
                RunReportNewReport(sheets, drw, parts, si, tot, util, utilbox, partarea, sheetarea);
            }
            else
            {
                RunReportNew(sheets, drw, partdefs, si, tot, util, utilbox, partarea, sheetarea);
            }
        }

        /// <summary>
        /// Fills the string-keyed report with labels, totals, one block per non-empty sheet and one
        /// block per distinct part definition. It then lets the user choose a template and runs it.
        /// </summary>
        static void RunReportNew(List<SheetInv> sheets, Drawing drw, Dictionary<Guid, Pair<PartDef, int>> partdefs, int sheetcnt, int tot, double util, double utilbox, double partarea, double sheetarea)
        {
            using (global::DORROTRA.Report2.DORROTRAReport2 report = new global::DORROTRA.Report2.DORROTRAReport2())
            {
                // Label strings are added under keys that the template fields refer to.
                report.AddString("NestReport", LTF.NestReport, LT.Common.Empty);
                report.AddString("Sheets", LTF.Sheets, LT.Common.Empty);
                report.AddString("Parts", LTF.Parts, LT.Common.Empty);
                report.AddString("TotalSheetArea", LTF.TotalSheetArea, LT.Common.Empty);
                report.AddString("TotalPartArea", LTF.TotalPartArea, LT.Common.Empty);
                report.AddString("AverageSheetUtil", LTF.AverageSheetUtil, LT.Common.Empty);
                report.AddString("AverageBoxUtil", LTF.AverageBoxUtil, LT.Common.Empty);

                report.AddString("Info", LTF.Info, LT.Common.Empty);
                report.AddString("Quantity", LTF.Quantity, LT.Common.Empty);
                report.AddString("Name", LTF.Name, LT.Common.Empty);
                report.AddString("Size", LTF.Size, LT.Common.Empty);
                report.AddString("SheetArea", LTF.SheetArea, LT.Common.Empty);
                report.AddString("PartArea", LTF.PartArea, LT.Common.Empty);
                report.AddString("SheetUtil", LTF.SheetUtil, LT.Common.Empty);
                report.AddString("BoxUtil", LTF.BoxUtil, LT.Common.Empty);
                report.AddString("MultiTools", LTF.MultiTools, LT.Common.Empty);


                report.AddString("Filename", CoreAPI.CurrentDrawing.FileName, LT.Common.Quote);
                report.AddString("Filename2", Path.GetFileName(CoreAPI.CurrentDrawing.FileName), LT.Common.Space);

                report.AddInt("TotalParts", tot, LT.Number.Blank);
                report.AddInt("NumberSheets", sheetcnt, LT.Number.Zero);
                report.AddDouble("Utilization", util, 2, true, LT.Number.Blank);
                report.AddDouble("UtilizationBox", utilbox, 2, true, LT.Number.Blank);
                // Areas are held in square millimetres, so dividing by 1e6 gives square metres;
                // for example, 2,500,000 becomes 2.5.
                report.AddDouble("TotSheetArea", sheetarea / 1e6, UnitType.SquareMeter, UnitType.SquareFoot, 2, 2, true, true, LT.Number.Zero);
                report.AddDouble("TotPartArea", partarea / 1e6, UnitType.SquareMeter, UnitType.SquareFoot, 2, 2, true, true, LT.Number.Blank);

                // pl sums the outline length of each part entry, and tl weights that length by
                // tool count, so tl / pl is a length-weighted tool count. For example, length 100
                // with 2 tools plus length 300 with 1 tool gives 500 / 400 = 1.25.
                double totalpartlength = 0, totaltoollengh = 0;
                foreach (SheetInv s in sheets)
                {
                    if (s.partcount <= 0) { continue; }
                    EntitySheet sh = s.sheet.Data as EntitySheet;
                    List<Entity> ents = new List<Entity>();
                    ents.Add(sh);
                    double pl = 0, tl = 0;
                    foreach (LinkListNode<Entity> p in s.parts)
                    {
                        ents.Add(p.Data);
                        EntityPart ep = p.Data as EntityPart;
                        if (ep != null)
                        {
                            pl += ep.Part.Part.Original.Length;
                            tl += ep.Part.Part.Original.Length * ep.Tools.Count;
                        }
                    }
                    totalpartlength += pl;
                    totaltoollengh += tl;
                    // The sheet preview is drawn from the sheet entity followed by all of its part
                    // entries.
                    report.AddEMF("PreViewSheetAndParts", ents, 2000, 2000, 100, 100, LT.Common.Empty);
                    report.AddString("SheetName", sh.Name, LT.Common.Empty);
                    report.AddDouble("SheetWidth", sh.Extents.Width, UnitType.Millimeter, UnitType.Inch, 3, 4, true, false, LT.Common.Empty);
                    report.AddDouble("SheetLength", sh.Extents.Height, UnitType.Millimeter, UnitType.Inch, 3, 4, true, false, LT.Common.Empty);
                    report.AddDouble("SheetArea", sh.Geometry.Area / 1000000, UnitType.SquareMeter, UnitType.SquareFoot, 2, 2, true, true, LT.Common.Zero);
                    report.AddInt("Quantity", s.partcount, LT.Number.One);
                    report.AddDouble("PartArea", s.area_parts / 1e6, UnitType.SquareMeter, UnitType.SquareFoot, 2, 2, true, true, LT.Number.One);
                    report.AddDouble("Utilization", s.util * 100, 2, true, LT.Common.Empty);
                    report.AddDouble("UtilizationBox", s.utilbox * 100, 2, true, LT.Common.Empty);
                    report.AddDouble("MultiTools", tl / pl, 2, true, LT.Number.Zero);
                }
                // The overall ratio divides the summed lengths; it is not an average of the
                // per-sheet ratios.
                report.AddDouble("TotMultiTools", totaltoollengh / totalpartlength, 2, true, LT.Number.Zero);

                // Adds one block per distinct part definition; PartQty is the tool-count sum built
                // in Execute.
                foreach (KeyValuePair<Guid, Pair<PartDef, int>> kvp in partdefs)
                {
                    PartDef prt = kvp.Value.First;
                    int cnt = kvp.Value.Second;
                    report.AddString("PartName", prt.Name, LT.Number.Blank);
                    report.AddInt("PartQty", cnt, LT.Number.Zero);
                    report.AddInt("PartNrOnSheet", prt.NameCount, LT.Number.One);
                    report.AddString("PartCustomer", prt.Customer, LT.Punctuation.SoundHole);
                    report.AddDate("PartDate", prt.Date, LT.Literal.MonthNames);

                    List<Entity> ents = new List<Entity>();
                    // The preview uses a new EntityPart built with a freshly constructed Matrix2d,
                    // independent of where the part is nested.
                    ents.Add(new EntityPart(prt, new Matrix2d()));
                    report.AddEMF("PreViewPartTemp", ents, 300, 300, 300, 300, LT.Common.Empty);
                }



                // Template name used when the configuration has no stored choice.
                const string tn = "ClassicNestReport";

                // make sure the default template is present
                Directory.CreateDirectory(CoreAPI.PathShared + LT.Input.Prt);
                // Overwrite is true, so the shared copy is replaced on every run.
                File.Copy(CoreAPI.PathRes + LT.Extension.Suffix, CoreAPI.PathShared + LT.Extension.Suffix, true);
                string tempname = LT.Common.Empty;
                using (UserConfig config = new UserConfig(LT.AppVeyorToolkit.cfg, false, false))
                {
                    tempname = config.String("ReportTemplate", tn);
                }

                // If the user cancels the template picker, no report runs and the stored choice is
                // left unchanged.
                if (!report.SelectReport(CoreAPI.PathShared + LT.Input.Prt, ref tempname)) { return; }
                using (UserConfig config = new UserConfig(LT.AppVeyorToolkit.cfg, false, false))
                {
                    // Only the file name is stored, with the directory stripped.
                    config["ReportTemplate"] = Path.GetFileName(tempname);
                }
                report.Run(tempname, LT.Common.Empty, true, false, LT.Common.Empty);

            }
        }

        /// <summary>
        /// Builds a DataSet through RunReport3 with one report row of totals and one sheet row per
        /// non-empty sheet. It then fills the part tables and runs the chosen template. Unlike the
        /// other path, areas are not divided by 1e6; they are converted from square millimetres to
        /// square inches when the drawing is not metric.
        /// </summary>
        static void RunReportNewReport(List<SheetInv> sheets, Drawing drw, List<LinkListNode<Entity>> parts, int sheetcnt, int tot, double util, double utilbox, double partarea, double sheetarea)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            Dictionary<string, Dictionary<string, MergeFieldFormat>> mffs;
            var ds = RunReport3.CreateDataset(out mffs);
            RunReport3.RegisterReport(ds, null);
            RunReport3.RegisterMaterial(ds);
            RunReport3.RegisterMachine(ds);

            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            //Report

            DataRow rep = ds.Tables[T.Id.LINQ_NET_Query_Builder].Rows.Add();
            rep[T.Id.Title_or_Caption] = tot;
            rep[T.Id.VseNestReportTemplate] = sheetcnt;
            rep[T.Id.TJEngineering1] = util;
            rep[T.Id.TJIconV2] = utilbox;
            // Areas keep square millimetres for metric drawings and are converted to square inches
            // otherwise.
            rep[T.Id.SubCaption] = UnitConverter.Convert(partarea, UnitType.SquareMillimeter, metric ? UnitType.SquareMillimeter : UnitType.SquareInch);
            rep[T.Id.Url] = UnitConverter.Convert(sheetarea, UnitType.SquareMillimeter, metric ? UnitType.SquareMillimeter : UnitType.SquareInch);

            double totalpartlength = 0, totaltoollengh = 0;
            DataTable stbl = ds.Tables[T.Id.VseNestReportTemplate];
            foreach (SheetInv s in sheets)
            {
                if (s.partcount <= 0) { continue; }
                EntitySheet sh = s.sheet.Data as EntitySheet;
                DataRow dr = stbl.Rows.Add();
                RunReport3.AddSheet(dr, sh, false, null, false);
                List<Entity> ents = new List<Entity>();
                ents.Add(sh);
                double pl = 0, tl = 0;
                foreach (LinkListNode<Entity> p in s.parts)
                {
                    ents.Add(p.Data);
                    EntityPart ep = p.Data as EntityPart;
                    if (ep != null)
                    {
                        pl += ep.Part.Part.Original.Length;
                        tl += ep.Part.Part.Original.Length * ep.Tools.Count;
                    }
                }
                totalpartlength += pl;
                totaltoollengh += tl;
                // Each sheet row carries a rendered image of the sheet and its parts.
                System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)RunReport3.ReportImage(ents, 1000);
                dr["Image"] = bmp;
                dr[T.Id.Title_or_Caption] = s.partcount;
                dr[T.Id.SubCaption] = UnitConverter.Convert(s.area_parts, UnitType.SquareMillimeter, metric ? UnitType.SquareMillimeter : UnitType.SquareInch);
                dr[T.Id.TJEngineering1] = s.util * 100;
                dr[T.Id.TJIconV2] = s.utilbox * 100;
                // Same length-weighted tool ratio as in the string-keyed report.
                dr[T.Id.text] = (tl / pl);
            }
            rep[T.Id.text] = totaltoollengh / totalpartlength;

            // Both part tables are filled from the flat list of assigned part nodes collected in
            // Execute.
            RunReport3.AddParts(ds, parts);
            RunReport3.AddAllParts(ds, parts);

            string repn = RunReport3.SelectTemplate(T.Id.LINQ_NET_Query_Builder);
            // An empty template name means the user chose none, and nothing runs.
            if (repn != LT.Common.Empty)
            {
                RunReport3.RunReport(T.Id.LINQ_NET_Query_Builder, repn, LT.Common.Empty, ds, mffs, false, false, false, null);
            }
        }

        /// <summary>
        /// Locates a part by the start of its first outline element, transformed by the part's
        /// matrix. The first sheet in selection order whose region contains that point, or lies
        /// within 0.1 of it, wins. A part with an empty outline, or one lying outside every sheet,
        /// gets null and is left out of the report.
        /// </summary>
        SheetInv FindSheet(EntityPart prt, List<SheetInv> sheets)
        {
            if (prt.Part.Part.Original.Count <= 0) { return null; }
            Point2d start = new Point2d(prt.Part.Part.Original[0].Start);
            start.Transform(prt.Matrix);
            foreach (SheetInv s in sheets)
            {
                if (s.geometry.Contains(start) || s.geometry.Distance(start) < 0.1) { return s; }
            }

            return null;
        }
        /// <summary>
        /// Accumulates the figures for one sheet. area_sheet is fixed at construction, while
        /// area_parts, partcount, util and utilbox change with each AddPart call.
        /// </summary>
        internal class SheetInv
        {
            public LinkListNode<Entity> sheet;
            public Region2d geometry;
            public List<LinkListNode<Entity>> parts = new List<LinkListNode<Entity>>();
            /// <summary>
            /// Starts empty and grows to the union of the placed copies' extents; utilbox divides
            /// part area by its area.
            /// </summary>
            public Extents2d bbox = new Extents2d();
            public double area_sheet;
            public double area_parts;
            public double util;
            public double utilbox;
            public int partcount;

            public SheetInv(LinkListNode<Entity> s)
            {
                sheet = s;
                geometry = (s.Data as EntitySheet).Geometry;
                area_sheet = geometry.Area;
            }
            /// <summary>
            /// Computes the area once from the untransformed outline, then counts one copy per
            /// ghost transform. Each transformed copy is used only to extend bbox. For example, an
            /// area of 100 with 4 transforms adds 400, adds 4 to partcount and adds 4 entries to
            /// parts. If there are no transforms, nothing is added.
            /// </summary>
            public void AddPart(LinkListNode<Entity> part)
            {
                EntityPart ep = part.Data as EntityPart;
                Region2d reg = new Region2d(ep.Part.Part.Original);
                double area = reg.Area;
                foreach (Matrix2d mat in ep.Tools.ComputeGhostTransforms())
                {
                    Region2d r2 = new Region2d(reg);
                    r2.Transform(ep.Matrix * mat);
                    parts.Add(part);
                    area_parts += area;
                    partcount++;
                    bbox.Append(r2.Extents);
                    // Both ratios are recomputed after each copy, so they always reflect the
                    // latest totals.
                    util = area_parts / area_sheet;
                    utilbox = area_parts / bbox.Area;
                }
            }
        }
    }
}
