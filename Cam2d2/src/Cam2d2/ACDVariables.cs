namespace Cam2d2
{
	/// <summary>
	/// The names of the variables that an ACD file attaches to its objects and inserts: the kind
	/// of object (TYPE and its values) and the values of sheets, cut orders and parts.
	/// </summary>
	internal static class ACDVariables
	{
		public const string TYPE = "TYPE";
		public const string TYPE_PART = "PART";
		public const string TYPE_SHEET = "SHEET";
		public const string TYPE_CUTORDER = "CUTORDER";
		public const string TYPE_VIRTUALSCRAP = "VIRTUALSCRAP";
		public const string TYPE_SHEET_SHEET = "SHEET_SHEET";
		public const string TYPE_SHEET_HOLE = "SHEET_HOLE";
		public const string CUTORDER_IDS = "CUTORDER_IDS";
		public const string CUTORDER_LASTRAPID = "CUTORDER_LASTRAPID";
		public const string CUTORDER_LASTRAPIDX = "CUTORDER_LASTRAPIDX";
		public const string CUTORDER_LASTRAPIDY = "CUTORDER_LASTRAPIDY";
		public const string CUTORDER_USELASTRAPID = "CUTORDER_USELASTRAPID";
		public const string SHEET_AREA = "SHEET_AREA";
		public const string SHEET_NAME = "SHEET_NAME";
		public const string SHEET_QUANTITY = "SHEET_QUANTITY";
		public const string SHEET_TEXTHEIGHT = "SHEET_TEXTHEIGHT";
		public const string SHEET_TEXTPOSX = "SHEET_TEXTPOSX";
		public const string SHEET_TEXTPOSY = "SHEET_TEXTPOSY";
		public const string NPARTNO = "NPARTNO";
		public const string UNIQUEID = "UNIQUEID";
	}
}
