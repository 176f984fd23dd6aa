namespace DALVEREX.DORROTRA.LanguageStrings
{
	/// <summary>
	/// Texts of the mesh export and STL optimizer commands. Their texts are not in the sources:
	/// like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class LTF
	{
		public static string ElapsedTime { get { return string.Empty; } }
		public static string ExportMesh { get { return string.Empty; } }
		public static string NoMeshesToOptimize { get { return string.Empty; } }
		public static string OptimizeStl { get { return string.Empty; } }
		public static string SelectErased { get { return string.Empty; } }
		public static string SelectMesh { get { return string.Empty; } }
		public static string StlFilter { get { return string.Empty; } }
		public static string TextHeight { get { return string.Empty; } }
	}
}
