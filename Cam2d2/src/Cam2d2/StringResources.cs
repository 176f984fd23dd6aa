namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class StringResources
	{
		public const string COST_TEMPLATE = "";
		public const string HELP_CUTTING = "";
		public const string HELP_DRILLING = "";
		public const string HELP_GENERAL = "";
		public const string HELP_MARKING = "";
		public const string HELP_OUTPUT = "";
		public const string HELP_PIERCING = "";
		public const string HELP_ZAXIS = "";
		public const string MACHINE_SETUP_DIALOG = "";
		public const string MACHINE_SETUP_SELECTED = "";
		public const string MHS19_ERR = "";
		public const string MHS20_ERR = "";
		public const string PALETTE_TEMPLATE = "";
		public const string PLASMA2_XML = "";
		public const string SLASH = "";
		public const string TXT = "";
	}
}
