using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// How far moving outlines can travel in a direction before they touch fixed ones: rays from
	/// the nodes of each set, along the direction (and back for the fixed set), against the edges
	/// of the other; arcs are flattened finely first.
	/// </summary>
	public static class BumpDistance
	{
		/// <summary>
		/// The distance (at most maxdist) the moving polygons can go in direction angle; the
		/// touching points are added to contacts when given.
		/// </summary>
		public static double Distance(IEnumerable<Poly2d> moving, IEnumerable<Poly2d> fixedpolys, double angle, double maxdist, List<Point2d> contacts = null)
		{
			Vector2d d = Vector2d.CreateFromAngle(angle);
			List<Poly2d> mov = Flat(moving), fix = Flat(fixedpolys);
			double best = maxdist;
			Point2d contact = null;
			Cast(mov, fix, d, 1, ref best, ref contact);
			Cast(fix, mov, -d, -1, ref best, ref contact);
			if (contacts != null && contact != null)
				contacts.Add(contact);
			return best;
		}

		public static double Distance(Poly2d moving, IEnumerable<Poly2d> fixedpolys, double angle, double maxdist, List<Point2d> contacts = null)
		{
			return Distance(new Poly2d[] { moving }, fixedpolys, angle, maxdist, contacts);
		}

		public static double Distance(Poly2d moving, Poly2d fixedpoly, double angle, double maxdist, List<Point2d> contacts = null)
		{
			return Distance(new Poly2d[] { moving }, new Poly2d[] { fixedpoly }, angle, maxdist, contacts);
		}

		static List<Poly2d> Flat(IEnumerable<Poly2d> polys)
		{
			List<Poly2d> res = new List<Poly2d>();
			foreach (Poly2d p in polys)
			{
				Extents2d e = p.Extents;
				res.Add(p.Flatten(Math.Max(e.Width, e.Height) * 1e-5 + 1e-9, FlattenMode.Arc));
			}
			return res;
		}

		// rays from the nodes of from along d against the edges of to; sign tells which set moves
		static void Cast(List<Poly2d> from, List<Poly2d> to, Vector2d d, int sign, ref double best, ref Point2d contact)
		{
			foreach (Poly2d p in from)
				foreach (PolyPoint2d v in p.Points)
					foreach (Poly2d q in to)
						foreach (Arc2d e in q)
						{
							Vector2d s = e.End - e.Start;
							double den = d.Cross(s);
							if (Math.Abs(den) < 1e-15)
								continue;
							Vector2d w = e.Start - v;
							double t = w.Cross(s) / den;
							double u = w.Cross(d) / den;
							if (t >= -1e-9 && t < best && u >= -1e-12 && u <= 1 + 1e-12)
							{
								best = Math.Max(0, t);
								contact = sign > 0 ? v + d * t : new Point2d(v);
							}
						}
		}
	}
}
