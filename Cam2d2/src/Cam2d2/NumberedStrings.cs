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
}
