/*
 * Short form of Translator.GetString: passes the key through and returns the result.
 */
namespace DALVEREX.DORROTRA.CAD
{
    public static class _Tr
    {
        public static string _(string key) { return Translator.GetString(key); }
    }
}
