namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class Loc
	{
		public const string Chamfer = "";
		public const string Cone = "";
		public const string Cylinder = "";
		public const string Fillet = "";
		public const string Loft = "";
		public const string PrimSurface = "";
		public const string SelectEdge = "";
		public const string SpecifyDistance = "";
		public const string SpecifyRadius = "";
		public const string Sphere = "";
		public const string Union1 = "";
		public const string Union2 = "";
		public const string offset = "";
		public const string s_Bump_CmdOption_Fit = "";
		public const string s_Bump_CmdOption_Fit_Description = "";
		public const string s_Bump_CmdOption_Mirror = "";
		public const string s_Bump_CmdOption_Rotate_1 = "";
		public const string s_Bump_CmdOption_Rotate_180 = "";
		public const string s_Bump_CmdOption_Rotate_1_Description = "";
		public const string s_Bump_CmdOption_Rotate_45 = "";
		public const string s_Bump_CmdOption_Rotated = "";
		public const string s_Bump_CmdOption_Rotated_Description = "";
		public const string s_Bump_CmdOption_Undo = "";
		public const string s_Bump_CmdOption_dec_1 = "";
		public const string s_Bump_CmdOption_dec_1_Description = "";
		public const string s_Bump_CmdOption_inc_45 = "";
		public const string s_Bump_CmdOption_inc_45_Description = "";
		public const string s_Bump_CutOut_Internal = "";
		public const string s_Bump_CutOut_Internal_Left = "";
		public const string space = "";
	}
}
