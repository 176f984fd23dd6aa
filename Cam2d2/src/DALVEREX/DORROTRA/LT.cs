/*
 * Provides named string accessors, some on the class itself and some grouped in nested static
 * classes, and each returns an empty string. Nothing is stored or computed, so calls have no side
 * effects and their order does not matter. They are methods and properties rather than constants.
 * A const value is built into each caller when compiled, while a member body can change here
 * without rebuilding the call sites.
 */
namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm): its strings are not in the sources; each accessor gives an empty string.
    /// </summary>
    public static class LT
    {
        /// <summary>
        /// Each top-level method takes no arguments and returns an empty string every time it is
        /// called.
        /// </summary>
        public static string dkb() { return ""; }
        public static string goo() { return ""; }
        public static string gos() { return ""; }
        public static string gpa() { return ""; }
        public static string jec() { return ""; }
        public static string jei() { return ""; }
        public static string rvj() { return ""; }
        public static string rvk() { return ""; }
        public static string rvl() { return ""; }
        public static string rvn() { return ""; }
        public static string swo() { return ""; }
        public static string vpj() { return ""; }
        public static string vpk() { return ""; }
        public static string vpl() { return ""; }
        public static string vpm() { return ""; }
        public static string vpn() { return ""; }
        public static string vpo() { return ""; }
        public static string vpp() { return ""; }
        public static string vpq() { return ""; }
        public static string vpr() { return ""; }
        public static string vps() { return ""; }
        public static string vpt() { return ""; }
        public static string vpu() { return ""; }
        public static string vpv() { return ""; }
        public static string vpw() { return ""; }
        public static string vpx() { return ""; }
        public static string vpy() { return ""; }
        public static string vpz() { return ""; }
        public static string vqa() { return ""; }

        /// <summary>
        /// The nested classes only group names. Being static, they have no instances and hold no
        /// state.
        /// </summary>
        public static class AppVeyorToolkit
        {
            /// <summary>
            /// A get-only property with no backing field, so every read returns a new evaluation of
            /// an empty string.
            /// </summary>
            public static string cfg { get { return ""; } }
        }

        public static class Common
        {
            public static string Empty { get { return ""; } }
            public static string Quote { get { return ""; } }
            public static string Space { get { return ""; } }
            public static string Zero { get { return ""; } }
        }

        public static class Eng
        {
            /// <summary>
            /// C# allows identifier letters from any script, so the third name is valid as written,
            /// and callers must spell it exactly.
            /// </summary>
            public static string oiaugiuwieufoisyfisygeih { get { return ""; } }
            public static string rhcznsmhalwuebh { get { return ""; } }
            public static string ناشهکبٸنگبٸپگبیگنشبنکرز { get { return ""; } }
        }

        public static class Extension
        {
            public static string Suffix { get { return ""; } }
        }

        public static class Input
        {
            public static string Prt { get { return ""; } }
        }

        public static class Literal
        {
            /// <summary>
            /// Like the other properties, it returns an empty string on every read.
            /// </summary>
            public static string MonthNames { get { return ""; } }
        }

        public static class Number
        {
            public static string Blank { get { return ""; } }
            public static string One { get { return ""; } }
            public static string Zero { get { return ""; } }
        }

        public static class Punctuation
        {
            public static string SoundHole { get { return ""; } }
        }

        public static class Symbol
        {
            public static string Percent { get { return ""; } }
        }

        public static class Tray
        {
            public static string MatOnly { get { return ""; } }
        }

        public static class WTF
        {
            /// <summary>
            /// The last group; it follows the same get-only pattern as the ones above.
            /// </summary>
            public static string Duration { get { return ""; } }
        }
    }
}
