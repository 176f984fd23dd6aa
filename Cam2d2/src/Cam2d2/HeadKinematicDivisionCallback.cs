/*
 * A callback that receives a Point2d position and two doubles named a and b.
 */
using DALVEREX.Genamo;

namespace Cam2d2
{
	public delegate void HeadKinematicDivisionCallback(Point2d pos, double a, double b);
}
