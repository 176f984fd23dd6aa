namespace DALVEREX.DORROTRA
{
    /// <summary>Color numbers with a meaning (as layer 0's color 7: drawn in the foreground color).</summary>
    public static class DORROTRAColor
    {
        public const int Foreground = 7;
    }
}
