using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Settings of the CAM module's drawing.
	/// </summary>
	internal static class CamConfig
	{
		/// <summary>
		/// The font of the texts put on parts (their names), the program's part text font.
		/// </summary>
		public static string Font
		{
			get { return CoreAPI.SystemVariables.PartTextFont; }
		}
	}
}
