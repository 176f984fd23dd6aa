/*
 * Keeps an axis-aligned free rectangle with spans recorded along each of its edges, and scores and
 * carves out boxes placed in it. Split cuts the rectangle into up to four overlapping strips
 * around a placed box. Each strip inherits the parent's edge spans and takes the box's facing edge
 * as a new span. CountSplit, CountMerge and Corner score a candidate box pushed into a corner by
 * how many strips it leaves and by how much of its boundary lies along recorded spans.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DALVEREX.Nest
{
	public class SWAction
	{
		public double Left, Right, Bottom, Top;
		public double Width, Height;
		public double Area;

		/// <summary>
		/// IL and IR hold y ranges on the left and right edges, and IB and IT hold x ranges on the
		/// bottom and top; the Add methods clip each range to the rectangle before storing it.
		/// </summary>
		public List<Pair<double, double>> IL = new List<Pair<double, double>>();
		public List<Pair<double, double>> IR = new List<Pair<double, double>>();
		public List<Pair<double, double>> IB = new List<Pair<double, double>>();
		public List<Pair<double, double>> IT = new List<Pair<double, double>>();

		public DALVEREX.Genamo.Point2d BottomLeft => new Point2d(Left, Bottom);

		public Genamo.Extents2d Extents => new Extents2d(Left, Bottom, Right, Top);
		public List<Genamo.Line2d> Intervals()
		{
			List<Line2d> l = new List<Line2d>();
			foreach (Pair<double, double> p in IL)
			{
				l.Add(new Line2d(new Point2d(Left, p.First), new Point2d(Left, p.Second)));
			}
			foreach (Pair<double, double> p in IR)
			{
				l.Add(new Line2d(new Point2d(Right, p.First), new Point2d(Right, p.Second)));
			}
			foreach (Pair<double, double> p in IB)
			{
				l.Add(new Line2d(new Point2d(p.First, Bottom), new Point2d(p.Second, Bottom)));
			}
			foreach (Pair<double, double> p in IT)
			{
				l.Add(new Line2d(new Point2d(p.First, Top), new Point2d(p.Second, Top)));
			}
			return l;
		}

		public SWAction(Genamo.Extents2d e)
		{
			Left = e.Left;
			Right = e.Right;
			Bottom = e.Bottom;
			Top = e.Top;
			Width = Right - Left;
			Height = Top - Bottom;
			Area = Width * Height;
		}

		public SWAction(double l, double b, double r, double t)
		{
			Left = l;
			Right = r;
			Bottom = b;
			Top = t;
			Width = Right - Left;
			Height = Top - Bottom;
			Area = Width * Height;
		}

		/// <returns>returns lst of 4 or less child SWActions</returns>
		public List<SWAction> Split(Genamo.Extents2d bb)
		{
			// Strips left and right of bb span the full height and strips below and above span the
			// full width, so the strips overlap at the corners. A 10 by 10 rectangle at the origin
			// split by bb (2,3)-(5,6) gives (0,0)-(2,10), (5,0)-(10,10), (0,0)-(10,3) and
			// (0,6)-(10,10).
			List<SWAction> lc = new List<SWAction>();
			if (bb.Left > Left)
			{
				SWAction c = new SWAction(Left, Bottom, bb.Left, Top);
				c.AddLeft(IL);
				c.AddRight(bb.Bottom, bb.Top);
				c.AddBottom(IB);
				c.AddTop(IT);
				lc.Add(c);
			}
			if (bb.Right < Right)
			{
				SWAction c = new SWAction(bb.Right, Bottom, Right, Top);
				c.AddLeft(bb.Bottom, bb.Top);
				c.AddRight(IR);
				c.AddBottom(IB);
				c.AddTop(IT);
				lc.Add(c);
			}
			if (bb.Bottom > Bottom)
			{
				SWAction c = new SWAction(Left, Bottom, Right, bb.Bottom);
				c.AddLeft(IL);
				c.AddRight(IR);
				c.AddBottom(IB);
				c.AddTop(bb.Left, bb.Right);
				lc.Add(c);
			}
			if (bb.Top < Top)
			{
				SWAction c = new SWAction(Left, bb.Top, Right, Top);
				c.AddLeft(IL);
				c.AddRight(IR);
				c.AddBottom(bb.Left, bb.Right);
				c.AddTop(IT);
				lc.Add(c);
			}
			return lc;
		}

		/// <summary>
		/// Tests the same four conditions as Split, so it returns the number of children Split
		/// would produce for bb.
		/// </summary>
		public int CountSplit(Genamo.Extents2d bb, double ma, double mwh)
		{
			int c = 0;
			if (bb.Left > Left)
				c++;
			if (bb.Right < Right)
				c++;
			if (bb.Bottom > Bottom)
				c++;
			if (bb.Top < Top)
				c++;
			return c;
		}

		/// <summary>
		/// Each edge of bb that lies on the matching edge of this rectangle, within Calc.Equals
		/// tolerance, adds the part of its length covered by that edge's spans.
		/// </summary>
		public double CountMerge(Genamo.Extents2d bb)
		{
			double c = 0;
			if (Genamo.Calc.Equals(bb.Left, Left))
			{
				c += MergeLength(bb.Bottom, bb.Top, IL);
			}
			if (Genamo.Calc.Equals(bb.Right, Right))
			{
				c += MergeLength(bb.Bottom, bb.Top, IR);
			}
			if (Genamo.Calc.Equals(bb.Bottom, Bottom))
			{
				c += MergeLength(bb.Left, bb.Right, IB);
			}
			if (Genamo.Calc.Equals(bb.Top, Top))
			{
				c += MergeLength(bb.Left, bb.Right, IT);
			}
			return c;
		}

		/// <summary>
		/// Only the first side of bb found touching this rectangle from outside is recorded, tested
		/// in the order right, left, top, bottom.
		/// </summary>
		public void UpdateIntervals(Genamo.Extents2d bb)
		{
			if (Calc.Equals(bb.Left, Right))   // interval on the right
			{
				AddRight(bb.Bottom, bb.Top);
			}
			else if (Calc.Equals(bb.Right, Left))    // interval on the left
			{
				AddLeft(bb.Bottom, bb.Top);
			}
			else if (Calc.Equals(bb.Bottom, Top))  // interval on the top
			{
				AddTop(bb.Left, bb.Right);
			}
			else if (Calc.Equals(bb.Top, Bottom))   // interval on the bottom
			{
				AddBottom(bb.Left, bb.Right);
			}
		}

		/// <summary>
		/// The strict tests give touching spans nothing; for a=2, b=6 and spans (0,3) and (5,9) the
		/// sum is 1 + 1 = 2.
		/// </summary>
		public double MergeLength(double a, double b, List<Pair<double, double>> l)
		{
			double d = 0;
			foreach (Pair<double, double> p in l)
			{
				if (b > p.First && a < p.Second)
				{
					d += Math.Min(b, p.Second) - Math.Max(a, p.First);
				}
			}
			return d;
		}

		public void AddLeft(List<Pair<double, double>> l)
		{
			foreach (Pair<double, double> p in l)
				AddLeft(p.First, p.Second);
		}
		public void AddRight(List<Pair<double, double>> l)
		{
			foreach (Pair<double, double> p in l)
				AddRight(p.First, p.Second);
		}
		public void AddBottom(List<Pair<double, double>> l)
		{
			foreach (Pair<double, double> p in l)
				AddBottom(p.First, p.Second);
		}
		public void AddTop(List<Pair<double, double>> l)
		{
			foreach (Pair<double, double> p in l)
				AddTop(p.First, p.Second);
		}

		/// <summary>
		/// With Bottom 0 and Top 10, the span (-2,4) is stored as (0,4) and (10,12) is dropped; the
		/// other Add methods clip the same way to their own range.
		/// </summary>
		public void AddLeft(double a, double b)
		{
			if (a >= Top)
				return;
			if (b <= Bottom)
				return;
			if (a < Bottom)
				a = Bottom;
			if (b > Top)
				b = Top;

			IL.Add(new Pair<double, double>(a, b));
		}

		public void AddRight(double a, double b)
		{
			if (a >= Top)
				return;
			if (b <= Bottom)
				return;
			if (a < Bottom)
				a = Bottom;
			if (b > Top)
				b = Top;
			IR.Add(new Pair<double, double>(a, b));
		}

		public void AddBottom(double a, double b)
		{
			if (a >= Right)
				return;
			if (b <= Left)
				return;
			if (a < Left)
				a = Left;
			if (b > Right)
				b = Right;
			IB.Add(new Pair<double, double>(a, b));
		}

		public void AddTop(double a, double b)
		{
			if (a >= Right)
				return;
			if (b <= Left)
				return;
			if (a < Left)
				a = Left;
			if (b > Right)
				b = Right;
			IT.Add(new Pair<double, double>(a, b));
		}

		public SWCorner Corner(Genamo.Extents2d bb, int pos, bool rot, double ma, double mwh)
		{
			// rot swaps the box's width and height first. pos 1, 2 and 3 select the bottom-right,
			// top-right and top-left corners, and any other value keeps bottom-left.
			double w = rot ? bb.Height : bb.Width;
			double h = rot ? bb.Width : bb.Height;
			Genamo.Extents2d p = new Extents2d(0, 0, w, h);
			Point2d o = new Point2d(Left, Bottom);
			if (pos == 1)
			{
				o = new Point2d(Right - w, Bottom);
			}
			else if (pos == 2)
			{
				o = new Point2d(Right - w, Top - h);
			}
			else if (pos == 3)
			{
				o = new Point2d(Left, Top - h);
			}
			p.Translate(o.x, o.y);
			return new SWCorner(this, CountSplit(p, ma, mwh), CountMerge(p), o, rot, p.Top);
		}

		/// <summary>
		/// returns true if bb overlaps w/ or is contained in action.
		/// </summary>
		public bool Overlaps(Genamo.Extents2d bb, double acc = 1e-06)
		{
			// acc shrinks this rectangle, so a box that only touches an edge counts as not
			// overlapping.
			if (bb.Right < Left + acc || bb.Left > Right - acc || bb.Top < Bottom + acc || bb.Bottom > Top - acc)
				return false;
			return true;
		}

		/// <summary>
		/// returns true if action contains bb
		/// </summary>
		public bool Contains(SWAction bb, double acc = 1e-06)
		{
			// acc grows this rectangle, so bb may stick out by up to acc on any side and still
			// count as contained.
			if (bb.Left < Left - acc || bb.Right > Right + acc || bb.Bottom < Bottom - acc || bb.Top > Top + acc)
				return false;
			return true;
		}
	}
}
