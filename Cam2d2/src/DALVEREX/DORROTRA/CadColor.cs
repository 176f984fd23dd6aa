/*
 * Named integer color codes, with seven fixed colors numbered 1 to 7 and three special codes from
 * 256 to 258.
 */
namespace DALVEREX.DORROTRA
{
public class CadColor
	{
		public const int Red = 1;
		public const int Yellow = 2;
		public const int Green = 3;
		public const int Cyan = 4;
		public const int Blue = 5;
		public const int Magenta = 6;
		public const int Foreground = 7;
		public const int ByLayer = 256;
		public const int ByBlock = 257;
		public const int CurrentColor = 258;
	}
}
