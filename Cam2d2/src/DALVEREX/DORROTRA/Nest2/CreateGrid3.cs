using DALVEREX.Genamo;
using System.Collections.Generic;
using System;

namespace DALVEREX.DORROTRA.Nest2
{
	class CreateGrid3 {
		double acc = 0.000001;

		/// <summary>
		/// For each height in the grid, store the left or right locations of the scan
		/// </summary>
		public List<double>[] scanleft;
		public List<double>[] scanright;
		/// <summary>
		/// The overall height of the scan, in world coordinates
		/// </summary>
		public double left, right, width;
		public int height, bottom, top;
		double gridsize;


		double GetX(Arc2d a,double y) {
			// Outside the arc's y range the near end point's x is returned, so a band that passes
			// an end clamps there.
			if(a.Y1 == a.Y2) return a.X2;
			if(a.Y1 < a.Y2) {
				if(a.Y2 <= y) return a.X2;
				if(a.Y1 >= y) return a.X1;
			} else {
				if(a.Y1 <= y) return a.X1;
				if(a.Y2 >= y) return a.X2;
			}
			return a.GetX(y);
		}
		/// <summary>
		/// Creates a series of x,y points at the given grid resolution.  For each (x,y) point the following is stored:
		/// (1) the left-most point that the region can be placed so that it doesn't intersect the region's points
		/// (2) the right-most point that the region's rotated-about-the-center-of-mass representation intersects the points
		/// </summary>
		public void CreateSpanGrid(Region2d reg,double gridsize,bool needsplit) {
			this.gridsize = gridsize;
			Extents2d ext = reg.Extents;
			left = ext.Left;
			right = ext.Right;
			bottom = (int)Math.Floor(ext.Bottom/gridsize);
			top = (int)Math.Floor((ext.Top-acc)/gridsize);
			width = right-left;

			height = top-bottom+1;
			scanleft = new List<double>[height];
			scanright = new List<double>[height];
			for(int y=0;y<height;y++) {
				scanleft[y] = new List<double>();
				scanright[y] = new List<double>();
			}
			foreach(Poly2d p in reg) {
				if(needsplit) Add(SplitArcs(p));
				else Add(p);
			}
			// The lists are sorted after all polygons are added, so left and right values from
			// separate outlines line up in order.
			for(int i=0;i<height;i++) {
				scanleft[i].Sort();
				scanright[i].Sort();
			}
		}

		/// <summary>
		/// Split each arc to have angles between 0 and 90 degrees.
		/// </summary>
		/// <param name="r"></param>
		/// <returns></returns>
		public Region2d SplitArcs(Region2d r) {
			Region2d ret = new Region2d();
			foreach(Poly2d p in r) ret.Add(SplitArcs(p));
			return ret;
		}

		public Poly2d SplitArcs(Poly2d pl) {
			Poly2d ret = new Poly2d();
			foreach(Arc2d a in pl) {
				if(a.Linear) {
					ret.Add(a);
					continue;
				}
				List<double> pars = new List<double>();
				pars.Add(0.0);
				// Cutting at the four compass points gives pieces that never bend past a quadrant,
				// so each is monotone in x and y, as GetX needs.
				Point2d e = a.Center.Polar(0.0,a.Radius);
				Point2d n = a.Center.Polar(Math.PI/2,a.Radius);
				Point2d w = a.Center.Polar(Math.PI,a.Radius);
				Point2d s = a.Center.Polar(3*Math.PI/2,a.Radius);
				if(a.IsCirclePointOnArc(e)) pars.Add(a.Param(e));
				if(a.IsCirclePointOnArc(n)) pars.Add(a.Param(n));
				if(a.IsCirclePointOnArc(w)) pars.Add(a.Param(w));
				if(a.IsCirclePointOnArc(s)) pars.Add(a.Param(s));
				pars.Add(1.0);
				pars.Sort();
				for(int i=1;i<pars.Count;i++) {
					Arc2d aa = Arc2d.CreateCSE(a.Center,a.Eval(pars[i-1]),a.Eval(pars[i]),a.Direction);
					// Pieces shorter than 1e-6, made when a cut falls on an end point, are
					// dropped.
					if(aa.Length>0.000001)
						ret.Add(aa);
				}
			}
			ret.Closed = true;
			return ret;
		}

