using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The CAM module's text lookup: a key is given in the program's language by its translation
	/// table (Translator), or as it is when the table holds none.
	/// </summary>
	internal static class Main
	{
		public static string Language(string key)
		{
			return Translator.GetString(key);
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Text lookup by page and key (the key being the default text): given in the program's
	/// language by its translation table (Translator), or as it is when the table holds none.
	/// </summary>
	internal static class LanguageMngr
	{
		public static string GetTranslation(string page, string key)
		{
			return Translator.GetString(key);
		}
	}
}

namespace AD
{
	/// <summary>
	/// Hidden strings of the bevel cutting form (keys of its settings, image keys and messages),
	/// the same kind of holder as ad.ajm and Lex: nothing is decoded, every called accessor returns
	/// an empty string.
	/// </summary>
	public static class AdParams
	{
		public static string TolTipCC() { return string.Empty; }
		public static string bitds() { return string.Empty; }
		public static string bitem() { return string.Empty; }
		public static string bitkk() { return string.Empty; }
		public static string bitsn() { return string.Empty; }
		public static string bitva() { return string.Empty; }
		public static string bitvd() { return string.Empty; }
		public static string bitxx() { return string.Empty; }
		public static string bitya() { return string.Empty; }
		public static string bityd() { return string.Empty; }
		public static string costan() { return string.Empty; }
		public static string cuUseQuality() { return string.Empty; }
		public static string cuforover() { return string.Empty; }
		public static string cuover() { return string.Empty; }
		public static string cupiense() { return string.Empty; }
		public static string cuspeed() { return string.Empty; }
		public static string cutoolup() { return string.Empty; }
		public static string cutuser() { return string.Empty; }
		public static string cutype() { return string.Empty; }
		public static string dlab() { return string.Empty; }
		public static string fozlo() { return string.Empty; }
		public static string kyw() { return string.Empty; }
		public static string lealen() { return string.Empty; }
		public static string lealen2() { return string.Empty; }
		public static string qqp() { return string.Empty; }
		public static string qual() { return string.Empty; }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// The sheet database's names (its folders, files and the custom machine entry), a
	/// hidden-string holder like ad.ajm: their source is not part of the program's files, so each
	/// is empty.
	/// </summary>
	internal class DBLocalizableLabels
	{
		static readonly DBLocalizableLabels labels = new DBLocalizableLabels();

		public static DBLocalizableLabels Get()
		{
			return labels;
		}

		public string Custom { get { return string.Empty; } }
		public string Data { get { return string.Empty; } }
		public string DataInch { get { return string.Empty; } }
		public string SheetDB { get { return string.Empty; } }
		public string SheetDBName { get { return string.Empty; } }
	}
}

namespace lls
{
	/// <summary>
	/// Hidden strings of the poly lead command, the same kind of holder as ad.ajm: nothing is
	/// decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class nad
	{
		public static string lba() { return string.Empty; }
		public static string lnk() { return string.Empty; }
		public static string _cwk { get { return string.Empty; } }
		public static string _pnd { get { return string.Empty; } }
		public static string _tsa { get { return string.Empty; } }
		public static string mje { get { return string.Empty; } }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// What the test commands of CommandSelnonia share.
	/// </summary>
	public partial class CommandSelnonia
	{
		/// <summary>
		/// The tolerance of the test commands' geometry (mm).
		/// </summary>
		const double eps = 1e-6;

		/// <summary>
		/// The prompts of the test commands offer no default.
		/// </summary>
		const string DEFAULT_STRING = null;

		/// <summary>
		/// The selection prompts of the test commands offer no default either.
		/// </summary>
		const string CapturePointDelegate = null;

		/// <summary>
		/// The test commands' numbered texts: a hidden-string holder like ad.ajm, whose source is
		/// not part of the program's files, so each text is empty.
		/// </summary>
		static readonly NumberedTexts cm = new NumberedTexts();

		class NumberedTexts
		{
			public string cm(int index) { return string.Empty; }
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Key names of the command options' shortcuts, as ShortCutEx reads them.
	/// </summary>
	internal static class ShortCut
	{
		public const string BACKSPACE = "BACK";
	}

	/// <summary>
	/// What the CAM commands ask of the program's services.
	/// </summary>
	internal static class AppServices
	{
		/// <summary>
		/// Whether the program runs with a valid licence (its protection key found and in force).
		/// </summary>
		public static bool RunningKey
		{
			get { return CoreAPI.DALVEREXLicense != null && CoreAPI.DALVEREXLicense.GetIsValid(); }
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Settings of the CAM module's drawing.
	/// </summary>
	internal static class CamConfig
	{
		/// <summary>
		/// The font of the texts put on parts (their names), the program's part text font.
		/// </summary>
		public static string Font
		{
			get { return CoreAPI.SystemVariables.PartTextFont; }
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Characters the CAM commands put around and between the texts they write.
	/// </summary>
	internal static class Constant
	{
		public const string DOUBLE_QUOTE_STRING = "\"";
		public static readonly string Nl = Environment.NewLine;
	}

	/// <summary>
	/// Hidden strings of the vector display (its number formats), the same kind of holder as
	/// ad.ajm: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class RTF
	{
		public static string sCoordinateFormat { get { return string.Empty; } }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// The report script a new one starts from; its text is not in the program's sources (hidden,
	/// like the strings of ad.ajm), so a new script starts empty.
	/// </summary>
	internal static class ReportFormatFile
	{
		public static string DefaultText { get { return string.Empty; } }
	}

	/// <summary>
	/// The lead script a new one starts from; its text is not in the program's sources (hidden,
	/// like the strings of ad.ajm), so a new script starts empty.
	/// </summary>
	internal static class FrmLeadAppScript
	{
		public static string DefaultText { get { return string.Empty; } }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the cost estimate command (the output file name it gives the
	/// post-processor), the same kind of holder as ad.ajm: nothing is decoded, every called
	/// accessor returns an empty string.
	/// </summary>
	internal static class SecurityVerifier
	{
		internal static class Status
		{
			public static string Onl { get { return string.Empty; } }
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the tool setup commands (their ids), the same kind of holder as ad.ajm:
	/// nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class Key
	{
		public static string PartToolSetup { get { return string.Empty; } }
		public static string PartToolSetupExplode { get { return string.Empty; } }
	}

	/// <summary>
	/// Hidden strings of the cutoff command (the names it gives its part, lead and cut), the same
	/// kind of holder as ad.ajm: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class VES
	{
		public static string uid() { return string.Empty; }
	}

	/// <summary>
	/// Settings the CAM drawing shares.
	/// </summary>
	internal static class Globals
	{
		/// <summary>
		/// The font of the numbers drawn on parts: the program's part text font.
		/// </summary>
		public static string NumberFont
		{
			get { return CoreAPI.SystemVariables.PartTextFont; }
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the camera snapshot command (the name of its settings), the same kind of
	/// holder as ad.ajm: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class CmdGroupID
	{
		public static string Biskob { get { return string.Empty; } }
	}

	/// <summary>
	/// Hidden strings of the ruled bevel command (its id), the same kind of holder as ad.ajm:
	/// nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class guid
	{
		public static string CommandRuledBevel { get { return string.Empty; } }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Colours by their index in the program's palette (ColorUtil: 1 red, 2 yellow).
	/// </summary>
	internal enum ColorData
	{
		Red = 1,
		Yellow = 2
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Palette colours the CAM commands draw their previews in (104, as the lead previews of the
	/// part editing and quick commands).
	/// </summary>
	internal enum PresetColors
	{
		Preview = 104
	}
}

namespace Cam2d2
{
	/// <summary>
	/// The licence features the CAM commands ask CoreAPI about (by name).
	/// </summary>
	internal enum licenseFeature
	{
		CamModule
	}
}
