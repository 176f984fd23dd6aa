/*
 * Places groups on a sheet in two stages. A SpanGrid raster of the sheet finds a free grid
 * position for each rotation. An optional exact stage then slides the real geometry with Bumping
 * against the sheet outline and the parts placed earlier. SetSheet must run before any nesting,
 * because it creates the raster and the bumper. Each placement adds a FreeNestResult and grows the
 * tracked boxes and the nested area, which Util turns into sheet usage.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DALVEREX.Nest
{
	public class FreeNest
	{
		private Random rnd = new Random();

		public SpanGrid sheet; // the sheet containing the nest, allows fast detection of spaces
		public Extents2d bbox = new Extents2d();
		public Extents2d nestedbox = new Extents2d();
		public Extents2d sheetbox = new Extents2d();
		public double nestedarea = 0; // area covered by nested parts
		public Bumping bump;
		public List<FreeNestResult> res = new List<FreeNestResult>();
		private int cnt = 0;

		private bool cgmethod = true;
		public bool Exact = true; // do an exact placement after the grid placement

		/// <summary>
		/// Remembers where each variant last fitted; sheet.Nest receives that point the next time
		/// the same variant is tried.
		/// </summary>
		private Dictionary<FreeVariant, Point> vpts = new Dictionary<FreeVariant, Point>();
		private List<Region2d> bumped = new List<Region2d>(); // placed regions held by the bumper

		public FreeNest() { }

		/// <summary>
		/// Shares the region objects in bumped and the FreeGroup references in the results; cnt and
		/// vpts start fresh, at zero and empty.
		/// </summary>
		public FreeNest(FreeNest n)
		{
			SetSheet(n.sheet, n.sheetbox);
			nestedarea = n.nestedarea;
			nestedbox = new Extents2d(n.nestedbox);
			bbox = new Extents2d(n.bbox);
			foreach (Region2d reg in n.bumped)
			{
				bumped.Add(reg);
				bump.Add(new BumpPart(reg));
			}
			foreach (FreeNestResult r in n.res)
			{
				res.Add(new FreeNestResult(r));
			}
		}

		public double Util
		{
			get
			{
				// For example, an area of 600 on a sheet 40 wide, filled to 20 above its bottom,
				// gives 600/(40*20) = 0.75.
				double y1 = nestedbox.Top - sheetbox.Bottom;
				double x1 = sheetbox.Width;

				return nestedarea / (x1 * y1);
			}
		}

		public double Height
		{
			get
			{
				return nestedbox.Height;
			}
		}

		public int Count
		{
			get { return cnt; }
		}

		/// <summary>
		/// Resets all nest state; the sheet outline, with its direction reversed, goes into the
		/// bumper first so that later parts bump against it.
		/// </summary>
		public void SetSheet(SpanGrid sheet, Extents2d sheetbox)
		{
			this.sheetbox = sheetbox;
			this.sheet = new SpanGrid(sheet);
			bbox = new Extents2d();
			nestedbox = new Extents2d();
			nestedarea = 0;
			res.Clear();
			bumped.Clear();
			bump = new Bumping();
			Poly2d pl = sheetbox.ToPoly();
			pl.Reverse();
			bump.Add(new BumpPart(new Region2d(pl)));
			cnt = 0;
			vpts.Clear();
		}

		// pick a part to nest
		public void Nest(List<FreeGroup> tonest)
		{
			// this works best around 80%
			cgmethod = (rnd.NextDouble() < 0.8);

			// cgmethod is drawn once per call, so all groups in the call use the same scoring;
			// each group tries its rotations in a shuffled copy of its own list.
			for (int i = 0; i < tonest.Count; ++i)
			{
				List<int> rot = new List<int>();
				rot.AddRange(tonest[i].GetRots());
				Calc.RandomShuffle(rot, rnd);
				Nest(tonest[i], rot);
			}
		}

		/// <summary>
		/// Tries each listed rotation on the raster and keeps the lowest score y, breaking ties by
		/// lower x; y is the row of the placed centroid, or the top row when cgmethod is off. If no
		/// rotation fits, a single part returns false, while a group nests its members separately
		/// and returns true whatever their results.
		/// </summary>
		public bool Nest(FreeGroup grp, List<int> rot)
		{
			Rectangle sheetgrid = new Rectangle(0, 0, sheet.Width, sheet.Height);
			Point bestpt = new Point(0, 0);
			int bestx = 0;
			int besty = 0;
			int bestang = -1;
			for (int i = 0; i < rot.Count; ++i)
			{
				int ang = rot[i];
				FreeVariant var = grp.Variant(ang);
				Point placement = new Point(0, 0);
				Point last;
				vpts.TryGetValue(var, out last);
				if (sheet.Nest(var.g, last, sheetgrid, ref placement, 1))
				{
					// put it in the last variant
					vpts[var] = placement;
					int x = var.cg.X + placement.X;
					int y = var.cg.Y + placement.Y;
					if (cgmethod == false)
					{
						y = var.g.Height + placement.Y;
					}
					if (bestang < 0 || y < besty || (y == besty && x < bestx))
					{
						bestpt = placement;
						bestx = x;
						besty = y;
						bestang = ang;
					}
				}
			}
			if (bestang < 0)
			{
				if (grp.Grouped == false)
				{	
					return false;
				}
				foreach (FreeGroup grp2 in grp.parts)
				{
					Nest(grp2, grp2.GetRots());
				}
				return true;
			}
			PlacePart(grp, bestang, bestpt);
			cnt += grp.Count;
			return true;
		}

		// place the part in the bitmap
		// this is the method to call after finding a good spot
		// it places it in the image, moves the part and updates the other info
		private void PlacePart(FreeGroup grp, int idx, Point pos)
		{
			SpanGrid g = grp.Variant(idx).g;

			double x1, y1;
			sheet.GridToWorld(pos.X - g.Pos.X, pos.Y - g.Pos.Y, out x1, out y1);

			Matrix2d mat = grp.Variant(idx).mat * Matrix2d.CreateTranslation(x1, y1);
			Extents2d bb = new Extents2d(grp.Variant(idx).bbox);
			bb.Translate(x1, y1);

			// do an exact placement?
			if (Exact)
			{
				Region2d reg = new Region2d(grp.geometry);
				reg.Transform(mat);
				// Slides the real geometry up to 5 grid cells against the sheet and the placed
				// parts, then rasterizes it again so the sheet raster matches where the part now
				// sits.
				Matrix2d t = Bump(reg, bb, grp.gridsize*5);
				mat = mat*t;
				bb.Transform(t);
				reg.Transform(t);
				bumped.Add(reg);
				g = new SpanGrid(reg.Polys, grp.gridsize);
				pos = new Point(g.Pos.X - sheet.Pos.X, g.Pos.Y - sheet.Pos.Y);
			}

			// put it in the grid
			sheet.Insert(g, pos.X, pos.Y);

			// expand the bounding box trackers
			bbox.Append(new Extents2d(pos.X, pos.Y, pos.X + g.Width - 1, pos.Y + g.Height - 1));
			// nestedarea uses the true area, bbox tracks grid cells and nestedbox tracks world
			// extents.
			nestedarea += grp.area;
			nestedbox.Append(bb);

			res.Add(new FreeNestResult(grp, mat, bb));
		}

		private void PlotGrid(SpanGrid grid, int dx, int dy, int col)
		{
			for (int y = 0; y < grid.Height; ++y)
			{
				for (int i = 0; i < grid.Count(y); ++i)
				{
					SpanGrid.Interval iv = grid.GetInterval(y, i);
					double y1 = y * grid.Gridsize + grid.Pos.Y*grid.Gridsize + dy*grid.Gridsize;
					double x1 = iv.x1 * grid.Gridsize + grid.Pos.X * grid.Gridsize + dx*grid.Gridsize;
					double x2 = iv.x2 * grid.Gridsize + grid.Pos.X * grid.Gridsize + dx*grid.Gridsize;
					CadAPI.AddLine(new Line2d(x1, y1, x2 + grid.Gridsize, y1), col);
					CadAPI.AddLine(new Line2d(x1, y1 + grid.Gridsize, x2 + grid.Gridsize, y1 + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x1, y1, x1, y1 + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x2 + grid.Gridsize, y1, x2 + grid.Gridsize, y1 + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x1 + grid.Gridsize, y1, x1 + grid.Gridsize, y1 + grid.Gridsize), col);
					CadAPI.AddLine(new Line2d(x2, y1, x2, y1 + grid.Gridsize), col);
				}
			}
		}

		// fix up a shape, given the placement
		private Matrix2d Bump(Region2d r, Extents2d bbox, double max)
		{
			// Adds r to the bumper and pushes it down (1.5 PI) up to max. It then pushes r right
			// when its box is within max of the sheet's right edge, and left otherwise, and
			// returns the combined shift. r stays in the bumper, so later parts bump against it.
			int idx = bump.Add(new BumpPart(r));
			double dx = 0;
			// put into the sheet
			double d = -bump.Bump(idx, Math.PI*1.5, max, ref dx);
			bump.Translate(idx, 0, d);
			// fix the horizontal position
			double fix = 0;
			if (sheetbox.Right - bbox.Right < max)
			{
				fix = bump.Bump(idx, 0, max, ref dx);
			}
			else
			{
				fix = -bump.Bump(idx, Math.PI, max, ref dx);
			}
			bump.Translate(idx, fix, 0);
			return Matrix2d.CreateTranslation(fix, d);
		}

		/// <summary>
		/// Tries g2 at each position in a bitmap that holds g1 padded by g2's width and height on
		/// every side, and keeps the last non-overlapping position that comp accepts as better.
		/// Skip drops positions that cannot win, and Overlap sets scan so the x loop can jump
		/// ahead. If no position is accepted, the result stays at cell (0,0).
		/// </summary>
		public static void Pair(SpanGrid g1, SpanGrid g2, out Matrix2d g2mat, PairCompare comp)
		{
			int w = g1.Width + g2.Width * 2;
			int h = g1.Height + g2.Height * 2;
			SpanGrid bmp = new SpanGrid(w, h, new Point(0, 0), g1.Gridsize);
			bmp.Insert(g1, g2.Width, g2.Height);

			int resx = 0;
			int resy = 0;

			for (int y = 0; y < bmp.Height - g2.Height; ++y)
			{
				int scan = 1;
				for (int x = 0; x < bmp.Width - g2.Width; x += scan)
				{
					if (comp.Skip(x, y))
					{
						scan = 1;
						continue;
					}
					if (bmp.Overlap(g2, x, y, ref scan) == false)
					{
						if (comp.IsBetter(x, y, null))
						{
							resx = x;
							resy = y;
						}	
					}
				}
			}

			// put it into the bitmap
			bmp.Insert(g2, resx, resy);

			// create a matrix
			double gpdx;
			double gpdy;
			// Taking away g2.Width and g2.Height removes the padding so the offset is measured
			// from g1; adding g1.Pos minus g2.Pos accounts for the two rasters' own origins.
			bmp.GridToWorld(g1.Pos.X - g2.Pos.X + resx - g2.Width, g1.Pos.Y - g2.Pos.Y + resy - g2.Height, out gpdx, out gpdy);
			g2mat = Matrix2d.CreateTranslation(gpdx, gpdy);
		}
	}
}
