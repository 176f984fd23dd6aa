using System;
using DALVEREX.Genamo;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;

namespace PSN
{
	/// <summary>
	/// Conversions between the color models, as the PostScript Language Reference gives them.
	/// </summary>
	internal static class ConvertColor
	{
		internal static void HSB2RGB(double h, double s, double v, out double r, out double g, out double b)
		{
			double hh = (h - Math.Floor(h)) * 6;
			int i = (int)Math.Floor(hh);
			double f = hh - i;
			double p = v * (1 - s);
			double q = v * (1 - s * f);
			double t = v * (1 - s * (1 - f));
			switch (i)
			{
				case 0: r = v; g = t; b = p; break;
				case 1: r = q; g = v; b = p; break;
				case 2: r = p; g = v; b = t; break;
				case 3: r = p; g = q; b = v; break;
				case 4: r = t; g = p; b = v; break;
				default: r = v; g = p; b = q; break;
			}
		}

		internal static void RGB2HSB(double r, double g, double b, out double h, out double s, out double v)
		{
			double max = Math.Max(r, Math.Max(g, b));
			double min = Math.Min(r, Math.Min(g, b));
			double d = max - min;
			v = max;
			s = max > 0 ? d / max : 0;
			if (d <= 0) { h = 0; return; }
			if (max == r) h = (g - b) / d;
			else if (max == g) h = 2 + (b - r) / d;
			else h = 4 + (r - g) / d;
			h /= 6;
			if (h < 0) h += 1;
		}

		internal static void CMYK2RGB(double c, double m, double y, double k, out double r, out double g, out double b)
		{
			r = 1 - Math.Min(1, c + k);
			g = 1 - Math.Min(1, m + k);
			b = 1 - Math.Min(1, y + k);
		}

		/// <summary>
		/// Black generation takes the common part; undercolor removal takes it out of c, m and y.
		/// </summary>
		internal static void RGB2CMYK(double r, double g, double b, out double c, out double m, out double y, out double k)
		{
			c = 1 - r;
			m = 1 - g;
			y = 1 - b;
			k = Math.Min(c, Math.Min(m, y));
			c -= k;
			m -= k;
			y -= k;
		}

		internal static void RGB2Gray(double r, double g, double b, out double gray)
		{
			gray = 0.3 * r + 0.59 * g + 0.11 * b;
		}
	}
}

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

namespace PSN
{
	/// <summary>
	/// The graphic state of an execution context. The path is kept in device space: points are
	/// transformed by the ctm as they are added, and CurrentPoint maps the last one back to user
	/// space.
	/// </summary>
	public class GraphicState
	{
		internal Device device;
		internal Matrix2d ctm;
		internal Path path = new Path();

		internal double flat = 1.0;
		internal double linewidth = 1.0;
		internal int linecap;
		internal int linejoin;
		internal double miterlimit = 10;
		internal TArray dashpattern;
		internal double dashoffset;

		internal ColorSpace currentcolorspace = ColorSpace.DeviceGray;
		internal double currentgray;
		internal double currentred;
		internal double currentgreen;
		internal double currentblue;

		internal TArray currenttransfer;
		internal TArray spotfunction;
		internal double screenangle = 45;
		internal double screenfrequency = 60;
		internal bool strokeadjust;

		FontDecoder fontdecoder;
		int savelevel;

		/// <summary>
		/// savelevel tags the state for restore; gsave passes -1, which marks states grestore pops.
		/// </summary>
		public GraphicState(ExecutionContext ps, Device dev, int savelevel)
		{
			device = dev;
			this.savelevel = savelevel;
			ctm = new Matrix2d(dev.DefaultMatrix);
			dashpattern = new TArray(ps.LocalMemory, 0, true);
			currenttransfer = new TArray(ps.LocalMemory, 0, false);
			spotfunction = new TArray(ps.LocalMemory, 0, false);
		}

		public int SaveLevel
		{
			get { return savelevel; }
			set { savelevel = value; }
		}

		public FontDecoder FontDecoder
		{
			get { return fontdecoder; }
			set { fontdecoder = value; }
		}

		/// <summary>
		/// Copies every setting and a copy of the path; the save level stays with each state.
		/// </summary>
		public void CopyTo(GraphicState gs)
		{
			gs.device = device;
			gs.ctm = new Matrix2d(ctm);
			gs.path = new Path(path);
			gs.flat = flat;
			gs.linewidth = linewidth;
			gs.linecap = linecap;
			gs.linejoin = linejoin;
			gs.miterlimit = miterlimit;
			gs.dashpattern = dashpattern;
			gs.dashoffset = dashoffset;
			gs.currentcolorspace = currentcolorspace;
			gs.currentgray = currentgray;
			gs.currentred = currentred;
			gs.currentgreen = currentgreen;
			gs.currentblue = currentblue;
			gs.currenttransfer = currenttransfer;
			gs.spotfunction = spotfunction;
			gs.screenangle = screenangle;
			gs.screenfrequency = screenfrequency;
			gs.strokeadjust = strokeadjust;
			gs.fontdecoder = fontdecoder;
		}

		public void NewPath()
		{
			path.Clear();
		}

		public bool HasCurrentPoint()
		{
			return path.SubPaths.Count > 0 && path.CurrentSubPath.Points.Count > 0;
		}

		/// <summary>
		/// The current point in user space; nocurrentpoint when the path is empty.
		/// </summary>
		public Point2d CurrentPoint
		{
			get
			{
				PathPoint p = path.CurrentPoint;
				if (!ctm.IsInvertible)
					throw new Stop(PostScriptError.undefinedresult, "currentpoint => non invertible matrix");
				Point2d res = new Point2d(p.x, p.y);
				res.Transform(ctm.Inverse);
				return res;
			}
		}

