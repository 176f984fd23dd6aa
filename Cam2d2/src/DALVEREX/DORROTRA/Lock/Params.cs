/*
 * Gathers three value names for a date kept as separate year, month and day entries, nested under
 * RegValues.
 */
namespace DALVEREX.DORROTRA.Lock
{
    internal static class Params
    {
        internal static class RegValues
        {
            internal const string LASTYEAR = "LastYear";
            internal const string LASTMONTH = "LastMonth";
            internal const string LASTDAY = "LastDay";
        }
    }
}
