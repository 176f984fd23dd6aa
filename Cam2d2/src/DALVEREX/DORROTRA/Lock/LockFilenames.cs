namespace DALVEREX.DORROTRA.Lock
{
    /// <summary>The files of the temp-code lock, in the data folder.</summary>
    internal static class LockFilenames
    {
        internal const string REQUESTFILENAME = "request.lck";
        internal const string TEMPFILE = "tempcode.lck";
    }
}
