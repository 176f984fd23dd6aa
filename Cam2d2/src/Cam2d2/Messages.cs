namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class Messages
	{
		public const string BackViewToolTip = "";
		public const string BottomViewToolTip = "";
		public const string DegreeMark = "";
		public const string ESCToCancel = "";
		public const string FrontViewToolTip = "";
		public const string LeftViewToolTip = "";
		public const string LegendMinValueText1 = "";
		public const string LegendTitleFontName = "";
		public const string MSKOr = "";
		public const string PanButtonToolTip = "";
		public const string RCBAngle = "";
		public const string RCBMaxAngleCfg = "";
		public const string RCBSect = "";
		public const string RightViewToolTip = "";
		public const string TopViewToolTip = "";
		public const string TrackballButtonToolTip = "";
		public const string ViewportLegendSubtitle1 = "";
		public const string ViewportLegendTitle1 = "";
		public const string WorldSymbolNA = "";
		public const string WorldSymbolX = "";
		public const string WorldSymbolY = "";
		public const string WorldSymbolZ = "";
		public const string ZoomFitButtonToolTip = "";
		public const string ZoomToolTip = "";
		public const string ZoomWindowButtonToolTip = "";
	}
}
