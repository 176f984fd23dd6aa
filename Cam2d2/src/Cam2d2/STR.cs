namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class STR
	{
		public const string General_CancelByUser = "";
		public const string General_NoDrawingOpen = "";
		public const string cut2_fast_cutting_piercing = "";
		public const string cut2_fast_cutting_quality = "";
		public const string cut2_fast_mode2 = "";
		public const string cut2_fast_scribing_piercing = "";
		public const string cut2_fast_unique_id = "";
		public const string cut2_group = "";
		public const string cut2_import_unique_id = "";
		public const string cut2_ncfile = "";
		public const string cut2_process_to = "";
		public const string cut2_report_file = "";
		public const string cut2_select = "";
		public const string cut_leadin_lt = "";
		public const string dxf = "";
	}
}
