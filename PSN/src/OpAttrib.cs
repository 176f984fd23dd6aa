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
