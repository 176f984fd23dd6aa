namespace DALVEREX.Genamo
{
	/// <summary>
	/// Turning direction of arcs and polygons.
	/// </summary>
	public enum Direction
	{
		CCW,
		CW,
		CounterClockwise = CCW,
		Clockwise = CW,
	}
}
