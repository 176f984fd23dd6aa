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
		Rounded = Round,
		ROUND = Round,
		Fillet = Round,
		jtRound = Round,
		Circle = Round,
		Circular = Round,
		Arc = Round,
		Radius = Round,
		Radial = Round,
		RoundedBulge = Round,
		Revolve = Round,
		OpenRounded = Round,
		JoinArc = Round,
		CORNER_RADIUS = Round,
		Extend = Extended,
		Miter = Extended,
		MiterAndVoid = Extended,
		Standard = Extended,
		Linear = Extended,
		NoGap = Extended,
		None = Extended,
		SquareOffset = Square,
		OffsetSquare = Square,
		Chamfer = Square,
		OffsetExtendFlat = Square,
		OGT_SquareExtend = Square,
	}
}