		Point2d ToDevice(double x, double y)
		{
			Point2d p = new Point2d(x, y);
			p.Transform(ctm);
			return p;
		}

		public void MoveTo(double x, double y)
		{
			path.MoveTo(ToDevice(x, y));
		}

		public void LineTo(double x, double y)
		{
			path.LineTo(ToDevice(x, y));
		}

		public void RMoveTo(double dx, double dy)
		{
			Point2d cp = CurrentPoint;
			MoveTo(cp.x + dx, cp.y + dy);
		}

		public void RLineTo(double dx, double dy)
		{
			Point2d cp = CurrentPoint;
			LineTo(cp.x + dx, cp.y + dy);
		}

		public void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			path.CurveTo(ToDevice(x1, y1), ToDevice(x2, y2), ToDevice(x3, y3));
		}

		public void RCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			Point2d cp = CurrentPoint;
			CurveTo(cp.x + x1, cp.y + y1, cp.x + x2, cp.y + y2, cp.x + x3, cp.y + y3);
		}

		/// <summary>
		/// Closes the current subpath. With movetostart (the closepath operator) the current point
		/// goes back to the subpath start; Type 1 charstrings pass false and keep it where it is.
		/// </summary>
		public void ClosePath(bool movetostart)
		{
			Point2d start = path.ClosePath();
			if (start != null && movetostart)
				path.MoveTo(new Point2d(start.x, start.y));
		}

		/// <summary>
		/// The current color as red, green and blue in 0..1, whatever the color space.
		/// </summary>
		public void GetRealColor(ExecutionContext ps, out double r, out double g, out double b)
		{
			if (currentcolorspace == ColorSpace.DeviceGray)
			{
				r = g = b = currentgray;
			}
			else
			{
				r = currentred;
				g = currentgreen;
				b = currentblue;
			}
		}
	}
}

namespace PSN
{
	/// <summary>
	/// The ISOLatin1Encoding vector of the PostScript Language Reference.
	/// </summary>
	internal static class ISOLatin1Encoding
	{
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
			for (int i = 0; i < upper.Length; i++) names[144 + i] = upper[i];
			return StandardEncoding.Build(where, names);
		}
	}
}

namespace PSN
{
	/// <summary>
	/// Type, attribute and conversion operators.
	/// </summary>
	public static class OpAttrib
	{
		/// <summary>
		/// Replaces the top operand by a copy with the given literal flag.
		/// </summary>
		static void SetLiteral(ExecutionContext ps, bool literal)
		{
			TAny t = (TAny)ps.PeekOp(-1).Clone();
			t.Literal = literal;
			ps.PopOp(1);
			ps.PushOp(t);
		}

		// any cvx any
		public static void cvx(ExecutionContext ps) { SetLiteral(ps, false); }

		// any cvlit any
		internal static void cvlit(ExecutionContext ps) { SetLiteral(ps, true); }

		internal static void xcheck(ExecutionContext ps)
		{
			bool b = !ps.PeekOp(-1).Literal;
			ps.PopOp(1);
			ps.PushOp(new TBool(b));
		}

		internal static void rcheck(ExecutionContext ps)
		{
			bool b = ps.PeekOp(-1).IsReadable();
			ps.PopOp(1);
			ps.PushOp(new TBool(b));
		}

		internal static void wcheck(ExecutionContext ps)
		{
			bool b = ps.PeekOp(-1).IsWriteable();
			ps.PopOp(1);
			ps.PushOp(new TBool(b));
		}

		static void SetAccess(ExecutionContext ps, AccessType access)
		{
			TAny t = ps.PeekOp(-1);
			// access only ever gets stricter
			if (access > t.Access) t.Access = access;
		}

		internal static void _readonly(ExecutionContext ps) { SetAccess(ps, AccessType.ReadOnly); }
		internal static void executeonly(ExecutionContext ps) { SetAccess(ps, AccessType.ExecuteOnly); }
		internal static void noaccess(ExecutionContext ps) { SetAccess(ps, AccessType.None); }

		// any type name: the type as an executable name, e.g. integertype
		internal static void type(ExecutionContext ps)
		{
			string s = ps.PeekOp(-1).TypeString;
			ps.PopOp(1);
			ps.PushOp(new TName(s, false));
		}

		/// <summary>
		/// A string operand is read as a PostScript number; anything else than a number then
		/// raises typecheck.
		/// </summary>
		static TNumber ToNumber(ExecutionContext ps)
		{
			TAny t = ps.PeekOp(-1);
			if (t is TString)
			{
				TString s = (TString)t.Clone();
				TAny n = new Tokenizer().ReadObject(ps, s);
				t = n;
			}
			TNumber num = t as TNumber;
			if (num == null)
				throw new Stop(PostScriptError.typecheck, "number or numeric string expected");
			return num;
		}

		// num|string cvi int: reals are truncated toward zero
		internal static void cvi(ExecutionContext ps)
		{
			TNumber n = ToNumber(ps);
			double v = n.RealValue;
			if (v > int.MaxValue || v < int.MinValue)
				throw new Stop(PostScriptError.rangecheck, "cvi => value out of integer range");
			ps.PopOp(1);
			ps.PushOp(new TInt((int)v));
		}

		internal static void cvr(ExecutionContext ps)
		{
			TNumber n = ToNumber(ps);
			ps.PopOp(1);
			ps.PushOp(new TReal(n.RealValue));
		}

		// string cvn name: keeps the string's literal flag
		internal static void cvn(ExecutionContext ps)
		{
			TString s = ps.ReadString(-1);
			ps.PopOp(1);
			ps.PushOp(new TName(s.CVSString(), s.Literal));
		}

