/*
 * Four help modes; Lisp is first, so it is the default value.
 */
namespace DALVEREX.DORROTRA
{
    public enum HelpMode { Lisp, Machine, Normal, Lisp2 }
}
