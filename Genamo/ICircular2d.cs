namespace DALVEREX.Genamo
{
	/// <summary>
	/// Geometry on a circle: circles and arcs.
	/// </summary>
	public interface ICircular2d
	{
		Point2d Center { get; }
		double Radius { get; }
	}
}