		/// <summary>
		/// Writes text to the front of string and leaves that substring; rangecheck if it does not
		/// fit.
		/// </summary>
		static void PutText(ExecutionContext ps, string text, int pops)
		{
			TString dst = ps.ReadString(-1);
			if (text.Length > dst.Length)
				throw new Stop(PostScriptError.rangecheck, "string too short for the converted value");
			TString sub = dst.SubString(0, text.Length);
			for (int i = 0; i < text.Length; i++) sub.Put(i, text[i]);
			ps.PopOp(pops);
			ps.PushOp(sub);
		}

		// any string cvs substring
		internal static void cvs(ExecutionContext ps)
		{
			TAny t = ps.PeekOp(-2);
			PutText(ps, t.CVSString(), 2);
		}

		// num radix string cvrs substring
		internal static void cvrs(ExecutionContext ps)
		{
			TNumber n = TNumber.Cast(ps.PeekOp(-3));
			int radix = ps.ReadInt(-2);
			if (radix < 2 || radix > 36)
				throw new Stop(PostScriptError.rangecheck, "cvrs => radix must be 2..36");
			string text;
			if (radix == 10)
				text = n.CVSString();
			else
				text = new string(Utilities.IntToStringRadix((uint)n.IntValue, (uint)radix));
			PutText(ps, text, 3);
		}

		public static void Register(Interpreter i)
		{
			i.RegisterSystemOp("cvx", cvx);
			i.RegisterSystemOp("cvlit", cvlit);
			i.RegisterSystemOp("xcheck", xcheck);
			i.RegisterSystemOp("rcheck", rcheck);
			i.RegisterSystemOp("wcheck", wcheck);
			i.RegisterSystemOp("readonly", _readonly);
			i.RegisterSystemOp("executeonly", executeonly);
			i.RegisterSystemOp("noaccess", noaccess);
			i.RegisterSystemOp("type", type);
			i.RegisterSystemOp("cvi", cvi);
			i.RegisterSystemOp("cvr", cvr);
			i.RegisterSystemOp("cvn", cvn);
			i.RegisterSystemOp("cvs", cvs);
			i.RegisterSystemOp("cvrs", cvrs);
		}
	}
}

namespace PSN
{
	/// <summary>
	/// Relational, boolean and bitwise operators. eq and ne compare as Equals does: numbers by
	/// value, names and strings by text, composites by identity.
	/// </summary>
	public static class OpBoolean
	{
		internal static void eq(ExecutionContext ps)
		{
			TAny a = ps.PeekOp(-2);
			TAny b = ps.PeekOp(-1);
			ps.PopOp(2);
			ps.PushOp(new TBool(a.Equals(b)));
		}

		internal static void ne(ExecutionContext ps)
		{
			eq(ps);
			bool r = TBool.Cast(ps.PeekOp(-1)).Value;
			ps.PopOp(1);
			ps.PushOp(new TBool(!r));
		}

		/// <summary>
		/// Two numbers or two strings; anything else raises typecheck with the operands kept.
		/// </summary>
		static int Compare(ExecutionContext ps)
		{
			TAny a = ps.PeekOp(-2);
			TAny b = ps.PeekOp(-1);
			int res;
			if (a is TNumber && b is TNumber)
				res = ((TNumber)a).RealValue.CompareTo(((TNumber)b).RealValue);
			else if (a is TString && b is TString)
				res = string.CompareOrdinal(a.CVSString(), b.CVSString());
			else
				throw new Stop(PostScriptError.typecheck, "comparison => two numbers or two strings expected");
			ps.PopOp(2);
			return res;
		}

		internal static void gt(ExecutionContext ps) { ps.PushOp(new TBool(Compare(ps) > 0)); }
		internal static void ge(ExecutionContext ps) { ps.PushOp(new TBool(Compare(ps) >= 0)); }
		internal static void lt(ExecutionContext ps) { ps.PushOp(new TBool(Compare(ps) < 0)); }
		internal static void le(ExecutionContext ps) { ps.PushOp(new TBool(Compare(ps) <= 0)); }

		// bool1|int1 bool2|int2 op bool3|int3
		static void Logical(ExecutionContext ps, System.Func<bool, bool, bool> bop, System.Func<int, int, int> iop)
		{
			TAny a = ps.PeekOp(-2);
			TAny b = ps.PeekOp(-1);
			TAny res;
			if (a is TBool && b is TBool)
				res = new TBool(bop(((TBool)a).Value, ((TBool)b).Value));
			else if (a is TInt && b is TInt)
				res = new TInt(iop(((TInt)a).IntValue, ((TInt)b).IntValue));
			else
				throw new Stop(PostScriptError.typecheck, "logical operator => two booleans or two integers expected");
			ps.PopOp(2);
			ps.PushOp(res);
		}

		internal static void and(ExecutionContext ps) { Logical(ps, (x, y) => x && y, (x, y) => x & y); }
		internal static void or(ExecutionContext ps) { Logical(ps, (x, y) => x || y, (x, y) => x | y); }
		internal static void xor(ExecutionContext ps) { Logical(ps, (x, y) => x ^ y, (x, y) => x ^ y); }

		internal static void not(ExecutionContext ps)
		{
			TAny a = ps.PeekOp(-1);
			TAny res;
			if (a is TBool) res = new TBool(!((TBool)a).Value);
			else if (a is TInt) res = new TInt(~((TInt)a).IntValue);
			else throw new Stop(PostScriptError.typecheck, "not => boolean or integer expected");
			ps.PopOp(1);
			ps.PushOp(res);
		}

		// int1 shift bitshift int2: left for a positive shift, right for a negative one; 32 places
		// or more shift every bit out
		internal static void bitshift(ExecutionContext ps)
		{
			int v = ps.ReadInt(-2);
			int shift = ps.ReadInt(-1);
			ps.PopOp(2);
			ps.PushOp(new TInt(shift >= 32 || shift <= -32 ? 0 : shift >= 0 ? v << shift : (int)((uint)v >> -shift)));
		}

