namespace DALVEREX.DORROTRA.CAD
{
    public static class ProjData
    {
        public static string GetString(this ProjDataKey key) { return ""; }
    }
}
