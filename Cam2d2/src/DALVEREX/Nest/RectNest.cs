/*
 * Places rectangles on a sheet bottom-left first. Candidate x and y positions come from ascending
 * lists that gain each placed rectangle's right and top edges, and an RNestGrid handles collision
 * tests. Nest, InsertRect and PlaceRect share their search cursors through static fields.
 */
using System;
using System.Collections.Generic;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
namespace DALVEREX.Nest
{
	public class RectNest
	{
		static RNestGrid grid;
		static LinkListNode<double> yn, xn, xnstart;
		static LinkList<double> xpos, ypos;

		static bool Overlaps(Extents2d a, Extents2d b)
		{
			if( b.Right < a.Left + 1e-9) return false;
			else if( b.Left > a.Right - 1e-9) return false;
			else if( b.Top < a.Bottom + 1e-9 ) return false;
			else if( b.Bottom > a.Top - 1e-9 ) return false;
			return true;
		}
		
		public static List<Extents2d> Nest(Extents2d sht, List<Extents2d> rects)
		{
			grid = new RNestGrid(sht, 50, 50);
			xpos = new LinkList<double>();
			ypos = new LinkList<double>();
			xpos.AddLast(sht.Left);
			ypos.AddLast(sht.Bottom);
			List<Extents2d> res = new List<Extents2d>();
			Extents2d prev = null;
			foreach (Extents2d r in rects) {
				// A rectangle the same size as the last placed one resumes from that placement
				// instead of rescanning. Rectangles that fit nowhere are left out of the result.
				if( prev == null || r.Width != prev.Width || r.Height != prev.Height) {
					yn = ypos.First;
					xnstart = xpos.First;
				}
				Extents2d bb = new Extents2d();
				if( InsertRect(sht, r, ref bb) ) {
					PlaceRect(bb, res);
					prev = new Extents2d(bb);
				}
			}
			return res;
		}
		
		static void PlaceRect(Extents2d bb, List<Extents2d> res )
		{
			res.Add(bb);
			grid.Add(bb);			
			// The next same-size rectangle resumes its x scan from this x node.
			xnstart = xn;
			while (xn != null && xn.Data < bb.Right ) xn = xn.Next;
			if( xn != null && !Calc.Equals(xn.Data, bb.Right, 1e-6) ) xpos.Insert(xn, bb.Right);
			if( xn == null ) xpos.AddLast(bb.Right);
	
			LinkListNode<double> yy = yn;
			while( yy != null  && yy.Data < bb.Top ) yy = yy.Next;
			if( yy != null && !Calc.Equals(yy.Data, bb.Top, 1e-6)) ypos.Insert(yy, bb.Top);
			if( yy == null ) ypos.AddLast(bb.Top);
		}
		
		static bool InsertRect(Extents2d sht, Extents2d r, ref Extents2d bb)
		{
			while (yn != null) {
				double y = yn.Data;
				// Rows are scanned upward, so once a rectangle is too tall for this row, no later
				// row can fit it.
				if( y + r.Height > sht.Top + 1e-9 ) return false;
				xn = xnstart;
				xnstart = xpos.First;
				while (xn != null) {
					double x = xn.Data;
					if (x + r.Width > sht.Right + 1e-9 ) break;
					bb = new Extents2d(r.Left + x, r.Bottom + y, r.Right + x, r.Top + y);
					bool nooverlap = true;
					Extents2d ov = new Extents2d();
					
					if (grid.Overlaps(bb, ref ov)) {
						while (xn != null && xn.Data < ov.Right) xn = xn.Next;
						if( xn != null) xn = xn.Prev;			
						nooverlap = false;								 
					}
					
					if( nooverlap ) return true;
					if( xn != null ) xn = xn.Next;
				}
			
				yn = yn.Next;
			}
			return false;
		}
	}
}
