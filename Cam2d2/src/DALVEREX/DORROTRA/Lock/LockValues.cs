namespace DALVEREX.DORROTRA.Lock
{
    internal static class LockValues
    {
        /// <summary>Between the request code and its date in the request file.</summary>
        internal const string DOBLEENTER = "\n";
        /// <summary>Left out of a password as typed.</summary>
        internal const string FINGERPRINT = " ";
    }
}
