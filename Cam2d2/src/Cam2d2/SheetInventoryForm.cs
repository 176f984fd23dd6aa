/*
 * A modal dialog that estimates how much reusable offcut remains on a set of sheets, then reports
 * it. For each sheet, Calc rasterises the sheet outline and fills the free space with rectangles.
 * CalcGroup sorts each rectangle into small, medium or large by its shorter side. CalcInventory
 * then sums the counts and areas per group, shows the totals and draws coloured preview hatches
 * that are kept in ents. Those hatches are erased when the form closes or the inventory is
 * recalculated. The buttons turn the rectangles into permanent polylines, reopen the settings, or
 * build a report through one of two report engines.
 */
using DORROTRA.Report2;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Drawing;
using System.IO;
using System.Data;
using Report3 = DALVEREX.DORROTRA.Report3;

namespace Cam2d2 {
    public class SheetInventoryForm : Form {
        /// <summary>
        /// Replaced by the constructor argument; each entry gets one SheetInfo entry in sheetdata
        /// keyed by the same instance.
        /// </summary>
        private List<EntitySheet> sheets = new List<EntitySheet>();
        /// <summary>
        /// Drawing nodes of the preview hatches and outlines, so they can be erased before a
        /// recalculation and on close.
        /// </summary>
        private List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
        /// <summary>
        /// Free rectangles from all sheets in one flat list, in sheet order; button3_Click turns
        /// them into permanent polylines.
        /// </summary>
        private List<Extents2d> rects = new List<Extents2d>();
        /// <summary>
        /// Per-sheet areas in square metres and counts; both report builders look sheets up here,
        /// so CalcInventory must have run first.
        /// </summary>
        private Dictionary<EntitySheet, SheetInfo> sheetdata = new Dictionary<EntitySheet, SheetInfo>();
        /// <summary>
        /// Sums of every SheetInfo in sheetdata, rebuilt from zero on each CalcInventory.
        /// </summary>
        private SheetInfo totalinfo = new SheetInfo();
        /// <summary>
        /// Material used for the weight figures in CalcInventory and RunReportNew.
        /// </summary>
        private Material2 mat;
        private System.ComponentModel.IContainer components;
        private Button CancelBtn;
        /// <summary>
        /// The display fields map as follows: 2/3/4 show large count, area and weight; 7/6/5 show
        /// medium; 11/10/9 show small; 14/13 show total sheet area and weight.
        /// </summary>
        private UniEdit uniEdit2;
        private UniEdit uniEdit3;
        private UniEdit uniEdit4;
        private UniEdit uniEdit5;
        private UniEdit uniEdit6;
        private UniEdit uniEdit7;
        private UniEdit uniEdit9;
        private UniEdit uniEdit10;
        private UniEdit uniEdit11;
        private UniEdit uniEdit13;
        private UniEdit uniEdit14;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private TextBox textBox1;
        private TextBox textBox2;
        private TextBox textBox3;
        private TextBox textBox4;
        private Label label1;
        private TextBox textBox5;
        private Button button1;
        private Button button2;
        private Button button3;
        private UniEdit FacLarge;
        private UniEdit FacMedium;
        private UniEdit FacSmall;

        /// <summary>
        /// Only the material is kept; the machine returned with it is discarded.
        /// </summary>
        public SheetInventoryForm(List<EntitySheet> sheets) {
            Machine2 mach;
            CamAPI.GetMatMacOrDefault(out mat, out mach);
            this.sheets = sheets;

            InitializeComponent();

            // Runs after InitializeComponent, so all the controls it translates already exist.
            Translator.TranslateForm(this, true);
        }

        private void OkBtn_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Setting DialogResult closes a modal form; CancelBtn also carries DialogResult.Cancel
        /// from the designer.
        /// </summary>
        private void CancelBtn_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
        }

        private void SheetInventoryForm_Shown(object sender, EventArgs e) {
            // The inventory is computed each time the form is first displayed, so the preview
            // hatches appear while the dialog is open.
            CalcInventory();
        }

