namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class IGFORMAT
	{
		public const string AUTOTOOLCENTERPOINT = "";
		public const string CUTORDEREXTENTS = "";
		public const string GANTRYOVERLAP = "";
		public const string HEAD6AXIS = "";
		public const string HEADCLEARMAX = "";
		public const string HEADDRILLLIMIT = "";
		public const string HEADDRILLMAX = "";
		public const string HEADDRILLSAFEHEIGHTMIN = "";
		public const string HEADTOGETHER = "";
		public const string IGEMSDATE = "";
		public const string LASEROPTIMIZEDIAMETER = "";
		public const string MATERIALLENGTH = "";
		public const string MATERIALNAME = "";
		public const string MATERIALQUANTITY = "";
		public const string MATERIALWIDTH = "";
		public const string MAXGANTRYDIFF = "";
		public const string MINGANTRYCLEARANCE = "";
		public const string MOVETOSAFEHEIGHT = "";
		public const string NESTDISTANCE = "";
		public const string PARTLIST = "";
		public const string PFILEDATE = "";
		public const string PROGSTOP = "";
		public const string SHARDLIST = "";
		public const string SHTRDISTMIN = "";
		public const string TILESCOLS = "";
		public const string TILESDX = "";
		public const string TILESDY = "";
		public const string TILESROWS = "";
		public const string UNITSYSTEM = "";
		public const string USERTUBEMODE = "";
		public const string XMAXORDER = "";
		public const string ZEROPOINT = "";
	}
}
