using System;
using System.IO;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty ("dd" is searched for with
	// String.Replace, which takes no empty string, so it gets one zero char).
	internal static class StringsG
	{
		public const string Empty = "";
		public const string dd = "\0";
		public const string docxext = "";
		public const string notepad = "";
		public const string pdfext = "";
	}

	/// <summary>
	/// The number format that the module's text exports (the STL facets of a ruled bevel) write
	/// their coordinates with.
	/// </summary>
	internal static class Module
	{
		public const string NumberFormat = "0.000000";
	}

	/// <summary>
	/// Degrees to radians, as the toolpath divider takes the machine's angles.
	/// </summary>
	internal static class Kinematics
	{
		public const double DEGTORAD = Math.PI / 180;
	}

	/// <summary>
	/// The names of the variables that an ACD file attaches to its objects and inserts: the kind
	/// of object (TYPE and its values) and the values of sheets, cut orders and parts.
	/// </summary>
	internal static class ACDVariables
	{
		public const string TYPE = "TYPE";
		public const string TYPE_PART = "PART";
		public const string TYPE_SHEET = "SHEET";
		public const string TYPE_CUTORDER = "CUTORDER";
		public const string TYPE_VIRTUALSCRAP = "VIRTUALSCRAP";
		public const string TYPE_SHEET_SHEET = "SHEET_SHEET";
		public const string TYPE_SHEET_HOLE = "SHEET_HOLE";
		public const string CUTORDER_IDS = "CUTORDER_IDS";
		public const string CUTORDER_LASTRAPID = "CUTORDER_LASTRAPID";
		public const string CUTORDER_LASTRAPIDX = "CUTORDER_LASTRAPIDX";
		public const string CUTORDER_LASTRAPIDY = "CUTORDER_LASTRAPIDY";
		public const string CUTORDER_USELASTRAPID = "CUTORDER_USELASTRAPID";
		public const string SHEET_AREA = "SHEET_AREA";
		public const string SHEET_NAME = "SHEET_NAME";
		public const string SHEET_QUANTITY = "SHEET_QUANTITY";
		public const string SHEET_TEXTHEIGHT = "SHEET_TEXTHEIGHT";
		public const string SHEET_TEXTPOSX = "SHEET_TEXTPOSX";
		public const string SHEET_TEXTPOSY = "SHEET_TEXTPOSY";
		public const string NPARTNO = "NPARTNO";
		public const string UNIQUEID = "UNIQUEID";
	}

	/// <summary>
	/// The operation codes of a part's operation blocks as NCLisp2 files them (CutPartData.NoOpt)
	/// and passes them to WritePart: drilling 1, marking 2, pre-piercing 3, cutting 4, and 7 for
	/// a 3D operation with a measure point, whose blocks go out first.
	/// </summary>
	public enum CommandOperation
	{
		DRILL = 0x01,
		MARK = 0x02,
		BLOCK = 0x03,
		TOOLDELAY = 0x07
	}

	/// <summary>
	/// The kind of the first value of the program-stop command.
	/// </summary>
	public enum CommandInstruction
	{
		PROGSTOP = 1
	}

	/// <summary>
	/// The flag that a part header carries: 0 for a plain part, 8 for one written for its drilling
	/// (as WritePart gets it for drilling by part).
	/// </summary>
	internal static class Condition2
	{
		public const int Generic = 0;
		public const int SpardaLightAluminum5mm = 8;
	}

	/// <summary>
	/// The indent that a part header and its tool set command are written with.
	/// </summary>
	public enum LispConstant
	{
		CONF_GENERIC_PART = 1,
		CONF_GENERIC_TOOL = 1
	}

	/// <summary>
	/// The colours of the information outlines that the post-processor draws.
	/// </summary>
	internal static class InfoLayers
	{
		public const int Fixture = 1;
	}

	/// <summary>
	/// The text of a tool set that no operation has set yet.
	/// </summary>
	internal static class ToolStrings
	{
		public static string UnitialisedValue()
		{
			return "";
		}
	}

	/// <summary>
	/// Names of the attributes that the 3D and bevel parts carry, as the post-processor reads them.
	/// </summary>
	internal static class Vars
	{
		public const string ATTR_3DMAT_OFS = "ATTR_3DMAT_OFS";
		public const string ATTR_3DMAT_TCP = "ATTR_3DMAT_TCP";
		public const string ATTR_CAD_FREE_NAV = "ATTR_CAD_FREE_NAV";
		public const string ATTR_FEATURES_LIST = "ATTR_FEATURES_LIST";
		public const string ATTR_MATERIAL_ANGLE = "ATTR_MATERIAL_ANGLE";
		public const string ATTR_MATERIAL_ANORMAL = "ATTR_MATERIAL_ANORMAL";
		public const string ATTR_MATERIAL_WIDTH = "ATTR_MATERIAL_WIDTH";
	}

	internal static class BEVELP3ATTLIST
	{
		public const string AUTOTOOLCENTERX = "AUTOTOOLCENTERX";
		public const string AUTOTOOLCENTERY = "AUTOTOOLCENTERY";
		public const string AUTOTOOLCENTERZ = "AUTOTOOLCENTERZ";
		public const string HEADBOXBUFFMAX = "HEADBOXBUFFMAX";
		public const string HEADDRILLBUFFMAX = "HEADDRILLBUFFMAX";
		public const string HEADDRILLSAFEHEIGHTMIN = "HEADDRILLSAFEHEIGHTMIN";
		public const string HEADDRILLYPOSMAX = "HEADDRILLYPOSMAX";
		public const string HEADDRILLYPOSMIN = "HEADDRILLYPOSMIN";
		public const string HEADORIGINX = "HEADORIGINX";
		public const string HEADORIGINY = "HEADORIGINY";
		public const string HEADORIGINZ = "HEADORIGINZ";
	}

	internal static class UserPrepData
	{
		public const string DATAPOINTOFFSETSDEFS = "DATAPOINTOFFSETSDEFS";
		public const string DATAPOINTOFFSETSNORMALS = "DATAPOINTOFFSETSNORMALS";
		public const string DATAPOINTS = "DATAPOINTS";
	}

	// Holders of hidden strings, of the same kind as ad.ajm and Lex (IGLOGIC beside IGFORMAT);
	// their strings are not in the sources, so each one that the callers name is empty.
	internal static class IGLOGIC
	{
		public const string CLOSEPARENS = "";
		public const string LISTS = "";
		public const string OPENPARENS = "";
	}

	internal static class CoreStrings
	{
		public const string drqm = "";
		public const string gcgo = "";
	}

	internal static class LicInfo
	{
		public const string MODULE_TOUCH_PROBE = "";
	}

	public partial class NCLisp2
	{
		// The post-processor's hidden strings (empty, see IGFORMAT); the names of the operation
		// passes are those that GetOps files them under. PARTSLIST is searched for with
		// String.Replace, which takes no empty string, so it gets one zero char.
		const string BEGINPART = "";
		const string CLOSEBRACKET = "";
		const string COMMA = "";
		const string COMMANDSDONE = "";
		const string CUTORDERNOTINUSE = "";
		const string DRAWFIXTURE = "";
		const string FORMAT = "";
		const string LISPFILEGENERATED = "";
		const string MIDLFILE = "";
		const string NCOMMANDLISTDONE = "";
		const string NDFINITIONSDONE = "";
		const string NDFINITIONSDONECD = "";
		const string NONE = "";
		const string OPENBRACKET = "";
		const string PARTSLIST = "\0";
		const string QUALITYDONE = "";
		const string SETDATAPOINT = "";
		const string SPACE = "";
		const string THICKNESSDONE = "";
		const string TXTFILE = "";
		const string DRILLING = NCMessage.LOCSTR__DRILLPRIM;
		const string INKJET = NCMessage.LOCSTR__ADVHMARKPRIM;
		const string PREPIERCING = NCMessage.CAM_FORM2_NCLISP_5;
		const string DEFAULT = NCMessage.LOCSTR__TAK;

		/// <summary>
		/// A part header without a flag (a plain part).
		/// </summary>
		void WritePart(StringWriter sw, int cidx, ref int partidx, EntityPart partent, double cox, double coy, int mode, Dictionary<PartID, int> pdefs, Dictionary<PartInstance, int> pinst)
		{
			WritePart(sw, cidx, ref partidx, partent, cox, coy, mode, pdefs, pinst, 0);
		}
	}
}

