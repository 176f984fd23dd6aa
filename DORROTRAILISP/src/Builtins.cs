/*
 * Supplies the interpreter's built-in functions and its T and PI constants to a LispEngine, with
 * one static handler per Lisp name. Each handler receives the engine and the call's argument forms
 * as written, and returns a Lisp value in which null is NIL. Handlers take their arguments one at
 * a time through the engine's Get/TryGet helpers, which advance the args reference, so the order
 * of those calls is the order of the Lisp arguments. The Boolean flag on those helpers chooses
 * whether a form is evaluated first, which is how special forms such as QUOTE, SETQ, COND, IF and
 * WHILE keep their bodies unevaluated. Shared helpers handle numeric comparison, equality within a
 * tolerance, and printing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Globalization;


namespace DORROTRA.ILISP
{
    public static class Builtins
    {
        /// <summary>
        /// Show-window codes passed as the last argument of ShellExecute; STARTAPP uses SW_SHOW by
        /// default and SW_HIDE when its third argument is NIL.
        /// </summary>
        enum  ShowCommands : int
    {
        SW_HIDE             = 0,
        SW_SHOWNORMAL       = 1,
        SW_NORMAL           = 1,
        SW_SHOWMINIMIZED    = 2,
        SW_SHOWMAXIMIZED    = 3,
        SW_MAXIMIZE         = 3,
        SW_SHOWNOACTIVATE   = 4,
        SW_SHOW             = 5,
        SW_MINIMIZE         = 6,
        SW_SHOWMINNOACTIVE  = 7,
        SW_SHOWNA           = 8,
        SW_RESTORE          = 9,
        SW_SHOWDEFAULT      = 10,
        SW_FORCEMINIMIZE    = 11,
        SW_MAX              = 11
    }

        /// <summary>
        /// Binds each Lisp name to its handler through Defun and sets the constants through the
        /// engine indexer; it has to run before the engine evaluates code that calls any of these
        /// names.
        /// </summary>
        public static void Register(LispEngine L)
        {
            // Arithmetic
            L.Defun("+", DefunAdd);
            L.Defun("-", DefunMinus);
            L.Defun("*", DefunMultiply);
            L.Defun("/", DefunDivide);
            L.Defun("=", DefunEquals);
            L.Defun("/=", DefunNotEquals);
            L.Defun("<", DefunLess);
            L.Defun("<=", DefunLessEquals);
            L.Defun(">", DefunLarger);
            L.Defun(">=", DefunLargerEquals);
            L.Defun("~", DefunOneComplement);

            // Non-Lisp but CadLisp IO Builtins
            L.Defun("ALERT", DefunAlert);

            // Lisp Builtins
            L.Defun("AND", DefunAnd);
            L.Defun("APPEND", DefunAppend);
            L.Defun("ASCII", DefunAscii);
            L.Defun("ATAN", DefunAtan);
            L.Defun("ASIN", DefunASin);
            L.Defun("ACOS", DefunACos);
            L.Defun("ATAN2", DefunAtan2);
            L.Defun("ATOF", DefunAtof);
            L.Defun("ATOI", DefunAtoi);
            L.Defun("ATOM", DefunAtom);
            L.Defun("ASSOC", DefunAssoc);
            L.Defun("ATOMS-FAMILY", DefunAtomsFamily);
            L.Defun("BOOLE", DefunBoole);
            L.Defun("BOUNDP", DefunBoundp);
            L.Defun("CAR", DefunCar);
            L.Defun("CDR", DefunCdr);
            L.Defun("CHR", DefunChr);
            L.Defun("CLOSE", DefunClose);
            L.Defun("CONS", DefunCons);
            L.Defun("COND", DefunCond);
            L.Defun("COS", DefunCos);
            L.Defun("DEFUN", DefunDefun);
            L.Defun("DEGTORAD", DefunDegToRad);
            L.Defun("DISTANCE", DefunDistance);
            L.Defun("DISTOF", DefunDistof);
            L.Defun("DOSTRING", DefunDoString);
            L.Defun("ENVSET", DefunEnvSet);
            L.Defun("ENVGET", DefunEnvGet);
            L.Defun("EQ", DefunEq);
            L.Defun("EQUAL", DefunEqual);
            L.Defun("EVAL", DefunEval);
            L.Defun("EXP", DefunExp);
            L.Defun("EXPT", DefunExpt);
            L.Defun("FIX", DefunFix);
            L.Defun("CEIL", DefunCeil);
            L.Defun("FLOOR", DefunFloor);
            L.Defun("FLOAT", DefunFloat);
            L.Defun("FOREACH", DefunForeach);
            L.Defun("GC", DefunGC);
            L.Defun("GCD", DefunGCD);
            L.Defun("GETFILED", DefunGetfiled);
            L.Defun("GETDIR", DefunGetdir);
            L.Defun("IF", DefunIf);
            L.Defun("ITOA", DefunITOA);
            L.Defun("LAMBDA", DefunLambda);
            L.Defun("LAST", DefunLast);
            L.Defun("LENGTH", DefunLength);
            L.Defun("LIST", DefunList);
            L.Defun("LISTP", DefunListp);
            L.Defun("LOAD", DefunLoad);
            L.Defun("LOG", DefunLog);
            L.Defun("LOGAND", DefunLogand);
            L.Defun("LOGIOR", DefunLogior);
            L.Defun("LSH", DefunLsh);
            L.Defun("MAPCAR", DefunMapcar);
            L.Defun("MAX", DefunMax);
            L.Defun("MEMBER", DefunMember);
            L.Defun("MIN", DefunMin);
            L.Defun("MINUSP", DefunMinusp);
            L.Defun("NOT", DefunNot);
            L.Defun("NTH", DefunNth);
            L.Defun("ARRAY", DefunArray);
            L.Defun("NULL", DefunNull);
            L.Defun("NUMBERP", DefunNumberp);
            L.Defun("OPEN", DefunOpen);
            L.Defun("OR", DefunOr);
            L.Defun("PRIN1", DefunPrin1);
            L.Defun("PRINC", DefunPrinc);
            L.Defun("PRINT", DefunPrint);
            L.Defun("PROGN", DefunProgn);
            L.Defun("QUIT", DefunQuit);
            L.Defun("QUOTE", DefunQuote);
            L.Defun("RADTODEG", DefunRadToDeg);
            L.Defun("RAND", DefunRand);
            L.Defun("READ", DefunRead);
            L.Defun("READ-CHAR", DefunReadChar);
            L.Defun("READ-LINE", DefunReadLine);
            L.Defun("REM", DefunRem);
            L.Defun("REPEAT", DefunRepeat);
            L.Defun("REVERSE", DefunReverse);
            L.Defun("ROUND", DefunRound);
            L.Defun("RTOS", DefunRtoS);
            L.Defun("SET", DefunSet);
            L.Defun("SETQ", DefunSetq);
            L.Defun("STRCAT", DefunStrcat);
            L.Defun("STRS", DefunStrs);
            L.Defun("STRREPLACE", DefunStrreplace);
            L.Defun("STRTRIM", DefunStrtrim);
            L.Defun("SIN", DefunSin);
            L.Defun("SORT", DefunSort);
            L.Defun("SQRT", DefunSqrt);
            L.Defun("STRCASE", DefunStrcase);
            L.Defun("STRSORT", DefunStrsort);
            L.Defun("STRLEN", DefunStrlen);
            L.Defun("STARTAPP", DefunStartApp);
            L.Defun("SUBST", DefunSubst);
            L.Defun("SUBSTR", DefunSubstr);
            L.Defun("STRSPLIT", DefunStrSplit);
            L.Defun("STRFIND", DefunStrFind);
            L.Defun("STRSUB", DefunStrsub);
            L.Defun("STRREP", DefunStrRep);
            L.Defun("SLEEP", DefunSleep);
            L.Defun("TAN", DefunTan);
            L.Defun("TYPE", DefunType);
            L.Defun("VER", DefunVer);
            L.Defun("WCMATCH", DefunWCMatch);
            L.Defun("WHILE", DefunWhile);
            L.Defun("WRITE-CHAR", DefunWriteChar);
            L.Defun("WRITE-LINE", DefunWriteLine);
            L.Defun("ZEROP", DefunZerop);

            //
            // TIME CMDS
            //
            L.Defun("TIMENOW", DefunTimeNow);
            L.Defun("DATE", DefunDate);
            L.Defun("DATETOSTR", DefunDateToStr);
            L.Defun("TIME", DefunTime);
            L.Defun("TIMESPAN", DefunTimeSpan);
            L.Defun("TIMESPANTOSEC", DefunTimeSpanToSec);
            L.Defun("TOSTR", DefunToStr);
            L.Defun("FUNTOSTR", DefunFunToStr);
            L.Defun("REGEVENT", DefunRegEvent);
            L.Defun("ACCTIME", DefunAccTime);
            L.Defun("ACCTIME", DefunAccTime);

            L.Defun("ACCENDSPEED", DefunAccSpeed);
            L.Defun("ACCCALC", DefunAccCalc);

            // Constants
            L["T"] = TypeT.T;
            // PI is stored as a plain double, so arithmetic on it takes the double path in the
            // handlers below.
            L["PI"] = Math.PI;
        }


        /// <summary>
        /// (STRSPLIT str sep) splits on the whole separator string, drops empty pieces and then
        /// trims whitespace from the rest. Example: "a, b,,c" split on "," gives "a", " b" and "c",
        /// which come back as ("a" "b" "c"). A piece made only of spaces is not dropped, because
        /// trimming happens after the empty entries are removed, so it shows up as "".
        /// </summary>
        static object DefunStrSplit(LispEngine L, Cons args)
        {
            string str=null, sep = null;
            L.GetStringArg(ref args, ref str);
            L.GetStringArg(ref args, ref sep);
            L.CheckArgSentinel(args);
            var ss = str.Split(new string[] { sep }, StringSplitOptions.RemoveEmptyEntries);
            var res = new List<object>();
            
            foreach (var s in ss)
                res.Add(s.Trim());
            return LispEngine.ArrayToList(res);
        }

        /// <summary>
        /// Converts every element to its PrincString text and sorts the texts ordinally, ignoring
        /// case, so the result is always a list of strings even when the input holds numbers.
        /// Example: ("b" "A" "c") gives ("A" "b" "c").
        /// </summary>
        static object DefunStrsort(LispEngine L, Cons args)
        {
            object a=null;
            L.GetArg(ref args, ref a, true);
            L.CheckArgSentinel(args);
            Cons l = a as Cons;
            List<string> sorted = new List<string>();
            // The walk stops at the first Cdr that is not a Cons, so the value in a dotted tail is
            // left out of the sort.
            for (Cons x = l; x != null; x = x.Cdr as Cons)
                sorted.Add(LispEngine.PrincString(x.Car));
            sorted.Sort(StringComparer.OrdinalIgnoreCase);
            var res = new List<object>();
            foreach (var s in sorted)
                res.Add(s);
            return LispEngine.ArrayToList(res);
        }
        static int cnt = 0;
        /// <summary>
        /// (ACCCALC a v0 v1) returns (v1*v1 - v0*v0) / (2*a). Example: a 2, v0 0, v1 4 gives 16 / 4
        /// = 4. Because the math is done in doubles, a of 0 yields Infinity, or NaN when v1 equals
        /// v0.
        /// </summary>
        static object DefunAccCalc(LispEngine L, Cons args)
        {
            double a = 0, v0 = 0, v1 = 0;
            L.GetNumberArg(ref args, ref a);
            L.GetNumberArg(ref args, ref v0);
            L.GetNumberArg(ref args, ref v1);
            return (v1 * v1 - v0 * v0) / (2.0 * a);
        }

        /// <summary>
        /// Returns the square root of 2*v0*a + t*t, with the arguments read in the order a, t, v0.
        /// Example: a 2, t 3, v0 4 gives 16 + 9 = 25, and so 5. A negative radicand gives NaN.
        /// </summary>
        static object DefunAccSpeed(LispEngine L, Cons args)
        {
            double a = 0, t = 0, v0 = 0;
            L.GetNumberArg(ref args, ref a);
            L.GetNumberArg(ref args, ref t);
            L.GetNumberArg(ref args, ref v0);
            return Math.Sqrt(2.0 * v0 * a + t * t);
        }



        /// <summary>
        /// Returns 2*dist / (vel1 + vel0). Example: dist 10, vel0 0, vel1 4 gives 20 / 4 = 5. When
        /// the two speeds add up to zero, the double division gives Infinity or NaN.
        /// </summary>
        static object DefunAccTime(LispEngine L, Cons args)
        {
            double dist = 0, vel0 = 0, vel1 = 0;
            L.GetNumberArg(ref args, ref dist);
            L.GetNumberArg(ref args, ref vel0);
            L.GetNumberArg(ref args, ref vel1);

            return 2 * dist / (vel1 + vel0);
        }

        /// <summary>
        /// Points are lists of numbers of any length, and the handler returns the square root of
        /// the sum of the squared coordinate differences. A NIL point gives 0.0. Example: (0 0 0)
        /// and (3 4 12) give 13, while a non-NIL third argument limits the sum to the first two
        /// coordinates and gives 5.
        /// </summary>
        static object DefunDistance(LispEngine L, Cons args)
        {
            object co0 = null, co1 = null;
            L.GetArg(ref args, ref co0, true);
            L.GetArg(ref args, ref co1, true);
            if ( (co0==null)||(co1==null))
                return 0.0;
            
            Cons c0 = co0 as Cons;
            if (c0 == null)
                Errors.BadArgumentType(L, "Point of any dimension", co0);
            Cons c1 = co1 as Cons;
            if (c1 == null)
                Errors.BadArgumentType(L, "Point of any dimension", co1);

            bool twoDim = false;
            if (args!=null)
            {
                // co0 is reused here to hold the optional flag; the first point has already been
                // captured in c0.
                L.GetArg(ref args, ref co0, true);
                if (co0 != null)
                    twoDim = true;
            }
            L.CheckArgSentinel(args);
            
            double sum = 0.0;
            int n = 0;
            // The loop ends as soon as either list runs out, so the extra coordinates of the
            // longer point are ignored. Each GetNumberArg call advances c0 and c1 by one cell.
            while (c0 != null && c1 != null)
            {
                double a = 0, b = 0;
                L.GetNumberArg(ref c0, ref a);
                L.GetNumberArg(ref c1, ref b);
                double v = b - a;
                sum += v * v;
                n++;
                if (n >= 2 && twoDim)
                    break;
            }
            return Math.Sqrt(sum);
        }

        /// <summary>
        /// Returns the value of the process environment variable, or NIL when it is not set,
        /// because GetEnvironmentVariable returns null in that case.
        /// </summary>
        static object DefunEnvGet(LispEngine L, Cons args)
        {
            string m = null;
            L.GetStringArg(ref args, ref m);
            return Environment.GetEnvironmentVariable(m);
        }
        /// <summary>
        /// A null or empty name is skipped without an error. Otherwise the variable is set for the
        /// current process, and a null or empty value removes it. The result is always NIL.
        /// </summary>
        static object DefunEnvSet(LispEngine L, Cons args)
        {
            string m=null, v=null;
            L.GetStringArg(ref args, ref m);
            L.GetStringArg(ref args, ref v);
            if (!string.IsNullOrEmpty(m))
                Environment.SetEnvironmentVariable(m, v);
            return null;
        }
        static object DefunDegToRad(LispEngine L, Cons args)
        {
            double d = 0;
            L.GetNumberArg(ref args, ref d);
            // Dividing by 180/π is the same as multiplying by π/180, so 180 becomes π.
            return d / ((180.0) / Math.PI);
        }
        static object DefunRadToDeg(LispEngine L, Cons args)
        {
            double d = 0;
            L.GetNumberArg(ref args, ref d);
            // π becomes 180.
            return d * ((180.0) / Math.PI);
        }

        /// <summary>
        /// Adds its arguments in int for as long as every argument is an int. At the first double
        /// it moves the running int total into the double accumulator and continues in double.
        /// Example: (+ 1 2 3.5) gives an int 3 after two arguments, then the double 6.5. With no
        /// arguments it returns the int 0.
        /// </summary>
        internal static object DefunAdd(LispEngine L, Cons args)
        {
            bool intOnly = true;
            int iacc = 0;
            double dacc = 0.0;

            object a = null;
            cnt++;
            // TryGetArg evaluates the next form into a and returns false once the list is
            // exhausted, which ends the loop.
            while (L.TryGetArg(ref args, ref a, true))
                if (a is int)
                {
                    if (intOnly)
                        iacc += (int)a;
                    else
                        dacc += (int)a;
                }
                else if (a is double)
                {
                    if (intOnly)
                    {
                        intOnly = false;
                        // The int total so far is carried over once, so nothing added before the
                        // first double is lost.
                        dacc = iacc;
                    }
                    dacc += (double)a;
                }
                else
                    Errors.BadArgumentType(L, "NUMBER", a);

            if (intOnly)
                return iacc;
            else
                return dacc;
        }

        /// <summary>
        /// With no arguments it gives 0, with one it negates, and with more it subtracts every
        /// later argument from the first. The int/double switch works as in addition. Example: (-
        /// 10 3 0.5) gives the int 7 and then the double 6.5.
        /// </summary>
        internal static object DefunMinus(LispEngine L, Cons args)
        {
            bool intOnly = true;
            int iacc = 0;
            double dacc = 0.0;
            object a = null; ;
            // No args.
            if (args == null)
                return 0;

            // First arg.
            L.GetArg(ref args, ref a, true);
            // The first argument sets the starting value rather than being subtracted from zero.
            if (a is int)
                iacc = (int)a;
            else if (a is double)
            {
                dacc = (double)a;
                intOnly = false;
            }
            else
                Errors.BadArgumentType(L, "NUMBER", a);

            // One arg is treated as a unary minus operation.
            if (args == null)
            {
                if (intOnly)
                    return -iacc;
                else
                    return -dacc;
            }

            while (L.TryGetArg(ref args, ref a, true))
            {
                if (a is int)
                {
                    if (intOnly)
                        iacc -= (int)a;
                    else
                        dacc -= (int)a;
                }
                else if (a is double)
                {
                    if (intOnly)
                    {
                        intOnly = false;
                        dacc = iacc;
                    }
                    dacc -= (double)a;
                }
                else
                    Errors.BadArgumentType(L, "NUMBER", a);
            }

            if (intOnly)
                return iacc;
            else
                return dacc;
        }

        /// <summary>
        /// The product is always kept in a double and cast back to int when no argument was a
        /// double. The first argument seeds the accumulator, tracked by argCount. Example: (* 2 3)
        /// gives 6.0 and then the int 6, while (*) with no arguments gives the int 0 because the
        /// accumulator starts at 0.0.
        /// </summary>
        internal static object DefunMultiply(LispEngine L, Cons args)
        {
            bool intOnly = true;
            int argCount = 0;
            double dacc = 0.0;

            object a = null;
            while (L.TryGetArg(ref args, ref a, true))
            {
                if (a is int)
                {
                    if (argCount == 0)
                        dacc = (int)a;
                    else
                        dacc *= (int)a;
                }
                else if (a is double)
                {
                    intOnly = false;
                    if (argCount == 0)
                        dacc = (double)a;
                    else
                        dacc *= (double)a;
                }
                else
                    Errors.BadArgumentType(L, "NUMBER", a);
                ++argCount;
            }

            if (intOnly)
                return (int)dacc;
            else
                return dacc;
        }


        /// <summary>
        /// The first argument seeds the quotient and each later one divides it. A zero divisor of
        /// either type is reported through Errors.DivisionByZero. When all arguments are ints the
        /// double result is truncated toward zero by the cast: (/ 7 2) is 3.5, which becomes 3, and
        /// (/ -7 2) becomes -3. (/ 5) returns 5 unchanged.
        /// </summary>
        internal static object DefunDivide(LispEngine L, Cons args)
        {
            bool intOnly = true;
            int argCount = 0;
            double dacc = 0.0;

            object a = null;
            while (L.TryGetArg(ref args, ref a, true))
            {
                if (a is int)
                {
                    if (argCount == 0)
                        dacc = (int)a;
                    else
                    {
                        double d = (int)a;
                        if (d == 0.0)
                            Errors.DivisionByZero(L);
                        dacc /= d;
                    }
                }
                else if (a is double)
                {
                    intOnly = false;
                    if (argCount == 0)
                        dacc = (double)a;
                    else
                    {
                        if ((double)a == 0.0)
                            Errors.DivisionByZero(L);
                        dacc /= (double)a;
                    }
                }
                else
                    Errors.BadArgumentType(L, "NUMBER", a);
                ++argCount;
            }

            if (intOnly)
                return (int)dacc;
            else
                return dacc;
        }

        /// <summary>
        /// Gives a three-way order: NIL sorts before any value, an int and a double are compared as
        /// doubles, two ints are compared as ints, and strings use string.CompareTo, which is
        /// culture-sensitive. Any other mix is reported through BadArgumentTypeForCompare and
        /// yields 0. Example: 2 against 2.5 gives -1.
        /// </summary>
        static int CompareHelper(LispEngine L, object a, object b)
        {
            // Both NIL gives 0, and NIL against a value gives -1; the nested checks in the b ==
            // null branch only ever reach the return 1.
            if (a == null)
                if (b == null)
                    return 0;
                else
                    return -1;
            else if (b == null)
                if (a == null)
                    return 0;
                else
                    return 1;

            // From here: All arguments are non-null
            else if (a is double)
                if (b is double)
                    return ((double)a).CompareTo((double)b);
                else if (b is int)
                    return ((double)a).CompareTo((double)(int)b);
                else
                { Errors.BadArgumentTypeForCompare(L, a, b); return 0; }
            else if (b is double)
                if (a is double)
                    return ((double)a).CompareTo((double)b);
                else if (a is int)
                    return ((double)(int)a).CompareTo((double)b);
                else
                { Errors.BadArgumentTypeForCompare(L, a, b); return 0; }
            else if (a is int)
                if (b is int)
                    return ((int)a).CompareTo((int)b);
                else
                { Errors.BadArgumentTypeForCompare(L, a, b); return 0; }
            else if (a is string && b is string)
                return ((string)a).CompareTo((string)b);
            else
                { Errors.BadArgumentTypeForCompare(L, a, b); return 0; }
        }

        /// <summary>
        /// True when the gap is at most tol; example: 1.0 and 1.05 with tol 0.1 are equal, but with
        /// tol 0 they are not.
        /// </summary>
        static bool TolEq(double a, double b, double tol)
        {
            return Math.Abs(a - b) <= tol;
        }
 
        /// <summary>
        /// Equality shared by =, /=, EQUAL, EQ, ASSOC, MEMBER and SUBST. Numbers of either type are
        /// compared within tol, and so are two ints, which makes (equal 3 4 1) true. Strings are
        /// compared ordinally. Symbols are compared with ==. Lists are compared element by element,
        /// passing tol down. Any two TypeT values are equal. Every other pairing, such as a string
        /// against a number, is false.
        /// </summary>
        static bool EqualityHelper(LispEngine L, object a, object b, double tol)
        {
            // Catches identical references and the case where both are null; a null against a
            // non-null value falls through the empty branches below to the final false.
            if (a == b)
                return true;
            else if (a == null)
                { if (b == null) return true; }
            else if (b == null)
                { if (a == null) return true; }
            else if (a is double)
            {
                if (b is double)
                    return TolEq((double)a, (double)b, tol);
                else if (b is int)
                    return TolEq((double)a, (double)(int)b, tol);
            }
            else if (b is double)
            {
                if (a is double)
                    return TolEq((double)a, (double)b, tol);
                else if (a is int)
                    return TolEq((double)(int)a, (double)b, tol);
            }
            else if (a is int)
                return (b is int) && TolEq((double)(int)a, (double)(int)b, tol);
            else if (a is string && b is string)
                return ((string)a).Equals((string)b); // Compare is in essence: a.CompareTo(b) == 0
            else if (a is Symbol && b is Symbol)
                return (Symbol)a == (Symbol)b;
            else if (a is Cons && b is Cons)
            {
                // The lists are walked in step. When either Cdr stops being a Cons, the two tails
                // are compared as values, so (1 2) against (1 2 3) ends by comparing NIL with (3),
                // which gives false, and (1 . 2) against (1 . 2) compares 2 with 2.
                Cons ca, cb;
                ca = a as Cons;
                cb = b as Cons;
                while (ca != null && cb != null)
                {
                    if (!EqualityHelper(L, ca.Car, cb.Car, tol))
                        return false;
                    // A dotted tail (a Cdr that is not a list) is compared as a value.
                    if (!(ca.Cdr is Cons) || !(cb.Cdr is Cons))
                        return EqualityHelper(L, ca.Cdr, cb.Cdr, tol);
                    ca = ca.Cdr as Cons;
                    cb = cb.Cdr as Cons;
                }
                if ((ca == null && cb != null) || (ca != null && cb == null))
                    return false;
                else
                    return true;
            }
            else if (a is TypeT && b is TypeT)
                return true;
            return false;
        }

        /// <summary>
        /// An optional third argument is a numeric tolerance, read through GetSingleNumberArg, so
        /// nothing may follow it. Example: (equal 1.0 1.001 0.01) gives T, and without the
        /// tolerance it gives NIL.
        /// </summary>
        static object DefunEqual(LispEngine L, Cons args)
        {
            object a = null, b = null;
            double tol = 0.0;
            L.GetArg(ref args, ref a, true);
            L.GetArg(ref args, ref b, true);
            if (args != null)
                tol = GetSingleNumberArg(L, ref args);
            L.CheckArgSentinel(args);
            if (EqualityHelper(L, a, b, tol))
                return L.T;
            else
                return null;
        }

        /// <summary>
        /// Checks only adjacent pairs, with zero tolerance, so (= 1 1.0 1) gives T. One argument
        /// gives T. Since it uses EqualityHelper, lists and strings can also be compared with =.
        /// </summary>
        static object DefunEquals(LispEngine L, Cons args)
        {
            object a = null;
            object b = null;
            L.GetArg(ref args, ref a, true);
            while (L.TryGetArg(ref args, ref b, true))
            {
                if (!EqualityHelper(L, a, b, 0.0))
                    return null;
                a = b;
            }
            return L.T;
        }

        /// <summary>
        /// Only adjacent pairs are checked, so (/= 1 2 1) gives T even though the first and last
        /// values are equal. The first equal pair returns NIL at once.
        /// </summary>
        static object DefunNotEquals(LispEngine L, Cons args)
        {
            object a = null;
            object b = null;
            L.GetArg(ref args, ref a, true);
            while (L.TryGetArg(ref args, ref b, true))
            {
                if (EqualityHelper(L, a, b, 0.0))
                    return null;
                a = b;
            }
            return L.T;
        }

        /// <summary>
        /// T when each argument is strictly less than the next, using CompareHelper; (&lt; 1 2 2)
        /// gives NIL, and a single argument gives T.
        /// </summary>
        static object DefunLess(LispEngine L, Cons args)
        {
            object a = null;
            object b = null;
            L.GetArg(ref args, ref a, true);
            while (L.TryGetArg(ref args, ref b, true))
            {
                if (CompareHelper(L, a, b) >= 0)
                    return null;
                a = b;
            }
            return L.T;
        }

        /// <summary>
        /// T when no argument is greater than the next; (&lt;= 1 2 2) gives T.
        /// </summary>
        static object DefunLessEquals(LispEngine L, Cons args)
        {
            object a = null;
            object b = null;
            L.GetArg(ref args, ref a, true);
            while (L.TryGetArg(ref args, ref b, true))
            {
                if (CompareHelper(L, a, b) > 0)
                    return null;
                a = b;
            }
            return L.T;
        }

        /// <summary>
        /// T when each argument is strictly greater than the next; (&gt; 3 2 2) gives NIL.
        /// </summary>
        static object DefunLarger(LispEngine L, Cons args)
        {
            object a = null;
            object b = null;
            L.GetArg(ref args, ref a, true);
            while (L.TryGetArg(ref args, ref b, true))
            {
                if (CompareHelper(L, a, b) <= 0)
                    return null;
                a = b;
            }
            return L.T;
        }

        /// <summary>
        /// T when no argument is less than the next; (&gt;= 3 2 2) gives T.
        /// </summary>
        static object DefunLargerEquals(LispEngine L, Cons args)
        {
            object a = null;
            object b = null;
            L.GetArg(ref args, ref a, true);
            while (L.TryGetArg(ref args, ref b, true))
            {
                if (CompareHelper(L, a, b) < 0)
                    return null;
                a = b;
            }
            return L.T;
        }

        /// <summary>
        /// Bitwise complement of an int, which is -x - 1: 5 gives -6, and -1 gives 0.
        /// </summary>
        static object DefunOneComplement(LispEngine L, Cons args)
        {
            int i = 0;
            L.GetIntArg(ref args, ref i);
            L.CheckArgSentinel(args);
            i = ~i;
            return i;
        }

        /// <summary>
        /// Shows the string in a modal message box, so the call blocks until the box is closed,
        /// then returns the same string. A non-string argument is reported as a bad argument type.
        /// </summary>
        internal static object DefunAlert(LispEngine L, Cons args)
        {
            object text=null;
            L.GetArg(ref args, ref text, true);
            L.CheckArgSentinel(args);
            string str = text as string;
            if (str == null)
                Errors.BadArgumentType(L, "STRING", text);
            MessageBox.Show(str);
            return str;
        }

        /// <summary>
        /// Returns the canonical T rather than the last value. The arguments are evaluated in turn
        /// and the first NIL ends it, so those after it are not evaluated.
        /// </summary>
        internal static object DefunAnd(LispEngine L, Cons args)
        {
            // With no arguments the loop never runs and T is returned.
            object arg = null;
            while (L.TryGetArg(ref args, ref arg, true))
                if (arg == null)
                    return null;
            return L.T;
        }

        /// <summary>
        /// Builds a fresh list through GrowList, which extends the list that starts at head and
        /// uses current as the point to append to. Every element of every list argument, the last
        /// one included, is appended in order. NIL arguments are skipped, and any other non-list is
        /// reported. The walk of each source stops at a non-Cons Cdr, so dotted tails are dropped.
        /// </summary>
        internal static object DefunAppend(LispEngine L, Cons args)
        {
            Cons head = null, current = null;
            object arg = null;
            while (L.TryGetArg(ref args, ref arg, true))
            {
                if (arg != null)
                {
                    Cons source = arg as Cons;
                    if (source == null)
                        Errors.BadArgumentType(L, "LIST", arg);
                    for (; source != null; source = source.Cdr as Cons)
                        LispEngine.GrowList(ref current, ref head, source.Car);
                }
            }

            return head;
        }

        /// <summary>
        /// Returns the UTF-16 code of the first character as an int, so "A" gives 65; an empty
        /// string gives 0.
        /// </summary>
        internal static object DefunAscii(LispEngine L, Cons args)
        {
            string arg = null;
            L.GetStringArg(ref args, ref arg );
            L.CheckArgSentinel(args);
            if (arg.Length > 0)
                return (int)arg[0];
            return 0;
        }

        /// <summary>
        /// With one argument it returns Math.Atan(x). With two it returns Math.Atan2 with the first
        /// argument as the y term, so (atan 1 0) gives π/2 and (atan 0 -1) gives π.
        /// </summary>
        internal static object DefunAtan(LispEngine L, Cons args)
        {
            bool two = false;
            double x = 0, y = 0;

            L.GetNumberArg(ref args, ref x);
            if (args != null)
            {
                L.GetNumberArg(ref args, ref y);
                two = true;
            }
            L.CheckArgSentinel(args);

            if (two)
                return Math.Atan2(x, y);
            else
                return Math.Atan(x);
        }

        /// <summary>
        /// The argument is clamped to [-1, 1] first, so a rounding overshoot such as 1.0000000001
        /// gives π/2 instead of NaN. ACOS below does the same.
        /// </summary>
        internal static object DefunASin(LispEngine L, Cons args)
        {
            double x = 0;
            L.GetNumberArg(ref args, ref x);
            L.CheckArgSentinel(args);
            if (x < -1) x = -1;
            if (x > 1) x = 1;
            return Math.Asin(x);
        }
        internal static object DefunACos(LispEngine L, Cons args)
        {
            double x = 0;
            L.GetNumberArg(ref args, ref x);
            L.CheckArgSentinel(args);
            if (x < -1) x = -1;
            if (x > 1) x = 1;
            return Math.Acos(x);
        }

        /// <summary>
        /// Same argument order as two-argument ATAN: the first value is passed as Math.Atan2's y.
        /// </summary>
        internal static object DefunAtan2(LispEngine L, Cons args)
        {
            double x = 0, y = 0;
            L.GetNumberArg(ref args, ref x);
            L.GetNumberArg(ref args, ref y);
            L.CheckArgSentinel(args);
            return Math.Atan2(x, y);
        }

        /// <summary>
        /// Matches a number at the start of the text: optional leading whitespace, an optional
        /// sign, digits with an optional decimal point, and an optional exponent. Anything after
        /// the match is ignored. For "  -12.5abc" the match is "  -12.5". For "1." the part after
        /// the point needs a digit, so the match is just "1".
        /// </summary>
        static Regex regex_atof = new Regex(@"^\s*[-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?", RegexOptions.None);

        /// <summary>
        /// Always returns a double. Text with no leading number gives 0.0. The match is parsed with
        /// the invariant culture, so the decimal separator is always ".".
        /// </summary>
        internal static object DefunAtof(LispEngine L, Cons args)
        {
            string arg = null;
            L.GetStringArg(ref args, ref arg);
            L.CheckArgSentinel(args);

            double val = 0;
            Match m = regex_atof.Match(arg, 0);
            if (m.Success)
                double.TryParse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
            return val;
        }

        /// <summary>
        /// Reuses ATOF on the same arguments and truncates toward zero: "7.9" gives 7 and "-7.9"
        /// gives -7.
        /// </summary>
        internal static object DefunAtoi(LispEngine L, Cons args)
        {
            return (int)(double)DefunAtof(L, args);
        }

        /// <summary>
        /// Anything that is not a Cons counts as an atom, NIL included, so (atom nil) gives T.
        /// </summary>
        internal static object DefunAtom(LispEngine L, Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            if (arg is Cons)
                return null;
            else
                return L.T;
        }

        /// <summary>
        /// Returns the first pair whose Car equals the key with zero tolerance, as the whole pair.
        /// NIL entries are skipped, and a non-list entry is reported through BadAssociationList.
        /// Example: key 2 in ((1 . "a") (2 . "b")) gives (2 . "b"), and 2.0 finds the same pair
        /// because ints and doubles are compared as numbers.
        /// </summary>
        internal static object DefunAssoc(LispEngine L, Cons args)
        {
            object comp = null, alist = null;
            L.GetArg(ref args, ref comp, true);
            L.GetArg(ref args, ref alist, true);
            L.CheckArgSentinel(args);

            if (alist == null)
                return null;

            Cons CAlist = alist as Cons;
            if (CAlist == null)
                Errors.BadArgumentType(L, "LIST", alist);

            for ( ; CAlist != null; CAlist = CAlist.Cdr as Cons)
                if (CAlist.Car != null)
                {
                    Cons al = CAlist.Car as Cons;
                    if (al == null)
                        Errors.BadAssociationList(L, CAlist);
                    if (EqualityHelper(L, al.Car, comp, 0.0))
                        return CAlist.Car;
                }
            return null;
        }

        /// <summary>
        /// (ATOMS-FAMILY x [names]) uses x to choose the output form: 0 returns symbols and any
        /// other value returns name strings. Without a name list it lists every entry in SymbolLUT.
        /// With one, each name is uppercased and looked up with L[s]. A name with a null value
        /// yields NIL in its position, so the result lines up one-to-one with the input names.
        /// </summary>
        internal static object DefunAtomsFamily(LispEngine L, Cons args)
        {
            int x = 0;
            object family = null;
            Cons l = null, l0 = null;
            String s = null;
            L.GetIntArg(ref args, ref x);
            if (L.TryGetArg(ref args, ref family, true))
            {
                L.CheckArgSentinel(args);
                Cons lfamily = family as Cons;
                if (lfamily == null)
                    Errors.BadArgumentType(L, "LIST", family);
                while (L.TryGetStringArg(ref lfamily, ref s))
                {
                    s = LispEngine.ToUpper(s);
                    if (L[s] != null)
                    {
                        if (x == 0)
                            LispEngine.GrowList(ref l0, ref l, L.CreateSymbol(s));
                        else
                            LispEngine.GrowList(ref l0, ref l, s);
                    }
                    else
                        LispEngine.GrowList(ref l0, ref l, null);
                }
                return l;
            }

            foreach (KeyValuePair<string, Symbol> t in L.SymbolLUT)
            {
                if (x == 0)
                    LispEngine.GrowList(ref l0, ref l, t.Value);
                else
                    LispEngine.GrowList(ref l0, ref l, t.Key);
            }
            return l;
        }

        /// <summary>
        /// Applies a two-input truth table bit by bit. Bit 8 of func selects the case 0,0; bit 4
        /// the case 0,1; bit 2 the case 1,0; bit 1 the case 1,1. Example: func 1 is AND, func 6 is
        /// XOR, func 7 is OR. All 32 bits are produced, the sign bit too.
        /// </summary>
        static int InternalBoole(int func, int i1, int i2)
        {
            int res = 0;
            int mask = 1;
            // The loop runs exactly 32 times, so each input bit is tested once; the right shifts
            // bring the next bit into position 0 and mask moves to the matching output bit.
            for (int i = 0; i < 32; i++)
            {
                bool b1 = (i1 & 1) != 0;
                bool b2 = (i2 & 1) != 0;
                if ((!b1) && (!b2) && ((func & 8) != 0))
                    res |= mask;
                else if ((!b1) && (b2 != false) && ((func & 4) != 0))
                    res |= mask;
                else if ((b1) && (!b2) && ((func & 2) != 0))
                    res |= mask;
                else if ((b1) && (b2) && ((func & 1) != 0))
                    res |= mask;
                i1 >>= 1;
                i2 >>= 1;
                mask *= 2;
            }
            return res;
        }

        /// <summary>
        /// (BOOLE func i1 i2 ...) folds left: the result so far is combined with each further
        /// integer. Example: (boole 1 12 10) gives 8, (boole 6 12 10) gives 6 and (boole 7 12 10)
        /// gives 14. With only func and i1 it returns i1 unchanged.
        /// </summary>
        internal static object DefunBoole(LispEngine L, Cons args)
        {
            int func = 0, res = 0, i2 = 0;
            L.GetIntArg(ref args, ref func);
            L.GetIntArg(ref args, ref res);
            while (L.TryGetIntArg(ref args, ref i2))
                res = InternalBoole(func, res, i2);
            return res;
        }

        /// <summary>
        /// NIL for anything that is not a symbol, and for a symbol whose value is null. Since null
        /// is also NIL, a symbol set to NIL counts as unbound.
        /// </summary>
        internal static object DefunBoundp(LispEngine L, Cons args)
        {
            object symO = null;
            L.GetArg(ref args, ref symO, true);
            L.CheckArgSentinel(args);

            Symbol sym = symO as Symbol;
            if (sym == null)
                return null;

            if (L[sym] == null)
                return null;
            return L.T;
        }

        /// <summary>
        /// The second value need not be a list, so (cons 1 2) gives the dotted pair (1 . 2).
        /// </summary>
        internal static object DefunCons(LispEngine L, Cons args)
        {
            object first = null, second = null;
            L.GetArg(ref args, ref first, true);
            L.GetArg(ref args, ref second, true);
            L.CheckArgSentinel(args);
            return new Cons(first, second);
        }

        /// <summary>
        /// NIL gives NIL, following the Lisp rule that the Car of an empty list is empty; other
        /// non-lists are reported.
        /// </summary>
        static object DefunCar(LispEngine L, Cons args)
        {
            object lst = null;
            L.GetArg(ref args, ref lst, true);
            L.CheckArgSentinel(args);

            if (lst == null)
                return null;

            Cons l = lst as Cons;
            if (l == null)
                Errors.BadArgumentType(L, "LIST", lst);

            return l.Car;
        }

        /// <summary>
        /// NIL gives NIL; for a dotted pair the Cdr returned is the plain value and not a list.
        /// </summary>
        static object DefunCdr(LispEngine L, Cons args)
        {
            object lst = null;
            L.GetArg(ref args, ref lst, true);
            L.CheckArgSentinel(args);

            if (lst == null)
                return null;

            Cons l = lst as Cons;
            if (l == null)
                Errors.BadArgumentType(L, "LIST", lst);

            return l.Cdr;
        }

        /// <summary>
        /// Turns a character code into a one-character string: 65 gives "A".
        /// </summary>
        static object DefunChr(LispEngine L, Cons args)
        {
            int c = 0;
            L.GetIntArg(ref args, ref c);
            L.CheckArgSentinel(args);
            return new String((char)c, 1);
        }

        /// <summary>
        /// The stream is removed from the engine's OpenFiles registry first and then closed,
        /// whether it is a writer or a reader. Any other value is reported as a bad argument type,
        /// and the result is NIL.
        /// </summary>
        static object DefunClose(LispEngine L, Cons args)
        {
            object f = null;
            L.GetArg(ref args, ref f, true);
            L.CheckArgSentinel(args);
            if (f != null && L.OpenFiles.ContainsKey(f))
                L.OpenFiles.Remove(f);
            StreamWriter sw = f as StreamWriter;
            if (sw != null)
            {
                sw.Close();
                return null;
            }
            StreamReader sr = f as StreamReader;
            if (sr != null)
            {
                sr.Close();
                return null;
            }

            Errors.BadArgumentType(L, "FILE", f);
            return null;
        }

        /// <summary>
        /// Each clause is fetched unevaluated and must be a list. Its first form is evaluated as
        /// the test. On the first non-NIL test the remaining forms of that clause run in order and
        /// the last value is returned. A clause that holds only a test returns the test's value, so
        /// (cond (nil 1) (5)) gives 5. If no clause matches, the result is NIL.
        /// </summary>
        internal static object DefunCond(LispEngine L, Cons args)
        {
            object arg = null;
            while (L.TryGetArg(ref args, ref arg, false))
            {
                Cons cnd = arg as Cons;
                if (cnd == null)
                    Errors.TooFewArguments(L);
                object condition = null;
                L.GetArg(ref cnd, ref condition, true);
                if (condition != null)
                {
                    // TryGetArg leaves condition holding the last value it fetched once the clause
                    // runs out, the same pattern PROGN relies on, so the loop body can be empty.
                    while (L.TryGetArg(ref cnd, ref condition, true))
                        ;
                    return condition;
                }
            }
            return null;
        }

        internal static object DefunCos(LispEngine L, Cons args)
        {
            double arg = 0.0;
            L.GetNumberArg(ref args, ref arg);
            L.CheckArgSentinel(args);
            return Math.Cos(arg);
        }

        /// <summary>
        /// The name is taken unevaluated. The rest, an argument list followed by body forms, is
        /// handed to LAMBDA to build the LispFunction, which is then bound to the symbol. DefName
        /// is recorded so FUNTOSTR can print the function. The symbol is returned.
        /// </summary>
        internal static object DefunDefun(LispEngine L, Cons args)
        {
            Symbol fun = null;
            LispFunction lambda;
            L.GetSymbolArg(ref args, ref fun, false);
            lambda = DefunLambda(L, args) as LispFunction;
            L[fun] = lambda;
            lambda.DefName = fun.ToString();
            return fun;
        }

        /// <summary>
        /// Reads one evaluated argument and returns it as a double, an int being widened. NIL
        /// becomes null, meaning no bound. Any other type is reported.
        /// </summary>
        internal static double? GetNumberOrNil(LispEngine L, ref Cons args)
        {
            object bound = 0.0;
            L.GetArg(ref args, ref bound, true);
            if (bound == null) return null;
            if (bound is double)
                return (double)bound;
            else if (bound is int)
                return (double)(int)bound;
            else
                Errors.BadArgumentType(L, "NUMBER or NIL", bound);
            return null;
        }
        // nil=negative inf, nil=positive inf
        internal static object DefunDistof(LispEngine L, Cons args)
        {
            // The value may be a string, parsed with the invariant culture, a double or an int.
            // Any other type, or text that does not parse, gives NIL instead of an error. Both
            // bounds are inclusive: (distof "2.5" 0 2.5) gives 2.5, while (distof "3" 0 2.5) gives
            // NIL.
            double? lower = null, upper = null;
            double d;
            object valO = null;
            L.GetArg(ref args, ref valO, true);
            if (args!=null)
                lower = GetNumberOrNil(L, ref args);
            if (args!=null)
                upper = GetNumberOrNil(L, ref args);
            L.CheckArgSentinel(args);

            if (valO is string)
            {
                if (!double.TryParse((valO as string), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return null;

             }
            else if (valO is double)
                d = (double)valO;
            else if (valO is int)
                d = (int)valO;
            else
                return null;

            if (lower != null)
                if (d < lower.Value)
                    return null;
            if (upper != null)
                if (d > upper.Value)
                    return null;
            return d;

        }
        /// <summary>
        /// Two lists are EQ only when they are the same Cons object. Every other pair goes through
        /// EqualityHelper with zero tolerance, so (eq 1 1.0) gives T and two equal strings are EQ.
        /// </summary>
        static object DefunEq(LispEngine L, Cons args)
        {
            object a = null,b=null;
            L.GetArg(ref args, ref a, true);
            L.GetArg(ref args, ref b, true);
            if (a is Cons && b is Cons)
            {
                if (a != b)
                    return null;
                else
                    return TypeT.T;
            }
            if (!EqualityHelper(L, a, b, 0.0))
                return null;
            else return L.T;

        }
        /// <summary>
        /// The argument is evaluated once when it is fetched and again by L.Eval, so (eval '(+ 1
        /// 2)) gives 3.
        /// </summary>
        static object DefunEval(LispEngine L, Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            L.CheckArgSentinel(args);
            return L.Eval(arg);
        }

        static object DefunExp(LispEngine L, Cons args)
        {
            double arg = 0.0;
            L.GetNumberArg(ref args, ref arg);
            L.CheckArgSentinel(args);
            return Math.Exp(arg);
        }

        /// <summary>
        /// Widens an int to double; any other type is reported and 0.0 is returned.
        /// </summary>
        static double ObjectToNumber(LispEngine L, object o)
        {
            if (o is double)
                return (double)o;
            else if (o is int)
                return (int)o;
            else
                Errors.BadArgumentType(L, "NUMBER", o);
            return 0.0;

        }

        /// <summary>
        /// When both values are ints the result is Math.Pow cast back to int, so (expt 2 10) gives
        /// 1024 and (expt 2 -1) gives 0.5 truncated to 0. If either value is a double, the result
        /// is a double, so (expt 2.0 0.5) gives about 1.414.
        /// </summary>
        static object DefunExpt(LispEngine L, Cons args)
        {
            object baseO = null, expO = null;
            L.GetArg(ref args, ref baseO, true);
            L.GetArg(ref args, ref expO, true);
            L.CheckArgSentinel(args);
            if (baseO is int && expO is int)
            {
                int bi = (int)baseO, ei = (int)expO;
                return (int)Math.Pow(bi, ei);
            }
            else
            {
                double bi = ObjectToNumber(L, baseO), ei = ObjectToNumber(L, expO);
                return Math.Pow(bi, ei);
            }
        }

        static object DefunFix(LispEngine L, Cons args)
        {
            double arg = 0.0;
            L.GetNumberArg(ref args, ref arg);
            L.CheckArgSentinel(args);
            // The cast truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
            return (int)arg;
        }

        static object DefunCeil(LispEngine L, Cons args)
        {
            double arg = 0.0;
            L.GetNumberArg(ref args, ref arg);
            L.CheckArgSentinel(args);
            // 2.1 gives 3 and -2.1 gives -2, returned as an int.
            return (int)Math.Ceiling(arg);
        }
        static object DefunFloor(LispEngine L, Cons args)
        {
            double arg = 0.0;
            L.GetNumberArg(ref args, ref arg);
            L.CheckArgSentinel(args);
            // 2.9 gives 2 and -2.1 gives -3, returned as an int.
            return (int)Math.Floor(arg);
        }

        static object DefunFloat(LispEngine L, Cons args)
        {
            double arg = 0.0;
            L.GetNumberArg(ref args, ref arg);
            L.CheckArgSentinel(args);
            // An int argument comes back as a double, so 3 gives 3.0.
            return arg;
        }

        /// <summary>
        /// (FOREACH sym seq body...) takes the symbol unevaluated and saves its current value, then
        /// restores it when the loop ends. A string is iterated one character at a time, each as a
        /// one-character string. A list is iterated element by element. The body forms run for each
        /// item, and the value of the last form in the last pass is returned. An empty string gives
        /// NIL.
        /// </summary>
        static object DefunForeach(LispEngine L, Cons args)
        {
            Symbol sym = null;
            L.GetSymbolArg(ref args, ref sym, false);
            object save = L[sym];

            object res = null;
            object val = null;
            L.GetArg(ref args, ref val, true);

            if (val is string)
            {
                Cons body = args;
                string lst = val as string;
                for (int i = 0; i < lst.Length; i++)
                {
                    char c = lst[i];
                    L[sym] = new string(c, 1);
                    while (L.TryGetArg(ref body, ref res, true)) ;
                    // TryGetArg advances body as it goes, so body is reset to the start of the
                    // forms before the next item.
                    body = args;
                }
            }
            else
            {
                // A NIL sequence restores the symbol and returns NIL without running the body.
                if (val == null)
                {
                    L[sym] = save;
                    return null;
                }

                Cons lst = val as Cons;
                if (lst == null)
                    Errors.BadArgumentType(L, "LIST", val);

                Cons body = args;
                while (lst != null)
                {
                    L[sym] = lst.Car;
                    while (L.TryGetArg(ref body, ref res, true)) ;
                    body = args;
                    lst = lst.Cdr as Cons;
                }
            }
            L[sym] = save;
            return res;
        }


        /// <summary>
        /// Recursive Euclid: gcd(12, 18) calls gcd(18, 12), then gcd(12, 6), then gcd(6, 0), which
        /// gives 6.
        /// </summary>
        static int euclid(int a, int b)
        {
            if (b == 0)
                return a;
            else
                return euclid(b, a % b);
        }

        static object DefunGC(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            // Forces a full garbage collection and returns NIL.
            GC.Collect();
            return null;
        }


        /// <summary>
        /// A zero argument is reported through DivisionByZero. Otherwise a is replaced by b and b
        /// by the remainder until b is 0. For 12 and 18 the pairs run (18, 12), (12, 6), (6, 0),
        /// which gives 6. The remainder keeps the sign of its dividend, so (gcd 4 -6) ends at -2.
        /// </summary>
        static object DefunGCD(LispEngine L, Cons args)
        {
            int a = 0, b = 0;
            L.GetIntArg(ref args, ref a);
            L.GetIntArg(ref args, ref b);
            L.CheckArgSentinel(args);
            if (a == 0 || b == 0)
                Errors.DivisionByZero(L);

            // Euclids
            while (b != 0)
            {
                int r = a % b;
                a = b;
                b = r;
            }
            return a;
        }

        /// <summary>
        /// A blank extension gives an all-files filter. Otherwise the filter shows the extension
        /// uppercased and matches it lowercased: "txt" gives "TXT (*.txt)|*.txt".
        /// </summary>
        static string MakeFilter(string ext)
        {
            if (ext.Trim() == "")
            {
                return "Any file (*.*)|*.*";
            }
            else
            {
                return string.Format("{0} (*.{1})|*.{1}", LispEngine.ToUpper(ext),
                    LispEngine.ToLower(ext));
            }
        }

        /// <summary>
        /// (GETFILED title dir ext flags) opens a modal file dialog and returns the chosen path, or
        /// NIL when the dialog is cancelled. Bit 1 of flags chooses a save dialog; otherwise an
        /// open dialog is shown. Forward slashes in dir are turned into backslashes first. An empty
        /// title keeps the dialog's own title.
        /// </summary>
        static object DefunGetfiled(LispEngine L, Cons args)
        {
            // (getfiled <Title> <Dir> <Ext> <flags>)
            string title = null;
            string dir = null;
            string ext = null;
            int flags = 0;
            L.GetStringArg(ref args, ref title);
            L.GetStringArg(ref args, ref dir);
            L.GetStringArg(ref args, ref ext);
            L.GetIntArg(ref args, ref flags);

            dir = dir.Replace('/', '\\');


            if ((flags & 1) != 0)
            {
                // Save
                SaveFileDialog f = new SaveFileDialog();
                f.RestoreDirectory = true;

                f.DefaultExt = ext;
                // The save dialog splits dir into a file name and a folder: "C:\work\out.txt"
                // gives the name "out.txt" and the starting folder "C:\work".
                f.FileName = Path.GetFileName(dir);
                f.InitialDirectory = Path.GetDirectoryName(dir);
                f.Filter = MakeFilter(ext);
                f.RestoreDirectory = true;

                if (title != "")
                    f.Title = title;

                if (f.ShowDialog() == DialogResult.OK)
                    return f.FileName;
                else
                    return null;

            }
            else
            {
                OpenFileDialog f = new OpenFileDialog();
                f.RestoreDirectory = true;
                f.DefaultExt = ext;

                // In the open dialog the whole of dir is the starting folder, and it is set only
                // when dir is not blank.
                if ((dir.Trim() != "") && (dir != null) && (dir != ""))
                    f.InitialDirectory = dir;
                f.Title = title;
                f.Filter = MakeFilter(ext);
                f.RestoreDirectory = true;

                if (title != "")
                    f.Title = title;

                if (f.ShowDialog() == DialogResult.OK)
                    return f.FileName;
                else
                    return null;
            }
        }

        /// <summary>
        /// (GETDIR [dir [flags]]) shows a folder picker that starts at dir. Bit 1 of flags shows
        /// the new-folder button. The chosen path comes back with forward slashes and a trailing
        /// "/", so C:\work becomes "C:/work/". Cancelling gives NIL.
        /// </summary>
        static object DefunGetdir(LispEngine L, Cons args)
        {
            string dir = null;
            int flags = 0;
            L.GetStringArg(ref args, ref dir);
            if (dir != null)
                dir = dir.Replace("/", @"\");

            if (args != null)
                L.GetIntArg(ref args, ref flags);
            L.CheckArgSentinel(args);

            FolderBrowserDialog f = new FolderBrowserDialog();
            f.SelectedPath = dir;
            f.ShowNewFolderButton = (flags & 1) != 0;

            if (f.ShowDialog() != DialogResult.OK)
                return null;

            dir = f.SelectedPath + "/";
            dir = dir.Replace('\\', '/');
            return dir;
        }

        /// <summary>
        /// The then form is fetched unevaluated and evaluated only when the test is non-NIL. The
        /// else form is evaluated by TryGetArg only on the false path. Without an else form the
        /// result is NIL.
        /// </summary>
        static object DefunIf(LispEngine L, Cons args)
        {
            object condition = null;
            L.GetArg(ref args, ref condition, true);

            object onTrue = null;
            L.GetArg(ref args, ref onTrue, false);
            if (condition != null)
                return L.Eval(onTrue);

            object onFalse = null;
            L.TryGetArg(ref args, ref onFalse, true);
            L.CheckArgSentinel(args);
            return onFalse;

        }

        /// <summary>
        /// Rounds and then prints in the invariant culture. Math.Round rounds halves to even, so
        /// 2.5 gives "2" and 3.5 gives "4".
        /// </summary>
        internal static object DefunITOA(LispEngine L, Cons args)
        {
            double d = 0;
            L.GetNumberArg(ref args, ref d);
            L.CheckArgSentinel(args);
            return ((long)Math.Round(d)).ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// The argument list is taken unevaluated. Symbols before the engine's LocalVarsSymbol
        /// count toward RequiredArguments, and those after it are locals. Both kinds go into
        /// ArgNames, but the marker itself does not. Example: (a b &lt;marker&gt; c) gives ArgNames
        /// a, b, c with RequiredArguments 2. The remaining forms are stored unevaluated as Code. A
        /// NIL argument list leaves ArgNames null.
        /// </summary>
        internal static object DefunLambda(LispEngine L, Cons args)
        {
            LispFunction f = new LispFunction();
            object argDecl = null;
            L.GetArg(ref args, ref argDecl, false);
            if (argDecl != null)
            {
                Cons argl = argDecl as Cons;
                if (argl == null)
                    Errors.BadArgumentType(L, "LIST of symbols", argDecl);
                Symbol s = null;
                List<Symbol> argnames = new List<Symbol>();
                bool countArgs = true;
                while (L.TryGetSymbolArg(ref argl, ref s, false))
                {
                    if (s == L.LocalVarsSymbol)
                        countArgs = false;
                    else
                    {
                        if (countArgs)
                            f.RequiredArguments++;
                        argnames.Add(s);
                    }
                }
                f.ArgNames = argnames.ToArray();
            }
            else
            {
                f.ArgNames = null;
            }
            f.Code = args;
            return f;
        }

        /// <summary>
        /// Follows the Cdr chain to the last cell and returns its Car: (last '(1 2 3)) gives 3. If
        /// the chain ends in a dotted tail, the walk runs off the list and NIL is returned. A NIL
        /// argument gives NIL.
        /// </summary>
        internal static object DefunLast(LispEngine L, Cons args)
        {
            object a = null;
            L.GetArg(ref args, ref a, true);
            if (a == null)
                return null;

            Cons al = a as Cons;
            if (al == null)
                Errors.BadArgumentType(L, "LIST", a);
            L.CheckArgSentinel(args);
            while (al != null && al.Cdr != null)
                al = al.Cdr as Cons;

            if (al == null)
                return null;
            else
                return al.Car;
        }

        /// <summary>
        /// Counts cells until the Cdr is no longer a Cons, so the dotted pair (1 . 2) has length 1.
        /// NIL has length 0.
        /// </summary>
        internal static object DefunLength(LispEngine L, Cons args)
        {
            object a = null;
            L.GetArg(ref args, ref a, true);
            if (a == null)
                return 0;
            L.CheckArgSentinel(args);

            Cons al = a as Cons;
            if (al == null)
                Errors.BadArgumentType(L, "LIST", a);

            int l = 0;
            while (al != null)
            {
                al = al.Cdr as Cons;
                l++;
            }
            return l;
        }

        /// <summary>
        /// Appends each evaluated argument in order; with no arguments head stays null, so (list)
        /// gives NIL.
        /// </summary>
        static object DefunList(LispEngine L, Cons args)
        {
            Cons head = null, current = null;
            object item = null;

            while (L.TryGetArg(ref args, ref item, true))
                LispEngine.GrowList(ref current, ref head, item);
            return head;
        }

        /// <summary>
        /// NIL counts as a list as well as any Cons.
        /// </summary>
        static object DefunListp(LispEngine L, Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            L.CheckArgSentinel(args);

            if (arg is Cons || arg == null)
                return L.T;
            else
                return null;
        }

        /// <summary>
        /// (LOAD file [fallback]) runs a source file through DoString or loads a DLL through
        /// LoadLibrary. A name with no extension gets ".dll". The optional second form is evaluated
        /// only when loading fails, and its value then becomes the result.
        /// </summary>
        internal static object DefunLoad(LispEngine L, Cons args)
        {
            string fileName = null;
            object theRestO = null;
            // Holding Ctrl and Shift while LOAD runs turns on captureExceptions. It is passed to
            // LoadLibrary and also makes any failure show its message and stack trace in a message
            // box.
            bool captureExceptions = ((Control.ModifierKeys & Keys.Control) != Keys.None) && ((Control.ModifierKeys & Keys.Shift) != Keys.None);
            // Snapshot of the execution stack so that it can be restored before the fallback runs
            // after a failure part-way through; copied twice, as each copy reverses the order.
            Stack<Cons> stack = new Stack<Cons>(new Stack<Cons>(L.ExecStack));
            L.GetStringArg(ref args, ref fileName);
            // The fallback form is fetched unevaluated; onErrOnly records whether one was given.
            bool onErrOnly = L.TryGetArg(ref args, ref theRestO, false);
            L.CheckArgSentinel(args);

            fileName = Path.GetFullPath(fileName);
            string path = Path.GetDirectoryName(fileName);
            string ext = LispEngine.ToUpper(Path.GetExtension(fileName));
            if (ext == "")
            { fileName += ".dll"; ext = ".DLL"; }
            // A DLL given with no directory part is looked for next to the running assembly.
            if ((path == "") && (ext == ".DLL"))
                fileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + fileName;

            try
            {

                if (!File.Exists(fileName))
                    Errors.IOError(L);

                if (ext == ".DLL")
                {
                    L.LoadLibrary(fileName, captureExceptions);
                    return null;
                }
                else
                {
                    // Non-DLL files are read as UTF-8 text, and the file name is passed to
                    // DoString together with the text.
                    string content = File.ReadAllText(fileName, Encoding.UTF8);
                    return L.DoString(content, fileName);
                }
            }
            catch (Exception ex)
            {
                if (captureExceptions)
                    MessageBox.Show("Something went terribly wrong, exception during load "+ex.Message+"\r\n\r\n"+ex.StackTrace);
                // With a fallback form, the execution stack is reset to the snapshot taken before
                // the load and the fallback is evaluated. Without one, the exception is rethrown
                // with its original stack trace.
                if (onErrOnly)
                {
                    L.ExecStack = stack;
                    return L.Eval(theRestO);
                }
                else
                    throw;
               
            }
        }

        /// <summary>
        /// Runs a string of Lisp code through DoString and returns its result. As with LOAD, an
        /// optional second form is evaluated only when the code fails, after the execution stack
        /// has been put back to the snapshot taken here.
        /// </summary>
        internal static object DefunDoString(LispEngine L, Cons args)
        {
            string code = null;
            L.GetStringArg(ref args, ref code);
            object theRestO = null;
            Stack<Cons> stack = new Stack<Cons>(new Stack<Cons>(L.ExecStack));
            bool onErrOnly = L.TryGetArg(ref args, ref theRestO, false);
            L.CheckArgSentinel(args);
            try
            {
                return L.DoString(code, "Code from (dostring ...)");
            }
            catch (Exception)
            {
                if (onErrOnly)
                {
                    L.ExecStack = stack;
                    return L.Eval(theRestO);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Reads exactly one number and then the argument sentinel check; the one-argument math
        /// handlers use it, and so does EQUAL for its trailing tolerance.
        /// </summary>
        static double GetSingleNumberArg(LispEngine L, ref Cons args)
        {
            double d = 0.0;
            L.GetNumberArg(ref args, ref d);
            L.CheckArgSentinel(args);
            return d;
        }

        /// <summary>
        /// Natural logarithm; zero or a negative value is reported, and (log 1) gives 0.0.
        /// </summary>
        static object DefunLog(LispEngine L, Cons args)
        {
            double d = GetSingleNumberArg(L, ref args);
            if (d <= 0)
                Errors.Error(L,"LOG Undefined for " + LispEngine.PrincString(d));
            return Math.Log(d);
        }

        /// <summary>
        /// Folds &amp; over one or more ints: (logand 12 10) gives 8.
        /// </summary>
        static object DefunLogand(LispEngine L, Cons args)
        {
            int acc = 0, i = 0;
            L.GetIntArg(ref args, ref acc);
            while (L.TryGetIntArg(ref args, ref i))
                acc &= i;
            return acc;
        }

        /// <summary>
        /// Folds | over the ints; no arguments gives 0, and (logior 12 10) gives 14.
        /// </summary>
        static object DefunLogior(LispEngine L, Cons args)
        {
            int acc = 0, i = 0;
            if (args == null)
                return 0;
            L.GetIntArg(ref args, ref acc);
            while (L.TryGetIntArg(ref args, ref i))
                acc |= i;
            return acc;
        }

        /// <summary>
        /// Each further int shifts the value: a positive count shifts left and a negative one
        /// shifts right, keeping the sign. (lsh 1 3) gives 8 and (lsh -8 -1) gives -4. C# uses only
        /// the low five bits of an int shift count, so (lsh 1 33) gives 2.
        /// </summary>
        static object DefunLsh(LispEngine L, Cons args)
        {
            int acc = 0, shift = 0;
            if (args == null)
                return 0;
            L.GetIntArg(ref args, ref acc);
            while (L.TryGetIntArg(ref args, ref shift))
                if (shift > 0)
                    acc <<= shift;
                else
                    acc >>= -shift;
            return acc;
        }

        internal static object DefunMapcar(LispEngine L, Cons args)
        {
            // (mapcar Lambda_Function List1 List2 List3 ...)
            object fun = null, lst = null;
            // The function argument is evaluated; it is put at the head of each call form built
            // below.
            L.GetArg(ref args, ref fun, true);
            Cons head = null, current = null;
            Cons evalHead = null, evalCurrent = null;
            List<Cons> lists = new List<Cons>();
            while (L.TryGetArg(ref args, ref lst, true))
            {
                // Any NIL list makes the whole result NIL before any call is made.
                if (lst == null)
                    return null;
                Cons listArg = lst as Cons;
                if (listArg == null)
                    Errors.BadArgumentType(L, "LIST", lst);
                lists.Add(listArg);
            }
            // Each round builds a form (fun 'x1 'x2 ...) from the current Car of every list,
            // evaluates it and appends the result. It stops as soon as any list runs out, so the
            // shortest list sets the length: (mapcar '+ '(1 2 3) '(10 20)) gives (11 22).
            while (true)
            {
                evalCurrent = null;
                evalHead = null;
                LispEngine.GrowList(ref evalCurrent, ref evalHead, fun);
                for (int i = 0; i < lists.Count; i++)
                {
                    // The check comes before any list is advanced, so a round that cannot be
                    // completed is dropped before it is evaluated.
                    if (lists[i] == null)
                        return head;

                    // Each element is quoted when the call form is built, so the engine's
                    // evaluation of the whole form passes it on unchanged.
                    LispEngine.GrowList(ref evalCurrent, ref evalHead, new Cons(L["QUOTE"], new Cons(lists[i].Car)));
                    lists[i] = lists[i].Cdr as Cons;
                }

                object res = L.Eval(evalHead);
                LispEngine.GrowList(ref current, ref head, res);
            }
        }

        /// <summary>
        /// No arguments gives 0. The result stays an int unless some argument was a double: (max 1
        /// 3) gives 3 and (max 1 2.5) gives 2.5. The start value of negative infinity makes the
        /// first argument always win the first comparison.
        /// </summary>
        static object DefunMax(LispEngine L, Cons args)
        {
            bool treatAsInt = true;
            double max = double.NegativeInfinity;
            if (args == null)
                return 0;
            object args1 = null;
            while (L.TryGetArg(ref args, ref args1, true))
            {
                if (args1 is double)
                    treatAsInt = false;
                double d = ObjectToNumber(L, args1);
                if (d > max)
                    max = d;
            }

            if (treatAsInt && (max <= Int32.MaxValue))
                return (int)max;
            else
                return max;
        }

        /// <summary>
        /// Returns the tail of the list that starts at the first element equal to obj, using zero
        /// tolerance, or NIL if there is none. (member 2 '(1 2 3)) gives (2 3).
        /// </summary>
        static object DefunMember(LispEngine L, Cons args)
        {
            object obj = null;
            L.GetArg(ref args, ref obj, true);
            object lst = null;
            L.GetArg(ref args, ref lst, true);

            if (lst == null)
                return null;

            Cons l = lst as Cons;
            if (l == null)
                Errors.BadArgumentType(L, "LIST", lst);

            for (; l != null; l = l.Cdr as Cons)
                if (EqualityHelper(L, obj, l.Car, 0.0))
                    break;
            return l;
        }

        /// <summary>
        /// Mirrors MAX: no arguments gives 0, and the result is an int unless a double was seen.
        /// (min 3 1.5) gives 1.5.
        /// </summary>
        static object DefunMin(LispEngine L, Cons args)
        {
            bool treatAsInt = true;
            double min = double.PositiveInfinity;
            if (args == null)
                return 0;
            object args1 = null;
            while (L.TryGetArg(ref args, ref args1, true))
            {
                if (args1 is double)
                    treatAsInt = false;
                double d = ObjectToNumber(L, args1);
                if (d < min)
                    min = d;
            }

            if (treatAsInt && (min >= Int32.MinValue))
                return (int)min;
            else
                return min;
        }
        /// <summary>
        /// T only for a value below zero; -0.0 is not below zero, so it gives NIL.
        /// </summary>
        static object DefunMinusp(LispEngine L, Cons args)
        {
            double x = 0.0;
            L.GetNumberArg(ref args, ref x);
            L.CheckArgSentinel(args);
            if (x < 0 )
                return L.T;
            return null;
        }
        /// <summary>
        /// T for NIL and NIL for anything else; NULL below works the same way.
        /// </summary>
        static object DefunNot(LispEngine L, Cons args)
        {
            object obj = null;
            L.GetArg(ref args, ref obj, true);
            L.CheckArgSentinel(args);
            if (obj == null)
                return L.T;
            else
                return null;
        }

        /// <summary>
        /// Turns a list into the List&lt;object&gt; built by ListToArray, which NTH can index
        /// directly. No arguments gives NIL, and a non-list is reported.
        /// </summary>
        internal static object DefunArray(LispEngine L, Cons args)
        {
            if (args == null)
                return null;

            // Get list
            object lst = null;
            L.GetArg(ref args, ref lst, true);

            Cons l = lst as Cons;
            if (l == null)
            {
                Errors.BadArgumentType(L, "LIST", lst);
                return null;
            }

            // Turn list into array
            return LispEngine.ListToArray(l);
        }
        /// <summary>
        /// Zero-based index into a list or array. An out-of-range or negative index gives NIL.
        /// </summary>
        internal static object DefunNth(LispEngine L, Cons args)
        {
            if (args == null)
                return null;

            // Get index.
            int index = 0;
            L.GetIntArg(ref args, ref index);

            // Get list
            object lst = null;
            L.GetArg(ref args, ref lst, true);
            if (lst == null)
                return null;
            L.CheckArgSentinel(args);

            Cons l = lst as Cons;
            if (l == null)
            {
                // The arrays made by ARRAY are List<object>, and an index outside 0..Count-1 gives
                // NIL.
                List<object> a = lst as List<object>;
                if (a == null)
                    Errors.BadArgumentType(L, "LIST or ARRAY", lst);
                else
                {
                    if (index < 0 || index >= a.Count)
                        return null;
                    else
                        return a[index];
                }
            }
            if (index < 0)
                return null;
            // The loop steps index cells down the list; running out first gives NIL. (nth 1 '(a b
            // c)) returns the second element.
            for (int i = 0; i < index; i++)
            {
                l = l.Cdr as Cons;
                if (l == null)
                    return null;
            }
            return l.Car;
        }

        static object DefunNull(LispEngine L, Cons args)
        {
            object obj = null;
            L.GetArg(ref args, ref obj, true);
            L.CheckArgSentinel(args);
            if (obj == null)
                return L.T;
            else
                return null;
        }

        /// <summary>
        /// T only for the int and double types; numeric strings are not numbers here.
        /// </summary>
        internal static object DefunNumberp(LispEngine L, Cons args)
        {
            object x = null;
            L.GetArg(ref args, ref x, true);
            L.CheckArgSentinel(args);
            if ((x is int) || (x is double))
                return L.T;
            else return null;
        }

        /// <summary>
        /// (OPEN name mode [encoding]) uses Encoding.Default unless told otherwise. A string third
        /// argument names the encoding, NIL keeps the default, and any other value chooses UTF-8.
        /// The mode is compared after uppercasing, so "r" works too. Every stream it opens is
        /// recorded in OpenFiles so that CLOSE can remove it.
        /// </summary>
        internal static object DefunOpen(LispEngine L, Cons args)
        {
            Encoding e = Encoding.Default; ;
            string name = null, mode = null;
            L.GetStringArg(ref args, ref name);
            L.GetStringArg(ref args, ref mode);
            if (args != null)
            {
                object encO = null;
                L.GetArg(ref args, ref encO, true);
                if (encO == null)
                    e = Encoding.Default;
                else if (encO is string)
                    e = Encoding.GetEncoding((string)encO);
                else
                    e = Encoding.UTF8;
            }
            L.CheckArgSentinel(args);

            mode = LispEngine.ToUpper(mode);
            // Read mode returns NIL for a missing file instead of throwing.
            if (mode == "R")
            {
                if (!File.Exists(name))
                    return null;

                StreamReader sr = new StreamReader(name, e);
                L.OpenFiles[sr] = true;
                return sr;
            }
            else if (mode == "W")
            {
                try
                {
                    StreamWriter sw = new StreamWriter(name, false, e);
                    L.OpenFiles[sw] = true;
                    return sw;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else if (mode == "A")
            {
                // Append mode keeps the existing content and adds to the end.
                StreamWriter sw = new StreamWriter(name, true, e);
                L.OpenFiles[sw] = true;
                return sw;
            }

            Errors.Error(L, "Invalid file open mode: " + mode);
            return null;
        }

        /// <summary>
        /// Returns T, not the value, at the first non-NIL argument, so later arguments are never
        /// evaluated; (or) gives NIL.
        /// </summary>
        static object DefunOr(LispEngine L, Cons args)
        {
            object arg=null;
            while (L.TryGetArg(ref args, ref arg, true))
                if (arg != null)
                    return L.T;
            return null;
        }


        /// <summary>
        /// Prints the Prin1String form of the value to the optional file writer, or to the engine's
        /// standard output when no file is given, and returns the value. With no arguments nothing
        /// is printed and NIL is returned.
        /// </summary>
        internal static object DefunPrin1(LispEngine L, Cons args)
        {
            object arg1 = null;
            object arg2 = null;
            if (L.TryGetArg(ref args, ref arg1, true))
            {
                string s = LispEngine.Prin1String(arg1);
                if (L.TryGetArg(ref args, ref arg2, true))
                {
                    L.CheckArgSentinel(args);
                    StreamWriter f = arg2 as StreamWriter;
                    if (f == null)
                        Errors.BadArgumentType(L, "FILE", arg2);
                    f.Write(s);
                }
                else
                    L.WriteStdOut(s);
            }
            return arg1;
        }

        /// <summary>
        /// Tells InternalPrint which string form to use and what framing to add.
        /// </summary>
        private enum PrintMode { Princ, Prin1, Print, WriteLine }

        /// <summary>
        /// Princ and WriteLine use PrincString, and the other modes use Prin1String. Print puts a
        /// CRLF before the text and a space after it, while WriteLine adds a CRLF after. The output
        /// goes to the optional StreamWriter second argument or to standard output, and the printed
        /// value is returned.
        /// </summary>
        static object InternalPrint(LispEngine L, Cons args, PrintMode mode)
        {
            object arg1 = null;
            object arg2 = null;
            if (L.TryGetArg(ref args, ref arg1, true))
            {
                string s;
                if ( (mode == PrintMode.Princ) || (mode == PrintMode.WriteLine) )
                    s = LispEngine.PrincString(arg1);
                else
                    s = LispEngine.Prin1String(arg1);
                if (mode == PrintMode.Print)
                    s = "\r\n" + s + " ";
                else if (mode == PrintMode.WriteLine)
                    s = s + "\r\n";

                if (L.TryGetArg(ref args, ref arg2, true))
                {
                    L.CheckArgSentinel(args);
                    StreamWriter f = arg2 as StreamWriter;
                    if (f == null)
                        Errors.BadArgumentType(L, "FILE", arg2);
                    f.Write(s);
                }
                else
                    L.WriteStdOut(s);
            }
            return arg1;
        }

        internal static object DefunPrinc(LispEngine L, Cons args)
        {
            return InternalPrint(L, args, PrintMode.Princ);
        }

        internal static object DefunPrint(LispEngine L, Cons args)
        {
            return InternalPrint(L, args, PrintMode.Print);
        }


        /// <summary>
        /// Evaluates every form in turn; TryGetArg leaves arg at the last value, so that is
        /// returned, and (progn) gives NIL.
        /// </summary>
        static object DefunProgn(LispEngine L, Cons args)
        {
            object arg = null;
            while (L.TryGetArg(ref args, ref arg, true)) ;
            return arg;
        }

        /// <summary>
        /// Ends evaluation by throwing QuitException with the optional message, which is empty by
        /// default; the handler never returns normally.
        /// </summary>
        static object DefunQuit(LispEngine L, Cons args)
        {
            string t = "";
            if (args != null)
                L.GetStringArg(ref args, ref t);
            throw new QuitException(t);
        }

        /// <summary>
        /// The form is fetched with evaluation off and returned as written.
        /// </summary>
        static object DefunQuote(LispEngine L, Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, false);
            L.CheckArgSentinel(args);
            return arg;
        }

        /// <summary>
        /// Parses the string with a new Scanner and returns what it reads, so the text is turned
        /// into data without being evaluated.
        /// </summary>
        static object DefunRead(LispEngine L, Cons args)
        {
            string arg = null;
            L.GetStringArg(ref args, ref arg);
            L.CheckArgSentinel(args);
            var s = new Scanner();
            return s.Read(L, arg, null);
        }

        /// <summary>
        /// One generator for every engine, created on first use with the default time-based seed.
        /// </summary>
        static Random r = null;

        /// <summary>
        /// Returns a double in [0, 1) and takes no arguments.
        /// </summary>
        static object DefunRand(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            if (r == null)
                r = new Random();
            return r.NextDouble();
        }

        /// <summary>
        /// Returns the next character code as an int, or NIL at the end of the stream, where Read
        /// gives -1.
        /// </summary>
        internal static object DefunReadChar(LispEngine L, Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            L.CheckArgSentinel(args);
            StreamReader f = arg as StreamReader;
            if (f == null)
                Errors.BadArgumentType(L, "FILE", arg);

            int c = f.Read();
            if (c < 0)
                return null;
            else
                return c;
        }

        /// <summary>
        /// Returns the next line without its line ending, or NIL at the end of the stream, where
        /// ReadLine gives null.
        /// </summary>
        internal static object DefunReadLine(LispEngine L, Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            L.CheckArgSentinel(args);
            StreamReader f = arg as StreamReader;
            if (f == null)
                Errors.BadArgumentType(L, "FILE", arg);
            return f.ReadLine();
        }

        /// <summary>
        /// Folds the % operator over the arguments in doubles, and returns an int when none of them
        /// was a double. (rem 17 5 3) gives 17 % 5 = 2, then 2 % 3 = 2. The sign follows the
        /// dividend, so (rem -7 3) gives -1. No arguments gives 0.
        /// </summary>
        static object DefunRem(LispEngine L, Cons args)
        {
            double acc = 0.0;
            object arg = null;

            bool intOnly = true;
            // No args.
            if (args == null)
                return 0;

            // First arg.
            L.GetArg(ref args, ref arg, true);
            if (arg is int)
                acc = (int)arg;
            else if (arg is double)
            {
                acc = (double)arg;
                intOnly = false;
            }
            while (L.TryGetArg(ref args, ref arg, true))
            {
                double op = 0.0;
                if (arg is int)
                    op = (int)arg;
                else if (arg is double)
                {
                    op = (double)arg;
                    intOnly = false;
                }

                acc %= op;
            }
            if (intOnly)
                return (int)acc;
            else
                return acc;
        }

        /// <summary>
        /// The count is evaluated once. The body forms then run that many times, and the last value
        /// is returned. A count of zero or less, or no body, gives NIL.
        /// </summary>
        internal static object DefunRepeat(LispEngine L, Cons args)
        {

            int count = 0;
            object arg = null;
            L.GetIntArg(ref args, ref count);
            if (args != null)
            {
                Cons orig = args;
                while (count-- > 0)
                {
                    // l2 restarts from the first body form each round, because TryGetArg moves the
                    // reference forward.
                    Cons l2 = orig;
                    while (L.TryGetArg(ref l2, ref arg, true)) ;
                }
            }
            return arg;
        }

        /// <summary>
        /// A string is reversed character by character, so "abc" gives "cba". A list is rebuilt by
        /// putting each element in front of the result, which makes new cells. A dotted tail is
        /// dropped.
        /// </summary>
        static object DefunReverse(LispEngine L, Cons args)
        {
            object arg = null;
            L.GetArg(ref args, ref arg, true);
            L.CheckArgSentinel(args);
            if (arg == null)
                return null;

            if (arg is string)
            {
                Char[] chars = (arg as string).ToCharArray();
                Array.Reverse(chars);
                return new string(chars);
            }
            else
            {
                Cons result = null;
                Cons current = arg as Cons;
                if (current == null)
                    Errors.BadArgumentType(L, "LIST", arg);


                while (current != null)
                {
                    result = new Cons(current.Car, result);
                    current = current.Cdr as Cons;
                }
                return result;
            }
        }

        /// <summary>
        /// Rounds halves away from zero, so 2.5 gives 3.0 and -2.5 gives -3.0. The result stays a
        /// double, because Math.Truncate returns one.
        /// </summary>
        static object DefunRound(LispEngine L, Cons args)
        {
            double d = 0.0;
            L.GetNumberArg(ref args, ref d);
            L.CheckArgSentinel(args);
            if (d >= 0)
                return Math.Truncate(d + 0.5);
            else
                return Math.Truncate(d - 0.5);
        }

        /// <summary>
        /// (RTOS val [prec [type]]) formats with prec decimals, 6 by default, in the invariant
        /// culture. Without a type, trailing zeros are dropped: (rtos 1.5 3) gives "1.5". With a
        /// non-NIL type every decimal place is kept: "1.500".
        /// </summary>
        internal static object DefunRtoS(LispEngine L, Cons args)
        {
            double val = 0.0;
            int prec = 6;
            object type = null;
            L.GetNumberArg(ref args, ref val);
            if (args != null)
                L.GetIntArg(ref args, ref prec);
            if (args != null)
                L.GetArg(ref args, ref type, true);
            L.CheckArgSentinel(args);
            string f;
            if (type != null)
                f = "0." + new string('0', prec);
            else
                f = "0." + new string('#', prec);
            return val.ToString(f, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Both the symbol and the value are evaluated, so it is called as (set 'x 5). At most two
        /// symbol/value pairs are handled. Each value is stored in Symbol.Value, and the last value
        /// is returned.
        /// </summary>
        internal static object DefunSet(LispEngine L, Cons args)
        {
            // (set <arg1> <arg2> [<arg3> <arg4>] )
            Symbol sym = null;
            object val = null;
            L.GetSymbolArg(ref args, ref sym, true);
            L.GetArg(ref args, ref val, true);
            sym.Value = val;
            if (L.TryGetSymbolArg(ref args, ref sym, true))
            {
                L.GetArg(ref args, ref val, true);
                sym.Value = val;
            }
            return val;
        }

        /// <summary>
        /// Symbols are taken unevaluated and values evaluated, pair by pair from left to right, so
        /// later forms see earlier assignments: (setq a 1 b (+ a 1)) makes b 2. The last value is
        /// returned.
        /// </summary>
        internal static object DefunSetq(LispEngine L, Cons args)
        {
            // (setq symbol1 form1 [symbol2 form2 ...])
            Symbol sym = null;
            object val = null;

            L.GetSymbolArg(ref args, ref sym, false);
            L.GetArg(ref args, ref val, true);
            sym.Value = val;
            while (L.TryGetSymbolArg(ref args, ref sym, false))
            {
                L.GetArg(ref args, ref val, true);
                sym.Value = val;
            }
            return val;
        }

        internal static object DefunSin(LispEngine L, Cons args)
        {
            return Math.Sin(GetSingleNumberArg(L, ref args));
        }


        /// <summary>
        /// (SORT list fun) copies the list into a List&lt;object&gt;, sorts it with a comparison
        /// that calls the Lisp function on two elements, and returns a new list. The function must
        /// return a number, whose sign orders the pair: (lambda (a b) (- a b)) sorts in ascending
        /// order. List.Sort is not stable, so elements that compare equal may change order.
        /// </summary>
        internal static object DefunSort(LispEngine L, Cons args)
        {   // 1=list, 2=function
            object lst = null;
            object fun = null;
            L.GetArg(ref args, ref lst, true);
            L.GetArg(ref args, ref fun, true);
            if (lst == null)
                return null;

            Cons l1 = lst as Cons;
            if (l1 == null)
                Errors.BadArgumentType(L, "list", lst);

            LispFunction f = fun as LispFunction;
            if (f == null)
                Errors.BadArgumentType(L, "LispFunction", fun);

            List<object> a = LispEngine.ListToArray(l1);
            // List.Sort wraps an error raised by the comparator; the error itself is passed on.
            try
            {
            a.Sort(delegate(object aa, object b)
            {
                // A result that is not a number is reported, and 0 is returned for that
                // comparison.
                object res = L.CallLispFunction(f, new Cons(aa, new Cons(b)), false);
                double d;
                if (res is double)
                    d = (double)res;
                else if (res is int)
                    d = (int)res;
                else
                {
                    Errors.Error(L, "Lisp sort function expects number to be returned");
                    return 0;
                }
                if (d < 0)
                    return -1;
                else if (d > 0)
                    return 1;
                else
                    return 0;
            }
            );
            }
            catch (InvalidOperationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
            return LispEngine.ArrayToList(a);
        }

        /// <summary>
        /// Negative values down to -0.000001 are treated as rounding noise and give 0.0, so -1e-9
        /// gives 0.0, while -0.5 is reported as an error.
        /// </summary>
        internal static object DefunSqrt(LispEngine L, Cons args)
        {
            double arg = GetSingleNumberArg(L, ref args);
            if (arg < 0)
            {
                if (arg > -0.000001)
                    return 0.0;
                Errors.Error(L,"SQRT => negative number");
            }
            return Math.Sqrt(arg);
        }

        /// <summary>
        /// A non-NIL second argument lowercases and otherwise the string is uppercased: (strcase
        /// "Ab") gives "AB" and (strcase "Ab" T) gives "ab".
        /// </summary>
        internal static object DefunStrcase(LispEngine L, Cons args)
        {
            string str = null;
            object wanted = null;
            L.GetStringArg(ref args, ref str);
            L.TryGetArg(ref args, ref wanted, true);
            L.CheckArgSentinel(args);

            if (wanted != null)
                return LispEngine.ToLower(str);
            return LispEngine.ToUpper(str);
        }

        /// <summary>
        /// Joins every string argument in order; (strcat) gives "".
        /// </summary>
        static object DefunStrcat(LispEngine L, Cons args)
        {
            StringBuilder sb = new StringBuilder();
            string thecat=null;

            while (L.TryGetStringArg(ref args, ref thecat))
                sb.Append(thecat);
            return sb.ToString();
        }

        /// <summary>
        /// Joins like STRCAT and wraps the result in double quotes: "a" and "b" give "\"ab\"".
        /// </summary>
        static object DefunStrs(LispEngine L, Cons args)
        {
            StringBuilder sb = new StringBuilder();
            string thecat = null;

            while (L.TryGetStringArg(ref args, ref thecat))
                sb.Append(thecat);
            return "\""+sb.ToString()+"\"";
        }

        /// <summary>
        /// Replaces every occurrence of old with the new text, using ordinal, case-sensitive
        /// matching.
        /// </summary>
        static object DefunStrreplace(LispEngine L, Cons args)
        {
            string original=null, old=null, nucle=null;
            L.GetStringArg(ref args, ref original);
            L.GetStringArg(ref args, ref old);
            L.GetStringArg(ref args, ref nucle);
            L.CheckArgSentinel(args);

            // An empty search string would make String.Replace throw, so it is handled first: there
            // is nothing to replace, and the original comes back as it is.
            if ((old == "") || (original == ""))
                return original;

            return original.Replace(old, nucle);
        }

        /// <summary>
        /// (STRTRIM s [left [right]]) trims characters found in the left set from the start and
        /// those in the right set from the end. Each set defaults to newline, carriage return, tab
        /// and space. The sets are characters, not sequences: (strtrim "xxaby" "x" "y") gives "ab".
        /// </summary>
        static object DefunStrtrim(LispEngine L, Cons args)
        {
            string orig = null;
            string left = null;
            string right = null;
            L.GetStringArg(ref args, ref orig);
            if (args != null)
                if (args.Car == null)
                    args = args.Cdr as Cons;
                else
                    L.GetStringArg(ref args, ref left);
            else
                left = null;
            if (args != null)
                if (args.Car == null)
                    args = args.Cdr as Cons;
                else
                    L.GetStringArg(ref args, ref right);
            else
                right = null;
            L.CheckArgSentinel(args);

            if (left == null)
                left = "\n\r\t ";
            if (right == null)
                right = "\n\r\t ";

            if (right != "")
                orig = orig.TrimEnd(right.ToCharArray());
            if (left != "")
                orig = orig.TrimStart(left.ToCharArray());

            return orig;
        }

        static object DefunStrlen(LispEngine L, Cons args)
        {
            string a = null;

            L.GetStringArg(ref args, ref a);
            L.CheckArgSentinel(args);
            return (a.Length);
        }

        /// <summary>
        /// Calls the shell to open a file or program with the "open" verb; the returned handle is
        /// ignored.
        /// </summary>
        [DllImport("shell32.dll")]
        extern static IntPtr ShellExecute(IntPtr hwnd,
        string lpOperation, string lpFile, string lpParameters,
        string lpDirectory, ShowCommands nShowCmd);

        /// <summary>
        /// (STARTAPP file [params [show]]) starts the file through the shell and returns NIL
        /// without waiting. A third argument of NIL hides the window and any other value shows it.
        /// </summary>
        static object DefunStartApp(LispEngine L, Cons args)
        {

            string file = null, parameters = null;
            ShowCommands show = ShowCommands.SW_SHOW;

            L.GetStringArg(ref args, ref file);
            if (args != null)
                L.GetStringArg(ref args, ref parameters);
            if (args != null)
            {
                object o = null;
                L.GetArg(ref args, ref o, true);
                show = o==null ? ShowCommands.SW_HIDE : ShowCommands.SW_SHOW;
            }

            L.CheckArgSentinel(args);
            ShellExecute(IntPtr.Zero, "open", file, parameters, null, show);
            return null;
        }

        /// <summary>
        /// (SUBST new old list) replaces top-level elements equal to old, with zero tolerance, and
        /// does not look inside sublists: (subst 9 2 '(1 2 (2))) gives (1 9 (2)). The result is a
        /// new list.
        /// </summary>
        static object DefunSubst(LispEngine L, Cons args)
        {
            object n = null, o = null, theL = null;
            L.GetArg(ref args, ref n, true);
            L.GetArg(ref args, ref o, true);
            L.GetArg(ref args, ref theL, true);
            L.CheckArgSentinel(args);
            Cons al = theL as Cons;
            if (al == null)
                Errors.BadArgumentType(L, "LIST", theL);

            Cons res=null, resL=null;
            while (al != null)
            {
                if (EqualityHelper(L, al.Car, o, 0.0))
                    LispEngine.GrowList(ref resL, ref res, n);
                else
                    LispEngine.GrowList(ref resL, ref res, al.Car);
                al = al.Cdr as Cons;
            }
            return res;
        }

        /// <summary>
        /// Repeats the string cnt times: (strrep "ab" 3) gives "ababab", and a count of zero or
        /// less gives "".
        /// </summary>
        static object DefunStrRep(LispEngine L, Cons args)
        {
            string theStr = null;
            int cnt=0;
            L.GetStringArg(ref args, ref theStr);
            L.GetIntArg(ref args, ref cnt);
            L.CheckArgSentinel(args);

            if (cnt <= 0)
                return "";

            string n = "";
            for (int i=0;i<cnt;i++)
                n += theStr;

            return n;
        }

        /// <summary>
        /// Both positions are 1-based and inclusive. Zero or a negative number counts back from the
        /// end, with 0 meaning the last character. For "hello": (strsub "hello" 2 4) gives "ell",
        /// and (strsub "hello" -1) starts at the next to last character and gives "lo". An end past
        /// the string is clamped, and an end before the start gives "".
        /// </summary>
        static object DefunStrsub(LispEngine L, Cons args)
        {
            string theStr = null;
            int start=0, end=0;
            L.GetStringArg(ref args, ref theStr);
            L.GetIntArg(ref args, ref start);
            bool hasEnd = L.TryGetIntArg(ref args, ref end);
            L.CheckArgSentinel(args);

            int len = theStr.Length;

            // If no end is given to substr, append the rest of the string.
            if (!hasEnd)
                end = len;
            if (start > 0)
                start--;
            else
                start += len - 1;
            if (start < 0)
                start = 0;
            if (start >= len)
                return "";
            if (end > 0)
                end--;
            else
                end += len - 1;
            if (end >= len)
                end = len - 1;
            if (end < start)
                return "";
            return theStr.Substring(start, end - start + 1);
        }
        /// <summary>
        /// Blocks the calling thread for the given number of milliseconds and returns that number.
        /// </summary>
        static object DefunSleep(LispEngine L, Cons args)
        {
            int t = 0;
            L.GetIntArg(ref args, ref t);
            System.Threading.Thread.Sleep(t);
            return t;
        }
        /// <summary>
        /// (SUBSTR s start [len]) uses a 1-based start, and the length is cut to fit the string.
        /// For "hello": start 2 and length 3 give "ell", start 4 and length 10 give "lo", and start
        /// 6 gives "". A start below 1 or a negative length is reported.
        /// </summary>
        static object DefunSubstr(LispEngine L, Cons args)
        {
            string theStr=null;
            int start=0, length=0;
            L.GetStringArg(ref args, ref theStr);
            L.GetIntArg(ref args, ref start);
            bool hasLength = L.TryGetIntArg(ref args, ref length);
            L.CheckArgSentinel(args);

            start--;
            if (start > theStr.Length)
                return "";
            if (start + length >= theStr.Length)
                length = theStr.Length - start;
            if (start < 0)
                Errors.Error(L, "SUBSTR => invalid start: " + (start + 1).ToString());
            if (length < 0)
                Errors.Error(L, "SUBSTR => invalid length: " + length.ToString());

            if (hasLength)
                return theStr.Substring(start, length);
            else
                return theStr.Substring(start);
        }

        /// <summary>
        /// Returns the zero-based position of the first occurrence or NIL: "lo" in "hello" gives 3.
        /// IndexOf with a string is culture-sensitive. An empty search text gives 0 only when the
        /// text searched is empty too, and NIL otherwise.
        /// </summary>
        static object DefunStrFind(LispEngine L, Cons args)
        {
            string arg = null, where = null;
            L.GetStringArg(ref args, ref arg);
            L.GetStringArg(ref args, ref where);

            if (arg == "")
                if (where == "")
                    return 0;
                else 
                    return null;


            int pos = where.IndexOf(arg);
            if (pos < 0)
                return null;
            return pos;
        }

        static object DefunTan(LispEngine L, Cons args)
        {
            return Math.Tan(GetSingleNumberArg(L, ref args));
        }

        /// <summary>
        /// Returns the type name that LispEngine.TypeString gives for the evaluated value.
        /// </summary>
        static object DefunType(LispEngine L, Cons args)
        {
            object x = null;
            L.GetArg(ref args, ref x, true);
            L.CheckArgSentinel(args);
            return LispEngine.TypeString(x);
        }

        /// <summary>
        /// Returns a fixed version string and ignores its arguments.
        /// </summary>
        static object DefunVer(LispEngine L, Cons args)
        {
            return "ILISP 1.0";
        }

        // Replaces 'old with n unless 'old is preceded by a `, which makes it the regex literal \old
        static string WCMatchReplace(string orig, string old, string n)
        {
            // Three passes: escaped occurrences are swapped for a marker, bare ones are replaced,
            // and the marker becomes a backslash plus the character. Example with "*" and ".*":
            // "a`*b*" becomes "a\*b.*".
            return  orig.Replace("`" + old, TheCatInTheHat).Replace(old, n).Replace(TheCatInTheHat, "\\" + old);
        }

        /// <summary>
        /// The pattern may hold several alternatives separated by commas, where "`," is a literal
        /// comma. Each alternative is turned into an anchored regex, with * as any run, ? as one
        /// character and # as a digit, and the first match returns T. Example: "ab12" against
        /// "x*,ab##" matches the second alternative, which becomes ^ab[\d][\d]$.
        /// </summary>
        static object DefunWCMatch(LispEngine L, Cons args)
        {
            string s = null;
            string ptrnOrig = null;
            L.GetStringArg(ref args, ref s);
            L.GetStringArg(ref args, ref ptrnOrig);

            // Escaped commas are hidden before the split and put back afterwards, so they stay
            // inside their alternative.
            ptrnOrig = ptrnOrig.Replace("`,", TheTitanicCat);
            string[] ptrns = ptrnOrig.Split(new char[] { ',' });
            for (int i = 0; i < ptrns.Length; i++)
            {
                ptrns[i] = ptrns[i].Replace(TheTitanicCat, ",");
                // The order is safe because each replacement produces none of the wildcards
                // handled after it, so earlier output is never rewritten.
                ptrns[i] = WCMatchReplace(ptrns[i], "*", ".*");
                ptrns[i] = WCMatchReplace(ptrns[i], "?", ".");
                ptrns[i] = WCMatchReplace(ptrns[i],  "#", "[\\d]");
                Regex m = new Regex("^" + ptrns[i] + "$");
                if (m.IsMatch(s))
                    return L.T;
            }
            return null;
        }

        /// <summary>
        /// The condition form is taken unevaluated and evaluated again before every pass. The body
        /// forms run on each pass, and the last body value is returned, or NIL if the body never
        /// ran.
        /// </summary>
        static object DefunWhile(LispEngine L, Cons args)
        {
            object condition = null, value;
            L.GetArg(ref args, ref condition, false);

            Cons body = args;
            value = null;

            while (L.Eval(condition) != null)
            {
                while (L.TryGetArg(ref args, ref value, true))
                    ;

                // The body list is restored, since TryGetArg moved args forward during the pass.
                args = body;
            }
            return value;
        }

        /// <summary>
        /// Marker strings for the wildcard translation: the first holds escaped wildcards inside
        /// WCMatchReplace, and the second holds escaped commas while the pattern is split.
        /// </summary>
        private const string TheCatInTheHat = "¤¤¤£££";
        private const string TheTitanicCat = "£££###!!!¤¤¤";

        /// <summary>
        /// Writes the code as one character to the optional StreamWriter or to standard output, and
        /// returns the code: (write-char 65) writes "A".
        /// </summary>
        internal static object DefunWriteChar(LispEngine L, Cons args)
        {
            int c = 0;
            object arg2 = null;
            L.GetIntArg(ref args, ref c);
            if (L.TryGetArg(ref args, ref arg2, true))
            {
                L.CheckArgSentinel(args);
                StreamWriter f = arg2 as StreamWriter;
                if (f == null)
                    Errors.BadArgumentType(L, "FILE", arg2);
                f.Write((char)c);
            }
            else
            {
                string s = new string((char)c, 1);
                L.WriteStdOut(s);
            }
            return c;
        }
        /// <summary>
        /// Prints the PrincString form followed by CRLF, to the optional file or to standard
        /// output.
        /// </summary>
        static object DefunWriteLine(LispEngine L, Cons args)
        {
            return InternalPrint(L, args, PrintMode.WriteLine);
        }

        /// <summary>
        /// Anything with absolute value below 1e-20 counts as zero, so 1e-21 gives T.
        /// </summary>
        static object DefunZerop(LispEngine L, Cons args)
        {
            if (Math.Abs(GetSingleNumberArg(L, ref args)) < 1e-20)
                return L.T;
            else
                return null;
        }
        //
        // TIME CMDS
        //
        static object DefunTimeNow(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            // Returns the local current time as a DateTime object, which TIMESPAN can subtract.
            return DateTime.Now;
        }
        /// <summary>
        /// Parses the text with the current culture and returns it as eight digits, year then month
        /// then day. Text that does not parse gives NIL.
        /// </summary>
        static object DefunDateToStr(LispEngine L, Cons args)
        {
            string s="";
            L.GetStringArg(ref args, ref s);
            L.CheckArgSentinel(args);
            DateTime t;
            if (!DateTime.TryParse(s, out t))
                return null;
            else
                return t.ToString("yyyyMMdd");

        }
        /// <summary>
        /// Returns the local date as a list of three ints: year, month, day.
        /// </summary>
        static object DefunDate(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            List<object> x = new List<object>();
            DateTime t = DateTime.Now;
            x.Add((int)t.Year);
            x.Add((int)t.Month);
            x.Add((int)t.Day);
            return LispEngine.ArrayToList(x);
        }

        /// <summary>
        /// Returns the local time as a list of three ints: hour on the 24-hour clock, minute,
        /// second.
        /// </summary>
        static object DefunTime(LispEngine L, Cons args)
        {
            L.CheckArgSentinel(args);
            L.CheckArgSentinel(args);
            List<object> x = new List<object>();
            DateTime t = DateTime.Now;
            x.Add((int)t.Hour);
            x.Add((int)t.Minute);
            x.Add((int)t.Second);
            return LispEngine.ArrayToList(x);
        }

        /// <summary>
        /// Converts a TimeSpan into total seconds as a double: the span from (timespan 1.5) gives
        /// 1.5.
        /// </summary>
        static object DefunTimeSpanToSec(LispEngine L, Cons args)
        {
            object t1 = null;
            L.GetArg(ref args, ref t1, true);
            L.CheckArgSentinel(args);

            if (!(t1 is TimeSpan))
                Errors.Error(L, "Invalid argument #1 to TIMESPAN, Time object expected");
            return ((TimeSpan)t1).TotalSeconds;
        }
        /// <summary>
        /// One int argument gives a TimeSpan of that many seconds. One double gives whole seconds
        /// plus milliseconds truncated, so 1.2345 becomes 1 s 234 ms. Two DateTime values give t1
        /// minus t2 as an int count of milliseconds, since there are 10000 ticks in a millisecond.
        /// The number forms return a TimeSpan, and the date pair returns an int.
        /// </summary>
        static object DefunTimeSpan(LispEngine L, Cons args)
        {
            object t1 = null, t2 = null;
            L.GetArg(ref args, ref t1, true);
            if (t1 is int)
            {
                L.CheckArgSentinel(args);
                return (new TimeSpan(0, 0, 0, (int)t1, 0));
            }
            else if (t1 is double)
            {
                double x = (double)t1;
                int sec = (int)x;
                int msec = (int)((x - sec) * 1000);
                L.CheckArgSentinel(args);
                return (new TimeSpan(0, 0, 0, sec, msec));
            }
            L.GetArg(ref args, ref t2, true);
            L.CheckArgSentinel(args);

            if (!(t1 is DateTime))
                Errors.Error(L, "Invalid argument #1 to TIMESPAN, Time object expected");
            if (!(t2 is DateTime))
                Errors.Error(L, "Invalid argument #2 to TIMESPAN, Time object expected");
            TimeSpan ts = (DateTime)t1 - (DateTime)t2;
            return (int)(ts.Ticks / 10000);
        }
        /// <summary>
        /// A string is returned as it is unless a non-NIL second argument is given. Every other
        /// value, or a string with that flag, goes through Prin1String.
        /// </summary>
        static object DefunToStr(LispEngine L, Cons args)
        {
            object t1 = null;
            L.GetArg(ref args, ref t1, true);
            bool cnvNonStr = false;
            if (args!=null)
            {
                object other=null;
                L.GetArg(ref args, ref other, true);
                if (other != null)
                    cnvNonStr = true;
            }
            L.CheckArgSentinel(args);

            if ((!cnvNonStr) && (t1 is string))
                return t1;
            return LispEngine.Prin1String(t1);
        }

        /// <summary>
        /// Rebuilds DEFUN text from a LispFunction's name, argument names and body forms. Anything
        /// else gives a fixed explanatory string. Example: a function with ArgNames a, b, c and
        /// RequiredArguments 2 prints its list as (a b / c).
        /// </summary>
        static object DefunFunToStr(LispEngine L, Cons args)
        {
            object orig = null;
            L.GetArg(ref args, ref orig, true);
            L.CheckArgSentinel(args);
            LispFunction f = orig as LispFunction;
            if (f == null)
                return "<not a lisp function>";

            StringBuilder sb = new StringBuilder();
            sb.Append("(DEFUN " + f.DefName + " (");
            if (f.ArgNames == null)
                sb.Append(")");
            else
            {
                // Names past the required ones are locals and go after the "/" marker.
                var names = new List<object>(f.ArgNames);
                if (names.Count > f.RequiredArguments) names.Insert(f.RequiredArguments, "/");
                sb.Append(String.Join(" ", names));
                sb.Append(")");
            }
            // Each body form follows on its own, not wrapped in the list that holds them.
            foreach (object form in LispEngine.ListToArray(f.Code))
                sb.Append(" " + LispEngine.Prin1String(form));
            sb.Append(")");
            return sb.ToString();
        }
        /// <summary>
        /// Appends the engine/function pair to the static LispEvents list, which is shared by every
        /// engine and created on first use. Each call adds a new entry, even for a pair that is
        /// already there. The result is NIL.
        /// </summary>
        static object DefunRegEvent(LispEngine L, Cons args)
        {
            object fun = null;
            L.GetArg(ref args, ref fun, true);
            L.CheckArgSentinel(args);
            LispFunction f = fun as LispFunction;
            if (f == null)
                Errors.BadArgumentType(L, "LispFunction", fun);

            if (LispEngine.LispEvents == null)
                LispEngine.LispEvents = new List<KeyValuePair<LispEngine, LispFunction>>();
            LispEngine.LispEvents.Add(new KeyValuePair<LispEngine, LispFunction>(L, f));
            return null;
        }
  }

}
