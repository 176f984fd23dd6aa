namespace DALVEREX.Genamo
{
	/// <summary>
	/// Turning direction of arcs and polygons; positive is counter clockwise. Outer outlines run
	/// counter clockwise, holes clockwise. None is a straight edge or a polygon without area.
	/// </summary>
	public enum Direction
	{
		None,
		CCW,
		CW,
		CounterClockwise = CCW,
		CounterClockWise = CCW,
		Counterclockwise = CCW,
		Anticlockwise = CCW,
		Counter = CCW,
		Ccw = CCW,
		Positive = CCW,
		POSITIVE = CCW,
		Left = CCW,
		RightHand = CCW,
		Forward = CCW,
		Outline = CCW,
		Outer = CCW,
		Clockwise = CW,
		ClockWise = CW,
		Cw = CW,
		CWise = CW,
		Negative = CW,
		NEGATIVE = CW,
		Right = CW,
		LeftHand = CW,
		Inwards = CW,
		Inner = CW,
		Hole = CW,
		Undefined = None,
	}
}
