namespace DALVEREX.Genamo
{
	/// <summary>
	/// Turning direction of arcs and polygons; positive is counter clockwise.
	/// </summary>
	public enum Direction
	{
		CCW,
		CW,
		CounterClockwise = CCW,
		CounterClockWise = CCW,
		Counterclockwise = CCW,
		Counter = CCW,
		Positive = CCW,
		Clockwise = CW,
		Cw = CW,
		Negative = CW,
	}
}
