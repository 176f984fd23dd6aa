namespace DALVEREX.Genamo
{
	/// <summary>
	/// Anything with a bounding box, as the grids and sweeps take it.
	/// </summary>
	public interface IExtents2d
	{
		Extents2d Extents { get; }
	}
}
