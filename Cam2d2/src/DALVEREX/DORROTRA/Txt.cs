/*
 * Exposes a fixed set of read-only static string properties under the names they stand as, with no
 * fields or state. Each getter returns a literal, so reading them has no side effects and does not
 * depend on order.
 */
namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm): its strings are not in the sources; each accessor gives an empty string.
    /// </summary>
    public static class Txt
    {
        /// <summary>
        /// These are getters, not const fields, so code in other assemblies reads the value at run
        /// time instead of copying it in when compiled.
        /// </summary>
        public static string Apply_table_formatting { get { return ""; } }
        public static string Use5xCutting { get { return ""; } }
        /// <summary>
        /// Renaming any of these properties breaks every reference to it at compile time.
        /// </summary>
        public static string acyh { get { return ""; } }
        public static string dkt { get { return ""; } }
        public static string dku { get { return ""; } }
        public static string dkw { get { return ""; } }
        public static string dlb { get { return ""; } }
        public static string dlf { get { return ""; } }
        public static string dtj { get { return ""; } }
        public static string dwy { get { return ""; } }
        public static string dxz { get { return ""; } }
        public static string dyd { get { return ""; } }
        public static string dzm { get { return ""; } }
        public static string dzr { get { return ""; } }
        public static string eab { get { return ""; } }
        public static string eav { get { return ""; } }
        public static string ebw { get { return ""; } }
        public static string elw { get { return ""; } }
        public static string fbk { get { return ""; } }
        public static string gic { get { return ""; } }
        public static string huu { get { return ""; } }
        public static string iar { get { return ""; } }
        public static string ias { get { return ""; } }
        public static string iat { get { return ""; } }
        public static string ifk { get { return ""; } }
        public static string iugems { get { return ""; } }
        public static string iul { get { return ""; } }
        public static string izny { get { return ""; } }
        public static string jvt { get { return ""; } }
        public static string kyu { get { return ""; } }
        public static string rckb { get { return ""; } }
        public static string rdsd { get { return ""; } }
        public static string rfkf { get { return ""; } }
        public static string sBahakutt { get { return ""; } }
        public static string ykd { get { return ""; } }
    }
}
