using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using DALVEREX.Genamo;
using PSN;

namespace PSN
{
	#region Type1 Decoder
	/// <summary>
	/// Decodes Type 1 charstrings into path operations on the interpreter's graphic state; decoder
	/// state lives in fields, so one instance must not decode two glyphs at once.
	/// </summary>
	class Type1Decoder : FontDecoder
	{
		// Type1 font (for type 1 charstrings)
		private TDict CharStrings;
		private TDict Private;
		private TArray Subrs;
		private TArray OtherSubrs;
		private TArray FontMatrix;
		private Matrix2d FontMatrixMatrix; // matrix representing the font matrix array

		/// <summary>
		/// Count of decrypted leading bytes discarded before the first command; taken from lenIV
		/// (a Private entry), default 4; -1 means the charstrings are not encrypted.
		/// </summary>
		private int decryptskip;   // bytes to skip into encrypted char string data
		private int stackindex;
		/// <summary>
		/// Operand stack for charstring numbers; more than 128 pending values raises invalidfont.
		/// </summary>
		private int[] stack = new int[128];

		/// <summary>
		/// Width and sidebearing fields hold Int32.MinValue until hsbw sets them, which CharWidth
		/// uses as its "not yet seen" marker.
		/// </summary>
		private int sidebearingx;
		private int charwidthx;
		private int charwidthy;

		/// <summary>
		/// Current callsubr nesting; return is only legal while this is above zero.
		/// </summary>
		private int recursiondepth; // depthnes of recursion in subr calls

		/// <summary>
		/// When true, hsbw skips its rmoveto so width extraction does not touch the path.
		/// </summary>
		private bool charwidthmode;

		/// <summary>
		/// The glyph origin in character space, where setcurrentpoint's absolute coordinates start.
		/// </summary>
		private Point2d glyphorigin;

		#region Constructor
		internal Type1Decoder(TDict font)
			: base(font)
		{

			// 'global' settings
			TNumber lenIV_ = (TDict.Cast(font.Get(new TName("Private", true))).TryGet(new TName("lenIV", true)) ?? font.TryGet(new TName("lenIV", true))) as TNumber;
			if (lenIV_ != null) decryptskip = lenIV_.IntValue;
			else decryptskip = 4;

			CharStrings = TDict.Cast(font.Get(new TName("CharStrings", true)));
			Private = TDict.Cast(font.Get(new TName("Private", true)));

			Subrs = TArray.Cast(Private.Get(new TName("Subrs", true)));
			// otherSubrs is optional -> we might not have any othersubrs (and thus no call)
			OtherSubrs = Private.TryGet(new TName("OtherSubrs", true)) as TArray;
			FontMatrix = TArray.Cast(font.Get(new TName("FontMatrix", true)));

			FontMatrixMatrix =
				new Matrix2d(
				TNumber.Cast(FontMatrix.RawArray[0]).RealValue,
				TNumber.Cast(FontMatrix.RawArray[1]).RealValue,
				TNumber.Cast(FontMatrix.RawArray[2]).RealValue,
				TNumber.Cast(FontMatrix.RawArray[3]).RealValue,
				TNumber.Cast(FontMatrix.RawArray[4]).RealValue,
				TNumber.Cast(FontMatrix.RawArray[5]).RealValue);
		}
		#endregion

		#region Code to render the glyphs onto the current path

		private void BeginGlyph(ExecutionContext ps)
		{
			// save away all gstate settings (but not the current path)
			OpGraphicState.gsave(ps);
			Point2d pt = ps.GraphicState.CurrentPoint;
			OpPath.newpath(ps);
			ps.PushOp(new TReal(pt.x));
			ps.PushOp(new TReal(pt.y));
			OpPath.moveto(ps);
		}

		private void EndGlyph(ExecutionContext ps)
		{
			Point2d pt = ps.GraphicState.CurrentPoint;
			OpPaint.fill(ps);
			OpGraphicState.grestore(ps);
			ps.PushOp(new TReal(pt.x));
			ps.PushOp(new TReal(pt.y));
			OpPath.moveto(ps);
		}

