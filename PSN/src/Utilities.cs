/*
 * Converts between non-negative integers and digit strings in bases up to 36, where letters of
 * either case stand for digits 10 to 35.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace PSN
{
	static class Utilities
	{
		#region Integer related utilities
		internal static bool CharNumberValue(char c, out int res)
		{
			if ((c >= '0') && (c <= '9')) { res = c - '0'; return true; }
			if ((c >= 'a') && (c <= 'z')) { res = c - 'a' + 10; return true; }
			if ((c >= 'A') && (c <= 'Z')) { res = c - 'A' + 10; return true; }
			res = 0;
			return false;
		}

		public static bool StringToIntBase(string str, int radix, out int res)
		{
			int i = 0;
			int j = str.Length;
			res = 0;
			while (i < j)
			{
				int value;
				// Any character outside 0-9, a-z and A-Z, or a digit not below radix, rejects the
				// whole string; "1F" in radix 16 gives 1*16+15 = 31. An empty string returns true
				// with 0, and overflow is not detected.
				if (!CharNumberValue(str[i], out value) || value >= radix) return false;
				res = res * radix + value;
				i++;
			}
			return true;
		}

		private static char DigitToChar(uint digit)
		{
			if (digit < 10) return (char)('0' + digit); // yea, do it ugly...
			if (digit < 37) return (char)('A' + (digit - 10));
			return '?';
		}

		internal static char[] IntToStringRadix(uint i, uint radix)
		{
			// apparently, BCL does not provide this method
			List<char> res = new List<char>();
			// Digits come out least significant first, so the list is reversed at the end: 10 in
			// radix 2 collects 0,1,0,1 and returns 1010.
			for (; i != 0; i /= radix)
			{
				res.Add(DigitToChar((i % radix)));
			}
			// special case, for i = 0
			if (res.Count == 0) res.Add('0');
			res.Reverse();
			return res.ToArray();
		}
		#endregion
	}

	public enum PathPointType
	{
		None,
		LineTo,
		CurveTo,
		CurveCtrl,
	}
}
