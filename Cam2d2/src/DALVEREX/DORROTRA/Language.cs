/*
 * Provides string accessors that return empty strings, plus two nested classes whose properties
 * pass through to the namespace's own LTF and Strings classes. G, S, sli and slj take a key but
 * ignore it, so every key gives the same result. No member stores anything, so calls can be made
 * in any order.
 */
namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm): its strings are not in the sources; each accessor gives
    /// an empty string. Its LTF and Strings give the texts of the program's LTF and Strings.
    /// </summary>
    public static class Language
    {
        /// <summary>
        /// The key is never read, so a null, unknown or repeated key gives the same empty string.
        /// </summary>
        public static string G(string key) { return ""; }
        public static string S(string key) { return ""; }
        public static string dlp() { return ""; }
        public static string duv() { return ""; }
        public static string duw() { return ""; }
        public static string dvk() { return ""; }
        public static string dwu() { return ""; }
        public static string fjn() { return ""; }
        public static string fmd() { return ""; }
        public static string fte() { return ""; }
        public static string ftk() { return ""; }
        public static string gko() { return ""; }
        public static string gkr() { return ""; }
        public static string gku() { return ""; }
        public static string gkx() { return ""; }
        public static string hcs() { return ""; }
        public static string hct() { return ""; }
        public static string hcu() { return ""; }
        public static string hcv() { return ""; }
        public static string hcw() { return ""; }
        public static string hcx() { return ""; }
        public static string mne() { return ""; }
        public static string sli(string key) { return ""; }
        public static string slj(string key) { return ""; }
        public static string smh() { return ""; }
        public static string smi() { return ""; }
        /// <summary>
        /// The properties below need no call parentheses but behave the same way: each returns an
        /// empty string.
        /// </summary>
        public static string DepositName_0 { get { return ""; } }
        public static string Point { get { return ""; } }
        public static string SelectObjects { get { return ""; } }
        public static string SelectPolygon { get { return ""; } }
        public static string WholePoly_0 { get { return ""; } }
        public static string _Only_closed_polys_are { get { return ""; } }

        public static class LTF
        {
            /// <summary>
            /// global:: is needed because inside Language the bare name LTF means this nested
            /// class. Without it, LTF.HeightMap would call this same property and recurse until the
            /// stack overflows.
            /// </summary>
            public static string HeightMap { get { return global::DALVEREX.DORROTRA.LTF.HeightMap; } }
            public static string SelectObjects { get { return global::DALVEREX.DORROTRA.LTF.SelectObjects; } }
            public static string SpecifyMaxRadius { get { return global::DALVEREX.DORROTRA.LTF.SpecifyMaxRadius; } }
            public static string Unswell { get { return global::DALVEREX.DORROTRA.LTF.Unswell; } }
        }

        public static class Resources
        {
            /// <summary>
            /// Not forwarded anywhere; it returns an empty string.
            /// </summary>
            public static string CombinationAnyFilter { get { return ""; } }
        }

        public static class Strings
        {
            /// <summary>
            /// Qualified with global:: for the same reason as in LTF, since Strings here names this
            /// nested class.
            /// </summary>
            public static string Colon { get { return global::DALVEREX.DORROTRA.Strings.Colon; } }
            public static string Comma { get { return global::DALVEREX.DORROTRA.Strings.Comma; } }
            /// <summary>
            /// Unlike Colon and Comma, this one is not forwarded and returns an empty string.
            /// </summary>
            public static string EliBadGripId { get { return ""; } }
        }
    }
}