		private TString GetGlyphData(int idx)
		{
			TAny charstringname = GetEncodingName(idx);
			return CharStrings.TryGet(charstringname) as TString;
		}
		#endregion

		#region Decryption
		/// <summary>
		/// Decrypts one byte and advances the seed; returns -1 at end of data. The seed must be fed
		/// the cipher byte, not the plain one, or every later byte decodes wrong.
		/// </summary>
		private int Decrypt(TString source, ref ushort seed)
		{
			int cv = source.ReadChar();
			if (cv < 0) { return -1; }
			if (decryptskip < 0) return cv;
			// Shift binds tighter than xor, so this is cv ^ (seed >> 8).
			int pt = (byte)(cv ^ seed >> 8);
			ushort c1 = 52845;
			ushort c2 = 22719;
			ushort seedv = (ushort)cv;
			// Both steps wrap in 16 bits; the ushort casts keep the seed in 0..65535.
			seedv = (ushort)(unchecked(seedv + seed));
			seedv = (ushort)(unchecked(seedv * c1 + c2));
			seed = (ushort)seedv;
			return pt & 255;
		}
		#endregion

		#region Build char, and extract character widths

		/// <summary>
		/// Glyph advance is applied by a moveto from the starting point, so the current point ends
		/// one width further on even if the charstring moved elsewhere.
		/// </summary>
		internal override void BuildChar(ExecutionContext ps, int ch, bool render)
		{
			TString charstring = GetGlyphData(ch);
			if (charstring != null)
			{
				stackindex = 0;
				sidebearingx = Int32.MinValue;
				charwidthx = Int32.MinValue;
				charwidthy = Int32.MinValue;
				recursiondepth = 0;
				charwidthmode = false;

				// BeginGlyph must run before the ctm swap so gsave stores the caller's matrix and
				// grestore in EndGlyph brings it back.
				if (render) BeginGlyph(ps);
				Matrix2d savedctm = ps.GraphicState.ctm;
				// Charstring units go through the font matrix first, then the current transform.
				ps.GraphicState.ctm = FontMatrixMatrix * ps.GraphicState.ctm;
				// The start point is read in character space, where the advance below is added.
				Point2d ptbb = glyphorigin = ps.GraphicState.CurrentPoint;
				ExecuteEncryptedCharString(ps, charstring);
				// If the charstring had no hsbw, charwidthx is still Int32.MinValue and this moves
				// far off.
				ps.PushOp(new TReal(ptbb.x + charwidthx));
				ps.PushOp(new TReal(ptbb.y + charwidthy));
				OpPath.moveto(ps);
				ps.GraphicState.ctm = savedctm;
				if (render) EndGlyph(ps);
			}
		}

		/// <summary>
		/// Runs commands only until hsbw sets the width; a charstring that ends or returns before
		/// that throws instead of looping.
		/// </summary>
		internal override void CharWidth(ExecutionContext ps, int ch, out double x, out double y)
		{
			/* This function is tricky not to run into infinite loop.
			 * It emulates the point execution and checks for charwidth to be set (actually sidebearing not used)
			 */
			TString charstring = GetGlyphData(ch);
			if (charstring != null)
			{
				stackindex = 0;
				sidebearingx = Int32.MinValue;
				charwidthx = Int32.MinValue;
				charwidthy = Int32.MinValue;
				recursiondepth = 0;
				charwidthmode = true;

				// Decrypting consumes the string, so work on a copy to leave the font data
				// readable again.
				TString source = charstring.Clone() as TString;

				// 4330 is the charstring decryption seed; each subr and glyph starts again from
				// it.
				ushort seed = 4330;
				for (int i = 0; i < decryptskip; i++) Decrypt(source, ref seed);
				do
				{
					int raw = Decrypt(source, ref seed);
					// An end of data yields -1, which is no command and falls through to number
					// decoding and the internal error.
					if (!DoCommand(ps, (Type1Command)raw, ref seed, source)) throw new Exception("Unable to extract charwidth for symbol #" + ch.ToString());
				} while (charwidthx == Int32.MinValue && charwidthy == Int32.MinValue);
				if (charwidthx == Int32.MinValue || charwidthy == Int32.MinValue) throw new Exception("Unable to extract charwidth for symbol #" + ch.ToString());

				// Width is a vector, so only the linear part of the font matrix should count; the
				// result is in character space, not device space.
				Vector2d v = new Vector2d(charwidthx, charwidthy);
				v.Transform(FontMatrixMatrix);
				x = v.x;
				y = v.y;
			}
			else
			{
				x = 0;
				y = 0;
			}
		}
		#endregion

