namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Messages by their English text: no translation table is in the sources, so the text given
	/// is the message.
	/// </summary>
	public static class Globs
	{
		public static string GetMessage(string text) { return text; }
	}
}
