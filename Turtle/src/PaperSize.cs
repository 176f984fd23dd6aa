/*
 * Standard paper sizes as plain ordinals, A0 = 0 through Legal = 7, with no dimensions attached.
 */
using System.Security;

namespace Turtle
{
	public enum PaperSize 
	{
		A0,
		A1,
		A2,
		A3,
		A4,
		A5,
		Letter,
		Legal
	};
}
