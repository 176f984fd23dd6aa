namespace DALVEREX.Genamo
{
	/// <summary>
	/// Which side of a directed line a point lies on, looking along the line. For a counter
	/// clockwise outline the left is the inside; for monotone arcs Left is the side of the smaller
	/// coordinate (Bottom for an arc monotone in x).
	/// </summary>
	public enum Side
	{
		Left,
		Right,
		On,
		LEFT = Left,
		LINKS = Left,
		_Left = Left,
		RIGHT = Right,
		Inside = Left,
		Outside = Right,
		Negative = Right,
		Bottom = Left,
		Top = Right,
		Center = On,
		Zero = On,
		None = On,
		Collinear = On,
		COLINEAR = On,
	}
}
