/*
 * Serves a fixed table of 370 text values, decoding each on demand from one shared UTF-8 byte
 * buffer, djy, and caching it in the parallel slot array djz. Each public accessor names one slot
 * and the byte range that slot occupies. On first use the slot is null, so the accessor calls dka,
 * which decodes the range, stores the result and returns it. Later calls return the stored string
 * without touching the bytes again. The ranges sit back to back: slot n starts where slot n-1
 * ends, and the last one ends at byte 4425. Both arrays must be assigned before any accessor runs.
 */
using System.Runtime.InteropServices;

namespace ad
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial class ajm
    {
        /// <summary>
        /// Decodes count c bytes of djy starting at offset b, stores the string in slot a of djz
        /// and returns it. Every accessor calls it only when its slot is still null, so each range
        /// is normally decoded once. The three arguments are independent: nothing here checks that
        /// slot a matches the range. For example, dka(2, 11, 21) reads bytes 11 to 31 into slot 2.
        /// Preconditions: djy is non-null and b + c does not exceed its length; djz is non-null and
        /// a is below its length.
        /// </summary>
        private static string dka(int a, int b, int c)
        {
            // Encoding.UTF8 replaces invalid byte sequences with U+FFFD instead of throwing, so a
            // bad range yields odd text, not an exception. It throws ArgumentNullException when
            // djy is null and ArgumentOutOfRangeException when b or c is negative or b + c runs
            // past the end. Because c counts bytes, the string can have fewer characters than c; a
            // two-byte character in a 4-byte range gives a string shorter than 4 characters.
            string @string = System.Text.Encoding.UTF8.GetString(ajm.djy, b, c);
            // The store comes after the decode, so a decode that throws leaves the slot null and
            // the next call retries. If djz is null or a is out of range, this line throws after
            // the decode has already run. When two threads miss the same slot at once, each
            // decodes and writes an equal string and the later write stays, so callers get the
            // same text, perhaps as different instances.
            djz[a] = @string;
            // The freshly decoded instance is returned directly rather than read back from djz. A
            // concurrent write to the same slot cannot change what this caller gets.
            return @string;
        }

        /// <summary>
        /// Slot 0 has a range of zero bytes at offset 0, which GetString turns into an empty
        /// string. An empty string is not null, so after the first call the slot counts as filled
        /// and dka is never called for it again.
        /// </summary>
        public static string dkb()
        {
            // The ?? operator evaluates dka only when the slot is null, and that is the whole
            // caching rule: any non-null value in the slot, whoever set it, is returned as is.
            return ajm.djz[0] ?? dka(0, 0, 0);
        }

        /// <summary>
        /// Slot 1 also starts at offset 0, because slot 0 used no bytes. Its 11 bytes, 0 to 10, end
        /// at 11, where slot 2 begins.
        /// </summary>
        public static string dkc()
        {
            return ajm.djz[1] ?? dka(1, 0, 11);
        }

        /// <summary>
        /// Worked chain: slot 2 covers 11 + 21 = 32, slot 3 covers 32 + 30 = 62, and slot 4 starts
        /// at 62. Each offset equals the previous offset plus the previous length, which keeps the
        /// buffer free of gaps and overlaps.
        /// </summary>
        public static string dkd()
        {
            return ajm.djz[2] ?? dka(2, 11, 21);
        }

        public static string dke()
        {
            return ajm.djz[3] ?? dka(3, 32, 30);
        }

        /// <summary>
        /// 62 + 20 = 82, so slot 5 opens at 82. When a range changes length, every later offset in
        /// the table shifts by the same difference.
        /// </summary>
        public static string dkf()
        {
            return ajm.djz[4] ?? dka(4, 62, 20);
        }

        public static string dkg()
        {
            return ajm.djz[5] ?? dka(5, 82, 5);
        }

        public static string dkh()
        {
            return ajm.djz[6] ?? dka(6, 87, 16);
        }

        /// <summary>
        /// A single byte at offset 103 gives a one-character string only if that byte is below
        /// 0x80; a lone lead or continuation byte decodes to U+FFFD.
        /// </summary>
        public static string dki()
        {
            return ajm.djz[7] ?? dka(7, 103, 1);
        }

        public static string dkj()
        {
            return ajm.djz[8] ?? dka(8, 104, 15);
        }

        /// <summary>
        /// One of the longer entries: 54 bytes from 119 end at 173, where slot 10 begins.
        /// </summary>
        public static string dkk()
        {
            return ajm.djz[9] ?? dka(9, 119, 54);
        }

        /// <summary>
        /// Slots 10 and 11 are both 2 bytes long, at 173 and 175, so slot 12 starts at 177.
        /// </summary>
        public static string dkl()
        {
            return ajm.djz[10] ?? dka(10, 173, 2);
        }

        public static string dkm()
        {
            return ajm.djz[11] ?? dka(11, 175, 2);
        }

        public static string dkn()
        {
            return ajm.djz[12] ?? dka(12, 177, 11);
        }

        public static string dko()
        {
            return ajm.djz[13] ?? dka(13, 188, 7);
        }

        public static string dkp()
        {
            return ajm.djz[14] ?? dka(14, 195, 5);
        }

        /// <summary>
        /// 200 + 9 = 209, the start of slot 16. The slot index and the offset grow independently,
        /// so the index gives no way to compute the offset; each accessor carries both.
        /// </summary>
        public static string dkq()
        {
            return ajm.djz[15] ?? dka(15, 200, 9);
        }

        public static string dkr()
        {
            return ajm.djz[16] ?? dka(16, 209, 6);
        }

        public static string dks()
        {
            return ajm.djz[17] ?? dka(17, 215, 7);
        }

        public static string dkt()
        {
            return ajm.djz[18] ?? dka(18, 222, 7);
        }

        public static string dku()
        {
            return ajm.djz[19] ?? dka(19, 229, 7);
        }

        public static string dkv()
        {
            return ajm.djz[20] ?? dka(20, 236, 9);
        }

        public static string dkw()
        {
            return ajm.djz[21] ?? dka(21, 245, 9);
        }

        public static string dkx()
        {
            return ajm.djz[22] ?? dka(22, 254, 9);
        }

        public static string dky()
        {
            return ajm.djz[23] ?? dka(23, 263, 7);
        }

        public static string dkz()
        {
            return ajm.djz[24] ?? dka(24, 270, 11);
        }

        public static string dla()
        {
            return ajm.djz[25] ?? dka(25, 281, 6);
        }

        public static string dlb()
        {
            return ajm.djz[26] ?? dka(26, 287, 6);
        }

        public static string dlc()
        {
            return ajm.djz[27] ?? dka(27, 293, 7);
        }

        public static string dld()
        {
            return ajm.djz[28] ?? dka(28, 300, 15);
        }

        public static string dle()
        {
            return ajm.djz[29] ?? dka(29, 315, 6);
        }

        public static string dlf()
        {
            return ajm.djz[30] ?? dka(30, 321, 5);
        }

        public static string dlg()
        {
            return ajm.djz[31] ?? dka(31, 326, 9);
        }

        /// <summary>
        /// Slot 32 spans 29 bytes, 335 to 363, and slot 33 picks up at 364.
        /// </summary>
        public static string dlh()
        {
            return ajm.djz[32] ?? dka(32, 335, 29);
        }

        public static string dli()
        {
            return ajm.djz[33] ?? dka(33, 364, 26);
        }

        public static string dlj()
        {
            return ajm.djz[34] ?? dka(34, 390, 12);
        }

        public static string dlk()
        {
            return ajm.djz[35] ?? dka(35, 402, 6);
        }

        public static string dll()
        {
            return ajm.djz[36] ?? dka(36, 408, 8);
        }

        public static string dlm()
        {
            return ajm.djz[37] ?? dka(37, 416, 9);
        }

        /// <summary>
        /// 425 + 14 = 439, where slot 39 starts; slot 39 adds 12 more and ends at 451.
        /// </summary>
        public static string dln()
        {
            return ajm.djz[38] ?? dka(38, 425, 14);
        }

        public static string dlo()
        {
            return ajm.djz[39] ?? dka(39, 439, 12);
        }

        public static string dlp()
        {
            return ajm.djz[40] ?? dka(40, 451, 7);
        }

        public static string dlq()
        {
            return ajm.djz[41] ?? dka(41, 458, 6);
        }

        public static string dlr()
        {
            return ajm.djz[42] ?? dka(42, 464, 6);
        }

        public static string dls()
        {
            return ajm.djz[43] ?? dka(43, 470, 6);
        }

        /// <summary>
        /// Three bytes at 476 end at 479, the start of the 16-byte slot 45, which in turn ends at
        /// 495.
        /// </summary>
        public static string dlt()
        {
            return ajm.djz[44] ?? dka(44, 476, 3);
        }

        public static string dlu()
        {
            return ajm.djz[45] ?? dka(45, 479, 16);
        }

        public static string dlv()
        {
            return ajm.djz[46] ?? dka(46, 495, 5);
        }

        public static string dlw()
        {
            return ajm.djz[47] ?? dka(47, 500, 7);
        }

        public static string dlx()
        {
            return ajm.djz[48] ?? dka(48, 507, 10);
        }

        public static string dly()
        {
            return ajm.djz[49] ?? dka(49, 517, 3);
        }

        public static string dlz()
        {
            return ajm.djz[50] ?? dka(50, 520, 8);
        }

        /// <summary>
        /// Slot 51 reads 12 bytes from 528, so slot 52 begins at 540.
        /// </summary>
        public static string dma()
        {
            return ajm.djz[51] ?? dka(51, 528, 12);
        }

        public static string dmb()
        {
            return ajm.djz[52] ?? dka(52, 540, 10);
        }

        public static string dmc()
        {
            return ajm.djz[53] ?? dka(53, 550, 11);
        }

        public static string dmd()
        {
            return ajm.djz[54] ?? dka(54, 561, 11);
        }

        public static string dme()
        {
            return ajm.djz[55] ?? dka(55, 572, 9);
        }

        public static string dmf()
        {
            return ajm.djz[56] ?? dka(56, 581, 10);
        }

        public static string dmg()
        {
            return ajm.djz[57] ?? dka(57, 591, 9);
        }

        public static string dmh()
        {
            return ajm.djz[58] ?? dka(58, 600, 10);
        }

        public static string dmi()
        {
            return ajm.djz[59] ?? dka(59, 610, 4);
        }

        public static string dmj()
        {
            return ajm.djz[60] ?? dka(60, 614, 8);
        }

        public static string dmk()
        {
            return ajm.djz[61] ?? dka(61, 622, 9);
        }

        /// <summary>
        /// Slot 62 is 3 bytes at 631; 631 + 3 = 634 feeds slot 63.
        /// </summary>
        public static string dml()
        {
            return ajm.djz[62] ?? dka(62, 631, 3);
        }

        public static string dmm()
        {
            return ajm.djz[63] ?? dka(63, 634, 8);
        }

        public static string dmn()
        {
            return ajm.djz[64] ?? dka(64, 642, 18);
        }

        /// <summary>
        /// Slot 65 is one byte at 660, and slot 66 continues at 661 for 22 bytes up to 683.
        /// </summary>
        public static string dmo()
        {
            return ajm.djz[65] ?? dka(65, 660, 1);
        }

        public static string dmp()
        {
            return ajm.djz[66] ?? dka(66, 661, 22);
        }

        public static string dmq()
        {
            return ajm.djz[67] ?? dka(67, 683, 12);
        }

        public static string dmr()
        {
            return ajm.djz[68] ?? dka(68, 695, 2);
        }

        public static string dms()
        {
            return ajm.djz[69] ?? dka(69, 697, 15);
        }

        public static string dmt()
        {
            return ajm.djz[70] ?? dka(70, 712, 15);
        }

        public static string dmu()
        {
            return ajm.djz[71] ?? dka(71, 727, 18);
        }

        public static string dmv()
        {
            return ajm.djz[72] ?? dka(72, 745, 17);
        }

        /// <summary>
        /// Slots 73 and 74 are single bytes at 762 and 763; slot 75 follows at 764.
        /// </summary>
        public static string dmw()
        {
            return ajm.djz[73] ?? dka(73, 762, 1);
        }

        public static string dmx()
        {
            return ajm.djz[74] ?? dka(74, 763, 1);
        }

        public static string dmy()
        {
            return ajm.djz[75] ?? dka(75, 764, 14);
        }

        public static string dmz()
        {
            return ajm.djz[76] ?? dka(76, 778, 12);
        }

        public static string dna()
        {
            return ajm.djz[77] ?? dka(77, 790, 12);
        }

        public static string dnb()
        {
            return ajm.djz[78] ?? dka(78, 802, 2);
        }

        public static string dnc()
        {
            return ajm.djz[79] ?? dka(79, 804, 3);
        }

        public static string dnd()
        {
            return ajm.djz[80] ?? dka(80, 807, 2);
        }

        /// <summary>
        /// A one-byte slot at 809 sits between 2-byte slot 80 at 807 and 14-byte slot 82 at 810.
        /// </summary>
        public static string dne()
        {
            return ajm.djz[81] ?? dka(81, 809, 1);
        }

        public static string dnf()
        {
            return ajm.djz[82] ?? dka(82, 810, 14);
        }

        public static string dng()
        {
            return ajm.djz[83] ?? dka(83, 824, 9);
        }

        public static string dnh()
        {
            return ajm.djz[84] ?? dka(84, 833, 8);
        }

        public static string dni()
        {
            return ajm.djz[85] ?? dka(85, 841, 2);
        }

        public static string dnj()
        {
            return ajm.djz[86] ?? dka(86, 843, 2);
        }

        public static string dnk()
        {
            return ajm.djz[87] ?? dka(87, 845, 9);
        }

        public static string dnl()
        {
            return ajm.djz[88] ?? dka(88, 854, 12);
        }

        public static string dnm()
        {
            return ajm.djz[89] ?? dka(89, 866, 14);
        }

        public static string dnn()
        {
            return ajm.djz[90] ?? dka(90, 880, 10);
        }

        public static string dno()
        {
            return ajm.djz[91] ?? dka(91, 890, 8);
        }

        public static string dnp()
        {
            return ajm.djz[92] ?? dka(92, 898, 16);
        }

        public static string dnq()
        {
            return ajm.djz[93] ?? dka(93, 914, 9);
        }

        public static string dnr()
        {
            return ajm.djz[94] ?? dka(94, 923, 13);
        }

        public static string dns()
        {
            return ajm.djz[95] ?? dka(95, 936, 10);
        }

        public static string dnt()
        {
            return ajm.djz[96] ?? dka(96, 946, 12);
        }

        public static string dnu()
        {
            return ajm.djz[97] ?? dka(97, 958, 7);
        }

        public static string dnv()
        {
            return ajm.djz[98] ?? dka(98, 965, 11);
        }

        public static string dnw()
        {
            return ajm.djz[99] ?? dka(99, 976, 6);
        }

        public static string dnx()
        {
            return ajm.djz[100] ?? dka(100, 982, 3);
        }

        public static string dny()
        {
            return ajm.djz[101] ?? dka(101, 985, 1);
        }

        public static string dnz()
        {
            return ajm.djz[102] ?? dka(102, 986, 12);
        }

        public static string doa()
        {
            return ajm.djz[103] ?? dka(103, 998, 3);
        }

        /// <summary>
        /// The accessor names skip a step here, from dob to dod, yet the slot indices run on
        /// without a break, 104 then 105. The index and offset in the body fix which entry is read;
        /// the name does not.
        /// </summary>
        public static string dob()
        {
            return ajm.djz[104] ?? dka(104, 1001, 10);
        }

        /// <summary>
        /// 1001 + 10 = 1011, so slot 105 starts at 1011 and ends at 1022.
        /// </summary>
        public static string dod()
        {
            return ajm.djz[105] ?? dka(105, 1011, 11);
        }

        public static string doe()
        {
            return ajm.djz[106] ?? dka(106, 1022, 11);
        }

        public static string dof()
        {
            return ajm.djz[107] ?? dka(107, 1033, 16);
        }

        public static string dog()
        {
            return ajm.djz[108] ?? dka(108, 1049, 6);
        }

        public static string doh()
        {
            return ajm.djz[109] ?? dka(109, 1055, 10);
        }

        public static string doi()
        {
            return ajm.djz[110] ?? dka(110, 1065, 13);
        }

        public static string doj()
        {
            return ajm.djz[111] ?? dka(111, 1078, 5);
        }

        public static string dok()
        {
            return ajm.djz[112] ?? dka(112, 1083, 11);
        }

        public static string dol()
        {
            return ajm.djz[113] ?? dka(113, 1094, 12);
        }

        public static string dom()
        {
            return ajm.djz[114] ?? dka(114, 1106, 12);
        }

        public static string don()
        {
            return ajm.djz[115] ?? dka(115, 1118, 12);
        }

        /// <summary>
        /// At 24 bytes, slot 116 covers 1130 to 1153; slot 117 starts at 1154.
        /// </summary>
        public static string doo()
        {
            return ajm.djz[116] ?? dka(116, 1130, 24);
        }

        public static string dop()
        {
            return ajm.djz[117] ?? dka(117, 1154, 10);
        }

        public static string doq()
        {
            return ajm.djz[118] ?? dka(118, 1164, 20);
        }

        public static string dor()
        {
            return ajm.djz[119] ?? dka(119, 1184, 10);
        }

        public static string dos()
        {
            return ajm.djz[120] ?? dka(120, 1194, 15);
        }

        public static string dou()
        {
            return ajm.djz[121] ?? dka(121, 1209, 22);
        }

        public static string dov()
        {
            return ajm.djz[122] ?? dka(122, 1231, 13);
        }

        public static string dow()
        {
            return ajm.djz[123] ?? dka(123, 1244, 15);
        }

        /// <summary>
        /// Slot 124 is one byte at 1259; slot 125 starts at 1260 and takes 25 bytes, up to 1285.
        /// </summary>
        public static string dox()
        {
            return ajm.djz[124] ?? dka(124, 1259, 1);
        }

        public static string doy()
        {
            return ajm.djz[125] ?? dka(125, 1260, 25);
        }

        public static string doz()
        {
            return ajm.djz[126] ?? dka(126, 1285, 11);
        }

        public static string dpa()
        {
            return ajm.djz[127] ?? dka(127, 1296, 21);
        }

        public static string dpb()
        {
            return ajm.djz[128] ?? dka(128, 1317, 11);
        }

        public static string dpc()
        {
            return ajm.djz[129] ?? dka(129, 1328, 23);
        }

        public static string dpd()
        {
            return ajm.djz[130] ?? dka(130, 1351, 16);
        }

        public static string dpe()
        {
            return ajm.djz[131] ?? dka(131, 1367, 14);
        }

        public static string dpf()
        {
            return ajm.djz[132] ?? dka(132, 1381, 15);
        }

        public static string dpg()
        {
            return ajm.djz[133] ?? dka(133, 1396, 20);
        }

        public static string dph()
        {
            return ajm.djz[134] ?? dka(134, 1416, 20);
        }

        /// <summary>
        /// Another gap in the naming, dph then dpj, with slots 134 and 135 still adjacent: 1416 +
        /// 20 = 1436.
        /// </summary>
        public static string dpj()
        {
            return ajm.djz[135] ?? dka(135, 1436, 20);
        }

        public static string dpk()
        {
            return ajm.djz[136] ?? dka(136, 1456, 15);
        }

        public static string dpl()
        {
            return ajm.djz[137] ?? dka(137, 1471, 13);
        }

        public static string dpm()
        {
            return ajm.djz[138] ?? dka(138, 1484, 25);
        }

        public static string dpn()
        {
            return ajm.djz[139] ?? dka(139, 1509, 9);
        }

        public static string dpo()
        {
            return ajm.djz[140] ?? dka(140, 1518, 15);
        }

        public static string dpp()
        {
            return ajm.djz[141] ?? dka(141, 1533, 10);
        }

        public static string dpq()
        {
            return ajm.djz[142] ?? dka(142, 1543, 9);
        }

        /// <summary>
        /// Slots 143 and 144 are among the longest ranges, 34 and 37 bytes; 1552 + 34 = 1586 and
        /// 1586 + 37 = 1623.
        /// </summary>
        public static string dpr()
        {
            return ajm.djz[143] ?? dka(143, 1552, 34);
        }

        public static string dps()
        {
            return ajm.djz[144] ?? dka(144, 1586, 37);
        }

        public static string dpt()
        {
            return ajm.djz[145] ?? dka(145, 1623, 16);
        }

        public static string dpu()
        {
            return ajm.djz[146] ?? dka(146, 1639, 19);
        }

        public static string dpv()
        {
            return ajm.djz[147] ?? dka(147, 1658, 12);
        }

        public static string dpw()
        {
            return ajm.djz[148] ?? dka(148, 1670, 10);
        }

        public static string dpx()
        {
            return ajm.djz[149] ?? dka(149, 1680, 11);
        }

        public static string dpy()
        {
            return ajm.djz[150] ?? dka(150, 1691, 10);
        }

        public static string dpz()
        {
            return ajm.djz[151] ?? dka(151, 1701, 7);
        }

        public static string dqa()
        {
            return ajm.djz[152] ?? dka(152, 1708, 22);
        }

        public static string dqb()
        {
            return ajm.djz[153] ?? dka(153, 1730, 2);
        }

        public static string dqc()
        {
            return ajm.djz[154] ?? dka(154, 1732, 15);
        }

        /// <summary>
        /// One byte at 1747, then slot 156 at 1748.
        /// </summary>
        public static string dqd()
        {
            return ajm.djz[155] ?? dka(155, 1747, 1);
        }

        public static string dqe()
        {
            return ajm.djz[156] ?? dka(156, 1748, 6);
        }

        public static string dqf()
        {
            return ajm.djz[157] ?? dka(157, 1754, 14);
        }

        public static string dqg()
        {
            return ajm.djz[158] ?? dka(158, 1768, 8);
        }

        public static string dqh()
        {
            return ajm.djz[159] ?? dka(159, 1776, 21);
        }

        public static string dqi()
        {
            return ajm.djz[160] ?? dka(160, 1797, 3);
        }

        public static string dqj()
        {
            return ajm.djz[161] ?? dka(161, 1800, 15);
        }

        public static string dqk()
        {
            return ajm.djz[162] ?? dka(162, 1815, 2);
        }

        public static string dql()
        {
            return ajm.djz[163] ?? dka(163, 1817, 1);
        }

        public static string dqm()
        {
            return ajm.djz[164] ?? dka(164, 1818, 4);
        }

        public static string dqn()
        {
            return ajm.djz[165] ?? dka(165, 1822, 11);
        }

        public static string dqo()
        {
            return ajm.djz[166] ?? dka(166, 1833, 9);
        }

        public static string dqp()
        {
            return ajm.djz[167] ?? dka(167, 1842, 6);
        }

        public static string dqq()
        {
            return ajm.djz[168] ?? dka(168, 1848, 6);
        }

        /// <summary>
        /// A 30-byte range at 1854 ends at 1884, the start of slot 170.
        /// </summary>
        public static string dqr()
        {
            return ajm.djz[169] ?? dka(169, 1854, 30);
        }

        public static string dqs()
        {
            return ajm.djz[170] ?? dka(170, 1884, 8);
        }

        public static string dqt()
        {
            return ajm.djz[171] ?? dka(171, 1892, 11);
        }

        public static string dqu()
        {
            return ajm.djz[172] ?? dka(172, 1903, 11);
        }

        public static string dqv()
        {
            return ajm.djz[173] ?? dka(173, 1914, 8);
        }

        public static string dqw()
        {
            return ajm.djz[174] ?? dka(174, 1922, 9);
        }

        public static string dqx()
        {
            return ajm.djz[175] ?? dka(175, 1931, 10);
        }

        public static string dqy()
        {
            return ajm.djz[176] ?? dka(176, 1941, 8);
        }

        public static string dqz()
        {
            return ajm.djz[177] ?? dka(177, 1949, 8);
        }

        public static string dra()
        {
            return ajm.djz[178] ?? dka(178, 1957, 6);
        }

        public static string drb()
        {
            return ajm.djz[179] ?? dka(179, 1963, 13);
        }

        public static string drc()
        {
            return ajm.djz[180] ?? dka(180, 1976, 13);
        }

        public static string drd()
        {
            return ajm.djz[181] ?? dka(181, 1989, 8);
        }

        public static string dre()
        {
            return ajm.djz[182] ?? dka(182, 1997, 8);
        }

        public static string drf()
        {
            return ajm.djz[183] ?? dka(183, 2005, 1);
        }

        public static string drg()
        {
            return ajm.djz[184] ?? dka(184, 2006, 10);
        }

        public static string drh()
        {
            return ajm.djz[185] ?? dka(185, 2016, 11);
        }

        public static string dri()
        {
            return ajm.djz[186] ?? dka(186, 2027, 14);
        }

        public static string drj()
        {
            return ajm.djz[187] ?? dka(187, 2041, 36);
        }

        /// <summary>
        /// Slot 188 is 52 bytes: 2077 + 52 = 2129, which is where the one-byte slot 189 sits.
        /// </summary>
        public static string drk()
        {
            return ajm.djz[188] ?? dka(188, 2077, 52);
        }

        public static string drl()
        {
            return ajm.djz[189] ?? dka(189, 2129, 1);
        }

        public static string drm()
        {
            return ajm.djz[190] ?? dka(190, 2130, 22);
        }

        public static string drn()
        {
            return ajm.djz[191] ?? dka(191, 2152, 23);
        }

        public static string dro()
        {
            return ajm.djz[192] ?? dka(192, 2175, 10);
        }

        /// <summary>
        /// dro then drq: the names skip again while the slots stay in order, 192 ending at 2185
        /// where 193 begins.
        /// </summary>
        public static string drq()
        {
            return ajm.djz[193] ?? dka(193, 2185, 6);
        }

        public static string drr()
        {
            return ajm.djz[194] ?? dka(194, 2191, 10);
        }

        public static string drs()
        {
            return ajm.djz[195] ?? dka(195, 2201, 1);
        }

        public static string drt()
        {
            return ajm.djz[196] ?? dka(196, 2202, 4);
        }

        public static string dru()
        {
            return ajm.djz[197] ?? dka(197, 2206, 21);
        }

        public static string drv()
        {
            return ajm.djz[198] ?? dka(198, 2227, 15);
        }

        public static string drx()
        {
            return ajm.djz[199] ?? dka(199, 2242, 8);
        }

        public static string dry()
        {
            return ajm.djz[200] ?? dka(200, 2250, 7);
        }

        public static string drz()
        {
            return ajm.djz[201] ?? dka(201, 2257, 7);
        }

        public static string dsa()
        {
            return ajm.djz[202] ?? dka(202, 2264, 2);
        }

        public static string dsb()
        {
            return ajm.djz[203] ?? dka(203, 2266, 7);
        }

        /// <summary>
        /// Slots 203 to 206 each read 7 bytes, at 2266, 2273, 2280 and 2287, so the run ends at
        /// 2294.
        /// </summary>
        public static string dsc()
        {
            return ajm.djz[204] ?? dka(204, 2273, 7);
        }

        public static string dsd()
        {
            return ajm.djz[205] ?? dka(205, 2280, 7);
        }

        public static string dse()
        {
            return ajm.djz[206] ?? dka(206, 2287, 7);
        }

        public static string dsf()
        {
            return ajm.djz[207] ?? dka(207, 2294, 4);
        }

        public static string dsg()
        {
            return ajm.djz[208] ?? dka(208, 2298, 6);
        }

        public static string dsh()
        {
            return ajm.djz[209] ?? dka(209, 2304, 3);
        }

        public static string dsi()
        {
            return ajm.djz[210] ?? dka(210, 2307, 7);
        }

        public static string dsj()
        {
            return ajm.djz[211] ?? dka(211, 2314, 3);
        }

        public static string dsk()
        {
            return ajm.djz[212] ?? dka(212, 2317, 2);
        }

        public static string dsl()
        {
            return ajm.djz[213] ?? dka(213, 2319, 8);
        }

        public static string dsm()
        {
            return ajm.djz[214] ?? dka(214, 2327, 11);
        }

        public static string dsn()
        {
            return ajm.djz[215] ?? dka(215, 2338, 8);
        }

        public static string dso()
        {
            return ajm.djz[216] ?? dka(216, 2346, 8);
        }

        public static string dsq()
        {
            return ajm.djz[217] ?? dka(217, 2354, 9);
        }

        public static string dsr()
        {
            return ajm.djz[218] ?? dka(218, 2363, 7);
        }

        public static string dss()
        {
            return ajm.djz[219] ?? dka(219, 2370, 8);
        }

        public static string dst()
        {
            return ajm.djz[220] ?? dka(220, 2378, 7);
        }

        /// <summary>
        /// Slots 221 to 223 are 26 bytes each, at 2385, 2411 and 2437, reaching 2463.
        /// </summary>
        public static string dsu()
        {
            return ajm.djz[221] ?? dka(221, 2385, 26);
        }

        public static string dsv()
        {
            return ajm.djz[222] ?? dka(222, 2411, 26);
        }

        public static string dsw()
        {
            return ajm.djz[223] ?? dka(223, 2437, 26);
        }

        public static string dsx()
        {
            return ajm.djz[224] ?? dka(224, 2463, 4);
        }

        public static string dsy()
        {
            return ajm.djz[225] ?? dka(225, 2467, 4);
        }

        public static string dsz()
        {
            return ajm.djz[226] ?? dka(226, 2471, 5);
        }

        public static string dta()
        {
            return ajm.djz[227] ?? dka(227, 2476, 3);
        }

        public static string dtb()
        {
            return ajm.djz[228] ?? dka(228, 2479, 8);
        }

        public static string dtc()
        {
            return ajm.djz[229] ?? dka(229, 2487, 8);
        }

        public static string dtd()
        {
            return ajm.djz[230] ?? dka(230, 2495, 8);
        }

        public static string dte()
        {
            return ajm.djz[231] ?? dka(231, 2503, 9);
        }

        public static string dtf()
        {
            return ajm.djz[232] ?? dka(232, 2512, 12);
        }

        public static string dtg()
        {
            return ajm.djz[233] ?? dka(233, 2524, 12);
        }

        public static string dth()
        {
            return ajm.djz[234] ?? dka(234, 2536, 9);
        }

        public static string dti()
        {
            return ajm.djz[235] ?? dka(235, 2545, 7);
        }

        public static string dtj()
        {
            return ajm.djz[236] ?? dka(236, 2552, 6);
        }

        /// <summary>
        /// Six 26-byte slots in a row, 237 to 242, cover 2558 to 2713; 2558 + 6 × 26 = 2714, where
        /// slot 243 starts.
        /// </summary>
        public static string dtk()
        {
            return ajm.djz[237] ?? dka(237, 2558, 26);
        }

        public static string dtl()
        {
            return ajm.djz[238] ?? dka(238, 2584, 26);
        }

        public static string dtm()
        {
            return ajm.djz[239] ?? dka(239, 2610, 26);
        }

        public static string dtn()
        {
            return ajm.djz[240] ?? dka(240, 2636, 26);
        }

        public static string dto()
        {
            return ajm.djz[241] ?? dka(241, 2662, 26);
        }

        public static string dtq()
        {
            return ajm.djz[242] ?? dka(242, 2688, 26);
        }

        /// <summary>
        /// Slots 243 and 244 are 27 bytes each: 2714 + 27 = 2741 and 2741 + 27 = 2768.
        /// </summary>
        public static string dtr()
        {
            return ajm.djz[243] ?? dka(243, 2714, 27);
        }

        public static string dts()
        {
            return ajm.djz[244] ?? dka(244, 2741, 27);
        }

        public static string dtt()
        {
            return ajm.djz[245] ?? dka(245, 2768, 8);
        }

        public static string dtu()
        {
            return ajm.djz[246] ?? dka(246, 2776, 32);
        }

        /// <summary>
        /// Slot 247 has the longest range in the table, 68 bytes from 2808, ending at 2876.
        /// GetString allocates a string of up to 68 characters for it on first use.
        /// </summary>
        public static string dtv()
        {
            return ajm.djz[247] ?? dka(247, 2808, 68);
        }

        public static string dtw()
        {
            return ajm.djz[248] ?? dka(248, 2876, 3);
        }

        public static string dtx()
        {
            return ajm.djz[249] ?? dka(249, 2879, 17);
        }

        /// <summary>
        /// Slots 250 and 251 are one byte each, at 2896 and 2897.
        /// </summary>
        public static string dty()
        {
            return ajm.djz[250] ?? dka(250, 2896, 1);
        }

        public static string dtz()
        {
            return ajm.djz[251] ?? dka(251, 2897, 1);
        }

        public static string dua()
        {
            return ajm.djz[252] ?? dka(252, 2898, 23);
        }

        public static string dub()
        {
            return ajm.djz[253] ?? dka(253, 2921, 3);
        }

        /// <summary>
        /// A run of short ranges: one byte at 2924, then two bytes at 2925 and two at 2927, with
        /// slot 257 starting at 2929.
        /// </summary>
        public static string duc()
        {
            return ajm.djz[254] ?? dka(254, 2924, 1);
        }

        public static string dud()
        {
            return ajm.djz[255] ?? dka(255, 2925, 2);
        }

        public static string due()
        {
            return ajm.djz[256] ?? dka(256, 2927, 2);
        }

        /// <summary>
        /// Slots 257 and 258 are 23 bytes each (2929 and 2952); slot 259 then takes 24 bytes from
        /// 2975, ending at 2999.
        /// </summary>
        public static string duf()
        {
            return ajm.djz[257] ?? dka(257, 2929, 23);
        }

        public static string dug()
        {
            return ajm.djz[258] ?? dka(258, 2952, 23);
        }

        public static string duh()
        {
            return ajm.djz[259] ?? dka(259, 2975, 24);
        }

        public static string dui()
        {
            return ajm.djz[260] ?? dka(260, 2999, 25);
        }

        public static string duj()
        {
            return ajm.djz[261] ?? dka(261, 3024, 25);
        }

        public static string duk()
        {
            return ajm.djz[262] ?? dka(262, 3049, 25);
        }

        public static string dul()
        {
            return ajm.djz[263] ?? dka(263, 3074, 21);
        }

        public static string dum()
        {
            return ajm.djz[264] ?? dka(264, 3095, 10);
        }

        public static string dun()
        {
            return ajm.djz[265] ?? dka(265, 3105, 6);
        }

        public static string duo()
        {
            return ajm.djz[266] ?? dka(266, 3111, 10);
        }

        public static string dup()
        {
            return ajm.djz[267] ?? dka(267, 3121, 8);
        }

        public static string duq()
        {
            return ajm.djz[268] ?? dka(268, 3129, 8);
        }

        public static string dur()
        {
            return ajm.djz[269] ?? dka(269, 3137, 13);
        }

        public static string dus()
        {
            return ajm.djz[270] ?? dka(270, 3150, 6);
        }

        public static string dut()
        {
            return ajm.djz[271] ?? dka(271, 3156, 19);
        }

        public static string duu()
        {
            return ajm.djz[272] ?? dka(272, 3175, 15);
        }

        public static string duv()
        {
            return ajm.djz[273] ?? dka(273, 3190, 6);
        }

        public static string duw()
        {
            return ajm.djz[274] ?? dka(274, 3196, 2);
        }

        public static string dux()
        {
            return ajm.djz[275] ?? dka(275, 3198, 6);
        }

        public static string duy()
        {
            return ajm.djz[276] ?? dka(276, 3204, 19);
        }

        public static string duz()
        {
            return ajm.djz[277] ?? dka(277, 3223, 5);
        }

        /// <summary>
        /// 3228 + 47 = 3275; slot 278 is the second-longest range after slot 247.
        /// </summary>
        public static string dva()
        {
            return ajm.djz[278] ?? dka(278, 3228, 47);
        }

        public static string dvb()
        {
            return ajm.djz[279] ?? dka(279, 3275, 13);
        }

        public static string dvc()
        {
            return ajm.djz[280] ?? dka(280, 3288, 18);
        }

        public static string dvd()
        {
            return ajm.djz[281] ?? dka(281, 3306, 8);
        }

        public static string dve()
        {
            return ajm.djz[282] ?? dka(282, 3314, 11);
        }

        public static string dvf()
        {
            return ajm.djz[283] ?? dka(283, 3325, 3);
        }

        public static string dvg()
        {
            return ajm.djz[284] ?? dka(284, 3328, 13);
        }

        public static string dvh()
        {
            return ajm.djz[285] ?? dka(285, 3341, 8);
        }

        public static string dvi()
        {
            return ajm.djz[286] ?? dka(286, 3349, 7);
        }

        public static string dvj()
        {
            return ajm.djz[287] ?? dka(287, 3356, 8);
        }

        public static string dvk()
        {
            return ajm.djz[288] ?? dka(288, 3364, 10);
        }

        public static string dvl()
        {
            return ajm.djz[289] ?? dka(289, 3374, 14);
        }

        public static string dvm()
        {
            return ajm.djz[290] ?? dka(290, 3388, 14);
        }

        public static string dvn()
        {
            return ajm.djz[291] ?? dka(291, 3402, 15);
        }

        /// <summary>
        /// Slot 292 is 43 bytes from 3417, and slot 294 further on is 46 bytes from 3468, ending at
        /// 3514.
        /// </summary>
        public static string dvo()
        {
            return ajm.djz[292] ?? dka(292, 3417, 43);
        }

        public static string dvp()
        {
            return ajm.djz[293] ?? dka(293, 3460, 8);
        }

        public static string dvq()
        {
            return ajm.djz[294] ?? dka(294, 3468, 46);
        }

        public static string dvr()
        {
            return ajm.djz[295] ?? dka(295, 3514, 9);
        }

        public static string dvs()
        {
            return ajm.djz[296] ?? dka(296, 3523, 12);
        }

        public static string dvt()
        {
            return ajm.djz[297] ?? dka(297, 3535, 28);
        }

        public static string dvu()
        {
            return ajm.djz[298] ?? dka(298, 3563, 4);
        }

        public static string dvv()
        {
            return ajm.djz[299] ?? dka(299, 3567, 9);
        }

        public static string dvw()
        {
            return ajm.djz[300] ?? dka(300, 3576, 6);
        }

        public static string dvx()
        {
            return ajm.djz[301] ?? dka(301, 3582, 9);
        }

        public static string dvy()
        {
            return ajm.djz[302] ?? dka(302, 3591, 2);
        }

        public static string dvz()
        {
            return ajm.djz[303] ?? dka(303, 3593, 6);
        }

        public static string dwa()
        {
            return ajm.djz[304] ?? dka(304, 3599, 9);
        }

        public static string dwb()
        {
            return ajm.djz[305] ?? dka(305, 3608, 10);
        }

        /// <summary>
        /// 54 bytes from 3618 end at 3672; slots 306, 9 and 247 are the only ranges longer than 53
        /// bytes.
        /// </summary>
        public static string dwc()
        {
            return ajm.djz[306] ?? dka(306, 3618, 54);
        }

        public static string dwd()
        {
            return ajm.djz[307] ?? dka(307, 3672, 28);
        }

        public static string dwe()
        {
            return ajm.djz[308] ?? dka(308, 3700, 27);
        }

        public static string dwf()
        {
            return ajm.djz[309] ?? dka(309, 3727, 9);
        }

        public static string dwg()
        {
            return ajm.djz[310] ?? dka(310, 3736, 18);
        }

        public static string dwh()
        {
            return ajm.djz[311] ?? dka(311, 3754, 9);
        }

        public static string dwi()
        {
            return ajm.djz[312] ?? dka(312, 3763, 15);
        }

        public static string dwj()
        {
            return ajm.djz[313] ?? dka(313, 3778, 16);
        }

        public static string dwk()
        {
            return ajm.djz[314] ?? dka(314, 3794, 9);
        }

        public static string dwl()
        {
            return ajm.djz[315] ?? dka(315, 3803, 13);
        }

        public static string dwm()
        {
            return ajm.djz[316] ?? dka(316, 3816, 8);
        }

        /// <summary>
        /// From slot 317 on, 16-byte and 8-byte ranges alternate: 3824 + 16 = 3840, then 3840 + 8 =
        /// 3848, then 3848 + 16 = 3864.
        /// </summary>
        public static string dwn()
        {
            return ajm.djz[317] ?? dka(317, 3824, 16);
        }

        public static string dwo()
        {
            return ajm.djz[318] ?? dka(318, 3840, 8);
        }

        public static string dwp()
        {
            return ajm.djz[319] ?? dka(319, 3848, 16);
        }

        public static string dwq()
        {
            return ajm.djz[320] ?? dka(320, 3864, 8);
        }

        public static string dwr()
        {
            return ajm.djz[321] ?? dka(321, 3872, 16);
        }

        public static string dws()
        {
            return ajm.djz[322] ?? dka(322, 3888, 15);
        }

        /// <summary>
        /// Slots 323 to 327 are five 16-byte ranges, 3903 to 3982; 3903 + 5 × 16 = 3983 starts slot
        /// 328.
        /// </summary>
        public static string dwt()
        {
            return ajm.djz[323] ?? dka(323, 3903, 16);
        }

        public static string dwu()
        {
            return ajm.djz[324] ?? dka(324, 3919, 16);
        }

        public static string dwv()
        {
            return ajm.djz[325] ?? dka(325, 3935, 16);
        }

        public static string dww()
        {
            return ajm.djz[326] ?? dka(326, 3951, 16);
        }

        public static string dwx()
        {
            return ajm.djz[327] ?? dka(327, 3967, 16);
        }

        public static string dwy()
        {
            return ajm.djz[328] ?? dka(328, 3983, 9);
        }

        public static string dwz()
        {
            return ajm.djz[329] ?? dka(329, 3992, 8);
        }

        public static string dxa()
        {
            return ajm.djz[330] ?? dka(330, 4000, 16);
        }

        public static string dxb()
        {
            return ajm.djz[331] ?? dka(331, 4016, 8);
        }

        public static string dxc()
        {
            return ajm.djz[332] ?? dka(332, 4024, 16);
        }

        public static string dxd()
        {
            return ajm.djz[333] ?? dka(333, 4040, 8);
        }

        public static string dxe()
        {
            return ajm.djz[334] ?? dka(334, 4048, 16);
        }

        /// <summary>
        /// dxe then dxg in the names, but slots 334 and 335 are adjacent: 4048 + 16 = 4064.
        /// </summary>
        public static string dxg()
        {
            return ajm.djz[335] ?? dka(335, 4064, 9);
        }

        public static string dxh()
        {
            return ajm.djz[336] ?? dka(336, 4073, 11);
        }

        public static string dxi()
        {
            return ajm.djz[337] ?? dka(337, 4084, 11);
        }

        public static string dxj()
        {
            return ajm.djz[338] ?? dka(338, 4095, 8);
        }

        public static string dxk()
        {
            return ajm.djz[339] ?? dka(339, 4103, 13);
        }

        public static string dxl()
        {
            return ajm.djz[340] ?? dka(340, 4116, 9);
        }

        public static string dxm()
        {
            return ajm.djz[341] ?? dka(341, 4125, 6);
        }

        public static string dxn()
        {
            return ajm.djz[342] ?? dka(342, 4131, 15);
        }

        public static string dxo()
        {
            return ajm.djz[343] ?? dka(343, 4146, 15);
        }

        public static string dxp()
        {
            return ajm.djz[344] ?? dka(344, 4161, 8);
        }

        public static string dxq()
        {
            return ajm.djz[345] ?? dka(345, 4169, 9);
        }

        public static string dxr()
        {
            return ajm.djz[346] ?? dka(346, 4178, 15);
        }

        /// <summary>
        /// Slots 347 to 349 are 16 bytes each, 4193, 4209 and 4225, with slot 350 at 4241.
        /// </summary>
        public static string dxs()
        {
            return ajm.djz[347] ?? dka(347, 4193, 16);
        }

        public static string dxt()
        {
            return ajm.djz[348] ?? dka(348, 4209, 16);
        }

        public static string dxu()
        {
            return ajm.djz[349] ?? dka(349, 4225, 16);
        }

        public static string dxv()
        {
            return ajm.djz[350] ?? dka(350, 4241, 8);
        }

        public static string dxw()
        {
            return ajm.djz[351] ?? dka(351, 4249, 7);
        }

        public static string dxx()
        {
            return ajm.djz[352] ?? dka(352, 4256, 8);
        }

        public static string dxy()
        {
            return ajm.djz[353] ?? dka(353, 4264, 6);
        }

        public static string dxz()
        {
            return ajm.djz[354] ?? dka(354, 4270, 6);
        }

        public static string dya()
        {
            return ajm.djz[355] ?? dka(355, 4276, 8);
        }

        public static string dyb()
        {
            return ajm.djz[356] ?? dka(356, 4284, 10);
        }

        public static string dyc()
        {
            return ajm.djz[357] ?? dka(357, 4294, 5);
        }

        public static string dyd()
        {
            return ajm.djz[358] ?? dka(358, 4299, 6);
        }

        public static string dye()
        {
            return ajm.djz[359] ?? dka(359, 4305, 8);
        }

        public static string dyf()
        {
            return ajm.djz[360] ?? dka(360, 4313, 8);
        }

        public static string dyg()
        {
            return ajm.djz[361] ?? dka(361, 4321, 10);
        }

        public static string dyh()
        {
            return ajm.djz[362] ?? dka(362, 4331, 5);
        }

        public static string dyi()
        {
            return ajm.djz[363] ?? dka(363, 4336, 8);
        }

        public static string dyj()
        {
            return ajm.djz[364] ?? dka(364, 4344, 7);
        }

        public static string dyk()
        {
            return ajm.djz[365] ?? dka(365, 4351, 12);
        }

        /// <summary>
        /// Slots 366 and 368 are 20 bytes each and slots 365 and 367 are 12 each, alternating from
        /// 4351 up to 4415.
        /// </summary>
        public static string dyl()
        {
            return ajm.djz[366] ?? dka(366, 4363, 20);
        }

        public static string dym()
        {
            return ajm.djz[367] ?? dka(367, 4383, 12);
        }

        public static string dyn()
        {
            return ajm.djz[368] ?? dka(368, 4395, 20);
        }

        /// <summary>
        /// The last slot, 369, spans 4415 to 4424, so djy must hold at least 4425 bytes or this
        /// call throws ArgumentOutOfRangeException.
        /// </summary>
        public static string dyo()
        {
            return ajm.djz[369] ?? dka(369, 4415, 10);
        }

        /// <summary>
        /// The UTF-8 source bytes for every slot. Nothing in this class assigns it, so it stays
        /// null until set. A null buffer makes the first uncached accessor throw
        /// ArgumentNullException from GetString. Because it is internal and mutable, changing its
        /// contents after a slot is cached has no effect on that slot, while uncached slots will
        /// decode the new bytes.
        /// </summary>
        internal static byte[] djy;

        /// <summary>
        /// The cache, indexed by slot number. It needs at least 370 elements for indices 0 to 369,
        /// and every element should start null so each accessor decodes on first use. Any non-null
        /// entry placed here is returned unchanged, and resetting an entry to null makes the next
        /// call decode that range again.
        /// </summary>
        internal static string[] djz;
    }
}
