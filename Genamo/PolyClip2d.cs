using Clipper2Lib;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Boolean operations by winding: counter clockwise outlines add, clockwise ones take away
	/// (so a set turned clockwise and added is subtracted). DrawArc and DrawPoint let a caller
	/// watch the work; they are handed the edges of the result.
	/// </summary>
	public static class PolyClip2d
	{
		public delegate void DrawArcDelegate(Arc2d a, int color, bool halt);
		public delegate void DrawPointDelegate(Point2d p, int color, bool halt);

		public static DrawArcDelegate DrawArc;
		public static DrawPointDelegate DrawPoint;

		/// <summary>
		/// The area where the winding number is positive.
		/// </summary>
		public static Region2d Union(Region2d r, bool unused1, bool unused2)
		{
			Region2d res = Region2d.FromPaths(Clipper2Lib.Clipper.BooleanOp(ClipType.Union, r.ToPaths(), null, FillRule.Positive, Region2d.Precision));
			Show(res);
			return res;
		}

		public static Region2d Union(Poly2d p, bool unused1, bool unused2)
		{
			return Union(new Region2d(p), unused1, unused2);
		}

		/// <summary>
		/// The area in both regions.
		/// </summary>
		public static Region2d Intersect(Region2d a, Region2d b)
		{
			Region2d res = Region2d.FromPaths(Clipper2Lib.Clipper.Intersect(a.ToPaths(), b.ToPaths(), FillRule.NonZero, Region2d.Precision));
			Show(res);
			return res;
		}

		static void Show(Region2d r)
		{
			if (DrawArc == null)
				return;
			foreach (Poly2d p in r)
				foreach (Arc2d a in p)
					DrawArc(a, 1, false);
		}
	}
}
