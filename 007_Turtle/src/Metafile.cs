using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security;

namespace Turtle {
	public delegate void ArcCallback (double x0, double y0, double x1, double y1, double bulge);

	public delegate void BezierCallback (double x1, double y1,
									double x2, double y2,
									double x3, double y3,
									double x4, double y4);

	public delegate void FlattenCallback (double x, double y, FlattenPathOp op);

	public delegate void LineCallback (double x0, double y0, double x1, double y1);

	public enum FlattenPathOp {
		MoveTo,
		LineTo,
		Close,
	}

	/// <summary>
	/// Bits combine, so Cross | Circle is 34. HasFlag(None) is always true, so test None by
	/// comparing to 0.
	/// </summary>
	[Flags]
	public enum MarkType {
		None = 0,
		LargeCross = 1 << 0,
		Cross = 1 << 1,
		DiagonalCross = 1 << 2,
		Slit = 1 << 3,
		Pixel = 1 << 4,
		Circle = 1 << 5,
		Triangle = 1 << 6,
		Diamond = 1 << 7,
		Rectangle = 1 << 8,
		FilledRectangle = 1 << 9,
		Roof = 1 << 10,
		Floor = 1 << 11,
		Perpendicular = 1 << 12,
		Ellipsis = 1 << 13,
		SquareCorners = 1 << 14,
		LShapedCorners = 1 << 15,
		TriangleMidpoint = 1 << 16,
		NSEWMidpoints = 1 << 17,
		DiamondMidpoint = 1 << 18,
		Diagonals = 1 << 19,
		CircleCorners = 1 << 20,
		CrossCenter = 1 << 21,
		SquareMidpoints = 1 << 22,
		HalfCircleWithCorner = 1 << 23,
		WarningMark = 1 << 24,
		Annulus = 1 << 25,
		Star5 = 1 << 26,
		Star6 = 1 << 27,
		// The names the CAD files use for the plain marks.
		Nothing = None,
		Dot = Pixel,
		Plus = Cross,
		x = DiagonalCross,
		Square = Rectangle,
		// The names the CAM module uses.
		Box = Rectangle,
		Star = Star5,
		Circle2 = Annulus,
		Asterisk = Cross | DiagonalCross,
		BallCross = Circle | Cross,
	}

	public enum HitTestMode {
		CrossingBox,
		WindowBox,
		CrossingPoly,
		WindowPoly,
		Fence,
		BoundBox,
		Crossing,
		Window,
	}

	/// <summary>
	/// Flags combine, so NoColorChange | NoOpacityChange is 3; None has no bit set.
	/// </summary>
	[Flags]
	public enum MetafilePlayFlags {
		None = 0,
		NoColorChange = 1 << 0,
		NoOpacityChange = 1 << 1,
		NoLineStyleChange = 1 << 2,
		NoFillStyleChange = 1 << 3,
		/// <summary>Plays in the target's color and opacity (a ghost or selected preview).</summary>
		Ghost = NoColorChange | NoOpacityChange,
	}

	internal interface IMetafileRecord {
		void Play(Painter target, MetafilePlayFlags flags);
	}
}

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

	/// <summary>
	/// A painter that draws nothing but hands every line, filled outline, pixel and picture (in
	/// screen coordinates) to a PictureHitTest.
	/// </summary>
	public class PainterHitTest : Painter
	{
		readonly PictureHitTest ht;

		public PainterHitTest(PictureHitTest ht)
		{
			this.ht = ht;
		}

		public override int Width { get { return ht.Width; } }
		public override int Height { get { return ht.Height; } }

		public override void SetPixel(int x, int y, int rgb)
		{
			ht.AddPoint(x, y);
		}

		public override int GetPixel(int x, int y)
		{
			return 0;
		}

		public override void Clear(int rgb)
		{
		}

		public override void DrawLine(double x1, double y1, double x2, double y2)
		{
			ht.AddSegment(x1, y1, x2, y2);
		}

		public override void FillPath(GFXPath path)
		{
			double sx = 0, sy = 0, px = 0, py = 0;
			path.Flatten(0.5, delegate (double x, double y, FlattenPathOp op)
			{
				if (op == FlattenPathOp.MoveTo)
				{
					sx = px = x; sy = py = y;
				}
				else if (op == FlattenPathOp.LineTo)
				{
					ht.AddSegment(px, py, x, y);
					px = x; py = y;
				}
				else
				{
					ht.AddSegment(px, py, sx, sy);
					px = sx; py = sy;
				}
			});
		}

		void Box(double x1, double y1, double x2, double y2)
		{
			ht.AddSegment(x1, y1, x2, y1);
			ht.AddSegment(x2, y1, x2, y2);
			ht.AddSegment(x2, y2, x1, y2);
			ht.AddSegment(x1, y2, x1, y1);
		}

		public override void DrawPicture(Picture p, double x, double y)
		{
			Box(x, y, x + p.Width, y + p.Height);
		}

		public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
		{
			Box(dst_x, dst_y, dst_x + dst_w, dst_y + dst_h);
		}

		public override Picture CreatePictureFromSize(int width, int height)
		{
			return new SoftPicture(width, height);
		}

		public override Picture CreatePictureFromSoftPicture(SoftPicture img)
		{
			return img;
		}

		public override void Dispose()
		{
		}
	}
}
