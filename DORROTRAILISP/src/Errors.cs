/*
 * Raises the interpreter's errors as LispException: SyntaxError throws at once with the scanner's
 * source position, and every runtime helper builds a message and ends in Error. Error first passes
 * the message to the *ERROR* hook, then appends up to ten frames of the engine's evaluation stack
 * and the innermost known source location. Error always throws, so code after these calls in a
 * caller does not run when a check fails.
 */
using System.Windows.Forms;
using System.IO;
using System.Linq;

namespace DORROTRA.ILISP
{
    public static class Errors
    {
        /// <summary>
        /// A null expected type gives the second wording, for an argument that no type fits.
        /// </summary>
        public static void BadArgumentType(LispEngine L, string expected, object arg)
        {
            if (expected != null)
                Error(L, "Bad argument type: " + expected + " expected, got " + LispEngine.TypeString(arg));
            else
                Error(L, "Bad argument type, argument of type "+LispEngine.TypeString(arg) + " not expected");
        }
        public static void BadArgumentTypeForCompare(LispEngine L, object arg1, object arg2)
        {
            Error(L, "Bad argument type for compare: " + LispEngine.Prin1String(arg1) + " "+ LispEngine.Prin1String(arg2));
        }

        public static void TooFewArguments(LispEngine L)
        {
            Error(L, "Too few arguments");
        }
        public static void TooManyArguments(LispEngine L)
        {
            Error(L, "Too many arguments");
        }
        public static void NoFunctionDefinition(LispEngine L, object arg)
        {
            Error(L, "No function definition: "+LispEngine.Prin1String(arg));
        }
        public static void DivisionByZero(LispEngine L)
        {
            Error(L, "Division by zero");
        }
        public static void BadAssociationList(LispEngine L, object list)
        {
            Error(L, "Bad association list: " + LispEngine.Prin1String(list));
        }
        public static void IOError(LispEngine L)
        {
            Error(L, "IO Error");
        }

        public static void SyntaxError(string message, string sourcedesc, int errorpos)
        {
            throw (new LispException(message, sourcedesc, errorpos));
        }
        /// <summary>
        /// The *ERROR* hook is evaluated before the trace is built, and an error raised inside the
        /// hook (its call is then on the stack) is not handed to it again but throws from here
        /// first, so the outer message is lost.
        /// </summary>
        public static void Error(LispEngine L, string msg)
        {
            StringWriter sb = new StringWriter();

            sb.WriteLine(msg);

            // The hook value is matched against the heads of active forms; the form built below
            // has that value itself as its head, so while the hook runs it is found on the stack.
            object onerror = L["*ERROR*"];
            if (onerror != null && !L.ExecStack.Any(c => c.Car == onerror))
            {
                Cons form = new Cons(onerror, new Cons(msg));
                L.Eval(form);
            }

            // ExecStack enumerates from the most recent form, so the trace lists the innermost
            // call first; e.g. 14 active forms print ten "in" lines and then "More...".
            int ct = 0;
            foreach (Cons c in L.ExecStack)
            {
                ct++;
                if (ct > 10)
                {
                    sb.WriteLine("\r\nMore...");
                    break;
                }
                sb.WriteLine("\r\n in " + LispEngine.ObjectToString(c, true));
            }
            string source;
            int pos;
            L.GetErrorDesc(out source, out pos);
            LispException e = new LispException(sb.ToString(), source, pos);
            // Eval pops a form only when it returns normally, so the frames of forms cut short by
            // this throw are dropped here before the next evaluation.
            L.ExecStack.Clear();
            throw(e);
        }
    }

}