        /// <summary>
        /// Recomputes everything from the current system thresholds. Erasing the old preview and
        /// resetting the collections first keeps repeated calls (after the settings dialog) from
        /// stacking hatches or double-counting totals.
        /// </summary>
        private void CalcInventory() {
            Drawing cd = CoreAPI.CurrentDrawing;
            cd.EraseEntities(ents);
            ents.Clear();
            sheetdata = new Dictionary<EntitySheet, SheetInfo>();
            totalinfo = new SheetInfo();
            rects.Clear();
            foreach (EntitySheet s in sheets) {
                List<Extents2d> sheetrects = new List<Extents2d>();
                // Areas are scaled by 1E-6 so they can be reported as square metres from drawing
                // units; e.g. a 3000×1500 sheet gives 4,500,000 × 1E-6 = 4.5.
                double totalarea = s.Geometry.Area * 1E-6;
                Calc(s, sheetrects);
                int nsmall = 0, nmedium = 0, nlarge = 0;
                double asmall = 0, amedium = 0, alarge = 0;
                foreach (Extents2d r in sheetrects) {
                    // A copy is stored, so later changes to r cannot affect the list used by
                    // button3_Click.
                    rects.Add(new Extents2d(r));
                    int group = CalcGroup(r);
                    if (group == 0) {
                        nsmall++;
                        asmall += r.Area * 1E-6;
                    } else if (group == 1) {
                        nmedium++;
                        amedium += r.Area * 1E-6;
                    } else {
                        nlarge++;
                        alarge += r.Area * 1E-6;
                    }
                    PlotRect(r, group);
                }
                SheetInfo info = new SheetInfo();
                info.aLarge = alarge;
                info.aMedium = amedium;
                info.aSmall = asmall;
                info.qLarge = nlarge;
                info.qMedium = nmedium;
                info.qSmall = nsmall;
                info.area = totalarea;
                totalinfo.aLarge += alarge;
                totalinfo.aMedium += amedium;
                totalinfo.aSmall += asmall;
                totalinfo.qLarge += nlarge;
                totalinfo.qMedium += nmedium;
                totalinfo.qSmall += nsmall;
                totalinfo.area += totalarea;
                // Dictionary.Add throws if the same sheet instance occurs twice in the list.
                sheetdata.Add(s, info);
            }
            // One redraw after all sheets are plotted, rather than one per rectangle.
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

            // The factors are only displayed here; they are not applied to any value this method
            // computes.
            FacLarge.Value = CamAPI.SystemVariables.SheetInventoryLargeFactor;
            FacMedium.Value = CamAPI.SystemVariables.SheetInventoryMediumFactor;
            FacSmall.Value = CamAPI.SystemVariables.SheetInventorySmallFactor;

            uniEdit2.Value = totalinfo.qLarge;
            uniEdit3.Value = totalinfo.aLarge;
            // Weight = area × density × thickness × 0.001; e.g. 4.5 × 7850 × 3 × 0.001 = 105.975,
            // shown in the kilogram field.
            uniEdit4.Value = totalinfo.aLarge * mat.Density * mat.Thickness * 0.001;
            uniEdit7.Value = totalinfo.qMedium;
            uniEdit6.Value = totalinfo.aMedium;
            uniEdit5.Value = totalinfo.aMedium * mat.Density * mat.Thickness * 0.001;
            uniEdit11.Value = totalinfo.qSmall;
            uniEdit10.Value = totalinfo.aSmall;
            uniEdit9.Value = totalinfo.aSmall * mat.Density * mat.Thickness * 0.001;
            uniEdit14.Value = totalinfo.area;
            uniEdit13.Value = totalinfo.area * mat.Density * mat.Thickness * 0.001;
        }

        /// <summary>
        /// Group by the shorter side against the current thresholds. With SheetInventoryMedium 100
        /// and SheetInventoryLarge 500, a 300×1200 rectangle has minval 300, so it fails the first
        /// test and passes the second: group 1 (medium). A 600×700 rectangle would be group 2.
        /// </summary>
        public static int CalcGroup(Extents2d rect) {
            double minval = Math.Min(rect.Width, rect.Height);
            if (minval < CamAPI.SystemVariables.SheetInventoryMedium) {
                return 0;
            }
            if (minval < CamAPI.SystemVariables.SheetInventoryLarge) {
                return 1;
            } else {
                return 2;
            }
        }

        /// <summary>
        /// Same ranking as the overload above, but with caller-supplied thresholds: shorter side
        /// below mid gives 0, below max gives 1, otherwise 2.
        /// </summary>
        public static int CalcGroup(Extents2d rect, double min, double mid, double max) {
            double minval = Math.Min(rect.Width, rect.Height);
            if (minval < mid) {
                return 0;
            }
            if (minval < max) {
                return 1;
            } else {
                return 2;
            }
        }

