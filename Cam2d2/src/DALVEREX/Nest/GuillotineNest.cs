/*
 * Packs rectangles onto one sheet through repeated randomised guillotine cuts and keeps the best
 * layout found. Compute loops until Escape is pressed, and each run refills the part list largest
 * first. Nest places the first part that fits at the bottom-left corner of the lowest free
 * rectangle. Split then cuts the remaining space into two free rectangles in a random direction,
 * and InsertSheet files them by bottom. The area field sums the placed parts of a run, and any run
 * that beats the best utilisation so far replaces the drawn result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.Nest { 
	public class GuillotineNest {
		public GuillotineNest( Extents2d sheet ) {
			this.sheet = sheet;
		}
		Extents2d sheet;
		double area;
		List<GuPart> parts = new List<GuPart>();
		Random rnd = new Random( );
		public void AddPart( Extents2d p, int quantity, bool canrotate ) {
			// Each copy becomes its own part, so it is placed at most once.
			for( int i = 0; i < quantity; i++ ) parts.Add( new GuPart( p, canrotate ) );
		}
		public void Compute() {
			// The ascending sort combined with AddFirst below gives a largest-first list for every
			// run.
			parts.Sort();
			// p1 holds the drawn entities of the best layout so they can be erased when a better
			// one appears.
			var p1 = new List<LinkListNode<Entity>>();
			var ropt = 0.0;
			var run = 1;
			// Runs end only when Escape is pressed, and DoEvents lets the key state be read.
			while( true ) {
				var t = new LinkedList<GuPart>();
				foreach( var p in parts ) t.AddFirst( p );
				area = 0;
				Application.DoEvents();
				if( CoreAPI.IsEscapeDown() ) break;
				var r = new List<Poly2d>();
				var s = new LinkedList<Extents2d>();
				s.AddFirst( sheet );
				// Nest returns false only once free rectangles or parts run out.
				while( Nest( s, t, r ) ) { }
				// Gives utilisation in percent: 30 placed on a sheet of area 50 gives 60. Only a
				// strictly better run is redrawn.
				var opt = ( area / sheet.Area ) * 100;
				if( opt > ropt ) {
					ropt = opt;
					CoreAPI.CurrentDrawing.EraseEntities( p1 );
					p1.Clear();
					foreach( var p in r ) {
						p1.Add( CadAPI.AddSolidPoly( p, CadColor.Red ) );
							p1.Add( CadAPI.AddPoly( p, CadColor.Yellow ) );
					}
					CoreAPI.UpdateGFX( UpdateGFXMode.Redraw );
				}
				if( run % 100 == 0 ) CoreAPI.TemporaryInfoText = ropt.ToString() + " : " + run.ToString();
				run++;
			}
		}
		bool Nest( LinkedList<Extents2d> sheets, LinkedList<GuPart> tonest, List<Poly2d> res ) {
			// The lowest free rectangle is taken off the list even if nothing fits in it.
			if( sheets.Count <= 0 || tonest.Count <= 0 ) return false;
			var sheet = sheets.First.Value;
			sheets.RemoveFirst();
			var p = tonest.First;
			double w = 0, h = 0;
			while( p != null ) {
				var l = p.Value;
				w = l.rect.Width; h = l.rect.Height;
				if( l.CanRotate && rnd.Next( 2 ) == 0 ) Calc.Swap( ref w, ref h );
				// A random orientation that does not fit is flipped. Only parts whose
				// CanRotate is set are rotated.
				if( l.CanRotate && ( w > sheet.Width || h > sheet.Height ) ) Calc.Swap( ref w, ref h );
				if( w <= sheet.Width && h <= sheet.Height ) break;
				p = p.Next;
			}
			// No part fits, so the rectangle is discarded and true lets the caller try the next
			// one.
			if( p == null ) return true;
			tonest.Remove( p );
			area = area + w * h;
			// split is the part's top-right corner when the part sits at the rectangle's
			// bottom-left.
			var split = new Point2d( sheet.Left + w, sheet.Bottom + h );
			var r = new Extents2d( sheet.BottomLeft, split );
			res.Add( r.ToPoly() );
			Extents2d s1, s2;
			Split( sheet, split, rnd.Next( 2 ) == 0, out s1, out s2 );
			InsertSheet( sheets, s1 );
			InsertSheet( sheets, s2 );
			return true;
		}
		/// <summary>
		/// Keeps the list ordered by bottom so Nest fills the lowest space first. A rectangle with
		/// an equal bottom goes after the existing ones.
		/// </summary>
		void InsertSheet( LinkedList<Extents2d> sheets, Extents2d s ) {
			var p = sheets.First;
			while( p != null ) {
				if( s.Bottom < p.Value.Bottom ) {
					sheets.AddBefore( p, s );
					return;
				}
				p = p.Next;
			}
			sheets.AddLast( s );
		}
		/// <summary>
		/// Horizontal makes b1 the full-width strip above the part and b2 the space to its right up
		/// to the part's top. Otherwise b2 is the part-wide space above the part and b1 the
		/// full-height strip to its right. Example: a 10×5 sheet at the origin with a 4×2 part
		/// gives (0,2)-(10,5) and (4,0)-(10,2) when horizontal, and (4,0)-(10,5) and (0,2)-(4,5)
		/// otherwise.
		/// </summary>
		void Split( Extents2d b, Point2d pt, bool horizontal, out Extents2d b1, out Extents2d b2 ) {
			if( horizontal ) {
				b1 = new Extents2d( b.Left, pt.Y, b.Right, b.Top );
				b2 = new Extents2d( pt.X, b.Bottom, b.Right, pt.Y );
			} else {
				b2 = new Extents2d( b.Left, pt.Y, pt.X, b.Top );
				b1 = new Extents2d( pt.X, b.Bottom, b.Right, b.Top );
			}
		}
	}
	/// <summary>
	/// A rectangle to place, copied on construction and ordered by area.
	/// </summary>
	public class GuPart : IComparable {
		public GuPart( Extents2d rect, bool CanRotate ) {
			this.rect = new Extents2d( rect );
			this.CanRotate = CanRotate;
		}
		public Extents2d rect;
		public bool CanRotate;
		public int Rotate;
		public int Cut;
		public int CompareTo( object obj ) {
			var p = obj as GuPart;
			return rect.Area.CompareTo( p.rect.Area );
		}
	}
}
