/*
 * Gives the solid modelling and bump commands one static read-only property per prompt or name.
 * Because these are properties rather than constants, each text is fetched when the calling
 * command runs, so a getter can change what it returns without the callers changing. Several
 * s_Bump_CmdOption_ texts have a matching _Description member, so an option's name and its
 * description are fetched separately.
 */
namespace Cam2d2
{
	/// <summary>
	/// Prompts and command names of the solid modelling and bump commands. Their texts are not in
	/// the sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class Loc
	{
		public static string Chamfer { get { return string.Empty; } }
		public static string Cone { get { return string.Empty; } }
		public static string Cylinder { get { return string.Empty; } }
		public static string Fillet { get { return string.Empty; } }
		public static string Loft { get { return string.Empty; } }
		public static string PrimSurface { get { return string.Empty; } }
		public static string SelectEdge { get { return string.Empty; } }
		public static string SpecifyDistance { get { return string.Empty; } }
		public static string SpecifyRadius { get { return string.Empty; } }
		public static string Sphere { get { return string.Empty; } }
		public static string Union1 { get { return string.Empty; } }
		public static string Union2 { get { return string.Empty; } }
		public static string offset { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Fit { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Fit_Description { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Mirror { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotate_1 { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotate_180 { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotate_1_Description { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotate_45 { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotated { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Rotated_Description { get { return string.Empty; } }
		public static string s_Bump_CmdOption_Undo { get { return string.Empty; } }
		public static string s_Bump_CmdOption_dec_1 { get { return string.Empty; } }
		public static string s_Bump_CmdOption_dec_1_Description { get { return string.Empty; } }
		public static string s_Bump_CmdOption_inc_45 { get { return string.Empty; } }
		public static string s_Bump_CmdOption_inc_45_Description { get { return string.Empty; } }
		public static string s_Bump_CutOut_Internal { get { return string.Empty; } }
		public static string s_Bump_CutOut_Internal_Left { get { return string.Empty; } }
		public static string space { get { return string.Empty; } }
	}
}
