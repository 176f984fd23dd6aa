namespace Cam2d2
{
	/// <summary>
	/// The responses of the machine form's script window (MachineExtraForm closes with "OK" or
	/// "Cancel").
	/// </summary>
	internal static class KE
	{
		public const string OK = "OK";
	}
}
