namespace Cam2d2.PostProcess
{
	/// <summary>
	/// What the post-processor command takes from the program around it: its texts by key
	/// (through the program's translation table; a key without an entry comes back as it is) and
	/// the place where it writes its output files.
	/// </summary>
	public static class ErpGlobal
	{
		public static readonly LanguageTable Languages = new LanguageTable();
		public static readonly FileMaskProvider MaskProvider = new FileMaskProvider();

		public class LanguageTable
		{
			public string Get(string key)
			{
				return DALVEREX.DORROTRA.Translator.GetString(key);
			}
		}

		public class FileMaskProvider
		{
			/// <summary>
			/// The full name of a work file of that name, in the user's temporary folder.
			/// </summary>
			public string MaskName(string name)
			{
				return System.IO.Path.Combine(System.IO.Path.GetTempPath(), name);
			}
		}
	}
}
