/*
 * Runs an automatic nesting search for the parts and sheets in nestdata and shows the best layout
 * found so far in the drawing. When the dialog is first shown, StartNest chooses a mode. With one
 * part type, SingleNesting tries fixed rotation sets and grid placements; with several types,
 * NormalNest repeatedly reorders the part list and nests it again, starting each time from the
 * best order. Every trial goes through UpdateResultMulti, which keeps the winner, adds it to the
 * result list and redraws it. All work runs on the UI thread, and Application.DoEvents lets the
 * buttons clear the shared running flag that ends every loop.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

using Cam2d2;

namespace DALVEREX.Nest
{
    public class NestResult : Form
    {
        /// <summary>
        /// Input for the run: the sheets, parts, quantities and spacing, tool and accuracy settings
        /// that PrepareNesting reads.
        /// </summary>
        public NestInfo nestdata = new NestInfo(1.0);

        /// <summary>
        /// Drawing nodes of the currently plotted layout, kept so they can be erased before the
        /// next plot or on cancel.
        /// </summary>
        private List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
        /// <summary>
        /// Engine sheets built by PrepareNesting; index i matches rectangles[i] and
        /// nestdata.Sheets[i].
        /// </summary>
        private List<Sheet> sheets = new List<Sheet>();
        /// <summary>
        /// Placement rectangle for each sheet from FindRectangle, used only by the grid nesting
        /// calls.
        /// </summary>
        private List<Extents2d> rectangles = new List<Extents2d>();

        /// <summary>
        /// Maps each engine NestPart back to the drawing part it came from, so PlotResultMulti can
        /// rebuild placed entities.
        /// </summary>
        private Dictionary<NestPart,EntityPart> dict = new Dictionary<NestPart, EntityPart>();

        /// <summary>
        /// Cleared by the stop and cancel buttons and on closing; every nesting loop checks it
        /// after DoEvents.
        /// </summary>
        private bool running = false;
        /// <summary>
        /// Total part instances to place, that is, the sum of quantities; a result counts as
        /// complete when it reaches this.
        /// </summary>
        private int PartsToNest = 0;
        /// <summary>
        /// Parts placed in the current trial, increased by the progress callback and reset before
        /// each trial.
        /// </summary>
        private int Nested = 0;
        private int Trial = 0;
        
        /// <summary>
        /// Fixed seed, so the same input produces the same sequence of random choices on every run.
        /// </summary>
        private Random rnd = new Random(17);
        private Stopwatch tid;

        private List<SheetResult> toplist = new List<SheetResult>();
        /// <summary>
        /// Accepted results, newest first; index k matches item k of comboBox1.
        /// </summary>
        private List<MultiResult> toplist2 = new List<MultiResult>();

        /// <summary>
        /// True when only one part type has a quantity above zero.
        /// </summary>
        private bool single = true;
        private Material2 mat = null;
        private Machine2 mac = null;

        public NestResult()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }    

        private void NestResult_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Finds the parts with quantity above zero. The first one becomes the single candidate,
        /// and a second one switches to multi-part mode. If no part has a quantity, nothing runs.
        /// The call blocks until the chosen search ends or is stopped.
        /// </summary>
        private void StartNest()
        {
            running = true;

            NestPartInfo prt = null;
            single = true;

            foreach (NestPartInfo pi in nestdata.Parts)
            {
                if (pi.Quantity > 0)
                {
                    if (prt == null)
                        prt = pi;
                    else
                    {
                        single = false;

                        break;
                    }
                }
            }

            if (prt == null)
            {
                running = false;

                return;
            }

            if (single)
            {
                checkBox1.Enabled = false;

                SingleNesting(prt);
            }
            else
            {
                // The checkbox state is read from user settings and defaults to checked; setting
                // it raises CheckedChanged, which writes the same value back.
                using (UserConfig cfg = new UserConfig(Txt.iugems, false, false))
                    checkBox1.Checked = cfg.Bool(Txt.sBahakutt, true);

                NormalNest();
            }

            running = false;
        }

        /// <summary>
        /// Progress callback given to the engine. It adds qty to the placed count and shows the
        /// trial number, the elapsed hours, minutes and seconds, and placed/total. It then pumps
        /// messages and returns running, so a caller sees false once the user has stopped or closed
        /// the form.
        /// </summary>
        private bool NestProgress(NestPart prt, int qty)
        {
            Nested += qty;

            TimeSpan stop = tid.Elapsed;
            
            textBox1.Text = Trial + Txt.ykd +
                                        stop.Hours.ToString(Txt.izny) + Txt.ifk +
                                        stop.Minutes.ToString(Txt.izny) + Txt.ifk +
                                        stop.Seconds.ToString(Txt.izny) + Txt.iul +
                                        Nested + Txt.huu + PartsToNest;
            
            Application.DoEvents();

            return running;
        }

        /// <summary>
        /// Search for one part type. A free-rotation part first gets a quick pass using only the
        /// four right angles. Then comes a pass with the full rotation list. After that, grid
        /// placements are repeated with chosen or random rotations until stopped. The locals
        /// nested, util and sheets hold the best result across all stages, and the local sheets
        /// hides the field, which is reached through this.sheets.
        /// </summary>
        private void SingleNesting(NestPartInfo prt)
        {
            
            textBox1.Text = Txt.rckb;

            NestEngine engine;
            List<NestPart> tonest;

            double util = Double.MaxValue;
            int sheets = 0;
            int nested = 0;

            // For free rotation, an angle step of 10 adds 36 extra angles (0, 10, ... 350 degrees)
            // to the part's own rotations.
            PrepareNesting(out engine, out tonest, prt.RotationType == RotationType.Free? 10 : 0, false);

            engine.ProgressFunc = NestProgress;

            List<NestPart> tmp = new List<NestPart>();
            foreach (NestPart np in tonest)
                tmp.Add(np);

            tid = new Stopwatch();
            tid.Start();

            Trial = 0;

            // Copy of the full rotation list, taken before the list is cleared for the right-angle
            // pass.
            List<double> rotlist = new List<double>(tonest[0].Rotation);

            List<SheetResult> sres = new List<SheetResult>();

            if (prt.RotationType == RotationType.Free)
            {
                // The first quick pass allows only 0, 90, 180 and 270 degrees.
                tonest[0].Rotation.Clear();
                tonest[0].Rotation.Add(0.0);
                tonest[0].Rotation.Add(Math.PI / 2.0);
                tonest[0].Rotation.Add(Math.PI);
                tonest[0].Rotation.Add(Math.PI * 1.5);

                engine.ResetParts();

                Nested = 0;

                for (int i = 0; i < this.sheets.Count; i++)
                {
                    Application.DoEvents();

                    if (!running)
                        break;

                    engine.SetSheet(this.sheets[i]);

                    SheetResult sr = engine.Nest(tonest);

                    if (sr != null && sr.Count > 0)
                    {
                        sres.Add(sr);

                        sr.method = NestMethod.CG;
                    }
                }

                if (!running)
                    return;

                UpdateResultMulti(ref nested, ref util, ref sheets, sres, engine.Tools.Direction, true);

                NestProgress(null, 0);

                if (!running)
                    return;
            }

            // Restores the full list, and prt.Rotation receives a separate copy for the random
            // picks below. From here on rotlist and tonest[0].Rotation are the same list, so the
            // later shuffle also reorders the part's rotations.
            tonest[0].Rotation = rotlist;
            prt.Rotation = new List<double>(tonest[0].Rotation);

            engine.ResetParts();

            sres.Clear();

            Nested = 0;

            for (int i = 0; i < this.sheets.Count; i++)
            {
                Application.DoEvents();

                if (!running)
                    break;

                engine.SetSheet(this.sheets[i]);

                SheetResult sr = engine.Nest(tonest);

                if (sr != null && sr.Count > 0)
                {
                    sres.Add(sr);

                    sr.method = NestMethod.CG;
                }
            }

            if (!running)
                return;

            UpdateResultMulti(ref nested, ref util, ref sheets, sres, engine.Tools.Direction, true);

            NestProgress(null, 0);

            // With more than one tool allowed, the search ends after the full-rotation pass.
            if (engine.Tools.MaxQty > 1)
            {
                running = false;
                
                return;
            }

            // Several sheets: repeat until stopped. Each sheet gets a grid nest inside its
            // rectangle, with a rotation drawn at random from prt.Rotation.
            if (this.sheets.Count > 1)
            {
                while (running)
                {
                    engine.ResetParts();

                    sres.Clear();

                    Nested = 0;

                    for (int i = 0; i < this.sheets.Count; i++)
                    {
                        Application.DoEvents();

                        if (!running)
                            return;

                        engine.SetSheet(this.sheets[i]);

                        SpanGrid form = new SpanGrid(engine.CurrentSheet.OriginalGrid);

                        double rot = prt.Rotation[rnd.Next(prt.Rotation.Count)];
                        
                        SheetResult sr = engine.GridNest(tonest[0], rot, rectangles[i], form);

                        if (sr != null && sr.Count > 0)
                        {
                            sres.Add(sr);
                        }
                    }

                    if (!running)
                        return;

                    UpdateResultMulti(ref nested, ref util, ref sheets, sres, engine.Tools.Direction, true);

                    NestProgress(null, 0);
                }
            }
            else
            {
                // One sheet: each listed rotation is tried exactly once on sheet 0, in shuffled
                // order.
                Calc.RandomShuffle(rotlist, rnd);

                foreach (double rot in rotlist)
                {
                    engine.ResetParts();

                    sres.Clear();

                    Nested = 0;

                    Application.DoEvents();

                    if (!running)
                        return;

                    engine.SetSheet(this.sheets[0]);

                    SpanGrid form = new SpanGrid(engine.CurrentSheet.OriginalGrid);

                    SheetResult sr = engine.GridNest(tonest[0], rot, rectangles[0], form);

                    if (sr != null && sr.Count > 0)
                        sres.Add(sr);

                    if (!running)
                        return;

                    UpdateResultMulti(ref nested, ref util, ref sheets, sres, engine.Tools.Direction, true);

                    NestProgress(null, 0);
                }

                // After the listed angles, a free-rotation part keeps trying uniformly random
                // angles in [0, 2π) until stopped; otherwise the run ends here.
                if (prt.RotationType == RotationType.Free)
                {
                    while (running)
                    {
                        engine.ResetParts();

                        sres.Clear();

                        Nested = 0;

                        for (int i = 0; i < this.sheets.Count; i++)
                        {
                            Application.DoEvents();

                            if (!running)
                                return;

                            engine.SetSheet(this.sheets[i]);

                            SpanGrid form = new SpanGrid(engine.CurrentSheet.OriginalGrid);

                            double rot = rnd.NextDouble() * (Math.PI * 2.0);

                            SheetResult sr = engine.GridNest(tonest[0], rot, rectangles[i], form);

                            if (sr != null && sr.Count > 0)
                                sres.Add(sr);
                        }

                        if (!running)
                            return;

                        UpdateResultMulti(ref nested, ref util, ref sheets, sres, engine.Tools.Direction, true);

                        NestProgress(null, 0);
                    }
                }
                else
                    running = false;
            }

        }
    
        /// <summary>
        /// Builds the grid nesting rectangle for one sheet. It takes the extents of the sheet's
        /// outer outlines, shrinks them by the collar width minus half the part distance, and maps
        /// them into engine coordinates. Then it moves the bottom and left edges inward by just
        /// over one grid cell. Example: collar 10 and distance 4 shrink each side by 8.
        /// </summary>
        private Extents2d FindRectangle(NestEngine engine, EntitySheet sht)
        {
            Extents2d ext = CompCollar(sht.Geometry, 0.0).Extents;

            ext.Offset(-(sht.CollarWidth - nestdata.PartDistance * 0.5));
            
            ext.Transform(engine.SheetTransform);

            ext.Bottom += engine.GridSize * 1.01;
            ext.Left += engine.GridSize * 1.01;            

            return ext;
        }

        /// <summary>
        /// Search for several part types: a hill climb over the order of the part list, running one
        /// CGNest trial per pass until a trial places nothing or running is cleared.
        /// </summary>
        private void NormalNest()
        {
            textBox1.Text = Txt.rckb;

            NestEngine engine;
            List<NestPart> tonest;

            PrepareNesting(out engine, out tonest, 0, false);

            engine.ProgressFunc = NestProgress;

            // tmp starts as the initial order and is handed to CGNest as the best order found so
            // far.
            List<NestPart> tmp = new List<NestPart>();
            List<NestPart> stack = new List<NestPart>();

            int maxq = 0;

            for (int i = 0; i < tonest.Count; i++)
            {
                NestPart part = tonest[i];

                tmp.Add(part);

                if (i == 0 || i > 0 && part != tonest[i - 1])
                {
                    stack.Add(part);
                }

                if (part.Quantity > maxq)
                    maxq = part.Quantity;
            }

            // util starts at the largest value, but the first result is still accepted because
            // sheets is 0, which UpdateResultMulti treats as no result yet.
            double util = Double.MaxValue;
            int nested = 0;
            int sheets = 0;

            tid = new Stopwatch();
            tid.Start();

            Trial = 0;

            try
            {
                while (running)
                {
                    if (!CGNest(ref tonest, ref tmp, ref nested, ref util, ref sheets, engine))
                        break;

                    Application.DoEvents();
                }
            }
            catch(Exception ex)
            {
                // Any exception ends the search and shows its stack trace.
                MessageBox.Show(ex.StackTrace);
            }   
        }
        
        /// <summary>
        /// Sets a Weight in [0.15, 0.85] for each distinct part, from its share of the total area.
        /// The total adds each list entry, so repeated copies count again. Example: two parts with
        /// areas 1 and 3 give shares 0.25 and 0.75. Scaling to the min..max range gives 0 and 1,
        /// and the final mapping gives 0.15 and 0.85.
        /// </summary>
        private void CalcWeights(List<NestPart> parts)
        {
            double total = 0.0;
            // Used only to visit each distinct part once, since the list holds one entry per copy.
            Dictionary<NestPart, double> dict = new Dictionary<NestPart, double>();

            foreach (NestPart part in parts)
            {
                total += part.Area;

                dict[part] = 0.0;
            }

            double min = Double.MaxValue;
            double max = 0.0;

            foreach (KeyValuePair<NestPart, double> kv in dict)
            {
                NestPart part = kv.Key;

                part.Weight = part.Area / total;

                if (part.Weight < min)
                    min = part.Weight;

                if (part.Weight > max)
                    max = part.Weight;
            }

            foreach (KeyValuePair<NestPart, double> kv in dict)
            {
                NestPart part = kv.Key;

                double range = max - min;

                part.Weight = (part.Weight - min) * (1.0 / range);

                part.Weight = part.Weight * 0.7 + 0.15;
            }
        }

        /// <summary>
        /// Reorders parts by a random key in descending order. e in [0, 1] is first mapped to [0.5,
        /// 1]. At e = 0 the key is the biased random number alone; otherwise it is Weight times
        /// that number, so heavier parts tend to come first.
        /// </summary>
        private void SortParts(List<NestPart> parts, double e)
        {
            e = 0.50 + e * 0.5;

            List<Pair<NestPart, double>> lst = new List<Pair<NestPart, double>>();

            foreach (NestPart part in parts)
            {
                double rnd = Calc.Bias(e, this.rnd.NextDouble());

                if (e == 0.5)
                    lst.Add(new Pair<NestPart, double>(part, rnd));
                else
                    lst.Add(new Pair<NestPart, double>(part, part.Weight * rnd));
            }

            lst.Sort(delegate(Pair<NestPart, double> p1, Pair<NestPart, double> p2)
            {
                return p2.Second.CompareTo(p1.Second);
            });

            parts.Clear();

            foreach (Pair<NestPart, double> pair in lst)
                parts.Add(pair.First);
        }

        /// <summary>
        /// One grid trial: places the current order on each sheet with GridNestMulti inside that
        /// sheet's rectangle, and tags the non-empty results as Grid. It returns false when stopped
        /// or when no sheet took a part. Otherwise it updates the best order like CGNest and
        /// mutates a copy of it.
        /// </summary>
        private bool GridNest(ref List<NestPart> tonest, ref List<NestPart> best, ref int nested, ref double utilization, ref int sheetcnt, NestEngine engine)
        {
            Nested = 0;

            NestProgress(null, 0);

            engine.ResetParts();

            List<SheetResult> sres = new List<SheetResult>();

            for (int i = 0; i < sheets.Count; i++)
            {
                Application.DoEvents();

                if (!running)
                    break;

                engine.SetSheet(sheets[i]);

                Extents2d rect = this.rectangles[i];

                SheetResult sr = engine.GridNestMulti(tonest, rect);

                if (sr != null && sr.Count > 0)
                {
                    sres.Add(sr);

                    sr.method = NestMethod.Grid;
                }
            }

            if (!running)
                return false;

            if (sres.Count > 0)
            {
                if (UpdateResultMulti(ref nested, ref utilization, ref sheetcnt, sres, engine.Tools.Direction, false))
                {
                    best.Clear();

                    foreach (NestPart part in tonest)
                        best.Add(part);
                }

                tonest.Clear();

                foreach (NestPart part in best)
                    tonest.Add(part);

                Mutate(ref tonest, rnd);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// One trial of the order search. The engine is reset and the current order is nested sheet
        /// by sheet, keeping the non-empty results. If the trial wins, its order becomes best. The
        /// next order is always a mutation of best, not of the trial that just ran. It returns
        /// false when stopped or when nothing was placed, which ends NormalNest.
        /// </summary>
        private bool CGNest(ref List<NestPart> tonest, ref List<NestPart> best, ref int nested, ref double utilization, ref int sheetcnt, NestEngine engine)
        {
            Nested = 0;

            NestProgress(null, 0);

            engine.ResetParts();

            List<SheetResult> sres = new List<SheetResult>();

            for (int i = 0; i < sheets.Count; i++)
            {
                Application.DoEvents();

                if (!running)
                    break;

                engine.SetSheet(sheets[i]);

                SheetResult sr = engine.Nest(tonest);

                if (sr != null && sr.Count > 0)
                {
                    sres.Add(sr);

                    sr.method = NestMethod.CG;
                }
            }

            if (!running)
                return false;

            if (sres.Count > 0)
            {
               if (UpdateResultMulti(ref nested, ref utilization, ref sheetcnt, sres, engine.Tools.Direction, false))
               {
                    best.Clear();

                    foreach (NestPart part in tonest)
                        best.Add(part);
                }

                tonest.Clear();

                foreach (NestPart part in best)
                    tonest.Add(part);

                Mutate(ref tonest, rnd);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds a fresh engine and fills the sheets, rectangles, dict, tonest and PartsToNest
        /// fields that every search reads, and loads the material and machine into mat and mac. It
        /// must run before any nesting call. anglestep adds evenly spaced rotations, and
        /// allowmirror sets mirroring on each part.
        /// </summary>
        private void PrepareNesting(out NestEngine engine, out List<NestPart> tonest, int anglestep, bool allowmirror)
        {
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            engine = new NestEngine(rnd);
            engine.ExactNesting = true;

            // The base grid cell is 1/1000 of the first sheet's height and is then scaled by
            // accuracy. For a 1000-high sheet, accuracy 0 gives a cell of 5.0, 0.5 gives 1.0, 0.75
            // gives 0.475 and 1 gives 0.1.
            engine.GridSize = nestdata.Sheets[0].Extents.Height / 1000.0;

            if (nestdata.Accuracy <= 0.5)
            {
                engine.GridSize *= 1.0 + (1.0 - (nestdata.Accuracy * 2.0)) * 4.0;
            }
            else
            {
                engine.GridSize *= 0.1 + (1.0 - ((nestdata.Accuracy - 0.5) * 2.0)) * 0.75;
            }

            CoreAPI.EchoLine(Txt.acyh + engine.GridSize);

            engine.PartDistance = nestdata.PartDistance;

            engine.Corner = nestdata.Corner;

            // Auto direction picks Horizontal, or Vertical when the first sheet is wider than it
            // is tall.
            if (nestdata.Direction == NestDirection.Auto)
            {
                engine.Direction = NestDirection.Horizontal;

                if (nestdata.Sheets[0].Extents.Width > nestdata.Sheets[0].Extents.Height)
                    engine.Direction = NestDirection.Vertical;
            }
            else
            {
                engine.Direction = nestdata.Direction;
            }

            engine.Tools = new ToolSetup();
            engine.Tools.Direction = mac.ToolVector();
            engine.Tools.MinQty = nestdata.MinTools;
            engine.Tools.MaxQty = nestdata.MaxTools;
            engine.Tools.MinDist = nestdata.MinToolDistance;
            engine.Tools.MaxDist = nestdata.MaxToolDistance;

            // Equal spacing divides the sheet side along the tool direction by the minimum tool
            // count, clamps the result to the machine range, and fixes both min and max to it.
            // Example: width 3000 and 3 tools give 1000.
            if (nestdata.ToolType == MultipleToolType.Equal)
            {
                double dist = mac.ToolMinDistance;

                if (mac.ToolDirection == ToolDirection.BottomToTop ||
                    mac.ToolDirection == ToolDirection.TopToBottom)
                {
                    dist = nestdata.Sheets[0].Extents.Height / nestdata.MinTools;
                }
                else
                {
                    dist = nestdata.Sheets[0].Extents.Width / nestdata.MinTools;
                }

                dist = Calc.Clamp(dist, mac.ToolMinDistance, mac.ToolMaxDistance);

                engine.Tools.MinDist = dist;
                engine.Tools.MaxDist = dist;
            }

            // Area of the smallest closed counterclockwise outline among all parts with a
            // quantity, used below to drop clockwise loops of a smaller area from the collision
            // geometry.
            double smallest_area = Double.MaxValue;

            for (int p = 0; p < nestdata.Parts.Count; p++)
            {
                if (nestdata.Parts[p].Quantity > 0)
                {
                    Region2d geo = new Region2d(nestdata.Parts[p].Prt.GetGeometry());

                    foreach (Poly2d poly in geo)
                    {
                        if (poly.Closed && poly.Direction == Direction.CounterClockWise)
                        {
                            double area = poly.Area;

                            if (area < smallest_area)
                                smallest_area = area;
                        }
                    }
                }
            }
           
            rectangles.Clear();

            for (int i = 0; i < nestdata.Sheets.Count; i++)
            {
                // Outer sheet outlines are shrunk by the collar width minus the part distance.
                // Holes and clamp zones are added as they are.
                double off = nestdata.Sheets[i].CollarWidth - nestdata.PartDistance;

                Region2d ngeo = CompCollar(nestdata.Sheets[i].Geometry, off);

                ngeo.Polys.AddRange(nestdata.Sheets[i].Holes());
                ngeo.Polys.AddRange(nestdata.Sheets[i].GetClampZones());

                Extents2d geoext = ngeo.Extents;

                foreach (Region2d obst in nestdata.Obstacles)
                {
                    foreach (Poly2d poly in obst)
                    {
                        // Obstacles whose extents touch the sheet are copied with reversed
                        // direction and added to the sheet geometry; the original obstacle
                        // polygons are left unchanged.
                        if (poly.Extents.Overlaps(geoext))
                        {
                            Poly2d np = new Poly2d(poly);
                            np.Reverse();

                            ngeo.Polys.Add(np);
                        }
                    }
                }

                Sheet sheet = new Sheet(engine, ngeo.Polys, nestdata.Sheets[i].Quantity, nestdata.Sheets[i].GrainAngle);

                sheets.Add(sheet);

                rectangles.Add(FindRectangle(engine,nestdata.Sheets[i]));
            }

            tonest = new List<NestPart>();

            dict.Clear();

            for (int p = 0; p < nestdata.Parts.Count; p++)
            {
                if (nestdata.Parts[p].Quantity > 0)
                {
                    List<Poly2d> collgeo = new List<Poly2d>();

                    foreach (Poly2d poly in nestdata.Parts[p].Prt.CollisionGeometry(false, true, true, false))
                    {
                        Poly2d poly2 = new Poly2d(poly);

                        if (poly2.Closed &&
                            poly2.Direction == Direction.ClockWise &&
                            poly2.Area < smallest_area)
                        {
                            continue;
                        }

                        collgeo.Add(poly2);
                    }
                    // Each part type becomes one NestPart, and tonest gets that same object once
                    // per unit of quantity. The swap routines rely on this and compare entries by
                    // reference.
                    NestPart part = new NestPart(engine, collgeo, nestdata.Parts[p].Quantity);

                    dict.Add(part, nestdata.Parts[p].Prt);

                    part.Align = nestdata.Parts[p].Align;

                    foreach (double r in nestdata.Parts[p].Rotation) 
                        part.AddRotation(r);

                    if (anglestep > 0)
                    {
                        for (int i = 0; i < 360; i += anglestep)
                            part.AddRotation(i * (Math.PI / 180.0));
                    }

                    part.AllowMirror = allowmirror;

                    engine.AddPart(part);

                    for (int i = 0; i < nestdata.Parts[p].Quantity; i++)
                        tonest.Add(part);
                }
            }

            // The order comes from NestPart's own comparison, before any mutation.
            tonest.Sort();

            PartsToNest = tonest.Count;

            Nested = 0;
        }

        /// <summary>
        /// Returns only the counterclockwise outlines of r, offset inward by off. A negative off
        /// grows the outline only when the region fills its own extents, which is within 0.0001 for
        /// a rectangle, and then no gap type is used. Otherwise a negative off becomes 0. Example:
        /// off -3 grows a rectangular sheet by 3 but leaves an L-shaped sheet at its original size.
        /// </summary>
        private Region2d CompCollar(Region2d r, double off)
        {
            OffsetGapType gaptype = OffsetGapType.Radial;

            if (off < 0 && Calc.Equals(r.Extents.Area, r.Area, 0.0001))
            {
                gaptype = OffsetGapType.None;
            }
            else if (off < 0)
                off = 0;

            Region2d newgeo = new Region2d();

            foreach (Poly2d poly in r.Polys)
            {
                if (poly.Direction == Direction.CounterClockWise)
                {
                    Region2d ngeo = new Region2d();
                    ngeo.Add(poly.Offset(-off, gaptype, 3.0 * Math.Abs(off), false));
                    newgeo.Polys.AddRange(ngeo);
                }
            }

            return newgeo;
        }

        /// <summary>
        /// Scores one trial and keeps it if it is better. Utilization is the average over sheets of
        /// UtilSheet, except that the last sheet uses UtilLength when every part was placed. It
        /// returns true and plots the trial when it becomes the new best. Trial is counted even
        /// when sres is empty.
        /// </summary>
        private bool UpdateResultMulti(ref int nested, ref double utilization, ref int sheetcnt, List<SheetResult> sres, Vector2d tooldir, bool single)
        {
            if (!running)
                return false;

            Trial++;

            if (sres.Count <= 0)
                return false;

            double util = 0.0;
            int tn = 0;

            foreach (SheetResult sr in sres)
                tn += sr.Count;

            double netutil = 0.0;

            for (int i = 0; i < sres.Count; i++)
            {
                SheetResult sr = sres[i];

                if (i == sres.Count - 1)
                {
                    if (tn >= PartsToNest)
                    {
                        util += sr.UtilLength;
                    }
                    else
                    {
                        util += sr.UtilSheet;
                    }
                }
                else
                    util += sr.UtilSheet;

                netutil += sr.UtilBox;
            }

            util /= sres.Count;
            netutil /= sres.Count;

            bool upd = false;

            // Single-part rule: more placed parts wins. On a tie, fewer sheets wins, or the first
            // result wins, and on equal sheets the higher utilization wins.
            if (single)
            {
                if (tn > nested)
                {
                    upd = true;
                }
                else if (tn == nested)
                {
                    if (sres.Count < sheetcnt || sheetcnt <= 0)
                    {
                        upd = true;
                    }
                    else if ((sres.Count == sheetcnt) && (util > utilization))
                    {
                        upd = true;
                    }
                }
            }
            else
            {
                if (tn >= PartsToNest && nested < PartsToNest)
                {
                    upd = true;
                }
                else if (tn < PartsToNest && nested >= PartsToNest)
                {
                    upd = false;
                }
                else if (sres.Count < sheetcnt || sheetcnt <= 0)
                {
                    upd = true;
                }
                else if ((sres.Count == sheetcnt) && (util > utilization))
                {
                    upd = true;
                }
            }

            if (upd)
            {
                utilization = util;
                nested = tn;
                sheetcnt = sres.Count;

                // The list is copied because the callers clear and reuse sres for the next trial.
                MultiResult mr = new MultiResult(new List<SheetResult>(sres), tid.Elapsed);

                toplist2.Insert(0, mr);

                UpdateTopList();

                PlotResultMulti(mr);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the drawn layout with the given result. Each placed part is rebuilt from its
        /// source part, with the source matrix combined with the nesting transform, plus copies of
        /// its labels and a tool setup. It then fills the statistics: average box utilization,
        /// sheet count, placed/total, elapsed time, and the last sheet's size and nested height.
        /// </summary>
        private void PlotResultMulti(MultiResult mr)
        {
            CoreAPI.CurrentDrawing.EraseEntities(ents);
            ents.Clear();

            label5.Text = Txt.rdsd;

            int cnt = 0;
            double netutil = 0.0;

            foreach (SheetResult sr in mr.sres)
            {
                cnt += sr.Count;

                netutil += sr.UtilBox;

                foreach (Result res in sr.Result)
                {
                    EntityPart org = dict[res.prt];

                    EntityPart prt = new EntityPart(org.Part.Part, org.Matrix * res.m);

                    foreach (PartLabel l in org.Labels)
                        prt.Labels.Add(new PartLabel(l));

                    prt.Part = org.Part;

                    double sep = res.sep;

                    // A single tool uses the machine's tool distance instead of the separation
                    // stored in the result.
                    if (res.tools == 1)
                        sep = mac.ToolDistance;

                    prt.Tools = ToolConfig.CreateFromTools(res.tools, sep, mac.ToolDirection);

                    ents.Add(CoreAPI.CurrentDrawing.AddEntity(prt));
                }
            }

            if (mr.sres.Count <= 0)
            {
                textBox2.Text = Txt.rdsd;
                textBox3.Text = Txt.rdsd;
                textBox4.Text = Txt.rdsd;
                textBox5.Text = Txt.rdsd;
                textBox6.Text = Txt.rdsd;

                label7.Text = Txt.rdsd;
            }

            netutil /= mr.sres.Count;

            bool metric = (CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric);

            textBox2.Text = Format.RealToString(netutil * 100, 2, true) + Txt.rfkf;
            textBox5.Text = mr.sres.Count.ToString();

            textBox3.Text = cnt + Txt.huu + PartsToNest;

            label7.Text = mr.time.Hours.ToString(Txt.izny) + Txt.ifk +
                                mr.time.Minutes.ToString(Txt.izny) + Txt.ifk +
                                mr.time.Seconds.ToString(Txt.izny);

            SheetResult last = mr.sres[mr.sres.Count - 1];

            // Values are shown with two decimals in a metric drawing; otherwise they are converted
            // from millimetres to inches and shown with three.
            if (metric)
            {
                textBox4.Text = Format.RealToString(last.Extents.Width, metric ? 2 : 3, true) + Txt.kyu + Format.RealToString(last.Extents.Height, metric ? 2 : 3, true);
                textBox6.Text = Format.RealToString(last.NestedHeight, metric ? 2 : 3, true);
            }
            else
            {                
                double width = UnitConverter.Convert(last.Extents.Width, UnitType.Millimeter, UnitType.Inch);
                double height = UnitConverter.Convert(last.Extents.Height, UnitType.Millimeter, UnitType.Inch);
                double nheight = UnitConverter.Convert(last.NestedHeight, UnitType.Millimeter, UnitType.Inch);

                textBox4.Text = Format.RealToString(width, metric ? 2 : 3, true) + Txt.kyu + Format.RealToString(height, metric ? 2 : 3, true);
                textBox6.Text = Format.RealToString(nheight, metric ? 2 : 3, true) ;
            }

            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }

      

        /// <summary>
        /// Adds a numbered entry for the newest result and selects index 0, which matches the front
        /// of toplist2. After three results, entry 3 at index 2 shows the oldest.
        /// </summary>
        private void UpdateTopList()
        {
            int cnt = comboBox1.Items.Count;

            cnt++;

            comboBox1.Items.Add(cnt.ToString());

            comboBox1.SelectedIndex = 0;
        }

        /// <summary>
        /// Lets the user redisplay any earlier result; no selection (-1) is ignored.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            int sel = comboBox1.SelectedIndex;

            if (sel < 0)
                return;
            
            PlotResultMulti(toplist2[sel]); 
        }

        /// <summary>
        /// Chooses one random change to the order, using cumulative weights. p falls in 0..135:
        /// 0–20 moves one entry, 21–25 moves two, 26–35 moves a run of copies, 36–85 swaps once,
        /// 86–105 twice, 106–115 three times, 116–120 four times, and 121–135 shuffles everything.
        /// Lists of one entry or none stay unchanged.
        /// </summary>
        private void Mutate(ref List<NestPart> tonest, Random rnd)
        {
            const int perc_none = 20;
            const int perc_small1 = 5;
            const int perc_small2 = 10;
            const int perc_small1a = 50;
            const int perc_small2a = 20;
            const int perc_small3a = 10;
            const int perc_small4a = 5;
            const int perc_swap = 15;
                        
            int tp_none = 0 + perc_none;
            int tp_small1 = tp_none + perc_small1;
            int tp_small2 = tp_small1 + perc_small2;
            int tp_small1a = tp_small2 + perc_small1a;
            int tp_small2a = tp_small1a + perc_small2a;
            int tp_small3a = tp_small2a + perc_small3a;
            int tp_small4a = tp_small3a + perc_small4a;
            int tp_swap = tp_small4a + perc_swap;

            int p = rnd.Next(tp_swap + 1);

            if (tonest.Count <= 1)
                return;

            if (p <= tp_none)
            {
                SmallSwap(ref tonest, rnd);
            }
            else if (p <= tp_small1)
            {
                SmallSwap(ref tonest, rnd);
                SmallSwap(ref tonest, rnd);
            }
            else if (p <= tp_small2)
            {
                SmallSwapAll(ref tonest, rnd);
            }
            else if (p <= tp_small1a)
            {
                Swap(tonest, rnd);
            }
            else if (p <= tp_small2a)
            {
                Swap(tonest, rnd);
                Swap(tonest, rnd);
            }
            else if (p <= tp_small3a)
            {
                Swap(tonest, rnd);
                Swap(tonest, rnd);
                Swap(tonest, rnd);
            }
            else if (p <= tp_small4a)
            {
                Swap(tonest, rnd);
                Swap(tonest, rnd);
                Swap(tonest, rnd);
                Swap(tonest, rnd);
            }
            else if (p <= tp_swap)
            {
                Calc.RandomShuffle(tonest, rnd);
            }
        }

        /// <summary>
        /// Exchanges two entries. The second index is drawn again until it holds a different part,
        /// so two copies of the same part are never swapped.
        /// </summary>
        private static void Swap(List<NestPart> tonest, Random rnd)
        {
            int i1 = rnd.Next(tonest.Count);
            int i2 = rnd.Next(tonest.Count);

            while (tonest[i2] == tonest[i1])
            {
                i2 = rnd.Next(tonest.Count);
            }

            NestPart part = tonest[i1];
            tonest[i1] = tonest[i2];
            tonest[i2] = part;
        }

        /// <summary>
        /// Moves the block of identical entries around a random start to a random place among the
        /// other entries. Example: [A,A,B,C] with start 1 takes the block 0..1, leaves [B,C], and
        /// rp = 1 gives [B,A,A,C]. rp is below the count of other entries, so the block is never
        /// placed last.
        /// </summary>
        private void SmallSwapAll(ref List<NestPart> tonest, Random rnd)
        {
            int cnt = tonest.Count;

            if (cnt <= 1)
                return;

            int start = rnd.Next(cnt);

            int idx1 = start; 
            int idx2 = start;

            for (int i = start; i < cnt; i++)
            {
                if (tonest[i] != tonest[start])
                    break;

                idx2 = i;
            }

            for (int i = start; i >= 0; i--)
            {
                if (tonest[i] != tonest[start])
                    break;

                idx1 = i;
            }

            List<NestPart> lst = new List<NestPart>();
            List<NestPart> lst2 = new List<NestPart>();

            for (int i = 0; i < cnt; i++)
            {
                if (i >= idx1 && i <= idx2)
                    lst.Add(tonest[i]);
                else
                    lst2.Add(tonest[i]);
            }

            int rp = rnd.Next(lst2.Count);

            tonest.Clear();

            for (int i = 0; i < rp; i++)
                tonest.Add(lst2[i]);

            for (int i = 0; i < lst.Count; i++)
                tonest.Add(lst[i]);

            for (int i = rp; i < lst2.Count; i++)
                tonest.Add(lst2[i]);
        }

        /// <summary>
        /// Removes one random entry and puts it back before a random remaining entry. Example:
        /// [A,B,C,D] with D removed can give [D,A,B,C], [A,D,B,C] or [A,B,D,C], but never the end
        /// slot.
        /// </summary>
        private void SmallSwap(ref List<NestPart> tonest, Random rnd)
        {
            int cnt = tonest.Count;

            if (cnt <= 1)
                return;

            List<NestPart> tmp = new List<NestPart>();
            int idx = rnd.Next(cnt);

            for (int i = 0; i < cnt; i++)
                if (i != idx)
                    tmp.Add(tonest[i]);

            cnt = tmp.Count;

            NestPart part = tonest[idx];

            tonest.Clear();

            idx = rnd.Next(cnt);

            for (int i = 0; i < idx; i++)
                tonest.Add(tmp[i]);

            tonest.Add(part);

            for (int i = idx; i < cnt; i++)
                tonest.Add(tmp[i]);
        }

        /// <summary>
        /// Grows rect down, up, right and left, in that order, by the distance BumpDistance reports
        /// toward bumppolys in each direction, capped by maxbump. Each step measures from the
        /// rectangle already grown by the earlier steps.
        /// </summary>
        private Extents2d ExpandRectangle(Extents2d rect, double maxbump, List<Poly2d> bumppolys)
        {
            List<Poly2d> pp = new List<Poly2d>() { rect.ToPoly() };

            Extents2d big = new Extents2d(rect);
            big.Offset(maxbump * 1.1);

            double d = BumpDistance.Distance(pp, bumppolys, Math.PI * 1.5, maxbump);

            rect.Bottom -= d;

            pp[0] = rect.ToPoly();

            d = BumpDistance.Distance(pp, bumppolys, Math.PI / 2.0, maxbump);

            rect.Top += d;

            pp[0] = rect.ToPoly();

            d = BumpDistance.Distance(pp, bumppolys, 0, maxbump);

            rect.Right += d;

            pp[0] = rect.ToPoly();

            d = BumpDistance.Distance(pp, bumppolys, Math.PI, maxbump);

            rect.Left -= d;

            return new Extents2d(rect);
        }

        /// <summary>
        /// Starts the search once the form is visible; DoEvents lets it paint first. A form with no
        /// sheets closes at once. StartNest blocks here until the search ends, and then the first
        /// button turns into the OK button.
        /// </summary>
        private void NestResult_Shown(object sender, EventArgs e)
        {
            Application.DoEvents();

            if (nestdata.Sheets.Count <= 0)
            {
                this.Close();

                return;
            }

            CoreAPI.CurrentDrawing.EraseEntities(ents);
            ents.Clear();

            comboBox1.Items.Clear();
            toplist.Clear();

            StartNest();

            button3.Text = LTF.OK;
        }

        /// <summary>
        /// Cancel: stops the search, removes the drawn layout and closes.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            running = false;

            CoreAPI.CurrentDrawing.EraseEntities(ents);
            ents.Clear();

            this.Close();
        }

        /// <summary>
        /// While running, this button only stops the search. Resetting DialogResult to None keeps
        /// the form open even though the button's own DialogResult is OK. Once the search has
        /// stopped, it closes the form and leaves the last layout drawn.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (running)
            {
                running = false;

                DialogResult = DialogResult.None;

                button3.Text = LTF.OK;
            }
            else
            {                
                this.Close();
            }
        }

        /// <summary>
        /// Ensures any running loop exits after its next DoEvents when the form closes.
        /// </summary>
        private void NestResult_FormClosing(object sender, FormClosingEventArgs e)
        {
            running = false;
        }

        /// <summary>
        /// Saves the checkbox state to user settings whenever it changes.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            using (UserConfig cfg = new UserConfig(Txt.iugems, false, false))
                cfg[Txt.sBahakutt] = checkBox1.Checked;
        }

        private IContainer components = null;

        private Button button3;
        private Button button4;
        private TextBox textBox1;
        private Label label1;
        private Label label2;
        private TextBox textBox2;
        private Label label3;
        private TextBox textBox3;
        private Label label4;
        private TextBox textBox4;
        private Label label5;
        private ComboBox comboBox1;
        private Label label6;
        private Label label7;
        private CheckBox checkBox1;
        private TextBox textBox5;
        private Label label8;
        private TextBox textBox6;
        private Label label9;

        /// <summary>
        /// Disposes designer components along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: button3 is the OK/accept button, button4 is Cancel, the text boxes are
        /// read-only displays, and the Shown, Load and FormClosing handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NestResult));
            this.button3 = new Button();
            this.button4 = new Button();
            this.textBox1 = new TextBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.textBox2 = new TextBox();
            this.label3 = new Label();
            this.textBox3 = new TextBox();
            this.label4 = new Label();
            this.textBox4 = new TextBox();
            this.label5 = new Label();
            this.comboBox1 = new ComboBox();
            this.label6 = new Label();
            this.label7 = new Label();
            this.checkBox1 = new CheckBox();
            this.textBox5 = new TextBox();
            this.label8 = new Label();
            this.textBox6 = new TextBox();
            this.label9 = new Label();
            this.SuspendLayout();
            // 
            // button3
            // 
            this.button3.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.button3, Txt.dku);
            this.button3.Name = Txt.dku;
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // button4
            // 
            this.button4.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.button4, Txt.dkt);
            this.button4.Name = Txt.dkt;
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, Txt.elw);
            this.textBox1.Name = Txt.elw;
            this.textBox1.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, Txt.dlb);
            this.label1.Name = Txt.dlb;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, Txt.dtj);
            this.label2.Name = Txt.dtj;
            // 
            // textBox2
            // 
            resources.ApplyResources(this.textBox2, Txt.fbk);
            this.textBox2.Name = Txt.fbk;
            this.textBox2.ReadOnly = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, Txt.eav);
            this.label3.Name = Txt.eav;
            // 
            // textBox3
            // 
            resources.ApplyResources(this.textBox3, Txt.gic);
            this.textBox3.Name = Txt.gic;
            this.textBox3.ReadOnly = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, Txt.ebw);
            this.label4.Name = Txt.ebw;
            // 
            // textBox4
            // 
            resources.ApplyResources(this.textBox4, Txt.iar);
            this.textBox4.Name = Txt.iar;
            this.textBox4.ReadOnly = true;
            // 
            // label5
            // 
            this.label5.ForeColor = System.Drawing.Color.FromArgb(128, 128, 255);
            resources.ApplyResources(this.label5, Txt.dyd);
            this.label5.Name = Txt.dyd;
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, Txt.dwy);
            this.comboBox1.Name = Txt.dwy;
            this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, Txt.dzr);
            this.label6.Name = Txt.dzr;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, Txt.dxz);
            this.label7.Name = Txt.dxz;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, Txt.dkw);
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = CheckState.Checked;
            this.checkBox1.Name = Txt.dkw;
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            // 
            // textBox5
            // 
            resources.ApplyResources(this.textBox5, Txt.ias);
            this.textBox5.Name = Txt.ias;
            this.textBox5.ReadOnly = true;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, Txt.eab);
            this.label8.Name = Txt.eab;
            // 
            // textBox6
            // 
            resources.ApplyResources(this.textBox6, Txt.iat);
            this.textBox6.Name = Txt.iat;
            this.textBox6.ReadOnly = true;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, Txt.dzm);
            this.label9.Name = Txt.dzm;
            // 
            // NestResult
            // 
            this.AcceptButton = this.button3;
            resources.ApplyResources(this, Txt.dlf);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button4;
            this.Controls.Add(this.textBox6);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.textBox5);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.textBox4);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label7);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = Txt.jvt;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.NestResult_FormClosing);
            this.Load += new EventHandler(this.NestResult_Load);
            this.Shown += new EventHandler(this.NestResult_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
  
    /// <summary>
    /// One accepted layout: its per-sheet results and the elapsed time when it was found, used to
    /// replot it from the result list.
    /// </summary>
    public class MultiResult
    {
        public List<SheetResult> sres;
        public TimeSpan time;

        public MultiResult(List<SheetResult> sres, TimeSpan time)
        {
            this.sres = sres;
            this.time = time;
        }
    }
}