		public static void Register(Interpreter i)
		{
			i.RegisterSystemOp("eq", eq);
			i.RegisterSystemOp("ne", ne);
			i.RegisterSystemOp("gt", gt);
			i.RegisterSystemOp("ge", ge);
			i.RegisterSystemOp("lt", lt);
			i.RegisterSystemOp("le", le);
			i.RegisterSystemOp("and", and);
			i.RegisterSystemOp("or", or);
			i.RegisterSystemOp("xor", xor);
			i.RegisterSystemOp("not", not);
			i.RegisterSystemOp("bitshift", bitshift);
		}
	}
}

namespace PSN
{
	/// <summary>
	/// Control operators: exec, the conditionals and loops, exit, stop/stopped and quit. Loops end
	/// on exit (ExitException); stopped catches the errors raised inside its procedure.
	/// </summary>
	public static class OpControl
	{
		// any exec -
		public static void exec(ExecutionContext ps)
		{
			TAny t = ps.PeekOp(-1);
			ps.PopOp(1);
			t.Exec(ps);
		}

		// bool proc if -
		internal static void _if(ExecutionContext ps)
		{
			TArray proc = ps.ReadProcedure(-1);
			bool cond = TBool.Cast(ps.PeekOp(-2)).Value;
			ps.PopOp(2);
			if (cond) proc.Exec(ps);
		}

		// bool proc1 proc2 ifelse -
		internal static void ifelse(ExecutionContext ps)
		{
			TArray proc2 = ps.ReadProcedure(-1);
			TArray proc1 = ps.ReadProcedure(-2);
			bool cond = TBool.Cast(ps.PeekOp(-3)).Value;
			ps.PopOp(3);
			if (cond) proc1.Exec(ps);
			else proc2.Exec(ps);
		}

		/// <summary>
		/// Runs one pass of a loop body; false when the body did exit.
		/// </summary>
		static bool RunBody(ExecutionContext ps, TArray proc)
		{
			int execsize = ps.ExecStack.Count;
			try
			{
				proc.Exec(ps);
			}
			catch (ExitException)
			{
				ps.ShrinkExecStack(execsize);
				return false;
			}
			return true;
		}

		// initial increment limit proc for -
		// The control variable is an integer when initial and increment are, else a real.
		internal static void _for(ExecutionContext ps)
		{
			TArray proc = ps.ReadProcedure(-1);
			TNumber limit = TNumber.Cast(ps.PeekOp(-2));
			TNumber incr = TNumber.Cast(ps.PeekOp(-3));
			TNumber init = TNumber.Cast(ps.PeekOp(-4));
			ps.PopOp(4);

			bool real = init.IsReal() || incr.IsReal();
			double v = init.RealValue, step = incr.RealValue, lim = limit.RealValue;
			while (step >= 0 ? v <= lim : v >= lim)
			{
				ps.PushOp(real ? (TAny)new TReal(v) : new TInt((int)v));
				if (!RunBody(ps, proc)) return;
				v += step;
			}
		}

		// int proc repeat -
		internal static void repeat(ExecutionContext ps)
		{
			TArray proc = ps.ReadProcedure(-1);
			int n = ps.ReadInt(-2);
			if (n < 0) throw new Stop(PostScriptError.rangecheck, "repeat => negative count");
			ps.PopOp(2);
			for (int i = 0; i < n; i++)
				if (!RunBody(ps, proc)) return;
		}

		// proc loop -
		internal static void loop(ExecutionContext ps)
		{
			TArray proc = ps.ReadProcedure(-1);
			ps.PopOp(1);
			while (RunBody(ps, proc)) { }
		}

		// array proc forall -, dict proc forall -, string proc forall -
		internal static void forall(ExecutionContext ps)
		{
			TArray proc = ps.ReadProcedure(-1);
			TAny seq = ps.PeekOp(-2);
			if (!(seq is TArray || seq is TString || seq is TDict))
				throw new Stop(PostScriptError.typecheck, "forall => array, dictionary or string expected but got " + seq.TypeString);
			ps.PopOp(2);
			if (seq is TArray)
			{
				TArray a = (TArray)seq;
				for (int i = 0; i < a.Length; i++)
				{
					ps.PushOp(a.Get(i));
					if (!RunBody(ps, proc)) return;
				}
			}
			else if (seq is TString)
			{
				TString s = (TString)seq;
				for (int i = 0; i < s.Length; i++)
				{
					ps.PushOp(new TInt(s.Get(i)));
					if (!RunBody(ps, proc)) return;
				}
			}
			else
			{
				System.Collections.DictionaryEntry[] entries = new System.Collections.DictionaryEntry[((TDict)seq).Hashtable.Count];
				((TDict)seq).Hashtable.CopyTo(entries, 0);
				foreach (System.Collections.DictionaryEntry e in entries)
				{
					ps.PushOp((TAny)e.Key);
					ps.PushOp((TAny)e.Value);
					if (!RunBody(ps, proc)) return;
				}
			}
		}

		// - exit -
		internal static void exit(ExecutionContext ps)
		{
			throw new ExitException("exit");
		}

		// - stop -
		internal static void stop(ExecutionContext ps)
		{
			throw new Stop(PostScriptError.stopped, "stop");
		}

