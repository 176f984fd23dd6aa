namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class KeyValues
	{
		public const string NO_NAME = "";
		public const string PARTID_ALTERNATIVECOLOR = "";
		public const string PARTID_COMMONCUT = "";
		public const string PARTID_CUSTOMERNAME = "";
		public const string PARTID_DATENAME = "";
		public const string PARTID_DBIDNAME = "";
		public const string PARTID_FILLER = "";
		public const string PARTID_GUIDNAME = "";
		public const string PARTID_HASALTERNATIVECOLOR = "";
		public const string PARTID_NAMENAME = "";
		public const string PARTID_PRIORITY = "";
		public const string PARTID_QUANTITYNAME = "";
		public const string PARTID_ROT = "";
		public const string PARTID_USEHOLES = "";
		public const string PARTID_USER1 = "";
		public const string PARTID_USER2 = "";
		public const string PARTID_USER3 = "";
		public const string PARTID_USER4 = "";
		public const string PARTID_USER5 = "";
	}
}
