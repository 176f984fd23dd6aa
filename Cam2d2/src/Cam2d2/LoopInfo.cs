using DALVEREX.Genamo;

namespace Cam2d2
{
	/// <summary>
	/// A loop stored on a cut: the corner where it goes and its radius (0 means no loop).
	/// </summary>
	public class LoopInfo
	{
		public double Radius;
		public Point2d Pos;

		public LoopInfo(double radius, Point2d pos)
		{
			Radius = radius;
			Pos = pos;
		}

		public LoopInfo(LoopInfo tocopy)
		{
			Radius = tocopy.Radius;
			Pos = new Point2d(tocopy.Pos);
		}
	}
}
