/*
 * Edits the settings of one Machine2, plus the flat-zone radius of the current material thickness,
 * in a dialog whose pages are picked from a drop-down instead of tab headers. The constructor only
 * captures the machine and the material. MethodForm_Shown builds the Z-axis choices and the page
 * list from the machine's capabilities, then LoadMachine copies every value into the controls. It
 * does this with the updating flag raised, so the change events it fires do nothing, and it ends
 * with one UpdateLogic pass. UpdateLogic, rerun by most change handlers, recomputes which controls
 * are enabled and rebuilds the periodical-sensoring list through UpdatePeriodicalSensoring, while
 * two dictionaries translate machine-specific combo positions into stored option numbers. Only the
 * OK button runs SaveMachine, which writes the controls back and normalises folder paths; every
 * close stores the last chosen page.
 */
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2
{
    public partial class MethodForm : Form, IHelpIDOverride
    {
        /// <summary>
        /// Machine being edited; nothing is written to it until SaveMachine runs from the OK
        /// button.
        /// </summary>
        Machine2 mac;
        /// <summary>
        /// Material whose selected thickness holds the flat-zone radius edited on the Z-axis page;
        /// the constructor makes sure SelectedThickness is not null.
        /// </summary>
        Material2 mat;
        /// <summary>
        /// While true, UpdateLogic returns at once, so the change events raised when code fills
        /// controls don't run the enable rules halfway through.
        /// </summary>
        bool updating;
        /// <summary>
        /// Maps a ZAxisOptions item position to a ZAxisOption value. The list holds only the
        /// options the machine supports, so positions differ between machines: a machine with only
        /// ZMovable and ZSensor gives {0: CNCControlled, 1: HeightSensor}. Lookups with
        /// SelectedIndex need an item selected, since -1 is never a key.
        /// </summary>
        readonly Dictionary<int, int> ZAxisDict = new Dictionary<int, int>();
        /// <summary>
        /// Maps a ZAxisPeriodical item position to the stored periodical-sensoring number;
        /// UpdatePeriodicalSensoring replaces it with a new instance on every rebuild, so it cannot
        /// be readonly.
        /// </summary>
        Dictionary<int, int> ZAxisPeriodicalDict = new Dictionary<int, int>();
        /// <summary>
        /// Working copy of the machine's periodical-sensoring number, carried across rebuilds of
        /// the ZAxisPeriodical list so a choice survives later UpdateLogic passes;
        /// mac.ZPeriodicalSensoring itself is set only in SaveMachine.
        /// </summary>
        int macZPeriodicalSensoring;
        /// <summary>
        /// Pages offered for this machine, in the same order as comboBox1's items, so a comboBox1
        /// position indexes straight into this list.
        /// </summary>
        List<TabPage> pages;

        /// <summary>
        /// Captures the machine and the current material before the designer controls exist. When
        /// no material is set, a fresh Material2 is used, and a thickness is created and selected
        /// if none is, so SelectedThickness can be used later without checks. These changes to the
        /// material happen even if the dialog is then cancelled.
        /// </summary>
        public MethodForm(Machine2 mac)
        {
            this.mac = mac;
            macZPeriodicalSensoring = mac.ZPeriodicalSensoring;
            mat = CamAPI.Variables.Mat2;
            if (mat == null)
            {
                mat = new Material2();
            }
            if (mat.SelectedThickness == null)
            {
                if (mat.AvailableThicknesses.Count <= 0)
                {
                    mat.AvailableThicknesses.Add(new MaterialThickness());
                }
                mat.SelectedThickness = mat.AvailableThicknesses[0];
            }
            // Controls are created and translated here; filling them with machine data waits until
            // the form is shown.
            InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
        }

        /// <summary>
        /// Builds every machine-dependent list and then loads the values. The order matters because
        /// LoadMachine, EnableLiftHeight and SelectTab read ZAxisDict and pages, which are only
        /// filled here.
        /// </summary>
        private void MethodForm_Shown(object sender, EventArgs e)
        {
            pages = new List<TabPage>();
            // Fixed sizing with a one-pixel-high item shrinks the tab headers, leaving comboBox1
            // as the way to change page.
            tabControl1.SizeMode = TabSizeMode.Fixed;
            tabControl1.ItemSize = new Size(0, 1);

            // Each supported Z-axis mode adds one item and records its position, so a dictionary
            // key always equals its item's index.
            ZAxisDict.Clear();
            ZAxisOptions.Items.Clear();
            if (mac.ZFixed)
            {
                ZAxisOptions.Items.Add(LTF.FixedZAxis);
                ZAxisDict.Add(ZAxisOptions.Items.Count - 1, (int)ZAxisOption.FixedZAxis);
            }
            if (mac.ZMovable)
            {
                ZAxisOptions.Items.Add(LTF.CNCControlled);
                ZAxisDict.Add(ZAxisOptions.Items.Count - 1, (int)ZAxisOption.CNCControlled);
            }
            if (mac.ZSensor)
            {
                ZAxisOptions.Items.Add(LTF.ByHeightSensor);
                ZAxisDict.Add(ZAxisOptions.Items.Count - 1, (int)ZAxisOption.HeightSensor);
            }
            if (mac.ZMeasure)
            {
                ZAxisOptions.Items.Add(LTF.ByMeasuring);
                ZAxisDict.Add(ZAxisOptions.Items.Count - 1, (int)ZAxisOption.ByMeasuring);
            }
            // A machine that declares no Z capability still gets the fixed option, so ZAxisOptions
            // is never empty and index 0 is always valid.
            if (ZAxisOptions.Items.Count <= 0)
            {
                ZAxisOptions.Items.Add(LTF.FixedZAxis);
                ZAxisDict.Add(ZAxisOptions.Items.Count - 1, (int)ZAxisOption.FixedZAxis);
            }

            // The designer pages are removed from the tab control and kept only in pages. The
            // drilling page needs HasDrillingTools and the piercing page needs an AWJ, laser or
            // plasma machine, so there are between six and eight pages.
            tabControl1.TabPages.Clear();
            pages.Add(tabPage1);
            pages.Add(tabPage9);
            if (mac.HasDrillingTools)
            {
                pages.Add(tabPage10);
            }
            pages.Add(tabPage11);
            if (mac.Type == MachineType.AWJ || mac.Type == MachineType.LASER || mac.Type == MachineType.PLASMA)
            {
                pages.Add(tabPage12);
            }
            pages.Add(tabPage13);
            pages.Add(tabPage14);
            pages.Add(tabPage2);
            foreach (var page in pages)
            {
                comboBox1.Items.Add(page.Text);
            }
            // The per-tool and abrasive cost editors apply only to AWJ machines; MachineCost stays
            // enabled for every type.
            AWJCostPerTool.Enabled =label7.Enabled = mac.Type == MachineType.AWJ;
            AWJAbrasiveCost.Enabled = label8.Enabled = mac.Type == MachineType.AWJ;
            // Setting index 0 fires comboBox1's handler and shows the first page. The saved index
            // replaces it only if it fits the current page count: for example, a stored 7 is
            // ignored for a machine with six pages.
            comboBox1.SelectedIndex = 0;
            using (UserConfig cfg = new UserConfig(StringResources.MACHINE_SETUP_DIALOG, false, false))
            {
                int val = cfg.Int(StringResources.MACHINE_SETUP_SELECTED, 0);
                if (val >= 0 && val < comboBox1.Items.Count)
                {
                    comboBox1.SelectedIndex = val;
                }
            }
            // Shows the chosen page whether or not the assignments above raised a change event.
            SelectTab();
            // LoadMachine selects a Z-axis option, which EnableLiftHeight below needs for its
            // dictionary lookup.
            LoadMachine();
            // The by-tool and by-start choices are hidden when the machine uses DORROTRA2LSP.
            DrillByTool.Visible = DrillByStart.Visible = MarkingByTool.Visible = PiercingByTool.Visible = !mac.UseDORROTRA2LSP;
            this.Text = mac.Name;

            // Every lift-height editor is capped by the machine's maximum Z movement; the designer
            // enables the maximum on these editors without setting a value.
            CuttingLiftHeight.MaxValue = CuttingLiftHeightParts.MaxValue = MarkingLiftHeight.MaxValue = PiercingLiftHeight.MaxValue = DrillLiftHeight.MaxValue = mac.ZMaxMovement;
            DrillingSortPos.Checked = mac.DrillingSortPos;
            // Drill X, Y and Z offsets and their labels are editable only on machines flagged with
            // adjustable drill offsets.
            DrillXOffset.Enabled = label76.Enabled = DrillYOffset.Enabled = label77.Enabled = DrillZOffset.Enabled = label23.Enabled = mac.DrillAjustableOffsets;
            EnableLiftHeight();
            // TAC and LAG, with their labels, are disabled for an electrode head; VOC stays
            // enabled for every head type.
            TAC.Enabled = label11.Enabled = mac.HeadType != HeadType.Electrode;
            VOC.Enabled = true;
            LAG.Enabled = label10.Enabled = mac.HeadType != HeadType.Electrode;
            // Enter triggers button1, whose DialogResult OK also closes the form after saving;
            // Escape triggers button2, which closes with Cancel and leaves the machine unchanged.
            AcceptButton = button1;
            CancelButton = button2;

        }
        /// <summary>
        /// Enables the lift-Z combos and lift-height editors of drilling, marking, piercing and
        /// cutting from the selected Z-axis option and the machine's axis or sensor type. Both
        /// flags start true, so the measuring option, and any type number other than 0, 1 or 2,
        /// leave everything enabled. Example: CNCControlled with ZAxisType 1 enables the lift-Z
        /// combos but disables the heights, while HeightSensor with ZSensorType 2 enables both.
        /// </summary>
        private void EnableLiftHeight()
        {
            int zAxisType = mac.ZAxisType;
            int zSensorType = mac.ZSensorType;

            bool liftz = true;
            bool liftheight = true;

            int opt = ZAxisDict[ZAxisOptions.SelectedIndex];
            if (opt == (int)ZAxisOption.FixedZAxis)
            {
                liftz = false;
                liftheight = false;
            }
            else if (opt == (int)ZAxisOption.CNCControlled)
            {
                if (zAxisType == 0)
                {
                    liftz = false;
                    liftheight = false;
                }
                else if (zAxisType == 1)
                {
                    liftz = true;
                    liftheight = false;
                }
                else if (zAxisType == 2)
                {
                    liftz = true;
                    liftheight = true;
                }
            }
            else if (opt == (int)ZAxisOption.HeightSensor)
            {
                if (zSensorType == 0)
                {
                    liftz = false;
                    liftheight = false;
                }
                else if (zSensorType == 1)
                {
                    liftz = true;
                    liftheight = false;
                }
                else if (zSensorType == 2)
                {
                    liftz = true;
                    liftheight = true;
                }
            }

            DrillLiftHeight.Enabled = liftheight;
            MarkingLiftHeight.Enabled = liftheight;
            CuttingLiftHeight.Enabled = liftheight;
            CuttingLiftHeightParts.Enabled = liftheight;
            PiercingLiftHeight.Enabled = liftheight;
            DrillLiftZ.Enabled = liftz;
            MarkingLiftZ.Enabled = liftz;
            CuttingLiftZ.Enabled = liftz;
            CuttingLiftZParts.Enabled = liftz;
            PiercingLiftZ.Enabled = liftz;

            // The first five labels follow the lift-height editors and the last five follow the
            // lift-Z combos.
            label66.Enabled = liftheight;
            label65.Enabled = liftheight;
            label64.Enabled = liftheight;
            label54.Enabled = liftheight;
            label67.Enabled = liftheight;
            label60.Enabled = liftz;
            label63.Enabled = liftz;
            label68.Enabled = liftz;
            label57.Enabled = liftz;
            label59.Enabled = liftz;
        }
        /// <summary>
        /// Copies the machine's stored values into the controls. Combo boxes receive stored numbers
        /// as item positions, so each number must lie within that combo's item count, or WinForms
        /// throws. Most combos have four items, DefaultZeroCorner five, MeasureType three, and
        /// EndOfCut and DrillSensoringMode two; the priorities must lie within 1 to 3.
        /// </summary>
        private void LoadMachine()
        {
            // Suppresses UpdateLogic for every change event raised below; the single call at the
            // end applies the enable rules once all values are in place.
            updating = true;

            // Reverse lookup from the stored option to its list position; if the machine no longer
            // offers the stored option, the first listed option is chosen instead.
            if (ZAxisDict.ContainsValue(mac.ZAxisOption))
            {
                foreach (KeyValuePair<int, int> pair in ZAxisDict)
                {
                    if (pair.Value == mac.ZAxisOption)
                    {
                        ZAxisOptions.SelectedIndex = pair.Key;
                        break;
                    }
                }
            }
            else
            {
                ZAxisOptions.SelectedIndex = 0;
            }
            ZAxisStandOff.Value = mac.ZStandOff;
            // The periodical-sensoring entry that stays selected is chosen by
            // UpdatePeriodicalSensoring, during the final UpdateLogic call, from
            // macZPeriodicalSensoring.
            SetZAxisPeriodicalIndex(macZPeriodicalSensoring);
            ZAxisSensoringDistance.Value = mac.ZSensoringDistance;
            FlatZoneRadius.Value = mat.SelectedThickness.FlatZoneRadius;
            ZAutoDist.Value = mac.ZAutoDist;
            ZMeasureDist.Value = mac.ZMeasureDist;
            ZMeasureDistBevel.Value = mac.ZMeasureDistBevel;

            // The pump start and stop choices are still loaded, but stay disabled unless the
            // machine's AWJPumpOnOfCNC flag is set.
            StartPumpAutomatically.Enabled = label30.Enabled = StopPumpAutomatically.Enabled = label31.Enabled = mac.AWJPumpOnOfCNC;
            SkipPressureInit.SelectedIndex = mac.SkipPressureInit;
            StartPumpAutomatically.SelectedIndex = mac.AWJStartPumpAutoI;
            StopPumpAutomatically.SelectedIndex = mac.AWJStopPumpAutoI;

            SkipPressureChanges.SelectedIndex = mac.SkipPressureChanges;
            SkipAbrasiveFlowChanges.SelectedIndex = mac.SkipAbrasiveFlowChanges;
            AWJCostPerTool.Value = mac.AWJCostPerTool;
            AWJAbrasiveCost.Value = mac.AWJAbrasiveCost;
            // One MachineCost editor serves all types, and the stored cost is picked by machine
            // type; for a type outside these five, the editor keeps its initial zero.
            if (mac.Type == MachineType.AWJ)
            {
                MachineCost.Value = mac.AWJMachineCost;
            }
            else if (mac.Type == MachineType.WATER)
            {
                MachineCost.Value = mac.WaterMachineCost;
            }
            else if (mac.Type == MachineType.PLASMA)
            {
                MachineCost.Value = mac.PlasmaMachineCost;
            }
            else if (mac.Type == MachineType.GAS)
            {
                MachineCost.Value = mac.OxyfuelMachineCost;
            }
            else if (mac.Type == MachineType.LASER)
            {
                MachineCost.Value = mac.LaserMachineCost;
            }
            // The zero-corner enum is used directly as a position in the five-item list, and
            // SaveMachine casts the position back.
            DefaultZeroCorner.SelectedIndex = (int)mac.DefaultZeroCorner;

            IgnoreSheets.Checked = mac.IgnoreSheets;
            MeasureType.SelectedIndex = mac.ZMeasureType;
            SerialProduction.SelectedIndex = mac.SerialProduction;
            SkipToolInit.SelectedIndex = mac.SkipToolInit;
            StopAfterFirstCut.SelectedIndex = mac.StopAfterFirstCut;
            StopAfterFirstPart.SelectedIndex = mac.StopAfterFirstPartI;
            AddComments.SelectedIndex = mac.AddCommentsI;
            ViewOutputFile.SelectedIndex = mac.ViewOutputFileI;
            SendToIGEMSCNC.SelectedIndex = mac.DorrotraCNCSend;
            // Sending to the CNC can be chosen only when the system's HMI visibility flag is set.
            SendToIGEMSCNC.Enabled = label12.Enabled = CoreAPI.SystemVariables.HMIVisble;
            UseParking.SelectedIndex = mac.UseParking;
            ProductionTime.Value = mac.ProductionTimePerYear;
            ParkingX.Value = mac.ParkingX;
            ParkingY.Value = mac.ParkingY;
            ServiceX.Value = mac.ServiceX;
            ServiceY.Value = mac.ServiceY;
            CheckPartDistance.Checked = mac.CheckPartDistance;
            ShowInSimulation.Checked = mac.ShowSensoringInSimulation;

            ShowOptions.Checked = mac.ShowOptions;
            // Tilt-forward is shown only when the plasma XML file exists in the shared path.
            TiltForward.Visible = CoreAPI.FileExists(CoreAPI.PathShared + StringResources.PLASMA2_XML, 3000);

            // Assigning true to one radio button unchecks its siblings. A stored type matching
            // none of the four leaves the whole group unchecked, because the designer's default
            // BySheet receives false here.
            DrillBySheet.Checked = mac.DrillByType == DrillMarkType.BySheet;
            DrillByTool.Checked = mac.DrillByType == DrillMarkType.ByToolSetup;
            DrillByPart.Checked = mac.DrillByType == DrillMarkType.ByPart;
            DrillByStart.Checked = mac.DrillByType == DrillMarkType.ByStart;
            DrillingPriority.Value = mac.DrillPriority;
            DrillLiftZ.SelectedIndex = mac.DrillLiftZI;
            DrillDiameter.Value = mac.DrillDiameter;
            DrillLiftHeight.Value = mac.DrillLiftHeight;
            DrillingSortPos.Checked = mac.DrillingSortPos;
            DrillXOffset.Value = mac.DrillingXOffset;
            DrillYOffset.Value = mac.DrillingYOffset;
            DrillZOffset.Value = mac.DrillingZOffset;
            DrillPneumatic.SelectedIndex = mac.DrillPneumatic;
            DrillSensoringMode.SelectedIndex = mac.DrillSensoringMode;
            DrillFlatZoneRadius.Value = mac.DrillFlatZoneRadius;
            // The drilling flat-zone radius is editable only for the second of the two drill
            // sensoring modes; DrillSensoringMode_SelectedIndexChanged keeps this in step
            // afterwards.
            label34.Enabled = DrillFlatZoneRadius.Enabled = DrillSensoringMode.SelectedIndex == 1;

            MarkingBySheet.Checked = mac.MarkingByType == DrillMarkType.BySheet;
            MarkingByTool.Checked = mac.MarkingByType == DrillMarkType.ByToolSetup;
            MarkingByPart.Checked = mac.MarkingByType == DrillMarkType.ByPart;
            MarkingByStart.Checked = mac.MarkingByType == DrillMarkType.ByStart;
            MarkingPriority.Value = mac.MarkingPriority;
            MarkingLiftZ.SelectedIndex = mac.MarkingLiftZI;
            MarkingLiftHeight.Value = mac.MarkingLiftHeight;
            MarkingPneumatic.SelectedIndex = mac.MarkingPneumatic;
            MarkingInkjet.SelectedIndex = mac.MarkingInkjet;
            // The inkjet choice is loaded even when the machine has no inkjet, but it then stays
            // disabled.
            MarkingInkjet.Enabled = label2.Enabled = mac.HasInkJet;
            PiercingBySheet.Checked = mac.PiercingByType == DrillMarkType.BySheet;
            PiercingByTool.Checked = mac.PiercingByType == DrillMarkType.ByToolSetup;
            PiercingByPart.Checked = mac.PiercingByType == DrillMarkType.ByPart;
            PiercingByStart.Checked = mac.PiercingByType == DrillMarkType.ByStart;
            PiercingPriority.Value = mac.PiercingPriority;
            PiercingLiftZ.SelectedIndex = mac.PiercingLiftZI;
            PiercingAlways.SelectedIndex = mac.PiercingAlways;
            PiercingLiftHeight.Value = mac.PiercingLiftHeight;
            PiercingPneumatic.SelectedIndex = mac.PiercingPneumatic;
            TAC.SelectedIndex = mac.TAC;
            VOC.SelectedIndex = mac.VOC;
            LAG.SelectedIndex = mac.LAG;
            EndOfCut.SelectedIndex = mac.EndOfCutMode;
            ZPiercingUse.SelectedIndex = mac.ZPiercingUse;
            ZPiercingDist.Value = mac.ZPiercingDist;
            TiltForward.Checked = mac.TiltForward;
            CuttingLiftZ.SelectedIndex = mac.CuttingLiftZ;
            CuttingLiftHeight.Value = mac.CuttingLiftHeight;
            CuttingLiftZParts.SelectedIndex = mac.CuttingLiftZParts;
            CuttingLiftHeightParts.Value = mac.CuttingLiftHeightParts;

            CuttingPneumatic.SelectedIndex = mac.CuttingPneumatic;
            OutputUseFixedFolder.Checked = mac.OutputUseFixedFolder;
            SkipWarning.Checked = mac.SkipWarning;
            OutputDefaultFolder.Text = mac.OutputFolder;
            OutputMakeBackupI.SelectedIndex = mac.OutputMakeBackupI;
            OutputBackupFolder.Text = mac.OutputBackupFolder;

            ReportCreateAutomatically.Checked = mac.ReportCreateAutomatically;
            ReportCreateAutomaticallyCost.Checked = mac.ReportCreateAutomaticallyCost;
            ReportIncludePartDetails.Checked = mac.ReportIncludePartDetails;
            ReportCreatePDF.Checked = mac.ReportCreatePDF;
            ReportCreatePDFCost.Checked = mac.ReportCreatePDFCost;
            // PDF and DOC form one radio pair, so DOC is the negation of the stored PDF flag;
            // SaveMachine stores only the PDF state.
            ReportCreateDOC.Checked = !mac.ReportCreatePDF;
            ReportCreateDOCCost.Checked = !mac.ReportCreatePDFCost;
            ReportPrintBox.SelectedIndex = mac.IReportPrint;
            ReportPrintCostBox.SelectedIndex = mac.IReportPrintCost;
            PostReportSaveLocally.Checked = mac.PostReportSaveLocally;
            CostReportSaveLocally.Checked = mac.CostReportSaveLocally;
            ReportFolder.Text = mac.ReportFolder;
            ReportFolderCost.Text = mac.ReportFolderCost;
            ReportMakeBackup.Checked = mac.ReportMakeBackup;
            ReportMakeBackupCost.Checked = mac.ReportMakeBackupCost;
            SameAsNC.Checked = mac.ReportSameAsNC;
            SameAsNCCost.Checked = mac.ReportSameAsNCCost;
            ReportBackupFolder.Text = mac.ReportBackupFolder;
            ReportBackupFolderCost.Text = mac.ReportBackupFolderCost;

            PostTemplate.Text = mac.ReportPostTemplate;
            CostTemplate.Text = mac.ReportCostTemplate;

            // The flag must be cleared before UpdateLogic, because UpdateLogic returns immediately
            // while it is set.
            updating = false;
            UpdateLogic();
        }

        private void SetZAxisPeriodicalIndex(int val)
        {
            foreach (KeyValuePair<int, int> pair in ZAxisPeriodicalDict)
            {
                if (pair.Value == val)
                {
                    ZAxisPeriodical.SelectedIndex = pair.Key;
                }
            }
            ZAxisPeriodical.SelectedIndex = 0;
        }
        /// <summary>
        /// Writes every control back into the machine, and the flat-zone radius into the selected
        /// material thickness. Positions of the machine-specific Z-axis and periodical lists are
        /// translated back through their dictionaries; every other combo stores its raw position.
        /// </summary>
        private void SaveMachine()
        {
            mac.ZAxisOption = ZAxisDict[ZAxisOptions.SelectedIndex];
            mac.ZStandOff = ZAxisStandOff.Value;
            mac.ZPeriodicalSensoring = ZAxisPeriodicalDict[ZAxisPeriodical.SelectedIndex];
            mac.ZSensoringDistance = ZAxisSensoringDistance.Value;
            mat.SelectedThickness.FlatZoneRadius = FlatZoneRadius.Value;
            mac.ZAutoDist = ZAutoDist.Value;
            mac.ZMeasureDist = ZMeasureDist.Value;
            mac.ZMeasureDistBevel = ZMeasureDistBevel.Value;

            mac.SkipPressureInit = SkipPressureInit.SelectedIndex;
            mac.AWJStartPumpAutoI = StartPumpAutomatically.SelectedIndex;
            mac.AWJStopPumpAutoI = StopPumpAutomatically.SelectedIndex;

            mac.SkipPressureChanges = SkipPressureChanges.SelectedIndex;
            mac.SkipAbrasiveFlowChanges = SkipAbrasiveFlowChanges.SelectedIndex;
            mac.AWJCostPerTool = AWJCostPerTool.Value;
            mac.AWJAbrasiveCost = AWJAbrasiveCost.Value;
            if (mac.Type == MachineType.AWJ)
            {
                mac.AWJMachineCost = MachineCost.Value;
            }
            else if (mac.Type == MachineType.WATER)
            {
                mac.WaterMachineCost = MachineCost.Value;
            }
            else if (mac.Type == MachineType.PLASMA)
            {
                mac.PlasmaMachineCost = MachineCost.Value;
            }
            else if (mac.Type == MachineType.GAS)
            {
                mac.OxyfuelMachineCost = MachineCost.Value;
            }
            else if (mac.Type == MachineType.LASER)
            {
                mac.LaserMachineCost = MachineCost.Value;
            }
            mac.DefaultZeroCorner = (SheetCorner)DefaultZeroCorner.SelectedIndex;

            mac.IgnoreSheets = IgnoreSheets.Checked;
            mac.ZMeasureType = MeasureType.SelectedIndex;
            mac.SerialProduction = SerialProduction.SelectedIndex;
            mac.SkipToolInit = SkipToolInit.SelectedIndex;
            mac.StopAfterFirstCut = StopAfterFirstCut.SelectedIndex;
            mac.StopAfterFirstPartI = StopAfterFirstPart.SelectedIndex;
            mac.AddCommentsI = AddComments.SelectedIndex;
            mac.ViewOutputFileI = ViewOutputFile.SelectedIndex;
            mac.DorrotraCNCSend = SendToIGEMSCNC.SelectedIndex;
            mac.CheckPartDistance = CheckPartDistance.Checked;
            mac.ShowSensoringInSimulation = ShowInSimulation.Checked;
            mac.ProductionTimePerYear = ProductionTime.Value;
            mac.UseParking = UseParking.SelectedIndex;
            mac.ParkingX = ParkingX.Value;
            mac.ParkingY = ParkingY.Value;
            mac.ServiceX = ServiceX.Value;
            mac.ServiceY = ServiceY.Value;
            mac.ShowOptions = ShowOptions.Checked;
            // Drilling falls back to ByStart when no radio is checked; for marking and piercing,
            // the stored type stays as it was in that case.
            if (DrillBySheet.Checked)
            {
                mac.DrillByType = DrillMarkType.BySheet;
            }
            else if (DrillByTool.Checked)
            {
                mac.DrillByType = DrillMarkType.ByToolSetup;
            }
            else if (DrillByPart.Checked)
            {
                mac.DrillByType = DrillMarkType.ByPart;
            }
            else
            {
                mac.DrillByType = DrillMarkType.ByStart;
            }
            mac.DrillPriority = (int)DrillingPriority.Value;
            mac.DrillLiftZI = DrillLiftZ.SelectedIndex;
            mac.DrillDiameter = DrillDiameter.Value;
            mac.DrillLiftHeight = DrillLiftHeight.Value;
            mac.DrillingSortPos = DrillingSortPos.Checked;
            mac.DrillingXOffset = DrillXOffset.Value;
            mac.DrillingYOffset = DrillYOffset.Value;
            mac.DrillingZOffset = DrillZOffset.Value;
            mac.DrillPneumatic = DrillPneumatic.SelectedIndex;
            mac.DrillSensoringMode = DrillSensoringMode.SelectedIndex;
            mac.DrillFlatZoneRadius = DrillFlatZoneRadius.Value;

            if (MarkingBySheet.Checked)
            {
                mac.MarkingByType = DrillMarkType.BySheet;
            }
            else if (MarkingByTool.Checked)
            {
                mac.MarkingByType = DrillMarkType.ByToolSetup;
            }
            else if (MarkingByPart.Checked)
            {
                mac.MarkingByType = DrillMarkType.ByPart;
            }
            else if (MarkingByStart.Checked)
            {
                mac.MarkingByType = DrillMarkType.ByStart;
            }
            mac.MarkingPriority = (int)MarkingPriority.Value;
            mac.MarkingLiftZI = MarkingLiftZ.SelectedIndex;
            mac.MarkingLiftHeight = MarkingLiftHeight.Value;
            mac.MarkingPneumatic = MarkingPneumatic.SelectedIndex;
            mac.MarkingInkjet = MarkingInkjet.SelectedIndex;
            if (PiercingBySheet.Checked)
            {
                mac.PiercingByType = DrillMarkType.BySheet;
            }
            else if (PiercingByTool.Checked)
            {
                mac.PiercingByType = DrillMarkType.ByToolSetup;
            }
            else if (PiercingByPart.Checked)
            {
                mac.PiercingByType = DrillMarkType.ByPart;
            }
            else if (PiercingByStart.Checked)
            {
                mac.PiercingByType = DrillMarkType.ByStart;
            }
            mac.PiercingPriority = (int)PiercingPriority.Value;
            mac.PiercingLiftZI = PiercingLiftZ.SelectedIndex;
            mac.PiercingLiftHeight = PiercingLiftHeight.Value;
            mac.PiercingAlways = PiercingAlways.SelectedIndex;
            mac.PiercingPneumatic = PiercingPneumatic.SelectedIndex;
            mac.TAC = TAC.SelectedIndex;
            mac.VOC = VOC.SelectedIndex;
            mac.LAG = LAG.SelectedIndex;
            mac.EndOfCutMode = EndOfCut.SelectedIndex;
            mac.ZPiercingUse = ZPiercingUse.SelectedIndex;
            mac.ZPiercingDist = ZPiercingDist.Value;
            mac.TiltForward = TiltForward.Checked;
            mac.CuttingLiftZ = CuttingLiftZ.SelectedIndex;
            mac.CuttingLiftHeight = CuttingLiftHeight.Value;
            mac.CuttingLiftZParts = CuttingLiftZParts.SelectedIndex;
            mac.CuttingLiftHeightParts = CuttingLiftHeightParts.Value;

            mac.CuttingPneumatic = CuttingPneumatic.SelectedIndex;
            mac.OutputUseFixedFolder = OutputUseFixedFolder.Checked;
            mac.SkipWarning = SkipWarning.Checked;
            // Folders are stored with forward slashes, and the AddSlash calls at the end give each
            // one a trailing separator. For example, C:\Jobs becomes C:/Jobs followed by
            // StringResources.SLASH.
            mac.OutputFolder = OutputDefaultFolder.Text.Replace('\\', '/');
            mac.OutputMakeBackupI = OutputMakeBackupI.SelectedIndex;
            mac.OutputBackupFolder = OutputBackupFolder.Text.Replace('\\', '/');
            mac.ReportCreateAutomatically = ReportCreateAutomatically.Checked;
            mac.ReportCreateAutomaticallyCost = ReportCreateAutomaticallyCost.Checked;
            mac.ReportIncludePartDetails = ReportIncludePartDetails.Checked;
            mac.ReportCreatePDF = ReportCreatePDF.Checked;
            mac.ReportCreatePDFCost = ReportCreatePDFCost.Checked;
            mac.IReportPrint = ReportPrintBox.SelectedIndex;
            mac.IReportPrintCost = ReportPrintCostBox.SelectedIndex;
            mac.PostReportSaveLocally = PostReportSaveLocally.Checked;
            mac.CostReportSaveLocally = CostReportSaveLocally.Checked;
            mac.ReportFolder = ReportFolder.Text.Replace('\\', '/');
            mac.ReportFolderCost = ReportFolderCost.Text.Replace('\\', '/');
            mac.ReportMakeBackup = ReportMakeBackup.Checked;
            mac.ReportMakeBackupCost = ReportMakeBackupCost.Checked;
            mac.ReportSameAsNC = SameAsNC.Checked;
            mac.ReportSameAsNCCost = SameAsNCCost.Checked;
            mac.ReportBackupFolder = ReportBackupFolder.Text.Replace('\\', '/');
            mac.ReportBackupFolderCost = ReportBackupFolderCost.Text.Replace('\\', '/');

            // Templates hold only a file name, because button9 and button10 keep the chosen file's
            // name without its directory.
            mac.ReportPostTemplate = PostTemplate.Text;
            mac.ReportCostTemplate = CostTemplate.Text;

            mac.OutputFolder = AddSlash(mac.OutputFolder);
            mac.OutputBackupFolder = AddSlash(mac.OutputBackupFolder);
            mac.ReportFolder = AddSlash(mac.ReportFolder);
            mac.ReportFolderCost = AddSlash(mac.ReportFolderCost);
            mac.ReportBackupFolder = AddSlash(mac.ReportBackupFolder);
            mac.ReportBackupFolderCost = AddSlash(mac.ReportBackupFolderCost);
        }

        /// <summary>
        /// Returns p unchanged when it equals StringResources.TXT or already ends in '/', and
        /// otherwise appends StringResources.SLASH. Only '/' is checked, so every caller in this
        /// class replaces backslashes before calling.
        /// </summary>
        private string AddSlash(string p)
        {
            if (p == StringResources.TXT)
            {
                return p;
            }
            if (p[p.Length - 1] == '/')
            {
                return p;
            }
            return p + StringResources.SLASH;
        }

        /// <summary>
        /// Recomputes which controls are enabled from the current selections and machine flags;
        /// change handlers call it so that dependent controls follow each edit. It first rebuilds
        /// the periodical-sensoring list, because several rules below read the mapped value of its
        /// selection.
        /// </summary>
        private void UpdateLogic()
        {
            if (updating)
            {
                return;
            }
            UpdatePeriodicalSensoring();
            // The measurement group applies only when the Z axis is set by measuring.
            groupBox1.Enabled = ZAxisDict[ZAxisOptions.SelectedIndex] == (int)ZAxisOption.ByMeasuring;

            int opt = ZAxisDict[ZAxisOptions.SelectedIndex];
            // The auto distance is editable for a height sensor of the fixed or digital type, or
            // for a CNC-controlled axis of the fixed or on/off type; every other combination
            // disables it.
            ZAutoDist.Enabled = label5.Enabled = (opt == (int)ZAxisOption.HeightSensor && (mac.ZSensorType == SensorType.Fix || mac.ZSensorType == SensorType.Digital)) || (opt == (int)ZAxisOption.CNCControlled && (mac.ZAxisType == ZAxisType.Fix || mac.ZAxisType == ZAxisType.OnOff));
            // Periodical sensoring, sensoring distance and flat-zone radius first follow the
            // height-sensor option; the two checks below can then switch the last two off again.
            label81.Enabled = ZAxisPeriodical.Enabled = ZAxisDict[ZAxisOptions.SelectedIndex] == (int)ZAxisOption.HeightSensor;
            label82.Enabled = ZAxisSensoringDistance.Enabled = ZAxisDict[ZAxisOptions.SelectedIndex] == (int)ZAxisOption.HeightSensor;
            label18.Enabled = FlatZoneRadius.Enabled = ZAxisDict[ZAxisOptions.SelectedIndex] == (int)ZAxisOption.HeightSensor;
            // Sensoring distance needs periodical value 3 or 6, and flat-zone radius needs 5 or 6.
            // Example: with a height sensor and Dragging selected, the value is 4 or 2, so both
            // stay disabled; Auto, value 6, leaves both enabled.
            if (ZAxisPeriodicalDict[ZAxisPeriodical.SelectedIndex] != 3 /* Stamping */ && ZAxisPeriodicalDict[ZAxisPeriodical.SelectedIndex] != 6 /* Auto */)
            {
                label82.Enabled = ZAxisSensoringDistance.Enabled = false;
            }
            if (ZAxisPeriodicalDict[ZAxisPeriodical.SelectedIndex] != 5 /* Zone */ && ZAxisPeriodicalDict[ZAxisPeriodical.SelectedIndex] != 6 /* Auto */)
            {
                label18.Enabled = FlatZoneRadius.Enabled = false;
            }


            // Each pneumatic stroke choice requires a machine that is both ZPneumaticStroke and
            // ZMovable.
            DrillPneumatic.Enabled = label83.Enabled = mac.ZPneumaticStroke && mac.ZMovable;
            MarkingPneumatic.Enabled = label84.Enabled = mac.ZPneumaticStroke && mac.ZMovable;
            PiercingPneumatic.Enabled = label85.Enabled = mac.ZPneumaticStroke && mac.ZMovable;
            CuttingPneumatic.Enabled = label86.Enabled = mac.ZPneumaticStroke && mac.ZMovable;
            // Each priority spinner is disabled while its group's by-start radio is checked.
            DrillingPriority.Enabled = label37.Enabled = !DrillByStart.Checked;
            MarkingPriority.Enabled = label52.Enabled = !MarkingByStart.Checked;
            PiercingPriority.Enabled = label53.Enabled = !PiercingByStart.Checked;

            OutputDefaultFolder.Enabled = label39.Enabled = button3.Enabled = OutputUseFixedFolder.Checked;
            // Any backup mode other than the first item enables the backup folder box and its
            // browse button.
            label40.Enabled = OutputBackupFolder.Enabled = button4.Enabled = OutputMakeBackupI.SelectedIndex > 0;

            label42.Enabled = ReportBackupFolder.Enabled = button5.Enabled = ReportMakeBackup.Checked;
            label16.Enabled = ReportBackupFolderCost.Enabled = button7.Enabled = ReportMakeBackupCost.Checked;

            ReportCreatePDF.Enabled = ReportCreateAutomatically.Checked;
            ReportCreateDOC.Enabled = ReportCreateAutomatically.Checked;
            ReportPrintBox.Enabled = ReportCreateAutomatically.Checked;

            ReportCreatePDFCost.Enabled = ReportCreateAutomaticallyCost.Checked;
            ReportCreateDOCCost.Enabled = ReportCreateAutomaticallyCost.Checked;

            // The report folder controls are enabled only while SameAsNC is unchecked; the
            // cost-report ones follow SameAsNCCost.
            ReportFolder.Enabled = label43.Enabled = button6.Enabled = !SameAsNC.Checked;
            ReportFolderCost.Enabled = label14.Enabled = button8.Enabled = !SameAsNCCost.Checked;

            // Lift controls are recomputed here too, so a change of Z-axis option updates the lift
            // settings on the other pages.
            EnableLiftHeight();
            // The piercing Z distance is editable only under DORROTRA2LSP, and only with a
            // proportional CNC axis or an analog height sensor whose piercing flag is set.
            if (mac.UseDORROTRA2LSP)
            {
                if (ZAxisDict[ZAxisOptions.SelectedIndex] == (int)ZAxisOption.CNCControlled)
                {
                    label28.Enabled = label29.Enabled = ZPiercingDist.Enabled = ZPiercingUse.Enabled = mac.ZAxisType == ZAxisType.Proportional && mac.ZPiercingCNC;
                }
                else if (ZAxisDict[ZAxisOptions.SelectedIndex] == (int)ZAxisOption.HeightSensor)
                {
                    label28.Enabled = label29.Enabled = ZPiercingDist.Enabled = ZPiercingUse.Enabled = mac.ZSensorType == SensorType.Analog && mac.ZPiercingSensor;
                }
                else
                {
                    label28.Enabled = label29.Enabled = ZPiercingDist.Enabled = ZPiercingUse.Enabled = false;
                }
            }
            else
            {
                label28.Enabled = label29.Enabled = ZPiercingDist.Enabled = ZPiercingUse.Enabled = false;
            }
        }
        /// <summary>
        /// Refills ZAxisPeriodical and its mapping from the machine's sensor flags, then selects
        /// the entry for macZPeriodicalSensoring, clamping that number first when the list can't
        /// show it. With an analog sensor that zeroes, positions equal stored numbers: seven
        /// entries under DORROTRA2LSP, four otherwise. In every other case only two entries exist,
        /// and their positions map to 3 and 4 under DORROTRA2LSP, or to 2 and 3 without it.
        /// </summary>
        private void UpdatePeriodicalSensoring()
        {
            // The flag is saved and restored rather than cleared. While it is set, the selection
            // changes below reach ZAxisConstantSensoring_SelectedIndexChanged, whose UpdateLogic
            // call then returns at once instead of rebuilding this list recursively.
            bool _updating = updating;
            updating = true;

            ZAxisPeriodicalDict = new Dictionary<int, int>();
            int _opt = ZAxisDict[ZAxisOptions.SelectedIndex];
            ZAxisPeriodical.Items.Clear();

            if (mac.ZSensorType == SensorType.Analog && mac.ZSensorToZero)
            {
                if (mac.UseDORROTRA2LSP)
                {
                    ZAxisPeriodical.Items.Add(LTF.Once);
                    ZAxisPeriodical.Items.Add(LTF.Partwise);
                    ZAxisPeriodical.Items.Add(LTF.EveryPiercing);
                    ZAxisPeriodical.Items.Add(LTF.Stamping);
                    ZAxisPeriodical.Items.Add(LTF.Dragging);
                    ZAxisPeriodical.Items.Add(LTF.Zone);
                    ZAxisPeriodical.Items.Add(LTF.Auto);
                    ZAxisPeriodicalDict.Add(0, 0);
                    ZAxisPeriodicalDict.Add(1, 1);
                    ZAxisPeriodicalDict.Add(2, 2);
                    ZAxisPeriodicalDict.Add(3, 3);
                    ZAxisPeriodicalDict.Add(4, 4);
                    ZAxisPeriodicalDict.Add(5, 5);
                    ZAxisPeriodicalDict.Add(6, 6);
                    // Positions equal stored numbers here, so the stored value is used as the
                    // index directly and must lie within 0 to 6.
                    ZAxisPeriodical.SelectedIndex = macZPeriodicalSensoring;
                }
                else
                {
                    // In this list position 2 is Dragging, while in the DORROTRA2LSP list position
                    // 2 is EveryPiercing and Dragging is 4. The same stored number therefore names
                    // different entries depending on that flag.
                    ZAxisPeriodical.Items.Add(LTF.Sheetwise);
                    ZAxisPeriodical.Items.Add(LTF.Partwise);
                    ZAxisPeriodical.Items.Add(LTF.Dragging);
                    ZAxisPeriodical.Items.Add(LTF.Stamping);
                    ZAxisPeriodicalDict.Add(0, 0);
                    ZAxisPeriodicalDict.Add(1, 1);
                    ZAxisPeriodicalDict.Add(2, 2);
                    ZAxisPeriodicalDict.Add(3, 3);
                    // Numbers above 3, which only the seven-entry list produces, fall back to
                    // Stamping, the last entry here.
                    if (macZPeriodicalSensoring > 3)
                    {
                        macZPeriodicalSensoring = 3;
                    }
                    ZAxisPeriodical.SelectedIndex = macZPeriodicalSensoring;
                }
            }
            else
            {
                if (mac.UseDORROTRA2LSP)
                {
                    ZAxisPeriodical.Items.Add(LTF.Stamping);
                    ZAxisPeriodical.Items.Add(LTF.Dragging);
                    ZAxisPeriodicalDict.Add(0, 3);
                    ZAxisPeriodicalDict.Add(1, 4);
                    // Only Stamping (3) and Dragging (4) are offered, and any number other than 3
                    // ends on Dragging. Example: a stored 0 is raised to 2, is not 3, so index 1
                    // is chosen and the working copy becomes 4.
                    if (macZPeriodicalSensoring < 3)
                    {
                        macZPeriodicalSensoring = 2;
                    }

                    if (macZPeriodicalSensoring == 3)
                    {
                        ZAxisPeriodical.SelectedIndex = 0;
                    }
                    else
                    {
                        ZAxisPeriodical.SelectedIndex = 1;

                    }
                    // Writing the mapped value back keeps the working copy equal to what the list
                    // shows.
                    macZPeriodicalSensoring = ZAxisPeriodicalDict[ZAxisPeriodical.SelectedIndex];
                }
                else
                {
                    ZAxisPeriodical.Items.Add(LTF.Dragging);
                    ZAxisPeriodical.Items.Add(LTF.Stamping);
                    ZAxisPeriodicalDict.Add(0, 2);
                    ZAxisPeriodicalDict.Add(1, 3);
                    // Only Dragging (2) and Stamping (3) are offered. Numbers below 2 become
                    // Dragging and anything above 2 becomes Stamping; for example, 6 selects index
                    // 1 and becomes 3.
                    if (macZPeriodicalSensoring < 2)
                    {
                        macZPeriodicalSensoring = 2;
                    }

                    if (macZPeriodicalSensoring == 2)
                    {
                        ZAxisPeriodical.SelectedIndex = 0;
                    }
                    else
                    {
                        ZAxisPeriodical.SelectedIndex = 1;

                    }
                    macZPeriodicalSensoring = ZAxisPeriodicalDict[ZAxisPeriodical.SelectedIndex];
                }
            }
            updating = _updating;
        }
        private void WaterHighSpeed_ValueChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        private void DrillLiftZ_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        private void PiercingLiftZ_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        private void MarkingLiftZ_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        /// <summary>
        /// Picks the fixed output folder; the path is kept as the dialog returns it and is
        /// normalised only in SaveMachine.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                OutputDefaultFolder.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void OutputUseFixedFolder_CheckStateChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        private void ReportMakeBackup_CheckStateChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        /// <summary>
        /// Picks the output backup folder with the shared folder dialog; the path is normalised in
        /// SaveMachine.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                OutputBackupFolder.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Picks the report folder, but rejects one equal to the report backup folder. Both paths
        /// are compared after backslashes become slashes, a trailing separator is added and the
        /// text is upper-cased, so C:\Rep and c:/rep count as the same folder.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                string backup = AddSlash(ReportBackupFolder.Text.Replace('\\', '/')).ToUpper();
                string folder = AddSlash(folderBrowserDialog1.SelectedPath.Replace('\\', '/')).ToUpper();
                if (backup == folder)
                {
                    MessageBox.Show(StringResources.MHS19_ERR);
                }
                else
                {
                    ReportFolder.Text = folderBrowserDialog1.SelectedPath;
                }
            }
        }


        /// <summary>
        /// Mirror of button6: picks the report backup folder and rejects one equal to the report
        /// folder, using the same normalised comparison.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                string folder = AddSlash(ReportFolder.Text.Replace('\\', '/')).ToUpper();
                string backup = AddSlash(folderBrowserDialog1.SelectedPath.Replace('\\', '/')).ToUpper();
                if (backup == folder)
                {
                    MessageBox.Show(StringResources.MHS20_ERR);
                }
                else
                {
                    ReportBackupFolder.Text = folderBrowserDialog1.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Runs before the form closes with DialogResult OK, so this is the only path that updates
        /// the machine.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            SaveMachine();
        }

        /// <summary>
        /// Shared by the drilling, marking and piercing by-start radios, so each priority spinner
        /// tracks its own group.
        /// </summary>
        private void DrillByStart_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }



        private void ZAxisOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        /// <summary>
        /// Updates the working copy only while the mapping and the list hold the same number of
        /// entries. Before the first rebuild the list still holds the designer's four items against
        /// an empty mapping, and the lookup would throw.
        /// </summary>
        private void ZAxisConstantSensoring_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ZAxisPeriodicalDict.Count == ZAxisPeriodical.Items.Count)
            {
                macZPeriodicalSensoring = ZAxisPeriodicalDict[ZAxisPeriodical.SelectedIndex];
            }
            UpdateLogic();
        }

        /// <summary>
        /// Wired to OutputMakeBackupI in the designer, so a change of backup mode reruns the enable
        /// rules for the backup folder controls.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        private void ReportCreateAutomatically_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        /// <summary>
        /// Wired to comboBox1, the page selector.
        /// </summary>
        private void comboBox1_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            SelectTab();
        }

        /// <summary>
        /// Shows only the page chosen in comboBox1 by replacing the tab control's contents, so the
        /// tab control never holds more than one page and its SelectedTab is that page. It relies
        /// on pages, which MethodForm_Shown builds.
        /// </summary>
        private void SelectTab()
        {
            tabControl1.TabPages.Clear();
            tabControl1.TabPages.Add(pages[comboBox1.SelectedIndex]);
            // Keeps keyboard focus on the selector after the page swap.
            comboBox1.Focus();
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void PiercingLiftZ_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void label64_Click(object sender, EventArgs e)
        {

        }

        private void label85_Click(object sender, EventArgs e)
        {

        }

        private void label60_Click(object sender, EventArgs e)
        {

        }

        private void tabPage12_Click(object sender, EventArgs e)
        {

        }

        private void PiercingPneumatic_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void PiercingLiftHeight_Load(object sender, EventArgs e)
        {

        }

        private void SameAsNC_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        /// <summary>
        /// Appends the shown page's Tag to the machines help page path. The report page has no Tag,
        /// and concatenating a null string adds nothing, so that page opens the base help page.
        /// </summary>
        public string HelpID
        {
            get
            {
                string tag = tabControl1.SelectedTab.Tag as string;
                return @"sidebar/machines.html" + tag;
            }
        }

        private void ReportCreateAutomaticallyCost_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        private void SameAsNCCost_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        private void ReportMakeBackupCost_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLogic();
        }

        /// <summary>
        /// Cost-report counterpart of button6: rejects a cost report folder equal to the cost
        /// backup folder, using the same normalised comparison.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                string backup = AddSlash(ReportBackupFolderCost.Text.Replace('\\', '/')).ToUpper();
                string folder = AddSlash(folderBrowserDialog1.SelectedPath.Replace('\\', '/')).ToUpper();
                if (backup == folder)
                {
                    MessageBox.Show(StringResources.MHS19_ERR);
                }
                else
                {
                    ReportFolderCost.Text = folderBrowserDialog1.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Cost-report counterpart of button5: rejects a cost backup folder equal to the cost
        /// report folder.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                string folder = AddSlash(ReportFolderCost.Text.Replace('\\', '/')).ToUpper();
                string backup = AddSlash(folderBrowserDialog1.SelectedPath.Replace('\\', '/')).ToUpper();
                if (backup == folder)
                {
                    MessageBox.Show(StringResources.MHS20_ERR);
                }
                else
                {
                    ReportBackupFolderCost.Text = folderBrowserDialog1.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Only the file name of the chosen template is kept, not its directory.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            PostTemplate.Text = System.IO.Path.GetFileName(DALVEREX.DORROTRA.Report3.RunReport3.SelectTemplate(StringResources.PALETTE_TEMPLATE));
        }

        private void button10_Click(object sender, EventArgs e)
        {
            CostTemplate.Text = System.IO.Path.GetFileName(DALVEREX.DORROTRA.Report3.RunReport3.SelectTemplate(StringResources.COST_TEMPLATE));
        }

        /// <summary>
        /// Stores the chosen page index on every close, Cancel included; MethodForm_Shown restores
        /// it only when it is within the current machine's page count.
        /// </summary>
        private void MethodForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            using (UserConfig cfg = new UserConfig(StringResources.MACHINE_SETUP_DIALOG, false, false))
            {
                cfg[StringResources.MACHINE_SETUP_SELECTED] = comboBox1.SelectedIndex;
            }
        }

        /// <summary>
        /// Enables the drilling flat-zone radius only for the second sensoring mode, matching the
        /// rule applied in LoadMachine.
        /// </summary>
        private void DrillSensoringMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            label34.Enabled = DrillFlatZoneRadius.Enabled = DrillSensoringMode.SelectedIndex == 1;
        }
    }
}
