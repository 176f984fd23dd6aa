/*
 * Runs the interactive cutting-process command and holds static helpers that other CAM code calls
 * for reports, simulation, geometry and NC output. Execute checks the license, loads material and
 * machine into the instance fields, creates the output folders and resolves a cut order or tube
 * from the drawing. It validates the job and then hands over to Apply, which loops over a modal
 * process dialog and dispatches its simulate, 3D, report and cost actions. Reports follow either
 * the older Report2 path or the Report3 dataset path, both fed from aggregated simulation nodes.
 * The remaining statics handle NC arc and line writing, string escaping, tangent ranges, two-axis
 * rotation solving and inner-corner filleting, and each reads material and machine settings
 * afresh.
 */
using DORROTRA.Report2;
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using DALVEREX;
using DALVEREX.DORROTRA.DB;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System.Diagnostics;
using Report3 = DALVEREX.DORROTRA.Report3;

namespace Cam2d2
{
    /// <summary>
    /// Registered as a user command. The two fields hold the machine and material for one run, so
    /// instance methods that read mac, such as GetCutOrder and ZeroCorner, must run after Execute
    /// or Apply has filled them.
    /// </summary>
    public class CommandProcess2 : DALVEREX.DORROTRA.IUserCommand
    {
        /// <summary>
        /// Filled by GetMatMac in Execute and replaced by Apply; GetCutOrder reads its zero corner,
        /// IgnoreSheets flag and name for the per-machine cut-order config key.
        /// </summary>
        Machine2 mac;
        Material2 mat;

        /// <summary>
        /// shortkey is passed by ref and left untouched, so the caller's default shortcut stays in
        /// force; unique_id is the fixed key that identifies this command.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            // The display name is localized; only unique_id is language independent.
            name = LTF.Process;
            unique_id = "Cam2d2.CommandProcess2";
        }

