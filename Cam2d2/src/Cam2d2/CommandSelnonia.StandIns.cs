namespace Cam2d2
{
	public partial class CommandSelnonia
	{
		/// <summary>
		/// The selection prompts of the test commands offer no default.
		/// </summary>
		static class CAD
		{
			internal const string SelectableFilter = null;
		}

		/// <summary>
		/// A stand-in for the new licence system's evaluation codes (the test command
		/// NewLicenseSystem): it makes no code and takes none.
		/// </summary>
		static class Activation
		{
			internal static string Generate(bool evaluation)
			{
				return null;
			}
		}

		static class Licensing
		{
			internal static void InsertEvalCode(string code)
			{
			}
		}
	}
}