		/// <summary>
		/// Add a shape to the given scan grid
		/// </summary>
		/// <param name="pl"></param>
		void Add(Poly2d pl) {
			int c = pl.NodeCount;
			int b = pl.EdgeCount;
			int leftmost = 0;
			for(int i=1;i<c;i++)
				if(pl[i].CompareTo(pl[leftmost]) <= 0) leftmost = i;

			// The walk starts at the lowest-left node, and each edge is given to the right or left
			// side by its direction against that node order.
			bool right = pl[leftmost].CompareTo(pl[leftmost+1]) <= 0;
			Nullable<double>[] scan = new Nullable<double>[height];
			int miny = height;
			int maxy = -1;

			for(int i=0;i<b;i++) {
				int id = leftmost+i;
				bool edgeright = pl[id].CompareTo(pl[id+1]) <= 0;
				// Each time the direction changes, the run collected so far is flushed and a new
				// one begins, so every monotone run adds one value per row.
				if(edgeright != right) {
					CopyTempScan(right,scan,miny,maxy);
					right = edgeright;
					scan = new Nullable<double>[height];
					miny = height;
					maxy = -1;
				}
				ScanSeg(pl.Arc(id),scan,right,ref miny,ref maxy);
			}
			CopyTempScan(right,scan,miny,maxy);
		}

		/// <summary>
		/// Scan a line segment into the Nullable<double> array scan.  Keep track
		/// of the min and max indices scanned
		/// </summary>
		/// <param name="scan"></param>
		void ScanSeg(Arc2d a,Nullable<double>[] scan,bool right,ref int miny,ref int maxy) {
			int lowy,highy;
			if(right) {
				lowy = (int)Math.Floor(a.Y1/gridsize);
				// acc keeps an edge ending exactly on a grid line out of the row above it; with
				// grid 1 and Y2 3.0, the top row is 2, not 3.
				highy = (int)Math.Floor((a.Y2-acc)/gridsize);
			} else {
				lowy = (int)Math.Floor(a.Y2/gridsize);
				highy = (int)Math.Floor((a.Y1-acc)/gridsize);
			}
			if(lowy-bottom<miny) miny = lowy-bottom;
			if(highy-bottom>maxy) maxy = highy-bottom;

			for(int i=lowy;i<=highy;i++) {
				double v;
				double x1 = GetX(a,i*gridsize)-left;
				double x2 = GetX(a,(i+1)*gridsize)-left;
				
				if(right) {
					// The right side keeps the largest x across the row band and the left side the
					// smallest, so each span covers the whole band.
					v = Math.Max(x1,x2);
					if(scan[i-bottom]!=null && v <= scan[i-bottom]) continue;
					scan[i-bottom] = v;
				} else {
					v = Math.Min(x1,x2);
					if(scan[i-bottom]!=null && v >= scan[i-bottom]) continue;
					scan[i-bottom] = v;
				}
			}
		}

		/// <summary>
		/// Copy a temporary scan line into the right or left scan buffers, starting
		/// at index miny and ending with maxy
		/// </summary>
		/// <param name="right"></param>
		/// <param name="scan"></param>
		/// <param name="miny"></param>
		/// <param name="maxy"></param>
		void CopyTempScan(bool right,Nullable<double>[] scan,int miny,int maxy) {
			for(int i=miny;i<=maxy;i++) {
				// Every index from miny to maxy must have been written by ScanSeg, or the cast of
				// a null value throws.
				if(right) scanright[i].Add((double)scan[i]);
				else scanleft[i].Add((double)scan[i]);
			}
		}
	}

	public class FloodFill {
		internal class Ival {
			public double left,right;
			public bool used;
			public Ival(double l,double r) {
				left = l;
				right = r;
			}
			public double Length {
				get { return right-left; }
			}
		}
		List<List<Ival>> rows;

