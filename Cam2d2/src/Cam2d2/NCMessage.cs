namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class NCMessage
	{
		public const string CAM_FORM2_NCLISP_5 = "";
		public const string CAM_FORM2_NCLISP_6 = "";
		public const string CAM_FORM2_NESTPARTSLIST_60 = "";
		public const string CAM_FORM2_NESTPARTSLIST_61 = "";
		public const string CAM_FORM2_NESTPARTSLIST_62 = "";
		public const string LOCSTR__ADVHMARKPRIM = "";
		public const string LOCSTR__DRILLINGMESSAGE = "";
		public const string LOCSTR__DRILLPRIM = "";
		public const string LOCSTR__EMPTY = "";
		public const string LOCSTR__INIT = "";
		public const string LOCSTR__PAUSEMESSAGE = "";
		public const string LOCSTR__PREPIERCINGMESSAGE = "";
		public const string LOCSTR__SWATCHES_2 = "";
		public const string LOCSTR__TAK = "";
		public const string LOCSTR__TOOLSETMESSAGE = "";
		public const string LOCSTR__TOOLSETMESSAGE_M = "";
		public const string LOCSTR__WPARTMESSAGE = "";
		public const string LOCSTR__ZIPMESSAGE = "";
	}
}
