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
