using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Settings the CAM drawing shares.
	/// </summary>
	internal static class Globals
	{
		/// <summary>
		/// The font of the numbers drawn on parts: the program's part text font.
		/// </summary>
		public static string NumberFont
		{
			get { return CoreAPI.SystemVariables.PartTextFont; }
		}
	}
}
