/*
 * Nests rectangular parts on a RectSheet using a skyline. Candidate positions are kept sorted by
 * height, then from left to right, and each part takes the first position where it fits without
 * overlap. The chosen slot's corners then become new candidates. The skyline tracks the upper
 * outline of the placed slots, and RaiseSkyline uses it to add raised positions that bridge dips.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.Nest {
	public class RectangleTestNest
	{
		List<RectPart> res = new List<RectPart>();
		List<Extents2d> placed = new List<Extents2d>();
		LinkedList<Point2d> pos = new LinkedList<Point2d>();
		LinkedList<Point2d> skyline = new LinkedList<Point2d>();
		Extents2d sheet;
		bool rotate;
		double top;
	
		public RectangleTestNest(bool rotate){ this.rotate = rotate; }

		public List<RectPart> Calculate(RectSheet rs, List<RectPart> rectangles, double partdist)
		{
			// Each slot is its part grown by the full gap, while the sheet grows by half a gap.
			// With a gap of 2, a slot may start 1 outside the sheet, and the part, shifted 1 by
			// msp, lands on the sheet edge.
			sheet = new Extents2d(rs.sheet);
			sheet.Offset(partdist*0.5);
			bool rot = rs.rotated;		
			top = 0;
			res = new List<RectPart>();
			placed = new List<Extents2d>();
			pos = new LinkedList<Point2d>() ;
			skyline = new LinkedList<Point2d>();
			
			skyline.AddFirst(sheet.BottomLeft);
			skyline.AddLast(sheet.BottomRight);
			pos.AddLast(sheet.BottomLeft);
			
			Matrix2d msp = Matrix2d.CreateTranslation(partdist*0.5, partdist*0.5);
			
			foreach (RectPart rp in rectangles) {
				if( !rp.active ) continue;
				LinkedListNode<Point2d> itOrig = null;
				LinkedListNode<Point2d> itRot = null;
				LinkedListNode<Point2d> it = null;
				double w = rp.part.Width + partdist;
				double h = rp.part.Height + partdist;
				Extents2d rect_base = null;
				Extents2d rect_rot = null;
				Extents2d rect = null;
				// With rotation allowed, both orientations are tried. Otherwise a sheet turned to
				// portrait tries only the swapped size.
				if( rotate ) {
					rect_base = PlaceRect(w, h, out itOrig);
					rect_rot = PlaceRect(h, w, out itRot);
				}
				else {
					if( rot ) 
						rect_rot = PlaceRect(h, w, out itRot);		
					else
						rect_base = PlaceRect(w, h, out itOrig);
				}
				if( rect_base == null && rect_rot == null ) continue; 
				if( rect_base == null ) {
					// A quarter turn about the bottom-left corner moves the part one height to the
					// left. That height is added back so the part's left edge lines up with the
					// slot.
					rp.mat = Matrix2d.CreateRotation(Math.PI * 0.5, rp.part.BottomLeft) 
						* Matrix2d.CreateTranslation(rect_rot.Left-rp.part.Left+rp.part.Height, rect_rot.Bottom-rp.part.Bottom);
					rect = rect_rot; it = itRot;
				}
				else if(rect_rot == null ) {
					rp.mat = Matrix2d.CreateTranslation(rect_base.Left-rp.part.Left, rect_base.Bottom-rp.part.Bottom);	
					rect = rect_base; it = itOrig;
				}				
				else if( rect_base.Top < rect_rot.Top || ( rect_base.Top == rect_rot.Top && rect_base.Left <rect_rot.Left ) ) {
					rp.mat = Matrix2d.CreateTranslation(rect_base.Left-rp.part.Left, rect_base.Bottom-rp.part.Bottom);	
					rect = rect_base; it = itOrig;
				}
				else {
					rp.mat = Matrix2d.CreateRotation(Math.PI * 0.5, rp.part.BottomLeft) 
						* Matrix2d.CreateTranslation(rect_rot.Left-rp.part.Left+rp.part.Height, rect_rot.Bottom-rp.part.Bottom);
					rect = rect_rot; it =itRot;
				}
				if( rect == null ) continue;
				if( rect.Top > top ) top = rect.Top;
				rp.mat *= msp;
				// On a sheet that was turned to portrait, the part is mirrored about its own upright
				// centre line so the layout comes out right when the sheet turn is undone.
				if( rot ) rp.mat *= Matrix2d.CreateMirroring(rect.Center, rect.Center.Polar(Math.PI * 0.5, 1)); 
				
				PlacePart(rp, it, rect);
			}
			return res;
		}
		
		/// <summary>
		/// Positions are sorted, so the first fit is the lowest, then the leftmost. The method
		/// returns that node so PlacePart can remove it.
		/// </summary>
		Extents2d PlaceRect(double w, double h, out LinkedListNode<Point2d> it)
		{
			RaiseSkyline(w);
			for (it = pos.First; it != null; it = it.Next)
			{
				Point2d p = it.Value;
				Extents2d rect = InsertRectangle (p, w, h);
				if( rect != null ) return rect;
			}
			return null;
		}

		/// <summary>
		/// Walks right from each point where the skyline steps down. Where a rectangle of this
		/// width, starting at the dip's left x, would end inside a higher segment, that x at the
		/// segment's height becomes a candidate.
		/// </summary>
		void RaiseSkyline(double width)
		{
			for (LinkedListNode<Point2d> lln = skyline.First; lln != null; lln = lln.Next)
			{
				if( lln.Previous!= null && lln.Previous.Value.Y <= lln.Value.Y ) continue;
				LinkedListNode<Point2d> llp = lln.Next;
				if( llp == null ) return;
				if( llp.Next == null ) continue;
				while( !( lln.Previous != null && llp.Value.Y >= lln.Previous.Value.Y || 
					      llp.Value.X - lln.Value.X > width )) {
					if( llp.Value.Y < lln.Value.Y ) 
						llp = llp.Next;
					else {
						if( llp.Next.Value.X - lln.Value.X >= width && llp.Value.X - lln.Value.X <= width ) {
							Point2d p = new Point2d(lln.Value.X, llp.Value.Y);
							InsertPoint(p);
							break;
						}
						else 
							llp = llp.Next;
					}
					if( llp.Next == null ) break;
				}
			}
		}
		
		void PlaceRectangle( RectPart part )
		{
			Extents2d p = part.part;
			double w = p.Width;
			double h = p.Height;
			LinkedListNode<Point2d> it = pos.First;
			if( it == null ) return;
			Extents2d rect = null;
			
			while (it != null)
			{
				Point2d pos = it.Value;
				Extents2d rect1 = InsertRectangle (pos, w, h);
				Extents2d rect2 = InsertRectangle (pos, h, w);
				if( rect1 == null && rect2 == null ) {
					it = it.Next;
					continue;
				}
				else if( rect1 == null ) {rect = rect2; break;} 
				else if( rect2 == null ) {rect = rect1; break;}
				else if( rect1.Top < rect2.Top ||  ( rect1.Top == rect2.Top && rect1.Left < rect2.Left ) ) {
					rect = rect1; break;
				}
				else {
					rect = rect2; break;				
				}
			}
			if( rect != null ) 
				PlacePart( part, it, rect );
		}

		/// <summary>
		/// Raises the skyline before the new corners are added, then removes the used position.
		/// Clearing active makes later passes skip the part.
		/// </summary>
		void PlacePart(RectPart part, LinkedListNode<Point2d> it, Extents2d rect)
		{
			UpdateSkyline (rect);			
			part.active = false;
			placed.Add (rect);
			res.Add(part);
			pos.Remove (it);
			InsertPoint (rect.TopLeft);
			InsertPoint (rect.BottomRight);
		}

		/// <summary>
		/// Keeps pos sorted by y, then x. A point within 1e-6 of one already held is dropped, and y
		/// values within 0.001 count as the same row.
		/// </summary>
		void InsertPoint(Point2d pt)
		{
			for (LinkedListNode<Point2d> it = pos.First; it != null; it = it.Next)
			{
				if (pt.Equals(it.Value, 1e-6))
					return;
				else if( Calc.Equals(pt.Y, it.Value.Y, 0.001) && pt.X < it.Value.X ) {
					pos.AddBefore(it, pt);
					return;
				}
				else if ((pt.Y < it.Value.Y) || (pt.Y == it.Value.Y && pt.X < it.Value.X))
				{
					pos.AddBefore(it, pt);
					return;
				}
			}
			pos.AddLast(pt);
		}

		Extents2d InsertRectangle(Point2d pt, double w, double h)
		{
			// Each candidate is checked against every placed slot, so the cost grows with the
			// number of parts already placed.
			if( pt.Y + h > sheet.Top || pt.X + w > sheet.Right ) return null;
			
			Extents2d rect = new Extents2d(pt.X, pt.Y, pt.X + w, pt.Y + h);
			foreach( Extents2d ex2 in placed ) {
				if( Overlaps(ex2, rect) )
					return null;
			}
			return rect;
		}

		/// <summary>
		/// The strict tests mean slots that only share an edge do not overlap.
		/// </summary>
		bool Overlaps(Extents2d bb1, Extents2d bb2)
		{
			if (bb2.Left >= bb1.Right || bb2.Right <= bb1.Left ||
			    bb2.Top <= bb1.Bottom || bb2.Bottom >= bb1.Top)
				return false;
			return true;
		}

		/// <summary>
		/// Raises the skyline segments that lie under the new slot and below its top, splitting a
		/// segment where the slot covers only part of it. Where the slot's right edge meets lower
		/// ground, that corner becomes a candidate position.
		/// </summary>
		void UpdateSkyline(Extents2d r)
		{
			double top = r.Top, left = r.Left, right = r.Right;
			LinkedListNode<Point2d> it;
			for (it = skyline.First; it.Next != null; it = it.Next)
			{
				double left1 = it.Value.X, right1 = it.Next.Value.X, y1 = it.Value.Y;
				if (right1 <= left || y1 >= top )
					continue;
    		    if (left1 >= right)
					break;
				else if (left1 < left && right1 > right)
				{
					it = skyline.AddAfter(it, new Point2d(left, top));
					it = skyline.AddAfter (it, new Point2d(right, y1));
					InsertPoint(new Point2d(right, y1));
					return;
				}
				else if (left1 >= left && right1 <= right)
					it.Value.y = top;
				else if (left1 <= left && right1 <= right )
					it = skyline.AddAfter(it, new Point2d(left, top));
				else if (left1 >= left && right1 >= right)
				{
					skyline.AddBefore (it, new Point2d(left1, top) );
					it.Value.x = right;
					InsertPoint(new Point2d(right, y1));
					return;
				}
			}
		}
		
		LinkListNode<Entity> PlotSkyline( int col)
		{
			Poly2d p = new Poly2d();
			LinkedListNode<Point2d> it = skyline.First;
			it = it.Next;
			for( ; it != null; it = it.Next ) {
				p.Add(new Line2d(it.Previous.Value, new Point2d(it.Value.X, it.Previous.Value.Y)));
			}						
			return CadAPI.AddPoly(p, col);
		}
		
	}

}
