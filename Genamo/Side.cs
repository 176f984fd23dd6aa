namespace DALVEREX.Genamo
{
	/// <summary>
	/// Which side of a directed line a point lies on, looking along the line.
	/// </summary>
	public enum Side
	{
		Left,
		Right,
		On,
	}
}
