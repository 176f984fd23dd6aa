/*
 * Binds script function names to the post processor. The constructor stores one post processor and
 * registers a handler for each name. Each handler reads its argument from the cons list, checks
 * that no arguments are left over, and passes the value to the matching post processor method. The
 * method's result goes back to the script.
 */
using System;
using System.Windows;
using DORROTRA.ILISP;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2.PostProcess
{
    /// <summary>
    /// Scripting engine that exposes the post processor's formatting and output functions to the
    /// scripts under short names. Each function takes exactly one argument, except NTXT, which
    /// takes none.
    /// </summary>
    public class LispEnginePostProcess : DORROTRALispEngine
    {
        /// <summary>
        /// Every handler reads this one instance, which the constructor sets.
        /// </summary>
        PostProcessorAbstract postprocessor;

        public LispEnginePostProcess(PostProcessorAbstract postprocessor)
            : base()
        {
            this.postprocessor = postprocessor;

            // Each Defun maps a script-visible name to one private handler below. Adding a
            // function needs both a handler and a line here.
            Defun("NTXT", new LispSharpDelegate(LispNTXT));
            Defun("RTS", new LispSharpDelegate(LispRTS));
            Defun("ATS", new LispSharpDelegate(LispATS));
            Defun("RTT", new LispSharpDelegate(LispRTT));
            Defun("RTP", new LispSharpDelegate(LispRTP));
            Defun("RTF", new LispSharpDelegate(LispRTF));
            Defun("MSG", new LispSharpDelegate(LispMSG));
            Defun("RTI", new LispSharpDelegate(LispRTI));
            Defun("WRITE", new LispSharpDelegate(LispWRITE));
        }

        // functions

        private object LispRTI(LispEngine L, Cons args)
        {
            object a = null;
            L.GetArg(ref args, ref a, true);
            // Called after reading the single argument, so a call with extra arguments is reported
            // instead of silently dropping them.
            L.CheckArgSentinel(args);

            // Both integers and reals go to FormatInt. For example, (RTI 3) and (RTI 2.7) both
            // reach the integer formatter.
            if (a is int)
                return postprocessor.FormatInt((int)a);
            if (a is Double)
                return postprocessor.FormatInt((Double)a);

            // Any other type, such as a string, is reported as a bad argument. Null is returned if
            // that report does not end the call.
            Errors.BadArgumentType(L, "(integer|real)", a);
            return null;
        }

        private object LispMSG(LispEngine L, Cons args)
        {
            string a = null;
            L.GetStringArg(ref args, ref a);
            L.CheckArgSentinel(args);

            return postprocessor.FormatMessage(a);
        }

        private object LispRTF(LispEngine L, Cons args)
        {
            double a = 0;
            // The number-based functions RTF, RTP, RTT, ATS and RTS all read one numeric argument
            // this same way and differ only in the formatter they call.
            L.GetNumberArg(ref args, ref a);
            L.CheckArgSentinel(args);

            return postprocessor.FormatFeed(a);
        }

        private object LispRTP(LispEngine L, Cons args)
        {
            double a = 0;
            L.GetNumberArg(ref args, ref a);
            L.CheckArgSentinel(args);

            return postprocessor.FormatPrice(a);
        }

        private object LispRTT(LispEngine L, Cons args)
        {
            double a = 0;
            L.GetNumberArg(ref args, ref a);
            L.CheckArgSentinel(args);

            return postprocessor.FormatDelay(a);
        }

        private object LispATS(LispEngine L, Cons args)
        {
            double a = 0;
            L.GetNumberArg(ref args, ref a);
            L.CheckArgSentinel(args);

            return postprocessor.FormatAngle(a);
        }

        private object LispNTXT(LispEngine L, Cons args)
        {
            // NTXT takes no arguments, so this check alone validates the call.
            L.CheckArgSentinel(args);

            return postprocessor.GetNextNText();
        }
        
        private object LispRTS(LispEngine L, Cons args)
        {
            double a = 0;
            L.GetNumberArg(ref args, ref a);
            L.CheckArgSentinel(args);

            return postprocessor.FormatDist(a);
        }

        /// <summary>
        /// WRITE adds a line to the post processor output and returns the same string, so it can be
        /// nested inside other expressions.
        /// </summary>
        private object LispWRITE(LispEngine L, Cons args)
        {
            string a = null;
            L.GetStringArg(ref args, ref a);
            L.CheckArgSentinel(args);

            // The line is written to the output as a side effect, even when the returned string is
            // also used by an outer expression.
            postprocessor.OutputLine(a);
            return a;
        }
    }
}