		/// <summary>
		/// any stopped bool: true when the object ended by stop or by an error, which also
		/// records the error name in $error. quit and exit pass through.
		/// </summary>
		internal static void stopped(ExecutionContext ps)
		{
			TAny t = ps.PeekOp(-1);
			ps.PopOp(1);
			int execsize = ps.ExecStack.Count;
			try
			{
				t.Exec(ps);
			}
			catch (Exception e)
			{
				if (e is Quit || e is ExitException) throw;
				ps.ShrinkExecStack(execsize);
				Stop s = e as Stop;
				PostScriptError err;
				if (s != null) err = s.Error;
				else if (!Enum.TryParse(e.Message, out err)) err = PostScriptError.undefined;
				if (err != PostScriptError.stopped)
				{
					TDict errinfo = ps.Interpreter.errorinfo;
					errinfo.Put(new TName("newerror", true), new TBool(true));
					errinfo.Put(new TName("errorname", true), new TName(err.ToString(), true));
				}
				ps.PushOp(new TBool(true));
				return;
			}
			ps.PushOp(new TBool(false));
		}

		// - quit -
		internal static void quit(ExecutionContext ps)
		{
			throw new Quit("quit");
		}

		// - countexecstack int
		internal static void countexecstack(ExecutionContext ps)
		{
			ps.PushOp(new TInt(ps.ExecStack.Count));
		}

		public static void Register(Interpreter i)
		{
			i.RegisterSystemOp("exec", exec);
			i.RegisterSystemOp("if", _if);
			i.RegisterSystemOp("ifelse", ifelse);
			i.RegisterSystemOp("for", _for);
			i.RegisterSystemOp("repeat", repeat);
			i.RegisterSystemOp("loop", loop);
			i.RegisterSystemOp("forall", forall);
			i.RegisterSystemOp("exit", exit);
			i.RegisterSystemOp("stop", stop);
			i.RegisterSystemOp("stopped", stopped);
			i.RegisterSystemOp("quit", quit);
			i.RegisterSystemOp("countexecstack", countexecstack);
		}
	}
}

namespace PSN
{
	/// <summary>
	/// Page and device operators; they hand the page to the Device.
	/// </summary>
	public static class OpDevice
	{
		// - showpage -: the page goes to the device, which then starts a clean one
		internal static void showpage(ExecutionContext ps)
		{
			ps.Interpreter.Device.PageDone();
			ps.Interpreter.Device.Clear();
			OpGraphicState.initgraphics(ps);
		}

		// - copypage -: the page goes to the device and stays as it is
		internal static void copypage(ExecutionContext ps)
		{
			ps.Interpreter.Device.PageDone();
		}

		// dict setpagedevice -: the device has one fixed page, so the request is dropped
		internal static void setpagedevice(ExecutionContext ps)
		{
			TDict.Cast(ps.PeekOp(-1));
			ps.PopOp(1);
			OpGraphicState.initgraphics(ps);
		}

		// - currentpagedevice dict: PageSize is the device's default clip in default user space
		internal static void currentpagedevice(ExecutionContext ps)
		{
			double x1, y1, x2, y2;
			ps.Interpreter.Device.DefaultClip(out x1, out y1, out x2, out y2);
			ps.Interpreter.Device.DefaultMatrix.ApplyInverse(ref x1, ref y1);
			ps.Interpreter.Device.DefaultMatrix.ApplyInverse(ref x2, ref y2);
			TDict d = new TDict(ps.CurrentMemory, 2);
			TArray size = new TArray(ps.CurrentMemory, 2, true);
			size.Put(0, new TReal(x2 - x1));
			size.Put(1, new TReal(y2 - y1));
			d.Put(new TName("PageSize", true), size);
			ps.PushOp(d);
		}

		public static void Register(Interpreter i)
		{
			i.RegisterSystemOp("showpage", showpage);
			i.RegisterSystemOp("copypage", copypage);
			i.RegisterSystemOp("setpagedevice", setpagedevice);
			i.RegisterSystemOp("currentpagedevice", currentpagedevice);
		}
	}
}

namespace PSN
{
	/// <summary>
	/// File and output operators. Reading works on the file being executed (currentfile) and the
	/// eexec files made from it; printed text goes to Device.Message.
	/// </summary>
	public static class OpFile
	{
		// - currentfile file: the innermost file being executed, as a literal object
		internal static void currentfile(ExecutionContext ps)
		{
			TFile f = (TFile)ps.CurrentFile.Clone();
			f.Literal = true;
			ps.PushOp(f);
		}

		/// <summary>
		/// file eexec -: runs the decrypted rest of file with systemdict pushed on the dictionary
		/// stack; it ends when the program closes the file (currentfile closefile).
		/// </summary>
		internal static void eexec(ExecutionContext ps)
		{
			TAny t = ps.PeekOp(-1);
			TFile f = t as TFile;
			if (f == null && t is TString) f = TFile.CreateFromString(((TString)t).CVSString());
			if (f == null) throw new Stop(PostScriptError.typecheck, "eexec => file or string expected");
			ps.PopOp(1);

			TFile ef = f.CreateEExecFile();
			ef.Literal = false;
			TDict sd = ps.Interpreter.SystemDict;
			ps.DictStack.Add(sd);
			ef.Exec(ps);
			if (ps.DictStack[ps.DictStack.Count - 1] == sd) ps.DictStack.RemoveAt(ps.DictStack.Count - 1);
		}

		internal static void closefile(ExecutionContext ps)
		{
			TFile f = ps.ReadFile(-1);
			ps.PopOp(1);
			f.Close();
		}

		/// <summary>
		/// file string readstring substring bool: fills string; false when the file ended first.
		/// </summary>
		internal static void readstring(ExecutionContext ps)
		{
			TFile f = ps.ReadFile(-2);
			TString s = ps.ReadString(-1);
			int n = 0;
			while (n < s.Length)
			{
				int c = f.ReadChar();
				if (c < 0) break;
				s.Put(n++, (char)c);
			}
			ps.PopOp(2);
			ps.PushOp(s.SubString(0, n));
			ps.PushOp(new TBool(n == s.Length));
		}

