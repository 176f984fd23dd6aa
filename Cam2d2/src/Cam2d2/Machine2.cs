/*
 * Holds every setting of one cutting machine, persists it as XML in the shared Machines folder,
 * and manages a drawing template layer. The settings cover geometry, tools, Z axis, heads, speeds,
 * NC formatting, reports, and per-process values for AWJ, water, plasma, oxyfuel and laser; most
 * properties carry a LISPName attribute with a starred name. The constructor fills defaults. Load
 * deserializes a file, removes the constructor's list defaults, normalizes a few values, then
 * calls SetupDefaultCutPars, which ends by selecting CutPar through SetPar so that set's values
 * are copied into the machine's current process fields. Type decides which per-process field
 * ToolDiameter and MachineCost use, UseDORROTRA2LSP decides the post-processor name slot and
 * extension, and Has5XKinematics decides which head name is active. LoadMachineTemplate inserts a
 * drawing onto a locked CAMMACHINELAYER layer, clearing that layer's old entities through
 * EliminateLayerDependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using CaldeRo;
using System.Xml.Serialization;
using System.IO;

namespace Cam2d2
{
    using DORROTRA = DALVEREX.DORROTRA;
    /// <summary>
    /// Serializable, and every public read/write property and field is written and read by
    /// XmlSerializer in Save and Load. Read-only properties such as PPExt, Revision, HasInkJet or
    /// the file-path helpers are computed on each access and are never stored in the machine file.
    /// </summary>
    [Serializable()]
    public class Machine2
    {
        /// <summary>
        /// Head definition object, separate from the string property HeadDefinition; Load always
        /// sets it to null, so a freshly loaded machine never carries one from the file, and
        /// GetHeadDefinition returns a new object without storing it here.
        /// </summary>
        public HeadDefinition HeadDef = null;
        /// <summary>
        /// Named cutting parameter sets. SetPar and the lock lookups search it by name ignoring
        /// case, and after every Load SetupDefaultCutPars guarantees it holds at least the three
        /// built-in sets.
        /// </summary>
        public List<CuttingParameters> CutPars { get; set; }

        /// <summary>
        /// Chooses between two post-processor formats: when true PPName uses the _ppnameipf slot,
        /// PPExt is .IPF and Revision reports 2; when false the _ppnameppi slot and .PPI are used.
        /// Flipping it does not move a name from one slot to the other.
        /// </summary>
        public bool UseDORROTRA2LSP = false;

        /// <summary>
        /// Sets the defaults of a new machine. Property initializers run before this body, so where
        /// both exist the value assigned here is the one that holds. Some assignments depend on
        /// earlier ones: AWJPressure copies AWJMaxPumpPressure, and the orifice, tube and abrasive
        /// selections index into the lists built just above, so those lines must stay after the
        /// lists are filled. Load also depends on how many entries the three AWJAvailable lists
        /// receive here.
        /// </summary>
        public Machine2()
        {
            // Always allocated with eight zeroed slots, so a new machine never has a null RTCPIH.
            RTCPIH = new double[8];
            CutPars = new List<CuttingParameters>();
            // Starts with no parameter set selected; IsCutParLocked is false and CutParLockedIndex
            // is -1 until a name in CutPars matches.
            CutPar = "";
            Name = "";
            ActivatePassword = false;
            Password = "";
            MachineExtraScript = "MACHINE_EXTRA_SCRIPT";
            SizeX = 2020;
            SizeY = 3030;
            ToolDirection = ToolDirection.LeftToRight;
            BarLength = 3050;
            CoordinateToFirstToolNew = true;
            ToolOutsideDiameter = 7.4;
            ToolQuantity = 1;
            ToolDistance = 300;
            ToolMovingSpeed = 8000;
            ToolMinDistance = 300;
            ToolMaxDistance = 1500;
            ToolClosestDistance = false;
            ZMaxMovement = 100;
            ZMaxMovement5x = 100;
            DrillingSortPos = true;
            ZMovableQuantity = 1;
            ZSpeed = 4000;
            ZAcceleration = 250;
            Zbase = 1;
            AxisDirection = 0;
            ZMeasureMaxPoints = 3;
            InkjetOffsetByController = false;
            InkjetXOffset = 100;
            InkjetYOffset = 0;
            TubeEquipment = false;
            TubeDirection = 0;
            TubeReverseRotation = false;
            TubeLap = 360;
            TubeVHeight = 60;
            SixAxisExists = false;
            SixAxisDirection = 0;
            SixAxisReverseRotation = false;
            SixAxisOrigo = new Point3d(0.0, 0.0, 0.0);
            SixAxisSpeedDecimals = 4;
            AWJMarkingAbrasiveOn = 1.1;
            AWJMarkingAbrasiveOff = 1.1;
            AWJMarkingStartDelay = 1.1;
            DrillingOffsetByController = false;
            HasDrillingTools = true;
            DrillingXOffset = -100;
            DrillingYOffset = 0;
            DrillingExtraDelay = 2;
            SpeedRapid = 10000;
            SpeedAcceleration = 250;
            SimulationSpeed = 1000;
            SpeedMode = SpeedMode.FixedSpeed;
            HeadPrimaryMaxSpeed = 60;
            HeadSecondaryMaxSpeed = 60;
            HeadMaxTilt = 45;
            HeadSecondaryPrefer = 2;
            DefaultTAC = true;
            SpeedMinCutting = 1;
            SpeedMaxCutting = 4000;
            // PPName's setter stores this in _ppnameppi, because UseDORROTRA2LSP is still false
            // while the constructor runs.
            PPName = "DEFAULT_POSTPROCESSOR";
            PPFileByDrawing = false;
            PPFileLength = 8;
            PPFileExtension = "PP_EXTENSION";
            MinLineLength = 0.1;
            MinChordLength = 0.5;
            MaxRadius = 30000;
            MinRadius = 0.1;
            VectorizingAcc = 0.2;
            IncrementalPositions = false;
            IncrementalCircleCenter = true;
            InternalToolCompensationI = 0;
            CuttingSpeedToolCenter = true;
            DivideLongObjects = true;
            LongestLine = 100;
            LargestSegmentAngle = 270;
            DecimalsMovement = 3;
            DecimalsSpeed = 1;
            DecimalsDelay = 1;
            DecimalsAngles = 1;
            SupressTrailingZeroes = false;
            SupressTrailingDots = false;
            UseLineNumbers = false;
            LineNumberStart = 10;
            LineNumberIncrement = 10;
            MaxToolDiameter = 1.5;
            // With AWJ as the default type, ToolDiameter, MachineCost and CostPerTool resolve to
            // the AWJ fields.
            Type = MachineType.AWJ;
            AWJSpeedFactor = 1;
            AWJPumpSize = 36.8;
            AWJMaxPumpPressure = 4100;
            AWJMinPumpPressure = 100;
            AWJMinAbrasive = 0;
            AWJMaxAbrasive = 1000;
            AWJPumpOnOfCNC = false;
            // Six orifice sizes in ascending order; Load uses this count to strip the copies that
            // XmlSerializer leaves in front of the stored entries.
            AWJAvailableOrifices = new List<double>();
            AWJAvailableOrifices.Add(0.279);
            AWJAvailableOrifices.Add(0.305);
            AWJAvailableOrifices.Add(0.33);
            AWJAvailableOrifices.Add(0.356);
            AWJAvailableOrifices.Add(0.381);
            AWJAvailableOrifices.Add(0.406);
            // Seven mixing-tube sizes in ascending order, counted by Load in the same way as the
            // orifices.
            AWJAvailableMixingTubes = new List<double>();
            AWJAvailableMixingTubes.Add(0.508);
            AWJAvailableMixingTubes.Add(0.635);
            AWJAvailableMixingTubes.Add(0.762);
            AWJAvailableMixingTubes.Add(0.889);
            AWJAvailableMixingTubes.Add(1.016);
            AWJAvailableMixingTubes.Add(1.092);
            AWJAvailableMixingTubes.Add(1.143);
            // Two abrasive qualities, counted by Load in the same way.
            AWJAvailableQualities = new List<AbrasiveQuality>();
            AWJAvailableQualities.Add(AbrasiveQuality.BartonGarnet80);
            AWJAvailableQualities.Add(AbrasiveQuality.GMAGarnet80);
            AWJDelayExtra = 1;
            SheetValueName = "SHEET_VALUES";
            LeadAlgorithmName = "LEAD_ALGORITHM";
            TabX = false;
            TabY = false;
            TabXSize = 50;
            TabYSize = 50;
            OrganizerRegisterScript = "";
            OrganizerStartScript = "";
            // Starts at the pump maximum, 4100 with the default above, so this line must come
            // after AWJMaxPumpPressure is set.
            AWJPressure = AWJMaxPumpPressure;
            // Selects the last, largest orifice, 0.406 with the list above; the list must not be
            // empty at this point.
            AWJOrifice = AWJAvailableOrifices[AWJAvailableOrifices.Count - 1];
            // Selects the first quality in the list, BartonGarnet80.
            AWJAbrasiveQuality = AWJAvailableQualities[0];
            AWJAbrasiveFlow = 350;
            // Selects the last, largest tube, 1.143 with the list above.
            AWJMixingTube = AWJAvailableMixingTubes[AWJAvailableMixingTubes.Count - 1];
            AWJMachineCost = 100;
            AWJCostPerTool = 10;
            AWJAbrasiveCost = 1;
            AWJSuperLow = 50;
            WaterHighSpeed = 100;
            WaterLowSpeed = 100;
            WaterMachineCost = 100;
            PlasmaHighSpeed = 100;
            PlasmaLowSpeed = 100;
            PlasmaMachineCost = 100;
            OxyfuelHighSpeed = 100;
            OxyfuelLowSpeed = 100;
            OxyfuelMachineCost = 100;
            LaserSpeedOverride = 100;
            LaserMachineCost = 100;
            DrillByType = DrillMarkType.ByStart;
            DrillPriority = 1;
            CuttingLiftHeight = 100;
            CuttingLiftHeightParts = 100;
            MarkingLiftHeight = 100;
            PiercingLiftHeight = 100;
            DrillLiftHeight = 100;
            DrillDiameter = 4;
            MarkingByType = DrillMarkType.ByStart;
            MarkingPriority = 2;
            PiercingByType = DrillMarkType.ByStart;
            PiercingPriority = 3;
            OutputUseFixedFolder = true;
            OutputFolder = "OUTPUT_FOLDER";
            // ReportFolder's setter checks PostReportSaveLocally, which is still false here, so
            // these defaults go into the machine's own backing fields and not into the per-user
            // configuration; the setters also turn backslashes into forward slashes.
            ReportFolder = DALVEREXConsoleCommand.ReportFolder;
            ReportFolderCost = DALVEREXConsoleCommand.ReportFolderCost;
            DrillingOnTool = 1;
            HeadDefaultTool = 1;
            InkjetOnTool = 1;
            SpecialOnTool = 1;
            InkjetSpeed = 4000;
            LabelFont = "LABEL_FONT";
            LabelHeight = 10;
            LabelDirection = 0;
            HeadMinTilt = 0.05;
            MeasureOffsetbyController = false;
            GridDist = 30;
            AddRadiusOutside = true;
            // These per-process diameters are replaced by the file's values on Load, and
            // SetupDefaultCutPars then copies whatever values were loaded into the built-in
            // parameter sets.
            AWJToolDiameter = 1;
            AWJAdditionalKerf = 0;
            WaterToolDiameter = 0.2;
            WaterPressure = 4100;
            WaterMaxPumpPressure = 6000;
            PlasmaToolDiameter = 3;
            OxyfuelToolDiameter = 3;
            LaserToolDiameter = 0.2;
            ZMeasureDist = 100;
            ZMeasureDistBevel = 100;
            ReportPrint = false;
        }

        #region Machine Data

        /// <summary>
        /// The name of the machine
        /// </summary>
        [LISPName("*MachineName*", "The name of the machine")]
        public string Name { get; set; }

        /// <summary>
        /// The selected cutting parameter
        /// </summary>
        [LISPName("*CutPar*", "The selected cutting parameter")]
        public string CutPar { get; set; } = "";
        /// <summary>
        /// Reports the Locked flag of the first CutPars entry whose name matches CutPar, comparing
        /// both names upper-cased; returns false when no entry matches.
        /// </summary>
        public bool IsCutParLocked
        {
            get
            {
                foreach (CuttingParameters par in CutPars)
                {
                    if (par.Name.ToUpper() == CutPar.ToUpper())
                    {
                        return par.Locked;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Uses the same lookup as IsCutParLocked but returns the matching entry's LockedID, or -1
        /// when no entry matches; when names differ only by case, only the first matching entry
        /// counts.
        /// </summary>
        public int CutParLockedIndex
        {
            get
            {
                foreach (CuttingParameters par in CutPars)
                {
                    if (par.Name.ToUpper() == CutPar.ToUpper())
                    {
                        return par.LockedID;
                    }
                }
                return -1;
            }
        }
        /// <summary>
        /// Selects a parameter set by name, ignoring case, and copies its values into the machine's
        /// current process fields. Returns false and changes nothing when no entry matches. CutPar
        /// receives the entry's own spelling, so SetPar("production MODE") stores "Production
        /// mode".
        /// </summary>
        public bool SetPar(string name)
        {
            foreach (CuttingParameters par in CutPars)
            {
                if (par.Name.ToUpper() == name.ToUpper())
                {
                    CutPar = par.Name;
                    AWJToolDiameter = par.AWJToolDiameter;
                    AWJAdditionalKerf = par.AWJAdditionalKerf;
                    // A locked set stores the real pressure, so the machine's AWJPressureLoss is
                    // added to get the pump pressure: a real pressure of 3500 with a loss of 200
                    // sets AWJPressure to 3700. An unlocked set's pressure is used as it is.
                    if (par.Locked)
                    {
                        AWJPressure = par.AWJRealPressure + this.AWJPressureLoss;
                    }
                    else
                    {
                        AWJPressure = par.AWJPressure;
                    }
                    AWJOrifice = par.AWJOrifice;
                    AWJAbrasiveQuality = par.AWJAbrasiveQuality;
                    AWJAbrasiveFlow = par.AWJAbrasiveFlow;
                    AWJMixingTube = par.AWJMixingTube;

                    // The other processes take only their tool diameter from the set, and water
                    // also takes its pressure; their speeds and costs are left as they were.
                    WaterToolDiameter = par.WaterToolDiameter;
                    WaterPressure = par.WaterPressure;
                    PlasmaToolDiameter = par.PlasmaToolDiameter;
                    OxyfuelToolDiameter = par.OxyfuelToolDiameter;
                    LaserToolDiameter = par.LaserToolDiameter;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The selected cutting parameters for dual or more heads
        /// </summary>
        [LISPName("*CutParDual*", "The selected cutting parameters for dual or more heads")]
        public string CutParDual { get; set; } = "";

        /// <summary>
        /// Instance array of five abrasive qualities, separate from AWJAvailableQualities, which
        /// the constructor fills with only the first two of these.
        /// </summary>
        public AbrasiveQuality[] Qualities = new AbrasiveQuality[] {    AbrasiveQuality.BartonGarnet80, 
                                                                        AbrasiveQuality.GMAGarnet80, 
                                                                        AbrasiveQuality.IndianGarnet80, 
                                                                        AbrasiveQuality.Olivine120, 
                                                                        AbrasiveQuality.CrushedGlass};

        /// <summary>
        /// Static orifice sizes shared by all machines, in ascending order; the default
        /// AWJAvailableOrifices entries from 0.279 to 0.406 form one contiguous run of this array.
        /// Because the array is static, XmlSerializer never writes it.
        /// </summary>
        public static double[] Orifices = new double[] { 0.06, 0.081, 0.101, 0.127, 0.153, 0.179, 0.204, 0.229, 0.254, 0.279, 0.305, 0.33, 0.356, 0.381, 0.406, 0.432, 0.458, 0.483, 0.505, 0.533, 0.559, 0.66 };
        /// <summary>
        /// Static mixing-tube sizes in ascending order; every default tube from 0.508 to 1.143
        /// appears here, but not as one contiguous run, because 0.84 and 1.05 fall between them.
        /// </summary>
        public static double[] Tubes = new double[] { 0.152, 0.203, 0.305, 0.381, 0.508, 0.635, 0.762, 0.84, 0.889, 1.016, 1.05, 1.092, 1.143, 1.194, 1.27, 1.397, 1.524, 1.651 };

        public string MachineTemplate { get; set; } = "";

        /// <summary>
        /// The constructor does not assign this, so a new machine keeps the initializer's 1.
        /// </summary>
        [LISPName("*3D-ZeroLevel*")]
        public int ZeroPointLevel { get; set; } = 1;

        public bool ActivatePassword { get; set; }
        public string Password { get; set; }
        [LISPName("*MachineExtraScript*","")]
        public string MachineExtraScript { get; set; }
        [LISPName("*SizeX*","")]
        public double SizeX { get; set; }
        [LISPName("*SizeY*","")]
        public double SizeY { get; set; }
        [LISPName("*BarAligned*","")]
        public ToolDirection ToolDirection { get; set; }

        /// <summary>
        /// Returns a unit vector along ToolDirection: BottomToTop gives (0,1), LeftToRight gives
        /// (1,0), RightToLeft gives (-1,0), and every other enumeration value falls through to
        /// (0,-1).
        /// </summary>
        public Vector2d ToolVector()
        {
            if (ToolDirection == ToolDirection.BottomToTop)
            {
                return new Vector2d(0.0, 1.0);
            }
            else if (ToolDirection == ToolDirection.LeftToRight)
            {
                return new Vector2d(1.0, 0.0);
            }
            else if (ToolDirection == ToolDirection.RightToLeft)
            {
                return new Vector2d(-1.0, 0.0);
            }
            else
            {
                return new Vector2d(0.0, -1.0);
            }
        }
        [LISPName("*BarLength*","")]
        public double BarLength { get; set; }
        [LISPName("*CoordinateToFirstTool*","")]
        public bool CoordinateToFirstToolNew { get; set; }
        [LISPName("*ToolOutsideDiameter*","")]
        public double ToolOutsideDiameter { get; set; }
        [LISPName("*ToolQuantity*","")]
        public int ToolQuantity { get; set; }
        [LISPName("*ToolFixDistance*","")]
        public double ToolDistance { get; set; }
        [LISPName("*ToolDistanceByController*","")]
        public bool ToolDistanceByController { get; set; }
        [LISPName("*ToolMovingSpeed*","")]
        public double ToolMovingSpeed { get; set; }
        [LISPName("*ToolMinDistance*","")]
        public double ToolMinDistance { get; set; }
        [LISPName("*ToolMaxDistance*","")]
        public double ToolMaxDistance { get; set; }
        [LISPName("*ToolPark*","")]
        public bool ToolPark { get; set; }
        [LISPName("*ToolActiveByController*","")]
        public bool ToolActiveByController { get; set; }
        [LISPName("*ToolClosestDistance*","")]
        public bool ToolClosestDistance { get; set; }
        /// <summary>
        /// Backing names for HeadDefinition, one for 5-axis heads and one for static heads. Both
        /// are public, so XmlSerializer stores both whichever one is active.
        /// </summary>
        public string _headDefinitionName{ get; set; } = "";
        public string _staticheadDefinitionName { get; set; } = "";
        /// <summary>
        /// Returns the active head name according to Has5XKinematics. When it is set, the 5-axis
        /// name is returned; otherwise the static name gets an S_ prefix, so "Flat" becomes
        /// "S_Flat", and an empty static name stays empty. The setter writes only when
        /// Has5XKinematics is true, so an assignment on a machine without 5-axis kinematics is
        /// dropped, and _staticheadDefinitionName can only be changed directly.
        /// </summary>
        [LISPName("*HeadKinematicName*","")]
        public string HeadDefinition
        {
            get
            {
                if (Has5XKinematics)
                {
                    return _headDefinitionName;
                }
                else
                {
                    if (_staticheadDefinitionName == "")
                    {
                        return "";
                    }
                    else
                    {
                        return "S_" + _staticheadDefinitionName;
                    }
                }
            }
            set
            {
                if (Has5XKinematics)
                {
                    _headDefinitionName = value;
                }
            }
        }

        /// <summary>
        /// Builds a HeadDefinition from the .ihd file in the shared Structure folder named by
        /// HeadDefinition, falling back to Styler5.ihd when that name is empty. When the file does
        /// not exist, the new unloaded object is returned instead of null, so callers always
        /// receive an instance.
        /// </summary>
        public HeadDefinition GetHeadDefinition()
        {
            HeadDefinition result = new HeadDefinition();
            string hname = CoreAPI.PathShared + "Structure\\" + HeadDefinition + ".ihd";
            if (this.HeadDefinition == "")
            {
                hname = CoreAPI.PathShared + "Structure/Styler5.ihd";
            }
            if (File.Exists(hname))
            {
                result.Load(hname);
            }
            return result;
        }
        /// <summary>
        /// Derived from UseDORROTRA2LSP: 2 when it is set, 1 otherwise. The property has no setter.
        /// </summary>
        [LISPName("*Revision*","")]
        public int Revision
        {
            get
            {
                if (UseDORROTRA2LSP)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }

        }
        /// <summary>
        /// Gives the path GetHeadDefinition would use for a named head, with every backslash turned
        /// into a forward slash. When no head is named it returns an empty string instead of the
        /// Styler5 fallback. For a static head "Flat" the result ends in Structure/S_Flat.ihd.
        /// Whether the file exists is not checked.
        /// </summary>
        [LISPName("*HeadDefIniFile*","")]
        public string HeadDefIniFile
        {
            get
            {
                if (this.HeadDefinition == "")
                {
                    return "";
                }
                return (CoreAPI.PathShared + "Structure\\" + this.HeadDefinition + ".ihd").Replace('\\', '/');
            }
        }
        [LISPName("*HeadPos*","")]
        public int HeadPos { get; set; }
        [LISPName("*HeadType*","")]
        public int HeadType { get; set; }
        [LISPName("*HeadDir*","")]
        public int HeadDir { get; set; }
        [LISPName("*HeadTiltAngle*","")]
        public double HeadTiltAngle { get; set; }
        [LISPName("*HeadPrimaryAxisLimitations*","")]
        public bool HeadPrimaryAxisLimitations { get; set; }
        [LISPName("*HeadSecondaryPrefer*","")]
        public int HeadSecondaryPrefer { get; set; }
        [LISPName("*DefaultTAC*","")]
        public bool DefaultTAC { get; set; }
        [LISPName("*HeadPrimaryParkingAngle*","")]
        public double HeadPrimaryParkingAngle { get; set; }
        [LISPName("*StandoffStartAngle*","")]
        public double StandoffStartAngle { get; set; }
        [LISPName("*StandoffDistance*","")]
        public double StandoffDistance { get; set; }
        [LISPName("*HeadPrimaryReversed*","")]
        public bool HeadPrimaryReversed { get; set; }
        [LISPName("*HeadSecondaryReversed*","")]
        public bool HeadSecondaryReversed { get; set; }
        [LISPName("*HeadPrimaryMin*","")]
        public double HeadPrimaryMin { get; set; }
        [LISPName("*HeadPrimaryMax*","")]
        public double HeadPrimaryMax { get; set; }
        [LISPName("*HeadKinematic*","")]
        public int HeadKinematic { get; set; }
        [LISPName("*HeadMaxTilt*","")]
        public double HeadMaxTilt { get; set; }
        [LISPName("*HeadMinTilt*","")]
        public double HeadMinTilt { get; set; }
        [LISPName("*HeadMinTiltSixAxis*","")]
        public double HeadMinTiltSixAxis { get; set; }
        [LISPName("*Has5XKinematics*","")]
        public bool Has5XKinematics { get; set; }
        [LISPName("*MaxForbiddenTilt*","")]
        public double MaxForbiddenTilt { get; set; }
        [LISPName("*HeadDefaultTool*","")]
        public int HeadDefaultTool { get; set; }
        [LISPName("*RTCPUse*","")]
        public bool RTCPUse { get; set; }
        public double[] RTCPIH { get; set; }
        [LISPName("*RTCPExpectX*","")]
        public double RTCPExpectX { get; set; }
        [LISPName("*RTCPExpectY*","")]
        public double RTCPExpectY { get; set; }
        [LISPName("*RTCPMeasureX*","")]
        public double RTCPMeasureX { get; set; }
        [LISPName("*RTCPMeasureY*","")]
        public double RTCPMeasureY { get; set; }
        [LISPName("*ArcVectors*","")]
        public bool FlattenBevelArcs { get; set; }
        [LISPName("*ClampTAC*","")]
        public bool ClampTAC { get; set; }
        [LISPName("*ControllerAngleInterpolation*","")]
        public bool ControllerAngleInterpolation { get; set; }
        [LISPName("*DangerZoneUse*","")]
        public bool DangerZoneUse { get; set; }
        /// <summary>
        /// The constructor does not assign this, so the initializer's 500 is the default; the same
        /// holds for ZAutoDist, ZMeasureStartDistance, CentripetalAcceleration, AxisAcceleration
        /// and DrillFlatZoneRadius below.
        /// </summary>
        [LISPName("*DangerJetLength*","")]
        public double DangerJetLength { get; set; } = 500;

        [LISPName("*FlattenAllArcs*")]
        public bool FlattenAllArcs { get; set; }
        [LISPName("*Tube6AxisPrefere*","")]
        public int Tube6AxisPrefere { get; set; }
        public bool TubeEquipment { get; set; }
        [LISPName("*TubeRotateMode*","")]
        public int TubeRotateMode { get; set; }
        [LISPName("*TubeDirection*","")]
        public int TubeDirection { get; set; }
        [LISPName("*TubeReverseRotation*","")]
        public bool TubeReverseRotation { get; set; }
        [LISPName("*TubeAsLinear*","")]
        public bool TubeAsLinear { get; set; }
        [LISPName("*TubeLap*","")]
        public double TubeLap { get; set; }
        [LISPName("*TubeVHeight*","")]
        public double TubeVHeight { get; set; }
        [LISPName("*HasSixAxis*")]
        public bool SixAxisExists { get; set; }
        [LISPName("*SixAxisManualRotation*")]
        public bool SixAxisManualRotation { get; set; }
        [LISPName("*SixAxisDirection*")]
        public int SixAxisDirection { get; set; }
        [LISPName("*SixAxisReverseRotation*")]
        public bool SixAxisReverseRotation { get; set; }
        [LISPName("*SixAxisNoSpeedOpt*")]
        public bool SixAxisNoSpeedOpt { get; set; }
        [LISPName("*SixAxisOrigo*")]
        public Point3d SixAxisOrigo { get; set; }
        [LISPName("*3D-6XspeedDecimals*")]
        public int SixAxisSpeedDecimals { get; set; }
        [LISPName("*ZStandOff*","")]
        public double ZStandOff { get; set; }
        [LISPName("*ZSensoringDistance*","")]
        public double ZSensoringDistance { get; set; }
        [LISPName("*ZSensoringMode*","")]
        public int ZPeriodicalSensoring { get; set; }
        [LISPName("*ZFixed*","")]
        public bool ZFixed { get; set; }
        [LISPName("*ZMovable*","")]
        public bool ZMovable { get; set; }
        [LISPName("*Zbase*","")]
        public int Zbase { get; set; }
        [LISPName("*ZMaxMovement*","")]
        public double ZMaxMovement { get; set; } = 100;
        [LISPName("*ZMaxMovement5x*","")]
        public double ZMaxMovement5x { get; set; } = 100;
        [LISPName("*DrillingSortPos*","")]
        public bool DrillingSortPos { get; set; }
        [LISPName("*ZMovableQuantity*","")]
        public int ZMovableQuantity { get; set; }
        [LISPName("*ZSpeed*","")]
        public double ZSpeed { get; set; }
        [LISPName("*ZAcceleration*","")]
        public double ZAcceleration { get; set; }
        [LISPName("*ZPneumaticStroke*","")]
        public bool ZPneumaticStroke { get; set; }
        [LISPName("*ZSensorToZero*","")]
        public bool ZSensorToZero { get; set; }
        [LISPName("*ZPiercingCNC*","")]
        public bool ZPiercingCNC { get; set; }
        [LISPName("*ZPiercingSensor*","")]
        public bool ZPiercingSensor { get; set; }
        [LISPName("*ZPiercingUse*","")]
        public int ZPiercingUse { get; set; }
        [LISPName("*ZPiercingDist*","")]
        public double ZPiercingDist { get; set; }
        [LISPName("*ZMinMovement*","")]
        public double ZMinMovement { get; set; }
        [LISPName("*ZSensor*","")]
        public bool ZSensor { get; set; }
        [LISPName("*ZSensorType*","")]
        public int ZSensorType { get; set; }
        [LISPName("*MeasureOffsetbyController*","")]
        public bool MeasureOffsetbyController { get; set; }
        [LISPName("*ZAxisType*","")]
        public int ZAxisType { get; set; }
        [LISPName("*ZMeasure*","")]
        public bool ZMeasure { get; set; }
        [LISPName("*ZMeasureType*","")]
        public int ZMeasureType { get; set; }
        [LISPName("*ZMeasureMaxPoints*","")]
        public int ZMeasureMaxPoints { get; set; }
        [LISPName("*ZMeasureDist*","")]
        public double ZMeasureDist { get; set; }
        [LISPName("*ZMeasureDistBevel*","")]
        public double ZMeasureDistBevel { get; set; }
        [LISPName("*ZMeasureXOffset*","")]
        public double ZMeasureXOffset { get; set; }
        [LISPName("*ZMeasureYOffset*","")]
        public double ZMeasureYOffset { get; set; }
        [LISPName("*ZAutoDist*","")]
        public double ZAutoDist { get; set; } = 20;
        [LISPName("*ZMeasureStartDistance*","")]
        public double ZMeasureStartDistance { get; set; } = 10;
        [LISPName("*AxisDirection*","")]
        public int AxisDirection { get; set; }
        [LISPName("*AxisSwapG2G3*","")]
        public bool AxisSwapG2G3 { get; set; }
        [LISPName("*GridHor*","")]
        public bool GridHor { get; set; }
        [LISPName("*GridDist*","")]
        public double GridDist { get; set; } = 30;
        [LISPName("*UseClamps*","")]
        public bool UseClamps { get; set; }
        [LISPName("*ClampLeft*","")]
        public double ClampLeft { get; set; }
        [LISPName("*ClampRight*","")]
        public double ClampRight { get; set; }
        [LISPName("*ClampBottom*","")]
        public double ClampBottom { get; set; }
        [LISPName("*ClampTop*","")]
        public double ClampTop { get; set; }
        public bool SimUse { get; set; }
        public double SimLeft { get; set; }
        public double SimRight { get; set; }
        public double SimBottom { get; set; }
        public double SimTop { get; set; }
        /// <summary>
        /// The simulation area fields have no LISPName attribute; only the height and width get
        /// non-zero defaults, 100 each, from their initializers.
        /// </summary>
        public double SimHeight { get; set; } = 100;
        public double SimWidth { get; set; } = 100;
        [LISPName("*MarkingType*","")]
        public bool MarkingSpecial { get; set; }
        [LISPName("*MarkingOffsetByController*","")]
        public bool SpecialOffsetByController { get; set; }
        [LISPName("*MarkingXOffset*","")]
        public double SpecialXOffset { get; set; }
        [LISPName("*MarkingYOffset*","")]
        public double SpecialYOffset { get; set; }
        [LISPName("*MarkingZOffset*","")]
        public double SpecialZOffset { get; set; }
        [LISPName("*MarkingOnTool*","")]
        public int SpecialOnTool { get; set; }
        [LISPName("*Inkjet*","")]
        public bool Inkjet { get; set; }
        [LISPName("*InkjetOffsetByController*","")]
        public bool InkjetOffsetByController { get; set; }
        [LISPName("*InkjetXOffset*","")]
        public double InkjetXOffset { get; set; } = 100;
        [LISPName("*InkjetYOffset*","")]
        public double InkjetYOffset { get; set; } = 0;
        [LISPName("*InkjetZOffset*","")]
        public double InkjetZOffset { get; set; }
        [LISPName("*InkjetOnTool*","")]
        public int InkjetOnTool { get; set; } = 1;
        [LISPName("*LabelFont*","")]
        public string LabelFont { get; set; }
        [LISPName("*LabelHeight*","")]
        public double LabelHeight { get; set; } = 10;
        [LISPName("*LabelDirection*","")]
        public int LabelDirection { get; set; }
        /// <summary>
        /// Read-only alias of Inkjet. It has no setter, so it is never written to the machine file.
        /// </summary>
        public bool HasInkJet { get { return Inkjet; } }
        [LISPName("*InkjetSpeed*","")]
        public double InkjetSpeed { get; set; }
        [LISPName("*DrillingTools*","")]
        public bool HasDrillingTools { get; set; }
        [LISPName("*DrillingOffsetByController*","")]
        public bool DrillingOffsetByController { get; set; }
        [LISPName("*DrillAjustableOffsets*","")]
        public bool DrillAjustableOffsets { get; set; }
        [LISPName("*DrillingXOffset*","")]
        public double DrillingXOffset { get; set; } = -100;
        [LISPName("*DrillingYOffset*","")]
        public double DrillingYOffset { get; set; } = 0;
        [LISPName("*DrillingZOffset*","")]
        public double DrillingZOffset { get; set; }
        [LISPName("*DrillingOnFirst*","")]
        public bool DrillingOnFirst { get; set; }
        [LISPName("*DrillingOnTool*","")]
        public int DrillingOnTool { get; set; }
        [LISPName("*DrillingExtraDelay*","")]
        public double DrillingExtraDelay { get; set; } = 2;
        [LISPName("*DrillingFlatZone*","")]
        public double DrillFlatZoneRadius { get; set; } = 500;
        [LISPName("*SpeedRapid*","")]
        public double SpeedRapid { get; set; }
        [LISPName("*SpeedAcceleration*","")]
        public double SpeedAcceleration { get; set; }
        [LISPName("*CentripetalAcceleration*","")]
        public double CentripetalAcceleration { get; set; } = 300;
        [LISPName("*AxisAcceleration*","")]
        public double AxisAcceleration { get; set; } = 400;
        [LISPName("*CentripetalAccelerationEnabled*","")]
        public bool EnableCentripetal { get; set; }
        [LISPName("*SpeedMinCutting*","")]
        public double SpeedMinCutting { get; set; }
        [LISPName("*SpeedMaxCutting*","")]
        public double SpeedMaxCutting { get; set; }
        public double SimulationSpeed { get; set; }
        /// <summary>
        /// Not assigned by the constructor, so it starts true from its initializer.
        /// </summary>
        public bool ClampLinearFeed { get; set; } = true;

        /// <summary>
        /// Load turns a stored NoSpeed into FixedSpeed, so a loaded machine never has NoSpeed even
        /// though the LISP description lists 0 as a choice.
        /// </summary>
        [LISPName("*SpeedMode*","0=No speed, 1=Fixed speed, 2=By CNC, 3=By machine")]
        public SpeedMode SpeedMode { get; set; }
        [LISPName("*HeadPrimaryMaxSpeed*","")]
        public double HeadPrimaryMaxSpeed { get; set; }
        [LISPName("*HeadSecondaryMaxSpeed*","")]
        public double HeadSecondaryMaxSpeed { get; set; }
        /// <summary>
        /// Backing names for PPName, one per post-processor format. Both are public and saved, so a
        /// machine keeps a name for each format.
        /// </summary>
        public string _ppnameppi { get; set; } = "";
        public string _ppnameipf { get; set; } = "";
        [LISPName("*PPName*","")]
        public string PPName
        {
            // Two separate backing names are kept, one per post-processor format. Switching
            // UseDORROTRA2LSP changes which name PPName reads and writes, and PPExt follows the same
            // flag.
            get { return UseDORROTRA2LSP ? _ppnameipf : _ppnameppi; }
            set { if (UseDORROTRA2LSP) _ppnameipf = value; else _ppnameppi = value; }
        }
        /// <summary>
        /// The extension that matches the slot PPName currently uses, upper-case and including the
        /// dot.
        /// </summary>
        public string PPExt
        {
            get { return UseDORROTRA2LSP ? ".IPF" : ".PPI"; }
        }
        /// <summary>
        /// Joins the shared PostProcessors folder, PPName and PPExt: with UseDORROTRA2LSP false and
        /// PPName "X", the path ends in PostProcessors\X.PPI. Unlike SheetValueFile, it has no
        /// existence check and no fallback.
        /// </summary>
        public string PostProcessorFile
        {
            get
            {
                return CoreAPI.PathShared + "PostProcessors\\" + PPName + PPExt;
            }
        }
        public string SheetValueName { get; set; }
        /// <summary>
        /// Looks for SheetValueName plus .LSP in the shared SheetValues folder. When that file is
        /// missing, it returns the built-in SHEET_PRESENTATION.LSP under PathLSP, so callers always
        /// get a path, though not necessarily the named one.
        /// </summary>
        public string SheetValueFile
        {
            get
            {
                string fn = CoreAPI.PathShared + "SheetValues\\" + SheetValueName + ".LSP";
                if (!File.Exists(fn))
                {
                    return CoreAPI.PathLSP + "SHEET_PRESENTATION.LSP";
                }
                return fn;
            }
        }
        [LISPName("*TabX*","")]
        public bool TabX { get; set; }
        [LISPName("*TabY*","")]
        public bool TabY { get; set; }
        [LISPName("*TabXSize*","")]
        public double TabXSize { get; set; } = 50;
        [LISPName("*TabYSize*","")]
        public double TabYSize { get; set; } = 50;
        public bool PreferBlindLead { get; set; }
        public string LeadAlgorithmName { get; set; }
        /// <summary>
        /// Resolves LeadAlgorithmName in the same way as SheetValueFile, but in the shared
        /// LeadAlgorithms folder, with LEAD_IN_ALGORITHM.LSP under PathLSP as the fallback.
        /// </summary>
        public string LeadAlgorithmFile
        {
            get
            {
                string fn = CoreAPI.PathShared + "LeadAlgorithms\\" + LeadAlgorithmName + ".LSP";
                if (!File.Exists(fn))
                {
                    return CoreAPI.PathLSP + "LEAD_IN_ALGORITHM.LSP";
                }
                return fn;
            }
        }
        public string OrganizerStartScript { get; set; } = "";
        /// <summary>
        /// Returns a path only; unlike the sheet-value and lead files there is no existence check,
        /// so a missing or empty script name still produces a path.
        /// </summary>
        public string OrganizerStartFile
        {
            get
            {
                return CoreAPI.PathShared + "OrganizerScripts\\" + OrganizerStartScript + ".LSP";
            }
        }
        public string OrganizerRegisterScript { get; set; } = "";
        /// <summary>
        /// Builds the path in the same way as OrganizerStartFile, but in the shared
        /// OrganizerRegisterScripts folder, also without an existence check.
        /// </summary>
        public string OrganizerRegisterFile
        {
            get
            {
                return CoreAPI.PathShared + "OrganizerRegisterScripts\\" + OrganizerRegisterScript + ".LSP";
            }
        }
        /// <summary>
        /// Load reads this only while PPOutputFilename is still -1, to derive that value.
        /// </summary>
        public bool PPFileByDrawing { get; set; }
        [LISPName("*PPFilePrefix*","")]
        public string PPFilePrefix { get; set; }
        [LISPName("*PPFileLength*","")]
        public int PPFileLength { get; set; }
        [LISPName("*PPFileExtension*","")]
        public string PPFileExtension { get; set; }
        /// <summary>
        /// The initializer's -1 marks an unset value, and the constructor leaves it there. Load
        /// replaces -1 with 1 when PPFileByDrawing is true and with 2 otherwise. The LISP name
        /// *PPFileByDrawing* is attached to this int, not to the bool of that name.
        /// </summary>
        [LISPName("*PPFileByDrawing*","")]
        public int PPOutputFilename { get; set; } = -1;
        [LISPName("*MinLineLength*","")]
        public double MinLineLength { get; set; }
        [LISPName("*MinChordLength*","")]
        public double MinChordLength { get; set; }
        [LISPName("*MaxRadius*","")]
        public double MaxRadius { get; set; }
        [LISPName("*MinRadius*","")]
        public double MinRadius { get; set; }
        [LISPName("*VectorizingAcc*","")]
        public double VectorizingAcc { get; set; }
        [LISPName("*IncrementalPositions*","")]
        public bool IncrementalPositions { get; set; }
        [LISPName("*IncrementalCircleCenter*","")]
        public bool IncrementalCircleCenter { get; set; }
        [LISPName("*InternalToolCompensation*","")]
        public int InternalToolCompensationI { get; set; }
        [LISPName("*CuttingSpeedToolCenter*","")]
        public bool CuttingSpeedToolCenter { get; set; }
        [LISPName("*AddExtraMovement*","")]
        public bool AddExtraMovement { get; set; }
        [LISPName("*AddRadiusInSharpCorners*","")]
        public bool AddRadius { get; set; }
        [LISPName("*AddRadiusOutside*","")]
        public bool AddRadiusOutside { get; set; } = true;
        [LISPName("*DivideLongObjects*","")]
        public bool DivideLongObjects { get; set; } = true;
        [LISPName("*LongestLine*","")]
        public double LongestLine { get; set; } = 100;
        [LISPName("*LargestSegmentAngle*","")]
        public double LargestSegmentAngle { get; set; } = 270;
        /// <summary>
        /// The toolpath optimizer settings have no LISPName attribute and are not set by the
        /// constructor, so their initializers are the defaults.
        /// </summary>
        public bool ToolpathOptimizerEnable { get; set; }
        public double ToolpathOptimizerFeedChange { get; set; } = 10;
        public double ToolpathOptimizerGeomAcc { get; set; } = 0.05;
        public double ToolpathOptimizerMaxTiltChange { get; set; } = 0.1;
        public double ToolpathOptimizerTiltChange { get; set; } = 5;
        public double ToolpathOptimizerVecAngAcc { get; set; } = 3;
        [LISPName("*DecimalsMovement*","")]
        public int DecimalsMovement { get; set; }
        [LISPName("*DecimalsSpeed*","")]
        public int DecimalsSpeed { get; set; } = 1;
        [LISPName("*DecimalsAngle*","")]
        public int DecimalsAngles { get; set; } = 1;
        [LISPName("*DecimalsDelay*","")]
        public int DecimalsDelay { get; set; } = 1;
        [LISPName("*SupressTrailingZeroes*","")]
        public bool SupressTrailingZeroes { get; set; }
        [LISPName("*SupressTrailingDots*","")]                         
        public bool SupressTrailingDots { get; set; }
        [LISPName("*UseLineNumbers*","")]
        public bool UseLineNumbers { get; set; }
        [LISPName("*LineNumberStart*","")]
        public int LineNumberStart { get; set; } = 10;
        [LISPName("*LineNumberIncrement*","")]
        public int LineNumberIncrement { get; set; } = 10;
        [LISPName("*OutputUnit*","")]
        public int OutputUnit { get; set; }
        [LISPName("*Encoding*","")]
        public int Encoding { get; set; }
        [LISPName("*MaxToolDiameter*","")]
        public double MaxToolDiameter { get; set; } = 1.5;
        [LISPName("*MachineType*","")]
        public MachineType Type { get; set; } = MachineType.AWJ;
        [LISPName("*AWJSpeedFactor*","")]
        public double AWJSpeedFactor { get; set; } = 1;
        /// <summary>
        /// Method form of AWJSpeedFactor that returns the same value.
        /// </summary>
        public double GetAWJSpeedFactor() { return AWJSpeedFactor; }
        [LISPName("*AWJPumpSize*","")]
        public double AWJPumpSize { get; set; } = 36.8;
        [LISPName("*AWJMaxPumpPressure*","")]
        public double AWJMaxPumpPressure { get; set; } = 4100;
        [LISPName("*AWJMinPumpPressure*","")]
        public double AWJMinPumpPressure { get; set; } = 100;
        /// <summary>
        /// SetPar adds this to a locked set's real pressure to get AWJPressure. With the default of
        /// 0, a locked set's real pressure passes straight through.
        /// </summary>
        [LISPName("*AWJPressureLoss*","")]
        public double AWJPressureLoss { get; set; }
        [LISPName("*AWJMinAbrasive*","")]
        public double AWJMinAbrasive { get; set; }// min value on abrasive flow
        [LISPName("*AWJMaxAbrasive*","")]
        public double AWJMaxAbrasive { get; set; } = 1000;// max value on abrasive flow
        [LISPName("*AWJPumpOnOfCNC*","")]
        public bool AWJPumpOnOfCNC { get; set; }
        [LISPName("*AWJPumpPressureCNC*","")]
        public int AWJPumpPressureCNCi { get; set; }
        [LISPName("*AWJAbrasiveFlowCNC*","")]
        public int AWJAbrasiveFlowCNCI { get; set; }
        [LISPName("*AWJBleedOut*","")]
        public int AWJBleedOutI { get; set; }
        [LISPName("*AWJWaterAbrasiveSeparate*","")]
        public bool AWJWaterAbrasiveSeparate { get; set; }
        /// <summary>
        /// The constructor fills each of these three lists. On Load, each is left holding exactly
        /// the entries stored in the file once the constructor's defaults are removed.
        /// </summary>
        public List<double> AWJAvailableOrifices { get; set; }
        public List<double> AWJAvailableMixingTubes { get; set; }
        public List<AbrasiveQuality> AWJAvailableQualities { get; set; }
        [LISPName("*ZSensoringTime*","")]
        public double AWJSensoringTime { get; set; }
        [LISPName("*AWJDelayOpenValve*","")]
        public double AWJDelayOpenValve { get; set; } = 0.5;
        [LISPName("*AWJDelayExtra*","")]
        public double AWJDelayExtra { get; set; } = 1;
        [LISPName("*AWJDelayPressureUp*","")]
        public double AWJDelayPressureUp { get; set; }
        [LISPName("*AWJDelayPressureDown*","")]
        public double AWJDelayPressureDown { get; set; }
        [LISPName("*AWJMarkingAbrasiveOn*","")]
        public double AWJMarkingAbrasiveOn { get; set; } = 1.1;
        [LISPName("*AWJMarkingAbrasiveOff*","")]
        public double AWJMarkingAbrasiveOff { get; set; } = 1.1;
        [LISPName("*AWJMarkingStartDelay*","")]
        public double AWJMarkingStartDelay { get; set; } = 1.1;
        [LISPName("*VacuumAssist*","")]
        public bool VacuumAssist { get; set; }
        [LISPName("*VacuumOnDelay*","")]
        public double VacuumOnDelay { get; set; }
        [LISPName("*AWJDelayPreLoad*","")]
        public double AbrasivePreLoad { get; set; }
        [LISPName("*AWJDelayWaterAbrasiveOn*","")]
        public double AWJDelayWaterAbrasiveOn { get; set; }
        [LISPName("*AWJDelayWaterAbrasiveOff*","")]
        public double AWJDelayWaterAbrasiveOff { get; set; }
        [LISPName("*AWJDelayAbrasiveWaterOn*","")]
        public double AWJDelayAbrasiveWaterOn { get; set; }
        [LISPName("*AWJDelayAbrasiveWaterOff*","")]
        public double AWJDelayAbrasiveWaterOff { get; set; }
        [LISPName("*AWJDelayAfterPiercing*","")]
        public double AWJDelayAfterPiercing { get; set; }
        [LISPName("*AWJDelayAfterCutting*","")]
        public double AWJDelayAfterCutting { get; set; }
        [LISPName("*AWJFlyingAbrasive*","")]
        public bool AWJFlyingAbrasive { get; set; }
        [LISPName("*WaterMaxPumpPressure*","")]
        public double WaterMaxPumpPressure { get; set; } = 6000;
        [LISPName("*WaterPumpOnOffCNC*","")]
        public bool WaterPumpOnOffCNC { get; set; }
        [LISPName("*WaterDelayAfterPiercing*","")]
        public double WaterDelayAfterPiercing { get; set; }
        [LISPName("*WaterDelayAfterCutting*","")]
        public double WaterDelayAfterCutting { get; set; }
        [LISPName("*WaterDelayExtra*","")]
        public double WaterDelayExtra { get; set; }
        /// <summary>
        /// Returns the stored choice mZaxisOption only while the flag paired with it is true (0
        /// with ZFixed, 1 with ZMovable, 2 with ZSensor, 3 with ZMeasure). Otherwise it returns the
        /// first true flag in that order, or 0 when none is set. For example, a stored 2 with
        /// ZSensor false and ZMovable true gives 1.
        /// </summary>
        [LISPName("*ZAxisOption*","")]
        public int ZAxisOption
        {
            get
            {
                if (ZFixed && mZaxisOption == 0)
                {
                    return 0;
                }
                else if (ZMovable && mZaxisOption == 1)
                {
                    return 1;
                }
                else if (ZSensor && mZaxisOption == 2)
                {
                    return 2;
                }
                else if (ZMeasure && mZaxisOption == 3)
                {
                    return 3;
                }
                else
                {
                    // Guess
                    if (ZFixed)
                    {
                        return 0;
                    }
                    else if (ZMovable)
                    {
                        return 1;
                    }
                    else if (ZSensor)
                    {
                        return 2;
                    }
                    else if (ZMeasure)
                    {
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            // The setter stores any value without checking it. Because Save writes the getter's
            // resolved value, a machine whose stored choice no longer matched its flags is
            // reloaded with the resolved choice.
            set
            {
                mZaxisOption = value;
            }
        }
        /// <summary>
        /// Private, so XmlSerializer does not write it; it reaches the machine file only through
        /// the ZAxisOption property.
        /// </summary>
        private int mZaxisOption;
        /// <summary>
        /// Routes to the per-process diameter chosen by Type. AWJ, WATER, PLASMA and GAS each have
        /// their own field, and every other machine type reads and writes LaserToolDiameter.
        /// Changing Type therefore changes which stored diameter is seen, without copying any
        /// value.
        /// </summary>
        [LISPName("*ToolDiameter*","")]
        public double ToolDiameter
        {
            get
            {
                if (Type == MachineType.AWJ)
                {
                    return AWJToolDiameter;
                }
                else if (Type == MachineType.WATER)
                {
                    return WaterToolDiameter;
                }
                else if (Type == MachineType.PLASMA)
                {
                    return PlasmaToolDiameter;
                }
                else if (Type == MachineType.GAS)
                {
                    return OxyfuelToolDiameter;
                }
                else
                {
                    return LaserToolDiameter;
                }
            }
            set
            {
                if (Type == MachineType.AWJ)
                {
                    AWJToolDiameter = value;
                }
                else if (Type == MachineType.WATER)
                {
                    WaterToolDiameter = value;
                }
                else if (Type == MachineType.PLASMA)
                {
                    PlasmaToolDiameter = value;
                }
                else if (Type == MachineType.GAS)
                {
                    OxyfuelToolDiameter = value;
                }
                else
                {
                    LaserToolDiameter = value;
                }
            }
        }
        /// <summary>
        /// Dispatches on Type exactly like ToolDiameter: each process keeps its own cost, and any
        /// type other than the four named ones uses LaserMachineCost.
        /// </summary>
        [LISPName("*MachineCost*","")]
        public double MachineCost
        {
            get
            {
                if (Type == MachineType.AWJ)
                {
                    return AWJMachineCost;
                }
                else if (Type == MachineType.WATER)
                {
                    return WaterMachineCost;
                }
                else if (Type == MachineType.PLASMA)
                {
                    return PlasmaMachineCost;
                }
                else if (Type == MachineType.GAS)
                {
                    return OxyfuelMachineCost;
                }
                else
                {
                    return LaserMachineCost;
                }
            }
            set
            {
                if (Type == MachineType.AWJ)
                {
                    AWJMachineCost = value;
                }
                else if (Type == MachineType.WATER)
                {
                    WaterMachineCost = value;
                }
                else if (Type == MachineType.PLASMA)
                {
                    PlasmaMachineCost = value;
                }
                else if (Type == MachineType.GAS)
                {
                    OxyfuelMachineCost = value;
                }
                else
                {
                    LaserMachineCost = value;
                }
            }
        }
        /// <summary>
        /// Only AWJ machines have a per-tool cost; every other type reports 0. The property has no
        /// setter, so the value is changed through AWJCostPerTool.
        /// </summary>
        public double CostPerTool
        {
            get {
                if (Type == MachineType.AWJ)
                {
                    return AWJCostPerTool;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Not assigned by the constructor, so the default of 1800 comes from the initializer.
        /// </summary>
        [LISPName("*ProductionTimePerYear*","")]
        public double ProductionTimePerYear { get; set; } = 1800;
        [LISPName("*AWJToolDiameter*","")]
        public double AWJToolDiameter { get; set; } = 1;
        [LISPName("*AWJAdditionalKerf*","")]
        public double AWJAdditionalKerf { get; set; } = 0;
        [LISPName("*AWJPressure*","")]
        public double AWJPressure { get; set; }
        [LISPName("*AWJOrifice*","")]
        public double AWJOrifice { get; set; }
        /// <summary>
        /// Has no LISP tag of its own; LISP sees only its name, through AWJAbrasiveQualityName. On
        /// Load, the final SetPar in SetupDefaultCutPars overwrites it from the selected set.
        /// </summary>
        public AbrasiveQuality AWJAbrasiveQuality { get; set; }
        [LISPName("*AWJAbrasiveQuality*","")]
        public string AWJAbrasiveQualityName
        {
            // Read-only, so it is not stored; it always reflects the current AWJAbrasiveQuality.
            get { return AWJAbrasiveQuality.Name; }
        }
        [LISPName("*AWJAbrasiveFlow*","")]
        public double AWJAbrasiveFlow { get; set; }
        [LISPName("*AWJMixingTube*","")]
        public double AWJMixingTube { get; set; }
        [LISPName("*SkipPressureInit*","")]
        public int SkipPressureInit { get; set; }
        [LISPName("*AWJStartPumpAuto*","")]
        public int AWJStartPumpAutoI { get; set; }
        [LISPName("*AWJStopPumpAuto*","")]
        public int AWJStopPumpAutoI { get; set; }
        [LISPName("*SkipPressureChanges*","")]
        public int SkipPressureChanges { get; set; }
        [LISPName("*SkipAbrasiveFlowChanges*","")]
        public int SkipAbrasiveFlowChanges { get; set; }
        [LISPName("*AWJMachineCost*","")]
        public double AWJMachineCost { get; set; } = 100;
        [LISPName("*AWJCostPerTool*","")]
        public double AWJCostPerTool { get; set; } = 10;
        [LISPName("*AWJAbrasiveCost*","")]
        public double AWJAbrasiveCost { get; set; } = 1;
        public int AWJSuperLow { get; set; } = 50;
        [LISPName("*WaterToolDiameter*","")]
        public double WaterToolDiameter { get; set; } = 0.2;
        [LISPName("*WaterPressure*","")]
        public double WaterPressure { get; set; } = 4100;
        [LISPName("*WaterHighSpeed*","")]
        public int WaterHighSpeed { get; set; } = 100;
        [LISPName("*WaterLowSpeed*","")]
        public int WaterLowSpeed { get; set; } = 100;
        [LISPName("*WaterMachineCost*","")]
        public double WaterMachineCost { get; set; } = 100;
        [LISPName("*PlasmaToolDiameter*","")]
        public double PlasmaToolDiameter { get; set; } = 3;
        [LISPName("*PlasmaHighSpeed*","")]
        public int PlasmaHighSpeed { get; set; } = 100;
        [LISPName("*PlasmaLowSpeed*","")]
        public int PlasmaLowSpeed { get; set; } = 100;
        [LISPName("*PlasmaMachineCost*","")]
        public double PlasmaMachineCost { get; set; } = 100;
        [LISPName("*OxyfuelToolDiameter*","")]
        public double OxyfuelToolDiameter { get; set; } = 3;
        [LISPName("*OxyfuelHighSpeed*","")]
        public int OxyfuelHighSpeed { get; set; } = 100;
        [LISPName("*OxyfuelLowSpeed*","")]
        public int OxyfuelLowSpeed { get; set; } = 100;
        [LISPName("*OxyfuelMachineCost*","")]
        public double OxyfuelMachineCost { get; set; } = 100;
        [LISPName("*LaserToolDiameter*","")]
        public double LaserToolDiameter { get; set; } = 0.2;
        [LISPName("*LaserSpeedOverride*","")]
        public int LaserSpeedOverride { get; set; } = 100;
        [LISPName("*LaserMachineCost*","")]
        public double LaserMachineCost { get; set; } = 100;
        [LISPName("*DefaultZeroCorner*","")]
        public SheetCorner DefaultZeroCorner { get; set; }
        [LISPName("*IgnoreSheets*","")]
        public bool IgnoreSheets { get; set; }
        [LISPName("*SerialProduction*","")]
        public int SerialProduction { get; set; }
        [LISPName("*SkipToolInit*","")]
        public int SkipToolInit { get; set; }
        [LISPName("*StopAfterFirstCut*","")]
        public int StopAfterFirstCut { get; set; }
        [LISPName("*StopAfterFirstPart*","")]
        public int StopAfterFirstPartI { get; set; }
        [LISPName("*AddComments*","")]
        public int AddCommentsI { get; set; }
        [LISPName("*ViewOutputFile*","")]
        public int ViewOutputFileI { get; set; }
        [LISPName("*DorrotraCNCSend*","")]
        public int DorrotraCNCSend { get; set; }
        [LISPName("*CheckPartDistance*","")]
        public bool CheckPartDistance { get; set; }
        [LISPName("*ShowSensoringInSimulation*","")]
        public bool ShowSensoringInSimulation { get; set; }
        [LISPName("*GoToParkPos*","")]
        public int UseParking { get; set; }
        [LISPName("*ParkPosX*","")]
        public double ParkingX { get; set; }
        [LISPName("*ParkPosY*","")]
        public double ParkingY { get; set; }
        [LISPName("*ServicePosX*","")]
        public double ServiceX { get; set; }
        [LISPName("*ServicePosY*","")]
        public double ServiceY { get; set; }
        [LISPName("*DrillByType*","")]
        public DrillMarkType DrillByType { get; set; }
        [LISPName("*DrillPriority*","")]
        public int DrillPriority { get; set; } = 1;
        [LISPName("*DrillLiftZ*","")]
        public int DrillLiftZI { get; set; }
        [LISPName("*DrillDiameter*","")]
        public double DrillDiameter { get; set; } = 4;
        [LISPName("*DrillLiftHeight*","")]
        public double DrillLiftHeight { get; set; } = 100;
        [LISPName("*DrillPneumatic*","")]
        public int DrillPneumatic { get; set; }
        [LISPName("*DrillingSensoring*","")]
        public int DrillSensoringMode { get; set; }
        [LISPName("*MarkingByType*","")]
        public DrillMarkType MarkingByType { get; set; }
        [LISPName("*MarkingPriority*","")]
        public int MarkingPriority { get; set; } = 2;
        [LISPName("*MarkingFlyingStartStop*","")]
        public int MarkingFlyingStartStopI { get; set; }
        [LISPName("*MarkingLiftZ*","")]
        public int MarkingLiftZI { get; set; }
        [LISPName("*MarkingLiftHeight*","")]
        public double MarkingLiftHeight { get; set; } = 100;
        [LISPName("*MarkingPneumatic*","")]
        public int MarkingPneumatic { get; set; }
        [LISPName("*MarkingInkjet*","")]
        public int MarkingInkjet { get; set; }
        [LISPName("*PiercingByType*","")]
        public DrillMarkType PiercingByType { get; set; }
        [LISPName("*PiercingPriority*","")]
        public int PiercingPriority { get; set; } = 3;
        [LISPName("*PiercingLiftZ*","")]
        public int PiercingLiftZI { get; set; }
        [LISPName("*PiercingLiftHeight*","")]
        public double PiercingLiftHeight { get; set; } = 100;
        [LISPName("*PiercingAlways*","")]
        public int PiercingAlways { get; set; }
        [LISPName("*PiercingPneumatic*","")]
        public int PiercingPneumatic { get; set; }
        [LISPName("*TAC*","")]
        public int TAC {get;set;}
        [LISPName("*VOC*","")]
        public int VOC {get;set;}
        [LISPName("*LAG*","")]
        public int LAG {get;set;}
        public bool TiltForward { get; set; }
        [LISPName("*TiltForwardMin*","")]
        public bool TiltForwardMin { get; set; }
        [LISPName("*CuttingLiftZ*","")]
        public int CuttingLiftZ { get; set; }
        [LISPName("*CuttingLiftHeight*","")]
        public double CuttingLiftHeight { get; set; } = 100;
        [LISPName("*CuttingLiftZParts*","")]
        public int CuttingLiftZParts { get; set; }
        [LISPName("*CuttingLiftHeightParts*","")]
        public double CuttingLiftHeightParts { get; set; } = 100;
        [LISPName("*CuttingPneumatic*","")]
        public int CuttingPneumatic { get; set; }
        /// <summary>
        /// Not assigned by the constructor, so the default of 1 comes from the initializer; the
        /// same holds for ShowOptions being true.
        /// </summary>
        [LISPName("*EndOfCutMode*","")]
        public int EndOfCutMode { get; set; } = 1;
        [LISPName("*Expert*","")]
        public bool SkipWarning { get; set; }
        [LISPName("*ShowOptions*","")]
        public bool ShowOptions { get; set; } = true;
        [LISPName("*OutputUseFixedFolder*","")]
        public bool OutputUseFixedFolder { get; set; } = true;
        [LISPName("*OutputFolder*","")]
        public string OutputFolder { get; set; } = "";
        [LISPName("*OutputMakeBackup*","")]
        public int OutputMakeBackupI { get; set; }
        [LISPName("*OutputBackupFolder*","")]
        public string OutputBackupFolder { get; set; }
        [LISPName("*ReportCreateAutomatically*","")]
        public bool ReportCreateAutomatically { get; set; }
        [LISPName("*ReportCreateAutomaticallyCost*","")]
        public bool ReportCreateAutomaticallyCost { get; set; }
        [LISPName("*ReportIncludePartDetails*","")]
        public bool ReportIncludePartDetails { get; set; }
        [LISPName("*ReportCreatePDF*","")]
        public bool ReportCreatePDF { get; set; }
        [LISPName("*ReportCreatePDFCost*","")]
        public bool ReportCreatePDFCost { get; set; }
        public bool ReportPrint { get; set; } //Whether we should print the post-report
        public bool ReportPrintCost { get; set; } //Whether we should print the cost-report
        /// <summary>
        /// The int counterparts tagged for LISP. Nothing in this class links them to the bool
        /// ReportPrint and ReportPrintCost, so each pair is stored separately.
        /// </summary>
        [LISPName("*ReportPrint*","")]
        public int IReportPrint //LSP
        {
            get;
            set;
        }
        [LISPName("*ReportPrintCost*","")]
        public int IReportPrintCost //LSP
        {
            get;
            set;
        }
        /// <summary>
        /// These flags decide where ReportFolder and ReportFolderCost are kept: in the per-user
        /// report configuration when set, and in the machine's own backing fields otherwise.
        /// </summary>
        public bool CostReportSaveLocally { get; set; }
        public bool PostReportSaveLocally { get; set; }
        /// <summary>
        /// Machine-local folders, used only while the matching SaveLocally flag is false. They are
        /// private, so the machine file receives whatever the public getters return, which is the
        /// per-user value while the flag is set.
        /// </summary>
        string _ReportFolder = "";
        string _ReportFolderCost = "";
        /// <summary>
        /// Reads and writes either the per-user UserConfig entry or _ReportFolder, chosen by
        /// PostReportSaveLocally at the time of the call. Switching the flag changes which value is
        /// seen but copies nothing. A new UserConfig is created and disposed on each access. Both
        /// branches of the setter store backslashes as forward slashes, so C:\Reports becomes
        /// C:/Reports.
        /// </summary>
        [LISPName("*ReportFolder*", "")]
        public string ReportFolder
        {
            get 
            {
                if (PostReportSaveLocally)
                {
                    using (UserConfig config = new UserConfig(DALVEREXConsoleCommand.axoemsreport, false, false))
                    {
                        return config.String(UserConfig.ReportFolder, DALVEREXConsoleCommand.ReportFolder);
                    }
                }
                else
                {
                    return _ReportFolder;
                }
            }
            set
            {
                if (PostReportSaveLocally)
                {
                    using (UserConfig config = new UserConfig(DALVEREXConsoleCommand.axoemsreport, false, false))
                    {
                        config[UserConfig.ReportFolder] = value.Replace('\\', '/');
                    }
                }
                else
                {
                    _ReportFolder = value.Replace('\\', '/');
                }
            }
        }
        /// <summary>
        /// Works like ReportFolder, but keyed on CostReportSaveLocally, with
        /// UserConfig.ReportFolderCost and _ReportFolderCost as its two locations.
        /// </summary>
        [LISPName("*ReportFolderCost*", "")]
        public string ReportFolderCost 
        {
            get
            {
                if (CostReportSaveLocally)
                {
                    using (UserConfig config = new UserConfig(DALVEREXConsoleCommand.axoemsreport, false, false))
                    {
                        return config.String(UserConfig.ReportFolderCost, DALVEREXConsoleCommand.ReportFolderCost);
                    }
                }
                else
                {
                    return _ReportFolderCost;
                }
            }
            set
            {
                if (CostReportSaveLocally)
                {
                    using (UserConfig config = new UserConfig(DALVEREXConsoleCommand.axoemsreport, false, false))
                    {
                        config[UserConfig.ReportFolderCost] = value.Replace('\\', '/');
                    }
                }
                else
                {
                    _ReportFolderCost = value.Replace('\\', '/');
                }
            }
        }
        [LISPName("*ReportMakeBackup*","")]
        public bool ReportMakeBackup { get; set; }
        [LISPName("*ReportMakeBackupCost*","")]
        public bool ReportMakeBackupCost { get; set; }
        [LISPName("*ReportBackupFolder*","")]
        public string ReportBackupFolder { get; set; }
        [LISPName("*ReportBackupFolderCost*","")]
        public string ReportBackupFolderCost { get; set; }
        [LISPName("*ReportSameAsNC*","")]
        public bool ReportSameAsNC { get; set; }
        [LISPName("*ReportSameAsNCCost*","")]
        public bool ReportSameAsNCCost { get; set; }
        [LISPName("*ReportPostTemplate*","")]
        public string ReportPostTemplate { get; set; } = "POST_REPORT_TEMPLATE";
        [LISPName("*ReportCostTemplate*","")]
        public string ReportCostTemplate { get; set; } = "COST_REPORT_TEMPLATE";

        /// <summary>
        /// Adds the machine's process values to a report under fixed keys: name, pressure, abrasive
        /// flow, mixing tube, orifice, abrasive quality and tool diameter. For pressure and
        /// abrasive flow, the material's selected thickness picks the source: when its matching
        /// ByMachine flag is set, the machine's own value is reported; otherwise the thickness's
        /// value is reported. mat must have a SelectedThickness.
        /// </summary>
        public void Report2(global::DORROTRA.Report2.DORROTRAReport2 report, Material2 mat)
        {
            report.AddString("E1068", this.Name, "");

            if (!mat.SelectedThickness.AWJCuttingPressureByMachine)
            {
                report.AddDouble("E1011", mat.SelectedThickness.AWJCuttingPressure, DALVEREX.DORROTRA.UnitType.Bar, DALVEREX.DORROTRA.UnitType.PoundsPerSquareInch, 0, 0, true, true);
            }
            else
            {
                // Given in bar with psi as the second unit. When the machine supplies the
                // pressure, water machines report WaterPressure and every other type reports
                // AWJPressure.
                if (this.Type == MachineType.WATER)
                {
                    report.AddDouble("E1011", WaterPressure, DALVEREX.DORROTRA.UnitType.Bar, DALVEREX.DORROTRA.UnitType.PoundsPerSquareInch, 0, 0, true, true);
                }
                else
                {
                    report.AddDouble("E1011", AWJPressure, DALVEREX.DORROTRA.UnitType.Bar, DALVEREX.DORROTRA.UnitType.PoundsPerSquareInch, 0, 0, true, true);
                }
            }
            // Flow is given in grams per minute with US pounds per minute as the second unit.
            if (mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine)
            {
                report.AddDouble("E1127", AWJAbrasiveFlow, DALVEREX.DORROTRA.UnitType.Gram, DALVEREX.DORROTRA.UnitType.Minute, DALVEREX.DORROTRA.UnitType.USPound, DALVEREX.DORROTRA.UnitType.Minute, 1, 2, true, true);
            }
            else
            {
                report.AddDouble("E1127", mat.SelectedThickness.AWJCuttingAbrasiveFlow, DALVEREX.DORROTRA.UnitType.Gram, DALVEREX.DORROTRA.UnitType.Minute, DALVEREX.DORROTRA.UnitType.USPound, DALVEREX.DORROTRA.UnitType.Minute, 1, 2, true, true);
            }
            // The mixing tube is shown in millimetres, followed by thousandths of an inch (the
            // value divided by 25.4 mm per inch, times 1000): 1.016 mm gives 40.
            string s1 = Format.RealToString(AWJMixingTube, 3, true);
            string s2 = Format.RealToString(AWJMixingTube / 25.4 * 1000, 0, false);
            report.AddString("E1122", s1 + " (" + s2 + ")", "");
            s1 = Format.RealToString(AWJOrifice, 3, true);
            // An orifice below 0.1 mm keeps one decimal in the inch figure, and larger ones keep
            // none: 0.33 mm is about 12.99 and is written without decimals, while 0.081 mm, about
            // 3.19, keeps one decimal.
            s2 = Format.RealToString(AWJOrifice / 25.4 * 1000, AWJOrifice < 0.1 ? 1 : 0, false);
            report.AddString("E1093", s1 + " (" + s2 + ")", "");
            // The quality is shown by name, with its Value in parentheses at two decimals.
            report.AddString("E1081", AWJAbrasiveQuality.Name + " (" + Format.RealToString(AWJAbrasiveQuality.Value, 2, false) + ")", "");
            // ToolDiameter resolves through Type, so a plasma machine reports PlasmaToolDiameter
            // here even though the orifice, tube and abrasive lines above show AWJ values.
            report.AddDouble("E1079", this.ToolDiameter, DALVEREX.DORROTRA.UnitType.Millimeter, DALVEREX.DORROTRA.UnitType.Inch, 2, 3, true, true, "Tool diameter:");
            }

        #endregion //Machine End

        #region Save and load machines

        /// <summary>
        /// The machine name with all characters that are invalid in file names replaced by '_'.
        /// </summary>
        public string FileName
        {
            get
            {
                string fname = Name;
                // Each character that is invalid on the current platform is replaced in turn, so
                // "Saw/2" becomes "Saw_2"; an empty Name gives an empty string.
                foreach (char ic in System.IO.Path.GetInvalidFileNameChars())
                {
                    fname = fname.Replace(ic, '_');
                }
                return fname;
            }
        }

        /// <summary>
        /// Save this machine onto disk. Stores in the shared path + "Machines\\" + name + ".IMD".
        /// </summary>
        /// <returns>True on success, false if there was an error.</returns>
        public bool Save()
        {
            // The serializer is built from the runtime type, so an instance of a derived class
            // would be written with that class's members.
            XmlSerializer mySerializer = new XmlSerializer(this.GetType());
            // Sanitizes the name the same way as FileName, so the file is named after FileName;
            // Load, by contrast, uses its argument unchanged.
            string fname = Name;
            foreach (char ic in System.IO.Path.GetInvalidFileNameChars())
            {
                fname = fname.Replace(ic, '_');
            }
            string target = CoreAPI.PathShared + "Machines\\" + fname + ".IMD";
            // Creates the Machines folder if it is absent, and does nothing if it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // FileMode.Create replaces any existing file with this name as soon as the stream
            // opens.
            FileStream myFileStream = new FileStream(target, FileMode.Create);
            try
            {
                mySerializer.Serialize(myFileStream, this);
            }
            catch
            {
                // Any serialization exception is caught here after the stream is closed, so the
                // caller sees only false.
                myFileStream.Close();
                return false;
            }
            myFileStream.Close();
            return true;
        }

        /// <summary>
        /// Load a machine from disk.
        /// </summary>
        /// <param name="fname">The name of the file to load.</param>
        /// <returns>The new machine instance, or null if there was an error.</returns>
        public static Machine2 Load(string fname)
        {
            // fname is the bare machine name, without folder or extension, and is used
            // unsanitized. A missing file returns null without any message.
            string target = CoreAPI.PathShared + "Machines\\" + fname + ".IMD";
            if (!File.Exists(target))
            {
                return null;
            }
            try
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(Machine2));
                FileStream myFileStream = new FileStream(target, FileMode.Open);
                // This instance is used only to count the constructor's default list entries and
                // is then replaced by the deserialized machine. XmlSerializer also runs the
                // constructor and appends the file's entries after those defaults, so the same
                // counts (6, 7 and 2 with the current constructor) are removed from the front of
                // each list. A list with no stored entries ends up empty.
                Machine2 result = new Machine2();
                int orifSize = result.AWJAvailableOrifices.Count;
                int tubeSize = result.AWJAvailableMixingTubes.Count;
                int qualSize = result.AWJAvailableQualities.Count;
                result = mySerializer.Deserialize(myFileStream) as Machine2;
                result.AWJAvailableOrifices.RemoveRange(0, orifSize);
                result.AWJAvailableMixingTubes.RemoveRange(0, tubeSize);
                result.AWJAvailableQualities.RemoveRange(0, qualSize);
                if (result.SpeedMode == SpeedMode.NoSpeed)
                {
                    result.SpeedMode = SpeedMode.FixedSpeed;
                }
                // Raises HeadMinTilt to at least 0.005, while the constructor's default is 0.05.
                if (result.HeadMinTilt < 0.005)
                {
                    result.HeadMinTilt = 0.005;
                }
                myFileStream.Close();
                // Name is overwritten with fname, so a machine saved as "Saw/2" (file Saw_2.IMD)
                // comes back named Saw_2.
                result.Name = fname;
                // Runs after all stored values are in place, because the built-in sets copy the
                // machine's current diameters and kerf, and the call ends by reselecting CutPar
                // through SetPar.
                SetupDefaultCutPars(result);
                // Sharp-corner radius options are switched off on every load, whatever the file
                // stored.
                result.AddRadius = false;
                result.AddRadiusOutside = false;
                // Fills the unset -1 from PPFileByDrawing, so a file with PPFileByDrawing true and
                // no stored PPOutputFilename loads with 1.
                if (result.PPOutputFilename == -1)
                {
                    if (result.PPFileByDrawing)
                    {
                        result.PPOutputFilename = 1;
                    }
                    else
                    {
                        result.PPOutputFilename = 2;
                    }
                }
                result.HeadDef = null;
                return result;
            }
            catch (Exception ex)
            {
                // Any failure, including one inside SetupDefaultCutPars, shows a message box with
                // the path and the exception text, then falls through to return null.
                System.Windows.Forms.MessageBox.Show("Could not read file " + target + "\n\n" + ex.Message + ")");
            }
            return null;
        }

        /// <summary>
        /// Load a machine template into the current drawing.
        /// </summary>
        /// <param name="fname">The file name of the template.</param>
        public static void LoadMachineTemplate(string fname)
        {
            // The drawing's Modified flag is saved first and restored on both exits, so showing or
            // removing the template does not by itself mark the drawing as changed.
            bool modified = CoreAPI.CurrentDrawing.Modified;
            // An empty or missing template path means no template: the entities on CAMMACHINELAYER
            // are removed, and the layer itself is erased when it belongs to the current drawing.
            if (fname == "" || !File.Exists(fname))
            {
                LinkListNode<Layer> layiter = CoreAPI.CurrentDrawing.FindLayer("CAMMACHINELAYER");
                if (layiter != null)
                {
                    EliminateLayerDependencies(layiter);
                    if (layiter.Data.Drawing == CoreAPI.CurrentDrawing)
                    {
                        CoreAPI.CurrentDrawing.EraseLayer(layiter);
                    }
                }
                CoreAPI.CurrentDrawing.Modified = modified;
                return;
            }
            // An existing layer is emptied and reused; otherwise it is created with the foreground
            // colour. Either way, it is locked before the template is inserted.
            LinkListNode<Layer> tempit = CoreAPI.CurrentDrawing.FindLayer("CAMMACHINELAYER");
            if (tempit != null)
            {
                EliminateLayerDependencies(tempit);
            }
            else
            {
                tempit = CoreAPI.CurrentDrawing.AddLayer(new Layer("CAMMACHINELAYER", CadColor.Foreground), true);
            }
            tempit.Data.Locked = true;
            // A fresh GUID as the block name makes the inserted block unique, so the traversal
            // below picks out only the inserts of this template.
            string blockname = Guid.NewGuid().ToString();
            // Matching inserts are moved onto the template layer and deselected only when the
            // insertion succeeds; if it fails, the layer stays, emptied and locked.
            if (CoreAPI.InsertFile(fname, blockname, Point2d.Origo, false, false, false, false))
            {
                // Only model space is traversed, and every insert there that references the new
                // block is moved.
                CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate(LinkListNode<Entity> eiter)
                {
                    DALVEREX.DORROTRA.EntityInsert insert = eiter.Data as DALVEREX.DORROTRA.EntityInsert;
                    if (insert != null && insert.ReferencedBlock.Data.Name == blockname)
                    {
                        eiter.Data.Layer = tempit;
                        eiter.Data.Selected = false;
                    }
                });
            }
            CoreAPI.CurrentDrawing.Modified = modified;
        }

        /// <summary>
        /// Eliminate all entities which belong to the input layer. If the layer is in model space, erase it. 
        /// If the layer is in a block, move the entities to layer 0.
        /// </summary>
        /// <param name="layiter">The layer to erase.</param>
        private static void EliminateLayerDependencies(LinkListNode<Layer> layiter)
        {
            // Layer 0 is refused with a message box, because entities inside blocks are moved onto
            // it below.
            Drawing current = CoreAPI.CurrentDrawing;
            if (layiter == current.Layer0)
            {
                System.Windows.Forms.MessageBox.Show("Assertion failed. Trying to erase layer 0");
                return;
            }
            // Visits every block definition, model space included, since entities on the layer can
            // sit in any of them.
            for (LinkListNode<BlockDefinition> biter = current.Blocks.First; biter != null; biter = biter.Next)
            {
                LinkListNode<Entity> eiter = biter.Data.Entities.First;
                while (eiter != null)
                {
                    // In model space the entity is erased; the next node is taken before erasing
                    // so the walk can continue from it.
                    if (biter == current.ModelSpace)
                    {
                        if (eiter.Data.Layer == layiter)
                        {
                            // Erase
                            LinkListNode<Entity> next = eiter.Next;
                            current.EraseEntity(eiter);
                            eiter = next;
                        }
                        else
                        {
                            eiter = eiter.Next;
                        }
                    }
                    else
                    {
                        // Inside other blocks the entity is kept but replaced by a copy on layer
                        // 0, so the block's contents survive the layer's removal.
                        if (eiter.Data.Layer == layiter)
                        {
                            // Replace
                            Entity temp = eiter.Data.Copy();
                            temp.Layer = current.Layer0;
                            CoreAPI.ReplaceEntity(current, eiter, temp);
                        }
                        eiter = eiter.Next;
                    }
                }
            }
        }

        /// <summary>
        /// Determine if a value exists in a list of doubles.
        /// </summary>
        /// <param name="l">The list of doubles.</param>
        /// <param name="val">The input value to search for.</param>
        /// <returns>True if the value exists somewhere in the list. Equality is determined
        /// by the Calc.Equals function.</returns>
        private static bool ValueExists(List<double> l, double val)
        {
            // Linear scan that returns at the first element Calc.Equals accepts; an empty list
            // gives false.
            for (int i = 0; i < l.Count; ++i)
            {
                if (Calc.Equals(l[i], val))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes sure the machine has the three built-in parameter sets with their fixed values,
        /// removes every other locked set, and reselects a valid CutPar. Each built-in set takes
        /// the machine's current tool diameters and AWJAdditionalKerf, plus a fixed 3600 and
        /// GMAGarnet80. Called from Load after the stored values are in place.
        /// </summary>
        private static void SetupDefaultCutPars(Machine2 mac)
        {
            // The numbers before and after the abrasive are written in thousandths and scaled by
            // 1e-3: 254 * 1e-3 is 0.254, a size in Orifices, and 762 * 1e-3 is 0.762, a size in
            // Tubes, with 350 between them.
            CuttingParameters defIpcMed = new CuttingParameters(
                                                            "On arrival MED",
                                                            mac.AWJToolDiameter,
                                                            mac.AWJAdditionalKerf,
                                                            3600,
                                                            254 * 1e-3,
                                                            AbrasiveQuality.GMAGarnet80,
                                                            350,
                                                            762 * 1e-3,
                                                            mac.WaterToolDiameter,
                                                            mac.WaterPressure,
                                                            mac.PlasmaToolDiameter,
                                                            mac.OxyfuelToolDiameter,
                                                            mac.LaserToolDiameter,
                                                            false, true, 1
                                                            );
            // Differs from "On arrival MED" only in its name, its larger scaled sizes (0.356 and
            // 1.016), 450 instead of 350, and its final number, 2.
            CuttingParameters defMid = new CuttingParameters(
                                                            "On arrival PMD",
                                                            mac.AWJToolDiameter,
                                                            mac.AWJAdditionalKerf,
                                                            3600,
                                                            356 * 1e-3,
                                                            AbrasiveQuality.GMAGarnet80,
                                                            450,
                                                            1016 * 1e-3,
                                                            mac.WaterToolDiameter,
                                                            mac.WaterPressure,
                                                            mac.PlasmaToolDiameter,
                                                            mac.OxyfuelToolDiameter,
                                                            mac.LaserToolDiameter,
                                                            false, true, 2);
            // Same as "On arrival PMD" except for its name, its first scaled size of 0.33 and its
            // final number, 3.
            CuttingParameters defIpc = new CuttingParameters(
                                                            "Production mode",
                                                            mac.AWJToolDiameter,
                                                            mac.AWJAdditionalKerf,
                                                            3600,
                                                            330 * 1e-3,
                                                            AbrasiveQuality.GMAGarnet80,
                                                            450,
                                                            1016 * 1e-3,
                                                            mac.WaterToolDiameter,
                                                            mac.WaterPressure,
                                                            mac.PlasmaToolDiameter,
                                                            mac.OxyfuelToolDiameter,
                                                            mac.LaserToolDiameter,
                                                            false, true, 3);
            //Update machine
            bool IPCMedSet = false;
            // IPCSlowSet tracks defMid and IPCFastSet tracks defIpc. Names are compared
            // case-sensitively here, unlike in SetPar.
            bool IPCSlowSet = false;
            bool IPCFastSet = false;
            List<CuttingParameters> changes = new List<CuttingParameters>();
            // Each stored entry with a built-in name is replaced by the fresh default, so edits to
            // those sets do not survive a load. p still holds the stored entry, so the Locked test
            // below sees its original flag.
            for (int i = 0; i < mac.CutPars.Count; ++i)
            {
                CuttingParameters p = mac.CutPars[i];
                if (p.Name == defIpcMed.Name)
                {
                    IPCMedSet = true;
                    mac.CutPars[i] = defIpcMed;
                }
                if (p.Name == defMid.Name)
                {
                    IPCSlowSet = true;
                    mac.CutPars[i] = defMid;
                }
                if (p.Name == defIpc.Name)
                {
                    IPCFastSet = true;
                    mac.CutPars[i] = defIpc;
                }
                // Locked entries with any other name are collected here and removed after the
                // loop, so the indexed walk is not disturbed.
                if (p.Locked)
                {
                    if (p.Name != defIpcMed.Name &&
                        p.Name != defMid.Name &&
                        p.Name != defIpc.Name)
                    {
                        changes.Add(p);
                    }
                }
            }
            foreach (CuttingParameters p in changes)
            {
                mac.CutPars.Remove(p);
            }
            // Missing built-ins are appended in the order MED, Production mode, PMD, so afterwards
            // the list always has at least three entries.
            if (!IPCMedSet)
            {
                mac.CutPars.Add(defIpcMed);
            }
            if (!IPCFastSet)
            {
                mac.CutPars.Add(defIpc);
            }
            if (!IPCSlowSet)
            {
                mac.CutPars.Add(defMid);
            }
            // Reselects the stored CutPar, which copies its values into the machine. If that name
            // no longer exists, for example because it named a removed locked set, the first entry
            // is selected instead, and that name always matches an entry.
            if (!mac.SetPar(mac.CutPar))
            {
                mac.SetPar(mac.CutPars[0].Name);
            }
        }

        /// <summary>
        /// Lets a machine show as its name wherever it is converted to text, such as in a WinForms
        /// list control.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion Save and load machines
    }
}