		#region Iterative (super recursive) execution of charstring
		// iterative execution of charstring (evil recursiveness..)
		private void ExecuteEncryptedCharString(ExecutionContext ps, TString charstring)
		{
			// copy source as we might do subroutine calls
			TString source = charstring.Clone() as TString;

			ushort seed = 4330; // seed for decryption
			for (int i = 0; i < decryptskip; i++) Decrypt(source, ref seed);
			bool iterate;
			do
			{
				// Reaching the end of data without endchar or return simply ends the string.
				int raw = Decrypt(source, ref seed);
				if (raw == -1) return;
				// Return and endchar both stop only this level; the caller resumes after callsubr.
				iterate = DoCommand(ps, (Type1Command)raw, ref seed, source);
			} while (iterate);
		}
		#endregion

		#region Command implementations

		internal bool DoCommand(ExecutionContext ps, Type1Command cmd, ref ushort seed, TString source)
		{
			/*
				0-31 : commands to def_charstring
				32-246 : numbers
				247-250 : numbers from -1131 to 1131
				251-254 : numbers from -1131 to 1131
				255 : 32 bit number
			 */
			switch (cmd)
			{
				// Hints are not used, only their operands dropped.
				case Type1Command.HSTEM: Pop(); Pop(); break;
				case Type1Command.VSTEM: Pop(); Pop(); break;
				case Type1Command.VMOVETO: ExecuteVMoveTo(ps, source, ref seed); break;
				case Type1Command.RLINETO: ExecuteRLineTo(ps, source, ref seed); break;
				case Type1Command.HLINETO: ExecuteHLineTo(ps, source, ref seed); break;
				case Type1Command.VLINETO: ExecuteVLineTo(ps, source, ref seed); break;
				case Type1Command.RCURVETO: ExecuteRCurveTo(ps, source, ref seed); break;
				case Type1Command.CLOSEPATH: ps.GraphicState.ClosePath(false); break;
				case Type1Command.CALLSUBR: ExecuteCallSubr(ps); break;
				case Type1Command.RETURN:
					// A top level return is a font error; inside a subr it ends that subr.
					if (recursiondepth <= 0) throw new Exception("Return command called without subroutine beeing called");
					return false;
				case Type1Command.ESCAPE: ExecuteEscape(ps, source, ref seed); break;
				case Type1Command.HSBW:
					// hsbw operands are sidebearing then width, so width pops first.
					charwidthx = Pop();
					charwidthy = 0;
					sidebearingx = Pop();
					// in charwidth mode we do not do this movement as it slows down much..., and is not needed for charwidth
					if (!charwidthmode)
					{
						// Start the outline at the left sidebearing relative to the glyph origin.
						ps.PushOp(new TInt(sidebearingx));
						ps.PushOp(new TInt(0));
						OpPath.rmoveto(ps);
					}
					break;
				case Type1Command.ENDCHAR:
					// we do not do closepath here, as this would close the current
					// 'contour' but we just jump away
					return false;

				case Type1Command.RMOVETO: ExecuteRMoveTo(ps, source, ref seed); break;
				case Type1Command.HMOVETO: ExecuteHMoveTo(ps, source, ref seed); break;
				case Type1Command.VHCURVETO: ExecuteVHCurveTo(ps, source, ref seed); break;
				case Type1Command.HVCURVETO: ExecuteHVCurveTo(ps, source, ref seed); break;
				default:
					// Any byte that is not a known command is treated as a number; 0, 2 and other
					// unassigned low codes reach the internal error.
					DoNumberCommand((int)cmd, ref seed, source);
					break;
			}
			return true;
		}

