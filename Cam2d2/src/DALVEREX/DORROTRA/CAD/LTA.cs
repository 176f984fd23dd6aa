/*
 * Three names for a segment's start, end and length, read at run time.
 */
namespace DALVEREX.DORROTRA.CAD
{
    public static class LTA
    {
        public static readonly string End = "";
        public static readonly string Length = "";
        public static readonly string Start = "";
    }
}
