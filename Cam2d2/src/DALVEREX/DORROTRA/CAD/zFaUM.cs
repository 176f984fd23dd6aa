/*
 * Nests SGs inside zFaUM, so its method is called as zFaUM.SGs.CompileLiteralString(s).
 */
namespace DALVEREX.DORROTRA.CAD
{
    public static class zFaUM
    {
        public static class SGs
        {
            public static string CompileLiteralString(string s) { return ""; }
        }
    }
}
