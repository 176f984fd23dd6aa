/*
 * Fills the machine settings dialog from a Machine2 object. The constructor only stores the
 * machine; LoadMac later copies each setting into the matching control. Some settings are shown on
 * two or three tabs, so LoadMac writes the same value into each copy. The script, template and
 * head lists are rebuilt from folders under CoreAPI.PathShared, and if a stored name is no longer
 * on disk the list falls back to its first entry. LoadMac also writes a few defaults back into the
 * machine, so opening the dialog can change the model even if the user then cancels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using PSN;
using Path = System.IO.Path;

namespace Cam2d2
{
    using ad = AutoRes.CamStrings1;
    public partial class MachineForm2 : Form, DALVEREX.DORROTRA.IHelpIDOverride
    {
        List<TabPage> allpages = new List<TabPage>();

        /// <summary>
        /// Builds the controls, translates their texts, then keeps the machine for LoadMac.
        /// Translation must follow InitializeComponent because it works on controls that only exist
        /// after that call. No values are copied here; LoadMac has to be called separately before
        /// the form shows real settings.
        /// </summary>
        public MachineForm2(Machine2 mac)
        {
            InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);

            this.mac = mac;
        }


        /// <summary>
        /// Copies the machine model into the controls in one pass and ends with UpdateLogic, so the
        /// enabled and visible states are worked out after every value is in place. A NumericUpDown
        /// throws ArgumentOutOfRangeException when given a Value outside its Minimum and Maximum. A
        /// ComboBox SelectedIndex must lie between -1 and Items.Count - 1. So a stored value
        /// outside a control's designer range stops the load at that line.
        /// </summary>
        private void LoadMac()
        {
            SizeInX.Value = mac.SizeX;
            SizeInY.Value = mac.SizeY;
            comboBox1.SelectedIndex = (int)mac.ToolDirection;
            BarLength.Value = mac.BarLength;
            // The two radio buttons are set as complements rather than relying on grouping, so
            // exactly one is checked whatever the event order.
            CoordinateToFirst.Checked = mac.CoordinateToFirstToolNew;
            CoordinateToUsed.Checked = !CoordinateToFirst.Checked;

            ToolOutsideDiameter.Value = mac.ToolOutsideDiameter;

            // NumericUpDown.Value is decimal, so the count is cast explicitly.
            NumberOfTools.Value = (decimal)mac.ToolQuantity;
            ToolDistance.Value = mac.ToolDistance;
            ManualMovableToolDistance.Checked = !mac.ToolDistanceByController;
            CNCMovableToolDistance.Checked = mac.ToolDistanceByController;
            MovingSpeed.Value = mac.ToolMovingSpeed;
            MaxToolDistance.Value = mac.ToolMaxDistance;
            MinToolDistance.Value = mac.ToolMinDistance;
            ClosestToolSpacing.Checked = mac.ToolClosestDistance;
            ParkNonUsedTools.Checked = mac.ToolPark;
            // Called after ToolPark is in place and before AutomaticToolSelection, so it sees the
            // parking option already loaded.
            SetParkingToolsLogic();
            AutomaticToolSelection.Checked = mac.ToolActiveByController;

            // Z piercing choices can be used only when the second postprocessor mode is active;
            // their Checked values are loaded further down either way.
            ZPiercingCNC.Enabled = mac.UseDORROTRA2LSP;
            ZPiercingSensor.Enabled = mac.UseDORROTRA2LSP;

            // Creating the folder first keeps EnumerateDirectories from throwing on a fresh
            // install with no head definitions.
            if (!Directory.Exists(CoreAPI.PathShared + ad.staticheadfolder))
            {
                Directory.CreateDirectory(CoreAPI.PathShared + ad.staticheadfolder);
            }

            // The static head name is captured before either head list is filled. Setting
            // SelectedIndex raises SelectedIndexChanged, so code run in between can rewrite the
            // field.
            string selheadname;
            selheadname = mac._staticheadDefinitionName;

            // A subfolder is offered only if it contains the file named by ad.staticheadfile, and
            // the folder name becomes the list entry. Items are appended without Items.Clear, so
            // this expects an empty list and one call per form.
            foreach (string d in Directory.EnumerateDirectories(CoreAPI.PathShared + ad.staticheadfolder))
            {
                string mpath = Path.GetFileName(d);
                if (File.Exists(d + ad.staticheadfile))
                {
                    Head2Type.Items.Add(mpath);
                }
            }
            // Matched against _headDefinitionName, not the static name. An unknown name selects
            // the first folder. With no folders found, idx stays -1 and the box is left with no
            // selection, which SelectedIndex accepts.
            int idx = Head2Type.Items.IndexOf(mac._headDefinitionName);
            if (idx < 0 && Head2Type.Items.Count > 0)
            {
                idx = 0;
            }
            Head2Type.SelectedIndex = idx;

            // The fixed "none" entry always sits at index 0, so this list is never empty and an
            // unknown static head falls back to none.
            Head2TypeStatic.Items.Add(ad.NoneStr);
            // Errors while creating or scanning this folder are swallowed, leaving the list with
            // only the none entry plus whatever was added before the failure.
            try
            {
                if (!Directory.Exists(CoreAPI.PathShared + ad.muheadfolder))
                {
                    Directory.CreateDirectory(CoreAPI.PathShared + ad.muheadfolder);
                }

                foreach (string d in Directory.EnumerateDirectories(CoreAPI.PathShared + ad.muheadfolder))
                {
                    string mpath = Path.GetFileName(d);
                    if (File.Exists(d + ad.staticheadfile))
                    {
                        Head2TypeStatic.Items.Add(mpath);
                    }
                }
            }
            catch { }
            
            // Restores the name captured above before the lookup, so the selection follows the
            // name the machine had when LoadMac started. Example: stored "A", changed to "B" while
            // the lists fill, written back to "A" here, and "A" is then selected if its folder
            // exists.
            mac._staticheadDefinitionName = selheadname;
            idx = Head2TypeStatic.Items.IndexOf(mac._staticheadDefinitionName);
            if (idx < 0 && Head2TypeStatic.Items.Count > 0)
            {
                idx = 0;
            }
            Head2TypeStatic.SelectedIndex = idx;

            // HeadPos is used directly as the index of the rotation list.
            Head2Rotation.SelectedIndex = mac.HeadPos;
            Head2ParkingPos.Value = mac.HeadPrimaryParkingAngle;

            // The standoff, parking angle, default tool, TAC, RTCP and arc options each appear on
            // two tabs, and both copies receive the same value here.
            StandoffStartAngle.Value = mac.StandoffStartAngle;
            StandoffStartAngle_1.Value = mac.StandoffStartAngle;
            StandoffDistance.Value = mac.StandoffDistance;
            StandoffDistance_1.Value = mac.StandoffDistance;

            Head2DefaultTool.Value = (decimal)mac.HeadDefaultTool;
            Head2TacOn.Checked = mac.DefaultTAC;
            Head2TacOff.Checked = !mac.DefaultTAC;
            Head2VectorizeArcs.Checked = mac.FlattenBevelArcs;
            Head2AngleInterpolation.Checked = mac.ControllerAngleInterpolation;

            Head2AngleDefinition.SelectedIndex = mac.HeadKinematic;
            Head2ReversePrimaryAxis.Checked = mac.HeadPrimaryReversed;
            Head2ReverseSecondaryAxis.Checked = mac.HeadSecondaryReversed;

            Has5X.Checked = mac.Has5XKinematics;
            // The 5-axis panel and the head edit button follow Has5X as loaded. Later toggles are
            // handled outside LoadMac.
            panel24.Enabled = Has5X.Checked;
            Head2EditBtn.Visible = Has5X.Checked;
            
            DangerZoneUse.Checked = mac.DangerZoneUse;
            DangerJetLength.Value = mac.DangerJetLength;
            // The chained assignment enables the jet length field and its label together, only
            // when the danger zone is used.
            DangerJetLength.Enabled = label131.Enabled = DangerZoneUse.Checked;

            HeadType.SelectedIndex = mac.HeadType;
            HeadDir.SelectedIndex = mac.HeadDir;
            HeadPrimaryLimit.Checked = mac.HeadPrimaryAxisLimitations;
            HeadSecondaryPrefer.SelectedIndex = mac.HeadSecondaryPrefer;
            HeadParkingPosition.Value = mac.HeadPrimaryParkingAngle;
            HeadPrimaryMax.Value = mac.HeadPrimaryMax;
            HeadPrimaryMin.Value = mac.HeadPrimaryMin;
            HeadPrimaryReversed.Checked = mac.HeadPrimaryReversed;
            HeadSecondaryTilt.Value = mac.HeadMaxTilt;
            HeadMinTilt.Value = mac.HeadMinTilt;
            HeadMinTiltSixAxis.Value = mac.HeadMinTiltSixAxis;
            MaxForbiddenTilt.Value = mac.MaxForbiddenTilt;

            this.HeadKinematic.SelectedIndex = mac.HeadKinematic;

            TACOn.Checked = mac.DefaultTAC;
            TACOff.Checked = !mac.DefaultTAC;
            HeadSecondaryReversed.Checked = mac.HeadSecondaryReversed;
            HeadDefaultTool.Value = (decimal)mac.HeadDefaultTool;

            UseRTCP.Checked = mac.RTCPUse;
            RTCPEX.Value = mac.RTCPExpectX;
            RTCPEY.Value = mac.RTCPExpectY;
            RTCPMX.Value = mac.RTCPMeasureX;
            RTCPMY.Value = mac.RTCPMeasureY;
            // RTCPIH is read at indexes 0 to 7, so the array must hold at least eight values or
            // this throws IndexOutOfRangeException.
            RTCPIH1.Value = mac.RTCPIH[0];
            RTCPIH2.Value = mac.RTCPIH[1];
            RTCPIH3.Value = mac.RTCPIH[2];
            RTCPIH4.Value = mac.RTCPIH[3];
            RTCPIH5.Value = mac.RTCPIH[4];
            RTCPIH6.Value = mac.RTCPIH[5];
            RTCPIH7.Value = mac.RTCPIH[6];
            RTCPIH8.Value = mac.RTCPIH[7];

            Head2UseRTCP.Checked = mac.RTCPUse;
            Head2RTCPEX.Value = mac.RTCPExpectX;
            Head2RTCPEY.Value = mac.RTCPExpectY;
            Head2RTCPMX.Value = mac.RTCPMeasureX;
            Head2RTCPMY.Value = mac.RTCPMeasureY;
            Head2RTCPIH1.Value = mac.RTCPIH[0];
            Head2RTCPIH2.Value = mac.RTCPIH[1];
            Head2RTCPIH3.Value = mac.RTCPIH[2];
            Head2RTCPIH4.Value = mac.RTCPIH[3];
            Head2RTCPIH5.Value = mac.RTCPIH[4];
            Head2RTCPIH6.Value = mac.RTCPIH[5];
            Head2RTCPIH7.Value = mac.RTCPIH[6];
            Head2RTCPIH8.Value = mac.RTCPIH[7];


            // Head type 2 shows panel7. Head type 4 moves panel8 onto panel7's position and shows
            // it in its place, so both panels share one spot on the tab. Any other type leaves
            // their visibility as designed.
            if (HeadType.SelectedIndex == 2)
            {
                panel8.Visible = false;
                panel7.Visible = true;
            }
            else if (HeadType.SelectedIndex == 4)
            {
                panel8.Location = panel7.Location;
                panel8.Visible = true;
                panel7.Visible = false;
            }

            // Both RTCP panels follow UseRTCP, whichever of them is visible.
            panel7.Enabled = UseRTCP.Checked;
            panel8.Enabled = UseRTCP.Checked;

            ArcVectors.Checked = mac.FlattenBevelArcs;
            ClampTAC.Checked = mac.ClampTAC;
            TiltForwardMin.Checked = mac.TiltForwardMin;
            
            AngleInterpolation.Checked = mac.ControllerAngleInterpolation;


            FixedZAxis.Checked = mac.ZFixed;
            MovableZAxis.Checked = mac.ZMovable;
            ZAxisZero.SelectedIndex = mac.Zbase;
            MaxZAxisMovement.Value = mac.ZMaxMovement;
            NumberOfZAxis.Value = (decimal)mac.ZMovableQuantity;
            ZAxisSpeed.Value = mac.ZSpeed;
            ZAxisAcceleration.Value = mac.ZAcceleration;
            ZAxisPneumaticStroke.Checked = mac.ZPneumaticStroke;
            ZSensorToZero.Checked = mac.ZSensorToZero;
            ZPiercingCNC.Checked = mac.ZPiercingCNC;
            ZPiercingSensor.Checked = mac.ZPiercingSensor;
            ZMinMovement.Value = mac.ZMinMovement;
            ZAxisSensor.Checked = mac.ZSensor;
            // ZSensorType 0, 1 and 2 each check one sensor button. Any other value leaves all
            // three unchecked, and ZAxisType below works the same way.
            ByHeightSensor1.Checked = mac.ZSensorType == 0;
            ByHeightSensor2.Checked = mac.ZSensorType == 1;
            ByHeightSensor3.Checked = mac.ZSensorType == 2;

            MeasureOffsetbyController.Checked = mac.MeasureOffsetbyController;
            MeasureOffsetbyCNC.Checked = !mac.MeasureOffsetbyController;
            MovableZ1.Checked = mac.ZAxisType == 0;
            MovableZ2.Checked = mac.ZAxisType == 1;
            MovableZ3.Checked = mac.ZAxisType == 2;
            ZAxisMeasure.Checked = mac.ZMeasure;
            ZMeasureMaxPoints.Value = (decimal)mac.ZMeasureMaxPoints;
            ZMeasureXOffset.Value = mac.ZMeasureXOffset;
            ZMeasureYOffset.Value = mac.ZMeasureYOffset;
            ZMeasureStartDistance.Value = mac.ZMeasureStartDistance;

            AxisDirection.SelectedIndex = mac.AxisDirection;
            SwapG2G3.Checked = mac.AxisSwapG2G3;

            GridHor.Checked = mac.GridHor;
            GridVer.Checked = !GridHor.Checked;
            GridDist.Value = mac.GridDist;

            UseClamps.Checked = mac.UseClamps;
            ClampLeft.Value = mac.ClampLeft;
            ClampRight.Value = mac.ClampRight;
            ClampBottom.Value = mac.ClampBottom;
            ClampTop.Value = mac.ClampTop;
            bool b;
            // The clamp fields and their labels are enabled together only when clamps are used.
            ClampLeft.Enabled = ClampRight.Enabled = ClampBottom.Enabled = ClampTop.Enabled = b = UseClamps.Checked;
            label100.Enabled = label101.Enabled = label102.Enabled = label103.Enabled = b = UseClamps.Checked;


            SimUse.Checked = mac.SimUse;
            SimHeight.Value = mac.SimHeight;
            SimWidth.Value = mac.SimWidth;
            SimLeft.Value = mac.SimLeft;
            SimRight.Value = mac.SimRight;
            SimBottom.Value = mac.SimBottom;
            SimTop.Value = mac.SimTop;

            MarkingCuttingTool.Checked = mac.MarkingSpecial;
            SpecialOffsetController.Checked = mac.SpecialOffsetByController;
            SpecialOffsetCNC.Checked = !mac.SpecialOffsetByController;
            SpecialXOffset.Value = mac.SpecialXOffset;
            SpecialYOffset.Value = mac.SpecialYOffset;
            SpecialZOffset.Value = mac.SpecialZOffset;
            SpecialToolPos.Value = mac.SpecialOnTool;
            MarkingSpecial.Checked = mac.Inkjet;
            MarkingOffsetController.Checked = mac.InkjetOffsetByController;
            MarkingOffsetCNC.Checked = !mac.InkjetOffsetByController;
            MarkXOffset.Value = mac.InkjetXOffset;
            MarkYOffset.Value = mac.InkjetYOffset;
            MarkZOffset.Value = mac.InkjetZOffset;
            MarkToolPos.Value = mac.InkjetOnTool;
            MarkingFontLabel.Text = mac.LabelFont;
            // Called after the font name is placed in MarkingFontLabel, so it can work from that
            // text.
            SetMarkingFont();
            MarkingLabelHeight.Value = mac.LabelHeight;

            InkjetSpeed.Value = mac.InkjetSpeed;
            MarkingLabelDir.SelectedIndex = mac.LabelDirection;

            HasDrillingTools.Checked = mac.HasDrillingTools;
            DrillOffsetController.Checked = mac.DrillingOffsetByController;
            DrillOffsetCNC.Checked = !mac.DrillingOffsetByController;
            DrillAdjustableOffsets.Checked = mac.DrillAjustableOffsets;
            DrillXOffset.Value = mac.DrillingXOffset;
            DrillYOffset.Value = mac.DrillingYOffset;
            DrillZOffset.Value = mac.DrillingZOffset;
            DrillOnFirst.Checked = mac.DrillingOnFirst;
            DrillOnAll.Checked = !mac.DrillingOnFirst;
            DrillToolPos.Value = mac.DrillingOnTool;
            DrillingExtraDelay.Value = mac.DrillingExtraDelay;

            RapidSpeed.Value = mac.SpeedRapid;
            Acceleration.Value = mac.SpeedAcceleration;
            Centripital.Value = mac.CentripetalAcceleration;
            EnableCentripital.Checked = mac.EnableCentripetal;
            ClampLinearFeed.Checked = mac.ClampLinearFeed;
            // The centripetal field is enabled from the stored flag, matching EnableCentripital
            // just above.
            Centripital.Enabled = mac.EnableCentripetal;

            MaxCuttingSpeed.Value = mac.SpeedMaxCutting;
            MinCuttingSpeed.Value = mac.SpeedMinCutting;
            MaxSpeedPrimary.Value = mac.HeadPrimaryMaxSpeed;
            MaxSpeedSecondary.Value = mac.HeadSecondaryMaxSpeed;
            AxisAcceleration.Value = mac.AxisAcceleration;

            // A zero SpeedMode is treated as unset and replaced by FixedSpeed in the machine
            // itself. Example: SpeedMode 0 becomes FixedSpeed, so FixedSpeed is checked and the
            // other two are not.
            if (mac.SpeedMode == 0) mac.SpeedMode = SpeedMode.FixedSpeed;
            FixedSpeed.Checked = mac.SpeedMode == SpeedMode.FixedSpeed;
            SpeedInterpolationCNC.Checked = mac.SpeedMode == SpeedMode.ByCNC;
            SpeedInterpolationMachine.Checked = mac.SpeedMode == SpeedMode.ByMachine;
            DecimalsSpeedTimes.Value = mac.SixAxisSpeedDecimals;

            // The two postprocessor mode buttons are complements. SetTabs then receives the
            // second-mode state, after all earlier values are loaded.
            UseDorrotra1.Checked = !mac.UseDORROTRA2LSP;
            UseDorrotra2.Checked = mac.UseDORROTRA2LSP;
            SetTabs(UseDorrotra2.Checked);

            Postprocessor.Items.Clear();
            // The file pattern depends on the postprocessor mode, so only postprocessors for the
            // active mode are listed, by file name without extension. Unlike the other folders
            // below, this one is not created before GetFiles.
            string spp = ad.lsps;
            if (mac.UseDORROTRA2LSP)
                spp = ad.lspsi2;
            foreach (string d in Directory.GetFiles(CoreAPI.PathShared + ad.ppfolder, spp))
            {
                Postprocessor.Items.Add(Path.GetFileNameWithoutExtension(d));
            }
            // A stored name not found gives -1, then falls back to the first file. With no files
            // the box stays unselected.
            Postprocessor.SelectedIndex = Postprocessor.Items.IndexOf(mac.PPName);
            if (Postprocessor.SelectedIndex < 0 && Postprocessor.Items.Count > 0)
            {
                Postprocessor.SelectedIndex = 0;
            }

            LeadAlgorithm.Items.Clear();
            string fpath = CoreAPI.PathShared + ad.leadalgfolder;
            if (!Directory.Exists(fpath))
            {
                Directory.CreateDirectory(fpath);
            }
            // Each script list starts with a fixed first entry ahead of the files on disk. An
            // unknown stored name therefore selects that entry, not a script.
            LeadAlgorithm.Items.Add(ad.thsnone);
            foreach (string d in Directory.GetFiles(fpath, ad.thsfilt))
            {
                LeadAlgorithm.Items.Add(Path.GetFileNameWithoutExtension(d));
            }
            LeadAlgorithm.SelectedIndex = LeadAlgorithm.Items.IndexOf(mac.LeadAlgorithmName);
            if (LeadAlgorithm.SelectedIndex < 0 && LeadAlgorithm.Items.Count > 0)
            {
                LeadAlgorithm.SelectedIndex = 0;
            }

            SheetValueScript.Items.Clear();
            fpath = CoreAPI.PathShared + ad.thssheetvaluedir;
            if (!Directory.Exists(fpath))
            {
                Directory.CreateDirectory(fpath);
            }
            SheetValueScript.Items.Add(ad.thsnone);
            // Two fixed entries come before the scripts here, so script files start at index 2.
            SheetValueScript.Items.Add(ad.thssheetrequired);
            foreach (string d in Directory.GetFiles(fpath, ad.thsfilt))
            {
                SheetValueScript.Items.Add(Path.GetFileNameWithoutExtension(d));
            }
            SheetValueScript.SelectedIndex = SheetValueScript.Items.IndexOf(mac.SheetValueName);

            if (SheetValueScript.SelectedIndex < 0 && SheetValueScript.Items.Count > 0)
            {
                SheetValueScript.SelectedIndex = 0;
            }

            MachineLayoutTemplate.Items.Clear();
            fpath = CoreAPI.PathShared + ad.somedirmachine;
            if (!Directory.Exists(fpath))
            {
                Directory.CreateDirectory(fpath);
            }
            // The layout templates use their own file pattern, ad.layoutfilt, instead of
            // ad.thsfilt.
            MachineLayoutTemplate.Items.Add(ad.defval);
            foreach (string d in Directory.GetFiles(fpath, ad.layoutfilt))
            {
                MachineLayoutTemplate.Items.Add(Path.GetFileNameWithoutExtension(d));
            }
            MachineLayoutTemplate.SelectedIndex = MachineLayoutTemplate.Items.IndexOf(mac.MachineTemplate);

            if (MachineLayoutTemplate.SelectedIndex < 0 && MachineLayoutTemplate.Items.Count > 0)
            {
                MachineLayoutTemplate.SelectedIndex = 0;
            }

            OrganizerStart.Items.Clear();
            fpath = CoreAPI.PathShared + ad.somedirjavamac;
            if (!Directory.Exists(fpath))
            {
                Directory.CreateDirectory(fpath);
            }
            OrganizerStart.Items.Add(ad.defval);
            foreach (string d in Directory.GetFiles(fpath, ad.thsfilt))
            {
                OrganizerStart.Items.Add(Path.GetFileNameWithoutExtension(d));
            }
            // A count of 1 or less means only the default entry is present, so no scripts were
            // found. The bundled scripts from CoreAPI.PathRes are copied in and the folder is
            // scanned again. A failed copy is swallowed and the list keeps only the default.
            if (OrganizerStart.Items.Count <= 1)
            {
                try
                {
                    CoreAPI.CopyFiles(CoreAPI.PathRes + ad.javamac, fpath);
                    foreach (string d in Directory.GetFiles(fpath, ad.thsfilt))
                    {
                        OrganizerStart.Items.Add(Path.GetFileNameWithoutExtension(d));
                    }
                }
                catch { }
            }
            OrganizerStart.SelectedIndex = OrganizerStart.Items.IndexOf(mac.OrganizerStartScript);

            if (OrganizerStart.SelectedIndex < 0 && OrganizerStart.Items.Count > 0)
            {
                OrganizerStart.SelectedIndex = 0;
            }

            OrganizerRegister.Items.Clear();
            fpath = CoreAPI.PathShared + ad.somedirorgenamac;
            if (!Directory.Exists(fpath))
            {
                Directory.CreateDirectory(fpath);
            }
            OrganizerRegister.Items.Add(ad.defval);
            foreach (string d in Directory.GetFiles(fpath, ad.thsfilt))
            {
                OrganizerRegister.Items.Add(Path.GetFileNameWithoutExtension(d));
            }
            // Same seeding as for the start scripts, using the bundled register scripts.
            if (OrganizerRegister.Items.Count <= 1)
            {
                try
                {
                    CoreAPI.CopyFiles(CoreAPI.PathRes + ad.orgenamac, fpath);
                    foreach (string d in Directory.GetFiles(fpath, ad.thsfilt))
                    {
                        OrganizerRegister.Items.Add(Path.GetFileNameWithoutExtension(d));
                    }
                }
                catch { }
            }
            OrganizerRegister.SelectedIndex = OrganizerRegister.Items.IndexOf(mac.OrganizerRegisterScript);

            if (OrganizerRegister.SelectedIndex < 0 && OrganizerRegister.Items.Count > 0)
            {
                OrganizerRegister.SelectedIndex = 0;
            }

            // A negative output-name mode is replaced by 1 in the machine. Modes 0, 1 and 2 pick
            // the sheet, drawing or number naming button, so -1 ends up checking SuggestDrawing.
            if (mac.PPOutputFilename < 0) mac.PPOutputFilename = 1;
            SuggestSheet.Checked = (mac.PPOutputFilename == 0);
            SuggestDrawing.Checked = (mac.PPOutputFilename == 1);
            SuggestNumber.Checked = (mac.PPOutputFilename == 2);
            FilePrefix.Text = mac.PPFilePrefix;
            MaxNameLength.Value = mac.PPFileLength;
            FileExtension.Text = mac.PPFileExtension;

            ShortestLine.Value = mac.MinLineLength;
            ShortestChorda.Value = mac.MinChordLength;
            LargestRadius.Value = mac.MaxRadius;
            SmallestRadius.Value = mac.MinRadius;
            VectorizingAccuracy.Value = mac.VectorizingAcc;

            IncrementalCircleCenter.Checked = mac.IncrementalCircleCenter;
            AbsoluteCircleCenter.Checked = !mac.IncrementalCircleCenter;

            UseDORROTRAToolComp.SelectedIndex = mac.InternalToolCompensationI;
            CuttingSpeedCenter.Checked = mac.CuttingSpeedToolCenter;
            CuttingSpeedPeriphery.Checked = !mac.CuttingSpeedToolCenter;
            AddExtraMovement.Checked = mac.AddExtraMovement;
            FlattenArcs.Checked = mac.FlattenAllArcs;
            DivideLongObjects.Checked = mac.DivideLongObjects;
            LongestLine.Value = mac.LongestLine;
            LargestSegmentAngle.Value = mac.LargestSegmentAngle;
            TO_VecAngAcc.Value = mac.ToolpathOptimizerVecAngAcc;

            // The shortest chord applies only in the first postprocessor mode and the vector angle
            // accuracy only in the second, so exactly one of the two is editable.
            ShortestChorda.Enabled = !mac.UseDORROTRA2LSP;
            TO_VecAngAcc.Enabled = mac.UseDORROTRA2LSP;
            
            //PP
            DecimalesMovement.Value = mac.DecimalsMovement;
            DecimalesSpeed.Value = mac.DecimalsSpeed;
            DecimalesDelays.Value = mac.DecimalsDelay;
            DecimalesAngles.Value = mac.DecimalsAngles;
            SupressZeros.Checked = mac.SupressTrailingZeroes;
            SupressDots.Checked = mac.SupressTrailingDots;
            UseLineNumbers.Checked = mac.UseLineNumbers;
            StartNumber.Value = mac.LineNumberStart;
            Increment.Value = mac.LineNumberIncrement;
            OutputUnit.SelectedIndex = mac.OutputUnit;
            Encoding.SelectedIndex = mac.Encoding;

            //PP DORROTRA2
            GeometryOptimization.Value = mac.MaxToolDiameter;

            AWJSpeedFactor.Value = mac.AWJSpeedFactor;

            // Each machine type checks its own button. A type outside these five leaves all of
            // them unchecked.
            AWJ.Checked = mac.Type == MachineType.AWJ;
            Water.Checked = mac.Type == MachineType.WATER;
            Plasma.Checked = mac.Type == MachineType.PLASMA;
            Oxyfuel.Checked = mac.Type == MachineType.GAS;
            Laser.Checked = mac.Type == MachineType.LASER;

            WaterPumpPressure.Value = mac.WaterMaxPumpPressure;
            WaterPumpOnOffCNC.Checked = mac.WaterPumpOnOffCNC;
            WaterDelayAfterPiercing.Value = mac.WaterDelayAfterPiercing;
            WaterDelayAfterCutting.Value = mac.WaterDelayAfterCutting;
            WaterReportExtra.Value = mac.WaterDelayExtra;

            AWJPumpSize.Value = mac.AWJPumpSize;
            AWJMaxPumpPressure.Value = mac.AWJMaxPumpPressure;
            AWJMinPumpPressure.Value = mac.AWJMinPumpPressure;
            AWJPressureLoss.Value = mac.AWJPressureLoss;
            AWJMinAbrasive.Value = mac.AWJMinAbrasive;
            AWJMaxAbrasive.Value = mac.AWJMaxAbrasive;

            PumpOnOffCNC.Checked = mac.AWJPumpOnOfCNC;
            // Pump pressure, abrasive flow and bleed-out modes are stored as indexes, each
            // checking one button in its group. Values outside the listed indexes leave the group
            // unchecked.
            PumpPressureCNC0.Checked = mac.AWJPumpPressureCNCi == 0;
            PumpPressureCNC1.Checked = mac.AWJPumpPressureCNCi == 1;
            PumpPressureCNC2.Checked = mac.AWJPumpPressureCNCi == 2;
            AbrasiveFlowManually.Checked = mac.AWJAbrasiveFlowCNCI == 0;
            AbrasiveFlowHighAndLow.Checked = mac.AWJAbrasiveFlowCNCI == 1;
            AbrasiveFlowVariable.Checked = mac.AWJAbrasiveFlowCNCI == 2;
            BleedOut0.Checked = mac.AWJBleedOutI == 0;
            BleedOut1.Checked = mac.AWJBleedOutI == 1;
            WaterAbrasiveSeparateCodes.Checked = mac.AWJWaterAbrasiveSeparate;

            // Each orifice size is shown with three decimals and again in thousandths of an inch,
            // size / 25.4 * 1000. Example: 0.3 gives about 11.8, shown with no decimals. Sizes
            // under 0.1 keep one decimal, so 0.08 gives about 3.1.
            AWJOrifices.Items.Clear();
            foreach (double d in Machine2.Orifices)
            {
                string l1 = Format.RealToString(d, 3, true);
                string l2 = Format.RealToString(d / 25.4 * 1000, d < 0.1 ? 1 : 0, false);
                AWJOrifices.Items.Add(l1 + ad.unitopen + l2 + ad.unitclose);
            }
            // List positions match Machine2.Orifices because the items were added in that order
            // after Clear. Each stored orifice checks the first size that Calc.Equals reports
            // equal, and a stored value matching no size is not shown.
            foreach (double d in mac.AWJAvailableOrifices)
            {
                for (int i = 0; i < Machine2.Orifices.Length; i++)
                {
                    if (Calc.Equals(d, Machine2.Orifices[i]))
                    {
                        AWJOrifices.SetItemChecked(i, true);
                        break;
                    }
                }
            }

            // Same layout as the orifices, but the inch figure always has no decimals.
            AWJMixingTubes.Items.Clear();
            foreach (double d in Machine2.Tubes)
            {
                string l1 = Format.RealToString(d, 3, true);
                string l2 = Format.RealToString(d / 25.4 * 1000, 0, false);
                AWJMixingTubes.Items.Add(l1 + ad.unitopen + l2 + ad.unitclose);
            }
            foreach (double d in mac.AWJAvailableMixingTubes)
            {
                for (int i = 0; i < Machine2.Tubes.Length; i++)
                {
                    if (Calc.Equals(d, Machine2.Tubes[i]))
                    {
                        AWJMixingTubes.SetItemChecked(i, true);
                        break;
                    }
                }
            }

            // The quality list is built from mac.Qualities, so it runs once that collection is
            // final for this load.
            UpdateQualities();

            VacuumAssist.Checked = mac.VacuumAssist;
            VacuumDelay.Value = mac.VacuumOnDelay;
            AbrasivePreLoad.Value = mac.AbrasivePreLoad;

            AWJDelayOpenValve.Value = mac.AWJDelayOpenValve;
            AWJDelayAbrasiveWaterOn.Value = mac.AWJDelayAbrasiveWaterOn;
            AWJDelayAbrasiveWaterOff.Value = mac.AWJDelayAbrasiveWaterOff;
            AWJDelayAfterCutting.Value = mac.AWJDelayAfterCutting;
            FlyingAbrasive.Checked = mac.AWJFlyingAbrasive;
            AWJSensoringTime.Value = mac.AWJSensoringTime;
            AWJExtraDelay.Value = mac.AWJDelayExtra;
            AWJPressureUp.Value = mac.AWJDelayPressureUp;
            AWJPressureDown.Value = mac.AWJDelayPressureDown;

            // The after-cutting, abrasive on/off, vacuum, sensing, extra and pressure delays also
            // appear on the second postprocessor tab. Each pair of controls receives the same
            // stored value.
            AWJDelayAfterCutting_1.Value = mac.AWJDelayAfterCutting;
            AWJMarkingAbrasiveOn.Value = mac.AWJMarkingAbrasiveOn;
            AWJMarkingAbrasiveOff.Value = mac.AWJMarkingAbrasiveOff;
            AWJMarkingStartDelay.Value = mac.AWJMarkingStartDelay;

            //PP2
            VacuumAssist_1.Checked = mac.VacuumAssist;
            VacuumDelay_1.Value = mac.VacuumOnDelay;

            AWJDelayWaterAbrasiveOn.Value = mac.AWJDelayWaterAbrasiveOn;
            AWJDelayWaterAbrasiveOff.Value = mac.AWJDelayWaterAbrasiveOff;
            AWJDelayAbrasiveWaterOn_1.Value = mac.AWJDelayAbrasiveWaterOn;
            AWJDelayAbrasiveWaterOff_1.Value = mac.AWJDelayAbrasiveWaterOff;
            AWJDelayAfterPiercing.Value = mac.AWJDelayAfterPiercing;

            AWJSensoringTime_1.Value = mac.AWJSensoringTime;
            AWJExtraDelay_1.Value = mac.AWJDelayExtra;
            AWJPressureUp_1.Value = mac.AWJDelayPressureUp;
            AWJPressureDown_1.Value = mac.AWJDelayPressureDown;
            
            ActivatePassword.Checked = mac.ActivatePassword;
            Password.Text = mac.Password;

            // TubeRotateMode 0, 1 and 2 select automatic, V-block or table rotation.
            TubeRotAuto.Checked = mac.TubeRotateMode == 0;
            TubeRotVBlock.Checked = mac.TubeRotateMode == 1;
            TubeRotTable.Checked = mac.TubeRotateMode == 2;
            TubeReverseRotation.Checked = mac.TubeReverseRotation;
            TubeLinearAxis.Checked = mac.TubeAsLinear;
            TubeLap.Value = mac.TubeLap;
            TubeVHeight.Value = mac.TubeVHeight;
            TubeDirection.SelectedIndex = mac.TubeDirection;
            // The handler is called directly because setting Checked to the value it already has
            // raises no CheckedChanged. This makes the dependent tube controls update once for the
            // loaded mode.
            TubeRotAuto_CheckedChanged(null, null);

            SixAxisExists.Checked = mac.SixAxisExists;
            SixAxisDirection.SelectedIndex = mac.SixAxisDirection;
            SixAxisReverseRotation.Checked = mac.SixAxisReverseRotation;
            SixAxisNoSpeedOp.Checked = mac.SixAxisNoSpeedOpt;
            SixAxisManualRotation.Checked = mac.SixAxisManualRotation;
            SixAxisX.Value = mac.SixAxisOrigo.X;
            SixAxisY.Value = mac.SixAxisOrigo.Y;
            SixAxisZ.Value = mac.SixAxisOrigo.Z;
            // The six-axis panel is enabled only when the machine has that axis.
            panel9.Enabled = SixAxisExists.Checked;

            // Runs last so the shared enable and visibility logic sees every loaded value.
            UpdateLogic();
        }
        /// <summary>
        /// Rebuilds the abrasive quality list from every quality the machine defines, then checks
        /// those in AWJAvailableQualities by name. Matching uses IndexOf, so only the first entry
        /// with a given name can be checked, and an available quality whose name is not in
        /// Qualities is skipped. The list is cleared first, so this can be called again after the
        /// qualities change.
        /// </summary>
        private void UpdateQualities()
        {
            AWJAbrasiveQualities.Items.Clear();
            foreach (AbrasiveQuality q in mac.Qualities)
            {
                AWJAbrasiveQualities.Items.Add(q.Name);
            }
            foreach (AbrasiveQuality q in mac.AWJAvailableQualities)
            {
                int i = AWJAbrasiveQualities.Items.IndexOf(q.Name);
                if (i >= 0)
                {
                    AWJAbrasiveQualities.SetItemChecked(i, true);
                }
            }
        }

        private void SetMarkingFont()
        {
        }
    }
}
