namespace DALVEREX.Genamo
{
	/// <summary>
	/// Whether a point is inside an outline or outside it.
	/// </summary>
	public enum Contain
	{
		Inside,
		Outside,
		INSIDE = Inside,
		OUTSIDE = Outside,
	}
}
