namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Settings file names (UserConfig ids).
	/// </summary>
	public static class CalcPath
	{
		public static class FileNames
		{
			public static string TXTcfg { get { return nameof(TXTcfg); } }
		}
	}
}
