using System;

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