		double TotalLength;
		/// <summary>
		/// fac is not used; the measure is the count of open intervals across all rows.
		/// </summary>
		public double Measure(double fac) {
			double ret = 0;
			foreach(List<Ival> v in rows) {
				ret += v.Count;
			}
			return ret;
		}

		public FloodFill(List<List<double>> rows,double w) {
			this.rows = new List<List<Ival>>();
			this.rows.Add(new List<Ival>());
			this.rows[0].Add(new Ival(-1,w+1));
			TotalLength += w+2;
			for(int r=0;r<rows.Count;r++) {
				this.rows.Add(new List<Ival>());
				if(rows[r].Count==0) {
					Ival v = new Ival(-1,w+1);
					this.rows[r+1].Add(v);
					TotalLength += v.Length;
					continue;
				}
				// The input row is shape edges in left, right pairs; the gaps between them become
				// the open intervals, with a width-1 border outside 0 and w.
				if(rows[r][0] > 0) {
					Ival v = new Ival(-1,rows[r][0]);
					this.rows[r+1].Add(v);
					TotalLength += v.Length;
				} else { // if p is (0,3), put an outside border of 1 between 0 and 1.  When combined left to right, there will still be a border
					TotalLength += 1;
					this.rows[r+1].Add(new Ival(-1,0));
				}
				// Pairs are taken from index 1, so odd entries are gap starts and even entries gap
				// ends; an even count is assumed.
				for(int c=1;c<rows[r].Count-1;c+=2) {
					Ival v = new Ival(rows[r][c],rows[r][c+1]);
					this.rows[r+1].Add(v);
					TotalLength += v.Length;
				}
				if(rows[r][rows[r].Count-1] < w) {
					Ival v = new Ival(rows[r][rows[r].Count-1],w+1);
					this.rows[r+1].Add(v);
					TotalLength += v.Length;
				} else {
					this.rows[r+1].Add(new Ival(w,w+1));
					TotalLength += 1;
				}
			}
			this.rows.Add(new List<Ival>());
			this.rows[this.rows.Count-1].Add(new Ival(-1,w+1));
			TotalLength += w+2;
		}


		/// <summary>
		/// Do flood filling, and return the length of the used regions.
		/// </summary>
		/// <returns></returns>
		public double Fill() {
			double cur = 0;
			FillRecursive(0,0,ref cur);
			// Fill starts in the outer sentinel row, so the result is the length no outside path
			// reaches, meaning the parts plus closed holes.
			return TotalLength-cur;
		}

		/// <summary>
		/// Plot the isivals of the table as line segments.  The white holes are colored red.
		/// </summary>
		public void Plot() {
			for(int y=0;y<rows.Count;y++)
				for(int x=0;x<rows[y].Count;x++) {
					CAD.CadAPI.AddLine(new Point2d(rows[y][x].left,y),new Point2d(rows[y][x].right,y),rows[y][x].used ? CadColor.Red : CadColor.Yellow);
				}
			CoreAPI.Redraw();
		}

		/// <summary>
		/// Do the main flood filling recursion, starting from hole r, c.
		/// </summary>
		/// <param name="r"></param>
		/// <param name="c"></param>
		/// <param name="l"></param>
		void FillRecursive(int r,int c,ref double l) {
			// The used flag makes each interval count once and ends the recursion; a deep chain of
			// connected intervals can still overflow the stack.
			if(rows[r][c].used) return;
			l += rows[r][c].Length;
			rows[r][c].used = true;
			Recurse(r+1,rows[r][c],ref l);
			Recurse(r-1,rows[r][c],ref l);
		}

		/// <summary>
		/// Given an ival and a row number, find all the holes on the given
		/// row that intersect with the given ival, and flood fill on those
		/// holes.
		/// </summary>
		/// <param name="r"></param>
		/// <param name="v"></param>
		/// <param name="l"></param>
		void Recurse(int r,Ival v,ref double l) {
			// Row 0 and the last row are sentinel rows that cover the full width, so the fill can
			// reach every open gap from outside.
			if(r >= rows.Count || r<0) return;
			for(int c=0;c<rows[r].Count;c++) {
				Ival ival = rows[r][c];
				// Intervals in a row are sorted left to right, so the scan can stop at the first
				// one starting past v.
				if(ival.right <= v.left) continue;
				if(ival.left >= v.right) break;
				FillRecursive(r,c,ref l);
			}
		}

