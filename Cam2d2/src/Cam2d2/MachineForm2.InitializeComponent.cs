/*
 * Builds the form's controls from localized resources and wires their event handlers, then
 * continues setup through four further part methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DALVEREX;

namespace Cam2d2
{
    public partial class MachineForm2 : System.Windows.Forms.Form, DALVEREX.DORROTRA.IHelpIDOverride
    {

        #region InitializeComponent
        /// <summary>
        /// Creates all controls and suspends their layouts before setting any properties.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineForm2));
            this.panel11 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.AWJAbrasiveQualities = new System.Windows.Forms.CheckedListBox();
            this.RemoveQuality = new System.Windows.Forms.Button();
            this.AddQuality = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.AbrasiveFlowVariable = new System.Windows.Forms.RadioButton();
            this.AbrasiveFlowHighAndLow = new System.Windows.Forms.RadioButton();
            this.AbrasiveFlowManually = new System.Windows.Forms.RadioButton();
            this.panel3 = new System.Windows.Forms.Panel();
            this.AWJMixingTubes = new System.Windows.Forms.CheckedListBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.AWJOrifices = new System.Windows.Forms.CheckedListBox();
            this.AWJMinAbrasive = new DALVEREX.DORROTRA.UniEdit();
            this.label97 = new System.Windows.Forms.Label();
            this.PumpOnOffCNC = new System.Windows.Forms.CheckBox();
            this.label98 = new System.Windows.Forms.Label();
            this.PumpPressureCNC0 = new System.Windows.Forms.RadioButton();
            this.AWJMaxAbrasive = new DALVEREX.DORROTRA.UniEdit();
            this.PumpPressureCNC1 = new System.Windows.Forms.RadioButton();
            this.PumpPressureCNC2 = new System.Windows.Forms.RadioButton();
            this.panel28 = new System.Windows.Forms.Panel();
            this.BleedOut0 = new System.Windows.Forms.RadioButton();
            this.BleedOut1 = new System.Windows.Forms.RadioButton();
            this.AWJPressureLoss = new DALVEREX.DORROTRA.UniEdit();
            this.AWJMinPumpPressure = new DALVEREX.DORROTRA.UniEdit();
            this.AWJMaxPumpPressure = new DALVEREX.DORROTRA.UniEdit();
            this.AWJPumpSize = new DALVEREX.DORROTRA.UniEdit();
            this.label96 = new System.Windows.Forms.Label();
            this.label68 = new System.Windows.Forms.Label();
            this.WaterAbrasiveSeparateCodes = new System.Windows.Forms.CheckBox();
            this.label55 = new System.Windows.Forms.Label();
            this.label54 = new System.Windows.Forms.Label();
            this.AWJSpeedFactor = new DALVEREX.DORROTRA.UniEdit();
            this.label49 = new System.Windows.Forms.Label();
            this.label53 = new System.Windows.Forms.Label();
            this.label50 = new System.Windows.Forms.Label();
            this.Laser = new System.Windows.Forms.RadioButton();
            this.Oxyfuel = new System.Windows.Forms.RadioButton();
            this.Plasma = new System.Windows.Forms.RadioButton();
            this.Water = new System.Windows.Forms.RadioButton();
            this.AWJ = new System.Windows.Forms.RadioButton();
            this.label95 = new System.Windows.Forms.Label();
            this.label65 = new System.Windows.Forms.Label();
            this.panel14 = new System.Windows.Forms.Panel();
            this.IncrementalCircleCenter = new System.Windows.Forms.RadioButton();
            this.AbsoluteCircleCenter = new System.Windows.Forms.RadioButton();
            this.label32 = new System.Windows.Forms.Label();
            this.label40 = new System.Windows.Forms.Label();
            this.label41 = new System.Windows.Forms.Label();
            this.label42 = new System.Windows.Forms.Label();
            this.label43 = new System.Windows.Forms.Label();
            this.DivideLongObjects = new System.Windows.Forms.CheckBox();
            this.label44 = new System.Windows.Forms.Label();
            this.button4 = new System.Windows.Forms.Button();
            this.FileExtension = new System.Windows.Forms.TextBox();
            this.label39 = new System.Windows.Forms.Label();
            this.label38 = new System.Windows.Forms.Label();
            this.MaxNameLength = new System.Windows.Forms.NumericUpDown();
            this.FilePrefix = new System.Windows.Forms.TextBox();
            this.label37 = new System.Windows.Forms.Label();
            this.Postprocessor = new System.Windows.Forms.ComboBox();
            this.SuggestNumber = new System.Windows.Forms.RadioButton();
            this.SuggestDrawing = new System.Windows.Forms.RadioButton();
            this.label34 = new System.Windows.Forms.Label();
            this.label93 = new System.Windows.Forms.Label();
            this.label92 = new System.Windows.Forms.Label();
            this.SpeedInterpolationMachine = new System.Windows.Forms.RadioButton();
            this.SpeedInterpolationCNC = new System.Windows.Forms.RadioButton();
            this.FixedSpeed = new System.Windows.Forms.RadioButton();
            this.label89 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.panel17 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.DrillToolPos = new System.Windows.Forms.NumericUpDown();
            this.panel25 = new System.Windows.Forms.Panel();
            this.DrillOffsetController = new System.Windows.Forms.RadioButton();
            this.DrillOffsetCNC = new System.Windows.Forms.RadioButton();
            this.DrillOnAll = new System.Windows.Forms.RadioButton();
            this.DrillOnFirst = new System.Windows.Forms.RadioButton();
            this.label78 = new System.Windows.Forms.Label();
            this.DrillZOffset = new DALVEREX.DORROTRA.UniEdit();
            this.DrillAdjustableOffsets = new System.Windows.Forms.CheckBox();
            this.label62 = new System.Windows.Forms.Label();
            this.DrillingExtraDelay = new DALVEREX.DORROTRA.UniEdit();
            this.label26 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.DrillXOffset = new DALVEREX.DORROTRA.UniEdit();
            this.DrillYOffset = new DALVEREX.DORROTRA.UniEdit();
            this.HasDrillingTools = new System.Windows.Forms.CheckBox();
            this.panel16 = new System.Windows.Forms.Panel();
            this.label24 = new System.Windows.Forms.Label();
            this.InkjetSpeed = new DALVEREX.DORROTRA.UniEdit();
            this.label18 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.MarkingLabelHeight = new DALVEREX.DORROTRA.UniEdit();
            this.label17 = new System.Windows.Forms.Label();
            this.MarkToolPos = new System.Windows.Forms.NumericUpDown();
            this.MarkingLabelDir = new System.Windows.Forms.ComboBox();
            this.MarkingSelectFontBtn = new System.Windows.Forms.Button();
            this.panel33 = new System.Windows.Forms.Panel();
            this.MarkingOffsetController = new System.Windows.Forms.RadioButton();
            this.MarkingOffsetCNC = new System.Windows.Forms.RadioButton();
            this.MarkingFontLabel = new System.Windows.Forms.Label();
            this.label77 = new System.Windows.Forms.Label();
            this.MarkZOffset = new DALVEREX.DORROTRA.UniEdit();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.MarkXOffset = new DALVEREX.DORROTRA.UniEdit();
            this.MarkYOffset = new DALVEREX.DORROTRA.UniEdit();
            this.panel12 = new System.Windows.Forms.Panel();
            this.MarkingSpecial = new System.Windows.Forms.CheckBox();
            this.MarkingCuttingTool = new System.Windows.Forms.CheckBox();
            this.FixedZAxis = new System.Windows.Forms.CheckBox();
            this.panel27 = new System.Windows.Forms.Panel();
            this.ZPiercingSensor = new System.Windows.Forms.CheckBox();
            this.ByHeightSensor1 = new System.Windows.Forms.RadioButton();
            this.ByHeightSensor2 = new System.Windows.Forms.RadioButton();
            this.ByHeightSensor3 = new System.Windows.Forms.RadioButton();
            this.panel20 = new System.Windows.Forms.Panel();
            this.panel26 = new System.Windows.Forms.Panel();
            this.ZPiercingCNC = new System.Windows.Forms.CheckBox();
            this.NumberOfZAxis = new System.Windows.Forms.NumericUpDown();
            this.lbl3 = new System.Windows.Forms.Label();
            this.lbl2 = new System.Windows.Forms.Label();
            this.lbl4 = new System.Windows.Forms.Label();
            this.ZAxisSpeed = new DALVEREX.DORROTRA.UniEdit();
            this.ZAxisAcceleration = new DALVEREX.DORROTRA.UniEdit();
            this.MovableZ3 = new System.Windows.Forms.RadioButton();
            this.MovableZ2 = new System.Windows.Forms.RadioButton();
            this.MovableZ1 = new System.Windows.Forms.RadioButton();
            this.lbl1 = new System.Windows.Forms.Label();
            this.MovableZAxis = new System.Windows.Forms.CheckBox();
            this.ZAxisPneumaticStroke = new System.Windows.Forms.CheckBox();
            this.panel19 = new System.Windows.Forms.Panel();
            this.label172 = new System.Windows.Forms.Label();
            this.ZMeasureStartDistance = new DALVEREX.DORROTRA.UniEdit();
            this.MeasureOffsetbyCNC = new System.Windows.Forms.RadioButton();
            this.MeasureOffsetbyController = new System.Windows.Forms.RadioButton();
            this.label76 = new System.Windows.Forms.Label();
            this.ZMeasureYOffset = new DALVEREX.DORROTRA.UniEdit();
            this.label75 = new System.Windows.Forms.Label();
            this.ZMeasureXOffset = new DALVEREX.DORROTRA.UniEdit();
            this.ZMeasureMaxPoints = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.label79 = new System.Windows.Forms.Label();
            this.ZAxisMeasure = new System.Windows.Forms.CheckBox();
            this.ZAxisSensor = new System.Windows.Forms.CheckBox();
            this.panel15 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.CoordinateToFirst = new System.Windows.Forms.RadioButton();
            this.CoordinateToUsed = new System.Windows.Forms.RadioButton();
            this.label9 = new System.Windows.Forms.Label();
            this.ClosestToolSpacing = new System.Windows.Forms.CheckBox();
            this.AutomaticToolSelection = new System.Windows.Forms.CheckBox();
            this.MovingSpeed = new DALVEREX.DORROTRA.UniEdit();
            this.MaxToolDistance = new DALVEREX.DORROTRA.UniEdit();
            this.label8 = new System.Windows.Forms.Label();
            this.ToolDistance = new DALVEREX.DORROTRA.UniEdit();
            this.label11 = new System.Windows.Forms.Label();
            this.ParkNonUsedTools = new System.Windows.Forms.CheckBox();
            this.ManualMovableToolDistance = new System.Windows.Forms.RadioButton();
            this.MinToolDistance = new DALVEREX.DORROTRA.UniEdit();
            this.label10 = new System.Windows.Forms.Label();
            this.CNCMovableToolDistance = new System.Windows.Forms.RadioButton();
            this.label7 = new System.Windows.Forms.Label();
            this.NumberOfTools = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.panel18 = new System.Windows.Forms.Panel();
            this.button5 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox13 = new System.Windows.Forms.GroupBox();
            this.pictureBox10 = new System.Windows.Forms.PictureBox();
            this.SimWidth = new DALVEREX.DORROTRA.UniEdit();
            this.label150 = new System.Windows.Forms.Label();
            this.SimTop = new DALVEREX.DORROTRA.UniEdit();
            this.label146 = new System.Windows.Forms.Label();
            this.SimBottom = new DALVEREX.DORROTRA.UniEdit();
            this.label147 = new System.Windows.Forms.Label();
            this.SimRight = new DALVEREX.DORROTRA.UniEdit();
            this.label148 = new System.Windows.Forms.Label();
            this.SimLeft = new DALVEREX.DORROTRA.UniEdit();
            this.label149 = new System.Windows.Forms.Label();
            this.SimHeight = new DALVEREX.DORROTRA.UniEdit();
            this.label145 = new System.Windows.Forms.Label();
            this.SimUse = new System.Windows.Forms.CheckBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.ClampTop = new DALVEREX.DORROTRA.UniEdit();
            this.label103 = new System.Windows.Forms.Label();
            this.ClampBottom = new DALVEREX.DORROTRA.UniEdit();
            this.label102 = new System.Windows.Forms.Label();
            this.ClampRight = new DALVEREX.DORROTRA.UniEdit();
            this.label101 = new System.Windows.Forms.Label();
            this.ClampLeft = new DALVEREX.DORROTRA.UniEdit();
            this.label100 = new System.Windows.Forms.Label();
            this.UseClamps = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.GridVer = new System.Windows.Forms.RadioButton();
            this.GridHor = new System.Windows.Forms.RadioButton();
            this.GridDist = new DALVEREX.DORROTRA.UniEdit();
            this.label13 = new System.Windows.Forms.Label();
            this.AxisDirection = new System.Windows.Forms.ComboBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.SwapG2G3 = new System.Windows.Forms.CheckBox();
            this.SizeInX = new DALVEREX.DORROTRA.UniEdit();
            this.BarLength = new DALVEREX.DORROTRA.UniEdit();
            this.SizeInY = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.ToolOutsideDiameter = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.ZSensorToZero = new System.Windows.Forms.CheckBox();
            this.label105 = new System.Windows.Forms.Label();
            this.ZAxisZero = new System.Windows.Forms.ComboBox();
            this.MaxZAxisMovement = new DALVEREX.DORROTRA.UniEdit();
            this.ZMinMovement = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.panel10 = new System.Windows.Forms.Panel();
            this.label123 = new System.Windows.Forms.Label();
            this.SpecialToolPos = new System.Windows.Forms.NumericUpDown();
            this.panel13 = new System.Windows.Forms.Panel();
            this.SpecialOffsetController = new System.Windows.Forms.RadioButton();
            this.SpecialOffsetCNC = new System.Windows.Forms.RadioButton();
            this.label126 = new System.Windows.Forms.Label();
            this.SpecialZOffset = new DALVEREX.DORROTRA.UniEdit();
            this.label127 = new System.Windows.Forms.Label();
            this.label128 = new System.Windows.Forms.Label();
            this.SpecialXOffset = new DALVEREX.DORROTRA.UniEdit();
            this.SpecialYOffset = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.ClampLinearFeed = new System.Windows.Forms.CheckBox();
            this.label171 = new System.Windows.Forms.Label();
            this.AxisAcceleration = new DALVEREX.DORROTRA.UniEdit();
            this.button14 = new System.Windows.Forms.Button();
            this.EnableCentripital = new System.Windows.Forms.CheckBox();
            this.label36 = new System.Windows.Forms.Label();
            this.Centripital = new DALVEREX.DORROTRA.UniEdit();
            this.MaxSpeedSecondary = new DALVEREX.DORROTRA.UniEdit();
            this.RapidSpeed = new DALVEREX.DORROTRA.UniEdit();
            this.MaxSpeedPrimary = new DALVEREX.DORROTRA.UniEdit();
            this.Acceleration = new DALVEREX.DORROTRA.UniEdit();
            this.MaxCuttingSpeed = new DALVEREX.DORROTRA.UniEdit();
            this.MinCuttingSpeed = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage8 = new System.Windows.Forms.TabPage();
            this.SuggestSheet = new System.Windows.Forms.RadioButton();
            this.groupBox14 = new System.Windows.Forms.GroupBox();
            this.UseDorrotra1 = new System.Windows.Forms.RadioButton();
            this.UseDorrotra2 = new System.Windows.Forms.RadioButton();
            this.label121 = new System.Windows.Forms.Label();
            this.Encoding = new System.Windows.Forms.ComboBox();
            this.DecimalsSpeedTimes = new System.Windows.Forms.NumericUpDown();
            this.label119 = new System.Windows.Forms.Label();
            this.OutputUnit = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label91 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.DecimalesAngles = new System.Windows.Forms.NumericUpDown();
            this.label47 = new System.Windows.Forms.Label();
            this.DecimalesSpeed = new System.Windows.Forms.NumericUpDown();
            this.DecimalesDelays = new System.Windows.Forms.NumericUpDown();
            this.label64 = new System.Windows.Forms.Label();
            this.DecimalesMovement = new System.Windows.Forms.NumericUpDown();
            this.label48 = new System.Windows.Forms.Label();
            this.label63 = new System.Windows.Forms.Label();
            this.SupressZeros = new System.Windows.Forms.CheckBox();
            this.UseLineNumbers = new System.Windows.Forms.CheckBox();
            this.SupressDots = new System.Windows.Forms.CheckBox();
            this.Increment = new DALVEREX.DORROTRA.UniEdit();
            this.StartNumber = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage9 = new System.Windows.Forms.TabPage();
            this.label151 = new System.Windows.Forms.Label();
            this.FlattenArcs = new System.Windows.Forms.CheckBox();
            this.AddRadiusOutside = new System.Windows.Forms.CheckBox();
            this.UseDORROTRAToolComp = new System.Windows.Forms.ComboBox();
            this.CuttingSpeedPeriphery = new System.Windows.Forms.RadioButton();
            this.AddRadius = new System.Windows.Forms.CheckBox();
            this.CuttingSpeedCenter = new System.Windows.Forms.RadioButton();
            this.AddExtraMovement = new System.Windows.Forms.CheckBox();
            this.label51 = new System.Windows.Forms.Label();
            this.label67 = new System.Windows.Forms.Label();
            this.TO_VecAngAcc = new DALVEREX.DORROTRA.UniEdit();
            this.GeometryOptimization = new DALVEREX.DORROTRA.UniEdit();
            this.SmallestRadius = new DALVEREX.DORROTRA.UniEdit();
            this.LongestLine = new DALVEREX.DORROTRA.UniEdit();
            this.ShortestLine = new DALVEREX.DORROTRA.UniEdit();
            this.LargestSegmentAngle = new DALVEREX.DORROTRA.UniEdit();
            this.VectorizingAccuracy = new DALVEREX.DORROTRA.UniEdit();
            this.LargestRadius = new DALVEREX.DORROTRA.UniEdit();
            this.ShortestChorda = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage12 = new System.Windows.Forms.TabPage();
            this.TiltForwardMin = new System.Windows.Forms.CheckBox();
            this.ClampTAC = new System.Windows.Forms.CheckBox();
            this.button11 = new System.Windows.Forms.Button();
            this.AngleInterpolation = new System.Windows.Forms.CheckBox();
            this.ArcVectors = new System.Windows.Forms.CheckBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.UseRTCP = new System.Windows.Forms.CheckBox();
            this.panel8 = new System.Windows.Forms.Panel();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.label115 = new System.Windows.Forms.Label();
            this.RTCPIH8 = new DALVEREX.DORROTRA.UniEdit();
            this.label114 = new System.Windows.Forms.Label();
            this.RTCPIH7 = new DALVEREX.DORROTRA.UniEdit();
            this.label113 = new System.Windows.Forms.Label();
            this.RTCPIH6 = new DALVEREX.DORROTRA.UniEdit();
            this.label112 = new System.Windows.Forms.Label();
            this.RTCPIH5 = new DALVEREX.DORROTRA.UniEdit();
            this.label111 = new System.Windows.Forms.Label();
            this.RTCPIH4 = new DALVEREX.DORROTRA.UniEdit();
            this.label110 = new System.Windows.Forms.Label();
            this.RTCPIH3 = new DALVEREX.DORROTRA.UniEdit();
            this.label109 = new System.Windows.Forms.Label();
            this.RTCPIH2 = new DALVEREX.DORROTRA.UniEdit();
            this.label108 = new System.Windows.Forms.Label();
            this.RTCPIH1 = new DALVEREX.DORROTRA.UniEdit();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.panel7 = new System.Windows.Forms.Panel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label56 = new System.Windows.Forms.Label();
            this.label52 = new System.Windows.Forms.Label();
            this.RTCPMY = new DALVEREX.DORROTRA.UniEdit();
            this.RTCPMX = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label61 = new System.Windows.Forms.Label();
            this.label66 = new System.Windows.Forms.Label();
            this.RTCPEY = new DALVEREX.DORROTRA.UniEdit();
            this.RTCPEX = new DALVEREX.DORROTRA.UniEdit();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.panel32 = new System.Windows.Forms.Panel();
            this.label169 = new System.Windows.Forms.Label();
            this.StandoffStartAngle_1 = new DALVEREX.DORROTRA.UniEdit();
            this.label170 = new System.Windows.Forms.Label();
            this.StandoffDistance_1 = new DALVEREX.DORROTRA.UniEdit();
            this.label106 = new System.Windows.Forms.Label();
            this.MaxForbiddenTilt = new DALVEREX.DORROTRA.UniEdit();
            this.label90 = new System.Windows.Forms.Label();
            this.label104 = new System.Windows.Forms.Label();
            this.HeadMinTilt = new DALVEREX.DORROTRA.UniEdit();
            this.TACOff = new System.Windows.Forms.RadioButton();
            this.TACOn = new System.Windows.Forms.RadioButton();
            this.HeadKinematic = new System.Windows.Forms.ComboBox();
            this.HeadSecondaryPrefer = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.HeadDefaultTool = new System.Windows.Forms.NumericUpDown();
            this.label94 = new System.Windows.Forms.Label();
            this.HeadParkingPosition = new DALVEREX.DORROTRA.UniEdit();
            this.HeadTilt = new System.Windows.Forms.ComboBox();
            this.label88 = new System.Windows.Forms.Label();
            this.HeadSecondaryReversed = new System.Windows.Forms.CheckBox();
            this.label87 = new System.Windows.Forms.Label();
            this.HeadSecondaryTilt = new DALVEREX.DORROTRA.UniEdit();
            this.HeadPrimaryReversed = new System.Windows.Forms.CheckBox();
            this.label85 = new System.Windows.Forms.Label();
            this.HeadPrimaryMax = new DALVEREX.DORROTRA.UniEdit();
            this.label84 = new System.Windows.Forms.Label();
            this.HeadPrimaryMin = new DALVEREX.DORROTRA.UniEdit();
            this.HeadPrimaryLimit = new System.Windows.Forms.CheckBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.HeadDir = new System.Windows.Forms.ComboBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.HeadType = new System.Windows.Forms.ComboBox();
            this.tabPage14 = new System.Windows.Forms.TabPage();
            this.Head2TypeStatic = new System.Windows.Forms.ComboBox();
            this.Has5X = new System.Windows.Forms.CheckBox();
            this.panel24 = new System.Windows.Forms.Panel();
            this.label23 = new System.Windows.Forms.Label();
            this.StandoffStartAngle = new DALVEREX.DORROTRA.UniEdit();
            this.label33 = new System.Windows.Forms.Label();
            this.StandoffDistance = new DALVEREX.DORROTRA.UniEdit();
            this.label131 = new System.Windows.Forms.Label();
            this.DangerJetLength = new DALVEREX.DORROTRA.UniEdit();
            this.DangerZoneUse = new System.Windows.Forms.CheckBox();
            this.Head2AngleInterpolationCircular = new System.Windows.Forms.CheckBox();
            this.label132 = new System.Windows.Forms.Label();
            this.Head2VectorizeArcs = new System.Windows.Forms.CheckBox();
            this.Head2AngleInterpolation = new System.Windows.Forms.CheckBox();
            this.Head2ParkingPos = new DALVEREX.DORROTRA.UniEdit();
            this.Head2TacOn = new System.Windows.Forms.RadioButton();
            this.Head2DefaultTool = new System.Windows.Forms.NumericUpDown();
            this.Head2TacOff = new System.Windows.Forms.RadioButton();
            this.label129 = new System.Windows.Forms.Label();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.Head2AngleDefinition = new System.Windows.Forms.ComboBox();
            this.Head2ReversePrimaryAxis = new System.Windows.Forms.CheckBox();
            this.Head2ReverseSecondaryAxis = new System.Windows.Forms.CheckBox();
            this.label125 = new System.Windows.Forms.Label();
            this.panel21 = new System.Windows.Forms.Panel();
            this.Head2UseRTCP = new System.Windows.Forms.CheckBox();
            this.panel22 = new System.Windows.Forms.Panel();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.label133 = new System.Windows.Forms.Label();
            this.Head2RTCPIH8 = new DALVEREX.DORROTRA.UniEdit();
            this.label134 = new System.Windows.Forms.Label();
            this.Head2RTCPIH7 = new DALVEREX.DORROTRA.UniEdit();
            this.label135 = new System.Windows.Forms.Label();
            this.Head2RTCPIH6 = new DALVEREX.DORROTRA.UniEdit();
            this.label136 = new System.Windows.Forms.Label();
            this.Head2RTCPIH5 = new DALVEREX.DORROTRA.UniEdit();
            this.label137 = new System.Windows.Forms.Label();
            this.Head2RTCPIH4 = new DALVEREX.DORROTRA.UniEdit();
            this.label138 = new System.Windows.Forms.Label();
            this.Head2RTCPIH3 = new DALVEREX.DORROTRA.UniEdit();
            this.label139 = new System.Windows.Forms.Label();
            this.Head2RTCPIH2 = new DALVEREX.DORROTRA.UniEdit();
            this.label140 = new System.Windows.Forms.Label();
            this.Head2RTCPIH1 = new DALVEREX.DORROTRA.UniEdit();
            this.pictureBox8 = new System.Windows.Forms.PictureBox();
            this.panel23 = new System.Windows.Forms.Panel();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.label141 = new System.Windows.Forms.Label();
            this.label142 = new System.Windows.Forms.Label();
            this.Head2RTCPMY = new DALVEREX.DORROTRA.UniEdit();
            this.Head2RTCPMX = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.label143 = new System.Windows.Forms.Label();
            this.label144 = new System.Windows.Forms.Label();
            this.Head2RTCPEY = new DALVEREX.DORROTRA.UniEdit();
            this.Head2RTCPEX = new DALVEREX.DORROTRA.UniEdit();
            this.pictureBox9 = new System.Windows.Forms.PictureBox();
            this.Head2Image = new System.Windows.Forms.PictureBox();
            this.Head2ImportBtn = new System.Windows.Forms.Button();
            this.Head2EditBtn = new System.Windows.Forms.Button();
            this.Head2PreviewBtn = new System.Windows.Forms.Button();
            this.label124 = new System.Windows.Forms.Label();
            this.button13 = new System.Windows.Forms.Button();
            this.Head2CopyBtn = new System.Windows.Forms.Button();
            this.button12 = new System.Windows.Forms.Button();
            this.Head2Rotation = new System.Windows.Forms.ComboBox();
            this.Head2Type = new System.Windows.Forms.ComboBox();
            this.tabPage10 = new System.Windows.Forms.TabPage();
            this.TubeLinearAxis = new System.Windows.Forms.CheckBox();
            this.TubeRotTable = new System.Windows.Forms.RadioButton();
            this.label35 = new System.Windows.Forms.Label();
            this.TubeVHeight = new DALVEREX.DORROTRA.UniEdit();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.label29 = new System.Windows.Forms.Label();
            this.TubeLap = new DALVEREX.DORROTRA.UniEdit();
            this.TubeReverseRotation = new System.Windows.Forms.CheckBox();
            this.TubeImage = new System.Windows.Forms.PictureBox();
            this.TubeDirection = new System.Windows.Forms.ComboBox();
            this.TubeRotVBlock = new System.Windows.Forms.RadioButton();
            this.TubeRotAuto = new System.Windows.Forms.RadioButton();
            this.tabPage11 = new System.Windows.Forms.TabPage();
            this.SixAxisExists = new System.Windows.Forms.CheckBox();
            this.panel9 = new System.Windows.Forms.Panel();
            this.HeadMinTiltSixAxis = new DALVEREX.DORROTRA.UniEdit();
            this.SixAxisManualRotation = new System.Windows.Forms.CheckBox();
            this.SixAxisNoSpeedOp = new System.Windows.Forms.CheckBox();
            this.SixAxisImage = new System.Windows.Forms.PictureBox();
            this.SixAxisReverseRotation = new System.Windows.Forms.CheckBox();
            this.SixAxisDirection = new System.Windows.Forms.ComboBox();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.label118 = new System.Windows.Forms.Label();
            this.SixAxisZ = new DALVEREX.DORROTRA.UniEdit();
            this.label116 = new System.Windows.Forms.Label();
            this.label117 = new System.Windows.Forms.Label();
            this.SixAxisY = new DALVEREX.DORROTRA.UniEdit();
            this.SixAxisX = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage13 = new System.Windows.Forms.TabPage();
            this.panel29 = new System.Windows.Forms.Panel();
            this.label168 = new System.Windows.Forms.Label();
            this.WaterReportExtra = new DALVEREX.DORROTRA.UniEdit();
            this.label81 = new System.Windows.Forms.Label();
            this.WaterDelayAfterPiercing = new DALVEREX.DORROTRA.UniEdit();
            this.label82 = new System.Windows.Forms.Label();
            this.WaterDelayAfterCutting = new DALVEREX.DORROTRA.UniEdit();
            this.WaterPumpOnOffCNC = new System.Windows.Forms.CheckBox();
            this.WaterPumpPressure = new DALVEREX.DORROTRA.UniEdit();
            this.label80 = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.tabPage15 = new System.Windows.Forms.TabPage();
            this.label167 = new System.Windows.Forms.Label();
            this.label166 = new System.Windows.Forms.Label();
            this.AbrasivePreLoad = new DALVEREX.DORROTRA.UniEdit();
            this.JetPanel = new System.Windows.Forms.Panel();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.AWJDelayOpenValve = new DALVEREX.DORROTRA.UniEdit();
            this.AWJDelayAbrasiveWaterOn = new DALVEREX.DORROTRA.UniEdit();
            this.label58 = new System.Windows.Forms.Label();
            this.AWJDelayAbrasiveWaterOff = new DALVEREX.DORROTRA.UniEdit();
            this.AWJDelayAfterCutting = new DALVEREX.DORROTRA.UniEdit();
            this.label60 = new System.Windows.Forms.Label();
            this.label72 = new System.Windows.Forms.Label();
            this.FlyingAbrasive = new System.Windows.Forms.CheckBox();
            this.label130 = new System.Windows.Forms.Label();
            this.label107 = new System.Windows.Forms.Label();
            this.AWJSensoringTime = new DALVEREX.DORROTRA.UniEdit();
            this.VacuumDelay = new DALVEREX.DORROTRA.UniEdit();
            this.VacuumAssist = new System.Windows.Forms.CheckBox();
            this.label15 = new System.Windows.Forms.Label();
            this.AWJPressureDown = new DALVEREX.DORROTRA.UniEdit();
            this.label73 = new System.Windows.Forms.Label();
            this.label69 = new System.Windows.Forms.Label();
            this.AWJPressureUp = new DALVEREX.DORROTRA.UniEdit();
            this.label57 = new System.Windows.Forms.Label();
            this.AWJExtraDelay = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage16 = new System.Windows.Forms.TabPage();
            this.label59 = new System.Windows.Forms.Label();
            this.label70 = new System.Windows.Forms.Label();
            this.AWJSensoringTime_1 = new DALVEREX.DORROTRA.UniEdit();
            this.VacuumDelay_1 = new DALVEREX.DORROTRA.UniEdit();
            this.VacuumAssist_1 = new System.Windows.Forms.CheckBox();
            this.label71 = new System.Windows.Forms.Label();
            this.AWJMarkingStartDelay = new DALVEREX.DORROTRA.UniEdit();
            this.label99 = new System.Windows.Forms.Label();
            this.label152 = new System.Windows.Forms.Label();
            this.AWJMarkingAbrasiveOff = new DALVEREX.DORROTRA.UniEdit();
            this.label153 = new System.Windows.Forms.Label();
            this.AWJMarkingAbrasiveOn = new DALVEREX.DORROTRA.UniEdit();
            this.label154 = new System.Windows.Forms.Label();
            this.AWJPressureDown_1 = new DALVEREX.DORROTRA.UniEdit();
            this.label155 = new System.Windows.Forms.Label();
            this.label156 = new System.Windows.Forms.Label();
            this.AWJDelayAfterPiercing = new DALVEREX.DORROTRA.UniEdit();
            this.label157 = new System.Windows.Forms.Label();
            this.label158 = new System.Windows.Forms.Label();
            this.label159 = new System.Windows.Forms.Label();
            this.AWJPressureUp_1 = new DALVEREX.DORROTRA.UniEdit();
            this.label160 = new System.Windows.Forms.Label();
            this.AWJDelayAfterCutting_1 = new DALVEREX.DORROTRA.UniEdit();
            this.label161 = new System.Windows.Forms.Label();
            this.label162 = new System.Windows.Forms.Label();
            this.AWJExtraDelay_1 = new DALVEREX.DORROTRA.UniEdit();
            this.AWJDelayAbrasiveWaterOff_1 = new DALVEREX.DORROTRA.UniEdit();
            this.label163 = new System.Windows.Forms.Label();
            this.AWJDelayAbrasiveWaterOn_1 = new DALVEREX.DORROTRA.UniEdit();
            this.label164 = new System.Windows.Forms.Label();
            this.AWJDelayWaterAbrasiveOff = new DALVEREX.DORROTRA.UniEdit();
            this.label165 = new System.Windows.Forms.Label();
            this.AWJDelayWaterAbrasiveOn = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.button10 = new System.Windows.Forms.Button();
            this.MachineLayoutTemplate = new System.Windows.Forms.ComboBox();
            this.label122 = new System.Windows.Forms.Label();
            this.button9 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.SheetValueScript = new System.Windows.Forms.ComboBox();
            this.label120 = new System.Windows.Forms.Label();
            this.OrganizerRegister = new System.Windows.Forms.ComboBox();
            this.label86 = new System.Windows.Forms.Label();
            this.OrganizerStart = new System.Windows.Forms.ComboBox();
            this.label83 = new System.Windows.Forms.Label();
            this.LeadAlgorithm = new System.Windows.Forms.ComboBox();
            this.label74 = new System.Windows.Forms.Label();
            this.Password = new System.Windows.Forms.TextBox();
            this.ActivatePassword = new System.Windows.Forms.CheckBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel11.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel28.SuspendLayout();
            this.panel14.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MaxNameLength)).BeginInit();
            this.panel17.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DrillToolPos)).BeginInit();
            this.panel25.SuspendLayout();
            this.panel16.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MarkToolPos)).BeginInit();
            this.panel33.SuspendLayout();
            this.panel27.SuspendLayout();
            this.panel20.SuspendLayout();
            this.panel26.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumberOfZAxis)).BeginInit();
            this.panel19.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ZMeasureMaxPoints)).BeginInit();
            this.panel15.SuspendLayout();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumberOfTools)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel18.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox13.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox10)).BeginInit();
            this.groupBox6.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.panel10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SpecialToolPos)).BeginInit();
            this.panel13.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.tabPage8.SuspendLayout();
            this.groupBox14.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DecimalsSpeedTimes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DecimalesAngles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DecimalesSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DecimalesDelays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DecimalesMovement)).BeginInit();
            this.tabPage9.SuspendLayout();
            this.tabPage12.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel8.SuspendLayout();
            this.groupBox7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
            this.panel7.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            this.panel32.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HeadDefaultTool)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.tabPage14.SuspendLayout();
            this.panel24.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Head2DefaultTool)).BeginInit();
            this.groupBox9.SuspendLayout();
            this.panel21.SuspendLayout();
            this.panel22.SuspendLayout();
            this.groupBox10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
            this.panel23.SuspendLayout();
            this.groupBox11.SuspendLayout();
            this.groupBox12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Head2Image)).BeginInit();
            this.tabPage10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TubeImage)).BeginInit();
            this.tabPage11.SuspendLayout();
            this.panel9.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SixAxisImage)).BeginInit();
            this.groupBox8.SuspendLayout();
            this.tabPage13.SuspendLayout();
            this.panel29.SuspendLayout();
            this.panel6.SuspendLayout();
            this.tabPage15.SuspendLayout();
            this.JetPanel.SuspendLayout();
            this.tabPage16.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel11
            // 
            this.panel11.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel11.Controls.Add(this.groupBox2);
            this.panel11.Controls.Add(this.panel1);
            this.panel11.Controls.Add(this.panel3);
            this.panel11.Controls.Add(this.panel2);
            this.panel11.Controls.Add(this.AWJMinAbrasive);
            this.panel11.Controls.Add(this.label97);
            this.panel11.Controls.Add(this.PumpOnOffCNC);
            this.panel11.Controls.Add(this.label98);
            this.panel11.Controls.Add(this.PumpPressureCNC0);
            this.panel11.Controls.Add(this.AWJMaxAbrasive);
            this.panel11.Controls.Add(this.PumpPressureCNC1);
            this.panel11.Controls.Add(this.PumpPressureCNC2);
            this.panel11.Controls.Add(this.panel28);
            this.panel11.Controls.Add(this.AWJPressureLoss);
            this.panel11.Controls.Add(this.AWJMinPumpPressure);
            this.panel11.Controls.Add(this.AWJMaxPumpPressure);
            this.panel11.Controls.Add(this.AWJPumpSize);
            this.panel11.Controls.Add(this.label96);
            this.panel11.Controls.Add(this.label68);
            this.panel11.Controls.Add(this.WaterAbrasiveSeparateCodes);
            this.panel11.Controls.Add(this.label55);
            this.panel11.Controls.Add(this.label54);
            this.panel11.Controls.Add(this.AWJSpeedFactor);
            this.panel11.Controls.Add(this.label49);
            this.panel11.Controls.Add(this.label53);
            this.panel11.Controls.Add(this.label50);
            resources.ApplyResources(this.panel11, "panel11");
            this.panel11.Name = "panel11";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.AWJAbrasiveQualities);
            this.groupBox2.Controls.Add(this.RemoveQuality);
            this.groupBox2.Controls.Add(this.AddQuality);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // AWJAbrasiveQualities
            // 
            this.AWJAbrasiveQualities.BackColor = System.Drawing.SystemColors.Control;
            this.AWJAbrasiveQualities.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.AWJAbrasiveQualities, "AWJAbrasiveQualities");
            this.AWJAbrasiveQualities.FormattingEnabled = true;
            this.AWJAbrasiveQualities.Items.AddRange(new object[] {
            resources.GetString("AWJAbrasiveQualities.Items"),
            resources.GetString("AWJAbrasiveQualities.Items1"),
            resources.GetString("AWJAbrasiveQualities.Items2"),
            resources.GetString("AWJAbrasiveQualities.Items3"),
            resources.GetString("AWJAbrasiveQualities.Items4")});
            this.AWJAbrasiveQualities.MultiColumn = true;
            this.AWJAbrasiveQualities.Name = "AWJAbrasiveQualities";
            this.AWJAbrasiveQualities.ThreeDCheckBoxes = true;
            // 
            // RemoveQuality
            // 
            resources.ApplyResources(this.RemoveQuality, "RemoveQuality");
            this.RemoveQuality.Name = "RemoveQuality";
            this.RemoveQuality.UseVisualStyleBackColor = true;
            this.RemoveQuality.Click += new System.EventHandler(this.RemoveQuality_Click);
            // 
            // AddQuality
            // 
            resources.ApplyResources(this.AddQuality, "AddQuality");
            this.AddQuality.Name = "AddQuality";
            this.AddQuality.UseVisualStyleBackColor = true;
            this.AddQuality.Click += new System.EventHandler(this.AddQuality_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.AbrasiveFlowVariable);
            this.panel1.Controls.Add(this.AbrasiveFlowHighAndLow);
            this.panel1.Controls.Add(this.AbrasiveFlowManually);
            this.panel1.Name = "panel1";
            // 
            // AbrasiveFlowVariable
            // 
            resources.ApplyResources(this.AbrasiveFlowVariable, "AbrasiveFlowVariable");
            this.AbrasiveFlowVariable.Name = "AbrasiveFlowVariable";
            this.AbrasiveFlowVariable.TabStop = true;
            this.AbrasiveFlowVariable.UseVisualStyleBackColor = true;
            // 
            // AbrasiveFlowHighAndLow
            // 
            resources.ApplyResources(this.AbrasiveFlowHighAndLow, "AbrasiveFlowHighAndLow");
            this.AbrasiveFlowHighAndLow.Name = "AbrasiveFlowHighAndLow";
            this.AbrasiveFlowHighAndLow.TabStop = true;
            this.AbrasiveFlowHighAndLow.UseVisualStyleBackColor = true;
            // 
            // AbrasiveFlowManually
            // 
            resources.ApplyResources(this.AbrasiveFlowManually, "AbrasiveFlowManually");
            this.AbrasiveFlowManually.Name = "AbrasiveFlowManually";
            this.AbrasiveFlowManually.TabStop = true;
            this.AbrasiveFlowManually.UseVisualStyleBackColor = true;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.AWJMixingTubes);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // AWJMixingTubes
            // 
            this.AWJMixingTubes.BackColor = System.Drawing.SystemColors.Control;
            this.AWJMixingTubes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.AWJMixingTubes.CheckOnClick = true;
            resources.ApplyResources(this.AWJMixingTubes, "AWJMixingTubes");
            this.AWJMixingTubes.FormattingEnabled = true;
            this.AWJMixingTubes.Items.AddRange(new object[] {
            resources.GetString("AWJMixingTubes.Items"),
            resources.GetString("AWJMixingTubes.Items1"),
            resources.GetString("AWJMixingTubes.Items2"),
            resources.GetString("AWJMixingTubes.Items3"),
            resources.GetString("AWJMixingTubes.Items4"),
            resources.GetString("AWJMixingTubes.Items5"),
            resources.GetString("AWJMixingTubes.Items6"),
            resources.GetString("AWJMixingTubes.Items7"),
            resources.GetString("AWJMixingTubes.Items8"),
            resources.GetString("AWJMixingTubes.Items9"),
            resources.GetString("AWJMixingTubes.Items10"),
            resources.GetString("AWJMixingTubes.Items11"),
            resources.GetString("AWJMixingTubes.Items12"),
            resources.GetString("AWJMixingTubes.Items13")});
            this.AWJMixingTubes.MultiColumn = true;
            this.AWJMixingTubes.Name = "AWJMixingTubes";
            this.AWJMixingTubes.ThreeDCheckBoxes = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.AWJOrifices);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // AWJOrifices
            // 
            this.AWJOrifices.BackColor = System.Drawing.SystemColors.Control;
            this.AWJOrifices.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.AWJOrifices.CheckOnClick = true;
            resources.ApplyResources(this.AWJOrifices, "AWJOrifices");
            this.AWJOrifices.FormattingEnabled = true;
            this.AWJOrifices.Items.AddRange(new object[] {
            resources.GetString("AWJOrifices.Items"),
            resources.GetString("AWJOrifices.Items1"),
            resources.GetString("AWJOrifices.Items2"),
            resources.GetString("AWJOrifices.Items3"),
            resources.GetString("AWJOrifices.Items4"),
            resources.GetString("AWJOrifices.Items5"),
            resources.GetString("AWJOrifices.Items6"),
            resources.GetString("AWJOrifices.Items7"),
            resources.GetString("AWJOrifices.Items8"),
            resources.GetString("AWJOrifices.Items9"),
            resources.GetString("AWJOrifices.Items10"),
            resources.GetString("AWJOrifices.Items11"),
            resources.GetString("AWJOrifices.Items12"),
            resources.GetString("AWJOrifices.Items13"),
            resources.GetString("AWJOrifices.Items14"),
            resources.GetString("AWJOrifices.Items15"),
            resources.GetString("AWJOrifices.Items16"),
            resources.GetString("AWJOrifices.Items17"),
            resources.GetString("AWJOrifices.Items18"),
            resources.GetString("AWJOrifices.Items19")});
            this.AWJOrifices.MultiColumn = true;
            this.AWJOrifices.Name = "AWJOrifices";
            this.AWJOrifices.ThreeDCheckBoxes = true;
            // 
            // AWJMinAbrasive
            // 
            this.AWJMinAbrasive.DecimalPlaces = 0;
            this.AWJMinAbrasive.DefaultColor = System.Drawing.Color.Blue;
            this.AWJMinAbrasive.EditUnit = DALVEREX.DORROTRA.UnitType.Gram;
            this.AWJMinAbrasive.EditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            this.AWJMinAbrasive.EditValue = 0D;
            this.AWJMinAbrasive.FixedDecimals = true;
            resources.ApplyResources(this.AWJMinAbrasive, "AWJMinAbrasive");
            this.AWJMinAbrasive.MaxValue = 1000D;
            this.AWJMinAbrasive.MaxValueEnabled = true;
            this.AWJMinAbrasive.MinValue = 0D;
            this.AWJMinAbrasive.MinValueEnabled = true;
            this.AWJMinAbrasive.Name = "AWJMinAbrasive";
            this.AWJMinAbrasive.SuffixMode = true;
            this.AWJMinAbrasive.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJMinAbrasive.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AWJMinAbrasive.USDecimalPlaces = 2;
            this.AWJMinAbrasive.USEditUnit = DALVEREX.DORROTRA.UnitType.USPound;
            this.AWJMinAbrasive.USEditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            // 
            // label97
            // 
            resources.ApplyResources(this.label97, "label97");
            this.label97.Name = "label97";
            // 
            // PumpOnOffCNC
            // 
            resources.ApplyResources(this.PumpOnOffCNC, "PumpOnOffCNC");
            this.PumpOnOffCNC.Name = "PumpOnOffCNC";
            this.PumpOnOffCNC.UseVisualStyleBackColor = true;
            // 
            // label98
            // 
            resources.ApplyResources(this.label98, "label98");
            this.label98.Name = "label98";
            // 
            // PumpPressureCNC0
            // 
            resources.ApplyResources(this.PumpPressureCNC0, "PumpPressureCNC0");
            this.PumpPressureCNC0.Name = "PumpPressureCNC0";
            this.PumpPressureCNC0.TabStop = true;
            this.PumpPressureCNC0.UseVisualStyleBackColor = true;
            this.PumpPressureCNC0.CheckedChanged += new System.EventHandler(this.PumpPressureCNC0_CheckedChanged);
            // 
            // AWJMaxAbrasive
            // 
            this.AWJMaxAbrasive.DecimalPlaces = 0;
            this.AWJMaxAbrasive.DefaultColor = System.Drawing.Color.Blue;
            this.AWJMaxAbrasive.EditUnit = DALVEREX.DORROTRA.UnitType.Gram;
            this.AWJMaxAbrasive.EditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            this.AWJMaxAbrasive.EditValue = 0D;
            this.AWJMaxAbrasive.FixedDecimals = true;
            resources.ApplyResources(this.AWJMaxAbrasive, "AWJMaxAbrasive");
            this.AWJMaxAbrasive.MaxValue = 2000D;
            this.AWJMaxAbrasive.MaxValueEnabled = true;
            this.AWJMaxAbrasive.MinValue = 0D;
            this.AWJMaxAbrasive.MinValueEnabled = true;
            this.AWJMaxAbrasive.Name = "AWJMaxAbrasive";
            this.AWJMaxAbrasive.SuffixMode = true;
            this.AWJMaxAbrasive.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJMaxAbrasive.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AWJMaxAbrasive.USDecimalPlaces = 2;
            this.AWJMaxAbrasive.USEditUnit = DALVEREX.DORROTRA.UnitType.USPound;
            this.AWJMaxAbrasive.USEditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            // 
            // PumpPressureCNC1
            // 
            resources.ApplyResources(this.PumpPressureCNC1, "PumpPressureCNC1");
            this.PumpPressureCNC1.Name = "PumpPressureCNC1";
            this.PumpPressureCNC1.TabStop = true;
            this.PumpPressureCNC1.UseVisualStyleBackColor = true;
            this.PumpPressureCNC1.CheckedChanged += new System.EventHandler(this.PumpPressureCNC1_CheckedChanged);
            // 
            // PumpPressureCNC2
            // 
            resources.ApplyResources(this.PumpPressureCNC2, "PumpPressureCNC2");
            this.PumpPressureCNC2.Name = "PumpPressureCNC2";
            this.PumpPressureCNC2.TabStop = true;
            this.PumpPressureCNC2.UseVisualStyleBackColor = true;
            this.PumpPressureCNC2.CheckedChanged += new System.EventHandler(this.PumpPressureCNC2_CheckedChanged);
            // 
            // panel28
            // 
            resources.ApplyResources(this.panel28, "panel28");
            this.panel28.Controls.Add(this.BleedOut0);
            this.panel28.Controls.Add(this.BleedOut1);
            this.panel28.Name = "panel28";
            // 
            // BleedOut0
            // 
            resources.ApplyResources(this.BleedOut0, "BleedOut0");
            this.BleedOut0.Name = "BleedOut0";
            this.BleedOut0.TabStop = true;
            this.BleedOut0.UseVisualStyleBackColor = true;
            // 
            // BleedOut1
            // 
            resources.ApplyResources(this.BleedOut1, "BleedOut1");
            this.BleedOut1.Name = "BleedOut1";
            this.BleedOut1.TabStop = true;
            this.BleedOut1.UseVisualStyleBackColor = true;
            // 
            // AWJPressureLoss
            // 
            this.AWJPressureLoss.DecimalPlaces = 0;
            this.AWJPressureLoss.DefaultColor = System.Drawing.Color.Blue;
            this.AWJPressureLoss.EditUnit = DALVEREX.DORROTRA.UnitType.Bar;
            this.AWJPressureLoss.EditValue = 0D;
            this.AWJPressureLoss.FixedDecimals = true;
            resources.ApplyResources(this.AWJPressureLoss, "AWJPressureLoss");
            this.AWJPressureLoss.MaxValue = 8000D;
            this.AWJPressureLoss.MaxValueEnabled = true;
            this.AWJPressureLoss.MinValue = 0D;
            this.AWJPressureLoss.MinValueEnabled = true;
            this.AWJPressureLoss.Name = "AWJPressureLoss";
            this.AWJPressureLoss.SuffixMode = true;
            this.AWJPressureLoss.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJPressureLoss.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AWJPressureLoss.USDecimalPlaces = 0;
            this.AWJPressureLoss.USEditUnit = DALVEREX.DORROTRA.UnitType.PoundsPerSquareInch;
            // 
            // AWJMinPumpPressure
            // 
            this.AWJMinPumpPressure.DecimalPlaces = 0;
            this.AWJMinPumpPressure.DefaultColor = System.Drawing.Color.Blue;
            this.AWJMinPumpPressure.EditUnit = DALVEREX.DORROTRA.UnitType.Bar;
            this.AWJMinPumpPressure.EditValue = 0D;
            this.AWJMinPumpPressure.FixedDecimals = true;
            resources.ApplyResources(this.AWJMinPumpPressure, "AWJMinPumpPressure");
            this.AWJMinPumpPressure.MaxValue = 8000D;
            this.AWJMinPumpPressure.MaxValueEnabled = true;
            this.AWJMinPumpPressure.MinValue = 100D;
            this.AWJMinPumpPressure.MinValueEnabled = true;
            this.AWJMinPumpPressure.Name = "AWJMinPumpPressure";
            this.AWJMinPumpPressure.SuffixMode = true;
            this.AWJMinPumpPressure.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJMinPumpPressure.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AWJMinPumpPressure.USDecimalPlaces = 0;
            this.AWJMinPumpPressure.USEditUnit = DALVEREX.DORROTRA.UnitType.PoundsPerSquareInch;
            // 
            // AWJMaxPumpPressure
            // 
            this.AWJMaxPumpPressure.DecimalPlaces = 0;
            this.AWJMaxPumpPressure.DefaultColor = System.Drawing.Color.Blue;
            this.AWJMaxPumpPressure.EditUnit = DALVEREX.DORROTRA.UnitType.Bar;
            this.AWJMaxPumpPressure.EditValue = 0D;
            this.AWJMaxPumpPressure.FixedDecimals = true;
            resources.ApplyResources(this.AWJMaxPumpPressure, "AWJMaxPumpPressure");
            this.AWJMaxPumpPressure.MaxValue = 8000D;
            this.AWJMaxPumpPressure.MaxValueEnabled = true;
            this.AWJMaxPumpPressure.MinValue = 100D;
            this.AWJMaxPumpPressure.MinValueEnabled = true;
            this.AWJMaxPumpPressure.Name = "AWJMaxPumpPressure";
            this.AWJMaxPumpPressure.SuffixMode = true;
            this.AWJMaxPumpPressure.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJMaxPumpPressure.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AWJMaxPumpPressure.USDecimalPlaces = 0;
            this.AWJMaxPumpPressure.USEditUnit = DALVEREX.DORROTRA.UnitType.PoundsPerSquareInch;
            // 
            // AWJPumpSize
            // 
            this.AWJPumpSize.DecimalPlaces = 1;
            this.AWJPumpSize.DefaultColor = System.Drawing.Color.Blue;
            this.AWJPumpSize.EditUnit = DALVEREX.DORROTRA.UnitType.KiloWatt;
            this.AWJPumpSize.EditValue = 0D;
            this.AWJPumpSize.FixedDecimals = true;
            resources.ApplyResources(this.AWJPumpSize, "AWJPumpSize");
            this.AWJPumpSize.MaxValue = 500D;
            this.AWJPumpSize.MaxValueEnabled = true;
            this.AWJPumpSize.MinValue = 5D;
            this.AWJPumpSize.MinValueEnabled = true;
            this.AWJPumpSize.Name = "AWJPumpSize";
            this.AWJPumpSize.SuffixMode = true;
            this.AWJPumpSize.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJPumpSize.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AWJPumpSize.USDecimalPlaces = 1;
            this.AWJPumpSize.USEditUnit = DALVEREX.DORROTRA.UnitType.HorsePower;
            // 
            // label96
            // 
            resources.ApplyResources(this.label96, "label96");
            this.label96.Name = "label96";
            // 
            // label68
            // 
            resources.ApplyResources(this.label68, "label68");
            this.label68.Name = "label68";
            // 
            // WaterAbrasiveSeparateCodes
            // 
            resources.ApplyResources(this.WaterAbrasiveSeparateCodes, "WaterAbrasiveSeparateCodes");
            this.WaterAbrasiveSeparateCodes.Name = "WaterAbrasiveSeparateCodes";
            this.WaterAbrasiveSeparateCodes.UseVisualStyleBackColor = true;
            // 
            // label55
            // 
            resources.ApplyResources(this.label55, "label55");
            this.label55.Name = "label55";
            // 
            // label54
            // 
            resources.ApplyResources(this.label54, "label54");
            this.label54.Name = "label54";
            // 
            // AWJSpeedFactor
            // 
            this.AWJSpeedFactor.DecimalPlaces = 2;
            this.AWJSpeedFactor.DefaultColor = System.Drawing.Color.Blue;
            this.AWJSpeedFactor.EditValue = 0D;
            this.AWJSpeedFactor.FixedDecimals = true;
            resources.ApplyResources(this.AWJSpeedFactor, "AWJSpeedFactor");
            this.AWJSpeedFactor.MaxValue = 10D;
            this.AWJSpeedFactor.MaxValueEnabled = true;
            this.AWJSpeedFactor.MinValue = 0.1D;
            this.AWJSpeedFactor.MinValueEnabled = true;
            this.AWJSpeedFactor.Name = "AWJSpeedFactor";
            this.AWJSpeedFactor.SuffixMode = true;
            this.AWJSpeedFactor.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJSpeedFactor.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AWJSpeedFactor.USDecimalPlaces = 2;
            // 
            // label49
            // 
            resources.ApplyResources(this.label49, "label49");
            this.label49.Name = "label49";
            // 
            // label53
            // 
            resources.ApplyResources(this.label53, "label53");
            this.label53.Name = "label53";
            // 
            // label50
            // 
            resources.ApplyResources(this.label50, "label50");
            this.label50.Name = "label50";
            // 
            // Laser
            // 
            resources.ApplyResources(this.Laser, "Laser");
            this.Laser.Name = "Laser";
            this.Laser.UseVisualStyleBackColor = true;
            // 
            // Oxyfuel
            // 
            resources.ApplyResources(this.Oxyfuel, "Oxyfuel");
            this.Oxyfuel.Name = "Oxyfuel";
            this.Oxyfuel.UseVisualStyleBackColor = true;
            // 
            // Plasma
            // 
            resources.ApplyResources(this.Plasma, "Plasma");
            this.Plasma.Name = "Plasma";
            this.Plasma.UseVisualStyleBackColor = true;
            // 
            // Water
            // 
            resources.ApplyResources(this.Water, "Water");
            this.Water.Name = "Water";
            this.Water.UseVisualStyleBackColor = true;
            this.Water.CheckedChanged += new System.EventHandler(this.Water_CheckedChanged);
            // 
            // AWJ
            // 
            resources.ApplyResources(this.AWJ, "AWJ");
            this.AWJ.Checked = true;
            this.AWJ.Name = "AWJ";
            this.AWJ.TabStop = true;
            this.AWJ.UseVisualStyleBackColor = true;
            this.AWJ.CheckedChanged += new System.EventHandler(this.AWJ_CheckedChanged);
            // 
            // label95
            // 
            resources.ApplyResources(this.label95, "label95");
            this.label95.Name = "label95";
            // 
            // label65
            // 
            resources.ApplyResources(this.label65, "label65");
            this.label65.Name = "label65";
            // 
            // panel14
            // 
            resources.ApplyResources(this.panel14, "panel14");
            this.panel14.Controls.Add(this.IncrementalCircleCenter);
            this.panel14.Controls.Add(this.AbsoluteCircleCenter);
            this.panel14.Name = "panel14";
            // 
            // IncrementalCircleCenter
            // 
            resources.ApplyResources(this.IncrementalCircleCenter, "IncrementalCircleCenter");
            this.IncrementalCircleCenter.Name = "IncrementalCircleCenter";
            this.IncrementalCircleCenter.TabStop = true;
            this.IncrementalCircleCenter.UseVisualStyleBackColor = true;
            // 
            // AbsoluteCircleCenter
            // 
            resources.ApplyResources(this.AbsoluteCircleCenter, "AbsoluteCircleCenter");
            this.AbsoluteCircleCenter.Name = "AbsoluteCircleCenter";
            this.AbsoluteCircleCenter.TabStop = true;
            this.AbsoluteCircleCenter.UseVisualStyleBackColor = true;
            // 
            // label32
            // 
            resources.ApplyResources(this.label32, "label32");
            this.label32.Name = "label32";
            // 
            // label40
            // 
            resources.ApplyResources(this.label40, "label40");
            this.label40.Name = "label40";
            // 
            // label41
            // 
            resources.ApplyResources(this.label41, "label41");
            this.label41.Name = "label41";
            // 
            // label42
            // 
            resources.ApplyResources(this.label42, "label42");
            this.label42.Name = "label42";
            // 
            // label43
            // 
            resources.ApplyResources(this.label43, "label43");
            this.label43.Name = "label43";
            // 
            // DivideLongObjects
            // 
            resources.ApplyResources(this.DivideLongObjects, "DivideLongObjects");
            this.DivideLongObjects.Name = "DivideLongObjects";
            this.DivideLongObjects.UseVisualStyleBackColor = true;
            this.DivideLongObjects.CheckStateChanged += new System.EventHandler(this.DivideLongObjects_CheckStateChanged);
            // 
            // label44
            // 
            resources.ApplyResources(this.label44, "label44");
            this.label44.Name = "label44";
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // FileExtension
            // 
            resources.ApplyResources(this.FileExtension, "FileExtension");
            this.FileExtension.Name = "FileExtension";
            // 
            // label39
            // 
            resources.ApplyResources(this.label39, "label39");
            this.label39.Name = "label39";
            // 
            // label38
            // 
            resources.ApplyResources(this.label38, "label38");
            this.label38.Name = "label38";
            // 
            // MaxNameLength
            // 
            resources.ApplyResources(this.MaxNameLength, "MaxNameLength");
            this.MaxNameLength.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.MaxNameLength.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.MaxNameLength.Name = "MaxNameLength";
            this.MaxNameLength.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // FilePrefix
            // 
            resources.ApplyResources(this.FilePrefix, "FilePrefix");
            this.FilePrefix.Name = "FilePrefix";
            // 
            // label37
            // 
            resources.ApplyResources(this.label37, "label37");
            this.label37.Name = "label37";
            // 
            // Postprocessor
            // 
            this.Postprocessor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Postprocessor.FormattingEnabled = true;
            resources.ApplyResources(this.Postprocessor, "Postprocessor");
            this.Postprocessor.Name = "Postprocessor";
            // 
            // SuggestNumber
            // 
            resources.ApplyResources(this.SuggestNumber, "SuggestNumber");
            this.SuggestNumber.Name = "SuggestNumber";
            this.SuggestNumber.UseVisualStyleBackColor = true;
            this.SuggestNumber.CheckedChanged += new System.EventHandler(this.SuggestDrawing_CheckedChanged);
            // 
            // SuggestDrawing
            // 
            resources.ApplyResources(this.SuggestDrawing, "SuggestDrawing");
            this.SuggestDrawing.Name = "SuggestDrawing";
            this.SuggestDrawing.UseVisualStyleBackColor = true;
            this.SuggestDrawing.CheckedChanged += new System.EventHandler(this.SuggestDrawing_CheckedChanged);
            // 
            // label34
            // 
            resources.ApplyResources(this.label34, "label34");
            this.label34.Name = "label34";
            // 
            // label93
            // 
            resources.ApplyResources(this.label93, "label93");
            this.label93.Name = "label93";
            // 
            // label92
            // 
            resources.ApplyResources(this.label92, "label92");
            this.label92.Name = "label92";
            // 
            // SpeedInterpolationMachine
            // 
            resources.ApplyResources(this.SpeedInterpolationMachine, "SpeedInterpolationMachine");
            InitializeComponentPart2();
            InitializeComponentPart3();
            InitializeComponentPart4();
            InitializeComponentPart5();
        }
        #endregion
    }
}
