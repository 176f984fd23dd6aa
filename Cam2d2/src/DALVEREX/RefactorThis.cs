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