		/// <summary>
		/// Subr index pops first; the nesting check follows the lookup, so a bad index fails before
		/// the depth check.
		/// </summary>
		private void ExecuteCallSubr(ExecutionContext ps)
		{
			int n = Pop();
			TString subrs = TString.Cast(Subrs.Get(n));
			// the Type 1 format allows subroutine calls to be nested up to 10 deep
			if (recursiondepth >= 10) throw new Stop(PostScriptError.invalidfont, "Subroutine nesting too deep in Type1 decoder");
			recursiondepth++;
			// Each subr is decrypted from its own start with a fresh seed and a separate copy.
			ExecuteEncryptedCharString(ps, subrs);
			recursiondepth--;
		}

		private void ExecuteRMoveTo(ExecutionContext ps, TString source, ref ushort seed)
		{
			int yd = Pop();
			int xd = Pop();
			ps.PushOp(new TInt(xd));
			ps.PushOp(new TInt(yd));
			OpPath.rmoveto(ps);
		}

		private void ExecuteVMoveTo(ExecutionContext ps, TString source, ref ushort seed)
		{
			int dy = Pop();
			ps.PushOp(new TInt(0));
			ps.PushOp(new TInt(dy));
			OpPath.rmoveto(ps);
		}

		private void ExecuteHMoveTo(ExecutionContext ps, TString source, ref ushort seed)
		{
			int dx = Pop();
			ps.PushOp(new TInt(dx));
			ps.PushOp(new TInt(0));
			OpPath.rmoveto(ps);
		}

		/// <summary>
		/// Type 1 gives each control point relative to the previous one, while rcurveto wants all
		/// three relative to the curve start, hence the running sums.
		/// </summary>
		private void ExecuteRCurveTo(ExecutionContext ps, TString source, ref ushort seed)
		{
			int arg5 = Pop();
			int arg4 = Pop();
			int arg3 = Pop();
			int arg2 = Pop();
			int arg1 = Pop();
			int arg0 = Pop();
			ps.PushOp(new TInt(arg0));
			ps.PushOp(new TInt(arg1));
			ps.PushOp(new TInt(arg0 + arg2));
			ps.PushOp(new TInt(arg1 + arg3));
			ps.PushOp(new TInt(arg0 + arg2 + arg4));
			ps.PushOp(new TInt(arg1 + arg3 + arg5));
			OpPath.rcurveto(ps);
		}

		/// <summary>
		/// Starts horizontal, ends vertical: points (d1,0), (d1+d2,d3), (d1+d2,d3+d4).
		/// </summary>
		private void ExecuteHVCurveTo(ExecutionContext ps, TString source, ref ushort seed)
		{
			int arg4 = Pop();
			int arg3 = Pop();
			int arg2 = Pop();
			int arg1 = Pop();
			ps.PushOp(new TInt(arg1));
			ps.PushOp(new TInt(0));
			ps.PushOp(new TInt(arg1 + arg2));
			ps.PushOp(new TInt(arg3));
			ps.PushOp(new TInt(arg1 + arg2));
			ps.PushOp(new TInt(arg3 + arg4));
			OpPath.rcurveto(ps);
		}

		/// <summary>
		/// Starts vertical, ends horizontal: points (0,d1), (d2,d1+d3), (d2+d4,d1+d3).
		/// </summary>
		private void ExecuteVHCurveTo(ExecutionContext ps, TString source, ref ushort seed)
		{
			int arg4 = Pop();
			int arg3 = Pop();
			int arg2 = Pop();
			int arg1 = Pop();
			ps.PushOp(new TInt(0));
			ps.PushOp(new TInt(arg1));
			ps.PushOp(new TInt(arg2));
			ps.PushOp(new TInt(arg1 + arg3));
			ps.PushOp(new TInt(arg2 + arg4));
			ps.PushOp(new TInt(arg1 + arg3));
			OpPath.rcurveto(ps);
		}