        /// <summary>
        /// Adds a solid hatch and a foreground outline per rectangle, both tracked in ents. The
        /// cyan, blue and red colours match the legend panels panel3, panel2 and panel1.
        /// </summary>
        private void PlotRect(Extents2d rect, int group) {
            int col = CadColor.Cyan;
            if (group == 1) {
                col = CadColor.Blue;
            } else if (group == 2) {
                col = CadColor.Red;
            }
            EntityHatch rc = new EntityHatch(rect.ToPoly(), HatchStyle.Solid, 0, 0, Point2d.Origo);
            rc.Color = col;
            ents.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, rc));
            ents.Add(CadAPI.AddPoly(rect.ToPoly(), CadColor.Foreground));
        }

        /// <summary>
        /// Fills one sheet's free area with rectangles and appends them to rects without clearing
        /// it. The grid resolution scales with the sheet size: the longer side is split into 500
        /// cells, so a 3000×1500 sheet gets cell = 6 and a flatten tolerance of 0.6.
        /// </summary>
        public static void Calc(EntitySheet s, List<Extents2d> rects) {
            const int NC = 500;
            Extents2d ext = new Extents2d(s.Geometry.Extents);
            double cell = Math.Max(ext.Width, ext.Height) / NC;
            List<Poly2d> pl = new List<Poly2d>();
            foreach (Poly2d src in s.Geometry.Polys) {
                Poly2d p = new Poly2d(src);
                // Each contour is copied before being reversed and flattened, so the sheet's own
                // geometry is left untouched.
                p.Reverse();
                p = p.Flatten(cell * 0.1, FlattenMode.Curve);
                pl.Add(p);
            }
            // The extents, offset by five cells (30 in the example), are added as an extra polygon
            // around the sheet contours before rasterising.
            ext.Offset(cell * 5);
            pl.Add(ext.ToPoly());
            SpanGrid sg = new SpanGrid(pl, cell);
            BinGrid bg = new BinGrid(sg);
            // The three thresholds are read from the system variables at call time, so a settings
            // change takes effect on the next CalcInventory.
            List<Extents2d> rs = bg.NestRectangles(
                CamAPI.SystemVariables.SheetInventorySmall,
                CamAPI.SystemVariables.SheetInventoryMedium,
                CamAPI.SystemVariables.SheetInventoryLarge);
            rects.AddRange(rs);
        }

        /// <summary>
        /// Identical pipeline to the overload above, with the three thresholds passed in instead of
        /// read from system variables.
        /// </summary>
        public static void Calc(EntitySheet s, List<Extents2d> rects, double small, double medium, double large) {
            const int NC = 500;
            Extents2d ext = new Extents2d(s.Geometry.Extents);
            double cell = Math.Max(ext.Width, ext.Height) / NC;
            List<Poly2d> pl = new List<Poly2d>();
            foreach (Poly2d src in s.Geometry.Polys) {
                Poly2d p = new Poly2d(src);
                p.Reverse();
                p = p.Flatten(cell * 0.1, FlattenMode.Curve);
                pl.Add(p);
            }
            ext.Offset(cell * 5);
            pl.Add(ext.ToPoly());
            SpanGrid sg = new SpanGrid(pl, cell);
            BinGrid bg = new BinGrid(sg);
            List<Extents2d> rs = bg.NestRectangles(small, medium, large);
            rects.AddRange(rs);
        }

        /// <summary>
        /// Removes the temporary preview whether the form closed by Cancel, Escape or button3.
        /// </summary>
        private void SheetInventoryForm_FormClosed(object sender, FormClosedEventArgs e) {
            CoreAPI.CurrentDrawing.EraseEntities(ents);
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }

        /// <summary>
        /// Makes the inventory permanent: every rectangle becomes a coloured polyline on a fixed
        /// named layer. The layer is created on first use, so with no rectangles no layer is added.
        /// The form then closes, and the FormClosed handler removes the hatch preview.
        /// </summary>
        private void button3_Click(object sender, EventArgs e) {
            Drawing cd = CoreAPI.CurrentDrawing;
            foreach (Extents2d r in rects) {
                int group = CalcGroup(r);
                int col = CadColor.Cyan;
                if (group == 1) {
                    col = CadColor.Blue;
                } else if (group == 2) {
                    col = CadColor.Red;
                }
                EntityPoly rc = new EntityPoly(r.ToPoly());
                rc.Color = col;
                // Looked up on every pass, but only the first pass can find it missing; later
                // passes reuse the layer added here.
                LinkListNode<Layer> ll = cd.LayerByName(DALVEREX.DORROTRA.LTF.LTF_H_S54C658D7D9438CF7);
                if (ll == null) {
                    Layer l = new Layer(DALVEREX.DORROTRA.LTF.LTF_H_S54C658D7D9438CF7, CadColor.Foreground);
                    ll = cd.AddLayer(l);
                }
                rc.Layer = ll;
                cd.AddEntity(rc);
            }
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            Close();
        }

        /// <summary>
        /// Only a confirmed settings change triggers a recalculation, which erases and redraws the
        /// preview.
        /// </summary>
        private void button2_Click(object sender, EventArgs e) {
            InventorySettingsForm f = new InventorySettingsForm();
            if (f.ShowDialog() == DialogResult.OK) {
                CalcInventory();
            }
        }

        private bool MetaFileProc(System.Drawing.Imaging.EmfPlusRecordType recordType, int flags, int dataSize, IntPtr data, System.Drawing.Imaging.PlayRecordCallback callbackData) {
            return true;
        }

        private void button1_Click(object sender, EventArgs e) {
            // NewReports selects the dataset-based engine; otherwise the template-based one is
            // used.
            if (CoreAPI.SystemVariables.NewReports) {
                RunReportNewReport();
            } else {
                RunReportNew();
            }
        }

        /// <summary>
        /// Builds the template report: an overview picture, translated captions, material data,
        /// threshold and total values, then one picture and value block per sheet. It relies on
        /// ents and sheetdata filled by CalcInventory.
        /// </summary>
        private void RunReportNew() {
            Drawing cd = CoreAPI.CurrentDrawing;

            using (DORROTRAReport2 ir = new DORROTRAReport2()) {
                ir.AddString("source", CoreAPI.CurrentDrawing.FileName, "Name of the source drawing");
                ir.AddString("source_name", Path.GetFileName(CoreAPI.CurrentDrawing.FileName), "Name of the source drawing. WITHOUT THE PATH.");
                List<Entity> emfdata = new List<Entity>();
                Extents2d bb = new Extents2d();
                // The overview picture combines the preview hatches and the sheets, and its
                // bounding box spans both.
                foreach (LinkListNode<Entity> e in ents) {
                    bb.Append(e.Data.Extents);
                    emfdata.Add(e.Data);
                }
                foreach (EntitySheet s in sheets) {
                    bb.Append(s.Extents);
                    emfdata.Add(s);
                }
                // The longer side of the picture is fixed at 2000; e.g. a 3000×1500 box gives ar =
                // 2 and 2000×1000, and a 1500×3000 box gives ar = 0.5 and 1000×2000.
                double ar = bb.Width / bb.Height;
                if (bb.Width >= bb.Height) {
                    ir.AddEMF("nestsheet", emfdata, 2000, (int)(2000 / ar), 500, 0);
                } else {
                    ir.AddEMF("nestsheet", emfdata, (int)(2000 * ar), 2000, 0, 500);
                }

                ir.AddString("sheet_inventory", LTF.SheetInventory);
                ir.AddString("material", LTF.Material);
                ir.AddString("large", LTF.Large);
                ir.AddString("medium", LTF.Medium);
                ir.AddString("small", LTF.Small);
                ir.AddString("sheet", LTF.Sheet);
                ir.AddString("area", LTF.Area);
                ir.AddString("weight", LTF.Weight);
                ir.AddString("total", LTF.Total);

                mat.Report2(ir);

                ir.AddDouble("large_value", CamAPI.SystemVariables.SheetInventoryLarge, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true);
                ir.AddDouble("medium_value", CamAPI.SystemVariables.SheetInventoryMedium, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true);
                ir.AddDouble("small_value", CamAPI.SystemVariables.SheetInventorySmall, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true);
                ir.AddDouble("total_area_large", totalinfo.aLarge, UnitType.SquareMeter, UnitType.SquareFoot, 3, 3, true, true);
                ir.AddDouble("total_area_medium", totalinfo.aMedium, UnitType.SquareMeter, UnitType.SquareFoot, 3, 3, true, true);
                ir.AddDouble("total_area_small", totalinfo.aSmall, UnitType.SquareMeter, UnitType.SquareFoot, 3, 3, true, true);
                ir.AddDouble("total_area", totalinfo.area, UnitType.SquareMeter, UnitType.SquareFoot, 3, 3, true, true);
                ir.AddDouble("total_weight_large", totalinfo.aLarge * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, UnitType.USPound, 3, 3, true, true);
                ir.AddDouble("total_weight_medium", totalinfo.aMedium * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, UnitType.USPound, 3, 3, true, true);
                ir.AddDouble("total_weight_small", totalinfo.aSmall * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, UnitType.USPound, 3, 3, true, true);
                ir.AddDouble("total_weight", totalinfo.area * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, UnitType.USPound, 3, 3, true, true);

                foreach (EntitySheet s in sheets) {
                    SheetInfo info = sheetdata[s];

                    // emfdata is reused as a one-sheet list for each per-sheet picture.
                    emfdata.Clear();
                    emfdata.Add(s);
                    ir.AddEMF("sheet", emfdata, 300, 300, 300, 300);
                    ir.AddString("name", s.Name);
                    ir.AddDouble("width", s.Geometry.Extents.Width, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true);
                    ir.AddDouble("height", s.Geometry.Extents.Height, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true);
                    ir.AddDouble("thickness", info.area, UnitType.SquareMeter, UnitType.SquareFoot, 3, 3, true, true);
                    // 1E-9 equals the 1E-6 area scale times the 0.001 weight factor, so this
                    // matches the per-group weights computed from square-metre values.
                    ir.AddDouble("weight", s.Geometry.Area * mat.Thickness * mat.Density * 0.000000001, UnitType.KiloGram, UnitType.USPound, 3, 3, true, true);
                    ir.AddDouble("area_large", info.aLarge, UnitType.SquareMeter, UnitType.SquareFoot, 3, 3, true, true);
                    ir.AddDouble("area_medium", info.aMedium, UnitType.SquareMeter, UnitType.SquareFoot, 3, 3, true, true);
                    ir.AddDouble("area_small", info.aSmall, UnitType.SquareMeter, UnitType.SquareFoot, 3, 3, true, true);
                    ir.AddDouble("weight_large", info.aLarge * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, UnitType.USPound, 3, 3, true, true);
                    ir.AddDouble("weight_medium", info.aMedium * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, UnitType.USPound, 3, 3, true, true);
                    ir.AddDouble("weight_small", info.aSmall * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, UnitType.USPound, 3, 3, true, true);
                    ir.AddString("sheet_info", s.Info);
                    ir.AddString("sheet_storage", s.Storage);
                    ir.AddString("sheet_reference", s.Reference);
                }

                string defaultrepex = "Inventory.repex";
                // The bundled template is copied into the shared folder on every run, overwriting
                // any copy there. The user's last choice is then offered as the default.
                Directory.CreateDirectory(CoreAPI.PathShared + @"Cam2\");
                File.Copy(CoreAPI.PathRes + @"Cam2\Inventory.repex", CoreAPI.PathShared + @"Cam2\Inventory.repex", true);
                using (UserConfig cfg = new UserConfig(CoreAPI.DICadPath, false, false)) {
                    defaultrepex = cfg.String("Report", "Inventory.repex");
                }
                // If the user cancels the selection, the report is not run and the choice is not
                // saved.
                if (!ir.SelectReport(CoreAPI.PathShared + @"Cam2\", ref defaultrepex)) {
                    return;
                }
                using (UserConfig cfg = new UserConfig(CoreAPI.DICadPath, false, false)) {
                    // Only the file name is stored, so the next run resolves it against the shared
                    // folder again.
                    cfg["Report"] = Path.GetFileName(defaultrepex);
                }
                ir.Run(defaultrepex, null, true, false);
            }


        }

        /// <summary>
        /// Fills the Report3 dataset instead of a template object. Every length, area and weight is
        /// converted to inches, square feet or US pounds when the current drawing is not metric;
        /// the four factors are passed through as they are.
        /// </summary>
        private void RunReportNewReport() {
            Material2 mat;
            Machine2 mac;
            // Fetches its own material into a local that hides the field of the same name.
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            var ds = Report3.RunReport3.CreateDataset(out Dictionary<String, Dictionary<string, Report3.MergeFieldFormat>> UserFieldFormat);

            Report3.RunReport3.RegisterReport(ds, null);
            Report3.RunReport3.RegisterMaterial(ds);
            Report3.RunReport3.RegisterMachine(ds);

            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            //Sheet Inventory
            DataRow sheetinv = ds.Tables["SheetInventory"].Rows.Add();
            // Thresholds are held in millimetres; a metric drawing converts millimetres to
            // millimetres, leaving the value as it is.
            sheetinv["large_value"] = UnitConverter.Convert(CamAPI.SystemVariables.SheetInventoryLarge, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            sheetinv["medium_value"] = UnitConverter.Convert(CamAPI.SystemVariables.SheetInventoryMedium, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            sheetinv["small_value"] = UnitConverter.Convert(CamAPI.SystemVariables.SheetInventorySmall, UnitType.Millimeter, metric ? UnitType.Millimeter : UnitType.Inch);
            sheetinv["total_area_large"] = UnitConverter.Convert(totalinfo.aLarge, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
            sheetinv["total_area_medium"] = UnitConverter.Convert(totalinfo.aMedium, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
            sheetinv["total_area_small"] = UnitConverter.Convert(totalinfo.aSmall, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
            sheetinv["total_area"] = UnitConverter.Convert(totalinfo.area, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
            sheetinv["total_weight_large"] = UnitConverter.Convert(totalinfo.aLarge * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            sheetinv["total_weight_medium"] = UnitConverter.Convert(totalinfo.aMedium * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            sheetinv["total_weight_small"] = UnitConverter.Convert(totalinfo.aSmall * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            sheetinv["total_weight"] = UnitConverter.Convert(totalinfo.area * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
            sheetinv["factor_large"] = CamAPI.SystemVariables.SheetInventoryLargeFactor;
            sheetinv["factor_medium"] = CamAPI.SystemVariables.SheetInventoryMediumFactor;
            sheetinv["factor_small"] = CamAPI.SystemVariables.SheetInventorySmallFactor;
            sheetinv["factor_scrap"] = CamAPI.SystemVariables.SheetInventoryScrapFactor;

            //Sheets
            DataTable dt = ds.Tables["Sheet"];
            foreach (var s in this.sheets) {
                SheetInfo info = sheetdata[s];
                var dr = dt.Rows.Add();
                // AddSheet fills the row's general sheet columns; only the per-group area and
                // weight columns are set here.
                Report3.RunReport3.AddSheet(dr, s, false, null, false);
                dr["area_large"] = UnitConverter.Convert(info.aLarge, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
                dr["area_medium"] = UnitConverter.Convert(info.aMedium, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
                dr["area_small"] = UnitConverter.Convert(info.aSmall, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
                dr["weight_large"] = UnitConverter.Convert(info.aLarge * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
                dr["weight_medium"] = UnitConverter.Convert(info.aMedium * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);
                dr["weight_small"] = UnitConverter.Convert(info.aSmall * mat.Density * mat.Thickness * 0.001, UnitType.KiloGram, metric ? UnitType.KiloGram : UnitType.USPound);

            }
            string rcpath = Report3.RunReport3.SelectTemplate("SheetInventory");
            // A null path means no template was chosen, and nothing is run.
            if (rcpath != null) {
                Report3.RunReport3.RunReport("SheetInventory", rcpath, null, ds, UserFieldFormat, false, false, false, null);
            }
        }

        /// <summary>
        /// Disposes designer components only when called from Dispose, then lets the base Form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. All value fields are read-only and are filled by CalcInventory.
        /// AcceptButton and CancelButton both point at CancelBtn, so Enter and Escape each close
        /// the dialog with Cancel. The Shown and FormClosed handlers wired at the end drive the
        /// calculation and the erasure of the preview.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SheetInventoryForm));
            CancelBtn = new Button();
            uniEdit2 = new UniEdit();
            uniEdit3 = new UniEdit();
            uniEdit4 = new UniEdit();
            uniEdit5 = new UniEdit();
            uniEdit6 = new UniEdit();
            uniEdit7 = new UniEdit();
            uniEdit9 = new UniEdit();
            uniEdit10 = new UniEdit();
            uniEdit11 = new UniEdit();
            uniEdit13 = new UniEdit();
            uniEdit14 = new UniEdit();
            panel1 = new Panel();
            panel2 = new Panel();
            panel3 = new Panel();
            textBox1 = new TextBox();
            textBox2 = new TextBox();
            textBox3 = new TextBox();
            textBox4 = new TextBox();
            label1 = new Label();
            textBox5 = new TextBox();
            button1 = new Button();
            button2 = new Button();
            button3 = new Button();
            FacLarge = new UniEdit();
            FacMedium = new UniEdit();
            FacSmall = new UniEdit();
            SuspendLayout();
            // 
            // CancelBtn
            // 
            CancelBtn.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(CancelBtn, "CancelBtn");
            CancelBtn.Name = "CancelBtn";
            CancelBtn.UseVisualStyleBackColor = true;
            CancelBtn.Click += new EventHandler(CancelBtn_Click);
            // 
            // uniEdit2
            // 
            uniEdit2.DecimalPlaces = 0;
            uniEdit2.EditValue = 0d;
            resources.ApplyResources(uniEdit2, "uniEdit2");
            uniEdit2.Name = "uniEdit2";
            uniEdit2.ReadOnly = true;
            uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
            // 
            // uniEdit3
            // 
            uniEdit3.DecimalPlaces = 4;
            uniEdit3.EditUnit = UnitType.SquareMeter;
            uniEdit3.EditValue = 0d;
            uniEdit3.FixedDecimals = true;
            resources.ApplyResources(uniEdit3, "uniEdit3");
            uniEdit3.Name = "uniEdit3";
            uniEdit3.ReadOnly = true;
            uniEdit3.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit3.USDecimalPlaces = 3;
            uniEdit3.USEditUnit = UnitType.SquareFoot;
            // 
            // uniEdit4
            // 
            uniEdit4.EditUnit = UnitType.KiloGram;
            uniEdit4.EditValue = 0d;
            uniEdit4.FixedDecimals = true;
            resources.ApplyResources(uniEdit4, "uniEdit4");
            uniEdit4.Name = "uniEdit4";
            uniEdit4.ReadOnly = true;
            uniEdit4.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit4.USDecimalPlaces = 3;
            uniEdit4.USEditUnit = UnitType.USPound;
            // 
            // uniEdit5
            // 
            uniEdit5.EditUnit = UnitType.KiloGram;
            uniEdit5.EditValue = 0d;
            uniEdit5.FixedDecimals = true;
            resources.ApplyResources(uniEdit5, "uniEdit5");
            uniEdit5.Name = "uniEdit5";
            uniEdit5.ReadOnly = true;
            uniEdit5.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit5.USDecimalPlaces = 3;
            uniEdit5.USEditUnit = UnitType.USPound;
            // 
            // uniEdit6
            // 
            uniEdit6.DecimalPlaces = 4;
            uniEdit6.EditUnit = UnitType.SquareMeter;
            uniEdit6.EditValue = 0d;
            uniEdit6.FixedDecimals = true;
            resources.ApplyResources(uniEdit6, "uniEdit6");
            uniEdit6.Name = "uniEdit6";
            uniEdit6.ReadOnly = true;
            uniEdit6.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit6.USDecimalPlaces = 3;
            uniEdit6.USEditUnit = UnitType.SquareFoot;
            // 
            // uniEdit7
            // 
            uniEdit7.DecimalPlaces = 0;
            uniEdit7.EditValue = 0d;
            resources.ApplyResources(uniEdit7, "uniEdit7");
            uniEdit7.Name = "uniEdit7";
            uniEdit7.ReadOnly = true;
            uniEdit7.TextBackColor = System.Drawing.SystemColors.Window;
            // 
            // uniEdit9
            // 
            uniEdit9.EditUnit = UnitType.KiloGram;
            uniEdit9.EditValue = 0d;
            uniEdit9.FixedDecimals = true;
            resources.ApplyResources(uniEdit9, "uniEdit9");
            uniEdit9.Name = "uniEdit9";
            uniEdit9.ReadOnly = true;
            uniEdit9.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit9.USDecimalPlaces = 3;
            uniEdit9.USEditUnit = UnitType.USPound;
            // 
            // uniEdit10
            // 
            uniEdit10.DecimalPlaces = 4;
            uniEdit10.EditUnit = UnitType.SquareMeter;
            uniEdit10.EditValue = 0d;
            uniEdit10.FixedDecimals = true;
            resources.ApplyResources(uniEdit10, "uniEdit10");
            uniEdit10.Name = "uniEdit10";
            uniEdit10.ReadOnly = true;
            uniEdit10.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit10.USDecimalPlaces = 3;
            uniEdit10.USEditUnit = UnitType.SquareFoot;
            // 
            // uniEdit11
            // 
            uniEdit11.DecimalPlaces = 0;
            uniEdit11.EditValue = 0d;
            resources.ApplyResources(uniEdit11, "uniEdit11");
            uniEdit11.Name = "uniEdit11";
            uniEdit11.ReadOnly = true;
            uniEdit11.TextBackColor = System.Drawing.SystemColors.Window;
            // 
            // uniEdit13
            // 
            uniEdit13.EditUnit = UnitType.KiloGram;
            uniEdit13.EditValue = 0d;
            uniEdit13.FixedDecimals = true;
            resources.ApplyResources(uniEdit13, "uniEdit13");
            uniEdit13.Name = "uniEdit13";
            uniEdit13.ReadOnly = true;
            uniEdit13.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit13.USDecimalPlaces = 3;
            uniEdit13.USEditUnit = UnitType.USPound;
            // 
            // uniEdit14
            // 
            uniEdit14.DecimalPlaces = 4;
            uniEdit14.EditUnit = UnitType.SquareMeter;
            uniEdit14.EditValue = 0d;
            uniEdit14.FixedDecimals = true;
            resources.ApplyResources(uniEdit14, "uniEdit14");
            uniEdit14.Name = "uniEdit14";
            uniEdit14.ReadOnly = true;
            uniEdit14.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit14.USDecimalPlaces = 3;
            uniEdit14.USEditUnit = UnitType.SquareFoot;
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // panel2
            // 
            panel2.BackColor = System.Drawing.Color.Blue;
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // panel3
            // 
            panel3.BackColor = System.Drawing.Color.Cyan;
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // 
            // textBox1
            // 
            textBox1.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(textBox1, "textBox1");
            textBox1.Name = "textBox1";
            textBox1.ReadOnly = true;
            // 
            // textBox2
            // 
            textBox2.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(textBox2, "textBox2");
            textBox2.Name = "textBox2";
            textBox2.ReadOnly = true;
            // 
            // textBox3
            // 
            textBox3.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(textBox3, "textBox3");
            textBox3.Name = "textBox3";
            textBox3.ReadOnly = true;
            // 
            // textBox4
            // 
            textBox4.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(textBox4, "textBox4");
            textBox4.Name = "textBox4";
            textBox4.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // textBox5
            // 
            textBox5.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(textBox5, "textBox5");
            textBox5.Name = "textBox5";
            textBox5.ReadOnly = true;
            // 
            // button1
            // 
            resources.ApplyResources(button1, "button1");
            button1.Name = "button1";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // button2
            // 
            resources.ApplyResources(button2, "button2");
            button2.Name = "button2";
            button2.UseVisualStyleBackColor = true;
            button2.Click += new EventHandler(button2_Click);
            // 
            // button3
            // 
            resources.ApplyResources(button3, "button3");
            button3.Name = "button3";
            button3.UseVisualStyleBackColor = true;
            button3.Click += new EventHandler(button3_Click);
            // 
            // FacLarge
            // 
            FacLarge.DecimalPlaces = 2;
            FacLarge.EditValue = 0d;
            FacLarge.FixedDecimals = true;
            resources.ApplyResources(FacLarge, "FacLarge");
            FacLarge.Name = "FacLarge";
            FacLarge.ReadOnly = true;
            FacLarge.TextBackColor = System.Drawing.SystemColors.Window;
            FacLarge.USDecimalPlaces = 3;
            // 
            // FacMedium
            // 
            FacMedium.DecimalPlaces = 2;
            FacMedium.EditValue = 0d;
            FacMedium.FixedDecimals = true;
            resources.ApplyResources(FacMedium, "FacMedium");
            FacMedium.Name = "FacMedium";
            FacMedium.ReadOnly = true;
            FacMedium.TextBackColor = System.Drawing.SystemColors.Window;
            FacMedium.USDecimalPlaces = 3;
            // 
            // FacSmall
            // 
            FacSmall.DecimalPlaces = 2;
            FacSmall.EditValue = 0d;
            FacSmall.FixedDecimals = true;
            resources.ApplyResources(FacSmall, "FacSmall");
            FacSmall.Name = "FacSmall";
            FacSmall.ReadOnly = true;
            FacSmall.TextBackColor = System.Drawing.SystemColors.Window;
            FacSmall.USDecimalPlaces = 3;
            // 
            // SheetInventoryForm
            // 
            AcceptButton = CancelBtn;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CancelBtn;
            Controls.Add(FacLarge);
            Controls.Add(FacMedium);
            Controls.Add(FacSmall);
            Controls.Add(button3);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(textBox5);
            Controls.Add(textBox4);
            Controls.Add(textBox3);
            Controls.Add(textBox2);
            Controls.Add(textBox1);
            Controls.Add(panel3);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Controls.Add(uniEdit4);
            Controls.Add(uniEdit3);
            Controls.Add(uniEdit2);
            Controls.Add(CancelBtn);
            Controls.Add(uniEdit5);
            Controls.Add(uniEdit6);
            Controls.Add(uniEdit7);
            Controls.Add(uniEdit9);
            Controls.Add(uniEdit10);
            Controls.Add(uniEdit11);
            Controls.Add(uniEdit13);
            Controls.Add(uniEdit14);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SheetInventoryForm";
            ShowInTaskbar = false;
            FormClosed += new FormClosedEventHandler(SheetInventoryForm_FormClosed);
            Shown += new EventHandler(SheetInventoryForm_Shown);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
