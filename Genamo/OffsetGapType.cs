namespace DALVEREX.Genamo
{
	/// <summary>
	/// How an offset fills the gap that opens at an outer corner: a round arc, the two edges
	/// extended until they meet (Extended, with a limit), or a flat cut (Square).
	/// </summary>
	public enum OffsetGapType
	{
		Round,
		Extended,
		Square,
		Fillet = Round,
		Rounded = Round,
		ROUND = Round,
		Miter = Extended,
		Extend = Extended,
		Chamfer = Square,
		SquareOffset = Square,
	}
}
