namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class TXT
	{
		public const string AskForPolyP = "";
		public const string AskForPolyP2 = "";
		public const string CfgQualityCut = "";
		public const string CfgQualityPierce = "";
		public const string CfgQualityPrepCut = "";
		public const string EndPoint = "";
		public const string FeatureResimulateCutorder = "";
		public const string Lead0 = "";
		public const string OffsetDist = "";
		public const string Owner = "";
		public const string ParamPatcut = "";
		public const string PickPoint = "";
		public const string PixelPerWidth = "";
		public const string SelectBitmap = "";
		public const string SelectCutOrder = "";
		public const string SelectPolyForTangent = "";
		public const string TestPartName = "";
		public const string UniformBevelAngle1 = "";
		public const string UniformBevelAngle2 = "";
	}
}
