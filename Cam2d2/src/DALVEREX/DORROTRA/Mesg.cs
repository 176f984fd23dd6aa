/*
 * Exposes a3k, one read-only string property with no stored state.
 */
namespace DALVEREX.DORROTRA
{
    internal static class Mesg
    {
        public static string a3k { get { return ""; } }
    }
}