		/// <summary>
		/// Given two sets of rows, merge them together
		/// </summary>
		/// <param name="rows1"></param>
		/// <param name="rows2"></param>
		/// <param name="pos"></param>
		/// <param name="GridSize"></param>
		public static void MergeRows(List<List<double>> rows1,List<List<double>> rows2,Point2d pos,double GridSize) {
			// The row index is truncated, so pos.y should sit on a grid line; rows1 must already
			// hold rows r to r + rows2.Count - 1.
			int r = (int)(pos.y/GridSize);
			double col = pos.x;
			for(int y=0;y<rows2.Count;y++) {
				for(int x=0;x<rows2[y].Count;x+=2) {
					double left = rows2[y][x]+col;
					double right = rows2[y][x+1]+col;
					Insert(rows1[r+y],left,right);
				}
			}
		}

		/// <summary>
		/// Given a list of left right values, representing intervals, inert the interval left...right into that row,
		/// and merge intervals as necessary
		/// </summary>
		/// <param name="row"></param>
		/// <param name="left"></param>
		/// <param name="right"></param>
		static void Insert(List<double> row,double left,double right) {
			for(int ix=0;ix<row.Count;ix+=2) {
				double l = row[ix];
				double r = row[ix+1];
				// Rows are sorted pairs of left and right values; a new interval that ends before
				// a pair starts is put in front of it, left first.
				if(right < l) {
					row.Insert(ix,right);
					row.Insert(ix,left);
					return;
				}
				// For overlap the pair is widened, then later pairs inside the new right end are
				// removed, and one pair that straddles it is joined in.
				if(left < r) {
					l = Math.Min(left,l);
					r = Math.Max(right,r);
					row[ix] = l;
					row[ix+1] = r;
					int jj;
					for(jj=ix+2;jj<row.Count;) {
						if(row[jj+1] <= r) {
							row.RemoveRange(jj,2);
							continue;
						}
						if(row[jj] >= r) break;
						row[ix+1] = row[jj+1];
						r = row[ix+1];
						row.RemoveRange(jj,2);
						break;
					}
					return;
				}
			}
			row.Add(left);
			row.Add(right);
		}

	}

	// A simple bitmap class.  Notice it's col major order, which is more natural that Bitmap (in DORROTRA.Nest)
	public class BGrid {
		// ignore direction
		const int RIGHT = 0;
		const int DOWN = 1;
		const int LEFT = 2;
		const int UP = 3;
		public int w,h;
		public byte[] grid;

		public BGrid(int w,int h) {
			grid = new byte[w*h];
			this.w = w;
			this.h = h;
		}

		public bool this[int x,int y] {
			get {
			// Reads outside the grid return false and writes there are dropped, so callers may
			// probe neighbours past the border.
			if(x < 0 || x >= w || y < 0 || y >= h) return false;
			return grid[x+y*w]!=0;
			}
			set {
			if(x < 0 || x >= w || y < 0 || y >= h) return;
			grid[x+y*w] = value ? (byte)1 : (byte)0;
			}
		}

		/// <summary>
		/// Create a bitmap from the given region.  This is used during building and dilating
		/// the shapes.
		/// </summary>
		/// <param name="reg"></param>
		/// <param name="gridsize"></param>
		public BGrid(Region2d reg,double gridsize) {
			Extents2d ext = reg.Extents;
			// Sampling starts at the lower-left corner, with one more sample than whole cells; a
			// 10 by 4 extent at grid 2 gives 6 by 3 samples.
			w = (int)(ext.Width/gridsize)+1;
			h = (int)(ext.Height/gridsize)+1;
			grid = new byte[w*h];
			for(int x=0;x<w;x++) {
				for(int y=0;y<h;y++) {
					Point2d p = new Point2d(ext.Left+x*gridsize,ext.Bottom+y*gridsize);
					if(reg.Contains(p)) this[x,y] = true;
				}
			}
		}

