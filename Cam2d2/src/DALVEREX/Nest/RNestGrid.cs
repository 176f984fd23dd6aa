/*
 * Buckets rectangles into a uniform grid of cells laid over an enlarged copy of a sheet box, so
 * overlap tests and neighbour lookups only scan the cells a query box spans. Add stores a box in
 * every cell it touches. Overlaps and Collect map a query box to the same cell range and search
 * the lists held there.
 */
using System.Collections.Generic;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
namespace DALVEREX.Nest{
	class RNestGrid
	{
		Extents2d box;
		int rows, cols;
		double cellw, cellh;
		List< List< List< Extents2d > > > boxes;
		
		/// <summary>
		/// With zero rows, Add, Overlaps and Collect all return at once without touching the box or
		/// the cell lists.
		/// </summary>
		public RNestGrid()
		{ rows = cols = 0;}

		public RNestGrid(Extents2d bb, int r, int c)
		{
			box = new Extents2d(bb);
			// A copy of the box is grown slightly so rectangles lying on the sheet edge still fall
			// inside the grid; the caller's sheet stays as it is.
			box.Offset(0.1);
			rows = r;	cols = c;
			cellw = box.Width / cols; cellh = box.Height / rows;
			boxes = new List<List<List<Extents2d>>>();
			for( int row = 0; row < rows; row++ ) {
				List<List<Extents2d>> l = new List<List<Extents2d>>();
				for( int col = 0; col < cols; col++ ) {
					List<Extents2d> l1= new List<Extents2d>();
					l.Add(l1);
				}
				boxes.Add(l);
			}
		}
		
		/// <summary>
		/// Keeps both index ranges inside the grid, so boxes lying partly or wholly outside land in
		/// the edge cells instead of indexing out of range.
		/// </summary>
		void Clamp(ref int minx, ref int maxx, ref int miny, ref int maxy)
		{
			if( minx < 0) minx = 0;
			if( minx >= cols ) minx = cols-1;
			if( maxx < minx ) maxx = minx;			
			if( maxx >= cols ) maxx = cols-1;
			if( miny < 0 ) miny = 0;
			if( miny >= rows ) miny = rows-1;
			if( maxy < miny ) maxy = miny;
			if( maxy >= rows ) maxy = rows-1;
		}
		
		public void Add(Extents2d bb)
		{
			if( rows <= 0 ) return;
			// The cell index is the box edge's fraction of the grid width times the cell count,
			// truncated: with a grid 100 wide and 50 columns, a left edge 10 in gives column 5.
			int minx = (int)((bb.Left-box.Left)/box.Width * cols);
			int maxx = (int)((bb.Right-box.Left)/box.Width * cols);
			int miny = (int)((bb.Bottom-box.Bottom)/box.Height * rows);
			int maxy = (int)((bb.Top-box.Bottom)/box.Height * rows);
			Clamp(ref minx, ref maxx, ref miny, ref maxy);
			
			for( int col = minx; col <= maxx; col++ ) {
				for( int row = miny; row <= maxy; row++ ) {
					boxes[col][row].Add(bb);
				}
			}
		}
		
		/// <summary>
		/// Edges closer than 1e-9 count as apart, so boxes that only touch do not overlap.
		/// </summary>
		static bool Overlap( Extents2d bb1, Extents2d bb2 )
		{
			if( bb2.Right < bb1.Left + 1e-9) return false;
			else if( bb2.Left > bb1.Right - 1e-9) return false;
			else if( bb2.Top < bb1.Bottom + 1e-9 ) return false;
			else if( bb2.Bottom > bb1.Top - 1e-9 ) return false;
			return true;
		}
		
		/// <summary>
		/// Returns on the first stored box that overlaps and hands it back through b. When the
		/// result is false, b may still hold the last box tested.
		/// </summary>
		public bool Overlaps(Extents2d bb, ref Extents2d b)
		{
			if( rows <= 0 ) return false;
			int minx = (int)((bb.Left-box.Left)/box.Width * cols);
			int maxx = (int)((bb.Right-box.Left)/box.Width * cols);
			int miny = (int)((bb.Bottom-box.Bottom)/box.Height * rows);
			int maxy = (int)((bb.Top-box.Bottom)/box.Height * rows);
			Clamp(ref minx, ref maxx, ref miny, ref maxy);
			
			for( int col = minx; col <= maxx; col++ ) {
				for( int row = miny; row <= maxy; row++ ) {
					for( int i = 0; i < boxes[col][row].Count; i++ ) {
						b = boxes[col][row][i];
						if( Overlap(bb, b) ) return true;
					}
				}
			}			
			return false;
		}
		
		public List<Extents2d> Collect(Extents2d bb)
		{
			List<Extents2d> ret = new List<Extents2d>();
			if( rows <= 0 ) return ret;
			int minx = (int)((bb.Left-box.Left)/box.Width * cols);
			int maxx = (int)((bb.Right-box.Left)/box.Width * cols);
			int miny = (int)((bb.Bottom-box.Bottom)/box.Height * rows);
			int maxy = (int)((bb.Top-box.Bottom)/box.Height * rows);
			Clamp(ref minx, ref maxx, ref miny, ref maxy);
			// A box spanning several cells is stored in each of them, so results go through a Set
			// before the list is built.
			Set<Extents2d> set = new Set<Extents2d>();
			for( int col = minx; col <= maxx; col++ ) {
				for( int row = miny; row <= maxy; row++ ) {
					for( int i = 0; i < boxes[col][row].Count; i++ ) 
						set.Add(boxes[col][row][i]);		
				}
			}	
			foreach( Extents2d b in set ) 
				ret.Add(b);
			return ret;
		}
	}
}