		/// <summary>
		/// file string readhexstring substring bool: pairs of hex digits, other characters
		/// skipped.
		/// </summary>
		internal static void readhexstring(ExecutionContext ps)
		{
			TFile f = ps.ReadFile(-2);
			TString s = ps.ReadString(-1);
			int n = 0;
			int hi = -1;
			while (n < s.Length)
			{
				int c = f.ReadChar();
				if (c < 0) break;
				int v;
				if (!Utilities.CharNumberValue((char)c, out v) || v >= 16) continue;
				if (hi < 0) hi = v;
				else
				{
					s.Put(n++, (char)((hi << 4) | v));
					hi = -1;
				}
			}
			ps.PopOp(2);
			ps.PushOp(s.SubString(0, n));
			ps.PushOp(new TBool(n == s.Length));
		}

		/// <summary>
		/// file string readline substring bool: up to the end of line (LF, CR or CR LF), which is
		/// not stored; false when the file ended before one.
		/// </summary>
		internal static void readline(ExecutionContext ps)
		{
			TFile f = ps.ReadFile(-2);
			TString s = ps.ReadString(-1);
			int n = 0;
			bool eol = false;
			while (true)
			{
				int c = f.ReadChar();
				if (c < 0) break;
				if (c == '\n') { eol = true; break; }
				if (c == '\r')
				{
					if (f.PeekChar() == '\n') f.ReadChar();
					eol = true;
					break;
				}
				if (n >= s.Length) throw new Stop(PostScriptError.rangecheck, "readline => line longer than string");
				s.Put(n++, (char)c);
			}
			ps.PopOp(2);
			ps.PushOp(s.SubString(0, n));
			ps.PushOp(new TBool(eol));
		}

		// string run -
		internal static void run(ExecutionContext ps)
		{
			string name = ps.ReadString(-1).CVSString();
			ps.PopOp(1);
			ps.DoFile(name);
		}

		// string print -
		internal static void print(ExecutionContext ps)
		{
			string s = ps.ReadString(-1).CVSString();
			ps.PopOp(1);
			ps.Interpreter.Device.Message(s);
		}

		// any = -: the text form, --nostringval-- for composites
		internal static void _eq(ExecutionContext ps)
		{
			string s = ps.PeekOp(-1).CVSString();
			ps.PopOp(1);
			ps.Interpreter.Device.Message(s);
		}

		// any == -: the syntax form
		internal static void _eqeq(ExecutionContext ps)
		{
			string s = ps.PeekOp(-1).ToString();
			ps.PopOp(1);
			ps.Interpreter.Device.Message(s);
		}

		// stack and pstack print the operands top first and leave them
		internal static void stack(ExecutionContext ps)
		{
			for (int i = ps.OpStack.Count - 1; i >= 0; i--)
				ps.Interpreter.Device.Message(ps.OpStack[i].CVSString());
		}

		internal static void pstack(ExecutionContext ps)
		{
			for (int i = ps.OpStack.Count - 1; i >= 0; i--)
				ps.Interpreter.Device.Message(ps.OpStack[i].ToString());
		}

		internal static void flush(ExecutionContext ps) { }

		internal static void flushfile(ExecutionContext ps)
		{
			ps.ReadFile(-1);
			ps.PopOp(1);
		}

		public static void Register(Interpreter i)
		{
			i.RegisterSystemOp("currentfile", currentfile);
			i.RegisterSystemOp("eexec", eexec);
			i.RegisterSystemOp("closefile", closefile);
			i.RegisterSystemOp("readstring", readstring);
			i.RegisterSystemOp("readhexstring", readhexstring);
			i.RegisterSystemOp("readline", readline);
			i.RegisterSystemOp("run", run);
			i.RegisterSystemOp("print", print);
			i.RegisterSystemOp("=", _eq);
			i.RegisterSystemOp("==", _eqeq);
			i.RegisterSystemOp("stack", stack);
			i.RegisterSystemOp("pstack", pstack);
			i.RegisterSystemOp("flush", flush);
			i.RegisterSystemOp("flushfile", flushfile);
		}
	}
}

namespace PSN
{
	/// <summary>
	/// The StandardEncoding vector of the PostScript Language Reference: 256 glyph names, /.notdef
	/// where a code has none.
	/// </summary>
	internal static class StandardEncoding
	{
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

namespace PSN
{
	/// <summary>
	/// A PostScript error. It unwinds the interpreter up to the nearest stopped, or out of DoString,
	/// DoFile and DoStream to the caller; the error kind is kept in Error.
	/// </summary>
	public class Stop : Exception
	{
		PostScriptError error;

		public Stop(PostScriptError error, string msg) : base(msg)
		{
			this.error = error;
		}

		public PostScriptError Error
		{
			get { return error; }
		}
	}
}

namespace PSN
{
	/// <summary>
	/// Arrays and procedures. The elements sit in a VirtualMemory slot; a copy (dup, a subarray)
	/// shares them and differs only in its window (index and length) and attributes.
	/// </summary>
	public class TArray : TComposite
	{
		int index;
		int length;

		public TArray(VirtualMemory where, int len, bool literal)
		{
			TAny[] data = new TAny[len];
			for (int i = 0; i < len; i++) data[i] = TNull.Instance;
			Literal = literal;
			RegisterCompositeData(where, data);
			index = 0;
			length = len;
		}

		TArray() { }

		public TAny[] RawArray
		{
			get { return (TAny[])this.CompositeData; }
		}

		public int Length
		{
			get { return length; }
		}

		public static TArray Cast(TAny t)
		{
			TArray ret = t as TArray;
			if (ret == null)
				throw new Stop(PostScriptError.typecheck, "Array expected but got " + t.TypeString);
			return ret;
		}

		public TAny Get(int idx)
		{
			if (idx < 0 || idx >= length)
				throw new Stop(PostScriptError.rangecheck, "TArray.Get => index out of bounds");
			return RawArray[index + idx];
		}

