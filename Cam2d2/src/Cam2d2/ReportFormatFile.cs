namespace Cam2d2
{
	/// <summary>
	/// The report script a new one starts from; its text is not in the program's sources (hidden,
	/// like the strings of ad.ajm), so a new script starts empty.
	/// </summary>
	internal static class ReportFormatFile
	{
		public static string DefaultText { get { return string.Empty; } }
	}
}
