/*
 * Serves the editor's prompts, names and filter texts through static, parameterless methods that
 * keep no state and have no side effects, so they may be called any number of times, in any order,
 * without setup.
 */
namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Prompts, names and file filters of the bevel editor. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class Bev5xStrings
	{
		/// <summary>
		/// Because these are methods rather than constants, they are evaluated at each call, and
		/// their results cannot be used where C# requires a compile-time value, such as a case
		/// label or an attribute argument.
		/// </summary>
		public static string Blank() { return string.Empty; }
		public static string EdgeSeparator() { return string.Empty; }
		public static string ExportingStep() { return string.Empty; }
		/// <summary>
		/// Filter01 to Filter14 are separate members rather than an array, so each caller names its
		/// entry directly, and a reference to a member that does not exist fails to compile.
		/// </summary>
		public static string Filter01() { return string.Empty; }
		public static string Filter02() { return string.Empty; }
		public static string Filter03() { return string.Empty; }
		public static string Filter04() { return string.Empty; }
		public static string Filter05() { return string.Empty; }
		public static string Filter06() { return string.Empty; }
		public static string Filter07() { return string.Empty; }
		public static string Filter08() { return string.Empty; }
		public static string Filter09() { return string.Empty; }
		public static string Filter10() { return string.Empty; }
		public static string Filter11() { return string.Empty; }
		public static string Filter12() { return string.Empty; }
		public static string Filter13() { return string.Empty; }
		public static string Filter14() { return string.Empty; }
		public static string FirstBlockName() { return string.Empty; }
		public static string FirstEntityPrompt() { return string.Empty; }
		/// <summary>
		/// FirstPointPrompt to FourthPointPrompt are four independent methods; a caller asking for
		/// points in turn picks each prompt by name, as nothing indexes them.
		/// </summary>
		public static string FirstPointPrompt() { return string.Empty; }
		public static string FourthPointPrompt() { return string.Empty; }
		public static string ImportKnownFiles() { return string.Empty; }
		public static string KnownFiles() { return string.Empty; }
		public static string NativeExtension() { return string.Empty; }
		public static string OffsetDistancePrompt() { return string.Empty; }
		public static string ResultSeparator() { return string.Empty; }
		public static string SaveAsFilter() { return string.Empty; }
		public static string SecondBlockName() { return string.Empty; }
		public static string SecondEntityPrompt() { return string.Empty; }
		public static string SecondPointPrompt() { return string.Empty; }
		public static string SelectCurvePrompt() { return string.Empty; }
		public static string SelectFacesPrompt() { return string.Empty; }
		public static string StepDefaultName() { return string.Empty; }
		public static string StepFilter() { return string.Empty; }
		public static string TestPointPrompt() { return string.Empty; }
		public static string TextureImageFile() { return string.Empty; }
		public static string TextureMaterialName() { return string.Empty; }
		public static string ThirdPointPrompt() { return string.Empty; }
		public static string TransMagicFilter() { return string.Empty; }
		public static string TransMagicKnownFiles() { return string.Empty; }
	}
}
