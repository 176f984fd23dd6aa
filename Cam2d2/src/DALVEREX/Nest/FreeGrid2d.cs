/*
 * Sorts items by their extents into a fixed grid of xcnt by ycnt cells laid over box, so a
 * rectangle query only checks items in the cells it touches. Add stores each item, with its
 * extents widened by Offset(0.000001), in every cell those extents cover. Collect gathers the
 * stored items whose extents overlap a query box, and All returns every item. Both collect through
 * a Set, so an item that spans several cells comes back once.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVEREX.Nest
{
	public class FreeGrid2d<T> where T : IExtents2d
	{
		private List<Pair<Extents2d, T>>[,] grid;
		private Extents2d box;
		private int xcnt;
		private int ycnt;

		public FreeGrid2d(Extents2d box, int xcnt, int ycnt)
		{
			this.box = box;
			this.xcnt = xcnt;
			this.ycnt = ycnt;
			grid = new List<Pair<Extents2d, T>>[xcnt, ycnt];
		}

		public void Add(T pl)
		{
			// Maps world coordinates to cell indices: with box.Left 0, Width 100 and xcnt 10, a
			// Left of 35 gives cell 3. Clamping moves items past the box edges into the border
			// cells.
			int xmin = (int)((pl.Extents.Left - box.Left) / box.Width * xcnt);
			int xmax = (int)((pl.Extents.Right - box.Left) / box.Width * xcnt);
			int ymin = (int)((pl.Extents.Bottom - box.Bottom) / box.Height * ycnt);
			int ymax = (int)((pl.Extents.Top - box.Bottom) / box.Height * ycnt);
			
			xmin = Calc.Clamp(xmin, 0, xcnt - 1);
			xmax = Calc.Clamp(xmax, 0, xcnt - 1);
			ymin = Calc.Clamp(ymin, 0, ycnt - 1);
			ymax = Calc.Clamp(ymax, 0, ycnt - 1);

			for(int x = xmin; x <= xmax; ++x)
			{
				for (int y = ymin; y <= ymax; ++y)
				{
					if (grid[x, y] == null)
					{
						grid[x, y] = new List<Pair<Extents2d, T>>();
					}
					Extents2d ext = pl.Extents;
					// Collect tests against these widened extents, not the item's own.
					ext.Offset(0.000001);
					grid[x, y].Add(new Pair<Extents2d, T>(ext, pl));
				}
			}
		}

		public List<T> Collect(Extents2d bb)
		{
			int xmin = (int)((bb.Left - box.Left) / box.Width * xcnt);
			int xmax = (int)((bb.Right - box.Left) / box.Width * xcnt);
			int ymin = (int)((bb.Bottom - box.Bottom) / box.Height * ycnt);
			int ymax = (int)((bb.Top - box.Bottom) / box.Height * ycnt);
			
			xmin = Calc.Clamp(xmin, 0, xcnt - 1);
			xmax = Calc.Clamp(xmax, 0, xcnt - 1);
			ymin = Calc.Clamp(ymin, 0, ycnt - 1);
			ymax = Calc.Clamp(ymax, 0, ycnt - 1);

			Set<T> set = new Set<T>();

			for (int x = xmin; x <= xmax; ++x)
			{
				for (int y = ymin; y <= ymax; ++y)
				{
					List<Pair<Extents2d, T>> cell = grid[x, y];
					if (cell == null)
						continue;
					foreach (Pair<Extents2d, T> pl in cell)
					{
						// Cells only narrow the candidates; this test against the stored extents
						// decides what is returned.
						if (bb.Overlaps(pl.First))
						{
							set.Add(pl.Second);
						}
					}
				}
			}
			List<T> result = new List<T>();
			foreach (T pl in set)
			{
				result.Add(pl);
			}
			return result;	
		}

		/// <summary>
		/// Walks every cell, so the cost grows with xcnt*ycnt even when few items were added.
		/// </summary>
		public List<T> All()
		{
			Set<T> set = new Set<T>();
			for (int x = 0; x < xcnt; ++x)
			{
				for (int y = 0; y < ycnt; ++y)
				{
					List<Pair<Extents2d, T>> cell = grid[x, y];
					if (cell == null)
						continue;
					foreach (Pair<Extents2d, T> pl in cell)
					{
						set.Add(pl.Second);
					}
				}
			}
			List<T> result = new List<T>();
			foreach (T pl in set)
			{
				result.Add(pl);
			}
			return result;
		}
	}
}