namespace Rapido
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class ajm
	{
		public const string lhz = "";
		public const string lki = "";
		public const string lkj = "";
		public const string lkk = "";
		public const string lkl = "";
		public const string lkm = "";
		public const string lnd = "";
		public const string msk = "";
		public const string msl = "";
	}
}

namespace Cam2d2
{
	/// <summary>
	/// The module's resource strings that the tile forms keep their settings under: the name of
	/// the settings file and of each value (each resource holds its own name).
	/// </summary>
	internal static class Resource1
	{
		internal static string TileFixtureSettings => "TileFixtureSettings";
		internal static string TileFixtureRows => "TileFixtureRows";
		internal static string TileFixtureCols => "TileFixtureCols";
		internal static string TileFixtureDeltaX => "TileFixtureDeltaX";
		internal static string TileFixtureDeltaY => "TileFixtureDeltaY";
		internal static string TileFixtureStopX => "TileFixtureStopX";
		internal static string TileFixtureStopY => "TileFixtureStopY";
		internal static string TipupAvoidanceSettings => "TipupAvoidanceSettings";
		internal static string TipupAvoidanceMinTipupWidth => "TipupAvoidanceMinTipupWidth";
		internal static string TipupAvoidanceMinTipupHeight => "TipupAvoidanceMinTipupHeight";
		internal static string TipupAvoidanceBoxDir => "TipupAvoidanceBoxDir";
	}