		public TAny Get(TAny key)
		{
			TInt idx = key as TInt;
			if (idx == null)
				throw new Stop(PostScriptError.typecheck, "TArray.Get => integer index expected but got " + key.TypeString);
			return Get(idx.IntValue);
		}

		public void Put(int idx, TAny value)
		{
			if (!IsWriteable())
				throw new Stop(PostScriptError.invalidaccess, "TArray.Put => array is read only");
			if (idx < 0 || idx >= length)
				throw new Stop(PostScriptError.rangecheck, "TArray.Put => index out of bounds");
			RawArray[index + idx] = value;
		}

		public void Put(TAny key, TAny value)
		{
			TInt idx = key as TInt;
			if (idx == null)
				throw new Stop(PostScriptError.typecheck, "TArray.Put => integer index expected but got " + key.TypeString);
			Put(idx.IntValue, value);
		}

		public TArray SubArray(int start, int sublength)
		{
			if (start < 0 || sublength < 0 || start + sublength > length)
				throw new Stop(PostScriptError.rangecheck, "TArray.SubArray => array limit out of bounds");
			TArray t = this.Clone() as TArray;
			t.index = index + start;
			t.length = sublength;
			return t;
		}

		/// <summary>
		/// A literal array pushes itself. A procedure runs its elements in order: a procedure
		/// inside it is pushed, not run, everything else is executed.
		/// </summary>
		public override void Exec(ExecutionContext ps)
		{
			if (Literal)
			{
				ps.PushOpClone(this);
				return;
			}
			ps.PushExec(this);
			for (int i = 0; i < length; i++)
			{
				TAny t = Get(i);
				if (t is TArray)
					ps.PushOp(t);
				else
					t.Exec(ps);
			}
			ps.PopExec();
		}

		public override object Clone()
		{
			TArray t = new TArray();
			CopyTo(t);
			t.index = index;
			t.length = length;
			return t;
		}

		public override bool Equals(object obj)
		{
			TArray a = obj as TArray;
			return a != null && ReferenceEquals(a.CompositeData, CompositeData) && a.index == index && a.length == length;
		}

		public override int GetHashCode()
		{
			return vmindex ^ index;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(Literal ? "[" : "{");
			for (int i = 0; i < length; i++)
			{
				if (i > 0) sb.Append(' ');
				sb.Append(Get(i).ToString());
			}
			sb.Append(Literal ? "]" : "}");
			return sb.ToString();
		}

		public override string TypeString
		{
			get { return "arraytype"; }
		}
	}
}

namespace PSN
{
	public class TBool : TAny
	{
		bool val;

		public TBool(bool v)
		{
			val = v;
			Literal = true;
		}
		public bool Value
		{
			get { return val; }
		}
		public static TBool Cast(TAny t)
		{
			TBool ret = t as TBool;
			if (ret == null)
				throw new Stop(PostScriptError.typecheck, "Boolean expected but got " + t.TypeString);
			return ret;
		}
		public override void Exec(ExecutionContext ps)
		{
			ps.PushOpClone(this);
		}
		public override object Clone()
		{
			TBool t = new TBool(val);
			CopyTo(t);
			return t;
		}
		public override bool Equals(object obj)
		{
			TBool b = obj as TBool;
			return b != null && b.val == val;
		}
		public override int GetHashCode()
		{
			return val.GetHashCode();
		}
		public override string ToString()
		{
			return val ? "true" : "false";
		}
		public override string CVSString()
		{
			return ToString();
		}
		public override string TypeString
		{
			get { return "booleantype"; }
		}
	}
}

namespace PSN
{
	/// <summary>
	/// A dictionary. Its Hashtable sits in a VirtualMemory slot, so copies of the dictionary object
	/// share the entries and save/restore rolls them back.
	/// </summary>
	public class TDict : TComposite
	{
		public TDict(VirtualMemory where, int capacity)
		{
			RegisterCompositeData(where, new Hashtable(capacity < 1 ? 1 : capacity));
		}

		TDict() { }

		public Hashtable Hashtable
		{
			get { return (Hashtable)this.CompositeData; }
		}

		public int Length
		{
			get { return Hashtable.Count; }
		}

		public static TDict Cast(TAny t)
		{
			TDict ret = t as TDict;
			if (ret == null)
				throw new Stop(PostScriptError.typecheck, "Dictionary expected but got " + t.TypeString);
			return ret;
		}

		public void Put(TAny key, TAny value)
		{
			if (!IsWriteable())
				throw new Stop(PostScriptError.invalidaccess, "TDict.Put => dictionary is read only");
			Hashtable[key] = value;
		}

		/// <summary>
		/// A missing key raises undefined; TryGet returns null instead.
		/// </summary>
		public TAny Get(TAny key)
		{
			TAny t = TryGet(key);
			if (t == null)
				throw new Stop(PostScriptError.undefined, "key " + key.ToString() + " not found in dictionary");
			return t;
		}

		public TAny TryGet(TAny key)
		{
			return Hashtable[key] as TAny;
		}

		public override void Exec(ExecutionContext ps)
		{
			ps.PushOpClone(this);
		}

		public override object Clone()
		{
			TDict t = new TDict();
			CopyTo(t);
			return t;
		}

		public override bool Equals(object obj)
		{
			TDict d = obj as TDict;
			return d != null && ReferenceEquals(d.CompositeData, CompositeData);
		}

		public override int GetHashCode()
		{
			return vmindex;
		}

		public override string ToString()
		{
			return "-dict-";
		}

