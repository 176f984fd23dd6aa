/*
 * Converts between strings and integers in bases up to 36, using digits and then letters; parsing
 * accepts either letter case, and formatting writes uppercase.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVEREX.DORROTRA.Lock
{
    internal static class StringBase
    {
        /// <summary>
        /// Maps 0-9 to 0-9 and a-z or A-Z to 10-35; any other character gives false with res set to
        /// 0.
        /// </summary>
        internal static bool CharNumberValue (char c, out int res)
        {
	        if (c >= '0' && c <= '9') {
		        res = c - '0' + 0;
		        return true;
	        }
	        if (c >= 'a' && c <= 'z') {
		        res = c - 'a' + 10;
		        return true;
	        }
	        if (c >= 'A' && c <= 'Z') {
		        res = c - 'A' + 10;
		        return true;
	        }
	        res = 0;
	        return false;
        }

        /// <summary>
        /// Folds digits left to right as res*radix+digit, so "1F" in base 16 gives 1 and then 31.
        /// It fails on any digit not below radix, and an empty string gives true with 0.
        /// </summary>
        public static bool StringToIntBase(String str, int radix, out int res)
        {
            int lCount = 0;
	        int lTmp;
	        int lLength = str.Length;
	        res = 0;
	        while (lCount < lLength) {
		        if(!CharNumberValue(str[lCount], out lTmp)||lTmp >= radix)
			        return false;
		        res = res * radix + lTmp;

                ++lCount;
	        }
	        return true;
        }

        private static char DigitToChar(long digit)
        {
            if (digit < 10)
                return (char)('0' + digit);
            else if (digit < 10 + 26)
                return (char)('A' + (digit - 10));
            else
                return '?';
        }

        /// <summary>
        /// Collects remainders least significant first, then reverses them: 31 in base 16 gives F,
        /// then 1, then "1F". Zero yields "0", and a digit of 36 or more becomes '?'.
        /// </summary>
        internal static String IntToStringRadix(long i, long radix)
        {
            List<char> lTmp = new List<char>();
            while (i != 0)
            {
                lTmp.Add(DigitToChar(i % radix));
                i /= radix;
            }

            if (lTmp.Count == 0)
            {
                lTmp.Add('0');
            }

            lTmp.Reverse();
            string lResult = new string(lTmp.ToArray());

            return lResult;
        }
    }
}
