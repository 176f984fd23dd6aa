/*
 * Static readonly strings under their names as they stand. They are read at run time rather than
 * compiled into callers, and they can't serve as case labels or attribute arguments, so compare
 * them with if/else.
 */
namespace DALVEREX.DORROTRA.CAD.Wyk
{
    public static class Wyk
    {
        public static readonly string tqdDoleTsfMsj = "";
        public static readonly string tqdDoleTsfMsk = "";
        public static readonly string wqtCuogw = "";
        public static readonly string xvkFzju = "";
        public static readonly string xvkFzjv = "";
        public static readonly string xvkFzkh = "";
        public static readonly string xvkFzki = "";
        public static readonly string xvkFzkj = "";
        public static readonly string xvkFzkk = "";
        public static readonly string xvkFzkl = "";
        public static readonly string xvkFzkm = "";
    }
}
