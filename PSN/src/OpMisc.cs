/*
 * Implements a handful of miscellaneous PostScript operators, chiefly bind, plus version, product,
 * usertime and null, and registers them with the interpreter. bind works recursively through
 * nested procedures and replaces names that resolve to built-in operators with the operator
 * objects themselves. The other operators each push a single value or take operands off the stack.
 */
using System;

namespace PSN
{
	public static class OpMisc
	{

		/// <summary>
		/// Literal arrays are data, not procedures, so they and everything nested inside them are
		/// left unchanged.
		/// </summary>
		private static void RecursiveBind(ExecutionContext ps, TArray proc)
		{
			if (proc.Literal)
				return;
			int len = proc.Length;
			for ( int i = 0; i < len; i++)
			{
				TAny o = proc.Get(i);
				// Nested procedures are bound in place through recursion, so the whole procedure
				// tree is processed.
				if ( o is TArray )
				{
					// Procedures within proc
					RecursiveBind(ps, o as TArray);
				}
				else if ( o is TName )
				{
					TName tp = o as TName;
					if ( !tp.Literal ) // name not literal
					{
						// Search dictionarystack for tp
						TDict def;
						// A name that is not found leaves ob null, and the TOperand test below
						// then fails, so unknown names stay as they are.
						TAny ob = ps.SearchDictStack(tp, out def);

						// Only built-in operators replace the name; names bound to procedures or
						// values keep being looked up at run time.
						if (ob is TOperand)
						{
							// System operand... so rewrite proc with ob
							proc.Put(i, ob);
						}
					}
				}
			}
		} //end RecursiveBind()

		internal static void usertime(ExecutionContext ps)
		{
			// DateTime ticks are 100 ns units, so dividing by 10000 gives milliseconds.
			int now = (int)(DateTime.Now.Ticks/10000);
			ps.PushOp(new TInt(now));
		} //end usertime

		internal static void bind(ExecutionContext ps)
		{
			// The procedure is bound in place and left on the stack as the result.
			TArray a = TArray.Cast(ps.PeekOp(-1));
			RecursiveBind(ps, a);
		} //end bind

		private static void _null(ExecutionContext ps)
		{
			ps.PushOp(new TNull());
		} //end null

		private static void version(ExecutionContext ps)
		{
			Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			// Only the major and minor parts of the assembly version are used, e.g. 1.2.
			string ver = v.Major.ToString() + "." + v.Minor.ToString();
			ps.PushOp(new TString(ps.CurrentMemory, ver.ToCharArray(), true));
		} //end version
		
		private static void product(ExecutionContext ps)
		{
			TString NewTStr = new TString(ps.CurrentMemory, "PSN".ToCharArray(), true);
			// The product string is marked read-only before it is pushed.
			NewTStr.Access = AccessType.ReadOnly;
			ps.PushOp(NewTStr);
		} //end product
		
		private static void executive(ExecutionContext ps) 
		{
		} //end executive
		
		private static void echo(ExecutionContext ps)
		{
			// The cast raises the type error if the operand is not a boolean; the value itself is
			// discarded.
			TBool TBool = TBool.Cast(ps.PeekOp((- 1)));
			ps.PopOp(1);
		} //end echo
		
		private static void prompt(ExecutionContext ps)
		{
		} //end prompt
		
		private static void exitserver(ExecutionContext ps)
		{
			ps.PopOp(1);
		} //end exitserver
		
		/// <summary>
		/// Registers the operators.
		/// </summary>
		/// <param name="i">An interpreter object to register</param>
		public static void  Register(Interpreter i) 
		{
			// Mostly miscellaneous operators
			i.RegisterSystemOp("bind", new OperandDelegate(bind));
			i.RegisterSystemOp("null", new OperandDelegate(_null));
			i.RegisterSystemOp("version", new OperandDelegate(version));
			i.RegisterSystemOp("product", new OperandDelegate(product));
			i.RegisterSystemOp("usertime", new OperandDelegate(usertime));
			i.RegisterSystemOp("executive", new OperandDelegate(executive));
			i.RegisterSystemOp("echo", new OperandDelegate(echo));
			i.RegisterSystemOp("prompt", new OperandDelegate(prompt));
			i.RegisterSystemOp("exitserver", new OperandDelegate(exitserver));
		} //end Register()
	} //end class OpMisc
} //end namespace PSN
