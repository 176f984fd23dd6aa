/*
 * Names for the alignment, horizontal and vertical options, read at run time.
 */
namespace DALVEREX.DORROTRA.CAD
{
    public static class SysIDS
    {
        public static readonly string opt_opt_algn = "";
        public static readonly string opt_opt_horz = "";
        public static readonly string opt_opt_vert = "";
    }
}
