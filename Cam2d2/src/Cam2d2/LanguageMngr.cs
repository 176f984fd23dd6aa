using DALVEREX.DORROTRA;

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
