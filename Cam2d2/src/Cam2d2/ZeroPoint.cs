/*
 * A 3D point that records whether it is treated as 2D. The constructors that take two coordinates
 * or a Point2d set z to 0 and mark it 2D, while the three-coordinate constructor clears the flag.
 * Format uses the flag to print either x,y or all three coordinates.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
	public class ZeroPoint : Point3d
	{
		private bool is2d;

		public ZeroPoint():base(0,0,0)
		{
			is2d = true;
		}

		public ZeroPoint(ZeroPoint toCopy):base(toCopy)
		{
			is2d = toCopy.is2d;
		}

		public ZeroPoint(double x,double y):base(x,y,0)
		{
			is2d = true;
		}

		public ZeroPoint(Point2d pos):base(pos.x,pos.y,0)
		{
			is2d = true;
		}

		public ZeroPoint(double x,double y,double z):base(x,y,z)
		{
			is2d = false;
		}
		
		public bool Is2d
		{
			set
			{
				is2d = value;
			}
			get
			{
				return is2d;
			}
		}

		public string Format(Drawing drw)
		{
			if (is2d)
				return DALVEREX.DORROTRA.Format.PointToString(drw,new Point2d(x,y),false);
			
			return DALVEREX.DORROTRA.Format.PointToString(drw,this,false);
		}

		public Point2d As2dPoint()
		{
			return new Point2d(x,y);
		}
		
		/// <summary>
		/// Only x and y go through the 2D matrix, and z keeps its value.
		/// </summary>
		public void Transform(Matrix2d mat)
		{
			Point2d tempPoint = new Point2d(x,y);
			tempPoint.Transform(mat);
			x = tempPoint.x;
			y = tempPoint.y;
		}
		

	}
}
