/*
 * Input outcomes; None is zero, so it is the default before any input arrives.
 */
namespace DALVEREX.DORROTRA
{
    public enum InputResult {None,  OK, Cancel,Default };
}
