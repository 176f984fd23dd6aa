namespace Cam2d2
{
	/// <summary>
	/// The names that the tile cut form keeps its settings under (the settings file and each
	/// value), and the title of its colour choice.
	/// </summary>
	internal static class Labels
	{
		public const string IDS_IGEMSLIbrary = "IDS_IGEMSLIbrary";
		public const string IDS_GridOffset = "IDS_GridOffset";
		public const string IDS_NoNesting = "IDS_NoNesting";
		public const string IDS_TextColor = "IDS_TextColor";
		public const string IDS_MarkTextColor = "";
		public const string LeadIn = "LeadIn";
		public const string LeadOut = "LeadOut";
		public const string Piercing = "Piercing";
		public const string UseCompensation = "UseCompensation";
	}
}
