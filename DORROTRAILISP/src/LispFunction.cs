/*
 * A Lisp function object: parameter symbols, the required count among them, and the body forms.
 */
namespace DORROTRA.ILISP
{
    public class LispFunction
    {
        public string DefName = "<LAMBDA>";
        public Symbol[] ArgNames;
        public int RequiredArguments;

        public Cons Code;

    }
}
