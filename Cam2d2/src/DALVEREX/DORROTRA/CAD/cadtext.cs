/*
 * Parameterless static methods, each giving one fixed string under its name as it stands. They
 * hold no state, so calls can come in any order, but as method results they can't be case labels
 * or constants.
 */
namespace DALVEREX.DORROTRA.CAD
{
    public static class cadtext
    {
        public static string iym() { return ""; }
        public static string ykv() { return ""; }
        public static string ykw() { return ""; }
        public static string ykx() { return ""; }
        public static string yky() { return ""; }
        public static string ykz() { return ""; }
        public static string yla() { return ""; }
        public static string zln() { return ""; }
        public static string zlo() { return ""; }
        public static string zlp() { return ""; }
        public static string zlq() { return ""; }
        public static string zlr() { return ""; }
        public static string zls() { return ""; }
        public static string zlt() { return ""; }
    }
}
