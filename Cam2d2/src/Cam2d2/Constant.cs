using System;

namespace Cam2d2
{
	/// <summary>
	/// Characters the CAM commands put around and between the texts they write.
	/// </summary>
	internal static class Constant
	{
		public const string DOUBLE_QUOTE_STRING = "\"";
		public static readonly string Nl = Environment.NewLine;
	}
}