		/// <summary>
		/// Create a BGrid from a flodod grid.  This is use during simulation, and
		/// for debugging so that flood filled rasters can be seen in CAD.
		/// </summary>
		/// <param name="g"></param>
		public BGrid(SpanGrid2 g) {
			h = g.Count;
			w = (int)(g.Width/g.GridSize)+1;
			grid = new byte[w*h];
			for(int y=0;y<g.Count;y++) {
				for(int x=0;x<g.rows[y].Count;x+=2) {
					int left = (int)Math.Floor(g.rows[y][x]/g.GridSize);
					int right = (int)Math.Floor(g.rows[y][x+1]/g.GridSize);
					for(int i=left;i<=right;i++)
						this[i,y] = true;
				}
			}
		}

		/// <summary>
		/// Given a bitmap, return the polygons that make it up.  This is used during
		/// debugging to view that dilation is correctly working
		/// </summary>
		public Region2d Boundary() {
			Region2d reg = new Region2d();
			BGrid grid = new BGrid(w,h);
			for(int y=0;y<h;y++)
				for(int x=0;x<w;x++) {
					// A contour starts only at a left edge that has not been traced yet; the
					// second grid stops the same outline being traced twice.
					if(this[x,y] && !this[x-1,y] && !grid[x,y]) {
						Poly2d pl = ScanContour(x,y);
						foreach(PolyPoint2d pt in pl.Points) {
							grid[(int)pt.x,(int)pt.y] = true;
						}
						reg.AddRaw(pl);
					}
				}
			return reg;
		}

		Poly2d ScanContour(int x,int y) {
			int lastdir = UP;
			int startx = x;
			int starty = y;
			Poly2d ret = new Poly2d();
			do {
				ret.Add(x,y);
				// Turning left first, (lastdir+3)%4, keeps the trace on the outer edge of the
				// pixels; trying three directions is enough because every step leaves a pixel on
				// one side.
				int scandir = (lastdir+3)%4;
				for(int i=0;i<3;i++) {
					if(scandir==UP && this[x,y-1]) {
						lastdir = UP;
						y=y-1;
						break;
					}
					if(scandir==RIGHT && this[x,y]) {
						lastdir = RIGHT;
						x=x+1;
						break;
					}
					if(scandir==DOWN && this[x-1,y]) {
						lastdir = DOWN;
						y=y+1;
						break;
					}
					if(scandir==LEFT && this[x-1,y-1]) {
						lastdir = LEFT;
						x=x-1;
						break;
					}
					scandir = (scandir+1)%4;
					
				}
			} while(x!=startx || y!=starty);
			ret.Closed = true;
			return ret;
		}

		// simple plotting routine for debugging
		public void Plot(int col) {
			for(int x=0;x<w;x++)
				for(int y=0;y<h;y++)
					if(this[x,y]) {
						Extents2d ex = new Extents2d(x,y,x+1,y+1);
						CAD.CadAPI.AddSolidPoly(ex.ToPoly(),col);
					}
		}

		public void Blit(BGrid g,int xpos,int ypos) {
			for(int x=0;x<g.w;x++)
				for(int y=0;y<g.h;y++) {
					if(g[x,y]) this[xpos+x,ypos+y] = true;
				}
		}

		/// <summary>
		/// Rotate this grid 180 degrees
		/// </summary>
		public BGrid Rotate180() {
			BGrid ret = new BGrid(w,h);
			for(int x=0;x<w;x++)
				for(int y=0;y<h;y++) {
					if(this[x,y])
						ret[w-x-1,h-y-1] = true;
				}
			return ret;
		}

		public List<int> BorderPixels() {
			List<int> ret = new List<int>();
			for(int x=0;x<w;x++) {
				for(int y=0;y<h;y++) {
					int W = w;
					if(this[x,y]) continue;
					for(int i=x-1;i<=x+1;i++) for(int j=y-1;j<=y+1;j++) {
						// The offset uses row-major x + y*w, and it can fall outside the grid for
						// neighbours past an edge.
						int offset = j*W+i;
						if(this[i,j]) {
							ret.Add(offset);
							break;
						}
					}
				}					
			}
			return ret;
		}

