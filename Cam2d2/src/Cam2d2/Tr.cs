namespace Cam2d2
{
	/// <summary>
	/// Texts of the editor's dialogs and messages: _ translates a text through the program's
	/// Translator; the named texts are not in the sources and, like Lex, give an empty string.
	/// </summary>
	public static class Tr
	{
		public static string _(string text)
		{
			return DALVEREX.DORROTRA.Translator.GetString(text);
		}
		public static string ErrorTheSolidWasNotBooleanedWithAnyObject { get { return string.Empty; } }
		public static string ExportMethodForm { get { return string.Empty; } }
		public static string ExtrudeForm { get { return string.Empty; } }
	}
}
