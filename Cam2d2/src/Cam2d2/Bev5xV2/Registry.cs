/*
 * Exposes a fixed set of key names as static read-only properties. Each getter returns its own
 * identifier through nameof, so the class holds no state and every call yields the same string.
 */
namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Names of the saved tool path defaults in the user configuration (ToolPathSettings.LoadDefault
	/// and SaveDefault): each key is its own name, the section is ToolSettingsPath.
	/// </summary>
	public static class Registry
	{
		/// <summary>
		/// nameof is resolved at compile time, so renaming any property here also changes the
		/// string it returns. The property name and the returned key cannot drift apart.
		/// </summary>
		public static string Accuracy { get { return nameof(Accuracy); } }
		public static string AccuracyByMachine { get { return nameof(AccuracyByMachine); } }
		public static string EngagementLength { get { return nameof(EngagementLength); } }
		public static string EngagementsMode { get { return nameof(EngagementsMode); } }
		public static string LeadIn { get { return nameof(LeadIn); } }
		public static string LeadOut { get { return nameof(LeadOut); } }
		public static string LoopsAngle { get { return nameof(LoopsAngle); } }
		public static string LoopsLoopsType { get { return nameof(LoopsLoopsType); } }
		public static string LoopsMinRadius { get { return nameof(LoopsMinRadius); } }
		public static string LoopsMinimal { get { return nameof(LoopsMinimal); } }
		public static string LoopsTilt { get { return nameof(LoopsTilt); } }
		public static string LoopsTiltByMachine { get { return nameof(LoopsTiltByMachine); } }
		public static string Overcut { get { return nameof(Overcut); } }
		public static string Piercing { get { return nameof(Piercing); } }
		public static string Quality { get { return nameof(Quality); } }
		public static string TiltedPiercing { get { return nameof(TiltedPiercing); } }
		public static string TiltedStandoff { get { return nameof(TiltedStandoff); } }
		public static string ToolPosFixedOffset { get { return nameof(ToolPosFixedOffset); } }
		public static string ToolPosFollowOffset { get { return nameof(ToolPosFollowOffset); } }
		public static string ToolPosPlaneOffset { get { return nameof(ToolPosPlaneOffset); } }
		public static string ToolPosPosition { get { return nameof(ToolPosPosition); } }
		public static string ToolSettingsPath { get { return nameof(ToolSettingsPath); } }
		public static string UseOvercut { get { return nameof(UseOvercut); } }
		/// <summary>
		/// Each getter stands alone, so the alphabetical order of the properties carries no meaning
		/// and new keys can go anywhere.
		/// </summary>
		public static string VectorsDisplayLength { get { return nameof(VectorsDisplayLength); } }
		public static string VectorsMaxLength { get { return nameof(VectorsMaxLength); } }
	}
}
