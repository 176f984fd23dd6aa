namespace Cam2d2
{
	/// <summary>
	/// The folders under the shared folder where the material files and the AWJ speed copies are
	/// kept, metric and inch apart; each ends with a backslash so a file name can follow.
	/// </summary>
	public static class Cam2WPF
	{
		public const string LoadMatDir = "Materials\\";
		public const string LoadMatDirInch = "MaterialsInch\\";
		public const string AWJSpeedValuesDir = "AWJSpeedValues\\";
		public const string AWJSpeedValuesDirInch = "AWJSpeedValuesInch\\";
	}
}
