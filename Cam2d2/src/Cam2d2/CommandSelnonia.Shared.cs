namespace Cam2d2
{
	/// <summary>
	/// What the test commands of CommandSelnonia share.
	/// </summary>
	public partial class CommandSelnonia
	{
		/// <summary>
		/// The tolerance of the test commands' geometry (mm).
		/// </summary>
		const double eps = 1e-6;

		/// <summary>
		/// The prompts of the test commands offer no default.
		/// </summary>
		const string DEFAULT_STRING = null;

		/// <summary>
		/// The selection prompts of the test commands offer no default either.
		/// </summary>
		const string CapturePointDelegate = null;

		/// <summary>
		/// The test commands' numbered texts: a hidden-string holder like ad.ajm, whose source is
		/// not part of the program's files, so each text is empty.
		/// </summary>
		static readonly NumberedTexts cm = new NumberedTexts();

		class NumberedTexts
		{
			public string cm(int index) { return string.Empty; }
		}
	}
}
