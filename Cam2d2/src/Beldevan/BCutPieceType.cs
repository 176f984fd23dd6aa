/*
 * Cut piece kinds; NONE is listed last, so the default value is PART.
 */
namespace Beldevan
{
	public enum BCutPieceType
	{
		PART,
		SHAPEPART,
		LARGE,
		SMALL,
		SUCTION,
		SUCTION2,
		NONE
	}
}
