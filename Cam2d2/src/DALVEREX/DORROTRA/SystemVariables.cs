/*
 * Holds the program's global settings as one serializable object, with a public property over each
 * private field. Most setters store the value as given, while some clamp, mask or normalize it
 * first. Several setters (running snap, anchor, grid, line weight, autosave delay) also call back
 * into Program.MainForm so the toolbar toggles or autosave settings follow the new value. Each of
 * those calls is skipped while no main form exists, so the object can be built and filled before
 * the UI. Starting values come from field initializers, most of them in the Backup region at the
 * end, and apply when an instance is constructed.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	#region Global System Variables...

	[Serializable]
	public class SystemVariables
	{
		/// <summary>
		/// These fields start at their type's default unless given a value here; the remaining
		/// fields and their non-default starting values are declared in the Backup region below.
		/// </summary>
		private int gradientBottomRGB;
		private bool compressfile;
		private bool runningobjectsnap;
		private bool gridsnap;
		private bool anchor = false;
		private GridMode gridMode;
		private bool hmivisible;
		private bool filledgrips;
		private bool coloredparts;
		private bool transparentparts;
		private bool filledsheets;
		private bool forcefilepreview;
		private bool usemacmatcaching = false;
		private int autosave_delay;
		private bool antigraingfx;
		private bool usefilelocking = false;
		private bool usedefaultdimstyle = false;
		private bool useproxy = false;
		private bool reverseZoom = false;
		private bool _OrganizerUseMYSQL = false;
		private bool _SheetsUseMYSQL = false;

		public bool GradientBackground
		{
			get { return this.gradientOn; }
			set { this.gradientOn = value; }
		}

		public int RGBGradientTop
		{
			get { return this.gradientTopRGB; }
			set { this.gradientTopRGB = value; }
		}

		public int RGBGradientBottom
		{
			get { return this.gradientBottomRGB; }
			set { this.gradientBottomRGB = value; }
		}

		/// <summary>
		/// Clamps into 1..5000 before storing: 0 becomes 1, 6000 becomes 5000, and the default of
		/// 30 is kept as is.
		/// </summary>
		public int HairCrossPixels
		{
			get { return this.haircrosspixels; }
			set
			{
				int a = value;
				if (a < 1) a = 1;
				if (a > 5000) a = 5000;
				this.haircrosspixels = a;
			}
		}

		public bool CompressFile
		{
			get { return this.compressfile; }
			set { this.compressfile = value; }
		}

		/// <summary>
		/// Clamps into 1..100, so -3 is stored as 1 and 250 as 100; GripPixels below uses the same
		/// range.
		/// </summary>
		public int AperturePixels
		{
			get { return this.aperturepixels; }
			set
			{
				if (value > 100) this.aperturepixels = 100;
				else if (value < 1) this.aperturepixels = 1;
				else this.aperturepixels = value;
			}
		}

		public int GripPixels
		{
			get { return this.grippixels; }
			set
			{
				if (value > 100) this.grippixels = 100;
				else if (value < 1) this.grippixels = 1;
				else this.grippixels = value;
			}
		}



		/// <summary>
		/// The setter always ORs in ObjectSnapType.Point, so assigning only EndPoint stores
		/// EndPoint | Point and Point cannot be switched off through this property; the starting
		/// value in the Backup region already includes it.
		/// </summary>
		public ObjectSnapType DefaultSnapMode
		{
			get { return this.defaultsnapmode; }
			set { this.defaultsnapmode = (value | ObjectSnapType.Point); }
		}

		/// <summary>
		/// Takes the absolute value and then raises anything below 1e-9 to 1e-9: -0.5 is stored as
		/// 0.5, and 0 or -1e-12 as 0.000000001, so a zero or negative tolerance does not reach the
		/// field.
		/// </summary>
		public double FlattenAccuracy
		{
			get { return this.flattenaccuracy; }
			set
			{
				if (value < 0.0) value = -value;
				if (value < 0.000000001) value = 0.000000001;

				this.flattenaccuracy = value;
			}
		}

		/// <summary>
		/// Stores first and then asks the main form to refresh its toggle buttons, so the buttons
		/// read the new value; AnchorOn, GridOn and LineWeightOn follow the same order.
		/// </summary>
		public bool RunningObjectSnap
		{
			get { return this.runningobjectsnap; }
			set
			{
				this.runningobjectsnap = value;
				if (Program.MainForm != null)
					Program.MainForm.UpdateToggleButtonsStates();
			}
		}

		public bool GridSnap
		{
			get { return this.gridsnap; }
			set { this.gridsnap = value; }
		}

		public bool AnchorOn
		{
			get { return this.anchor; }
			set
			{
				this.anchor = value;
				if (Program.MainForm != null)
					Program.MainForm.UpdateToggleButtonsStates();
			}
		}

		public bool GridOn
		{
			get { return this.gridOn; }
			set
			{
				this.gridOn = value;
				if (Program.MainForm != null)
					Program.MainForm.UpdateToggleButtonsStates();
			}
		}

		public double GridDX
		{
			get { return this.gridDX; }
			set { this.gridDX = value; }
		}

		public double GridDY
		{
			get { return this.gridDY; }
			set { this.gridDY = value; }
		}

		public GridMode GridMode
		{
			get { return this.gridMode; }
			set
			{
				this.gridMode = value;
			}
		}

		public bool HMIVisble
		{
			get { return this.hmivisible; }
			set { this.hmivisible = value; }
		}

		public string HMIFileName
		{
			get { return this.hmifilename; }
			set { this.hmifilename = value; }
		}

		public string MasterMachine
		{
			get { return this.mastermachine; }
			set { this.mastermachine = value; }
		}

		public bool LineWeightOn
		{
			get { return this.lineweightOn; }
			set
			{
				this.lineweightOn = value;
				if (Program.MainForm != null)
					Program.MainForm.UpdateToggleButtonsStates();
			}
		}

		/// <summary>
		/// The value goes through Calc.NormalizeAngle before it is stored, so the getter returns
		/// the normalized angle rather than exactly what was assigned.
		/// </summary>
		public double AnchorStepAngle
		{
			get { return this.anchorangle; }
			set
			{
				value = Calc.NormalizeAngle(value);
				this.anchorangle = value;
			}
		}

		public string PathShared
		{
			get { return this.sharedpath; }
			set { this.sharedpath = value; }
		}

		/// <summary>
		/// Values outside 1..1000 are replaced by 10 rather than clamped: 0 and 2000 both become
		/// 10, while 500 is kept; the starting value is 20, not 10.
		/// </summary>
		public int UndoSteps
		{
			get { return this.undosteps; }
			set
			{
				if (value < 1 || value > 1000) value = 10;
				this.undosteps = value;
			}
		}

		/// <summary>
		/// Keeps only the low 24 bits and drops the top byte, so 0x7F123456 is stored as 0x123456;
		/// RGBGrid below masks the same way.
		/// </summary>
		public int RGBGrip
		{
			get { return this.gripRGB; }
			set { this.gripRGB = (value & 0x00ffffff); }
		}

		public int RGBGrid
		{
			get { return this.gridRGB; }
			set { this.gridRGB = (value & 0x00ffffff); }
		}

		public bool EchoMode
		{
			get { return this.echomode; }
			set { this.echomode = value; }
		}

		public string DefaultTemplate
		{
			get { return this.deftemplate; }
			set { this.deftemplate = value; }
		}

		public string FloatingLicense
		{
			get { return this.floatinglicense; }
			set { this.floatinglicense = value; }
		}

		public int ConsoleHeight
		{
			get { return this.consoleheight; }
			set { this.consoleheight = value; }
		}

		public bool FilledGrips
		{
			get { return this.filledgrips; }
			set { this.filledgrips = value; }
		}

		public bool ColoredParts
		{
			get { return this.coloredparts; }
			set { this.coloredparts = value; }
		}

		public bool TransparentParts
		{
			get { return this.transparentparts; }
			set { this.transparentparts = value; }
		}

		public bool ShowNC
		{
			get { return this.shownc; }
			set { this.shownc = value; }
		}

		public bool CheckForMessages
		{
			get { return this.checkformessages; }
			set { this.checkformessages = value; }
		}

		public bool FilledSheets
		{
			get { return this.filledsheets; }
			set { this.filledsheets = value; }
		}

		public int SheetColor
		{
			get { return this.sheetColor; }
			set { this.sheetColor = value; }
		}

		public UnitlessDrawingUnits FileScaleMode
		{
			get { return this.filescalemode; }
			set { this.filescalemode = value; }
		}

		public bool ForceFilePreview
		{
			get { return this.forcefilepreview; }
			set { this.forcefilepreview = value; }
		}

		public int FloatingTimeout
		{
			get { return this.floatingTimeout; }
			set { this.floatingTimeout = value; }
		}

		public bool ShowCaptions
		{
			get { return this.show_captions; }
			set { this.show_captions = value; }
		}

		public bool UseMacMatCaching
		{
			get { return this.usemacmatcaching; }
			set { this.usemacmatcaching = value; }
		}

		public bool TransparentImages
		{
			get { return this.transparent_images; }
			set { this.transparent_images = value; }
		}

		public bool ExpertUser
		{
			get { return this.expert_user; }
			set { this.expert_user = value; }
		}

		/// <summary>
		/// Negative minutes are stored as 0, and then the main form, if present, is told to reload
		/// its autosave settings so the change reaches it.
		/// </summary>
		public int AutoSaveDelayMinutes
		{
			get { return this.autosave_delay; }
			set
			{
				this.autosave_delay = Math.Max(0, value);
				if (Program.MainForm != null)
					Program.MainForm.UpdateAutoSaveSettings();
			}
		}

		/// <summary>
		/// Negative counts are floored to 0; unlike the delay setter, no main form call follows.
		/// </summary>
		public int AutoSaveCounter
		{
			get { return this.autosave_counter; }
			set { this.autosave_counter = Math.Max(0, value); }
		}

		public string PartTextFont
		{
			get { return this.parttextfont; }
			set { this.parttextfont = value; }
		}

		public int PartTextColor
		{
			get { return this.parttextcolor; }
			set { this.parttextcolor = value; }
		}

		public bool AntiGrainGraphics
		{
			get { return this.antigraingfx; }
			set { this.antigraingfx = value; }
		}

		/// <summary>
		/// The name is upper-cased before it is stored, so "auto" and "AUTO" end up the same;
		/// assigning null throws a NullReferenceException and leaves the old value in place.
		/// </summary>
		public string GraphicDriver
		{
			get { return this.graphicdriver; }
			set { this.graphicdriver = value.ToUpper(); }
		}

		public bool UseFileLocking
		{
			get { return this.usefilelocking; }
			set { this.usefilelocking = value; }
		}

		public bool UseDefaultDimStyle
		{
			get { return false; }
			set { this.usedefaultdimstyle = value; }
		}

		public bool FilledReports
		{
			get { return this.filledreports; }
			set { this.filledreports = value; }
		}

		public bool NewReports
		{
			get { return this.newreports; }
			set { this.newreports = value; }
		}

		public bool RunReportScripts
		{
			get { return this.runreportscripts; }
			set { this.runreportscripts = value; }
		}

		public bool UseProxy
		{
			get { return this.useproxy; }
			set { this.useproxy = value; }
		}

		public string ProxyHost
		{
			get { return this.proxyhost; }
			set { this.proxyhost = value; }
		}

		public string ProxyPort
		{
			get { return this.proxyport; }
			set { this.proxyport = value; }
		}

		public string ProxyUser
		{
			get { return this.proxyuser; }
			set { this.proxyuser = value; }
		}

		public string ProxyPassword
		{
			get { return this.proxypassword; }
			set { this.proxypassword = value; }
		}
		public bool ReverseZoom
		{
			get { return this.reverseZoom; }
			set { this.reverseZoom = value; }
		}
		public bool OrganizerUseMySQL
		{
			get { return _OrganizerUseMYSQL; }
			set { this._OrganizerUseMYSQL = value; }
		}
		public string OrganizerServer
		{
			get { return this._OrganizerServer; }
			set { this._OrganizerServer = value; }
		}
		public string OrganizerPort
		{
			get { return this._OrganizerPort; }
			set { this._OrganizerPort = value; }
		}
		public string OrganizerUser
		{
			get { return this._OrganizerUser; }
			set { this._OrganizerUser = value; }
		}
		public string OrganizerPassword
		{
			get { return this._OrganizerPassword; }
			set { this._OrganizerPassword = value; }
		}
		public string OrganizerDB
		{
			get { return this._OrganizerDB; }
			set { this._OrganizerDB = value; }
		}
		public bool SheetsUseMySQL
		{
			get { return _SheetsUseMYSQL; }
			set { this._SheetsUseMYSQL = value; }
		}
		public string SheetsServer
		{
			get { return this._SheetsServer; }
			set { this._SheetsServer = value; }
		}
		public string SheetsPort
		{
			get { return this._SheetsPort; }
			set { this._SheetsPort = value; }
		}
		public string SheetsUser
		{
			get { return this._SheetsUser; }
			set { this._SheetsUser = value; }
		}
		public string SheetsPassword
		{
			get { return this._SheetsPassword; }
			set { this._SheetsPassword = value; }
		}
		public string SheetsDB
		{
			get { return this._SheetsDB; }
			set { this._SheetsDB = value; }
		}
		public bool TranslateHelp
		{
			get { return this.translateHelp; }
			set { this.translateHelp = value; }
		}

		/// <summary>
		/// [field: NonSerialized] applies to the property's backing field, so the Control
		/// double-click choices are left out of the serialized form; with no initializer they start
		/// at the enum's default value.
		/// </summary>
		[field: NonSerialized] public PartDoubleClick ControlDoubleClick3D5X { get; set; }
		/// <summary>
		/// Plain and Shift double-click start as PartProperties and EditPart; the 2D set below
		/// starts with the same pair.
		/// </summary>
		public PartDoubleClick DoubleClick3D5X { get; set; } = PartDoubleClick.PartProperties;
		public PartDoubleClick ShiftDoubleClick3D5X { get; set; } = PartDoubleClick.EditPart;

		[field: NonSerialized] public PartDoubleClick ControlDoubleClick2D { get; set; }
		public PartDoubleClick DoubleClick2D { get; set; } = PartDoubleClick.PartProperties;
		public PartDoubleClick ShiftDoubleClick2D { get; set; } = PartDoubleClick.EditPart;


		#region Backup...

		/// <summary>
		/// These initializers run when an instance is constructed and supply the starting value of
		/// each setting declared here.
		/// </summary>
		private bool gradientOn = true;
		private int gradientTopRGB = 0x466464;
		private int aperturepixels = 6;
		private int grippixels = 5;
		private int haircrosspixels = 30;
		/// <summary>
		/// Includes Point, matching the rule the DefaultSnapMode setter enforces on every
		/// assignment.
		/// </summary>
		private ObjectSnapType defaultsnapmode = ObjectSnapType.Point | ObjectSnapType.EndPoint |
												 ObjectSnapType.MidPoint | ObjectSnapType.Center;
		private double flattenaccuracy = 0.0001;
		private bool gridOn = true;
		private double gridDX = 10.0;
		private double gridDY = 10.0;

		private string hmifilename = "";
		private string mastermachine = "";
		private bool lineweightOn = true;
		private double anchorangle = Math.PI / 2.0;
		private string sharedpath = "";
		private int undosteps = 20;
		private int gripRGB = 0x0022ff;
		private int gridRGB = 0x0ffffff;
		private bool echomode = true;
		private string deftemplate = "";
		private string floatinglicense = "";
		private int consoleheight = 10;
		private bool shownc = true;
		private bool checkformessages = true;
		private int sheetColor = -9868950;
		private UnitlessDrawingUnits filescalemode = UnitlessDrawingUnits.AsUnits;
		private bool usedwgmeasurement = true;
		private int floatingTimeout = 3000;
		private bool show_captions = true;
		private bool transparent_images = true;
		private bool expert_user = true;
		private int autosave_counter = 1;
		/// <summary>
		/// Read from Program.DefaultDrawingFontFamily once, at construction; a later reassignment
		/// of that value does not reach an existing instance.
		/// </summary>
		private string parttextfont = Program.DefaultDrawingFontFamily;
		private int parttextcolor = CadColor.Magenta;
		/// <summary>
		/// "AUTO" is already upper-case, which matches what the GraphicDriver setter would store.
		/// </summary>
		private string graphicdriver = "AUTO";
		private bool filledreports = true;
		private bool newreports = true;
		private bool runreportscripts = true;

		private string proxyport = "8080";
		private string proxyhost = "proxy.company.local";
		private string proxyuser = "";
		private string proxypassword = "";
		private string _OrganizerServer = "localhost";
		private string _OrganizerPort = "3306";
		private string _OrganizerUser = "root";
		private string _OrganizerPassword = "";
		private string _OrganizerDB = "OrganizerDB";
		private string _SheetsServer = "localhost";
		private string _SheetsPort = "3306";
		private string _SheetsUser = "root";
		private string _SheetsPassword = "";
		private string _SheetsDB = "Production";
		private bool translateHelp = true;
		#endregion;
	}

	#endregion;
}
