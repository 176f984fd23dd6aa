using System;

namespace DALVEREX.Genamo
{
	public class Extents2d : Geometry2d
	{
		double left;
		double right;
		double top;
		double bottom;

		bool valid;

		public Extents2d ()
		{
			valid = false;
			left = top = right = bottom = 0;
		}

		public Extents2d (Extents2d e)
		{
			valid = e.valid;
			left = e.left;
			right = e.right;
			top = e.top;
			bottom = e.bottom;
		}

		public Extents2d (double x1, double y1, double x2, double y2)
		{
			left = Math.Min (x1, x2);
			right = Math.Max (x1, x2);
			bottom = Math.Min (y1, y2);
			top = Math.Max (y1, y2);
			valid = true;
		}

		public Extents2d (Point2d p1, Point2d p2)
		{
			left = Math.Min (p1.x, p2.x);
			right = Math.Max (p1.x, p2.x);
			bottom = Math.Min (p1.y, p2.y);
			top = Math.Max (p1.y, p2.y);
			valid = true;
		}

		public override void Transform (Matrix2d matrix)
		{
			if (!Valid)
				return;

			// Only two corners are transformed. The result is exact for translation, scaling and
			// mirroring, but a rotation other than a multiple of 90 degrees gives a box smaller
			// than the rotated one.
			Point2d p1 = new Point2d (left, bottom);
			Point2d p2 = new Point2d (right, top);

			p1.Transform (matrix);
			p2.Transform (matrix);

			Clear ();

			Append (p1);
			Append (p2);
		}

		public void Append (Point2d p)
		{
			if (valid) {
				if (p.x > right)
					right = p.x;
				if (p.x < left)
					left = p.x;
				if (p.y > top)
					top = p.y;
				if (p.y < bottom)
					bottom = p.y;
			} else {
				left = right = p.x;
				top = bottom = p.y;
				valid = true;
			}
		}

		public void Append (Extents2d e)
		{
			if (e.valid) {
				if (valid) {
					if (e.left < left)
						left = e.Left;
					if (e.right > right)
						right = e.Right;
					if (e.top > top)
						top = e.top;
					if (e.bottom < bottom)
						bottom = e.bottom;
				} else {
					left = e.left;
					right = e.right;
					top = e.top;
					bottom = e.bottom;
					valid = true;
				}
			}
		}

		/// <summary>
		/// The box as a closed counter clockwise polygon from the bottom left corner.
		/// </summary>
		public override Poly2d ToPoly ()
		{
			Poly2d p = new Poly2d ();
			p.Add (left, bottom);
			p.Add (right, bottom);
			p.Add (right, top);
			p.Add (left, top);
			p.Closed = true;
			return p;
		}

		public Point2d BottomLeft
		{
			get { return new Point2d (left, bottom); }
		}

		public Point2d BottomMid
		{
			get { return new Point2d ((left + right) * 0.5, bottom); }
		}

		public Point2d BottomRight
		{
			get { return new Point2d (right, bottom); }
		}

		public Point2d TopLeft
		{
			get { return new Point2d (left, top); }
		}

		public Point2d TopMid
		{
			get { return new Point2d ((left + right) * 0.5, top); }
		}

		public Point2d TopRight
		{
			get { return new Point2d (right, top); }
		}

		public Point2d MidLeft
		{
			get { return new Point2d (left, (top + bottom) * 0.5); }
		}

		public Point2d MidRight
		{
			get { return new Point2d (right, (top + bottom) * 0.5); }
		}

		public double Area
		{
			get { return Width * Height;	}
		}

		public double Length
		{
			get { return Width * 2 + Height * 2; }
		}

		public double Diagonal
		{
			get { return Math.Sqrt (Width * Width + Height * Height); }
		}

		public double Width
		{
			get { return right - left;	}
		}

		public double Height
		{
			get { return top - bottom;	}
		}

		public void Offset (double dist)
		{
			// A negative dist shrinks the box. The limit of -Width/2 and -Height/2 stops the box
			// at zero size and never lets it turn inside out.
			double hdist = Math.Max (-Width / 2, dist);
			double vdist = Math.Max (-Height / 2, dist);
			left -= hdist;
			right += hdist;
			bottom -= vdist;
			top += vdist;
		}