	/// <summary>
	/// The names that the tile cut form keeps its settings under (the settings file and each
	/// value), and the title of its colour choice.
	/// </summary>
	internal static class Labels
	{
		public const string IDS_IGEMSLIbrary = "IDS_IGEMSLIbrary";
		public const string IDS_GridOffset = "IDS_GridOffset";
		public const string IDS_NoNesting = "IDS_NoNesting";
		public const string IDS_TextColor = "IDS_TextColor";
		public const string IDS_MarkTextColor = "";
		public const string LeadIn = "LeadIn";
		public const string LeadOut = "LeadOut";
		public const string Piercing = "Piercing";
		public const string UseCompensation = "UseCompensation";
	}
}

namespace Cam2d2
{
	// Hidden strings looked up by number (the settings keys, command keys and help topics of the
	// sort dialogs) and the name holder Strings2, of the same kind as ad.ajm and Lex; their
	// strings are not in the sources, so each one is empty.
	internal static class NumberedStrings
	{
		public static string Key(this int id) => "";
		public static string CommandKey(this int id) => "";
		public static string HelpID(this int id) => "";
	}

	internal static class Strings2
	{
		public const string Unnamed = "";
	}
}

namespace Cam2d2
{
	/// <summary>
	/// The machine's head types (Machine2.HeadType, the index in the machine form's list): no
	/// tilting head, the tilting heads (1 to 4, 2 and 4 with RTCP), two heads, an electrode.
	/// </summary>
	internal static class HeadType
	{
		public const int None = 0;
		public const int DualHeads = 3;
		public const int Electrode = 5;
	}

	/// <summary>
	/// The height sensor kinds (Machine2.ZSensorType, the machine form's first three choices).
	/// </summary>
	internal static class SensorType
	{
		public const int Fix = 0;
		public const int Analog = 1;
		public const int Digital = 2;
	}

