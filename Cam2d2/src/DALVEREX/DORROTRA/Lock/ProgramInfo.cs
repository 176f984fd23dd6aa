/*
 * Returns the product name from CoreAPI.ProductName(false), asked afresh on every read.
 */
namespace DALVEREX.DORROTRA.Lock
{
    internal static class ProgramInfo
    {
        internal static string ProductName
        {
            get { return CoreAPI.ProductName(false); }
        }
    }
}
