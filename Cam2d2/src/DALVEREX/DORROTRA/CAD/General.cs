namespace DALVEREX.DORROTRA.CAD
{
    // Hidden strings by number (the height map's end-of-table marker).
    public static class General
    {
        public static string HF(int n) { return ""; }
    }
}