		private void ExecuteRLineTo(ExecutionContext ps, TString source, ref ushort seed)
		{
			int yd = Pop();
			int xd = Pop();
			ps.PushOp(new TInt(xd));
			ps.PushOp(new TInt(yd));
			OpPath.rlineto(ps);
		}

		private void ExecuteHLineTo(ExecutionContext ps, TString source, ref ushort seed)
		{
			int dx = Pop();
			ps.PushOp(new TInt(dx));
			ps.PushOp(new TInt(0));
			OpPath.rlineto(ps);
		}

		private void ExecuteVLineTo(ExecutionContext ps, TString source, ref ushort seed)
		{
			int dy = Pop();
			ps.PushOp(new TInt(0));
			ps.PushOp(new TInt(dy));
			OpPath.rlineto(ps);
		}

		private int Pop()
		{
			if (stackindex == 0) throw new Stop(PostScriptError.stackunderflow, "Stack underflow in Type1 decoder");
			--stackindex;
			return stack[stackindex];
		}

		/// <summary>
		/// Number encoding: 32..246 give -107..107; 247..250 give 108..1131 from one more byte,
		/// e.g. 247 then 0 gives 108; 251..254 give the same range negated; 255 is a 4 byte big
		/// endian value.
		/// </summary>
		private void DoNumberCommand(int cmd, ref ushort seed, TString source)
		{
			int res = 0;
			if (cmd >= 32 && cmd < 247) res = cmd - (32 + 107);
			else if (cmd >= 247 && cmd <= 250) res = ((cmd - 247) << 8) + 108 + Decrypt(source, ref seed);
			else if (cmd >= 251 && cmd <= 254) res = -(((cmd - 251) << 8) + 108 + Decrypt(source, ref seed));
			else if (cmd == 255)
				for (int i = 0; i < 4; i++)
					res = (res << 8) + Decrypt(source, ref seed);
			else
				throw new Exception("Internal error in font decoder");
			if (stackindex >= stack.Length) throw new Stop(PostScriptError.invalidfont, "to much data pushed in type 1 decoder stack");
			stack[stackindex++] = res;
		}
		#endregion

		#region Extended Commands
		private void ExecuteSetCurrentPoint(ExecutionContext ps)
		{
			int y = Pop();
			int x = Pop();
			ps.PushOp(new TReal(glyphorigin.x + x));
			ps.PushOp(new TReal(glyphorigin.y + y));
			OpPath.moveto(ps);
		}

		/// <summary>
		/// Operands are b then a, result b / a with integer truncation toward zero.
		/// </summary>
		private void ExecuteDiv(ExecutionContext ps)
		{
			// the order of a and b is important for division!
			int a = Pop();
			int b = Pop();
			if (a == 0) throw new Stop(PostScriptError.undefinedresult, "Type1 decoder div => division by zero");
			// Stack has just lost two entries, so this push cannot overflow.
			stack[stackindex++] = b / a;
		}

		/// <summary>
		/// Othersubr number pops first, then argument count. Numbers 0..3 are handled here without
		/// running PostScript; 0 leaves two values for the following pop commands, 3 leaves 3.
		/// </summary>
		private void ExecuteCallOtherSubr(ExecutionContext ps)
		{
			int othersubr = Pop();
			int n = Pop();
			if (othersubr <= 3)
			{
				if (othersubr == 3)
				{
					Pop();
					ps.PushOp(new TInt(3));
				}
				else if (othersubr == 0)
				{
					// The operands are flex height, x and y, so y is on top.
					int y = Pop();
					int x = Pop();
					Pop();
					// Pushed in this order so the two later pop commands bring x back first, then
					// y.
					ps.PushOp(new TInt(y));
					ps.PushOp(new TInt(x));
				}
				else
				{
					for (int i = 0; i < n; i++) Pop();
				}
			}
			else
			{
				if (OtherSubrs == null) throw new Stop(PostScriptError.invalidaccess, "Call to OtherSubrs in Type1 decoder, but OtherSubrs does not exist in this font");
				if (othersubr < 0 || othersubr >= OtherSubrs.Length) throw new Exception("Othersubrs index out of range in Type1 decoder");
				// Arguments go to the interpreter's operand stack in reverse, so the last
				// charstring operand ends up deepest.
				for (int i = 0; i < n; i++) ps.PushOp(new TInt(Pop()));
				// Run the othersubr with systemdict and then the font dictionary on the dictionary
				// stack, both removed afterwards.
				ps.PushOp(ps.Interpreter.SystemDict);
				OpStringDictArray.begin(ps);
				ps.PushOp(this.Font);
				OpStringDictArray.begin(ps);
				ps.PushOp(OtherSubrs.RawArray[othersubr]);
				OpControl.exec(ps);
				OpStringDictArray.end(ps);
				OpStringDictArray.end(ps);
			}
		}

