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
