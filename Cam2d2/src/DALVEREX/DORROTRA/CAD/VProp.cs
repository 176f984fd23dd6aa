namespace DALVEREX.DORROTRA.CAD
{
    // The dimension commands' prompt texts, hidden strings too.
    public static class VProp
    {
        public static class Resource
        {
            public static string GetString(string key) { return ""; }
        }
    }
}
