using System.IO;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The files and settings of the developer test commands, kept in the program's data folder.
	/// </summary>
	internal static class ConfigXML
	{
		public static string DefaultTVL { get { return Path.Combine(CoreAPI.ApplicationData, "Default.tvl"); } }

		public static string LentixPolyRead { get { return Path.Combine(CoreAPI.ApplicationData, "LentixPoly.txt"); } }

		public static string ReportTemplate { get { return Path.Combine(CoreAPI.ApplicationData, "Report.docx"); } }

		public static string ReportSaveLocationBase { get { return Path.Combine(CoreAPI.ApplicationData, "Report"); } }

		/// <summary>
		/// Marks where the IV starts in an encrypted message; DecryptMessage skips its 9 chars.
		/// </summary>
		public const string IVDifferentiator = "|IVSTART|";
	}
}
