/*
 * Each static method returns the string at one fixed index of ajm.djz, or calls dka with that
 * index, an offset and a length when the entry is null. The indexes run consecutively from 14780
 * to 14807, one per method in name order. Each offset equals the previous offset plus the previous
 * length, so the ranges sit back to back: 210517 plus 5 gives 210522, plus 5 gives 210527, and
 * plus 7 gives 210534.
 */
namespace ad
{
    using System.Runtime;
    internal partial class ajm
    {
        /// <summary>
        /// Because of ??, dka runs only while djz[14780] is null; a non-null entry is returned as
        /// it is.
        /// </summary>
        public static string zov() => ajm.djz[14780] ?? dka(14780, 210517, 5);
        public static string zow() => ajm.djz[14781] ?? dka(14781, 210522, 5);
        public static string zox() => ajm.djz[14782] ?? dka(14782, 210527, 7);
        public static string zoy() => ajm.djz[14783] ?? dka(14783, 210534, 3);
        public static string zoz() => ajm.djz[14784] ?? dka(14784, 210537, 7);
        public static string zpa() => ajm.djz[14785] ?? dka(14785, 210544, 7);
        public static string zpb() => ajm.djz[14786] ?? dka(14786, 210551, 10);
        public static string zpc() => ajm.djz[14787] ?? dka(14787, 210561, 13);
        public static string zpd() => ajm.djz[14788] ?? dka(14788, 210574, 11);
        public static string zpe() => ajm.djz[14789] ?? dka(14789, 210585, 12);
        public static string zpf() => ajm.djz[14790] ?? dka(14790, 210597, 12);
        public static string zpg() => ajm.djz[14791] ?? dka(14791, 210609, 11);
        public static string zph() => ajm.djz[14792] ?? dka(14792, 210620, 11);
        public static string zpi() => ajm.djz[14793] ?? dka(14793, 210631, 8);
        public static string zpj() => ajm.djz[14794] ?? dka(14794, 210639, 12);
        public static string zpk() => ajm.djz[14795] ?? dka(14795, 210651, 14);
        public static string zpl() => ajm.djz[14796] ?? dka(14796, 210665, 16);
        public static string zpm() => ajm.djz[14797] ?? dka(14797, 210681, 8);
        public static string zpn() => ajm.djz[14798] ?? dka(14798, 210689, 17);
        public static string zpo() => ajm.djz[14799] ?? dka(14799, 210706, 11);
        /// <summary>
        /// Index 14800 belongs to zpp; its offset 210717 is zpo's 210706 plus that method's length
        /// 11.
        /// </summary>
        public static string zpp() => ajm.djz[14800] ?? dka(14800, 210717, 11);
        public static string zpq() => ajm.djz[14801] ?? dka(14801, 210728, 13);
        public static string zpr() => ajm.djz[14802] ?? dka(14802, 210741, 13);
        public static string zps() => ajm.djz[14803] ?? dka(14803, 210754, 11);
        public static string zpt() => ajm.djz[14804] ?? dka(14804, 210765, 16);
        public static string zpu() => ajm.djz[14805] ?? dka(14805, 210781, 13);
        public static string zpv() => ajm.djz[14806] ?? dka(14806, 210794, 19);
        /// <summary>
        /// This is the last entry, index 14807, and its range ends at 210813 + 19 = 210832.
        /// </summary>
        public static string zpw() => ajm.djz[14807] ?? dka(14807, 210813, 19);
    }
}
