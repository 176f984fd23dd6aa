/*
 * Keeps the checklist text file's name as a single shared constant.
 */
namespace DALVEREX.DORROTRA.Lock
{
    internal static class Filenames
    {
        internal const string checklist = "checklist.txt";
    }
}
