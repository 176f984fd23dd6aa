namespace Turtle
{
	using System.Collections.Generic;

	/// <summary>
	/// Tells whether what an object draws (through a PainterHitTest, in screen coordinates) meets
	/// an area or a fence. Crossing modes (and BoundBox, the crossing of a box): any drawn piece
	/// inside the area or crossing its border. Window modes: something drawn and all of it inside.
	/// Fence: a drawn piece crosses the fence line; FenceParameter tells where along the fence the
	/// first crossing is (edge index plus the fraction along that edge).
	/// </summary>
	public class PictureHitTest
	{
		readonly HitTestMode mode;
		readonly List<double[]> pts = new List<double[]>();
		readonly int width, height;
		bool any, inside, outside, crossed;
		double fence;

		public object CurrentObject;
		public bool HitFound;
		public double FenceParameter;

		public PictureHitTest(HitTestMode mode, List<Point2i> poly, int width, int height)
		{
			this.mode = mode;
			this.width = width;
			this.height = height;
			foreach (Point2i p in poly)
				pts.Add(new double[] { p.X, p.Y });
		}

		public PictureHitTest(HitTestMode mode, Rectangle2i box, int width, int height)
			: this(mode, new List<Point2i> { new Point2i(box.XMin, box.YMin), new Point2i(box.XMax, box.YMin), new Point2i(box.XMax, box.YMax), new Point2i(box.XMin, box.YMax) }, width, height)
		{
		}

		bool IsFence { get { return mode == HitTestMode.Fence; } }
		bool IsWindow { get { return mode == HitTestMode.Window || mode == HitTestMode.WindowBox || mode == HitTestMode.WindowPoly; } }

		public void BeginObject(object o)
		{
			CurrentObject = o;
			any = inside = outside = crossed = false;
			fence = double.MaxValue;
			HitFound = false;
		}

		public void EndObject()
		{
			if (IsFence)
			{
				HitFound = crossed;
				FenceParameter = fence;
			}
			else if (IsWindow)
				HitFound = any && !outside && !crossed;
			else
				HitFound = inside || crossed;
			CurrentObject = null;
		}

		public void AddPoint(double x, double y)
		{
			AddSegment(x, y, x, y);
		}

		public void AddSegment(double x1, double y1, double x2, double y2)
		{
			any = true;
			int n = pts.Count;
			int edges = IsFence ? n - 1 : n;
			for (int i = 0; i < edges; i++)
			{
				double[] a = pts[i], b = pts[(i + 1) % n];
				double t;
				if (Cross(a[0], a[1], b[0], b[1], x1, y1, x2, y2, out t))
				{
					crossed = true;
					if (IsFence && i + t < fence)
						fence = i + t;
				}
			}
			if (!IsFence)
			{
				bool in1 = Inside(x1, y1), in2 = Inside(x2, y2);
				if (in1 || in2) inside = true;
				if (!in1 || !in2) outside = true;
			}
		}

		bool Inside(double x, double y)
		{
			bool r = false;
			for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
			{
				double[] a = pts[i], b = pts[j];
				if ((a[1] > y) != (b[1] > y) && x < (b[0] - a[0]) * (y - a[1]) / (b[1] - a[1]) + a[0])
					r = !r;
			}
			return r;
		}

		/// <summary>Whether the segments a-b and c-d meet; t is where along a-b.</summary>
		static bool Cross(double ax, double ay, double bx, double by, double cx, double cy, double dx, double dy, out double t)
		{
			t = 0;
			double rx = bx - ax, ry = by - ay, sx = dx - cx, sy = dy - cy;
			double den = rx * sy - ry * sx;
			if (den == 0)
				return false;
			t = ((cx - ax) * sy - (cy - ay) * sx) / den;
			double u = ((cx - ax) * ry - (cy - ay) * rx) / den;
			return t >= 0 && t <= 1 && u >= 0 && u <= 1;
		}

		public int Width { get { return width; } }
		public int Height { get { return height; } }
	}
}
