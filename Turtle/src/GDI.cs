/*
 * Names for GDI background-mix and brush-style values; BS_HOLLOW and BS_NULL share the value 1, so
 * either name gives the same brush.
 */
using System.Security;

namespace Turtle
{
	internal enum BkMode
	{
		TRANSPARENT = 1,
		OPAQUE = 2
	};
	internal enum BrushStyle
	{
		BS_SOLID = 0,
		BS_HOLLOW = 1,
		BS_NULL = 1,
		BS_HATCHED = 2,
		BS_PATTERN = 3,
		BS_INDEXED = 4,
		BS_DIBPATTERN = 5,
		BS_DIBPATTERNPT = 6,
		BS_PATTERN8X8 = 7,
		BS_DIBPATTERN8X8 = 8,
		BS_MONOPATTERN = 9
	};
}