		/// <summary>
		/// Moves the top interpreter operand back onto the charstring stack; a non numeric operand
		/// fails in the cast.
		/// </summary>
		private void ExecutePop(ExecutionContext ps)
		{
			int ret = TNumber.Cast(ps.PeekOp(-1)).IntValue;
			ps.PopOp(1);
			if (stackindex >= stack.Length) throw new Stop(PostScriptError.invalidfont, "to much data pushed in type 1 decoder stack (ex-pop)");

			stack[stackindex++] = ret;
		}

		private void ExecuteEscape(ExecutionContext ps, TString source, ref ushort seed)
		{
			// The escape's second byte comes from the same encrypted stream and advances the seed.
			Type1ExCommand cmd = (Type1ExCommand)this.Decrypt(source, ref seed);

			switch (cmd)
			{
				case Type1ExCommand.DOTSECTION: break;
				case Type1ExCommand.VSTEM3: Pop(); Pop(); Pop(); Pop(); Pop(); Pop(); break;
				case Type1ExCommand.HSTEM3: Pop(); Pop(); Pop(); Pop(); Pop(); Pop(); break;
				// Accented characters are not composed; seac only drops its operands.
				case Type1ExCommand.SEAC: Pop(); Pop(); Pop(); Pop(); break;
				case Type1ExCommand.SBW: throw new Exception("Sidebearing SBW not implemented in type1 decoder");
				case Type1ExCommand.DIV: ExecuteDiv(ps); break;
				case Type1ExCommand.CALLOTHERSUBR: ExecuteCallOtherSubr(ps); break;
				case Type1ExCommand.POP: ExecutePop(ps); break;
				case Type1ExCommand.SETCURRENTPOINT: ExecuteSetCurrentPoint(ps); break;
				default: throw new Exception("Unknown extended command in Type1 decoder");
			}
		}
		#endregion
	} // Type1 Decoder
	#endregion

	#region Type99 Decoder
	/// <summary>
	/// Builds glyphs from an installed system font named by TrueTypeName, with ",B" and ",I"
	/// suffixes selecting bold and italic.
	/// </summary>
	class Type99Decoder : FontDecoder
	{
		private TArray FontMatrix;
		private Matrix2d FontMatrixMatrix; // matrix representing the font matrix array
		private bool bold;
		private bool italic;
		private System.Drawing.Font font;
		// The baseline of the glyphs (see GetGlyphShape) and the font and size it was measured for.
		private double ascentadjust;
		private System.Drawing.Font ascentfont;
		private float ascentemsize;

		#region Constructor
		internal Type99Decoder(TDict fntdict)
			: base(fntdict)
		{
			string name;
			TName TrueName = fntdict.Get(new TName("TrueTypeName", true)) as TName;
			// Get is used, so a missing key may throw before this fallback is reached.
			if (TrueName == null) name = "Arial";
			else name = TrueName.NameString;
			string[] namelist = name.Split(new char[] { ',' });
			name = namelist[0];

			for (int i = 1; i < namelist.Length; i++)
			{
				if (namelist[i] == "B") bold = true;
				else if (namelist[i] == "I") italic = true;
			}

			FontStyle fs = FontStyle.Regular;
			if (bold) fs |= FontStyle.Bold;
			if (italic) fs |= FontStyle.Italic;

			// The outline is made at 75 points and later scaled by 1/100, which together with the
			// font matrix sets the glyph size.
			font = new System.Drawing.Font(name, 75f, fs);
			FontMatrix = TArray.Cast(fntdict.Get(new TName("FontMatrix", true)));

			FontMatrixMatrix =
			new Matrix2d(
			TNumber.Cast(FontMatrix.RawArray[0]).RealValue,
			TNumber.Cast(FontMatrix.RawArray[1]).RealValue,
			TNumber.Cast(FontMatrix.RawArray[2]).RealValue,
			TNumber.Cast(FontMatrix.RawArray[3]).RealValue,
			TNumber.Cast(FontMatrix.RawArray[4]).RealValue,
			TNumber.Cast(FontMatrix.RawArray[5]).RealValue);
		}
		#endregion