		public double Left
		{
			set { left = value; }
			get { return left; }
		}

		public double Right
		{
			set { right = value; }
			get { return right; }
		}

		public double Top
		{
			set { top = value; }
			get { return top; }
		}

		public double Bottom
		{
			set { bottom = value; }
			get { return bottom; }
		}

		public bool IsCorrupt
		{
			get {
				if (double.IsInfinity (left) || double.IsNaN (left))
					return true;
				if (double.IsInfinity (right) || double.IsNaN (right))
					return true;
				if (double.IsInfinity (bottom) || double.IsNaN (bottom))
					return true;
				if (double.IsInfinity (top) || double.IsNaN (top))
					return true;
				return false;
			}
		}

		public bool Overlaps (Extents2d ext)
		{
			if (!ext.valid || !valid)
				return false;

			// Touching edges count as overlapping here, while GetOverlap and OverlapArea count
			// zero-width contact as no overlap.
			if (ext.left > right || ext.right < left || ext.top < bottom || ext.bottom > top)
				return false;

			return true;
		}

		public Extents2d GetOverlap (Extents2d ext)
		{
			if (!valid || !ext.valid)
				return new Extents2d ();

			double l = Math.Max (left, ext.left);
			double r = Math.Min (right, ext.right);

			if (l >= r)
				return new Extents2d ();

		    double b = Math.Max (bottom, ext.bottom);
		    double t = Math.Min (top  , ext.top);

		    if (b >= t)
				return new Extents2d ();

			return new Extents2d (l, b, r, t);
		}

		public double OverlapArea (Extents2d ext)
		{
			if (!valid || !ext.valid)
				return 0;

			double l = Math.Max (left, ext.left);
			double r = Math.Min (right, ext.right);

			if (l >= r)
				return 0;

			double b = Math.Max (bottom, ext.bottom);
			double t = Math.Min (top, ext.top);

			if (b >= t)
				return 0;

			return (r - l) * (t - b);
		}

		public new void Translate (double dx, double dy)
		{
			left += dx;
			right += dx;
			top += dy;
			bottom += dy;
		}

		/// <summary>
		/// Distance to the box: 0 inside.
		/// </summary>
		public override double Distance (Point2d p)
		{
			double dx = Math.Max (0, Math.Max (left - p.x, p.x - right));
			double dy = Math.Max (0, Math.Max (bottom - p.y, p.y - top));
			return Math.Sqrt (dx * dx + dy * dy);
		}

		/// <summary>
		/// Distance to the box; filled counts points inside as 0 away, else the distance to the
		/// nearest side.
		/// </summary>
		public double Distance (Point2d p, bool filled)
		{
			if (filled || !Contains (p))
				return Distance (p);
			return Math.Min (Math.Min (p.x - left, right - p.x), Math.Min (p.y - bottom, top - p.y));
		}

		/// <summary>
		/// The box as a region of one closed polygon; a box needs no flattening, so tol is unused.
		/// </summary>
		public Region2d ToRegion (double tol = 0)
		{
			return new Region2d (ToPoly ());
		}

		public bool Contains (Point2d pt)
		{
			if (!valid || pt.x < left || pt.x > right || pt.y < bottom || pt.y > top)
				return false;

			return true;
		}

		public bool Contains (Extents2d ex)
		{
			if (!valid)
				return false;

			if (!ex.Valid)
				return false;

			if (ex.left < left)
				return false;

			if (ex.right > right)
				return false;

			if (ex.top > top)
				return false;

			if (ex.bottom < bottom)
				return false;
			return true;
		}

		public void Clear ()
		{
			this.valid = false;
			left = top = right = bottom = 0.0;
		}


		public override Extents2d Extents
		{
			get { return new Extents2d (this); }
		}

		public Point2d Center
		{
			get { return new Point2d ((right + left) / 2.0, (top + bottom) / 2.0); }
			set {
				// Reads Center again after each step but moves the box only once, so dx and dy are
				// taken from the same old center.
				double dx = value.x - Center.x;
				double dy = value.y - Center.y;

				this.Translate (dx, dy);
			}
		}

		public bool Valid
		{
			get { return valid; }
		}
	}
}
