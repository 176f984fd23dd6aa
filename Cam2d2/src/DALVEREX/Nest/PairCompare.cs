/*
 * Scores candidate offsets for the second shape in a pairing search: box2 and cg2 move by (dx,
 * dy), while box1 and cg1 stay fixed. Subclasses remember the best score seen so far; IsBetter
 * accepts and records a new best, and Skip lets the search pass positions that cannot beat it.
 */
using DALVEREX.Genamo;
using System;
using System.Linq;

namespace DALVEREX.Nest
{
	public abstract class PairCompare
	{
		internal Extents2d box1;
		internal Extents2d box2;
		internal Point2d cg1;
		internal Point2d cg2;
		internal double area1;
		internal double area2;

		public abstract bool IsBetter(double dx, double dy, Point2d pos);
		public abstract bool Skip(double dx, double dy);

		public PairCompare(Extents2d box1, Extents2d box2, Point2d cg1, Point2d cg2, double area1, double area2)
		{
			this.box1 = box1;
			this.box2 = box2;
			this.cg1 = cg1;
			this.cg2 = cg2;
			this.area1 = area1;
			this.area2 = area2;
		}

		public double CGDist(double dx, double dy)
		{
			Point2d cgn = new Point2d(cg2.x + dx, cg2.y + dy);
			return cg1.Distance(cgn);
		}
	}

	public class PairCompareMinBox : PairCompare
	{
		double cgdist;
		public PairCompareMinBox(Extents2d box1, Extents2d box2, Point2d cg1, Point2d cg2, double area1, double area2)
			: base(box1, box2, cg1, cg2, area1, area2)
		{

		}

		double area = double.MaxValue;
		/// <summary>
		/// Scores the area of the box around both shapes. For example, box1 spanning 0..4 by 0..2
		/// and box2 spanning 0..2 by 0..2 moved by dx 4 give a 6 by 2 box with area 12. On equal
		/// area, the offset whose centroid lies closer to cg1 wins.
		/// </summary>
		public override bool IsBetter(double dx, double dy, Point2d pos)
		{
			double minx = Math.Min(this.box1.Left, this.box2.Left + dx);
			double maxx = Math.Max(this.box1.Right, this.box2.Right + dx);
			double miny = Math.Min(this.box1.Bottom, this.box2.Bottom + dy);
			double maxy = Math.Max(this.box1.Top, this.box2.Top + dy);

			double a = (maxx - minx)*(maxy - miny);
			if (a < area)
			{
				area = a;
				Point2d cgn = new Point2d(cg2.x + dx, cg2.y + dy);
				cgdist = cg1.Distance(cgn);
				return true;
			}
			else
			if (a == area)
			{
				// more centered?
				Point2d cgn = new Point2d(cg2.x + dx, cg2.y + dy);
				double cgdst = cg1.Distance(cgn);
				if (cgdst < cgdist)
				{
					cgdist = cgdst;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Skips only strictly larger boxes, so offsets with equal area still reach the centroid
		/// tie-break in IsBetter.
		/// </summary>
		public override bool Skip(double dx, double dy)
		{
			double minx = Math.Min(this.box1.Left, this.box2.Left + dx);
			double maxx = Math.Max(this.box1.Right, this.box2.Right + dx);
			double miny = Math.Min(this.box1.Bottom, this.box2.Bottom + dy);
			double maxy = Math.Max(this.box1.Top, this.box2.Top + dy);

			double a = (maxx - minx)*(maxy - miny);
			return a > area;
		}
	}
}
