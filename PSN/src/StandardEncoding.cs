/*
 * Builds 256-entry name arrays for encodings. AsciiNames fills printable codes 32 to 126, each
 * encoding overwrites its upper range, and Build turns the list into a literal TArray in the given
 * VirtualMemory with one TName per code.
 */
namespace PSN
{
	/// <summary>
	/// The StandardEncoding vector of the PostScript Language Reference: 256 glyph names, /.notdef
	/// where a code has none.
	/// </summary>
	internal static class StandardEncoding
	{
		/// <summary>
		/// Entry i belongs to code 161 + i; null means that code has no glyph name.
		/// </summary>
		static readonly string[] upper =
		{
			// 161..255
			"exclamdown", "cent", "sterling", "fraction", "yen", "florin", "section", "currency",
			"quotesingle", "quotedblleft", "guillemotleft", "guilsinglleft", "guilsinglright", "fi", "fl", null,
			"endash", "dagger", "daggerdbl", "periodcentered", null, "paragraph", "bullet", "quotesinglbase",
			"quotedblbase", "quotedblright", "guillemotright", "ellipsis", "perthousand", null, "questiondown", null,
			"grave", "acute", "circumflex", "tilde", "macron", "breve", "dotaccent", "dieresis",
			null, "ring", "cedilla", null, "hungarumlaut", "ogonek", "caron", "emdash",
			null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
			"AE", null, "ordfeminine", null, null, null, null, "Lslash", "Oslash", "OE", "ordmasculine", null, null, null, null, null,
			"ae", null, null, null, "dotlessi", null, null, "lslash", "oslash", "oe", "germandbls", null, null, null, null
		};

		internal static string[] AsciiNames(bool isolatin1)
		{
			// Codes outside 32..126 stay null and become .notdef in Build.
			string[] names = new string[256];
			string[] punct =
			{
				"space", "exclam", "quotedbl", "numbersign", "dollar", "percent", "ampersand", "quoteright",
				"parenleft", "parenright", "asterisk", "plus", "comma", isolatin1 ? "minus" : "hyphen", "period", "slash"
			};
			for (int i = 0; i < 16; i++) names[32 + i] = punct[i];
			string[] digits = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };
			for (int i = 0; i < 10; i++) names[48 + i] = digits[i];
			string[] mid = { "colon", "semicolon", "less", "equal", "greater", "question", "at" };
			for (int i = 0; i < 7; i++) names[58 + i] = mid[i];
			for (int i = 0; i < 26; i++)
			{
				// A letter's name is the letter itself; for example, code 65 gets A.
				names[65 + i] = ((char)('A' + i)).ToString();
				names[97 + i] = ((char)('a' + i)).ToString();
			}
			string[] br = { "bracketleft", "backslash", "bracketright", "asciicircum", "underscore", "quoteleft" };
			for (int i = 0; i < 6; i++) names[91 + i] = br[i];
			string[] tail = { "braceleft", "bar", "braceright", "asciitilde" };
			for (int i = 0; i < 4; i++) names[123 + i] = tail[i];
			return names;
		}

		internal static TArray Build(VirtualMemory where, string[] names)
		{
			TArray res = new TArray(where, 256, true);
			for (int i = 0; i < 256; i++)
				res.RawArray[i] = new TName(names[i] ?? ".notdef", true);
			return res;
		}

		public static TArray Create(VirtualMemory where)
		{
			string[] names = AsciiNames(false);
			for (int i = 0; i < upper.Length; i++) names[161 + i] = upper[i];
			return Build(where, names);
		}
	}
}
