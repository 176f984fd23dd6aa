namespace DALVEREX.DORROTRA.CAD
{
    // Whole numbers as text, as the messages show them.
    public static class String1
    {
        public static string FromInt(int n) { return n.ToString(); }
    }
}