		#region Code to render the glyphs onto the current path

		private void BeginGlyph(ExecutionContext ps)
		{
			// save away all gstate settings (but not the current path)
			OpGraphicState.gsave(ps);
			Point2d pt = ps.GraphicState.CurrentPoint;
			OpPath.newpath(ps);
			ps.PushOp(new TReal(pt.x));
			ps.PushOp(new TReal(pt.y));
			OpPath.moveto(ps);
		}

		private void EndGlyph(ExecutionContext ps)
		{
			Point2d pt = ps.GraphicState.CurrentPoint;
			OpPaint.fill(ps);
			OpGraphicState.grestore(ps);
			ps.PushOp(new TReal(pt.x));
			ps.PushOp(new TReal(pt.y));
			OpPath.moveto(ps);
		}
		#endregion

		#region BuildChar and internal decoding
		/// <summary>
		/// The character a reencoded font's Encoding names for the code, by its place in
		/// ISOLatin1Encoding; the code itself where the name is StandardEncoding's or not there.
		/// </summary>
		int Latin1(ExecutionContext ps, int ch)
		{
			TDict systemdict = ps.ResolveIdentifier(new TName("systemdict", true)) as TDict;
			TArray standard = systemdict.Get(new TName("StandardEncoding", true)) as TArray, latin1 = systemdict.Get(new TName("ISOLatin1Encoding", true)) as TArray;
			TAny name = GetEncodingName(ch);
			if (ch >= 0 && ch < standard.Length && standard.Get(ch).Equals(name)) return ch;
			for (int i = latin1.Length - 1; i >= 0; i--)
				if (latin1.Get(i).Equals(name)) return i;
			return ch;
		}

		/// <summary>
		/// Outline points are flattened to line segments; dx returns the advance in the same scaled
		/// units.
		/// </summary>
		void InternalDecodeChar(ExecutionContext ps, Point2d basept, int ch, out double dx)
		{
			double dy = 0;
			dx = 0;
			Region2d glyphshape = GetGlyphShape(font, (char)Latin1(ps, ch), 0.02, out dx, out dy);
			glyphshape.Scale(1.0 / 100.0);
			dx = dx * (1.0 / 100.0);
			dy = dy * (1.0 / 100.0);

			foreach (Poly2d cn in glyphshape)
			{
				int arccount = cn.EdgeCount;
				for (int i = 0; i < arccount; i++)
				{
					Arc2d a = cn.Arc(i);
					// Each polygon starts a new subpath at its first edge; later edges add only
					// their end point, and a closed polygon's closing edge is a closepath, as in
					// the Type 1 outlines.
					if (i == 0) ps.GraphicState.MoveTo(basept.x + a.Start.x, basept.y + a.Start.y);
					if (cn.Closed && i == arccount - 1) ps.GraphicState.ClosePath(false);
					else ps.GraphicState.LineTo(basept.x + a.End.X, basept.y + a.End.Y);
				}
			}
		}

		internal override void BuildChar(ExecutionContext ps, int ch, bool render)
		{
			if (render) BeginGlyph(ps);
			Matrix2d savedctm = ps.GraphicState.ctm;
			ps.GraphicState.ctm = FontMatrixMatrix * ps.GraphicState.ctm;

			Point2d bpt = ps.GraphicState.CurrentPoint;
			double dx;
			InternalDecodeChar(ps, bpt, ch, out dx);
			ps.PushOp(new TReal(bpt.x + dx));
			ps.PushOp(new TReal(bpt.y));
			OpPath.moveto(ps);

			ps.GraphicState.ctm = savedctm;
			if (render) EndGlyph(ps);
		}