        public void Execute()
        {
            // The command ends here, with no further action of its own, when the module license
            // check fails.
            if (!CoreAPI.LicenseManager("CAMODULE"))
                return;

            // Fills both fields at once; if either cannot be obtained nothing later in the command
            // runs.
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            try
            {
                // Every folder is attempted even after an earlier one fails, because each check
                // only raises the flag; the fixed output folder and the two backup folders are
                // created only when the machine enables them.
                bool badfolder = false;
                if (mac.OutputUseFixedFolder && !CoreAPI.CreateDirectory(mac.OutputFolder, 3000))
                    badfolder = true;
                if (!CoreAPI.CreateDirectory(mac.ReportFolder, 3000))
                    badfolder = true;
                if (!CoreAPI.CreateDirectory(mac.ReportFolderCost, 3000))
                    badfolder = true;
                if (mac.ReportMakeBackup && !CoreAPI.CreateDirectory(mac.ReportBackupFolder, 3000))
                    badfolder = true;
                if (mac.ReportMakeBackupCost && !CoreAPI.CreateDirectory(mac.ReportBackupFolderCost, 3000))
                    badfolder = true;
                if (badfolder)
                    throw new Exception(LTF.ErrorCreatingFolder);
            }
            catch
            {
                // The catch also swallows exceptions thrown by CreateDirectory itself; in every
                // case it only writes a line and the command goes on with whatever folders exist.
                CoreAPI.WriteLine(LTF.ProcessErrorInvalidOutFolder);
            }

            EntityCutOrder cutorder = null;
            Cam2d2.Tube.EntityTube tube = null;
            string testfile = null;

            // Holding Control while starting the command asks for a test file; a null result is
            // treated as a cancel and ends the command.
            if (CoreAPI.IsControlDown())
            {
                testfile = ChooseTestFile();
                if (testfile == null)
                    return;
            }

            // On success exactly one of cutorder and tube is set, so the code below must allow a
            // null cutorder.
            if (!GetCutOrder(out cutorder, out tube))
                return;

            // Stops before the dialog when a six-axis tube cut is mixed with other parts; a
            // tube-only job passes because the check accepts a null cut order.
            if(!VerifySixAxisSinglePart(cutorder))
            {
                MessageBox.Show(LTF.NotPossible+
                    LTF.ErrorSixAxisSinglePart);
                return;
            }

            // The distance check runs only for cut orders and only when the machine enables it. A
            // failure asks the user, the default button is No, and choosing No ends the command.
            if (cutorder != null && mac.CheckPartDistance)
            {
                if(!CommandPartDistance.Apply(cutorder))
                {
                    if (MessageBox.Show(LTF.PartsTooClose + Environment.NewLine +
                        LTF.Continue + "?",
                        LTF.Error,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.No)
                        return;
                }
            }

            // Apply reloads mat and mac, so it behaves the same whether it is reached from here or
            // called directly.
            Apply(cutorder, tube, testfile);
        }

        /// <summary>
        /// Shows the process dialog repeatedly: each pass clears Action, shows the dialog modally,
        /// runs the chosen action, then shows the dialog again. Only a close with no action set
        /// ends the loop. co is null for tube jobs, so the 2D simulation and report actions show a
        /// message instead, while the 3D simulation still runs with the tube.
        /// </summary>
        public void Apply(EntityCutOrder co , Cam2d2.Tube.EntityTube tube, string testfile, bool sim2d = true)
        {
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            bool done = false;
            using (ProcessForm2 procform = new ProcessForm2(mac, mat, co, tube, testfile, sim2d))
            {
                while (!done)
                {
                    // Needed so that closing the dialog without picking an action reads as None;
                    // otherwise the previous action would run again and the loop would never end.
                    procform.Action = ProcessAction.None;
                    procform.ShowDialog();

                    switch (procform.Action)
                    {
                        case ProcessAction.None:
                            done = true;
                            break;

                        case ProcessAction.Simulate:
                            if (co == null)
                            {
                                MessageBox.Show(LTF.NotPossible);
                                break;
                            }
                            // done is passed by value and the result is discarded, so the loop
                            // keeps going and the dialog reopens after the simulation finishes.
                            ShowSimulate(co, done, procform);
                            break;

                        case ProcessAction.Simulate3d:
                            {
                                // Uses the simulation nodes of the latest process result; tube may
                                // be null here for a cut-order job.
                                Cam2d2.Sim3d2.Sim3dForm f = new Sim3d2.Sim3dForm(procform.ProcessResult.SimNodes, co, tube);
                                f.ShowDialog();
                            }
                            break;

                        case ProcessAction.Report:
                            if (co == null)
                            {
                                MessageBox.Show(LTF.NotPossible);
                                break;
                            }
                            // A null outfile makes the report path ask the user for a template;
                            // the generated NC file supplies the report date and, when enabled,
                            // the report location.
                            RunReportNew(procform.ProcessResult.SimNodes, co, null, 
                                procform.ProcessResult.GeneratedOutFile);
                            break;

                        case ProcessAction.CostEstimate:
                            {
                                // FindEntities returns an empty list for a null cut order, so the
                                // cost form still opens for tube jobs.
                                List<Entity> ents = FindEntities(co);
                                using (CostEstimateForm ce = new CostEstimateForm(procform.ProcessResult.SimNodes, ents ,co))
                                {
                                    ce.ShowDialog();
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if this is OK, i.e non 6d with files assigned to more than one partdef
        /// </summary>
        bool VerifySixAxisSinglePart(EntityCutOrder co)
        {
            // A null cut order means a tube-only job, which passes. PD holds the PartDef of the
            // first 3D cut with a tube axis. The method fails when a later tube-axis cut belongs
            // to another PartDef, or when such a cut has been seen and ents holds more than one
            // part. Example: node 1 is a plain part and node 2 carries a tube-axis cut; after node
            // 2 is added, ents.Count is 2 with PD set, so it fails.
            if (co == null)
                return true;

            PartDef PD = null;
            Set<EntityPart> ents = new Set<EntityPart>();

            foreach (CutOrderNode node in co.Nodes)
            {
                if (node.Part != null)
                {
                    // Only PrepCut3d operations with a TubeAxis set PD; other operations are
                    // ignored.
                    foreach (PrepBase p in node.Part.Part.Operations)
                    {
                        if(p is PrepCut3d)
                        {
                            PrepCut3d Cut3d = p as PrepCut3d;
                            if (Cut3d.TubeAxis != null)
                            {
                                if (PD != null && PD != Cut3d.Part)
                                    return false;
                                PD = Cut3d.Part;
                            }
                        }
                    }
                    ents.Add(node.Part);
                    // The count check comes after the Add, so it catches the mix whether the
                    // six-axis part comes first or last.
                    if (PD != null && ents.Count > 1)
                        return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Execute treats a null return as a cancelled choice.
        /// </summary>
        string ChooseTestFile()
        {
            return ChooseTstFileForm.ChooseTstFile();
        }

        /// <summary>
        /// Lets the user place the simulated bar against the cut order's zero point, then opens the
        /// simulation. It takes bar geometry from the first SimSetup node and returns false, with
        /// no UI, when there is none. Both the live preview and the final pick are clamped to a box
        /// built from the table size, bar length and nozzle spread. Returns false on cancel and
        /// true once the simulation form has been shown; the done parameter only feeds the return
        /// value.
        /// </summary>
        static bool ShowSimulate(EntityCutOrder co, bool done, ProcessForm2 procform)
        {
            Vector2d mouseoffset;
            Point2d pickpoint;
            Point2d origo = co.ZeroPoint.As2dPoint();
            Point2d offset = new Point2d(0, 0);
            SimBar machine = new SimBar();
            machine.origo = origo;
            machine.offset = offset;

            int nozzles = 0;
            double nozzdist = 0;
            double barlength = 0;
            bool xorientation = true;
            bool axisrev = false;
            // Only the first setup node is used; the loop breaks after it.
            foreach (SimNode s in procform.ProcessResult.SimNodes)
            {
                if (s is SimSetup)
                {
                    machine.Init(s as SimSetup);
                    machine.DriveTo(null, 0);
                    nozzles = (s as SimSetup).NumNozzles;
                    nozzdist = (s as SimSetup).NozzleMinDist;
                    barlength = (s as SimSetup).BarLength;
                    xorientation = (s as SimSetup).XOrientation;
                    axisrev = (s as SimSetup).AxisReversed;
                    break;
                }
            }
            // Init is the only place shown that sets up the bar, so a missing setup node leaves it
            // null.
            if (machine.setup == null)
                return false;

            // The span between the outer nozzles. Example: 4 nozzles at 500 minimum distance give
            // 3 × 500 = 1500.
            double bardrive = (nozzles - 1) * nozzdist;
            // The table axes swap with bar orientation so that boxy always runs along the bar; Abs
            // lets negative table lengths work the same.
            double boxx = xorientation ? System.Math.Abs(machine.setup.TableYLen) : System.Math.Abs(machine.setup.TableXLen);
            double boxy = xorientation ? System.Math.Abs(machine.setup.TableXLen) : System.Math.Abs(machine.setup.TableYLen);
            double barl = System.Math.Abs(barlength);
            // Half the amount by which the bar is longer than the table along its own axis.
            // Example: bar 3000 on a 2000 table gives dx = 500, and the clamp box is shifted by
            // that amount.
            double dx = (barl - boxy) / 2;
            Extents2d bb = new Extents2d();
            Point2d zerop = new Point2d(co.ZeroPoint.X, co.ZeroPoint.Y);
            // With a normal axis the box runs from the zero point toward negative coordinates.
            // Example with X orientation: zero (0,0), barl 3000, bardrive 1500, boxx 1500 spans to
            // (-1500,-1500) and is then moved +500 in X.
            if (!axisrev)
            {
                bb = new Extents2d(zerop, new Point2d(zerop.X - barl + bardrive, zerop.Y - boxx));
                // With Y orientation the bar runs along Y, so the bar and table extents trade
                // axes.
                if (!xorientation)
                    bb = new Extents2d(zerop, new Point2d(zerop.X - boxx, zerop.Y - barl + bardrive));
                if (xorientation)
                    bb.Translate(dx, 0);
                else
                    bb.Translate(0, dx);
            }

            else
            {
                // With a reversed axis the bar span runs toward positive coordinates along the
                // bar, and the overhang shift has the opposite sign.
                bb = new Extents2d(zerop, new Point2d(co.ZeroPoint.X + barl - bardrive, co.ZeroPoint.Y - boxx));
                if (!xorientation)
                    bb = new Extents2d(zerop, new Point2d(co.ZeroPoint.X - boxx, co.ZeroPoint.Y + barl - bardrive));
                if (xorientation)
                    bb.Translate(-dx, 0);
                else
                    bb.Translate(0, -dx);
            }

            // The callback runs on each tracking update. It draws a line to the zero point, clamps
            // the cursor into bb and redraws the bar at that offset. Choosing Cancel returns false
            // before anything else changes.
            if (CoreAPI.GetPoint(out pickpoint, new Point2d(zerop), LTF.SpecifyPoint,
                (XORDrawer drw) =>
                {
                    drw.DrawWorldLine(drw.TrackingPoint, zerop);
                    Point2d pp = new Point2d(drw.TrackingPoint);
                    // Must use the same clamp as the final pick below, or the preview would show
                    // the bar where the simulation will not put it.
                    if(pp.x < bb.Left)
                        pp.x = bb.Left;
                    if(pp.x > bb.Right)
                        pp.x = bb.Right;

                    if (pp.y < bb.Bottom)
                        pp.y = bb.Bottom;
                    if (pp.y > bb.Top)
                        pp.y = bb.Top;

                    mouseoffset = pp - zerop;

                    machine.offset = new Point2d(mouseoffset);
                    machine.Draw(drw.GetPainter());
                }, null, GetPointFlags.SetLastPoint) == InputResult.Cancel)
                return false;


            // The returned point is the raw cursor, so it is clamped again here.
            if (pickpoint.x < bb.Left)
                pickpoint.x = bb.Left;
            if (pickpoint.x > bb.Right)
                pickpoint.x = bb.Right;

            if (pickpoint.y < bb.Bottom)
                pickpoint.y = bb.Bottom;
            if (pickpoint.y > bb.Top)
                pickpoint.y = bb.Top;

            mouseoffset = pickpoint - zerop;
            // This offset, relative to the zero point, is what the simulation form receives; origo
            // stays the cut order's zero point.
            offset = new Point2d(mouseoffset);

            done = true;
            try
            {
                // These are static switches that hide rapid moves for every part and cut order;
                // finally turns them back on and redraws, even if the form throws.
                EntityPart.ShowRapids = false;
                EntityCutOrder.ShowRapids = false;
                CoreAPI.UpdateGFX(DALVEREX.DORROTRA.UpdateGFXMode.SoftRedraw);
                SimulateForm sf = new SimulateForm(procform.ProcessResult.SimNodes, origo,  offset);

                // The form is hosted in a non-modal input dialog and draws its temporary graphics
                // through PaintTempGFX.
                new InputNonModalDialog(sf) { paint = sf.PaintTempGFX }.Activate();
            }
            finally
            {
                EntityPart.ShowRapids = true;
                EntityCutOrder.ShowRapids = true;
                CoreAPI.UpdateGFX(DALVEREX.DORROTRA.UpdateGFXMode.SoftRedraw);
            }

            return done;
        }

        /// <summary>
        /// Clamps one component of v, x when hor is set and y otherwise. Reversed gives the range
        /// [-mindist, dist] and normal gives [-dist, mindist]. Example: hor, not rev, mindist 10,
        /// dist 100; x = 50 becomes 10 and x = -150 becomes -100.
        /// </summary>
        static void FixPos(bool hor, bool rev, double dist, double mindist, Vector2d v)
        {
            if (hor)
            {
                if (rev)
                {
                    if (v.x < -mindist)
                        v.x = -mindist;
                    else if (v.x > dist)
                        v.x = dist;
                }
                else
                {
                    if (v.x > mindist)
                        v.x = mindist;
                    else if (v.x < -dist)
                        v.x = -dist;
                }
            }
            else
            {
                if (rev)
                {
                    if (v.y < -mindist)
                        v.y = -mindist;
                    else if (v.y > dist)
                        v.y = dist;
                }
                else
                {
                    if (v.y > mindist)
                        v.y = mindist;
                    else if (v.y < -dist)
                        v.y = -dist;
                }
            }
        }

        /// <summary>
        /// Abrasive mass for the job in kg. The simulation times are in ms per head count (1..12),
        /// the flows are in g/min, and each head uses the full flow. Example: 400 g/min with 2
        /// heads for 60000 ms gives 400*1*2*0.001 = 0.8 kg. Non-AWJ machines always get 0.
        /// </summary>
        public static double CalcSandWeight(SimNodeInfo info)
        {
            Machine2 mac;
            Material2 mat;
            // Reads the current or default material and machine on its own, so it does not depend
            // on the instance fields.
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            double cuttingflow = mat.SelectedThickness.AWJCuttingAbrasiveFlow;
            double markingflow = mat.AWJMarkingAbrasiveFlow;
            double piercingflow = mat.SelectedThickness.AWJPiercingAbrasiveFlow;
            // Each flow can be overridden on its own by the machine-wide abrasive flow when its
            // ByMachine flag is set.
            if (mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine)
                cuttingflow = mac.AWJAbrasiveFlow;
            if (mat.AWJMarkingAbrasiveFlowByMachine)
                markingflow = mac.AWJAbrasiveFlow;
            if (mat.SelectedThickness.AWJPiercingAbrasiveFlowByMachine)
                piercingflow = mac.AWJAbrasiveFlow;

            double weight = 0;
            // Index 0 of the per-head time arrays is never read.
            for (int heads = 1; heads <= 12; heads++)
            {
                // For any other machine type the loop adds nothing and the result stays 0.
                if (mat.SelectedMachineType == MachineType.AWJ)
                {
                    // Per head count: ms × 0.001 gives seconds, /60 gives minutes, × g/min gives
                    // grams, × heads covers every head, and × 0.001 gives kg. Example: 200 g/min,
                    // 3 heads, 30000 ms gives 200 × 0.5 × 3 × 0.001 = 0.3 kg.
                    double w = piercingflow * (info.Total.HeadPiercingTime[heads] * 0.001 / 60) * heads * 0.001;
                    weight += w;
                    w = markingflow * (info.Total.HeadMarkingTime[heads] * 0.001 / 60) * heads * 0.001;
                    weight += w;
                    w = cuttingflow * (info.Total.HeadCuttingTime[heads] * 0.001 / 60) * heads * 0.001;
                    weight += w;
                }
            }
            return weight;
        }

        /// <summary>
        /// Builds the older DORROTRAReport2 report. When the NewReports system variable is set, it
        /// hands over to the Report3 path instead. A null outfile means the user chooses a template
        /// interactively; otherwise the template is taken from the report folder. co must not be
        /// null because its extents are read directly.
        /// </summary>
        public static void RunReportNew(List<SimNode> SimNodes, EntityCutOrder co, string outfile, string ncfile, bool print = false)
        {
            // With the switch on, the Report3 path handles everything and none of the code below
            // runs.
            if (CoreAPI.SystemVariables.NewReports)
            {
                RunReportNewReport(SimNodes, co, outfile, ncfile, print);
                return;
            }
            Machine2 mac;
            Material2 mat;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // One aggregate over all simulation nodes feeds both the abrasive weight and every
            // time and length below.
            SimNodeInfo info = new SimNodeInfo(SimNodes, 0);
            double sandweight = CalcSandWeight(info);

            using (DORROTRAReport2 rep = new DORROTRAReport2())
            {
                // GetSheet returns the last overlapping sheet it finds, or null, and every sheet
                // field below allows null.
                EntitySheet sheet = GetSheet(co);
                Extents2d jobext = new Extents2d();
                // jobext starts from the cut order and later grows with every listed part's
                // extents.
                jobext.Append(co.Extents);
                // The tool diameter in the tools table is twice this cached compensation radius
                // from the process settings.
                double comprad = ProcessForm2.CachedProcessSettings.CompensationRadius;

                // Captions are added in the current language under fixed keys so templates can
                // show localized labels.
                rep.AddString(Param.LBL_POSTPROCESSOR, LTF.Postprocessor, null);
                rep.AddString(Param.LBL_CNCFILE, LTF.CNCFile, null);
                rep.AddString(Param.LBL_DATE, LTF.Date, null);
                rep.AddString(Param.LBL_TIME, LTF.Time, null);
                rep.AddString(Param.LBL_DRAWING, LTF.Drawing, null);
                rep.AddString(Param.LBL_MATERIAL, LTF.Material, null);
                rep.AddString(Param.LBL_NAME, LTF.Name, null);
                rep.AddString(Param.LBL_SIZEX, LTF.SizeX, null);
                rep.AddString(Param.LBL_SIZEY, LTF.SizeY, null);
                rep.AddString(Param.LBL_MACHINE, LTF.Machine, null);
                rep.AddString(Param.LBL_PRESSURE, LTF.Pressure, null);
                rep.AddString(Param.LBL_ABRASIVE_QUALITY, LTF.AbrasiveQuality, null);
                rep.AddString(Param.LBL_ORIFICE_DIAMETER, LTF.OrificeDiameter, null);
                rep.AddString(Param.LBL_NOZZLE_DIAMETER, LTF.NozzleDiameter, null);
                rep.AddString(Param.LBL_ABRASIVE_FLOW, LTF.AbrasiveFlow, null);
                rep.AddString(Param.LBL_RAPID_TIME, LTF.RapidTime, null);
                rep.AddString(Param.LBL_PIERCING_TIME, LTF.PiercingTime, null);
                rep.AddString(Param.LBL_MARKING_TIME, LTF.MarkingTime, null);
                rep.AddString(Param.LBL_CUTTING_TIME, LTF.CuttingTime, null);
                rep.AddString(Param.LBL_VARIOUS, LTF.Various, null);
                rep.AddString(Param.LBL_TOTAL_TIME, LTF.TotalTime, null);
                rep.AddString(Param.LBL_RAPID_LENGTH, LTF.RapidLength, null);
                rep.AddString(Param.LBL_MARKING_LENGTH, LTF.MarkingLength, null);
                rep.AddString(Param.LBL_CUTTING_LENGTH, LTF.CuttingLength, null);
                rep.AddString(Param.LBL_MIN, LTF.Min, null);
                rep.AddString(Param.LBL_MAX, LTF.Max, null);
                rep.AddString(Param.LBL_AVERAGE, LTF.Average, null);
                rep.AddString(Param.LBL_PART_NAME, LTF.Name, null);
                rep.AddString(Param.LBL_PART_CUTTING_LENGTH, LTF.CuttingLength, null);
                rep.AddString(Param.LBL_SINGLE_TIME, LTF.SingleTime, null);
                rep.AddString(Param.LBL_AVERAGE_TIME, LTF.AverageTime, null);
                rep.AddString(Param.LBL_PART_TOTAL_TIME, LTF.TotalTime, null);
                rep.AddString(Param.LBL_QUANTITY, LTF.Quantity, null);
                rep.AddString(Param.LBL_WEIGHT, LTF.Weight, null);
                rep.AddString(Param.LBL_CUSTOMER, LTF.Customer, null);
                rep.AddString(Param.LBL_FILES, LTF.Files, null);
                rep.AddString(Param.LBL_LENGTH, LTF.Length, null);
                rep.AddString(Param.LBL_TIME_HEADER, LTF.Time, null);
                rep.AddString(Param.LBL_SPEEDS, LTF.Speeds, null);
                rep.AddString(Param.LBL_THICKNESS, LTF.Thickness, null);
                rep.AddString(Param.LBL_TOOL_SETUP, LTF.ToolSetup, null);
                rep.AddString(Param.LBL_TOOL_DIAMETER, LTF.ToolDiameter, null);

                // A single toolset name without '+' goes in as one entry, left empty when it
                // starts with TOOLSET_PREFIX. Otherwise each toolset is listed, and prefix-led
                // names without '+' are shortened to the bare prefix.
                if (info.ToolSets.Count == 1 && !info.ToolSets[0].Contains('+'))
                {
                    if (info.ToolSets[0].StartsWith(Param.TOOLSET_PREFIX))
                        rep.AddString(Param.RPT_TOOLSET, null, null);
                    else
                        rep.AddString(Param.RPT_TOOLSET, info.ToolSets[0], null);
                }
                else
                {
                    foreach (string toolset in info.ToolSets)
                    {
                        if (toolset.StartsWith(Param.TOOLSET_PREFIX) && !toolset.Contains('+'))
                            rep.AddString(Param.RPT_TOOLSET, Param.TOOLSET_PREFIX, null);
                        else
                            rep.AddString(Param.RPT_TOOLSET, toolset, null);
                    }
                }

                // Each name is followed by a newline, so the text ends with one; with no toolsets
                // the value stays null.
                string toolsets = null;
                foreach (string toolset in info.ToolSets)
                    toolsets = toolsets + toolset + Environment.NewLine;
                rep.AddString(Param.RPT_TOOLSETS, toolsets, null);

                List<Entity> wents = new List<Entity>();
                // The search box covers the cut order and the sheet; the 0.01 offset lets entities
                // that only touch its edge count as overlapping.
                Extents2d box = co.ExtentsAll();
                Extents2d sizexy = new Extents2d();
                double partarea = 0;
                if (sheet != null)
                    box.Append(sheet.Extents);
                // bbox is copied before the offset and grows with each overlapping entity, so the
                // picture's aspect covers everything drawn.
                Extents2d bbox = new Extents2d(box);
                List<EntityPart> allparts = new List<EntityPart>();
                box.Offset(0.01);
                CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> ent)
                {
                    Extents2d bx = ent.Data.Extents;
                    // Dimension extents get a 4-unit margin so that dimensions lying near the
                    // sheet are included.
                    if (ent.Data is EntityDim)
                        bx.Offset(4);
                    if (bx.Overlaps(box))
                    {
                        wents.Add(ent.Data);
                        bbox.Append(ent.Data.Extents);
                        if (ent.Data is EntityPart)
                        {
                            EntityPart ep = ent.Data as EntityPart;
                            // Void parts are drawn but left out of the used size, the area and the
                            // parts list. Area is multiplied by the tool count, so a part cut with
                            // 2 tools counts twice.
                            if (!ep.Part.Part.VoidPart)
                            {
                                sizexy.Append(ent.Data.Extents);
                                partarea += ep.Part.Part.Original.Area * ep.Tools.Count;
                                allparts.Add(ep);
                            }
                        }
                    }
                });

                // A zero-height box would make the aspect infinite, so both pictures are skipped.
                // Example: 3000 × 1500 gives aspect 2, an EMF of 2000 × 1000 and an image of 2400
                // × 1200; 1000 × 2000 gives 1000 × 2000 and 1200 × 2400.
                if (bbox.Height > 0)
                {
                    ImageDumper2 dumper = new ImageDumper2();
                    double aspect = bbox.Width / bbox.Height;
                    if (bbox.Width >= bbox.Height)
                    {
                        rep.AddEMF(Param.RPT_SHEET_EMF, wents, 2000, (int)(2000 / aspect), 500, 0, null);
                        Image img = dumper.CreateImage(wents, 2400, (int)(2400 / aspect), 1, Color.White, true, true);
                        rep.AddImage(Param.RPT_SHEET_IMAGE, img, 2400, (int)(2400 / aspect), null);
                    }
                    else
                    {
                        rep.AddEMF(Param.RPT_SHEET_EMF, wents, (int)(2000 * aspect), 2000, 0, 500, null);
                        Image img = dumper.CreateImage(wents, (int)(2400 * aspect), 2400, 1, Color.White, true, true);
                        rep.AddImage(Param.RPT_SHEET_IMAGE, img, (int)(2400 * aspect), 2400, null);
                    }
                }

                // Subroutine names come from point operations of type Subroutine; when there are
                // none, one null entry is added so the report field still exists.
                Set<string> subroutines = new Set<string>();
                foreach (EntityPart part in allparts)
                {
                    for (int op = 0; op < part.Part.OperationsCount; op++)
                    {
                        PrepPoint pt = part.Part.OperationsGet(op) as PrepPoint;
                        if (pt != null && pt.Type == PointType.Subroutine)
                            subroutines.Add(pt.Attribute);
                    }
                }
                foreach (string sub in subroutines)
                    rep.AddString(Param.RPT_SUBROUTINE, sub, null);
                if (subroutines.Count <= 0)
                    rep.AddString(Param.RPT_SUBROUTINE, null, null);

                rep.AddString(Param.RPT_POSTPROCESSOR, mac.PostProcessorFile, null);
                rep.AddString(Param.RPT_CNCFILE_PATH, ncfile, null);
                // Without a readable NC file the date and time are the current ones. Otherwise the
                // file's creation time is used, and creation years below the cutoff in the check
                // fall back to now.
                if (ncfile == null || !CoreAPI.FileExists(ncfile, 1000))
                {
                    rep.AddString(Param.RPT_CNCFILE, null, null);
                    rep.AddDate(Param.RPT_DATE, DateTime.Now, null);
                    rep.AddString(Param.RPT_TIME, DateTime.Now.ToShortTimeString(), null);
                }
                else
                {
                    rep.AddString(Param.RPT_CNCFILE, Path.GetFileName(ncfile), null);
                    DateTime created = File.GetCreationTime(ncfile);
                    if (created.Year < 2000)
                        created = DateTime.Now;
                    rep.AddDate(Param.RPT_DATE, created, null);
                    rep.AddString(Param.RPT_TIME, created.ToShortTimeString(), null);
                }
                rep.AddString(Param.RPT_DRAWING_PATH, CoreAPI.CurrentDrawing.FileName, null);
                rep.AddString(Param.RPT_DRAWING, Path.GetFileName(CoreAPI.CurrentDrawing.FileName), null);

                // Material and machine add their own report fields; the machine call also receives
                // the material.
                mat.Report2(rep);
                mac.Report2(rep, mat);
                rep.AddDouble(Param.RPT_TOOL_DIAMETER, comprad * 2, UnitType.Millimeter, UnitType.Inch, 2, 3, true, true, Param.RPT_TOOLS_TABLE);

                double margin = 0;
                // The margin is read from user config and defaults to 0.
                using (UserConfig uc = new UserConfig(UserConfig.REPORT_MARGIN))
                {
                    margin = uc.Real(UserConfig.KEY_REPORT_MARGIN, 0);
                }

                // Utilization uses the used extents before the margin is added; the margin only
                // enlarges the reported used width and height. Example: 1.5e6 mm² of parts in 2000
                // × 1000 gives 0.75, reported as 75.
                double utilization = partarea / sizexy.Area;
                sizexy.Offset(margin);
                rep.AddString(Param.RPT_SHEET_NAME, sheet != null ? sheet.Name : null, null);
                rep.AddString(Param.RPT_SHEET_INFO, sheet != null ? sheet.Info : null, null);
                rep.AddDouble(Param.RPT_SHEET_WIDTH, sheet != null ? sheet.Extents.Width : 0, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);
                rep.AddDouble(Param.RPT_SHEET_HEIGHT, sheet != null ? sheet.Extents.Height : 0, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);
                rep.AddDouble(Param.RPT_USED_WIDTH, sizexy.Width, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);
                rep.AddDouble(Param.RPT_USED_HEIGHT, sizexy.Height, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);
                rep.AddDouble(Param.RPT_UTILIZATION, utilization * 100, 2, false, null);

                // Time not covered by any listed category, floored at 0. Example: total 100000 ms
                // with categories adding to 95000 leaves 5000 ms, reported as 5 s.
                double various = info.TotalTime - (info.Total.RapidTime + info.Total.RapidTiltTime + info.Total.CuttingTime +
                    info.Total.MarkingTime + info.Total.PiercingTime + info.Total.DrillTime + info.Total.SensorTime);
                if (various < 0)
                    various = 0;

                // Simulation times are in milliseconds; the report takes seconds.
                rep.AddTime(Param.RPT_TOTAL_TIME, info.TotalTime * 0.001, false, null);
                rep.AddTime(Param.RPT_RAPID_TIME, (info.Total.RapidTime + info.Total.RapidTiltTime) * 0.001, false, null);
                rep.AddTime(Param.RPT_CUTTING_TIME, info.Total.CuttingTime * 0.001, false, null);
                rep.AddTime(Param.RPT_MARKING_TIME, info.Total.MarkingTime * 0.001, false, null);
                rep.AddTime(Param.RPT_PIERCING_TIME, info.Total.PiercingTime * 0.001, false, null);
                rep.AddTime(Param.RPT_DRILL_TIME, info.Total.DrillTime * 0.001, false, null);
                rep.AddTime(Param.RPT_SENSOR_TIME, info.Total.SensorTime * 0.001, false, null);
                rep.AddTime(Param.RPT_VARIOUS_TIME, various * 0.001, false, null);
                rep.AddDouble(Param.RPT_RAPID_LENGTH, info.Total.RapidLength, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);
                rep.AddDouble(Param.RPT_CUTTING_LENGTH, info.Total.CuttingLength, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);
                rep.AddDouble(Param.RPT_MARKING_LENGTH, info.Total.MarkingLength, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);

                // Cutting length divided by cutting minutes. Example: 6000 mm in 120000 ms, which
                // is 2 minutes, gives 3000.
                double avgfeed = info.Total.CuttingLength / (info.Total.CuttingTime * 0.001 / 60);
                rep.AddDouble(Param.RPT_MAX_FEED, info.MaxFeed, UnitType.Millimeter, UnitType.Minute, UnitType.Inch, UnitType.Minute, 1, 2, true, true, null);
                rep.AddDouble(Param.RPT_MIN_FEED, info.MinFeed, UnitType.Millimeter, UnitType.Minute, UnitType.Inch, UnitType.Minute, 1, 2, true, true, null);
                rep.AddDouble(Param.RPT_AVERAGE_FEED, avgfeed, UnitType.Millimeter, UnitType.Minute, UnitType.Inch, UnitType.Minute, 1, 2, true, true, null);
                rep.AddDouble(Param.RPT_ABRASIVE_WEIGHT, sandweight, UnitType.KiloGram, UnitType.USPound, 2, 2, true, true, null);

                // This total uses each placed part's region area, unlike the utilization sum,
                // which uses original area times tool count.
                double partsarea = 0;
                foreach (EntityPart part in allparts)
                {
                    if (!part.Part.Part.VoidPart)
                        partsarea += part.ToRegion().Area;
                }
                // area × 1e-6 × thickness × 0.001 × density equals the per-part formula area ×
                // thickness × density × 1e-9, where 1e-9 turns mm³ into m³. Example: 1e6 mm² × 10
                // mm × 7850 × 1e-9 = 78.5.
                double areaweight = mat.Density * mat.Thickness * 0.001;
                rep.AddDouble(Param.RPT_PARTS_WEIGHT, partsarea * 1e-06 * areaweight, UnitType.KiloGram, UnitType.USPound, 2, 2, true, true, null);
                rep.AddInt(Param.RPT_PART_DETAILS, mac.ReportIncludePartDetails ? 1 : 0, null);

                // Averages divide by Copies and single times divide by CopiesSingle, once per
                // simulated part.
                foreach (SimNodePartInfo partinfo in info.Parts.Values)
                {
                    rep.AddInt(Param.RPT_PART_COPIES, partinfo.Copies, Param.RPT_PART_COPIES_TAG);
                    rep.AddInt(Param.RPT_PART_COPIES_SINGLE, partinfo.CopiesSingle, Param.RPT_PART_COPIES_SINGLE_TAG);
                    rep.AddTime(Param.RPT_PART_PIERCING_TIME, partinfo.PiercingTime * 0.001, false, Param.RPT_PART_PIERCING_TIME_TAG);
                    rep.AddTime(Param.RPT_PART_RAPID_TIME, (partinfo.RapidTime + partinfo.RapidTiltTime) * 0.001, false, Param.RPT_PART_RAPID_TIME_TAG);
                    rep.AddTime(Param.RPT_PART_CUTTING_TIME, partinfo.CuttingTime * 0.001, false, Param.RPT_PART_CUTTING_TIME_TAG);
                    rep.AddTime(Param.RPT_PART_MARKING_TIME, partinfo.MarkingTime * 0.001, false, Param.RPT_PART_MARKING_TIME_TAG);
                    rep.AddTime(Param.RPT_PART_DRILL_TIME, partinfo.DrillTime * 0.001, false, Param.RPT_PART_DRILL_TIME_TAG);
                    rep.AddTime(Param.RPT_PART_TOTAL_TIME, partinfo.TotalTime * 0.001, false, Param.RPT_PART_TOTAL_TIME_TAG);
                    rep.AddTime(Param.RPT_PART_AVERAGE_TIME, partinfo.TotalTime / partinfo.Copies * 0.001, false, Param.RPT_PART_AVERAGE_TIME_TAG);
                    rep.AddTime(Param.RPT_PART_SINGLE_TIME, partinfo.TotalTime / partinfo.CopiesSingle * 0.001, false, Param.RPT_PART_SINGLE_TIME_TAG);
                    rep.AddDouble(Param.RPT_PART_RAPID_LENGTH, partinfo.RapidLength, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, Param.RPT_PART_RAPID_LENGTH_TAG);
                    rep.AddDouble(Param.RPT_PART_CUTTING_LENGTH, partinfo.CuttingLength, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, Param.RPT_PART_CUTTING_LENGTH_TAG);
                    rep.AddDouble(Param.RPT_PART_MARKING_LENGTH, partinfo.MarkingLength, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, Param.RPT_PART_MARKING_LENGTH_TAG);
                    rep.AddDouble(Param.RPT_PART_AVERAGE_RAPID_LENGTH, partinfo.RapidLength / partinfo.Copies, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, Param.RPT_PART_AVERAGE_RAPID_LENGTH_TAG);
                    rep.AddDouble(Param.RPT_PART_AVERAGE_CUTTING_LENGTH, partinfo.CuttingLength / partinfo.Copies, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, Param.RPT_PART_AVERAGE_CUTTING_LENGTH_TAG);
                    rep.AddDouble(Param.RPT_PART_AVERAGE_MARKING_LENGTH, partinfo.MarkingLength / partinfo.Copies, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, Param.RPT_PART_AVERAGE_MARKING_LENGTH_TAG);
                    rep.AddString(Param.RPT_PART_NAME, partinfo.Part.Part.Part.Name, null);
                    rep.AddString(Param.RPT_PART_CUSTOMER, partinfo.Part.Part.Part.Customer, null);
                    rep.AddInt(Param.RPT_PART_NAMECOUNT, partinfo.Part.Part.Part.NameCount, Param.RPT_PART_NAMECOUNT_TAG);
                    rep.AddDate(Param.RPT_PART_DATE, partinfo.Part.Part.Part.Date, null);

                    // Only parts with a database id are looked up, with the id appended to the
                    // select text; no row or no id gives a null info field.
                    if (partinfo.Part.Part.Part.DBID >= 0)
                    {
                        List<Row> rows = DBSQLite3.Create(CoreAPI.PathShared + Param.PARTS_DB).Select(Param.SQL_SELECT_PART + partinfo.Part.Part.Part.DBID.ToString());
                        if (rows.Count > 0)
                            rep.AddString(Param.RPT_PART_DB_INFO, rows[0].AsString(Param.DB_COLUMN_PART_INFO), null);
                        else
                            rep.AddString(Param.RPT_PART_DB_INFO, null, null);
                    }
                    else
                        rep.AddString(Param.RPT_PART_DB_INFO, null, null);

                    double area = partinfo.Part.Part.Part.Original.Area;
                    double weight = area * mat.Thickness * mat.Density * 1e-09;
                    rep.AddDouble(Param.RPT_PART_AREA, area * 1e-06, UnitType.SquareMeter, UnitType.SquareFoot, 2, 2, true, true, Param.RPT_PART_AREA_TAG);
                    rep.AddDouble(Param.RPT_PART_WEIGHT, weight, UnitType.KiloGram, UnitType.USPound, 2, 2, true, true, Param.RPT_PART_WEIGHT_TAG);
                    rep.AddDouble(Param.RPT_PART_WIDTH, partinfo.Part.Part.Part.Original.Extents.Width, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, Param.RPT_PART_WIDTH_TAG);
                    rep.AddDouble(Param.RPT_PART_HEIGHT, partinfo.Part.Part.Part.Original.Extents.Height, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, Param.RPT_PART_HEIGHT_TAG);

                    // For the part picture the tools are swapped for a single tool and the
                    // operations are removed, so only geometry and quality arcs are drawn. Both
                    // must be restored after AddEMF, or the part stays altered in the drawing.
                    wents = new List<Entity>();
                    ToolConfig tools = partinfo.Part.Tools;
                    partinfo.Part.Tools = ToolConfig.CreateFromTools(1, 0, ToolDirection.LeftToRight);
                    List<PrepBase> ops = new List<PrepBase>();
                    foreach (PrepBase op in partinfo.Part.Part.Operations)
                        ops.Add(op);
                    partinfo.Part.Part.OperationsClear();
                    wents.Add(partinfo.Part);
                    AddQualityGraphics(partinfo.Part, wents);
                    rep.AddEMF(Param.RPT_PART_EMF, wents, 300, 300, 300, 300, null);
                    partinfo.Part.Tools = tools;
                    partinfo.Part.Part.OperationsAddRange(ops);
                }

                // This list comes from the drawing scan, so it includes parts that overlap the job
                // area but are not in the simulation.
                rep.AddString(Param.RPT_ALLPARTS_COUNT, allparts.Count.ToString(), Param.RPT_ALLPARTS_COUNT_TAG);
                foreach (EntityPart part in allparts)
                {
                    rep.AddString(Param.RPT_ALLPART_NAME, part.Part.Part.Name, null);
                    rep.AddString(Param.RPT_ALLPART_CUSTOMER, part.Part.Part.Customer, null);
                    rep.AddInt(Param.RPT_ALLPART_NAMECOUNT, part.Part.Part.NameCount, null);
                    rep.AddDate(Param.RPT_ALLPART_DATE, part.Part.Part.Date, null);
                    double area = part.Part.Part.Original.Area;
                    double weight = area * mat.Thickness * mat.Density * 1e-09;
                    rep.AddDouble(Param.RPT_ALLPART_AREA, area * 1e-06, UnitType.SquareMeter, UnitType.SquareFoot, 2, 2, true, true, null);
                    rep.AddDouble(Param.RPT_ALLPART_WEIGHT, weight, UnitType.KiloGram, UnitType.USPound, 2, 2, true, true, null);
                    rep.AddDouble(Param.RPT_ALLPART_WIDTH, part.Part.Part.Original.Extents.Width, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);
                    rep.AddDouble(Param.RPT_ALLPART_HEIGHT, part.Part.Part.Original.Extents.Height, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);
                    jobext.Append(part.Extents);
                    ToolConfig tools = part.Tools;
                    part.Tools = ToolConfig.CreateFromTools(1, 0, ToolDirection.LeftToRight);
                    wents = new List<Entity>();
                    wents.Add(part);
                    rep.AddEMF(Param.RPT_ALLPART_EMF, wents, 300, 300, 300, 300, null);
                    part.Tools = tools;
                }
                rep.AddDouble(Param.RPT_JOB_WIDTH, jobext.Width, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);
                rep.AddDouble(Param.RPT_JOB_HEIGHT, jobext.Height, UnitType.Millimeter, UnitType.Inch, 1, 2, true, true, null);

                // The default template is copied from resources into the shared folder on every
                // run, overwriting the earlier copy; the remembered template name is then read
                // from user config.
                string template = Param.REPORT2_DEFAULT_TEMPLATE;
                Directory.CreateDirectory(CoreAPI.PathShared + Param.REPORT2_FOLDER);
                File.Copy(CoreAPI.PathRes + Param.REPORT2_DEFAULT_TEMPLATE_FILE, CoreAPI.PathShared + Param.REPORT2_DEFAULT_TEMPLATE_FILE, true);
                using (UserConfig uc = new UserConfig(UserConfig.REPORT2))
                {
                    template = uc.String(UserConfig.KEY_REPORT2_TEMPLATE, Param.REPORT2_DEFAULT_TEMPLATE);
                }

                // With no outfile the user picks a template in the Report2 folder; a cancel
                // returns without a report, and a pick is stored by file name for next time.
                if (outfile == null)
                {
                    if (!rep.SelectReport(CoreAPI.PathShared + Param.REPORT2_FOLDER, ref template))
                        return;
                    using (UserConfig uc = new UserConfig(UserConfig.REPORT2))
                    {
                        uc[UserConfig.KEY_REPORT2_TEMPLATE] = Path.GetFileName(template);
                    }
                }
                else
                {
                    // Given an outfile, the stored template name is resolved inside the
                    // REPORT_FOLDER of the shared path.
                    template = CoreAPI.PathShared + Param.REPORT_FOLDER + template;
                }

                if (!CoreAPI.FileExists(template, 3000))
                {
                    MessageBox.Show(Param.CANNOT_FIND_REPORT_ + template);
                    return;
                }

                string reportfile = null;
                // When enabled, the report file is the NC file's path with a PDF extension;
                // otherwise reportfile stays null.
                if (mac.ReportSameAsNC && CoreAPI.FileExists(ncfile, 1000))
                {
                    string ext = Param.EXT_PDF_DOT;
                    reportfile = Path.ChangeExtension(ncfile, ext);
                }

                rep.Run(template, outfile, true, print, reportfile);
            }
        }

        /// <summary>
        /// Builds the same Report3 dataset as RunReportNewReport, but first runs the postprocessor
        /// itself without the options dialog. ShowOptions is put back on both the failure and
        /// success returns. The returned dataset reflects a fresh run, and the cut order's NCFile
        /// is updated to the generated file. Returns null for a null cut order or a failed run.
        /// </summary>
        public static DataSet CreateReportDataSet(EntityCutOrder co)
        {
            if (co == null)
                return null;

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            bool showopt = mac.ShowOptions;
            mac.ShowOptions = false;

            ProcessForm2 form = new ProcessForm2(mac, mat, co, null, null, true);
            ProcessResult result;
            if (!form.RunPostProcessor(out result, 0, Param.US_OUT))
            {
                mac.ShowOptions = showopt;
                return null;
            }

            mac.ShowOptions = showopt;

            co.NCFile = result.GeneratedOutFile;

            SimNodeInfo info = new SimNodeInfo(result.SimNodes, 0);

            // The merge-format table is needed only when a report is rendered, so it is ignored
            // here.
            DataSet ds = Report3.RunReport3.CreateDataset(out Dictionary<string, Dictionary<string, Report3.MergeFieldFormat>> tablemergeformat);

            Report3.RunReport3.RegisterReport(ds, null);
            Report3.RunReport3.RegisterMaterial(ds);
            Report3.RunReport3.RegisterMachine(ds);
            Report3.RunReport3.AddJob(ds, info, co);

            // Copied into a list so that associated parts outside the cut order can be merged in
            // before AddParts.
            List<SimNodePartInfo> pinfo = new List<SimNodePartInfo>();
            foreach (SimNodePartInfo sinfo in info.Parts.Values)
                pinfo.Add(sinfo);

            List<LinkListNode<Entity>> ap = co.GetAssociatedParts();
            AddAssociatedParts(co, pinfo, ap);

            Report3.RunReport3.AddParts(ds, pinfo);
            Report3.RunReport3.AddTools(ds, info);
            Report3.RunReport3.AddAllParts(ds, ap);

            return ds;
        }

        /// <summary>
        /// Fills a Report3 dataset from the simulation and renders it. With no outfile the user
        /// picks a template, and the output goes to the path derived from the NC file when that
        /// file exists. With an outfile the machine's post template must exist in the shared report
        /// folder. print_pdf is true only when the caller supplied outfile.
        /// </summary>
        public static void RunReportNewReport(List<SimNode> SimNodes, EntityCutOrder co, string outfile, string ncfile, bool print = false)
        {
            SimNodeInfo info = new SimNodeInfo(SimNodes, 0);

            DataSet ds = Report3.RunReport3.CreateDataset(out Dictionary<string, Dictionary<string, Report3.MergeFieldFormat>> tablemergeformat);

            Report3.RunReport3.RegisterReport(ds, null);
            Report3.RunReport3.RegisterMaterial(ds);
            Report3.RunReport3.RegisterMachine(ds);
            Report3.RunReport3.AddJob(ds, info, co);

            List<SimNodePartInfo> pinfo = new List<SimNodePartInfo>();
            foreach (SimNodePartInfo sinfo in info.Parts.Values)
                pinfo.Add(sinfo);

            List<LinkListNode<Entity>> ap = co.GetAssociatedParts();
            AddAssociatedParts(co, pinfo, ap);

            Report3.RunReport3.AddParts(ds, pinfo);
            Report3.RunReport3.AddTools(ds, info);
            Report3.RunReport3.AddAllParts(ds, ap);

            string templatepath = "";
            using (UserConfig uc = new UserConfig(UserConfig.REPORT_PATHS))
            {
                templatepath = uc.String(UserConfig.KEY_REPORT_PATHS, LTF.REPORT_REPORT);
            }

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            if (outfile == null)
            {
                // A null result from the picker skips rendering at the templatepath check below.
                templatepath = Report3.RunReport3.SelectTemplate(UserConfig.KEY_REPORT_PATHS);
            }
            else
            {
                templatepath = CoreAPI.PathShared + Param.REPORT_FOLDER + mac.ReportPostTemplate;
                if (!CoreAPI.FileExists(templatepath, 3000))
                {
                    MessageBox.Show("Cannot find report template:" + templatepath);
                    return;
                }

            }

            string reportpath = null;

            // The report sits beside the NC file or in the machine's report folder under the NC
            // file's base name, always with a PDF extension.
            if (CoreAPI.FileExists(ncfile, 1000))
            {
                if (mac.ReportSameAsNC)
                    reportpath = Path.ChangeExtension(ncfile, Param.EXT_PDF_DOT);
                else
                    reportpath = mac.ReportFolder + Path.GetFileNameWithoutExtension(ncfile) + Param.EXT_PDF_DOT;
            }

            if (templatepath != null)
            {
                bool print_pdf = outfile != null;
                if (outfile == null && reportpath != null)
                    outfile = reportpath;

                Report3.RunReport3.RunReport(UserConfig.KEY_REPORT_PATHS, templatepath, outfile, ds, tablemergeformat, print_pdf, print,
                    print_pdf);
            }
        }
        /// <summary>
        /// Adds parts associated with the cut order but not contained in it. A matching part guid
        /// adds the entity's tool count to the existing copies; otherwise a new entry starts with
        /// that count. Example: part A has 2 copies and an associated A has 3 tools, giving 5.
        /// </summary>
        static void AddAssociatedParts(EntityCutOrder co, List<SimNodePartInfo> pinfo, List<LinkListNode<Entity>> ap)
        {
            foreach (LinkListNode<Entity> node in ap)
            {
                EntityPart ep = node.Data as EntityPart;
                if (ep != null && !co.ContainsPart(ep))
                {
                    bool found = false;

                    foreach (SimNodePartInfo inf in pinfo)
                    {
                        if (inf.Part.Part.Part.guid == ep.Part.Part.guid)
                        {
                            found = true;
                            inf.Copies += ep.Tools.Count;
                            break;
                        }
                    }

                    if (!found)
                    {
                        SimNodePartInfo newinfo = new SimNodePartInfo(ep);
                        newinfo.Copies = ep.Tools.Count;
                        pinfo.Add(newinfo);
                    }
                }
            }
        }
        /// <summary>
        /// Adds one coloured arc per polygon edge, placed with the part's matrix; the colour is the
        /// negated RGB value for that edge's quality.
        /// </summary>
        public static void AddQualityGraphics(EntityPart p, List<Entity> wents)
        {
            foreach (PartPoly poly in p.Part.Part.Geometry)
            {
                for (int j = 0; j < poly.EdgeCount; j++)
                {
                    Arc2d ar = poly.Arc(j);
                    ar.Transform(p.Matrix);
                    int rgb = CommandQuality.GetQualityRGB(poly[j].Quality);
                    EntityArc earc = new EntityArc(ar);
                    earc.Color = -rgb;
                    wents.Add(earc);
                }
            }
        }

        /// <summary>
        /// Traversal keeps overwriting the match, so the last overlapping sheet in drawing order
        /// wins; null when none overlaps.
        /// </summary>
        public static EntitySheet GetSheet(EntityCutOrder co)
        {
            if (co == null)
                return null;

            Extents2d box = co.Extents;
            EntitySheet sht = null;
            CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e)
            {
                if ((e.Data is EntitySheet) && (e.Data.Extents.Overlaps(box)))
                    sht = e.Data as EntitySheet;
            });

            return sht;
        }

        /// <summary>
        /// Returns every sheet that overlaps the cut order, or an empty list when the cut order is
        /// null.
        /// </summary>
        public static List<EntitySheet> GetSheets(EntityCutOrder co)
        {
            var res = new List<EntitySheet>();
            if (co == null)
                return res;

            Extents2d box = co.Extents;
            EntitySheet sht = null;
            CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e)
            {
                if ((e.Data is EntitySheet) && (e.Data.Extents.Overlaps(box)))
                {
                    sht = e.Data as EntitySheet;
                    res.Add(sht);
                }
            });

            return res;
        }

        /// <summary>
        /// The box covers the cut order's parts and non-empty rapids. If any part is a void part,
        /// every overlapping entity is returned, parts included. Otherwise the result is the cut
        /// order's own parts plus overlapping non-part entities, so other parts in the area are
        /// left out.
        /// </summary>
        public static List<Entity> FindEntities(EntityCutOrder cutorder)
        {
            List<Entity> entities = new List<Entity>();

            if (cutorder == null)
                return entities;

            Extents2d box = new Extents2d();
            bool voidpart = false;
            foreach (CutOrderNode node in cutorder.Nodes)
            {
                if (node.Part != null)
                {
                    if (node.Part.Part.Part.VoidPart)
                        voidpart = true;

                    entities.Add(node.Part);
                    box.Append(node.Part.Extents);
                }
                if (node.Rapid != null && node.Rapid.NodeCount > 0)
                {
                    box.Append(node.Rapid.Extents);
                }
            }

            if (voidpart)
            {
                entities.Clear();
                CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e)
                {
                    if (e.Data.Extents.Overlaps(box))
                        entities.Add(e.Data);
                });
            }
            else
            {
                CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e)
                {
                    if (e.Data.Extents.Overlaps(box) && (!(e.Data is EntityPart)))
                        entities.Add(e.Data);
                });
            }

            return entities;
        }

