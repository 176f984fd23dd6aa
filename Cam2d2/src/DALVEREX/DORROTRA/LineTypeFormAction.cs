/*
 * Actions for the line type form: none, or apply scale.
 */
namespace DALVEREX.DORROTRA
{
    internal enum LineTypeFormAction { None, ApplyScale }
}
