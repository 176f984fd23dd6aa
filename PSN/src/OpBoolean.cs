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