	/// <summary>
	/// The Z axis kinds (Machine2.ZAxisType, the machine form's three choices).
	/// </summary>
	internal static class ZAxisType
	{
		public const int Fix = 0;
		public const int OnOff = 1;
		public const int Proportional = 2;
	}

	// Holders of hidden strings, of the same kind as ad.ajm and Lex; their strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class DALVEREXConsoleCommand
	{
		public const string axoemsreport = "";
		public const string ReportFolder = "";
		public const string ReportFolderCost = "";
	}

	internal static class Cam2d2Utilz
	{
		internal static class Loc_Resources
		{
			public const string BUTTON1 = "";
			public const string LEAD = "";
			public const string LEADCOMBO = "";
			public const string PANEL1 = "";
		}
	}

	public partial class NCLisp2
	{
		// The names of the commands that the measuring, drilling and special marking write
		// (hidden strings, see IGFORMAT).
		static class Transform2
		{
			public const string Dimension3DDrillRect = "";
			public const string LW = "";
			public const string LWDXYZEOABC = "";
			public const string LWYZ = "";
		}
	}
}

namespace Cam2d2.PostProcess
{
	/// <summary>
	/// How the drawing's axes lie on the machine table (Machine2.AxisDirection, the index in the
	/// machine form's list): which drawing axis is machine X, which is Y, and their signs.
	/// </summary>
	internal static class AxisDirection
	{
		public const int XY = 0;
		public const int _X_Y = 1;
		public const int X_Y = 2;
		public const int _X__Y = 3;
		public const int YX = 4;
		public const int Y_X = 5;
		public const int _YX = 6;
		public const int _Y_X = 7;
	}
}

namespace Cam2d2
{
	// Holders of hidden strings of the machine form (the settings names), of the same kind as
	// ad.ajm and Lex; not in the sources, so empty.
	internal static class KU
	{
		public static string DORROTRAKey() => "";
	}

	internal static class KS
	{
		public const string LastTab = "";
	}

	/// <summary>
	/// The responses of the machine form's script window (MachineExtraForm closes with "OK" or
	/// "Cancel").
	/// </summary>
	internal static class KE
	{
		public const string OK = "OK";
	}
}

namespace Cam2d2
{
	// Holders of hidden strings (the name of the circle lead file, the names of the marking and
	// gripping parts), of the same kind as ad.ajm and Lex; not in the sources, so empty.
	internal static class String_Enum
	{
		public const string File_Circle = "";
	}

	internal static class QBTerms
	{
		public const string ID_Terms_Marked = "";
		public const string ID_Terms_Griph = "";
	}
}

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// The colours that the ISO post-processor draws its output with: the cut moves.
	/// </summary>
	internal static class LayerType
	{
		public const int CutLayer = 1;
	}
}

namespace Cam2d2
{
	// Holders of hidden strings (the name of a cut in the process plan, the file of the IHEAD
	// calibration map), of the same kind as ad.ajm and Lex; not in the sources, so empty (so no
	// map file is found).
	internal static class LanguageDictionary
	{
		public const string PROCESS_PLAN_CUTTING = "";
	}

	internal static class PathsDefinition
	{
		public const string IHEADMapFileName = "";
	}
}