        /// <summary>
        /// At most one output is set, and false means the entity was neither a cut order nor a
        /// tube.
        /// </summary>
        bool EntityToCutorderOrTube(LinkListNode<Entity> foundcut, out EntityCutOrder cutorder, out Cam2d2.Tube.EntityTube tube)
        {
            cutorder = null;
            tube = null;
            if (foundcut.Data is EntityCutOrder)
                cutorder = foundcut.Data as EntityCutOrder;
            else
                tube = foundcut.Data as Cam2d2.Tube.EntityTube;
            return cutorder != null || tube != null;
        }

        /// <summary>
        /// Picks the job. One cut order or tube in the drawing is used directly; with several, a
        /// single selected one is used. With none, a new cut order is built from parts the user
        /// selects. Any other case, such as several with zero or many selected, asks the user to
        /// pick one.
        /// </summary>
        bool GetCutOrder(out EntityCutOrder cutorder, out Cam2d2.Tube.EntityTube tube)
        {
            cutorder = null;
            tube = null;

            int cnt = 0;
            int selcnt = 0;
            LinkListNode<Entity> selcut = null;
            LinkListNode<Entity> foundcut = null;

            CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e)
            {
                if ((e.Data is EntityCutOrder) || (e.Data is Cam2d2.Tube.EntityTube))
                {
                    if (e.Data.Selected)
                    {
                        selcnt++;
                        selcut = e;
                    }
                    cnt++;
                    foundcut = e; ;
                }
            });

            // Grows with the extents of every selected entity, parts or not, and sets the zero
            // point below.
            Extents2d box = new Extents2d();

            if (cnt == 1)
            {
                return EntityToCutorderOrTube(foundcut, out cutorder, out tube);
            }
            else if (cnt > 1 && selcnt == 1)
            {
                return EntityToCutorderOrTube(selcut, out cutorder, out tube);
            }
            else if (cnt == 0)
            {
                List<LinkListNode<Entity>> selected = CamAPI.SelectParts();
                if (selected == null || selected.Count == 0)
                    return false;

                EntityCutOrder co = new EntityCutOrder();
                foreach (LinkListNode<Entity> s in selected)
                {
                    EntityPart ep = s.Data as EntityPart;
                    if (ep != null)
                    {
                        // Parts with operations become cut nodes; parts without any are only
                        // associated, so they are listed but not cut.
                        if (ep.Part.OperationsCount > 0)
                            co.Add(s);
                        else
                            co.AddAssociatedPart(s);
                    }

                    if (ep == null)
                        box.Append(s.Data.Extents);
                    else
                        box.Append(s.Data.Extents);
                }

                // Returns before anything is added to the drawing when no selected part has
                // operations.
                if (co.Nodes.Count <= 0)
                    return false;

                List<EntitySheet> sheets = CamAPI.FindAllSheets();
                bool found = false;
                foreach (EntitySheet sheet in sheets)
                {
                    // When several sheets overlap, the last one found sets the zero point.
                    if (sheet.Extents.Overlaps(box))
                    {
                        found = true;
                        co.ZeroPoint = ZeroCorner(sheet.Extents, mac);
                    }
                }
                // Without an overlapping sheet, or when the machine ignores sheets, the selection
                // box decides the zero point.
                if(!found || mac.IgnoreSheets)
                    co.ZeroPoint = ZeroCorner(box, mac);

                PointSort sort = CommandCutorder.GetLastSorter();
                // Sorts the full node range with the sorter last used by the cut-order command.
                co.Sort(sort, 0, co.Nodes.Count - 1, true, true);
                using (UserConfig uc = new UserConfig(UserConfig.CUTORDER + mac.Name))
                {
                    // Zone detection is a per-machine user setting and is off by default.
                    co.ZoneDetection = uc.Bool(UserConfig.KEY_ZONE_DETECT, false);
                }
                if (co.ZoneDetection)
                    co.ZoneDetect();

                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, co);
                cutorder = co;

                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

                return true;
            }

            LinkListNode<Entity> header;
            // The prompt accepts only cut orders and tubes; anything other than OK ends the
            // command.
            if (CoreAPI.SelectEntity(out header, LTF.SelectCutOrder, null,
                delegate (Entity e) { return e is EntityCutOrder || (e is Cam2d2.Tube.EntityTube); }) != InputResult.OK)
                return false;


            return EntityToCutorderOrTube(header, out cutorder, out tube);
        }

        ZeroPoint ZeroCorner(Extents2d ext, Machine2 mac)
        {
            // Maps the machine's default corner onto the given extents; Origo ignores them, and
            // unknown values fall back to the upper right corner.
            switch (mac.DefaultZeroCorner)
            {
                case SheetCorner.LowerLeft:
                    return new ZeroPoint(ext.BottomLeft);

                case SheetCorner.LowerRight:
                    return new ZeroPoint(ext.BottomRight);

                case SheetCorner.UpperLeft:
                    return new ZeroPoint(ext.TopLeft);

                case SheetCorner.UpperRight:
                    return new ZeroPoint(ext.TopRight);

                case SheetCorner.Origo:
                    return new ZeroPoint(0, 0);

                default:
                    return new ZeroPoint(ext.TopRight);
            }
        }

        // set CRot to double or string as suited.
        internal static void WriteArcOrLine(TextWriter sw, Arc2d arc, double z, double dx, double dy, int indent,
    double feed, double feed2, int flag, double angle_to_next,
    Vector3d tooldir, double suggestedPlaneAngle, bool inkjet = false, double CRot = 0, double length = -1)
        {
            // The cast to object is what selects the other overload; without it this call would
            // resolve to this same method and recurse.
            WriteArcOrLine(sw, arc, z, dx, dy, indent,
    feed, feed2, flag, angle_to_next, tooldir, suggestedPlaneAngle, inkjet, (object)CRot, length);
        }

        /// <summary>
        /// Writes one move to the end point, shifted by dx/dy, at height z. Arcs also pass the
        /// shifted centre and whether the direction is positive. A negative length means the arc's
        /// own length is used. The DORROTRA2LSP format takes points, not tangent or plane hints.
        /// </summary>
        internal static void WriteArcOrLine(TextWriter sw, Arc2d arc, double z, double dx, double dy, int indent,
            double feed, double feed2, int flag, double angle_to_next,
            Vector3d tooldir, double suggestedPlaneAngle, bool inkjet, object CRot, double length = -1)
        {
            // Material and machine are read on every call, so the output format follows the
            // current machine.
            CamAPI.GetMatMacOrDefault(out Material2 mat, out Machine2 mac);

            string cmd;

            // Inkjet and normal moves use different commands, each with a line and an arc form.
            if (inkjet)
            {
                if (arc.Linear)
                    cmd = Param.FUNC_INKJET_LINE;
                else
                    cmd = Param.FUNC_INKJET_ARC;
            }
            else
            if (arc.Linear)
                cmd = Param.FUNC_LINE;
            else
                cmd = Param.FUNC_ARC;

            // Example: an arc of length 12.5 with length -1 writes 12.5, while length 20 overrides
            // it with 20.
            double _length = length < 0 ? arc.Length : length;

            if (mac.UseDORROTRA2LSP)
            {
                if (arc.Linear)
                {
                    ProcessForm2.WriteCommand(sw, indent, cmd, new Point3d(arc.End.x + dx, arc.End.y + dy, z),
                        flag, feed, feed2, angle_to_next, tooldir, CRot , _length);
                }
                else
                {
                    ProcessForm2.WriteCommand(sw, indent, cmd, true,
                        new Point3d(arc.End.x + dx, arc.End.y + dy, z),
                        new Point3d(arc.Center.x + dx, arc.Center.y + dy, z),
                        arc.Direction == Direction.Positive,
                        flag, feed, feed2, angle_to_next, tooldir, CRot , _length);
                }
            }
            else
            {
                // This format also receives the arc's start tangent and the suggested plane angle.
                if (arc.Linear)
                {
                    ProcessForm2.WriteCommand(sw, indent, cmd,
                        arc.End.x + dx, arc.End.y + dy, z,
                        flag, feed, feed2, angle_to_next, tooldir, arc.StartTangent,
                        suggestedPlaneAngle, CRot , _length);
                }
                else
                {
                    ProcessForm2.WriteCommand(sw, indent, cmd, true,
                        arc.End.x + dx, arc.End.y + dy, z,
                        arc.Center.x + dx, arc.Center.y + dy,
                        arc.Direction == Direction.Positive, flag,
                        feed, feed2, angle_to_next, tooldir, arc.StartTangent,
                        suggestedPlaneAngle, CRot , _length);
                }
            }
        }

        /// <summary>
        /// Replaces every DOUBLE_QUOTE_ with DOUBLE_QUOTE_DQ_ESCAPE_; QuoteString then wraps the
        /// result in DOUBLE_QUOTE.
        /// </summary>
        internal string FixString(string str)
        {
            str = str.Replace(Param.DOUBLE_QUOTE_, Param.DOUBLE_QUOTE_DQ_ESCAPE_);
            return str;
        }

        internal string QuoteString(string str)
        {
            return Param.DOUBLE_QUOTE + FixString(str) + Param.DOUBLE_QUOTE;
        }


        /// <summary>
        /// The replacements run in order, so any text produced by an earlier step is seen by the
        /// later ones. Only Environment.NewLine is treated as a newline.
        /// </summary>
        public static string EscapeString(string p)
        {
            p = p.Replace(Param.DOUBLE_QUOTE_, Param.DOUBLE_QUOTE_DQ_ESCAPE_);
            p = p.Replace(Environment.NewLine, Param.NEW_LINE_NL_ESCAPE_);
            p = p.Replace(UserConfig.COMMA, Param.COMMA_ESCAPE_);
            p = p.Replace(Param.SEMI_COLON, Param.SEMI_COLON_ESCAPE_);

            p = p.Replace(Param.DOUBLE_QUOTE, Param.DOUBLE_QUOTE_ESCAPE_);
            return p;
        }

        private static string QuotedEscapeString(string p)
        {
            return Param.DOUBLE_QUOTE + EscapeString(p) + Param.DOUBLE_QUOTE;
        }

        /// <summary>
        /// Walks the cleaned polyline from startIndex and adds up the tangent direction: corner
        /// turns add their signed differential angle and arcs add their sweep, signed by direction.
        /// The lowest and highest running values come back in mintan and maxtan. Example: start 0,
        /// a corner of +π/2, then a positive arc of π/4 gives maxtan 3π/4. Returns false for an
        /// empty polyline.
        /// </summary>
        internal static bool TangentialInclusion(Poly2d inply, ref double starttan, ref double mintan, ref double maxtan, int startIndex)
        {
            if (startIndex < 0)
                startIndex = 0;

            // The copy keeps Clean from changing the caller's polyline; startIndex indexes the
            // cleaned copy.
            Poly2d ply = new Poly2d(inply);
            ply.Clean();

            if (ply == null || ply.EdgeCount < 1)
                return false;

            starttan = ply.Arc(startIndex).StartTangent;
            double pstarttan = starttan;
            mintan = starttan;
            maxtan = starttan;

            for (int i = startIndex; i < ply.EdgeCount; i++)
            {
                Arc2d arc = ply.Arc(i);
                double dStartAngle;
                if (i != (ply.EdgeCount - 1))
                {
                    Arc2d nextArc = ply.Arc(i + 1);
                    Vector2d v1 = Vector2d.CreateFromAngle(arc.EndTangent);
                    Vector2d v2 = Vector2d.CreateFromAngle(nextArc.StartTangent);
                    dStartAngle = v1.DifferentialAngle(v2);
                    // A turn within 5 degrees of a full reversal counts as 0 and does not widen
                    // the range.
                    if (System.Math.Abs(dStartAngle) > (System.Math.PI - 0.08726646259971647))//5 degrees
                        dStartAngle = 0;
                    pstarttan = pstarttan + dStartAngle;

                    if (pstarttan < mintan)
                        mintan = pstarttan;
                    if (pstarttan > maxtan)
                        maxtan = pstarttan;
                }
                if (!arc.Linear)
                {
                    if (arc.Direction == Direction.Positive)
                        dStartAngle = arc.SweepAngle;
                    else
                        dStartAngle = -arc.SweepAngle;

                    pstarttan = pstarttan + dStartAngle;

                    if (pstarttan < mintan)
                        mintan = pstarttan;
                    if (pstarttan > maxtan)
                        maxtan = pstarttan;
                }
            }


            return true;
        }

        /// <summary>
        /// Calculates two alternative rotations for a 5d rotation. The two rotations can be chosen alternatively by 6d machines
        /// but only one of the rotations can be chosen for a 5d machine.
        /// </summary>
        internal static bool CalcVectorRotation(Vector3d rot_major, Vector3d rot_minor, Vector3d tool_start, Vector3d tool_target, out double[] majrot, out double[] minrot)
        {
            bool bCheckResult = true;
            // These defaults are what the caller gets when the method returns false.
            majrot = new double[] { 0.0, Math.PI };
            minrot = new double[] { 0.0, Math.PI };

            // Each vector is copied before it is normalized and transformed, so the caller's
            // vectors are unchanged.
            rot_major = new Vector3d(rot_major);
            rot_major.Normalize();

            rot_minor = new Vector3d(rot_minor);
            rot_minor.Normalize();

            tool_start = new Vector3d(tool_start);
            tool_start.Normalize();

            tool_target = new Vector3d(tool_target);
            tool_target.Normalize();

            Vector3d zdir = rot_major;
            zdir.Normalize();

            // Frame with Z along the major axis, Y perpendicular to both axes and X completing it;
            // in this frame the minor axis lies in the XZ plane.
            Vector3d ydir = rot_major.Cross(rot_minor);
            ydir.Normalize();

            zdir.Normalize();
            Vector3d xdir = zdir.Cross(ydir);
            xdir.Normalize();
            Matrix3d matrix = new Matrix3d();
            matrix.XAxis = xdir;
            matrix.YAxis = ydir;
            matrix.ZAxis = zdir;
            // The inverse maps world vectors into the frame, so the major axis becomes Z.
            matrix = matrix.Inverse;

            rot_major.Transform(matrix);
            rot_minor.Transform(matrix);
            tool_start.Transform(matrix);
            tool_target.Transform(matrix);

            // Rotating about Z keeps the Z component and rotating about the minor axis keeps the
            // angle to it. The intermediate vector must therefore have z = cosg and a dot product
            // with the minor axis equal to cosb.
            double cosg = System.Math.Cos(tool_target.Angle(Vector3d.ZAxis));
            double cosb = System.Math.Cos(tool_start.Angle(rot_minor));

            //Equations for the two solutions
            double cosa = cosg;
            // With the minor axis at (mx, 0, mz), sinc·mx + cosa·mz = cosb gives x; unit length
            // then needs y² = 1 − x² − z², and a negative y² means there is no solution.
            double sinc = (cosb - cosa * (rot_minor.z)) / rot_minor.x;
            double sind = 1.0 - sinc * sinc - cosa * cosa;
            if (sind < 0)
                return false;

            double sinOKa = System.Math.Sqrt(sind);
            // The two signs of y give the two rotation pairs.
            Vector3d[] targetvec = { new Vector3d(sinc, sinOKa, cosa), new Vector3d(sinc, -sinOKa, cosa) };

            //Calculate the two rotation angles for the two solutions
            for (int i = 0; i < 2; i++)
            {
                // minrot turns the start onto the intermediate vector about the minor axis; majrot
                // then turns that vector onto the target about Z.
                minrot[i] = VecToVecRotation(rot_minor, tool_start, targetvec[i]);
                majrot[i] = VecToVecRotation(Vector3d.ZAxis, targetvec[i], tool_target);
                //Optional verificaion to double check the result
                if (bCheckResult)
                {
                    // Applies both rotations to the start vector and compares it with the target;
                    // a mismatch only shows a message, and the angles are still returned.
                    Vector3d check = new Vector3d(tool_start);
                    check.Transform(Matrix3d.Rotate(Point3d.Origo, rot_minor, minrot[i]));
                    check.Transform(Matrix3d.Rotate(Point3d.Origo, rot_major, majrot[i]));

                    if (!check.Equals(tool_target, 0.000001))
                        MessageBox.Show("Program Error in VecToVecRotation Calc");
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the rotation angle for a rotation about the rotaxis axis to rotate the srcvec towards 
        /// targetvec. rotaxis, srcvec, targetvec must be normalized
        /// </summary>
        private static double VecToVecRotation(Vector3d rotaxis, Vector3d srcvec, Vector3d targetvec)
        {
            // The cross products project both vectors onto the plane at right angles to the axis,
            // and the unsigned angle between the projections is the rotation size.
            Vector3d s = rotaxis.Cross(srcvec);
            Vector3d t = rotaxis.Cross(targetvec);

            //If the rotaxis direction is a multple of srcvec or targetvec no rotation is needed.
            //Return a zero angle
            if (s.Length < 1e-6 || t.Length < 1e-6)
                return 0;

            double delta = s.Angle(t); //Angle between the rotated vectors

            Vector3d tst = new Vector3d(srcvec);
            Vector3d tgt = new Vector3d(targetvec);

            tst.Normalize();
            tst.Transform(Matrix3d.Rotate(Point3d.Origo, rotaxis, delta));
            tgt.Normalize();

            // Rotating the source by +delta decides the sign. Example: axis Z, source X; target Y
            // matches at +π/2, while target −Y fails the test and returns NormalizeAngle(−π/2).
            if (tst.Equals(tgt, 0.000001))
                return delta;
            else
                return Calc.NormalizeAngle(-delta);
        }

        /// <summary>
        /// With left or right compensation, rounds corners that turn the qualifying way with a
        /// fillet of the given radius. The fillet centre is the single intersection of both edges
        /// offset by the radius. The previous node takes the shortened first edge's bulge, then the
        /// fillet start and end are added. Other corners are copied unchanged, and a radius below
        /// 0.001 returns the input itself.
        /// </summary>
        public static PartPoly FilletInnerCorners(PartPoly inply, Compensation comp, double radius)
        {
            // outply is built node by node, and the code treats a NodeCount of 0 as nothing
            // emitted yet.
            PartPoly outply = new PartPoly(inply, false);

            // Five degrees in radians; it is the threshold for left compensation, while right
            // compensation fillets any corner with a negative angle.
            double limit = 5.0 * System.Math.PI / 180;

            if ((comp != Compensation.ToolOnLeft && comp != Compensation.ToolOnRight) || radius < 0.001)
                return inply;

            // Pairs edge i with edge i+1, so the corners at nodes 1 through NodeCount−1 are
            // visited; the corner at node 0 is not.
            for (int i = 0; i < inply.NodeCount - 1; i++)
            {
                Arc2d earc = inply.Arc(i);
                Arc2d arc = inply.Arc(i + 1);

                // Starts the first edge at the last emitted point, so a corner right after a
                // fillet is measured from the fillet end.
                if (outply.NodeCount > 0)
                    earc.SetStart(outply.End);

                Arc2d f;

                double angle = Vector2d.CreateFromAngle(earc.EndTangent).DifferentialAngle(Vector2d.CreateFromAngle(arc.StartTangent));
                Arc2d START = new Arc2d(earc);
                Arc2d END = new Arc2d(arc);

                // For an open polyline the last pair would use the missing closing edge, so that
                // corner is left alone.
                if ((i < inply.NodeCount - 1 && inply.Closed) || (i < inply.NodeCount - 2 && !inply.Closed))
                {
                    if ((angle < (-0 * limit) && comp == Compensation.ToolOnRight) || (angle > limit && comp == Compensation.ToolOnLeft))
                    {
                        if (comp == Compensation.ToolOnLeft)
                        {
                            START = earc.Offset(-radius);
                            END = arc.Offset(-radius);
                        }
                        else
                        {
                            START = earc.Offset(radius);
                            END = arc.Offset(radius);
                        }
                        Point2d p1, p2;
                        // Only a single intersection gives a fillet; none or two keep the corner
                        // sharp through the else branch.
                        if (1 == Intersect2d.ArcArc(START, END, out p1, out p2))
                        {
                            f = Arc2d.CreateCSE(p1, earc.ClosestPoint(p1), arc.ClosestPoint(p1),
                                comp == Compensation.ToolOnLeft ? Direction.Positive : Direction.Negative
                                );

                            PartPoint pp = new PartPoint(inply[i + 1]);
                            PartPoint END_pt = new PartPoint(pp);

                            Arc2d p, r;

                            // Splitting both edges at the fillet ends gives the bulge of the kept
                            // first part and of the remaining second part.
                            earc.Split(earc.Param(f.Start), out p, out r);
                            double bulge_start = p.Bulge;

                            arc.Split(arc.Param(f.End), out p, out r);
                            double bulge_end = r.Bulge;

                            if (outply.NodeCount > 0)
                                outply[outply.NodeCount - 1].Bulge = bulge_start;
                            else
                            {
                                outply.Add(inply[0]);
                                outply[0].Bulge = bulge_start;
                            }

                            pp.x = f.Start.x;
                            pp.y = f.Start.y;
                            pp.Bulge = f.Bulge;

                            END_pt.x = f.End.x;
                            END_pt.y = f.End.y;
                            END_pt.Bulge = bulge_end;

                            outply.Add(pp);
                            outply.Add(END_pt);

                            // continue skips the plain copy below, because the corner node has
                            // already been replaced by the fillet's two nodes.
                            continue;
                        }
                        else
                        {
                            if (outply.NodeCount == 0)
                                outply.Add(inply[0]);
                            outply.Add(inply[i + 1]);
                            continue;
                        }
                    }
                }

                if (outply.NodeCount == 0)
                    outply.Add(inply[0]);
                outply.Add(inply[i + 1]);
            }

            return outply;
        }
    }
}
