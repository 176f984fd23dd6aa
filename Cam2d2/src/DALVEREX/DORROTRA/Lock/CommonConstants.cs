namespace DALVEREX.DORROTRA.Lock
{
    internal static class CommonConstants
    {
        /// <summary>The configuration that keeps the day of the last daily verification.</summary>
        internal const string TempRegDAT = "TempReg";
    }
}
