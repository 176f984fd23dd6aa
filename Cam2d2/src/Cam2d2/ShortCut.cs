namespace Cam2d2
{
	/// <summary>
	/// Key names of the command options' shortcuts, as ShortCutEx reads them.
	/// </summary>
	internal static class ShortCut
	{
		public const string BACKSPACE = "BACK";
	}
}
