namespace PSN
{
	/// <summary>
	/// Turns character codes of one font into glyph outlines on the current path (BuildChar) and
	/// gives their advance (CharWidth). setfont makes one from the font dictionary by its FontType.
	/// </summary>
	public abstract class FontDecoder
	{
		TDict font;

		protected FontDecoder(TDict font)
		{
			this.font = font;
		}

		/// <summary>
		/// The font dictionary the decoder was built from.
		/// </summary>
		public TDict Font
		{
			get { return font; }
		}

		internal abstract void BuildChar(ExecutionContext ps, int ch, bool render);

		internal abstract void CharWidth(ExecutionContext ps, int ch, out double x, out double y);

		/// <summary>
		/// The glyph name the font's Encoding gives the code; /.notdef past its end.
		/// </summary>
		protected TAny GetEncodingName(int idx)
		{
			TArray encoding = TArray.Cast(font.Get(new TName("Encoding", true)));
			if (idx < 0 || idx >= encoding.Length) return new TName(".notdef", true);
			return encoding.Get(idx);
		}

		/// <summary>
		/// FontType 1 fonts are decoded from their charstrings; FontType 99 is the emulation of a
		/// standard font by an installed typeface (see findfont). Other types raise invalidfont.
		/// </summary>
		public static FontDecoder CreateDecoder(TDict font)
		{
			int fonttype = TNumber.Cast(font.Get(new TName("FontType", true))).IntValue;
			switch (fonttype)
			{
				case 1: return new Type1Decoder(font);
				case 99: return new Type99Decoder(font);
				default:
					throw new Stop(PostScriptError.invalidfont, "setfont => unsupported FontType " + fonttype);
			}
		}
	}
}