		public override string TypeString
		{
			get { return "dicttype"; }
		}
	}
}

namespace PSN
{
	/// <summary>
	/// A file object: a byte source read one character at a time (bytes map to chars 0..255). Copies
	/// share the source, so reading through currentfile advances the file being executed. An eexec
	/// file reads through another file and decrypts what it reads.
	/// </summary>
	public class TFile : TAny, ITokenizable
	{
		class Source
		{
			internal Stream stream;
			internal EExecReadChar reader;
			internal int peeked = -2;
			internal bool closed;
		}

		Source src;

		TFile(Source s)
		{
			src = s;
			Literal = true;
		}

		public static TFile CreateFromString(string str)
		{
			return CreateFromStream(new MemoryStream(Encoding.GetEncoding(28591).GetBytes(str)));
		}

		public static TFile CreateFromFile(string filename)
		{
			return CreateFromStream(new FileStream(filename, FileMode.Open, FileAccess.Read));
		}

		public static TFile CreateFromStream(Stream s)
		{
			Source so = new Source();
			so.stream = s;
			return new TFile(so);
		}

		/// <summary>
		/// A file that decrypts the rest of this one with the eexec cipher (seed 55665, four
		/// leading bytes dropped). Hex input is detected from the first four bytes, as a reader must.
		/// </summary>
		internal TFile CreateEExecFile()
		{
			TFile under = this;
			// skip white space in front of the encrypted part
			while (under.PeekChar() >= 0 && Char.IsWhiteSpace((char)under.PeekChar())) under.ReadChar();

			int[] first = new int[4];
			bool hex = true;
			for (int i = 0; i < 4; i++)
			{
				first[i] = under.ReadChar();
				int v;
				if (first[i] < 0 || !Utilities.CharNumberValue((char)first[i], out v) || v >= 16) hex = false;
			}
			int pos = 0;
			// the four bytes already read are replayed first
			Func<int> nextbyte = () =>
			{
				if (!hex)
				{
					if (pos < 4) return first[pos++];
					return under.ReadChar();
				}
				int hi = -1, lo = -1;
				while (hi < 0 || lo < 0)
				{
					int c;
					if (pos < 4) c = first[pos++];
					else
					{
						c = under.ReadChar();
						while (c >= 0 && Char.IsWhiteSpace((char)c)) c = under.ReadChar();
					}
					if (c < 0) return -1;
					int v;
					if (!Utilities.CharNumberValue((char)c, out v) || v >= 16) return -1;
					if (hi < 0) hi = v; else lo = v;
				}
				return (hi << 4) | lo;
			};

			ushort r = 55665;
			int peek = -2;
			Func<int> decrypt = () =>
			{
				int cv = nextbyte();
				if (cv < 0) return -1;
				int plain = (byte)(cv ^ (r >> 8));
				r = (ushort)unchecked((cv + r) * 52845 + 22719);
				return plain;
			};
			for (int i = 0; i < 4; i++) decrypt();

			Source so = new Source();
			so.reader = (advance) =>
			{
				if (peek == -2) peek = decrypt();
				int c = peek;
				if (advance && c >= 0) peek = -2;
				return c;
			};
			return new TFile(so);
		}

		public int PeekChar()
		{
			if (src.closed) return -1;
			if (src.reader != null) return src.reader(false);
			if (src.peeked == -2) src.peeked = src.stream.ReadByte();
			return src.peeked;
		}

		public int ReadChar()
		{
			int c = PeekChar();
			if (src.reader == null) src.peeked = -2;
			else src.reader(true);
			return c;
		}

		public bool EOF()
		{
			return PeekChar() < 0;
		}

		/// <summary>
		/// Reading a closed file gives end of file; closing does not close the stream of a file
		/// that an eexec file reads through.
		/// </summary>
		public void Close()
		{
			src.closed = true;
			if (src.stream != null) src.stream.Dispose();
		}

		/// <summary>
		/// An executable file is run token by token; it stays on the execution stack meanwhile, so
		/// currentfile finds it.
		/// </summary>
		public override void Exec(ExecutionContext ps)
		{
			if (Literal)
			{
				ps.PushOp(this);
				return;
			}
			ps.PushExec(this);
			ps.ExecuteTokens(this);
			ps.PopExec();
		}

		public override object Clone()
		{
			TFile t = new TFile(src);
			CopyTo(t);
			return t;
		}

		public override bool Equals(object obj)
		{
			TFile f = obj as TFile;
			return f != null && f.src == src;
		}

		public override int GetHashCode()
		{
			return src.GetHashCode();
		}

		public override string ToString()
		{
			return "-file-";
		}

		public override string TypeString
		{
			get { return "filetype"; }
		}
	}
}

namespace PSN
{
	public class TInt : TNumber
	{
		int val;

		public TInt(int v)
		{
			val = v;
			Literal = true;
		}
		public override double RealValue
		{
			get { return val; }
			set { val = (int)value; }
		}
		public override int IntValue
		{
			get { return val; }
		}
		public override bool IsReal()
		{
			return false;
		}
		public override void Exec(ExecutionContext ps)
		{
			ps.PushOpClone(this);
		}
		public override object Clone()
		{
			TInt t = new TInt(val);
			CopyTo(t);
			return t;
		}
		public override string ToString()
		{
			return val.ToString(CultureInfo.InvariantCulture);
		}
		public override string CVSString()
		{
			return val.ToString(CultureInfo.InvariantCulture);
		}
		public override string TypeString
		{
			get { return "integertype"; }
		}
	}
}

namespace PSN
{
	/// <summary>
	/// The mark pushed by mark, [ and &lt;&lt;; counttomark and the closing brackets look for it.
	/// </summary>
	public class TMark : TAny
	{
		public override void Exec(ExecutionContext ps)
		{
			ps.PushOp(this);
		}
		public override object Clone()
		{
			TMark t = new TMark();
			CopyTo(t);
			return t;
		}
		public override string ToString()
		{
			return "-mark-";
		}
		public override string TypeString
		{
			get { return "marktype"; }
		}
	}
}