namespace DALVEREX
{
	/// <summary>
	/// The text of an internal message, in the user's language where the translation table has it.
	/// </summary>
	internal static class RefactorThis
	{
		public static string LongName(string text)
		{
			return DALVEREX.DORROTRA.Translator.GetString(text);
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// A dialog of named values, one row each (distances, angles, feeds, numbers, switches, names,
	/// qualities), with OK and Cancel below them. The forms of the module that only edit a few
	/// values are made of it.
	/// </summary>
	public class ValueForm : System.Windows.Forms.Form
	{
		readonly System.Windows.Forms.TableLayoutPanel table = new System.Windows.Forms.TableLayoutPanel();

		public ValueForm(string caption)
		{
			Text = caption;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			AutoSize = true;
			AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			table.ColumnCount = 2;
			table.AutoSize = true;
			table.Dock = System.Windows.Forms.DockStyle.Top;
			table.Padding = new System.Windows.Forms.Padding(8);
			System.Windows.Forms.FlowLayoutPanel buttons = new System.Windows.Forms.FlowLayoutPanel
			{
				FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft,
				Dock = System.Windows.Forms.DockStyle.Bottom,
				AutoSize = true,
				Padding = new System.Windows.Forms.Padding(8)
			};
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button { Text = LTF.Cancel, DialogResult = System.Windows.Forms.DialogResult.Cancel };
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button { Text = LTF.OK, DialogResult = System.Windows.Forms.DialogResult.OK };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(table);
			Controls.Add(buttons);
		}

		T Add<T>(string label, T control) where T : System.Windows.Forms.Control
		{
			table.Controls.Add(new System.Windows.Forms.Label { Text = label, AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left });
			control.Width = 140;
			table.Controls.Add(control);
			return control;
		}

		UniEdit AddEdit(string label, double value, UnitType edit, UnitType editper, UnitType us, UnitType usper, UnitType valueunit)
		{
			UniEdit e = Add(label, new UniEdit());
			e.EditUnit = edit;
			e.EditUnitPer = editper;
			e.USEditUnit = us;
			e.USEditUnitPer = usper;
			e.ValueUnit = valueunit;
			e.Value = value;
			return e;
		}

		/// <summary>A distance in millimetres (shown in inches in the US unit system).</summary>
		public UniEdit AddDist(string label, double value)
		{
			return AddEdit(label, value, UnitType.Millimeter, UnitType.None, UnitType.Inch, UnitType.None, UnitType.Millimeter);
		}

		/// <summary>An angle in radians, shown in degrees.</summary>
		public UniEdit AddAngle(string label, double value)
		{
			return AddEdit(label, value, UnitType.DegreesCCW, UnitType.None, UnitType.DegreesCCW, UnitType.None, UnitType.RadiansCCW);
		}

		/// <summary>A feed in millimetres per minute.</summary>
		public UniEdit AddFeed(string label, double value)
		{
			return AddEdit(label, value, UnitType.Millimeter, UnitType.Minute, UnitType.Inch, UnitType.Minute, UnitType.Millimeter);
		}

		public System.Windows.Forms.NumericUpDown AddNumber(string label, int value, int min, int max)
		{
			return Add(label, new System.Windows.Forms.NumericUpDown { Minimum = min, Maximum = max, Value = Math.Max(min, Math.Min(max, value)) });
		}

		public System.Windows.Forms.CheckBox AddCheck(string label, bool value)
		{
			return Add(label, new System.Windows.Forms.CheckBox { Checked = value });
		}

		public System.Windows.Forms.TextBox AddText(string label, string value)
		{
			return Add(label, new System.Windows.Forms.TextBox { Text = value ?? "" });
		}

		public QualityCombo AddQuality(string label, Quality value)
		{
			QualityCombo q = Add(label, new QualityCombo());
			q.SelectedQuality = value;
			return q;
		}
	}

	/// <summary>
	/// Asks for the feeds and the longest rapid move to convert, and converts the rapid moves of
	/// the selected parts into feed moves (DORROTRALispEngine.ConvertRapids).
	/// </summary>
	internal static class ConvertRapidsForm
	{
		static double cutfeed = 1000, rapidfeed = 1000, maxdist = 10;
		static bool crossings;

		public static void Apply()
		{
			List<LinkListNode<Entity>> parts = CamAPI.SelectParts();
			if (parts == null || parts.Count == 0)
				return;
			using (ValueForm f = new ValueForm(LTF.Rapid))
			{
				UniEdit cut = f.AddFeed(LTF.Feed, cutfeed);
				UniEdit rapid = f.AddFeed(LTF.Rapid, rapidfeed);
				UniEdit dist = f.AddDist(LTF.Distance, maxdist);
				System.Windows.Forms.CheckBox cross = f.AddCheck(LTF.Intersection, crossings);
				if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				cutfeed = cut.Value;
				rapidfeed = rapid.Value;
				maxdist = dist.Value;
				crossings = cross.Checked;
			}
			foreach (LinkListNode<Entity> n in parts)
				DORROTRALispEngine.ConvertRapids(n, cutfeed, rapidfeed, maxdist, crossings);
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
	}

	/// <summary>
	/// The settings file of a post-processor for a machine: beside the post-processor, named after
	/// it and the machine (a missing file is simply not loaded).
	/// </summary>
	internal static class ProcessSettingsForm
	{
		public static string PostProcessorConfigFile(string file, Machine2 mac)
		{
			if (string.IsNullOrEmpty(file))
				return "";
			return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file) ?? "",
				System.IO.Path.GetFileNameWithoutExtension(file) + "." + mac.Name + System.IO.Path.GetExtension(file));
		}
	}
}

namespace Cam2d2.Tube
{
	/// <summary>
	/// Edits a tube: its length. The values last used are kept in the user's settings
	/// (GetDefValue/SetDefValue). TubeMode 0 means the editing is done.
	/// </summary>
	public class TubeForm : ValueForm
	{
		const string Settings = "TubeForm";
		readonly EntityTube tube;
		readonly UniEdit length;

