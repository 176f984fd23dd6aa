/*
 * Declares the state of a Windows Forms dialog: a public machine object, a private list of tab
 * pages, a current head definition, a component container, and the controls laid out across
 * tabControl1's pages. The controls include labels, check boxes, radio buttons, combo boxes,
 * numeric spinners, checked lists and UniEdit inputs. Field names group them by prefix, such as
 * AWJ, Head2, RTCP, SixAxis, Tube, Sim and Clamp. Each field typed as a Windows Forms class holds
 * null until code assigns it. Several choices are made through sets of radio buttons, and those
 * sets are exclusive only when their buttons share a parent container.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public partial class MachineForm2 : Form, IHelpIDOverride
	{
		/// <summary>
		/// Being a public field rather than a property, it can be read or replaced by any code
		/// holding the form, and no setter runs to react when it changes.
		/// </summary>
		public Machine2 mac;

		/// <summary>
		/// Holds TabPage references and is null until a list is assigned to it. A page kept here
		/// stays reachable even when it is not in tabControl1.TabPages, because removing a page
		/// from that collection does not dispose it.
		/// </summary>
		private List<TabPage> pages;

		/// <summary>
		/// Private, so only MachineForm2's own members can change which HeadDefinition this field
		/// refers to.
		/// </summary>
		private HeadDefinition CurHead;


		/// <summary>
		/// An IContainer disposes each component added to it when the container itself is disposed.
		/// Components that are not controls, such as toolTip1, are not reached when the form
		/// disposes its child controls, so they need a container like this one or their own Dispose
		/// call.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// The control fields spell out their types in full. With System.Windows.Forms also
		/// imported, a full name still binds to the Windows Forms type even if another imported
		/// namespace, such as DALVEREX.DORROTRA, declares a type with the same simple name.
		/// </summary>
		private System.Windows.Forms.Label label3;

		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.Label label4;

		private System.Windows.Forms.Label label7;

		/// <summary>
		/// NumericUpDown.Value is a decimal kept between Minimum and Maximum, which are 0 and 100
		/// unless changed. Assigning a value outside that range throws ArgumentOutOfRangeException.
		/// Reading it as a count needs an explicit cast, which truncates toward zero, so 3.9m
		/// becomes 3.
		/// </summary>
		private System.Windows.Forms.NumericUpDown NumberOfTools;

		private System.Windows.Forms.Label label6;

		/// <summary>
		/// CheckBox.Checked is true when CheckState is Checked and also when it is Indeterminate,
		/// so a three-state box cannot be told apart from a checked one through Checked alone.
		/// </summary>
		private System.Windows.Forms.CheckBox ParkNonUsedTools;

		/// <summary>
		/// With AutoCheck on, which is the default, checking a RadioButton clears every other
		/// RadioButton in the same parent control. This pair is therefore exclusive only if both
		/// buttons sit in one container. CheckedChanged fires on both the button that gains the
		/// check and the one that loses it.
		/// </summary>
		private System.Windows.Forms.RadioButton CNCMovableToolDistance;

		private System.Windows.Forms.RadioButton ManualMovableToolDistance;

		private System.Windows.Forms.Label label11;

		private System.Windows.Forms.Label label10;

		private System.Windows.Forms.Label label9;

		private System.Windows.Forms.Label label8;

		private System.Windows.Forms.CheckBox MovableZAxis;

		private System.Windows.Forms.Label lbl4;

		private System.Windows.Forms.Label lbl3;

		private System.Windows.Forms.Label lbl2;

		private System.Windows.Forms.NumericUpDown NumberOfZAxis;

		private System.Windows.Forms.Label lbl1;

		/// <summary>
		/// UniEdit is written without a namespace. Types declared in Cam2d2 take precedence over
		/// those brought in by the using directives, and a name found through two using directives
		/// is a compile-time ambiguity.
		/// </summary>
		private UniEdit ZAxisAcceleration;

		private UniEdit ZAxisSpeed;

		private UniEdit MaxZAxisMovement;

		private UniEdit MaxToolDistance;

		private UniEdit MinToolDistance;

		private UniEdit MovingSpeed;

		private UniEdit ToolDistance;

		private UniEdit ToolOutsideDiameter;

		private UniEdit BarLength;

		private UniEdit SizeInY;

		private UniEdit SizeInX;

		private UniEdit MarkYOffset;

		private UniEdit MarkXOffset;

		private System.Windows.Forms.Label label19;

		private System.Windows.Forms.Label label20;

		private System.Windows.Forms.RadioButton MarkingOffsetCNC;

		private System.Windows.Forms.RadioButton MarkingOffsetController;

		private UniEdit RapidSpeed;

		private System.Windows.Forms.Label label25;

		private System.Windows.Forms.CheckBox HasDrillingTools;

		private System.Windows.Forms.Label label26;

		private UniEdit DrillYOffset;

		private UniEdit DrillXOffset;

		private System.Windows.Forms.Label label27;

		private System.Windows.Forms.Label label28;

		private System.Windows.Forms.RadioButton DrillOffsetCNC;

		private System.Windows.Forms.RadioButton DrillOffsetController;

		/// <summary>
		/// ComboBox.SelectedIndex is -1 and SelectedItem is null when nothing is selected. Code
		/// that reads the chosen entry must handle that case, which also applies to the other combo
		/// boxes on the form.
		/// </summary>
		private System.Windows.Forms.ComboBox Postprocessor;

		private System.Windows.Forms.RadioButton SuggestNumber;

		private System.Windows.Forms.RadioButton SuggestDrawing;

		private System.Windows.Forms.Label label34;

		private System.Windows.Forms.RadioButton SpeedInterpolationMachine;

		private System.Windows.Forms.RadioButton SpeedInterpolationCNC;

		private UniEdit MaxCuttingSpeed;

		private System.Windows.Forms.Label label31;

		private System.Windows.Forms.RadioButton FixedSpeed;

		private UniEdit Acceleration;

		private System.Windows.Forms.Label label30;

		private System.Windows.Forms.TextBox FileExtension;

		private System.Windows.Forms.Label label39;

		private System.Windows.Forms.Label label38;

		private System.Windows.Forms.NumericUpDown MaxNameLength;

		private System.Windows.Forms.TextBox FilePrefix;

		private System.Windows.Forms.Label label37;

		private UniEdit LargestSegmentAngle;

		private System.Windows.Forms.Label label43;

		private UniEdit LongestLine;

		private System.Windows.Forms.Label label44;

		private System.Windows.Forms.CheckBox DivideLongObjects;

		private System.Windows.Forms.RadioButton AbsoluteCircleCenter;

		private System.Windows.Forms.RadioButton IncrementalCircleCenter;

		private UniEdit VectorizingAccuracy;

		private System.Windows.Forms.Label label42;

		private UniEdit LargestRadius;

		private System.Windows.Forms.Label label41;

		private UniEdit ShortestChorda;

		private System.Windows.Forms.Label label40;

		private System.Windows.Forms.Label label32;

		private System.Windows.Forms.RadioButton AWJ;

		/// <summary>
		/// A Panel is a parent container for radio buttons. Buttons in different panels do not
		/// clear each other, so the panel a button is placed in decides which choices it excludes.
		/// </summary>
		private System.Windows.Forms.Panel panel11;

		private System.Windows.Forms.RadioButton Laser;

		private System.Windows.Forms.RadioButton Oxyfuel;

		private System.Windows.Forms.RadioButton Plasma;

		private System.Windows.Forms.RadioButton Water;

		private System.Windows.Forms.CheckBox PumpOnOffCNC;

		private UniEdit AWJMaxPumpPressure;

		private System.Windows.Forms.Label label53;

		private UniEdit AWJPumpSize;

		private System.Windows.Forms.Label label50;

		private UniEdit AWJSpeedFactor;

		private System.Windows.Forms.Label label49;

		private System.Windows.Forms.Label label54;

		/// <summary>
		/// Check marks are tracked apart from selection: CheckedItems and CheckedIndices list
		/// checked entries, while SelectedItem follows the highlight. With CheckOnClick false, the
		/// default, the first click on an entry only selects it and a second click toggles its
		/// check. The same holds for AWJAbrasiveQualities and AWJMixingTubes.
		/// </summary>
		private System.Windows.Forms.CheckedListBox AWJOrifices;

		private System.Windows.Forms.CheckedListBox AWJAbrasiveQualities;

		private System.Windows.Forms.Label label55;

		private System.Windows.Forms.CheckedListBox AWJMixingTubes;

		private UniEdit DrillingExtraDelay;

		private System.Windows.Forms.Panel panel12;

		private System.Windows.Forms.Panel panel14;

		private System.Windows.Forms.Panel panel15;

		private System.Windows.Forms.Panel panel16;

		private System.Windows.Forms.Panel panel17;

		private System.Windows.Forms.Panel panel18;

		/// <summary>
		/// A Button whose DialogResult is set closes a form shown with ShowDialog when it is
		/// clicked, and the form returns that result. Click fires for both mouse and keyboard
		/// activation.
		/// </summary>
		private System.Windows.Forms.Button button2;

		private System.Windows.Forms.Button button1;

		private System.Windows.Forms.Panel panel20;

		private System.Windows.Forms.Label label62;

		private System.Windows.Forms.CheckBox ClosestToolSpacing;

		private System.Windows.Forms.CheckBox AutomaticToolSelection;

		private System.Windows.Forms.Button button3;

		private System.Windows.Forms.PictureBox pictureBox1;

		private System.Windows.Forms.ComboBox comboBox1;

		private System.Windows.Forms.Label label65;

		private System.Windows.Forms.Button button4;

		private System.Windows.Forms.CheckBox WaterAbrasiveSeparateCodes;

		/// <summary>
		/// Of these three buttons, at most one is checked when all share a parent. None is checked
		/// until code or the user sets one, so a reader has to handle the case where all three are
		/// false.
		/// </summary>
		private System.Windows.Forms.RadioButton PumpPressureCNC2;

		private System.Windows.Forms.RadioButton PumpPressureCNC1;

		private System.Windows.Forms.RadioButton PumpPressureCNC0;

		private UniEdit ShortestLine;

		private System.Windows.Forms.CheckBox DrillAdjustableOffsets;

		private System.Windows.Forms.Panel panel19;

		private System.Windows.Forms.Label label76;

		private UniEdit ZMeasureYOffset;

		private System.Windows.Forms.Label label75;

		private UniEdit ZMeasureXOffset;

		private System.Windows.Forms.NumericUpDown ZMeasureMaxPoints;

		private System.Windows.Forms.Label label16;

		private System.Windows.Forms.CheckBox ZAxisMeasure;

		private System.Windows.Forms.CheckBox ZAxisSensor;

		private System.Windows.Forms.RadioButton ByHeightSensor3;

		private System.Windows.Forms.Label label77;

		private UniEdit MarkZOffset;

		private System.Windows.Forms.Label label78;

		private UniEdit DrillZOffset;

		private System.Windows.Forms.Label label79;

		private UniEdit ZMinMovement;

		private System.Windows.Forms.CheckBox ZAxisPneumaticStroke;

		private System.Windows.Forms.RadioButton ByHeightSensor1;

		private System.Windows.Forms.RadioButton ByHeightSensor2;

		private System.Windows.Forms.Panel panel26;

		private System.Windows.Forms.RadioButton MovableZ3;

		private System.Windows.Forms.RadioButton MovableZ2;

		private System.Windows.Forms.RadioButton MovableZ1;

		private System.Windows.Forms.Panel panel27;

		private System.Windows.Forms.RadioButton BleedOut1;

		private System.Windows.Forms.RadioButton BleedOut0;

		private System.Windows.Forms.Panel panel28;

		private System.Windows.Forms.Label label89;

		private UniEdit MinCuttingSpeed;

		private System.Windows.Forms.Label label93;

		private UniEdit MaxSpeedSecondary;

		private System.Windows.Forms.Label label92;

		private UniEdit MaxSpeedPrimary;

		private System.Windows.Forms.RadioButton DrillOnAll;

		private System.Windows.Forms.RadioButton DrillOnFirst;

		private System.Windows.Forms.Label label95;

		private UniEdit SmallestRadius;

		private UniEdit AWJPressureLoss;

		private System.Windows.Forms.Label label68;

		private System.Windows.Forms.Panel panel25;

		private System.Windows.Forms.Panel panel33;

		private UniEdit AWJMinPumpPressure;

		private System.Windows.Forms.Label label96;

		private UniEdit AWJMaxAbrasive;

		private UniEdit AWJMinAbrasive;

		private System.Windows.Forms.Label label98;

		private System.Windows.Forms.Label label97;

		private System.Windows.Forms.CheckBox FixedZAxis;

		/// <summary>
		/// Only pages in TabPages get a tab header. Hiding a TabPage or setting Visible on it does
		/// not remove its header, so a page is hidden by taking it out of the collection.
		/// SelectedIndex is -1 when the collection is empty.
		/// </summary>
		private System.Windows.Forms.TabControl tabControl1;

		private System.Windows.Forms.TabPage tabPage1;

		private System.Windows.Forms.TabPage tabPage2;

		private System.Windows.Forms.TabPage tabPage3;

		private System.Windows.Forms.TabPage tabPage5;

		private System.Windows.Forms.TabPage tabPage6;

		private System.Windows.Forms.TabPage tabPage7;

		private System.Windows.Forms.TabPage tabPage8;

		private System.Windows.Forms.TabPage tabPage9;

		private System.Windows.Forms.TabPage tabPage12;

		private System.Windows.Forms.Panel panel32;

		private System.Windows.Forms.Label label94;

		private UniEdit HeadParkingPosition;

		/// <summary>
		/// With DropDownStyle left at DropDown, the default, the user can type free text. Text may
		/// then match no item while SelectedIndex stays -1. DropDownList restricts the box to its
		/// items.
		/// </summary>
		private System.Windows.Forms.ComboBox HeadTilt;

		private System.Windows.Forms.Label label88;

		private System.Windows.Forms.CheckBox HeadSecondaryReversed;

		private System.Windows.Forms.Label label87;

		private UniEdit HeadSecondaryTilt;

		private System.Windows.Forms.CheckBox HeadPrimaryReversed;

		private System.Windows.Forms.Label label85;

		private UniEdit HeadPrimaryMax;

		private System.Windows.Forms.Label label84;

		private UniEdit HeadPrimaryMin;

		private System.Windows.Forms.CheckBox HeadPrimaryLimit;

		private System.Windows.Forms.PictureBox pictureBox3;

		private System.Windows.Forms.ComboBox HeadDir;

		private System.Windows.Forms.PictureBox pictureBox4;

		private System.Windows.Forms.ComboBox HeadType;

		private System.Windows.Forms.TabPage tabPage13;

		private System.Windows.Forms.Panel panel3;

		private System.Windows.Forms.Panel panel2;

		private System.Windows.Forms.ComboBox comboBox2;

		private System.Windows.Forms.ComboBox AxisDirection;

		private System.Windows.Forms.PictureBox pictureBox2;

		private System.Windows.Forms.CheckBox SwapG2G3;

		private System.Windows.Forms.RadioButton CoordinateToUsed;

		private System.Windows.Forms.RadioButton CoordinateToFirst;

		private System.Windows.Forms.ComboBox OutputUnit;

		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.Label label91;

		private System.Windows.Forms.Label label45;

		/// <summary>
		/// These Decimales spinners, and DecimalsSpeedTimes, hold whole counts as NumericUpDown
		/// decimals. The range rule and the truncating cast noted at NumberOfTools apply to them as
		/// well.
		/// </summary>
		private System.Windows.Forms.NumericUpDown DecimalesAngles;

		private System.Windows.Forms.Label label47;

		private System.Windows.Forms.NumericUpDown DecimalesSpeed;

		private System.Windows.Forms.NumericUpDown DecimalesDelays;

		private System.Windows.Forms.Label label64;

		private System.Windows.Forms.NumericUpDown DecimalesMovement;

		private System.Windows.Forms.Label label48;

		private System.Windows.Forms.Label label63;

		private System.Windows.Forms.CheckBox SupressZeros;

		private System.Windows.Forms.CheckBox UseLineNumbers;

		private System.Windows.Forms.CheckBox SupressDots;

		private UniEdit Increment;

		private UniEdit StartNumber;

		private System.Windows.Forms.CheckBox AddRadiusOutside;

		private System.Windows.Forms.ComboBox UseDORROTRAToolComp;

		private System.Windows.Forms.RadioButton CuttingSpeedPeriphery;

		private System.Windows.Forms.CheckBox AddRadius;

		private System.Windows.Forms.RadioButton CuttingSpeedCenter;

		private System.Windows.Forms.CheckBox AddExtraMovement;

		private System.Windows.Forms.Label label51;

		private System.Windows.Forms.Label label67;

		private UniEdit GeometryOptimization;

		private System.Windows.Forms.Panel panel1;

		private System.Windows.Forms.RadioButton AbrasiveFlowVariable;

		private System.Windows.Forms.RadioButton AbrasiveFlowHighAndLow;

		private System.Windows.Forms.RadioButton AbrasiveFlowManually;

		private System.Windows.Forms.Panel panel5;

		private System.Windows.Forms.Label label5;

		private System.Windows.Forms.NumericUpDown DrillToolPos;

		private System.Windows.Forms.Label label12;

		private System.Windows.Forms.NumericUpDown HeadDefaultTool;

		private System.Windows.Forms.TabPage tabPage4;

		/// <summary>
		/// Text returns exactly what was typed as a plain string. PasswordChar and
		/// UseSystemPasswordChar change only how the characters are drawn, not what Text holds.
		/// </summary>
		private System.Windows.Forms.TextBox Password;

		private System.Windows.Forms.CheckBox ActivatePassword;

		/// <summary>
		/// A GroupBox is a parent container in the same way as a Panel. Radio buttons placed in it,
		/// such as GridVer and GridHor if both sit there, exclude only each other.
		/// </summary>
		private System.Windows.Forms.GroupBox groupBox1;

		private System.Windows.Forms.RadioButton GridVer;

		private System.Windows.Forms.RadioButton GridHor;

		private UniEdit GridDist;

		private System.Windows.Forms.Label label13;

		private System.Windows.Forms.Button MarkingSelectFontBtn;

		private System.Windows.Forms.ComboBox MarkingLabelDir;

		private System.Windows.Forms.Label MarkingFontLabel;

		private UniEdit MarkingLabelHeight;

		private System.Windows.Forms.Label label14;

		private System.Windows.Forms.NumericUpDown MarkToolPos;

		private System.Windows.Forms.CheckBox MarkingSpecial;

		private System.Windows.Forms.CheckBox MarkingCuttingTool;

		private System.Windows.Forms.Label label24;

		private UniEdit InkjetSpeed;

		private System.Windows.Forms.Label label18;

		private System.Windows.Forms.Label label17;

		private System.Windows.Forms.TabPage tabPage10;

		private System.Windows.Forms.PictureBox TubeImage;

		private System.Windows.Forms.ComboBox TubeDirection;

		private System.Windows.Forms.RadioButton TubeRotVBlock;

		private System.Windows.Forms.RadioButton TubeRotAuto;

		private System.Windows.Forms.PictureBox pictureBox5;

		private System.Windows.Forms.Label label29;

		private UniEdit TubeLap;

		private System.Windows.Forms.CheckBox TubeReverseRotation;

		private System.Windows.Forms.Label label35;

		private UniEdit TubeVHeight;

		private System.Windows.Forms.RadioButton TubeRotTable;

		private System.Windows.Forms.CheckBox TubeLinearAxis;

		private System.Windows.Forms.Button RemoveQuality;

		private System.Windows.Forms.Button AddQuality;

		private System.Windows.Forms.Panel panel29;

		private System.Windows.Forms.Label label81;

		private UniEdit WaterDelayAfterPiercing;

		private System.Windows.Forms.Label label82;

		private UniEdit WaterDelayAfterCutting;

		private System.Windows.Forms.CheckBox WaterPumpOnOffCNC;

		private UniEdit WaterPumpPressure;

		private System.Windows.Forms.Label label80;

		private System.Windows.Forms.Panel panel6;

		private System.Windows.Forms.GroupBox groupBox2;

		private System.Windows.Forms.ComboBox HeadSecondaryPrefer;

		private System.Windows.Forms.ComboBox HeadKinematic;

		private System.Windows.Forms.Panel panel4;

		private System.Windows.Forms.CheckBox UseRTCP;

		private System.Windows.Forms.Panel panel7;

		private System.Windows.Forms.GroupBox groupBox4;

		private UniEdit RTCPMY;

		private UniEdit RTCPMX;

		private System.Windows.Forms.GroupBox groupBox3;

		private UniEdit RTCPEY;

		private UniEdit RTCPEX;

		private System.Windows.Forms.PictureBox pictureBox6;

		private System.Windows.Forms.Label label56;

		private System.Windows.Forms.Label label52;

		private System.Windows.Forms.Label label61;

		private System.Windows.Forms.Label label66;

		private System.Windows.Forms.Button button5;

		private System.Windows.Forms.RadioButton TACOff;

		private System.Windows.Forms.RadioButton TACOn;

		private System.Windows.Forms.ComboBox LeadAlgorithm;

		private System.Windows.Forms.Label label74;

		private System.Windows.Forms.GroupBox groupBox5;

		private System.Windows.Forms.ComboBox OrganizerRegister;

		private System.Windows.Forms.Label label86;

		private System.Windows.Forms.ComboBox OrganizerStart;

		private System.Windows.Forms.Label label83;

		private System.Windows.Forms.RadioButton MeasureOffsetbyCNC;

		private System.Windows.Forms.RadioButton MeasureOffsetbyController;

		private System.Windows.Forms.GroupBox groupBox6;

		private UniEdit ClampTop;

		private System.Windows.Forms.Label label103;

		private UniEdit ClampBottom;

		private System.Windows.Forms.Label label102;

		private UniEdit ClampRight;

		private System.Windows.Forms.Label label101;

		private UniEdit ClampLeft;

		private System.Windows.Forms.Label label100;

		private System.Windows.Forms.CheckBox UseClamps;

		private System.Windows.Forms.Label label104;

		private UniEdit HeadMinTilt;

		private System.Windows.Forms.Label label105;

		private System.Windows.Forms.ComboBox ZAxisZero;

		private System.Windows.Forms.CheckBox ArcVectors;

		private System.Windows.Forms.CheckBox FlattenArcs;

		private System.Windows.Forms.Label label90;

		private System.Windows.Forms.Label label106;

		private UniEdit MaxForbiddenTilt;

		private System.Windows.Forms.CheckBox ZSensorToZero;

		private System.Windows.Forms.Panel panel8;

		private System.Windows.Forms.GroupBox groupBox7;

		private System.Windows.Forms.Label label115;

		private UniEdit RTCPIH8;

		private System.Windows.Forms.Label label114;

		private UniEdit RTCPIH7;

		private System.Windows.Forms.Label label113;

		private UniEdit RTCPIH6;

		private System.Windows.Forms.Label label112;

		private UniEdit RTCPIH5;

		private System.Windows.Forms.Label label111;

		private UniEdit RTCPIH4;

		private System.Windows.Forms.Label label110;

		private UniEdit RTCPIH3;

		private System.Windows.Forms.Label label109;

		private UniEdit RTCPIH2;

		/// <summary>
		/// This set has eight UniEdit fields, RTCPIH1 to RTCPIH8. Head2RTCPIH1 to Head2RTCPIH8
		/// mirror it further down. Each field is a separate control once created, so the two sets
		/// hold their values independently and editing one changes nothing in the other.
		/// </summary>
		private System.Windows.Forms.Label label108;

		private UniEdit RTCPIH1;

		private System.Windows.Forms.PictureBox pictureBox7;

		private System.Windows.Forms.TabPage tabPage11;

		private System.Windows.Forms.CheckBox SixAxisReverseRotation;

		private System.Windows.Forms.GroupBox groupBox8;

		private System.Windows.Forms.Label label118;

		private UniEdit SixAxisZ;

		private System.Windows.Forms.Label label116;

		private System.Windows.Forms.Label label117;

		private UniEdit SixAxisY;

		private UniEdit SixAxisX;

		private System.Windows.Forms.PictureBox SixAxisImage;

		private System.Windows.Forms.ComboBox SixAxisDirection;

		private System.Windows.Forms.CheckBox SixAxisExists;

		private System.Windows.Forms.Panel panel9;

		private System.Windows.Forms.NumericUpDown DecimalsSpeedTimes;

		private System.Windows.Forms.Label label119;

		private System.Windows.Forms.ComboBox SheetValueScript;

		private System.Windows.Forms.Label label120;

		private System.Windows.Forms.Panel panel10;

		private System.Windows.Forms.Label label123;

		private System.Windows.Forms.NumericUpDown SpecialToolPos;

		private System.Windows.Forms.Panel panel13;

		private System.Windows.Forms.RadioButton SpecialOffsetController;

		private System.Windows.Forms.RadioButton SpecialOffsetCNC;

		private System.Windows.Forms.Label label126;

		private UniEdit SpecialZOffset;

		private System.Windows.Forms.Label label127;

		private System.Windows.Forms.Label label128;

		private UniEdit SpecialXOffset;

		private UniEdit SpecialYOffset;

		private System.Windows.Forms.Button button9;

		private System.Windows.Forms.Button button8;

		private System.Windows.Forms.Button button7;

		private System.Windows.Forms.Button button6;

		private System.Windows.Forms.Label label121;

		/// <summary>
		/// Inside MachineForm2 the simple name Encoding binds to this ComboBox field before any
		/// type, because member lookup in the class comes before namespace lookup. Code here that
		/// needs System.Text.Encoding must write the full name.
		/// </summary>
		private System.Windows.Forms.ComboBox Encoding;

		private System.Windows.Forms.ComboBox MachineLayoutTemplate;

		private System.Windows.Forms.Label label122;

		private System.Windows.Forms.Button button10;

		private System.Windows.Forms.CheckBox AngleInterpolation;

		private System.Windows.Forms.Button button11;

		private System.Windows.Forms.TabPage tabPage14;

		private System.Windows.Forms.Button Head2CopyBtn;

		private System.Windows.Forms.Label label124;

		private System.Windows.Forms.Button Head2PreviewBtn;

		private System.Windows.Forms.Button Head2EditBtn;

		private System.Windows.Forms.Button Head2ImportBtn;

		private System.Windows.Forms.GroupBox groupBox9;

		private System.Windows.Forms.ComboBox Head2AngleDefinition;

		private System.Windows.Forms.CheckBox Head2ReversePrimaryAxis;

		private System.Windows.Forms.CheckBox Head2ReverseSecondaryAxis;

		private System.Windows.Forms.Label label125;

		private System.Windows.Forms.Label label129;

		private System.Windows.Forms.RadioButton Head2TacOff;

		private System.Windows.Forms.NumericUpDown Head2DefaultTool;

		private System.Windows.Forms.RadioButton Head2TacOn;

		private System.Windows.Forms.CheckBox Head2AngleInterpolation;

		private System.Windows.Forms.CheckBox Head2VectorizeArcs;

		private System.Windows.Forms.PictureBox Head2Image;

		private System.Windows.Forms.ComboBox Head2Rotation;

		private System.Windows.Forms.ComboBox Head2Type;

		private UniEdit Head2ParkingPos;

		private System.Windows.Forms.Label label132;

		private System.Windows.Forms.Panel panel21;

		private System.Windows.Forms.CheckBox Head2UseRTCP;

		private System.Windows.Forms.Panel panel22;

		private System.Windows.Forms.GroupBox groupBox10;

		private System.Windows.Forms.Label label133;

		private UniEdit Head2RTCPIH8;

		private System.Windows.Forms.Label label134;

		private UniEdit Head2RTCPIH7;

		private System.Windows.Forms.Label label135;

		private UniEdit Head2RTCPIH6;

		private System.Windows.Forms.Label label136;

		private UniEdit Head2RTCPIH5;

		private System.Windows.Forms.Label label137;

		private UniEdit Head2RTCPIH4;

		private System.Windows.Forms.Label label138;

		private UniEdit Head2RTCPIH3;

		private System.Windows.Forms.Label label139;

		private UniEdit Head2RTCPIH2;

		private System.Windows.Forms.Label label140;

		private UniEdit Head2RTCPIH1;

		private System.Windows.Forms.PictureBox pictureBox8;

		private System.Windows.Forms.Panel panel23;

		private System.Windows.Forms.GroupBox groupBox11;

		private System.Windows.Forms.Label label141;

		private System.Windows.Forms.Label label142;

		private UniEdit Head2RTCPMY;

		private UniEdit Head2RTCPMX;

		private System.Windows.Forms.GroupBox groupBox12;

		private System.Windows.Forms.Label label143;

		private System.Windows.Forms.Label label144;

		private UniEdit Head2RTCPEY;

		private UniEdit Head2RTCPEX;

		private System.Windows.Forms.PictureBox pictureBox9;

		private System.Windows.Forms.Button button12;

		private System.Windows.Forms.GroupBox groupBox13;

		private UniEdit SimHeight;

		private System.Windows.Forms.Label label145;

		private System.Windows.Forms.CheckBox SimUse;

		private UniEdit SimTop;

		private System.Windows.Forms.Label label146;

		private UniEdit SimBottom;

		private System.Windows.Forms.Label label147;

		private UniEdit SimRight;

		private System.Windows.Forms.Label label148;

		private UniEdit SimLeft;

		private System.Windows.Forms.Label label149;

		private UniEdit SimWidth;

		private System.Windows.Forms.Label label150;

		private System.Windows.Forms.CheckBox ClampTAC;

		private System.Windows.Forms.CheckBox TiltForwardMin;

		private UniEdit TO_VecAngAcc;

		private System.Windows.Forms.Label label151;

		private System.Windows.Forms.CheckBox Has5X;

		private System.Windows.Forms.Panel panel24;

		/// <summary>
		/// Tip text is attached per control through SetToolTip rather than stored on the control
		/// itself. A ToolTip constructed with the components container is disposed together with
		/// that container.
		/// </summary>
		private System.Windows.Forms.ToolTip toolTip1;

		private System.Windows.Forms.Button button13;

		private System.Windows.Forms.PictureBox pictureBox10;

		private System.Windows.Forms.Label label131;

		private UniEdit DangerJetLength;

		private System.Windows.Forms.CheckBox DangerZoneUse;

		private System.Windows.Forms.CheckBox Head2AngleInterpolationCircular;

		private System.Windows.Forms.GroupBox groupBox14;

		private System.Windows.Forms.RadioButton UseDorrotra1;

		private System.Windows.Forms.RadioButton UseDorrotra2;

		private System.Windows.Forms.CheckBox ZPiercingSensor;

		private System.Windows.Forms.CheckBox ZPiercingCNC;

		private System.Windows.Forms.CheckBox SixAxisNoSpeedOp;

		private System.Windows.Forms.RadioButton SuggestSheet;

		private System.Windows.Forms.Label label36;

		private UniEdit Centripital;

		private System.Windows.Forms.CheckBox SixAxisManualRotation;

		private System.Windows.Forms.Label label23;

		private UniEdit StandoffStartAngle;

		private System.Windows.Forms.Label label33;

		private UniEdit StandoffDistance;

		private System.Windows.Forms.TabPage tabPage15;

		private System.Windows.Forms.Panel JetPanel;

		private System.Windows.Forms.Label label21;

		private System.Windows.Forms.Label label22;

		private System.Windows.Forms.Label label46;

		private UniEdit AWJDelayOpenValve;

		private UniEdit AWJDelayAbrasiveWaterOn;

		private System.Windows.Forms.Label label58;

		private UniEdit AWJDelayAbrasiveWaterOff;

		private UniEdit AWJDelayAfterCutting;

		private System.Windows.Forms.Label label60;

		private System.Windows.Forms.Label label72;

		private System.Windows.Forms.CheckBox FlyingAbrasive;

		private System.Windows.Forms.Label label130;

		private System.Windows.Forms.Label label107;

		private UniEdit AWJSensoringTime;

		private UniEdit VacuumDelay;

		private System.Windows.Forms.CheckBox VacuumAssist;

		private System.Windows.Forms.Label label15;

		private UniEdit AWJPressureDown;

		private System.Windows.Forms.Label label73;

		private System.Windows.Forms.Label label69;

		private UniEdit AWJPressureUp;

		private System.Windows.Forms.Label label57;

		private UniEdit AWJExtraDelay;

		private System.Windows.Forms.TabPage tabPage16;

		private System.Windows.Forms.Label label59;

		private System.Windows.Forms.Label label70;

		/// <summary>
		/// The fields ending in _1 are separate fields from the same names without the suffix. Each
		/// refers to its own control, so values entered in one never appear in the other unless
		/// code copies them.
		/// </summary>
		private UniEdit AWJSensoringTime_1;

		private UniEdit VacuumDelay_1;

		private System.Windows.Forms.CheckBox VacuumAssist_1;

		private System.Windows.Forms.Label label71;

		private UniEdit AWJMarkingStartDelay;

		private System.Windows.Forms.Label label99;

		private System.Windows.Forms.Label label152;

		private UniEdit AWJMarkingAbrasiveOff;

		private System.Windows.Forms.Label label153;

		private UniEdit AWJMarkingAbrasiveOn;

		private System.Windows.Forms.Label label154;

		private UniEdit AWJPressureDown_1;

		private System.Windows.Forms.Label label155;

		private System.Windows.Forms.Label label156;

		private UniEdit AWJDelayAfterPiercing;

		private System.Windows.Forms.Label label157;

		private System.Windows.Forms.Label label158;

		private System.Windows.Forms.Label label159;

		private UniEdit AWJPressureUp_1;

		private System.Windows.Forms.Label label160;

		private UniEdit AWJDelayAfterCutting_1;

		private System.Windows.Forms.Label label161;

		private System.Windows.Forms.Label label162;

		private UniEdit AWJExtraDelay_1;

		private UniEdit AWJDelayAbrasiveWaterOff_1;

		private System.Windows.Forms.Label label163;

		private UniEdit AWJDelayAbrasiveWaterOn_1;

		private System.Windows.Forms.Label label164;

		private UniEdit AWJDelayWaterAbrasiveOff;

		private System.Windows.Forms.Label label165;

		private UniEdit AWJDelayWaterAbrasiveOn;

		private UniEdit HeadMinTiltSixAxis;

		private System.Windows.Forms.Label label166;

		private UniEdit AbrasivePreLoad;

		private System.Windows.Forms.Label label167;

		private System.Windows.Forms.CheckBox EnableCentripital;

		private System.Windows.Forms.Label label168;

		private UniEdit WaterReportExtra;

		/// <summary>
		/// Head2TypeStatic and Head2Type are two distinct ComboBox fields. Each has its own items
		/// and its own selection.
		/// </summary>
		private System.Windows.Forms.ComboBox Head2TypeStatic;

		private System.Windows.Forms.Label label169;

		private UniEdit StandoffStartAngle_1;

		private System.Windows.Forms.Label label170;

		private UniEdit StandoffDistance_1;

		/// <summary>
		/// A Form's AcceptButton and CancelButton can each name one button, so that Enter or Esc
		/// triggers that button's click without the button having focus.
		/// </summary>
		private System.Windows.Forms.Button button14;

		private System.Windows.Forms.Label label171;

		private UniEdit AxisAcceleration;

		/// <summary>
		/// Like every CheckBox on the form, this reports true through Checked for both the Checked
		/// and the Indeterminate state.
		/// </summary>
		private System.Windows.Forms.CheckBox ClampLinearFeed;

		private System.Windows.Forms.Label label172;

		private UniEdit ZMeasureStartDistance;
	}
}
