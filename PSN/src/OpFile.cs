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
