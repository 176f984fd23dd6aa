/*
 * Kinds of log entry, with None as the zero default.
 */
namespace DALVEREX.DORROTRA
{
    public enum LogType { None, New, Changed, Fixed, Removed };
}
