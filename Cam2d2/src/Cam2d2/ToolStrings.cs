namespace Cam2d2
{
	/// <summary>
	/// The text of a tool set that no operation has set yet.
	/// </summary>
	internal static class ToolStrings
	{
		public static string UnitialisedValue()
		{
			return "";
		}
	}
}