		public Pair<int,int> BotLeft() {
			for(int y=0;y<h;y++)
				for(int x=0;x<w;x++)
					if(this[x,y])
						return new Pair<int,int>(x,y);
			return null;
		}

		/// <summary>
		/// Dilate this bitmap with the given rotated bitmap.  The dilation is done
		/// by finding a border pixel in this bitmap, and then if that border pixel
		/// intersects with the g bitmap, then blit the g bitmap onto the current location
		/// of the border pixel.  
		/// </summary>
		/// <param name="g"></param>
		public BGrid Dilate(BGrid g) {
			// BotLeft returns null for an empty g, and the offset lines below would then throw.
			Pair<int,int> bl = g.BotLeft();
			BGrid gr = g.Rotate180();
			// The result is padded by the full size of g on every side, so blits near the border
			// of this grid stay in range.
			BGrid ret = new BGrid(w+g.w*2,h+g.h*2);
			ret.Blit(this,g.w,g.h);
			// The offsets line up g's lowest-left set pixel, after the 180 degree turn, with the
			// empty pixel next to the shape.
			int offx = g.w-bl.First-1;
			int offy = g.h-bl.Second-1;
			for(int x=0;x<w;x++)
				for(int y=0;y<h;y++) {
					if(this[x,y]) continue;
					for(int i=x-1;i<=x+1;i++) if(i>=0 && i<w)
						for(int j=y-1;j<=y+1;j++) if(j>=0 && j<h) {
							if(this[i,j]) {
							ret.Blit(gr,g.w+x-offx,g.h+y-offy);
							break;
							}
						}
				}

			return ret;
		}
	}

	/// <summary>
	/// A north east edge wraps an arc so that we can quickly determine
	/// the Y value of a point on the arc with a given X coordinate
	/// </summary>
	internal class NE2Edge : IExtents2d
	{
		Extents2d bb;
		public Arc2d a;
		double r;
		bool bottom;
		public NE2Edge(Arc2d a) {
			this.a = a;
			r = a.Radius;
			bb = a.Extents;
			// The side decides whether GetY takes the upper or lower half of the circle.
			bottom = a.SideXMonotone()==Side.Bottom;
		}
		public Extents2d Extents {
			get { return bb; }
		}


		public double GetY(double x) {
			if(a.Linear) {
				double h = a.Y2-a.Y1;
				double w = a.X2-a.X1;
				// The slope form divides by w/h, so a horizontal line, where h is zero, gives an
				// infinite ratio and returns Y1.
				return ((x-a.X1) / (w/h)+a.Y1);
			}
			double d = a.Center.x-x;
			// This gives NaN when x lies farther from the centre than the radius, so x must stay
			// inside the arc's span.
			double e = Math.Sqrt(r*r-d*d);
			if(!bottom) {
				return a.Center.Y+e;
			} else {
				return a.Center.Y-e;
			}
		}

		/// <summary>
		/// Return the X coordinate of the tangent point on the circle
		/// of a line from the origin
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		private double GetTangentX(NE2Edge e) {
			Point2d g = new Line2d(a.Start,a.End).ClosestPointInfinite(e.a.Center);	// closest point on perpendicular through center
			return e.a.Center.Polar(e.a.Center.Angle(g),e.r).X;							// polar back out to circumfrence
		}
		
