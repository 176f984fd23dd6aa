/*
 * Supplies dialog texts as static read-only properties grouped only by name: buttons, group boxes,
 * numbered labels, point captions, and X, Y, Z and TX, TY, TZ entries numbered 1 to 3. Every
 * getter computes its result on each read and keeps nothing, so reads need no setup and have no
 * order.
 */
namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Texts of the bevel editor dialogs. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class CAM2D2STR
	{
		/// <summary>
		/// These are get-only properties with no setter or backing field, so assigning one does not
		/// compile, and each read calls the getter afresh.
		/// </summary>
		public static string Adjust3P { get { return string.Empty; } }
		public static string Adjust3PHelp { get { return string.Empty; } }
		public static string Button4 { get { return string.Empty; } }
		public static string Button5 { get { return string.Empty; } }
		public static string Cancel { get { return string.Empty; } }
		public static string GroupBox1 { get { return string.Empty; } }
		public static string GroupBox2 { get { return string.Empty; } }
		public static string GroupBox3 { get { return string.Empty; } }
		public static string GroupBox4 { get { return string.Empty; } }
		public static string GroupBox5 { get { return string.Empty; } }
		public static string GroupBox6 { get { return string.Empty; } }
		public static string GroupBox7 { get { return string.Empty; } }
		public static string GroupBox8 { get { return string.Empty; } }
		/// <summary>
		/// Members are in ordinal text order, which is why Label10 to Label18 sit between Label1
		/// and Label2; there are eighteen numbered labels plus LabelX, LabelY and LabelZ.
		/// </summary>
		public static string Label1 { get { return string.Empty; } }
		public static string Label10 { get { return string.Empty; } }
		public static string Label11 { get { return string.Empty; } }
		public static string Label12 { get { return string.Empty; } }
		public static string Label13 { get { return string.Empty; } }
		public static string Label14 { get { return string.Empty; } }
		public static string Label15 { get { return string.Empty; } }
		public static string Label16 { get { return string.Empty; } }
		public static string Label17 { get { return string.Empty; } }
		public static string Label18 { get { return string.Empty; } }
		public static string Label2 { get { return string.Empty; } }
		public static string Label3 { get { return string.Empty; } }
		public static string Label4 { get { return string.Empty; } }
		public static string Label5 { get { return string.Empty; } }
		public static string Label6 { get { return string.Empty; } }
		public static string Label7 { get { return string.Empty; } }
		public static string Label8 { get { return string.Empty; } }
		public static string Label9 { get { return string.Empty; } }
		public static string LabelX { get { return string.Empty; } }
		public static string LabelY { get { return string.Empty; } }
		public static string LabelZ { get { return string.Empty; } }
		public static string Ok { get { return string.Empty; } }
		/// <summary>
		/// P1 to P3, PickP1 to PickP3 with their _Image companions, and Point1Group to Point3Group
		/// come in threes, one for each index 1 to 3, so a fourth index would need a new member in
		/// each set.
		/// </summary>
		public static string P1 { get { return string.Empty; } }
		public static string P2 { get { return string.Empty; } }
		public static string P3 { get { return string.Empty; } }
		public static string PickP1 { get { return string.Empty; } }
		public static string PickP1_Image { get { return string.Empty; } }
		public static string PickP2 { get { return string.Empty; } }
		public static string PickP2_Image { get { return string.Empty; } }
		public static string PickP3 { get { return string.Empty; } }
		public static string PickP3_Image { get { return string.Empty; } }
		public static string Point1Group { get { return string.Empty; } }
		public static string Point2Group { get { return string.Empty; } }
		public static string Point3Group { get { return string.Empty; } }
		/// <summary>
		/// SelectAdjust3P, Adjust3P and Adjust3PHelp share the Adjust3P stem but are read
		/// separately; nothing in the code links them.
		/// </summary>
		public static string SelectAdjust3P { get { return string.Empty; } }
		public static string Self { get { return string.Empty; } }
		public static string SourcePoints { get { return string.Empty; } }
		/// <summary>
		/// TX1 to TZ3 and X1 to Z3 form two grids of nine members, each combining one of three
		/// letters with an index from 1 to 3.
		/// </summary>
		public static string TX1 { get { return string.Empty; } }
		public static string TX2 { get { return string.Empty; } }
		public static string TX3 { get { return string.Empty; } }
		public static string TY1 { get { return string.Empty; } }
		public static string TY2 { get { return string.Empty; } }
		public static string TY3 { get { return string.Empty; } }
		public static string TZ1 { get { return string.Empty; } }
		public static string TZ2 { get { return string.Empty; } }
		public static string TZ3 { get { return string.Empty; } }
		public static string TargetPoints { get { return string.Empty; } }
		public static string X1 { get { return string.Empty; } }
		public static string X2 { get { return string.Empty; } }
		public static string X3 { get { return string.Empty; } }
		public static string Y1 { get { return string.Empty; } }
		public static string Y2 { get { return string.Empty; } }
		public static string Y3 { get { return string.Empty; } }
		public static string Z1 { get { return string.Empty; } }
		public static string Z2 { get { return string.Empty; } }
		public static string Z3 { get { return string.Empty; } }
	}
}
