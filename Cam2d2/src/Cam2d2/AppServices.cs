using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// What the CAM commands ask of the program's services.
	/// </summary>
	internal static class AppServices
	{
		/// <summary>
		/// Whether the program runs with a valid licence (its protection key found and in force).
		/// </summary>
		public static bool RunningKey
		{
			get { return CoreAPI.DALVEREXLicense != null && CoreAPI.DALVEREXLicense.GetIsValid(); }
		}
	}
}
