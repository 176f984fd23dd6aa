/*
 * Wraps a CultureInfo for one language and shows it by its English name. An empty ISO name stands
 * for the invariant language and is held as a null Culture.
 */
using System.Globalization;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Contains information about a language.
    /// </summary>
    internal class LangInfo
    {
        internal CultureInfo Culture;

        public LangInfo(string isoname)
        {
            if (isoname == "")
            {
                Culture = null;
                return;
            }
            Culture = new CultureInfo(isoname);
        }

        public override string ToString()
        {
            if (Culture == null)
                return "Invariant Language";
            return Culture.EnglishName;
        }
    }
}