		internal override void CharWidth(ExecutionContext ps, int ch, out double x, out double y)
		{
			double dx, dy;
			GetGlyphShape(font, (char)Latin1(ps, ch), 0.02, out dx, out dy);
			// Width is the advance vector through the font matrix only, in user space as show
			// moves the current point (the Type 1 decoder does the same).
			Vector2d v1 = new Vector2d(dx * (1.0 / 100.0), 0);
			v1.Transform(FontMatrixMatrix);
			x = v1.x;
			y = v1.y;
		}
		#endregion

		// collects glyph shapes from a string
		private List<Region2d> GetGlyphShapes(System.Drawing.Font font, string str, double tol, out double dx, out double dy)
		{
			List<Region2d> res = new List<Region2d>();
			dx = 0;
			dy = 0;

			using (Graphics gr = Graphics.FromHwnd(IntPtr.Zero))
			{
				gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

				foreach (char ch in str)
				{
					double ddx;
					Region2d r2d = GetGlyphShape(gr, font, ch, tol, out ddx, out dy);
					if (dx != 0) r2d.Translate(dx, 0);
					res.Add(r2d);
					dx += ddx;
				}
			}

			return res;
		}

		private Region2d GetGlyphShape(System.Drawing.Font fnt, char ch, double tol, out double dx, out double dy)
		{
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
			{
				return GetGlyphShape(g, fnt, ch, tol, out dx, out dy);
			}
		}

		private Region2d GetGlyphShape(Graphics gr, System.Drawing.Font fnt, char ch, double tol, out double dx, out double dy)
		{
			// Converts points to device pixels so AddString matches the size MeasureString used.
			float dpiconv = gr.DpiX / 72;
			string str = ch.ToString();

			GraphicsPath gp = new GraphicsPath();

			StringFormat sf = new StringFormat(StringFormat.GenericTypographic);
			sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

			// A lone space is measured as a period to get a nonzero width.
			SizeF size = gr.MeasureString(str == " " ? "." : str, fnt, PointF.Empty, StringFormat.GenericTypographic);
			float emsize = (float)(fnt.SizeInPoints * dpiconv);
			gp.AddString(str, fnt.FontFamily, (int)fnt.Style, emsize, PointF.Empty, sf);
			dx = size.Width;
			dy = size.Height;

			gp.Flatten(new Matrix(), (float)tol);
			PathData pd = gp.PathData;

			Region2d rgn = new Region2d();
			// The baseline is where the layout puts the foot of an H (the cell ascent on GDI+; libgdiplus
			// puts it elsewhere for some fonts, e.g. Nimbus Sans); measured once for the font and size.
			if (fnt != ascentfont || emsize != ascentemsize)
			{
				using (GraphicsPath hp = new GraphicsPath())
				{
					hp.AddString("H", fnt.FontFamily, (int)fnt.Style, emsize, PointF.Empty, sf);
					ascentadjust = hp.GetBounds().Bottom;
				}
				ascentfont = fnt;
				ascentemsize = emsize;
			}

			GraphicsPathIterator gpi = new GraphicsPathIterator(gp);
			int subpathcount = gpi.SubpathCount;
			for (int i = 0; i < subpathcount; i++)
			{
				int a, b;
				bool closed;
				gpi.NextSubpath(out a, out b, out closed);
				// Y is flipped and shifted by the baseline so it lands at y = 0
				// instead of the top of the text cell.
				Poly2d cn = new Poly2d();
				for (int j = a; j <= b; j++)
				{
					cn.Add(pd.Points[j].X, -pd.Points[j].Y + ascentadjust);
				}
				cn.Closed = closed;
				rgn.AddRaw(cn);
			}
			return rgn;
		}
	} // Type99 Decoder
	#endregion
}
