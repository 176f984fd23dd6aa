/*
 * Names for the command-option begin and change messages and for the curve and number input modes.
 */
namespace DALVEREX.DORROTRA.CAD
{
    public static class Translation
    {
        public static readonly string CmdOptionBegin = "";
        public static readonly string CmdOptionChanged = "";
        public static readonly string CurveInputMode = "";
        public static readonly string NumberInputMode = "";
    }
}
