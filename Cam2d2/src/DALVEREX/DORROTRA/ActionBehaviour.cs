/*
 * Three outcomes an operation can report: impossible, use default handling, or done.
 */
namespace DALVEREX.DORROTRA
{
    public enum ActionBehaviour {NotPossible, UseDefault, Done };
}
