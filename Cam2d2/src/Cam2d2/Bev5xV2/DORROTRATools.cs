namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Texts shown by the module's tools, translated to the user's language.
	/// </summary>
	public static class DORROTRATools
	{
		public static string Translate(string text)
		{
			return DALVEREX.DORROTRA.Translator.GetString(text);
		}
	}
}