		/// <summary>
		/// Compute the vertical distance between two north east edges.  The
		/// distance is constant except for specific cases where one is a line and the
		/// other isn't, and in that case the distance varies over some range (i.e.
		/// its a local slope).  Note that if the shapes are allowed to intersect then
		/// the distance computed is wrong, but that's ok because the optimizer should
		/// never allow that.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		internal double VerDist(NE2Edge e,double maxt) {
			double eps = 0.001;
			double ret = maxt;
			// compute the normal distance
			if(a.X1 >= e.a.X2) {
				double diff1 = a.Y1-e.GetY(a.X1); // up_edge.y1-low_edge.Y(up_edge.x1)
				if(diff1 < ret && diff1 > -eps) ret = diff1;
			} else {
				double diff3 = GetY(e.a.X2)-e.a.Y2; // up_edge.y2-low_edge.Y(up_edge.x1);
				if(diff3 < ret && diff3 > -eps) ret = diff3;
			}
			if(a.X2 <= e.a.X1) {
				double diff2 = a.Y2-e.GetY(a.X2); // up_edge.y2-low_edge.Y(up_edge.x2);
				if(diff2 < ret && diff2 > -eps) ret = diff2;
			} else {
				double diff4 = GetY(e.a.X1)-e.a.Y1; // up_edge.y1-low_edge.Y(up_edge.y1);
				if(diff4 < ret && diff4 > -eps) ret = diff4;
			}
			// Gaps within eps below zero count as touching, so a slight overlap from rounding
			// yields zero instead of a negative drop.
			if(ret <= 0.000001) return 0;				// if the tangent distance is shorter than all the nTangents, zero is returned.
			if(a.Linear && e.a.Linear) return ret;		// if both are lines, there are no nTangents

