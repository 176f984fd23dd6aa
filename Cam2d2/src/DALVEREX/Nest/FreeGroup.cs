/*
 * Represents one part, or a group of parts joined by transforms, for nesting. A group keeps the
 * combined geometry, the true and gridded areas, the extents, the number of single parts and a
 * list of allowed rotation angles. A rasterized FreeVariant is built on first use for each
 * whole-degree angle from 0 to 359 and cached until Add(FreeGroup, Matrix2d) changes the geometry.
 * Pair builds a new two-member group from two rotated copies of this part, placing them on the
 * grid first and then refining the result with BumpDistance.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DALVEREX.Nest
{
	public class FreeGroup
	{
		private Random rnd = new Random();

		// link to entity
		public LinkListNode<Entity> ent;
		public double gridsize = 1.0; // gridsize for all group members
		public bool allowpair = true;
		// the geometry of the part as when first created
		public Region2d geometry;
		public double area; // the non-gridded area
		public double garea; // the area of a gridded variant
		private Extents2d extents = new Extents2d();
		private int cnt = 0;
		public bool ispair;
		public bool iscluster;
		public bool issupercluster;

		public Extents2d Extents {
			get
			{
				return extents;
			}
		}

		/// <summary>
		/// Gridded area over the area of the extents; empty extents give infinity or NaN.
		/// </summary>
		public double Util
		{
			get
			{
				return garea / extents.Area;
			}
		}

		public int Count
		{
			get
			{
				return cnt;
			}
		}

		// list of variants of this part; index is the rotation
		private List<FreeVariant> variants = new List<FreeVariant>();

		/// <summary>
		/// Fills all 360 variant slots with null so Variant can index any angle from 0 to 359
		/// directly.
		/// </summary>
		public FreeGroup(double gridsize, LinkListNode<Entity> e)
		{
			this.gridsize = gridsize;
			ent = e;
			geometry = new Region2d();
			area = 0;
			garea = 0;
			extents = new Extents2d();
			for (int i = 0; i < 360; ++i)
			{
				variants.Add(null);
			}
		}

		/// <summary>
		/// Replaces the geometry and area rather than adding to them, and takes the gridded area
		/// from the first polygon of the region.
		/// </summary>
		public void Add(Region2d geometry, double area)
		{
			this.geometry = geometry;
			this.area = area;
			this.garea = geometry[0].Area;
			this.extents = geometry.Extents;
			++cnt;
		}

		/// <summary>
		/// Appends prt's geometry, transformed by mat, to this group and records prt and mat at
		/// matching indexes in parts and mats. The cached variants are cleared because the group's
		/// shape has changed.
		/// </summary>
		public void Add(FreeGroup prt, Matrix2d mat)
		{
			Region2d reg = new Region2d(prt.geometry);
			reg.Transform(mat);
			this.extents.Append(reg.Extents);
			foreach (Poly2d pl in reg)
			{
				this.geometry.AddRaw(pl);
			}
			parts.Add(prt);
			mats.Add(mat);
			area += prt.area;
			garea += prt.garea;
			for (int i = 0; i < 360; ++i)
			{
				variants[i] = null; // recalc
			}
			cnt += prt.Count;
		}

		/// <summary>
		/// idx must be in 0..359; on first use the geometry is rotated by idx degrees, converted to
		/// radians, and rasterized at gridsize.
		/// </summary>
		public FreeVariant Variant(int idx)
		{
			if (variants[idx] == null)
			{
				variants[idx] = new FreeVariant(geometry, idx*Math.PI/180.0, gridsize);
			}
			return variants[idx];
		}

		public bool AddRot(int ang)
		{
			// Wraps into 0..359; for example -90 gives 270 and 450 gives 90. A multiple of 360
			// below zero gives 0.
			if (ang >= 0)
				ang = ang%360;
			else
				ang = (360 + (ang%360)) % 360;

			// Rejects an angle that is already in the list, so rot holds no duplicates; returns
			// true only when the angle was added.
			foreach (int r in rot)
			{
				if (ang == r)
					return false;
			}
			rot.Add(ang);
			return true;
		}

		/// <summary>
		/// FreeNest.Nest uses this to fall back to nesting the members one by one when the whole
		/// group does not fit.
		/// </summary>
		public bool Grouped
		{
			get { return parts.Count > 0; }
		}

		/// <summary>
		/// mats[i] is the transform that places parts[i]'s geometry inside this group.
		/// </summary>
		public List<Matrix2d> mats = new List<Matrix2d>();
		public List<FreeGroup> parts = new List<FreeGroup>();

		public Region2d VariantGeometry(int idx)
		{
			Region2d reg = new Region2d(geometry);
			reg.Transform(Variant(idx).mat);
			return reg;
		}

		/// <summary>
		/// Pairs this part at angle ang with a second copy at ang2, which is ang plus 180 (mod 360)
		/// when rotate is set; for example, 270 gives 90. The X and Y types line the copies up
		/// along one axis, and the other types search the grid with the chosen PairCompare, using
		/// MinBox by default.
		/// </summary>
		public FreeGroup Pair(int ang, PairType type, bool rotate)
		{
			FreeGroup result = new FreeGroup(gridsize, null);

			int ang2 = ang;
			if (rotate)
			{
				ang2 = 180 + ang;
				ang2 = ang2 % 360;
			}

			SpanGrid g1 = this.Variant(ang).g;
			SpanGrid g2 = this.Variant(ang2).g;
			// g2box covers g1's cells at (g2.Width, g2.Height) in the padded bitmap of
			// FreeNest.Pair, and g1box covers g2's cells at the origin. They are passed as box1
			// and box2, so box2 shifted by a candidate offset is where g2 lands.
			Extents2d g2box = new Extents2d(g2.Width, g2.Height, g2.Width + g1.Width, g2.Height + g1.Height);
			Extents2d g1box = new Extents2d(0, 0, g2.Width, g2.Height);

			Point p1 = g1.Centroid();
			Point p2 = g2.Centroid();
			PairCompare c = null;
			switch (type)
			{
				case PairType.CGDist:
					c = new PairCompareCGDist(g2box, g1box, new Point2d(p1.X + g2.Width, p1.Y + g2.Height), new Point2d(p2.X, p2.Y), g1.Area(), g2.Area());
					break;
				case PairType.MaxOverlap:
					c = new PairCompareMaxOverlap(g2box, g1box, new Point2d(p1.X + g2.Width, p1.Y + g2.Height), new Point2d(p2.X, p2.Y), g1.Area(), g2.Area());
					break;
				case PairType.MinBox:
					c = new PairCompareMinBox(g2box, g1box, new Point2d(p1.X + g2.Width, p1.Y + g2.Height), new Point2d(p2.X, p2.Y), g1.Area(), g2.Area());
					break;
				case PairType.MinLength:
					c = new PairCompareMinLength(g2box, g1box, new Point2d(p1.X + g2.Width, p1.Y + g2.Height), new Point2d(p2.X, p2.Y), g1.Area(), g2.Area());
					break;
				case PairType.X:
					return PairX(ang, ang2);
				case PairType.Y:
					return PairY(ang, ang2);
				default:
					c = new PairCompareMinBox(g2box, g1box, new Point2d(p1.X + g2.Width, p1.Y + g2.Height), new Point2d(p2.X, p2.Y), g1.Area(), g2.Area());
					break;
			}
			Matrix2d mat;
			FreeNest.Pair(this.Variant(ang).g, this.Variant(ang2).g, out mat, c);
			// FreeNest.Pair gives only a grid translation; putting the variant's own rotation
			// matrix in front of it gives the full transform from the original geometry.
			mat = this.Variant(ang2).mat * mat;

			// refine the pairing
			Region2d r1 = new Region2d(geometry);
			Region2d r2 = new Region2d(geometry);
			r1.Transform(this.Variant(ang).mat);
			r2.Transform(mat);
			// The grid result is only accurate to one cell, so Bump slides the second copy against
			// the first by exact polygon distances, searching up to 100 cells.
			mat = Bump(mat, r1.Polys, r2.Polys, gridsize);

			// Both members come from this part, so the result counts two parts and takes over this
			// part's allowed rotations.
			result.Add(this, this.Variant(ang).mat);
			result.Add(this, mat);
			result.rot.AddRange(rot);
			return result;
		}

		/// <summary>
		/// Sets the second copy at the first copy's right edge with the bottoms aligned, then
		/// slides it left (direction PI) by the free distance from BumpDistance, limited to the
		/// first copy's width. The matrix repeats the same moves.
		/// </summary>
		private FreeGroup PairX(int v1, int v2)
		{
			Region2d s = new Region2d(geometry);
			Region2d m = new Region2d(geometry);
			s.Transform(this.Variant(v1).mat);
			m.Transform(this.Variant(v2).mat);
			// move to the target
			Extents2d sbb = s.Extents;
			Extents2d mbb = m.Extents;
			Vector2d ofs = sbb.BottomLeft - mbb.BottomLeft;
			m.Translate(ofs.x, ofs.y);
			m.Translate(sbb.Width, 0);

			double df = BumpDistance.Distance(m.Polys, s.Polys, Math.PI, sbb.Width, null);

			Matrix2d mat = this.Variant(v2).mat * Matrix2d.CreateTranslation(ofs.x, ofs.y) 
				* Matrix2d.CreateTranslation(sbb.Width, 0) * Matrix2d.CreateTranslation(-df, 0);

			FreeGroup result = new FreeGroup(gridsize, null);
			result.Add(this, this.Variant(v1).mat);
			result.Add(this, mat);
			result.rot.AddRange(rot);
			return result;
		}
		/// <summary>
		/// Works like PairX, but stacks the second copy on top and slides it down (direction 1.5
		/// PI), limited to the first copy's height.
		/// </summary>
		private FreeGroup PairY(int v1, int v2)
		{
			Region2d s = new Region2d(geometry);
			Region2d m = new Region2d(geometry);
			s.Transform(this.Variant(v1).mat);
			m.Transform(this.Variant(v2).mat);
			// move to the target
			Extents2d sbb = s.Extents;
			Extents2d mbb = m.Extents;
			Vector2d ofs = sbb.BottomLeft - mbb.BottomLeft;
			m.Translate(ofs.x, ofs.y);
			m.Translate(0, sbb.Height);

			double df = BumpDistance.Distance(m.Polys, s.Polys, Math.PI*1.5, sbb.Height, null);

			Matrix2d mat = this.Variant(v2).mat * Matrix2d.CreateTranslation(ofs.x, ofs.y) 
				* Matrix2d.CreateTranslation(0, sbb.Height) * Matrix2d.CreateTranslation(0, -df);

			FreeGroup result = new FreeGroup(gridsize, null);
			result.Add(this, this.Variant(v1).mat);
			result.Add(this, mat);
			result.rot.AddRange(rot);
			return result;
		}

		/// <summary>
		/// Measures the free distance from mov toward stat to the left (PI) and to the right (0),
		/// and moves mov by the shorter one, preferring left on a tie. A distance at or past
		/// gridsize*100 counts as no contact. It then does the same upward (PI/2) and downward (1.5
		/// PI), preferring down on a tie, and returns mat with both moves appended.
		/// </summary>
		private Matrix2d Bump(Matrix2d mat, List<Poly2d> stat, List<Poly2d> mov, double gridsize)
		{
			double d2, d3;
			double d = BumpDistance.Distance(mov, stat, Math.PI, gridsize*100, null);
			d2 = BumpDistance.Distance(mov, stat, 0, gridsize*100, null);
			double dx = 0;
			// decide what dx was used
			if (d <= d2 && d < gridsize*100)
				dx = -d;
			else
			if (d2 <= d && d2 < gridsize*100)
				dx = d2;
			// Shifting mov by dx first makes the vertical measurements start from its new
			// position.
			for (int i = 0; i < mov.Count; ++i)
			{
				mov[i].Translate(dx, 0);
			}

			double dy = 0;
			d = BumpDistance.Distance(mov, stat, Math.PI/2, gridsize*100, null);
			d3 = BumpDistance.Distance(mov, stat, Math.PI*1.5, gridsize*100, null);
			if (d3 <= d && d3 < gridsize*100)
				dy = -d3;
			else
			if (d <= d3 && d < gridsize*100)
				dy = d;

			mat = mat * Matrix2d.CreateTranslation(dx, dy);
			return mat;
		}

		public int RotCount
		{
			get
			{
				return rot.Count;
			}
		}

		public List<int> GetRots()
		{
			return rot;
		}

		private List<int> rot = new List<int>();

		public void SetRots(List<int> r)
		{
			rot.Clear();
			rot.AddRange(r);
		}

		/// <summary>
		/// Picks a random angle from rot with equal chance; an empty list throws, because Next(0)
		/// returns 0.
		/// </summary>
		public int RandomRot
		{
			get
			{
				return rot[rnd.Next(rot.Count)];
			}
		}
	}
}
