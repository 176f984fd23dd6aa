/*
 * Builds a cardinal spline through 2D points by padding the point list with phantom points at each
 * end, then evaluating each span between neighbouring real points as a cubic Hermite curve. The
 * tangents come from the points on either side, scaled by (1 - tension). Get and Tangent index
 * pnts directly, so Start, End, ToPoly and ArcFit all depend on that padding layout. ArcFit splits
 * each span by recursive bisection in FlattenArc until arcs fit within the tolerance. Setting
 * Closed rebuilds the padding through Init.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public class CardinalSpline2d
	{
		/// <summary>
		/// Layout for n real points: open gives [phantom, p0..pn-1, phantom] (n+2 entries); closed
		/// gives [pn-1, p0..pn-1, p0, p1] (n+3 entries).
		/// </summary>
		public List<Point2d> pnts = new List<Point2d>();
		private bool closed;
		private double tension = 0.1;
		public double? startang;
		public double? endang;

		/// <summary>
		/// Passes the field's current tension (0.1 at construction) and no end angles.
		/// </summary>
		public CardinalSpline2d(List<Point2d> pnts, bool closed)
		{
			this.Init(pnts, closed, tension, null, null);
		}
		public CardinalSpline2d(List<Point2d> pnts, bool closed, double tension, double? startang, double? endang)
		{
			this.Init(pnts, closed, tension, startang, endang);
		}
		/// <summary>
		/// Copies each point into a new Point2d, so transforming the copy leaves the source
		/// unchanged.
		/// </summary>
		public CardinalSpline2d(CardinalSpline2d s)
		{
			closed = s.closed;
			tension = s.tension;
			startang = s.startang;
			endang = s.endang;
			pnts.Clear();
			foreach (Point2d p in s.pnts)
				pnts.Add(new Point2d(p));
		}
		private void Init(List<Point2d> pnts, bool closed, double tension, double? startang, double? endang)
		{
			const double cardinalFactor = 2;

			this.startang = startang;
			this.endang = endang;

			// With fewer than two points pnts stays empty, and closed and tension keep their
			// previous values.
			if (pnts.Count < 2) return;

			this.closed = closed;
			this.tension = tension;

			if (closed)
			{
				this.pnts.Add(new Point2d(pnts[pnts.Count - 1]));
			}
			else if (!startang.HasValue)
				this.pnts.Add(new Point2d(pnts[0]));
			else {
				// The phantom is placed along startang from the second point, at twice the first
				// chord scaled by (1 - tension). For example, with a chord of 10 and tension 0.1
				// it lies 18 units away.
				Point2d pt = pnts[1].Polar(startang.Value, pnts[0].Distance(pnts[1]) * cardinalFactor * (1 - tension));
				this.pnts.Add(pt);
			}

			foreach (Point2d p in pnts)
				this.pnts.Add(new Point2d(p.x, p.y));

			// A closed curve wraps around, so the spans into p0 and through p0 get their
			// neighbours from p0 and p1.
			if (closed)
			{
				this.pnts.Add(new Point2d(pnts[0]));
				this.pnts.Add(new Point2d(pnts[1]));
			}
			else
			{
				if (!endang.HasValue)
					this.pnts.Add(new Point2d(this.pnts[this.pnts.Count - 1]));
				else
				{
					Point2d pt = pnts[pnts.Count - 2].Polar(endang.Value, pnts[pnts.Count - 1].Distance(pnts[pnts.Count - 2]) * cardinalFactor * (1 - tension));
					this.pnts.Add(pt);
				}
			}
		}

		public double Tension
		{
			get { return tension; }
			set { tension = value; }
		}
		public bool Closed
		{
			get { return closed; }
			set
			{
				// Must run before closed changes, because GetPoints uses the old setting to decide
				// how many trailing phantoms to skip.
				List<Point2d> src = GetPoints();
				closed = value;
				// Init rebuilds pnts from the real points, so the phantoms are placed for the new
				// setting.
				pnts.Clear();
				Init(src, closed, tension, startang, endang);
			}
		}
		public int Count
		{
			// Open gives n, closed gives n+1. Valid span indices for Get are 1..Count-1.
			get { return pnts.Count - 2; }
		}
		public Point2d Start
		{
			get { return Get(1, 0); }
		}
		public Point2d End
		{
			// Open: Get(n-1,1) returns the last real point. Closed: Get(n,1) returns p0 again.
			get { return Get(Count - 1, 1); }
		}

		private Point2d Tangent(int idx)
		{
			// Central difference of the neighbours, so idx must have a point on both sides.
			return new Point2d(0.5 * (1 - tension) * (pnts[idx + 1].x - pnts[idx - 1].x),
							   0.5 * (1 - tension) * (pnts[idx + 1].y - pnts[idx - 1].y));
		}

		/// <summary>
		/// Hermite blend from pnts[idx] to pnts[idx+1]. par 0 gives P1, par 1 gives P3. At 0.5 the
		/// weights are 0.5, 0.125, 0.5 and -0.125.
		/// </summary>
		private Point2d Get(int idx, double par)
		{
			Point2d P1 = pnts[idx];
			Point2d P3 = pnts[idx + 1];
			Point2d T1 = Tangent(idx);
			Point2d T3 = Tangent(idx + 1);

			double par2 = par * par;
			double par3 = par * par * par;
			double h1 = 2 * par3 - 3 * par2 + 1;    // calculate basis function 1
			double h2 = par3 - 2 * par2 + par;      // calculate basis function 2
			double h3 = -2 * par3 + 3 * par2;       // calculate basis function 3
			double h4 = par3 - par2;				// calculate basis function 4

			return new Point2d(h1 * P1.x + h2 * T1.x + h3 * P3.x + h4 * T3.x,
							   h1 * P1.y + h2 * T1.y + h3 * P3.y + h4 * T3.y);
		}

		public Poly2d ToPoly(int seg)
		{
			return this.ToPoly(seg, 0, this.Count);
		}
		public Poly2d ToPoly(int seg, int idx1, int idx2)
		{
			Poly2d res = new Poly2d();
			// Each span adds seg+1 samples including both ends, so shared joints appear twice. For
			// example, three open points with seg 4 give 2 spans and 10 points.
			for (int i = idx1 + 1; i < idx2; ++i)
				for (int j = 0; j <= seg; ++j)
					res.Add(this.Get(i, ((double)j) / seg));
			res.Closed = this.closed;
			return res;
		}

		public List<Point2d> GetPoints()
		{
			List<Point2d> res = new List<Point2d>();
			// Skips the leading phantom plus one trailing phantom (open) or two (closed),
			// returning only the n real points.
			if (closed)
				for (int i = 1; i < pnts.Count - 2; ++i)
					res.Add(new Point2d(pnts[i]));
			else
				for (int i = 1; i < pnts.Count - 1; ++i)
					res.Add(new Point2d(pnts[i]));
			return res;
		}

		public Extents2d PntExtents()
		{
			Extents2d res = new Extents2d();
			// When closed, the range also includes the copy of p0, which leaves the extents
			// unchanged.
			for (int i = 1; i < pnts.Count - 1; ++i)
				res.Append(pnts[i]);
			return res;
		}

		public void Transform(Matrix2d matrix)
		{
			// Phantoms are included so the tangents follow the transformed geometry.
			for (int i = 0; i < pnts.Count; ++i)
				pnts[i].Transform(matrix);
		}

		public Poly2d ArcFit(double tol)
		{
			return this.ArcFit(tol, 0, Count);
		}

		public Poly2d ArcFit(double tol, int idx1, int idx2)
		{
			Poly2d res = new Poly2d();
			if (idx2 <= idx1) return res;

			for (int j = idx1 + 1; j < idx2; ++j)
			{
				// Parameters per span start as [0,1]. FlattenArc inserts midpoints between them,
				// and each consecutive pair then becomes one arc.
				LinkList<double> pars = new LinkList<double>();
				pars.AddLast(0.0);
				pars.AddLast(1.0);
				this.FlattenArc(j, 0.0, 1.0, tol, pars, pars.Last);

				LinkListNode<double> node = pars.First;
				Point2d pp = this.Get(j, node.Data);
				double pp_p = node.Data;
				node = node.Next;
				for (; node != null; node = node.Next)
				{
					Point2d pn = this.Get(j, node.Data);
					// The arc's third point is taken at the middle parameter of the pair.
					Point2d pc = this.Get(j, (pp_p + node.Data) / 2.0);
					res.Add(Arc2d.Create3p(pp, pc, pn));
					pp = pn;
					pp_p = node.Data;
				}
			}

			res.Closed = this.closed;
			return res;
		}

		private void Flatten(int idx, double par1, double par2, double acc, LinkList<Point2d> res, LinkListNode<Point2d> pos)
		{
			double mp = (par1 + par2) / 2;

			Point2d p1 = Get(idx, par1);
			Point2d p2 = Get(idx, par2);
			Point2d pm = Get(idx, mp);

			Line2d line = new Line2d(p1, p2);
			// Accepts the chord only if both the midpoint and the quarter point lie within acc of
			// it.
			if (line.Distance(pm) <= acc && line.Distance(Get(idx, par1 + (par2 - par1) *0.25)) <= acc)
				return;

			LinkListNode<Point2d> next = res.Insert(pos, pm);

			Flatten(idx, par1, mp, acc, res, next);
			Flatten(idx, mp, par2, acc, res, pos);
		}

		private void FlattenArc(int idx, double par1, double par2, double acc, LinkList<double> res, LinkListNode<double> pos)
		{
			double mp = (par1 + par2) / 2;

			Point2d p1 = Get(idx, par1);
			Point2d p2 = Get(idx, par2);
			Point2d pm = Get(idx, mp); 
			Point2d pm3 = Get(idx, par1 + (par2 - par1) * 0.25);

			Arc2d arc = Arc2d.Create3p(p1, pm, p2);
			// A collinear fit is tested at the midpoint and quarter point. A real arc passes
			// through pm, so it is tested at the quarter and three-quarter points instead.
			if (!arc.Linear)
			{
				Point2d pm2 = Get(idx, par1 + (par2 - par1) * 0.75);
				if (arc.Distance(pm3) <= acc && arc.Distance(pm2) <= acc)
					return;
			}else
				if (arc.Distance(pm) <= acc && arc.Distance(pm3) <= acc)
					return;

			// The midpoint is inserted at the node for par2. The left half then recurses anchored
			// at the new node and the right half at pos.
			LinkListNode<double> next = res.Insert(pos, mp);

			FlattenArc(idx, par1, mp, acc, res, next);
			FlattenArc(idx, mp, par2, acc, res, pos);
		}
	}
}
