/*
 * Turns drawing into geometry for hit testing: each call is reduced to line segments, or to a
 * single point for SetPixel, and passed on to the wrapped PictureHitTest, whose size it also
 * reports. Colors are ignored, reads give 0 and clears do nothing. New pictures are plain
 * SoftPictures, so code that builds offscreen images still runs against it.
 */
namespace Turtle
{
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
			// Flattening with a tolerance of 0.5 turns curves into straight steps. sx,sy hold the
			// start of the current subpath and px,py the last point, and any op other than MoveTo
			// or LineTo closes back to sx,sy.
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

		/// <summary>
		/// The rectangle's four edges, so a picture hits along its outline.
		/// </summary>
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