			// compute the nTangents
			double x = double.MaxValue;
			if(a.Linear || e.a.Linear) {				// mixture of horiz and arc
				if(a.Linear && !e.bottom) 
					x = GetTangentX(e);					//   the top is a line, low is arc, so compute the tangent point of low arc
				else if(e.a.Linear && bottom)
					x = e.GetTangentX(this);			//   the low is a line, high is arc, so compute  tangent of high arc
			} else {									// are arcs both on the top, bottom, or one of each type
				if(!bottom && e.bottom) return ret;		// are normal distance
				if(!bottom && !e.bottom && r > e.r) {	// two arcs on the top, left of low arc
					double rd = r-e.r;					// radius difference
					double cd = a.Center.x-e.a.Center.x;// center difference
					// Where two circles share a tangent line, the touching x lies r/(r - e.r) of
					// the way between centres, counted from this centre.
					double tanx = (r*cd)/rd;			// tangent difference
					x = a.Center.x-tanx;
				} else if(bottom && !e.bottom) {		// two arcs on the top and bottom
					double rs = r+e.r;					// radius sum
					double cd = a.Center.x-e.a.Center.x;
					// For a bottom arc over a top arc the tangent point divides the centre
					// distance as r to r + e.r.
					double tanx = (r*cd)/rs;
					x = a.Center.x-tanx;
				} else if(bottom && e.bottom && r < e.r) {	// two arcs on the bottom
					double rd = e.r-r;					// radius difference
					double cd = e.a.Center.x-a.Center.x;// center difference
					double tanx = (e.r*cd)/rd;
					x = e.a.Center.x-tanx;
				}
			}
			// The tangent x must lie inside both spans; this edge runs X1 to X2 with X1 smaller,
			// and e runs X2 to X1 with X2 smaller.
			if(x>a.X1 && x<a.X2 && x>e.a.X2 && x<e.a.X1) {	// if the nTangent point, x, x inside both lines.
				double diff = GetY(x)-e.GetY(x);				// the distance at the nTangent point
				if(diff < ret && diff > -eps) {					// if the nTangent distance length is shorter than the reg. dist. length, then it's the new min. dist.
					ret = diff;
					if(ret < 0.000001)
						return 0;
				}
			}
			return ret;
		}
	}

	/// <summary>
	/// Bump uses the stored NE2Edges to compute the min vertical distance
	/// between a new shape and all the stored shapes
	/// </summary>
	internal class NE2Bump {
		GeometryGrid2d<NE2Edge> grid;

		/// <summary>
		/// Copy the grid data structure
		/// </summary>
		/// <param name="b"></param>
		public NE2Bump(NE2Bump b) {
			grid = new GeometryGrid2d<NE2Edge>(b.grid);
		}

		/// <summary>
		/// Create a grid; the number of grids scales
		/// with the size of the sheet.  If the sheet becomes large, then the number
		/// of grids is too small, but in practice sheets are never labeled that way.
		/// </summary>
		/// <param name="sheet"></param>
		public NE2Bump(Extents2d sheet) {
			// One cell per 200 units of sheet, with at least 10 per axis; a 3000 by 1500 sheet
			// gives 15 by 10 cells.
			int w = (int)(sheet.Width/200);
			if(w<10) w = 10;
			int h = (int)(sheet.Height/200);
			if(h<10) h = 10;
			grid = new GeometryGrid2d<NE2Edge>(sheet,w,h);
		}

		/// <summary>
		/// Add a region to the grid
		/// </summary>
		/// <param name="r"></param>
		public void Add(Region2d r) {
			foreach(Poly2d pl in r) {
				foreach(Arc2d a in pl) {
					// Placed shapes keep only edges running right to left, with X1 greater than
					// X2, so they face the opposite way to the moving part's edges in Bump.
					if(a.X1-a.X2 <= 0.000001) continue;
					grid.Add(new NE2Edge(a));
				}
			}
		}

		public List<LinkListNode<Entity>> Plot(int col) {
			List<LinkListNode<Entity>> ret = new List<LinkListNode<Entity>>();
			foreach(NE2Edge edge in grid.Collect(grid.Extents)) {
				ret.Add(CAD.CadAPI.AddArc(edge.a,col));
			}
			return ret;
		}

		/// <summary>
		/// Compute the max vertical distance that the given region can be moved down
		/// one region1.Bottom-maxt) before it intersects with one of the edges
		/// </summary>
		/// <param name="reg"></param>
		/// <param name="maxt"></param>
		/// <returns></returns>
		public double Bump(Region2d reg,double maxt) {
			double eps = 0.0001;
			double ret = maxt;
			Extents2d regext = reg.Extents;
			// The search box is stretched down by maxt so it collects every placed edge the part
			// could meet while dropping that far.
			regext.Bottom -= maxt;
			List<NE2Edge> bot = new List<NE2Edge>();
			foreach(Poly2d p in reg) {
				foreach(Arc2d a in p) {
					// Only edges running left to right, with X2 greater than X1, are kept from the
					// moving part; vertical and right-to-left edges are skipped.
					if(a.X2-a.X1 <= 0.000001) continue;
					bot.Add(new NE2Edge(a));
				}
			}

			List<NE2Edge> top = grid.Collect(regext);
			// With no placed edges under the dropped extents, zero is returned, the same value as
			// for a part already touching.
			if(top.Count <= 0) return 0;
			top.Sort(delegate(NE2Edge s1,NE2Edge s2) { return s2.Extents.Top.CompareTo(s1.Extents.Top);} );
			bot.Sort(delegate(NE2Edge s1,NE2Edge s2) { return s1.Extents.Bottom.CompareTo(s2.Extents.Bottom);} );		// posts with higher bottoms 

			// Bottom edges are taken lowest first, so once the lowest remaining bottom is at least
			// ret above the highest top edge, no later bottom edge can lower the result.
			foreach(NE2Edge be in bot) {
				// Edges are taken highest top first, so once a top edge's top lies at least the
				// current minimum below this bottom edge, the rest of that edge's loop can still
				// only be skipped, not broken.
				if(be.Extents.Bottom-top[0].Extents.Top >= ret) break;
				foreach(NE2Edge te in top) {
					if(be.Extents.Bottom-te.Extents.Top >= ret) continue; 
					if(be.Extents.Left > te.Extents.Right-eps) continue;
					if(be.Extents.Right < te.Extents.Left+eps) continue;
					double size = be.VerDist(te,ret);
					if(size < ret) {
						ret = size;
						if(ret <= 0.000001)
							break;
					}
				}
				if(ret <= 0.000001) break;
			}
			// A result equal to maxt means no edge was reached within range; both that case and
			// touching give zero, so zero means either "cannot move" or "nothing below".
			if(ret >= maxt || ret <= 0.000001)
				ret = 0;
			return ret;
		}
	}
}
