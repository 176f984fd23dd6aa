namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class ReverseString
	{
		public const string B1JN3m0AJ7gvlwFJ7uWi = "";
		public const string HolesCommandId = "";
		public const string IN1Ypm3K6ahGLZYwplIx = "";
		public const string Rvbe04cvO0DhQSoyqa32 = "";
		public const string TEOb2H2OKWIQlaBN8Pj2 = "";
		public const string Xwvoqlhv41bBEklju1Ep = "";
		public const string YvSPXEoYRdgL1rfQo0ls = "";
		public const string _33AQjKXWEubrUneKJo9W = "";
		public const string _4TP8S9SqIYPQslSLzfwX = "";
		public const string _65mrYx1jLxj1JvcAOcIG = "";
		public const string d6WtHQYkdD4TBngnBpP7 = "";
		public const string ifB2TyPcfWznLZfV94au = "";
		public const string jVnX7iJ0vD3Pwxj69lgP = "";
		public const string xaKFcBeqgutmrpRZTlat = "";
		public const string xbQ5wbawKbU0A4nxqJy3 = "";
		public const string yS1rsmxbK2EjqUElZSMf = "";
	}
}
