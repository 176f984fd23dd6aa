/*
 * Compacts irregular parts along x by narrowing the sheet and pushing parts apart until they no
 * longer overlap. Each Run trims the sheet width by 1% and shifts parts that stick out past the
 * new right edge back inside. It then repeatedly visits overlapping parts in random order and
 * moves each one a random step whenever that lowers its overlap. This continues until the total
 * falls to 0.001 or Escape is pressed. Pairwise overlaps from GOverlap are cached in Stat and
 * refreshed per part after each accepted move. TAPart keeps rotation variants of a part: a
 * flattened copy for overlap tests, and the exact outline with its transform for plotting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.Nest {
	public class TANest {
		public List<TAPart> Parts = new List<TAPart>();
		/// <summary>
		/// Stat is symmetric, with one shared TAStat per pair at [i,j] and [j,i]. The diagonal
		/// stays null, so every reader skips i == idx.
		/// </summary>
		public TAStat[,] Stat;
		Random rnd = new Random();
		/// <summary>
		/// Entities drawn for the current layout, erased before each redraw.
		/// </summary>
		List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
		public Extents2d Sheet;
		/// <summary>
		/// Returns true once overlap is resolved at the narrower width and false if Escape
		/// interrupts, so repeated calls keep narrowing the sheet. Initialize runs only on the
		/// first call.
		/// </summary>
		public bool Run() {
			if( Stat == null ) Initialize();
			Decrease( 0.99D );
			CoreAPI.CurrentDrawing.EraseEntities( ents );
			ents.Clear();
			foreach( var prt in Parts ) ents.AddRange( CadAPI.AddRegion( prt.Region, CadColor.Green ) );
			CoreAPI.UpdateGFX( UpdateGFXMode.Redraw );
			var move = new List<int>();
			for( int i = 0; i < Parts.Count; i++ ) move.Add( i );
			// There is no limit on passes, and the loop ends only when the total drops far enough.
			while( Overlap() > 0.001 ) {
				bool m = false;
				// Shuffling varies which part moves first in each pass.
				Calc.RandomShuffle( move, rnd );
				foreach( var i in move ) {
					Application.DoEvents();
					if( CoreAPI.IsEscapeDown() ) return false;
					if( IsOverlapping( i ) ) if( MovePart( i ) ) m = true;
				}
				if( m ) {
					CoreAPI.CurrentDrawing.EraseEntities( ents );
					ents.Clear();
					foreach( var prt in Parts ) ents.AddRange( CadAPI.AddRegion( prt.Region, CadColor.Green ) );
					CoreAPI.UpdateGFX( UpdateGFXMode.Redraw );
					CoreAPI.TemporaryInfoText = Overlap().ToString();
				}
			}
			return true;
		}

		/// <summary>
		/// Tries one random step length up to about 5 at the angles π, 3π/2, π/2 and 0, in that
		/// order, and keeps the first step that lowers this part's overlap.
		/// </summary>
		bool MovePart( int i ) {
			var ov = Overlap( i );
			var dist = rnd.NextDouble() * 5 + 1e-6;
			if( MovePart( i, dist, Math.PI, ov ) ) return true;
			if( MovePart( i, dist, Math.PI * 3 / 2, ov ) ) return true;
			if( MovePart( i, dist, Math.PI / 2, ov ) ) return true;
			if( MovePart( i, dist, 0, ov ) ) return true;
			return false;
		}
		bool MovePart( int i, double dist, double ang, double over ) {
			var m = Point2d.Origo.Polar( ang, dist );
			var e = new Extents2d( Parts[i].Extent );
			e.Translate( m.x, m.y );
			// The moved box is clamped to the sheet's right, left, bottom and top edges.
			if( e.Right > Sheet.Right ) e.Left = Sheet.Right - e.Width;
			if( e.Left < Sheet.Left ) e.Left = Sheet.Left;
			if( e.Bottom < Sheet.Bottom ) e.Bottom = Sheet.Bottom;
			if( e.Top > Sheet.Top ) e.Bottom = Sheet.Top - e.Height;
			// Overlap is judged at the clamped box, not at the raw step.
			var ov = Overlap( i, e );
			if( ov < over ) {
				// The applied offset comes from the clamped box, so it may be shorter than the
				// step.
				var vv = e.BottomLeft - Parts[i].Extent.BottomLeft;
				Parts[i].Translate( vv.x, vv.y );
				// Only this part's row of Stat needs refreshing.
				CalcOverlaps( i );
				return true;
			}
			return false;
		}
		public void AddPart( Region2d prt, double rot, double acc ) {
			Parts.Add( new TAPart( prt, rot, acc ) );
		}
		public double Overlap() {
			double ov = 0;
			for( int i = 0; i < Parts.Count; i++ ) {
				for( int j = i + 1; j < Parts.Count; j++ ) {
					// Each pair is counted once.
					ov = ov + Stat[i,j].Overlap;
				}
			}
			return ov;
		}
		public double Overlap( int idx ) {
			double ov = 0;
			for( int i = 0; i < Parts.Count; i++ ) {
				if( i != idx ) ov = ov + Stat[i,idx].Overlap;
			}
			return ov;
		}
		public double Overlap( int idx, Extents2d box ) {
			var p1 = new Region2d( Parts[idx].Region );
			// A translated copy is tested, so the part itself moves only after the move is
			// accepted.
			p1.Translate( box.BottomLeft - Parts[idx].Extent.BottomLeft );
			double ov = 0;
			for( int i = 0; i < Parts.Count; i++ ) {
				if( i != idx ) ov = ov + GOverlap.Overlap( p1, Parts[i].Region, box, Parts[i].Extent );
			}
			return ov;
		}
		public bool IsOverlapping( int idx ) {
			for( int i = 0; i < Parts.Count; i++ ) {
				if( i != idx && Stat[i,idx].Overlap > 0 ) return true;
			}
			return false;
		}
		void CalcOverlaps() {
			for( int i = 0; i < Parts.Count; i++ ) {
				for( int j = i + 1; j < Parts.Count; j++ ) {
					var ov = GOverlap.Overlap( Parts[i].Region, Parts[j].Region, Parts[i].Extent, Parts[j].Extent );
					// Values under 1e-6 become 0 so that numerical residue does not make
					// IsOverlapping true.
					Stat[i,j].Overlap = ov < 0.000001 ? 0 : ov;
				}
			}
		}
		void CalcOverlaps( int idx ) {
			for( int i = 0; i < Parts.Count; i++ ) {
				if( i != idx ) {
					var ov = GOverlap.Overlap( Parts[i].Region, Parts[idx].Region, Parts[i].Extent, Parts[idx].Extent );
					Stat[i,idx].Overlap = ov < 0.000001 ? 0 : ov;
				}
			}
		}
		void Initialize() {
			Stat = new TAStat[Parts.Count,Parts.Count];
			// x grows to the union of all part extents, and the sheet's right edge starts there.
			var x = new Extents2d();
			for( int i = 0; i < Parts.Count; i++ ) {
				x.Append( Parts[i].Extent );
				for( int j = i + 1; j < Parts.Count; j++ ) {
					var s = new TAStat();
					Stat[i,j] = s; Stat[j,i] = s;
				}
			}
			Sheet.Right = x.Right;
			CalcOverlaps();
		}
		/// <summary>
		/// Example: Left 0, Width 100 and l 0.99 put Right at 99, so a part reaching 100 moves left
		/// by 1. Parts moved this way may overlap others, which Run then resolves, so all overlaps
		/// are recomputed.
		/// </summary>
		void Decrease( double l ) {
			Sheet.Right = Sheet.Left + Sheet.Width * l;
			foreach( var prt in Parts ) {
				if( prt.Extent.Right > Sheet.Right ) {
					var dx = prt.Extent.Right - Sheet.Right;
					prt.Translate( -dx, 0 );
				}
			}
			CalcOverlaps();
		}
	}
	public class TAStat {
		public double Overlap;
	}
	/// <summary>
	/// Idx picks the active rotation variant, and the public properties all read that variant.
	/// </summary>
	public class TAPart {
		public double Area;
		public int Count { get { return Regions.Count; } }
		public int Idx = -1;
		public DALVEREX.Genamo.Matrix2d Matrix { get { return Matrixes[Idx]; } set { Matrixes[Idx] = value; } }
		public DALVEREX.Genamo.Region2d Region { get { return Regions[Idx]; } }
		public DALVEREX.Genamo.Region2d OriginalRegion { get { return OriginalRegions[Idx]; } }
		public DALVEREX.Genamo.Extents2d Extent { get { return Extents[Idx]; } }
		List<Extents2d> Extents = new List<DALVEREX.Genamo.Extents2d>();
		List<Region2d> OriginalRegions = new List<DALVEREX.Genamo.Region2d>();
		List<Region2d> Regions = new List<DALVEREX.Genamo.Region2d>();
		List<Matrix2d> Matrixes = new List<DALVEREX.Genamo.Matrix2d>();
		public TAPart( Region2d r, double rot, double acc ) {
			Area = r.Area;
			// Builds one variant per step of rot below 2π. A rot of zero or less keeps only the
			// unrotated variant, because the loop would otherwise never end.
			for( double a = 0; a < Math.PI * 2; a += rot ) {
				var r1 = new Region2d( r );
				r1.Rotate( a );
				OriginalRegions.Add( r1 );
				// The flattened copy at accuracy acc is what the overlap sweep works on.
				r1 = r1.Flatten( acc, FlattenMode.Extended );
				Regions.Add( r1 ); Extents.Add( r1.Extents ); Matrixes.Add( new Matrix2d() );
				if( rot <= 0 ) break;
			}
			Idx = 0;
		}
		/// <summary>
		/// Moves the flattened region and its extents in place and combines the move into Matrix,
		/// which Plot applies to the exact outline.
		/// </summary>
		public void Translate( double dx, double dy ) {
			var m = DALVEREX.Genamo.Matrix2d.CreateTranslation( dx, dy );
			Region.Transform( m ); Extent.Transform( m );
			Matrix = Matrix * m;
		}
		public void Plot( int col ) {
			var r = new Region2d( OriginalRegion );
			r.Transform( Matrix );
			CadAPI.AddRegion( r, col );
		}
	}
}
