namespace DALVEREX.Genamo
{
	/// <summary>
	/// How curves become straight segments: Arc divides each arc into equal steps within the
	/// tolerance; Adaptive does the same but keeps straight edges as they are; Extended also
	/// keeps the chord points off the curve so the polygon encloses it.
	/// </summary>
	public enum FlattenMode
	{
		Arc,
		Adaptive,
		Extended,
	}
}
