/*
 * Holds one interpreter instance: an uppercase-keyed table of interned symbols whose single value
 * cell serves both variables and functions, an evaluator that applies list forms through C#
 * delegates or Lisp function objects, and the argument readers those delegates use. Eval pushes
 * each form it applies onto ExecStack, which Errors.Error reads for its trace and source position.
 * CallLispFunction binds parameters by swapping symbol values and restoring them afterwards.
 * Construction evaluates the scanned Lisp builtins after the C# builtins are registered, and
 * Dispose runs the at-exit callbacks and the unload entry points of loaded libraries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using System.Windows.Forms;

namespace DORROTRA.ILISP
{
    public delegate void LispTextOutDelegate(string txt);

    /// <summary>
    /// Signature of builtins written in C#: Eval passes them the form's argument list unevaluated,
    /// and they read it through the Get...Arg methods, each read choosing whether to evaluate.
    /// </summary>
    public delegate object LispSharpDelegate(LispEngine L, Cons args);
    /// <summary>
    /// Entry point of a loaded library: called with false after its functions are registered, and
    /// with true when the engine is disposed.
    /// </summary>
    public delegate void LispMainDelegate(bool unload);

    public class LispEngine:IDisposable 
    {
        public delegate void LispEngineCreateEventHandler(LispEngine L, EventArgs e);
        /// <summary>
        /// Raised at the end of each constructor run, after the builtins are in place, so
        /// subscribers can add their own definitions to every new engine.
        /// </summary>
        public static event LispEngineCreateEventHandler LispEngineCreate;

        /// <summary>
        /// Receives the text passed to WriteStdOut; while it is unassigned, output is dropped.
        /// </summary>
        public LispTextOutDelegate StdOutCallback;

        List<object> LispBuiltins;
        Dictionary<string, System.Action> atExitFuncs = new Dictionary<string, System.Action>();

        /// <summary>
        /// Pairs each engine with a Lisp function that SendEvent calls; while the list is null,
        /// SendEvent does nothing.
        /// </summary>
        internal static List<KeyValuePair<LispEngine, LispFunction>> LispEvents;
        public static void SendEvent(string eventid, params object[] args)
        {
            if (LispEvents == null) return;

            // Given GrowList's parameter order, cl receives the first cell and head serves as the
            // moving tail.
            Cons cl = null;
            Cons head = null;
            foreach (object o in args)
                GrowList(ref head, ref cl, o);

            foreach (var kvp in LispEvents)
            {
                try
                {
                    // The handler gets two unevaluated arguments: the event id and the list of
                    // event values, which is nil when none were given.
                    kvp.Key.CallLispFunction(kvp.Value, false, eventid, cl);
                }
                catch (Exception e)
                {
                    // Double quotes in the message become apostrophes so they cannot end the
                    // string literal of the princ form; the error is printed this way before the
                    // next handler runs.
                    kvp.Key.DoString("(princ \" Startup script error: " + e.Message.Replace('"', '\'') + "\")",
                        "Internal error");
                }
            }

        }

        /// <summary>
        /// Keys are uppercase names, as CreateSymbol stores them.
        /// </summary>
        public Dictionary<string, Symbol> SymbolLUT = new Dictionary<string, Symbol>();
        public Symbol LocalVarsSymbol;

        /// <summary>
        /// Forms being applied, innermost on top; Eval pushes and pops them, and Errors.Error reads
        /// the stack and then clears it.
        /// </summary>
        public Stack<Cons> ExecStack = new Stack<Cons>();

        internal Dictionary<object, bool> OpenFiles = new Dictionary<object, bool>();

        public LispEngine() 
        {
            LocalVarsSymbol = CreateSymbol("/");
            Scanner sc = new Scanner();
            LispBuiltins = sc.Scan(this, Res.Builtins, "BUILTINS");

            // The C# builtins are registered before the scanned Lisp builtins are evaluated, so
            // those forms can call them.
            Builtins.Register(this);

            foreach (object o in LispBuiltins)
                Eval(o);

            if (LispEngineCreate != null)
                LispEngineCreate(this, new EventArgs());

        }

        ~LispEngine()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        bool disposed;
        /// <summary>
        /// At-exit callbacks run on every call, but their table is emptied after the first run;
        /// library unload entry points run only on the first call, each with true.
        /// </summary>
        void Dispose(bool disposing)
        {
            ExecuteAtExitFuncs();

            if (!disposed)
            {
                foreach (var unload in ModulesToUnload)
                    unload(true);
            }
            disposed = true;

            OnDestroy();
        }
        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// The whole text is scanned before anything is evaluated, so a syntax error anywhere stops
        /// the run before any form executes; the result is the last form's value, or null for text
        /// with no forms.
        /// </summary>
        public object DoString(string src, string source_description)
        {
            Scanner sc = new Scanner();
            List<object> Prog = sc.Scan(this, src, source_description);

            object Result = null;
            foreach (object a in Prog)
            {
                Result = Eval(a);
            }
            return Result;
        }

        /// <summary>
        /// Scanning interns the symbols it meets, so a check can add entries to SymbolLUT even when
        /// it returns false.
        /// </summary>
        public bool SyntaxCheck(string src)
        {
            try
            {
                Scanner sc = new Scanner();
                sc.Scan(this, src, "");
            }
            catch { return false; }
            return true;
        }

        public object Load(string file)
        {
            return Builtins.DefunLoad(this, new Cons(file, null));
        }
        /// <summary>
        /// A C# function is stored as its symbol's value, the same cell a variable uses, so Eval
        /// finds it by evaluating the head symbol.
        /// </summary>
        public void Defun(string name, LispSharpDelegate defun)
        {
            this[name] = defun;
        }

        /// <summary>
        /// Names are interned through CreateSymbol, so reading an unknown name creates its symbol
        /// and yields null.
        /// </summary>
        public object this[string varname]
        {
            get { return this[CreateSymbol(varname)]; }
            set { this[CreateSymbol(varname)] = value; }
        }
        public object this[Symbol sym]
        {
            get { return sym.Value; }
            set { sym.Value = value; }
        }

        /// <summary>
        /// Returns false at the end of the list without touching arg; a tail that is not a Cons
        /// also ends the list.
        /// </summary>
        public bool TryGetArg(ref Cons args, ref object arg, bool eval)
        {
            if (args == null) return false;
            if (eval)
                arg = Eval(args.Car);
            else
                arg = args.Car as object;
            args = args.Cdr as Cons;
            return true;
        }

        /// <summary>
        /// Reads one argument that must be a list and copies it into nested List&lt;object&gt;s,
        /// one per sublist, leaving the elements unevaluated; e.g. (1 (2 3) 4) gives [1, [2, 3],
        /// 4].
        /// </summary>
        public List<object> GetListHirearchyArg(ref Cons args, bool eval = true)
        {
            List<object> hirez = new List<object>();
            object arg = null;
            GetArg(ref args, ref arg, eval);
            Cons carlist = arg as Cons;
            if (carlist == null)
            {
                Errors.Error(this, "List expected");
            }
            while (carlist != null)
            {
                if (carlist.Car is Cons)
                {
                    // The recursive call takes the element from carlist and advances carlist past
                    // it.
                    List<object> levels = GetListHirearchyArg(ref carlist, false);
                    hirez.Add(levels);
                }
                else
                {
                    hirez.Add(carlist.Car);
                    carlist = carlist.Cdr as Cons;
                }
            }
            return hirez;
        }


        public void GetArg(ref Cons args, ref object arg, bool eval)
        {
            if (TryGetArg(ref args, ref arg, eval)) return;
            Errors.TooFewArguments(this);
        }

        /// <summary>
        /// Returns false only at the end of the list; a value that is not a symbol raises an error
        /// instead of returning false.
        /// </summary>
        public bool TryGetSymbolArg(ref Cons args, ref Symbol sym, bool eval)
        {
            object var = null;
            if (!TryGetArg(ref args, ref var, eval))
            {
                sym = null;
                return false;
            }
            sym = var as Symbol;
            if (sym == null) Errors.BadArgumentType(this, "SYMBOL", var);
            return true;
        }

        public void GetSymbolArg(ref Cons args, ref Symbol sym, bool eval)
        {
            object var = null;
            GetArg(ref args, ref var, eval);
            sym = var as Symbol;
            if (sym == null) Errors.BadArgumentType(this, "SYMBOL", var);
        }

        public bool TryGetStringArg(ref Cons args, ref string str)
        {
            object arg = null;
            if (!TryGetArg(ref args, ref arg, true))
                return false;
            str = arg as string;
            if (str == null) Errors.BadArgumentType(this, "STRING", arg);
            return true;
        }

        public void GetStringArg(ref Cons args, ref string str)
        {
            object arg = null;
            GetArg(ref args, ref arg, true);
            str = arg as string;
            if (str == null) Errors.BadArgumentType(this, "STRING", arg);
        }

        public bool TryGetIntArg(ref Cons args, ref int i)
        {
            object var = null;
            if (!TryGetArg(ref args, ref var, true))
                return false;
            // BadArgumentType throws, so the cast below only runs on an int.
            if (!(var is int)) Errors.BadArgumentType(this, "INT", var);
            i = (int)var;
            return true;
        }

        public void GetIntArg(ref Cons args, ref int i)
        {
            object var = null;
            if (!TryGetArg(ref args, ref var, true))
                Errors.TooFewArguments(this);
            if (var is int) i = (int)var;
            else Errors.BadArgumentType(this, "INT", var);
        }

        public void GetIntPtrArg(ref Cons args, ref IntPtr i)
        {
            object var = null;
            if (!TryGetArg(ref args, ref var, true))
                Errors.TooFewArguments(this);
            if (var is IntPtr) i = (IntPtr)var;
            else Errors.BadArgumentType(this, "IntPtr", var);
        }

        /// <summary>
        /// An int is widened to double, so 2 and 2.0 read alike here.
        /// </summary>
        public void GetNumberArg(ref Cons args, ref double r)
        {
            object var = null;
            if (!TryGetArg(ref args, ref var, true))
                Errors.TooFewArguments(this);
            if (var is int) r = (int)var;
            else if (var is double) r = (double)var;
            else
                Errors.BadArgumentType(this, "NUMBER", var);
        }

        public object CallLispFunction(LispFunction lf, Cons args)
        {
            return CallLispFunction(lf, args, true);
        }

        /// <summary>
        /// Looks up funcname's value; a Lisp function gets the values as unevaluated arguments,
        /// while a C# builtin gets them as its argument list and evaluates them again if it reads
        /// with evaluation, which leaves numbers, strings and nil as they are.
        /// </summary>
        public object Call(string funcname, params object[] args)
        {
            object v = this[funcname];
            LispFunction l = v as LispFunction;
            if (l != null)
                return CallLispFunction(l, false, args);
            LispSharpDelegate f = v as LispSharpDelegate;
            if (f != null)
            {
                Cons cl = null;
                Cons head = null;
                foreach (object o in args)
                    GrowList(ref head, ref cl, o);
                return f(this, cl);
            }
            throw (new LispException("LispEngine.Call: '" + funcname + "' is not callable (not defined?)", "LispEngine.Call",0));
        }

        public object CallLispFunction(LispFunction lf, bool evalargs, params object[] args)
        {
            Cons cl = null;
            Cons head = null;
            foreach (object o in args)
                GrowList(ref head, ref cl, o);
            return CallLispFunction(lf, cl, evalargs);
        }

        /// <summary>
        /// Binding is dynamic: each parameter symbol's global value is saved, replaced for the body
        /// and put back, so functions called from the body also see the new values. E.g. ArgNames
        /// (X Y TMP) with RequiredArguments 2 called with (1 2) runs the body with X=1, Y=2 and
        /// TMP=nil, while (1 2 3) raises too many arguments.
        /// </summary>
        public object CallLispFunction(LispFunction lf, Cons args, bool evalargs)
        {
            object[] save = null, vals = null;

            if (lf.ArgNames != null)
            {
                int i = 0;
                save = new object[lf.ArgNames.Length];
                vals = new object[lf.ArgNames.Length];
                foreach (Symbol arg in lf.ArgNames)
                {
                    // Every argument is read before any name is bound, so an argument naming a
                    // parameter reads the caller's value; the names after the first
                    // RequiredArguments are locals and start as nil, and any argument left over
                    // is reported as too many.
                    if (i < lf.RequiredArguments)
                    {
                        if (args == null)
                        {
                            Errors.TooFewArguments(this);
                            return null;
                        }
                        GetArg(ref args, ref vals[i], evalargs);
                    }
                    i++;
                }
            }
            if (args != null)
            {
                Errors.TooManyArguments(this);
                return null;
            }
            if (save != null)
                for (int i = 0; i < save.Length; i++)
                {
                    save[i] = lf.ArgNames[i].Value;
                    lf.ArgNames[i].Value = vals[i];
                }
            Cons progn = lf.Code;
            object res = null;
            try
            {
                // Evaluates the body forms in order; res keeps the last value, or null for an
                // empty body.
                while (TryGetArg(ref progn, ref res, true))
                    ;
            }
            finally
            {
                // The names get their saved values back even when the body throws.
                if (save != null)
                    for (int i = save.Length - 1; i >= 0; i--)
                        lf.ArgNames[i].Value = save[i];
            }
            return res;
        }

        /// <summary>
        /// Called after a builtin has read all the arguments it takes; anything left over is an
        /// error.
        /// </summary>
        public void CheckArgSentinel(Cons args)
        {
            if (args != null)
                Errors.TooManyArguments(this);
        }

        /// <summary>
        /// Symbols give their value, lists are applications, and everything else, including
        /// numbers, strings, nil and T, evaluates to itself.
        /// </summary>
        public object Eval(object obj)
        {
            if (obj is Symbol)
                return ((Symbol)obj).Value;

            if (obj is Cons)
            {
                Cons cons = (Cons)obj;
                // The head is itself evaluated, so a symbol yields its value cell and a function
                // object in head position is used directly.
                object proc = Eval(cons.Car);
                object res = null;
                LispSharpDelegate d = proc as LispSharpDelegate;
                ExecStack.Push(cons);
                // C# builtins get the argument forms unevaluated; Lisp functions get them
                // evaluated, as CallLispFunction's two-argument overload passes true.
                if (d != null)
                    res = d(this, cons.Cdr as Cons);
                else
                {
                    LispFunction l = proc as LispFunction;
                    if (l != null)
                        res = CallLispFunction(l, cons.Cdr as Cons);
                    else
                    {
                        Errors.NoFunctionDefinition(this, cons.Car);
                        return null;
                    }
                }
                ExecStack.Pop();
                return res;
            }
            return obj;
        }

        public static string PrincString(object obj)
        {
            return ObjectToString(obj, false);
        }

        public static string Prin1String(object obj)
        {
            return ObjectToString(obj, true);
        }

        public static string ObjectToString(object obj, bool prin1)
        {
            if (obj is int) return ((int)obj).ToString();
            // At least one decimal and up to five, in the invariant culture: 3.0 prints "3.0", 2.5
            // prints "2.5" and 1.234567 prints "1.23457".
            if (obj is double) return ((double)obj).ToString("0.0####", System.Globalization.CultureInfo.InvariantCulture);
            if (obj == null) return "nil";
            if (obj is Symbol) return obj.ToString();
            if (obj is TypeT) return "T";
            if (obj is string)
            {
                if (!prin1) return obj.ToString();
                string str = obj.ToString();
                // Backslashes are doubled first, so the backslashes that the later escapes add are
                // not doubled again; the escapes are the ones the scanner reads back.
                str = str.Replace("\\", "\\\\");
                str = str.Replace("\"", "\\\"");
                str = str.Replace("\n", "\\n");
                str = str.Replace("\t", "\\t");
                str = str.Replace("\r", "\\r");
                str = str.Replace("\x1b", "\\e"); 
                return "\"" + str + "\"";
            }
            Cons cons = obj as Cons;
            if (cons != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append('(');
                sb.Append(ObjectToString(cons.Car, prin1));
                // A tail that is not a list is printed after a dot: a cell with Car 1 and Cdr 2
                // prints "(1 . 2)".
                while (cons.Cdr != null)
                {
                    sb.Append(" ");
                    if (cons.Cdr as Cons != null)
                    {
                        cons = cons.Cdr as Cons;
                        sb.Append(ObjectToString(cons.Car, prin1));
                    }
                    else
                    {
                        sb.Append(". ");
                        sb.Append(ObjectToString(cons.Cdr, prin1));
                        break;
                    }
                }
                sb.Append(')');
                return sb.ToString();
            }
            return TypeString(obj);
        }

        public static string TypeString(object o)
        {
            if (o is double) return "REAL";
            if (o is int) return "INT";
            if (o is StreamWriter || o is StreamReader) return "FILE";
            if (o is string) return "STR";
            if (o is Cons) return "LIST";
            if (o is LispSharpDelegate) return "SUBR";
            if (o is Symbol) return "SYM";
            // A Lisp function reports its DefName, which is "<LAMBDA>" unless it was set.
            if (o is LispFunction) return (o as LispFunction).DefName;
            if (o == null) return "nil";

            return o.ToString();
        }

        public void WriteStdOut(string text)
        {
            if (StdOutCallback != null)
                StdOutCallback(text);
        }

        public object T { get { return TypeT.T; } }

        /// <summary>
        /// Appends value to a list built in place: curent is the last cell and head the first; both
        /// start null, and the first call fills head. Callers must pass the same two variables on
        /// each call.
        /// </summary>
        public static void GrowList(ref Cons curent, ref Cons head, object value)
        {
            if (curent == null)
            {
                curent = new Cons();
                curent.Car = value;
                head = curent;
            }
            else
            {
                Cons rest = new Cons();
                curent.Cdr = rest;
                curent = rest;
                curent.Car = value;
            }
        }
        /// <summary>
        /// Nested List&lt;object&gt;s become nested lists, the reverse of GetListHirearchyArg.
        /// </summary>
        public static Cons ArrayToList(List<object> arr)
        {
            Cons head = null;
            Cons curent = null;

            for (int i = 0; i < arr.Count; i++)
            {
                object value = arr[i];
                if (arr[i] is List<object>)
                {
                    value = ArrayToList(arr[i] as List<object>);
                }
                GrowList(ref curent, ref head, value);
            }
            return head;
        }

 
        /// <summary>
        /// Only the top level is copied and a dotted tail is left out: (1 2 . 3) gives [1, 2].
        /// </summary>
        public static List<object> ListToArray(Cons c)
        {
            List<object> res = new List<object>();
            while (c != null)
            {
                res.Add(c.Car);
                c = c.Cdr as Cons;
            }
            return res;
        }
        /// <summary>
        /// Keys of OpenFiles are readers and writers; each is closed, then the table is emptied.
        /// </summary>
        public void CloseAllFiles()
        {
            foreach(var kvp in OpenFiles)
            {
                (kvp.Key as StreamReader)?.Close();
                (kvp.Key as StreamWriter)?.Close();
            }
            OpenFiles.Clear();
        }

        List<LispMainDelegate> ModulesToUnload = new List<LispMainDelegate>();

        /// <summary>
        /// Loads the assembly at fname and scans the static methods of all its types. Each method
        /// with a LispSharpAttribute is registered under the attribute's name. A method named
        /// LispMain, the last one met if there are several, is run with false after all
        /// registrations and kept for unloading. CreateDelegate throws if a method's signature does
        /// not match the delegate type.
        /// </summary>
        internal void LoadLibrary(string fname, bool log = false)
        {
            if (log)
                MessageBox.Show("Running Assembly.Load(\"" + fname + "\")");
            System.Reflection.Assembly TestAssembly = System.Reflection.Assembly.LoadFrom(fname);
            Type[] types = TestAssembly.GetTypes();
            if (log)
                MessageBox.Show("Number of classes found in asembly:" + types.Length);
            LispMainDelegate lispmain = null;
            foreach (Type ObjType in types)
            {
                if (log)
                    MessageBox.Show("Traversing class " + ObjType.ToString());
                System.Reflection.MethodInfo[] members = ObjType.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

                foreach (System.Reflection.MethodInfo method in members)
                {
                    if (method.Name == "LispMain")
                        lispmain = Delegate.CreateDelegate(typeof(LispMainDelegate), method) as LispMainDelegate;

                    var tmpary = method.GetCustomAttributes(false);
                    foreach (var obj in tmpary)
                    {
                        LispSharpAttribute lsfunc = obj as LispSharpAttribute;
                        if (lsfunc != null)
                        {
                            LispSharpDelegate defun = Delegate.CreateDelegate(typeof(LispSharpDelegate), method) as LispSharpDelegate;
                            if(log)
                                MessageBox.Show("Found LispSharp delegate '" + lsfunc.Name + "' for delegate " + defun.ToString());
                            Defun(lsfunc.Name, defun);
                        }
                    }
                }
            }

            if (lispmain != null)
            {
                lispmain(false);
                ModulesToUnload.Add(lispmain);
            }
        }

        static internal string ToUpper(string str)
        {
            return str.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        }
        static internal string ToLower(string str)
        {
            return str.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        }

        public Symbol CreateSymbol(string symname)
        {
            // Names are uppercased with the invariant culture, so "foo" and "FOO" give the same
            // symbol object.
            symname = ToUpper(symname);

            Symbol res;
            if (SymbolLUT.TryGetValue(symname, out res))
                return res;

            res = new Symbol(symname);
            SymbolLUT[symname] = res;
            return res;
        }

        /// <summary>
        /// ToArray lists the stack from the top, so this finds the innermost active form that
        /// carries a source description; with none, err is null and errpos is -1.
        /// </summary>
        public void GetErrorDesc(out string err, out int errpos)
        {
            var all = ExecStack.ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i] != null)
                {
                    int pos = all[i].DebugIndex;
                    string desc = all[i].SourceDescription;
                    if (desc != null)
                    {
                        err = desc;
                        errpos = pos;
                        return;
                    }
                }
            }
            errpos = -1;
            err = null;
        }


        /// <summary>
        /// A second registration under the same id replaces the first.
        /// </summary>
        public void RegisterCallAtExit(string id, Action func)
        {
            atExitFuncs[id] = func;
        }

        /// <summary>
        /// An exception from a callback is shown and the rest still run; the table is then
        /// replaced, so a later Dispose runs none of them again.
        /// </summary>
        void ExecuteAtExitFuncs()
        {
            if (atExitFuncs != null)
                foreach (var func in atExitFuncs)
                {
                    try
                    {
                        func.Value();
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Error in AtExit function execution: " + e.Message);
                    }
                }
            atExitFuncs = new Dictionary<string, Action>();
        }

        /// <summary>
        /// Reads one evaluated argument, as the other Get...Arg readers do.
        /// </summary>
        public void GetArg(ref Cons args, ref object arg)
        {
            GetArg(ref args, ref arg, true);
        }
    }
}
