/*
 * Holds tool repeat settings; the defaults are one tool, zero spacing and the +x direction.
 */
using DALVEREX.Genamo;

namespace DALVEREX.Nest;

public class ToolSetup
{
	public int MinQty;

	public int MaxQty;

	public double MinDist;

	public double MaxDist;

	public Vector2d Direction;

	public ToolSetup()
	{
		MinQty = 1;
		MaxQty = 1;
		MinDist = 0.0;
		MaxDist = 0.0;
		Direction = new Vector2d(1.0, 0.0);
	}
}