		public int TubeMode { get; private set; }

		public TubeForm(EntityTube t) : base(LTF.Length)
		{
			tube = t;
			length = AddDist(LTF.Length, t.Length);
			// Shown non-modally (InputTubeForm), where a button's dialog result alone does not
			// close the form.
			((System.Windows.Forms.Button)AcceptButton).Click += delegate { Close(); };
			((System.Windows.Forms.Button)CancelButton).Click += delegate { Close(); };
			FormClosed += delegate
			{
				if (DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					tube.Length = Math.Max(10.0, length.Value);
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
				}
				TubeMode = 0;
			};
		}

		public static double GetDefValue(string key, double def)
		{
			using (UserConfig uc = new UserConfig(Settings, false, false))
				return uc.Real(key, def);
		}

		public static void SetDefValue(string key, double value)
		{
			using (UserConfig uc = new UserConfig(Settings, false, false))
				uc[key] = value;
		}
	}

	/// <summary>
	/// Edits the values of a hole in a tube: name, quality, position, angle, tilts, projection,
	/// lead-in and chamfer. The values go into the feature on OK.
	/// </summary>
	public class HoleForm : ValueForm
	{
		public HoleForm(TubeFeatureHole f, EntityTube tube) : base(LTF.Hole)
		{
			System.Windows.Forms.TextBox name = AddText(LTF.Name, f.Username);
			QualityCombo quality = AddQuality(LTF.Quality, f.Quality);
			UniEdit pos = AddDist(LTF.Distance, f.Pos);
			UniEdit angle = AddAngle(LTF.Angle, f.Angle);
			UniEdit longitude = AddAngle(LTF.Tilt, f.LongitudeTilt);
			UniEdit latitude = AddAngle(LTF.Tilt, f.LatitudeTilt);
			System.Windows.Forms.CheckBox projected = AddCheck(LTF.Projection, f.Projected);
			UniEdit lead = AddDist(LTF.Lead, f.LeadinLength);
			UniEdit depth = AddDist(LTF.Chamfer, f.ChamferDepth);
			UniEdit chamferangle = AddAngle(LTF.Chamfer, f.ChamferAngle);
			FormClosed += delegate
			{
				if (DialogResult != System.Windows.Forms.DialogResult.OK)
					return;
				f.Username = name.Text;
				f.Quality = quality.SelectedQuality;
				f.Pos = pos.Value;
				f.Angle = angle.Value;
				f.LongitudeTilt = longitude.Value;
				f.LatitudeTilt = latitude.Value;
				f.Projected = projected.Checked;
				f.LeadinLength = lead.Value;
				f.ChamferDepth = depth.Value;
				f.ChamferAngle = chamferangle.Value;
			};
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Edits the definition of a simulated head (its axes, tilts and units) in a property grid and
	/// saves it back to its file on OK. A missing file starts from an empty definition.
	/// </summary>
	internal static class EditSim3dForm
	{
		public static void Apply(string file, bool noAngleInterpolation)
		{
			HeadDefinition h = new HeadDefinition();
			h.Load(file);
			using (System.Windows.Forms.Form f = new System.Windows.Forms.Form())
			{
				f.Text = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(file));
				f.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				f.ClientSize = new System.Drawing.Size(420, 520);
				System.Windows.Forms.PropertyGrid grid = new System.Windows.Forms.PropertyGrid { Dock = System.Windows.Forms.DockStyle.Fill, SelectedObject = h };
				System.Windows.Forms.FlowLayoutPanel buttons = new System.Windows.Forms.FlowLayoutPanel
				{
					FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft,
					Dock = System.Windows.Forms.DockStyle.Bottom,
					AutoSize = true
				};
				System.Windows.Forms.Button cancel = new System.Windows.Forms.Button { Text = LTF.Cancel, DialogResult = System.Windows.Forms.DialogResult.Cancel };
				System.Windows.Forms.Button ok = new System.Windows.Forms.Button { Text = LTF.OK, DialogResult = System.Windows.Forms.DialogResult.OK };
				buttons.Controls.Add(cancel);
				buttons.Controls.Add(ok);
				f.Controls.Add(grid);
				f.Controls.Add(buttons);
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
					h.Save(file);
				}
			}
		}
	}
}

namespace DALVEREX.DORROTRA.SpecialApp.MarkingSpiral
{
	/// <summary>
	/// Marks a spiral: asks for its outer radius and the distance between its turns, then for its
	/// centre, and adds the spiral (from the outer radius inward, in half-turn arcs) to the drawing.
	/// </summary>
	internal static class SpiralForm
	{
		static double radius = 50, pitch = 5;

