/*
 * Exposes string values through the nested static classes TVr and TVr.DZr: a run of constants and
 * two methods that return text. It holds no mutable state, so members can be read in any order
 * without setup.
 */
namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class A
	{
		/// <summary>
		/// TVr is declared public, but its enclosing class A is internal, so none of its members
		/// can be reached from another assembly.
		/// </summary>
		public static class TVr
		{
			/// <summary>
			/// Every DW, DX and DY member is a const, so the compiler copies its value into each
			/// place that uses it. A changed value reaches callers only once they are rebuilt.
			/// Being constants, they may also appear where C# demands compile-time values, such as
			/// case labels and attribute arguments.
			/// </summary>
			public const string DWA = "";
			public const string DWB = "";
			public const string DWC = "";
			public const string DWD = "";
			public const string DWE = "";
			public const string DWF = "";
			public const string DWG = "";
			public const string DWH = "";
			public const string DWI = "";
			public const string DWJ = "";
			public const string DWK = "";
			public const string DWL = "";
			public const string DWM = "";
			public const string DWN = "";
			public const string DWO = "";
			public const string DWP = "";
			public const string DWQ = "";
			public const string DWR = "";
			public const string DWS = "";
			public const string DWT = "";
			public const string DWU = "";
			public const string DWV = "";
			public const string DWW = "";
			public const string DWX = "";
			public const string DWY = "";
			public const string DWZ = "";
			public const string DWe = "";
			public const string DWf = "";
			public const string DWg = "";
			public const string DWh = "";
			public const string DWi = "";
			public const string DWj = "";
			public const string DWk = "";
			public const string DWl = "";
			public const string DWm = "";
			public const string DWn = "";
			public const string DWo = "";
			public const string DWp = "";
			public const string DWq = "";
			public const string DWr = "";
			public const string DWs = "";
			public const string DWt = "";
			public const string DWu = "";
			public const string DWv = "";
			public const string DWw = "";
			public const string DWx = "";
			public const string DWy = "";
			public const string DWz = "";
			/// <summary>
			/// The constants are independent of one another; their order in the class carries no
			/// meaning and none is derived from another.
			/// </summary>
			public const string DXa = "";
			public const string DXb = "";
			public const string DXc = "";
			public const string DXd = "";
			public const string DXe = "";
			public const string DXf = "";
			public const string DXg = "";
			public const string DXh = "";
			public const string DXi = "";
			public const string DXj = "";
			public const string DXk = "";
			public const string DXl = "";
			public const string DXm = "";
			public const string DXn = "";
			public const string DXo = "";
			public const string DXp = "";
			public const string DXq = "";
			public const string DXr = "";
			public const string DXs = "";
			public const string DXt = "";
			public const string DXu = "";
			public const string DXv = "";
			public const string DXw = "";
			public const string DXx = "";
			public const string DXy = "";
			public const string DXz = "";
			public const string DYa = "";
			public const string DYb = "";
			public const string DYc = "";
			public const string DYd = "";
			public const string DYe = "";
			public const string DYf = "";
			public const string DYg = "";
			public const string DYh = "";
			public const string DYi = "";
			public const string DYj = "";
			public const string DYk = "";
			public const string DYl = "";
			public const string DYm = "";
			public const string DYn = "";
			public const string DYo = "";
			public const string DYp = "";
			public const string DYq = "";
			public const string DYr = "";
			public const string DYs = "";
			public const string DYt = "";
			public const string DYu = "";
			public const string DYv = "";
			public const string DYw = "";
			/// <summary>
			/// RDr ignores its argument and returns the same result for any p0, including null,
			/// without touching it.
			/// </summary>
			public static string RDr(object p0) => string.Empty;
			public static class DZr
			{
				/// <summary>
				/// JPr ignores both integers, so zero, negative or very large pairs give the same
				/// result and nothing can overflow.
				/// </summary>
				public static string JPr(int p0, int p1) => string.Empty;
			}
		}
	}
}
