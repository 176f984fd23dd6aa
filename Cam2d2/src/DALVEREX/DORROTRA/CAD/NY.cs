/*
 * Static accessors, each giving one fixed string under a CH name with a number. Callers call a
 * method rather than read a field. No accessor takes input, keeps state or depends on another, so
 * calls can come in any order and callers may cache the results.
 */
namespace DALVEREX.DORROTRA.CAD
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm): its strings are not in the sources; each accessor gives an empty string.
    /// </summary>
    public static class NY
    {
        /// <summary>
        /// The methods are sorted by name as text, not by number: CH10 and CH140 come before CH155,
        /// and CH18 sits after CH179. Keeping new accessors in the same order keeps the list
        /// searchable.
        /// </summary>
        public static string CH0() { return ""; }
        public static string CH1() { return ""; }
        /// <summary>
        /// These are method calls, so their results are not compile-time constants. They can't be
        /// case labels, attribute arguments, default parameter values or const initializers, so
        /// compare them with if/else or use them as dictionary keys.
        /// </summary>
        public static string CH10() { return ""; }
        public static string CH140() { return ""; }
        public static string CH155() { return ""; }
        public static string CH156() { return ""; }
        public static string CH157() { return ""; }
        public static string CH158() { return ""; }
        public static string CH159() { return ""; }
        public static string CH160() { return ""; }
        public static string CH161() { return ""; }
        public static string CH162() { return ""; }
        public static string CH163() { return ""; }
        public static string CH164() { return ""; }
        public static string CH165() { return ""; }
        public static string CH166() { return ""; }
        public static string CH167() { return ""; }
        public static string CH168() { return ""; }
        public static string CH169() { return ""; }
        public static string CH170() { return ""; }
        public static string CH171() { return ""; }
        public static string CH172() { return ""; }
        public static string CH173() { return ""; }
        public static string CH174() { return ""; }
        public static string CH175() { return ""; }
        public static string CH176() { return ""; }
        public static string CH177() { return ""; }
        public static string CH178() { return ""; }
        public static string CH179() { return ""; }
        /// <summary>
        /// The number is only part of the name and nothing here maps it to an index, so a caller
        /// can't build a name such as CH plus n and call it without reflection.
        /// </summary>
        public static string CH18() { return ""; }
        public static string CH180() { return ""; }
        public static string CH181() { return ""; }
        public static string CH182() { return ""; }
        public static string CH183() { return ""; }
        public static string CH184() { return ""; }
        public static string CH185() { return ""; }
        public static string CH186() { return ""; }
        public static string CH187() { return ""; }
        public static string CH188() { return ""; }
        public static string CH189() { return ""; }
        public static string CH19() { return ""; }
        public static string CH191() { return ""; }
        public static string CH192() { return ""; }
        public static string CH193() { return ""; }
        public static string CH194() { return ""; }
        public static string CH195() { return ""; }
        public static string CH196() { return ""; }
        public static string CH197() { return ""; }
        public static string CH198() { return ""; }
        public static string CH199() { return ""; }
        public static string CH200() { return ""; }
        public static string CH201() { return ""; }
        public static string CH202() { return ""; }
        public static string CH203() { return ""; }
        public static string CH204() { return ""; }
        public static string CH205() { return ""; }
        public static string CH206() { return ""; }
        public static string CH207() { return ""; }
        public static string CH208() { return ""; }
        public static string CH209() { return ""; }
        public static string CH210() { return ""; }
        public static string CH211() { return ""; }
        public static string CH212() { return ""; }
        public static string CH213() { return ""; }
        public static string CH214() { return ""; }
        public static string CH215() { return ""; }
        public static string CH216() { return ""; }
        public static string CH217() { return ""; }
        public static string CH218() { return ""; }
        public static string CH219() { return ""; }
        public static string CH22() { return ""; }
        public static string CH220() { return ""; }
        public static string CH221() { return ""; }
        public static string CH222() { return ""; }
        public static string CH223() { return ""; }
        public static string CH224() { return ""; }
        public static string CH23() { return ""; }
        public static string CH25() { return ""; }
        public static string CH28() { return ""; }
        public static string CH29() { return ""; }
        public static string CH3() { return ""; }
        public static string CH4() { return ""; }
        public static string CH5() { return ""; }
        public static string CH6() { return ""; }
        public static string CH7() { return ""; }
        /// <summary>
        /// Each body stands alone, so changing one string affects only that method's callers. A new
        /// string needs a new method, not a new argument value.
        /// </summary>
        public static string CH9() { return ""; }
    }
}