		public static void SpiralMarking()
		{
			using (Cam2d2.ValueForm f = new Cam2d2.ValueForm(LTF.Marking))
			{
				UniEdit r = f.AddDist(LTF.Radius, radius);
				UniEdit p = f.AddDist(LTF.Distance, pitch);
				if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				radius = r.Value;
				pitch = p.Value;
			}
			if (radius <= 0 || pitch <= 0)
				return;
			Point2d c;
			if (CoreAPI.GetPoint(out c, null, LTF.Center) != InputResult.OK)
				return;
			DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(Spiral(c, radius, pitch), CoreAPI.CurrentDrawing.Variables.CurrentColor);
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}

		/// <summary>
		/// Half circles, all counterclockwise, crossing the X axis through the centre on
		/// alternate sides, each crossing half a pitch closer to the centre, until the radius
		/// runs out.
		/// </summary>
		internal static Poly2d Spiral(Point2d c, double radius, double pitch)
		{
			Poly2d p = new Poly2d();
			for (int k = 0; ; k++)
			{
				double r = radius - k * pitch * 0.5;
				if (r <= 0)
					break;
				p.Add(new Point2d(c.x + (k % 2 == 0 ? r : -r), c.y), 1.0);
			}
			return p;
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Shows the tilt, cone and lag curves of a TVL set, one thickness at a time (the one nearest
	/// the thickness given is chosen first), and lets their values be edited in place.
	/// </summary>
	internal static class TVLForm
	{
		public static void Apply(ref TVLMat m, string title, double thickness)
		{
			if (m == null)
				return;
			using (System.Windows.Forms.Form f = new System.Windows.Forms.Form())
			{
				f.Text = title;
				f.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				f.ClientSize = new System.Drawing.Size(520, 420);
				System.Windows.Forms.ListBox list = new System.Windows.Forms.ListBox { Dock = System.Windows.Forms.DockStyle.Left, Width = 140 };
				System.Windows.Forms.PropertyGrid grid = new System.Windows.Forms.PropertyGrid { Dock = System.Windows.Forms.DockStyle.Fill };
				int best = -1;
				for (int i = 0; i < m.tvls.Count; i++)
				{
					list.Items.Add(Format.RealToString(m.tvls[i].Thickness, 3, true) + " " + m.tvls[i].CutPar);
					if (best < 0 || Math.Abs(m.tvls[i].Thickness - thickness) < Math.Abs(m.tvls[best].Thickness - thickness))
						best = i;
				}
				TVLMat mat = m;
				list.SelectedIndexChanged += delegate { grid.SelectedObject = list.SelectedIndex < 0 ? null : mat.tvls[list.SelectedIndex]; };
				f.Controls.Add(grid);
				f.Controls.Add(list);
				if (best >= 0)
					list.SelectedIndex = best;
				f.ShowDialog();
			}
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Edits a ruled bevel of a part: its name and accuracy. On OK its preview in the view is
	/// built again from the edited bevel.
	/// </summary>
	internal class RuledBevelEditForm : ValueForm
	{
		public RuledBevelEditForm(RuledBevel rb, PartDef part, devDept.Eyeshot.Control.Design view, List<List<devDept.Eyeshot.Entities.Entity>> ents, int idx)
			: base(rb.name)
		{
			System.Windows.Forms.TextBox name = AddText(LTF.Name, rb.name);
			UniEdit acc = AddDist(LTF.Accuracy, rb.Accuracy);
			FormClosed += delegate
			{
				if (DialogResult != System.Windows.Forms.DialogResult.OK)
					return;
				rb.name = name.Text;
				rb.Accuracy = Math.Max(0.0001, acc.Value);
				Material2 mat;
				Machine2 mac;
				CamAPI.GetMatMacOrDefault(out mat, out mac);
				foreach (devDept.Eyeshot.Entities.Entity ent in ents[idx])
					view.Entities.Remove(ent);
				ents[idx] = rb.CalcAdvBevel(mat.Thickness, rb.Accuracy);
				view.Entities.AddRange(ents[idx]);
				part.Uncache();
				view.Invalidate();
			};
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Edits the organizer's row of a part: its name, quantity and customer. The row is read as
	/// the part's properties read it and written back to the parts table on OK.
	/// </summary>
	internal class PartForm : ValueForm
	{
		public PartForm(int id) : base(LTF.Part)
		{
			DALVEREX.DORROTRA.DB.DBSQLite3 db = DALVEREX.DORROTRA.DB.DBSQLite3.Create(CoreAPI.PathShared + ad.ajm.gja());
			List<DALVEREX.DORROTRA.DB.Row> rows = db.Select(ad.ajm.isd() + id.ToString());
			if (rows.Count != 1)
				return;
			DALVEREX.DORROTRA.DB.Row row = rows[0];
			System.Windows.Forms.TextBox name = AddText(LTF.Name, row.AsString(ad.ajm.gea()));
			System.Windows.Forms.NumericUpDown quantity = AddNumber(LTF.Quantity, row.AsInt(ad.ajm.gjd()), 0, 1000000);
			System.Windows.Forms.TextBox customer = AddText(LTF.Customer, row.AsString(ad.ajm.gje()));
			FormClosed += delegate
			{
				if (DialogResult != System.Windows.Forms.DialogResult.OK)
					return;
				DALVEREX.DORROTRA.DB.Row changed = new DALVEREX.DORROTRA.DB.Row();
				changed[ad.ajm.gea()] = name.Text;
				changed[ad.ajm.gjd()] = (int)quantity.Value;
				changed[ad.ajm.gje()] = customer.Text;
				db.Update(ad.ajm.cbt(), ad.ajm.cbw() + id.ToString(), changed);
			};
		}
	}
}
