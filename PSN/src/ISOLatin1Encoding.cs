/*
 * Builds the ISOLatin1Encoding array from the shared ASCII names (code 45 named minus), overwrites
 * codes 144 to 255 from its own table, and hands the list to StandardEncoding.Build.
 */
namespace PSN
{
	/// <summary>
	/// The ISOLatin1Encoding vector of the PostScript Language Reference.
	/// </summary>
	internal static class ISOLatin1Encoding
	{
		/// <summary>
		/// Entry i belongs to code 144 + i; null entries become /.notdef in Build.
		/// </summary>
		static readonly string[] upper =
		{
			// 144..255
			"dotlessi", "grave", "acute", "circumflex", "tilde", "macron", "breve", "dotaccent",
			"dieresis", null, "ring", "cedilla", null, "hungarumlaut", "ogonek", "caron",
			"space", "exclamdown", "cent", "sterling", "currency", "yen", "brokenbar", "section",
			"dieresis", "copyright", "ordfeminine", "guillemotleft", "logicalnot", "hyphen", "registered", "macron",
			"degree", "plusminus", "twosuperior", "threesuperior", "acute", "mu", "paragraph", "periodcentered",
			"cedilla", "onesuperior", "ordmasculine", "guillemotright", "onequarter", "onehalf", "threequarters", "questiondown",
			"Agrave", "Aacute", "Acircumflex", "Atilde", "Adieresis", "Aring", "AE", "Ccedilla",
			"Egrave", "Eacute", "Ecircumflex", "Edieresis", "Igrave", "Iacute", "Icircumflex", "Idieresis",
			"Eth", "Ntilde", "Ograve", "Oacute", "Ocircumflex", "Otilde", "Odieresis", "multiply",
			"Oslash", "Ugrave", "Uacute", "Ucircumflex", "Udieresis", "Yacute", "Thorn", "germandbls",
			"agrave", "aacute", "acircumflex", "atilde", "adieresis", "aring", "ae", "ccedilla",
			"egrave", "eacute", "ecircumflex", "edieresis", "igrave", "iacute", "icircumflex", "idieresis",
			"eth", "ntilde", "ograve", "oacute", "ocircumflex", "otilde", "odieresis", "divide",
			"oslash", "ugrave", "uacute", "ucircumflex", "udieresis", "yacute", "thorn", "ydieresis"
		};

		public static TArray Create(VirtualMemory where)
		{
			string[] names = StandardEncoding.AsciiNames(true);
			// AsciiNames returns a fresh array on every call, so overwriting it here does not
			// affect StandardEncoding.
			for (int i = 0; i < upper.Length; i++) names[144 + i] = upper[i];
			return StandardEncoding.Build(where, names);
		}
	}
}
