/*
 * Nests the extent rectangles of the selected entities onto a chosen sheet rectangle, and keeps
 * refining the layout until Escape is pressed. Execute gathers the part rectangles and the sheet.
 * ActionSpaceNest then runs the search loop: each round orders the parts by accumulated priority,
 * places them with ActionNestSheet, and also retries a randomly swapped copy of the best order.
 * ActionNestSheet keeps a list of free rectangles (SWAction), scores candidate corners as SWCorner
 * objects, and recuts the free rectangles around each placed part with SplitActions. Each result
 * accepted by CompareNest is drawn as filled and outlined polygons, replacing the previous
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.Nest
{
	class CommandSqueakyWheel : IUserCommand
	{ 
		/// <summary>
		/// Reports the localisation key and identifier of the command; shortkey is left unchanged.
		/// </summary>
		public void GetCommandInfo( out String name, out String unique_id, ref ShortCutEx shortkey )
		{
			name = "SQUEAKYWHEEL.COMMANDINFO.NAME";
			unique_id = "SqueakyWheel";
		}

		public void Execute()
		{
			if( !CoreAPI.CheckInput( "NEST" ) )
				return;

			bool allowrotate = true;
			Random rnd = new Random();

			double totarea = 0;
			List<SWRect> rects = new List<SWRect>();

			InputSelect sel = new InputSelect( "BIN.TOOLTIP", null, InputSelectStyle.UseExisting );
			if( sel.Activate() != InputResult.OK )
				return;

			// Ordering the selection by Guid gives the same starting part order for the same
			// entities, whatever order the selection returned them in.
			sel.SelectedEntites.Sort( ( LinkListNode<Entity> a, LinkListNode<Entity> b ) => { return a.Data.Guid.CompareTo( b.Data.Guid ); } );

			foreach( LinkListNode< Entity> p in sel.SelectedEntites )
			{
				Extents2d pe = p.Data.Extents;

				// Each part is modelled only by its bounding extents, starts at the origin and may
				// always be turned by 90 degrees.
				SWRect wr = new SWRect( pe.Width, pe.Height, allowrotate );
				rects.Add( wr );

				totarea += pe.Area;
			}

			LinkListNode<Entity> sheet;
			if( CoreAPI.SelectEntity( out sheet, "NEST.SHEETTOOLTIP" ) != InputResult.OK )
				return;

			Extents2d sheetextents = sheet.Data.Extents;

			ActionSpaceNest( rects, sheetextents );
		}

		/// <summary>
		/// Runs until Escape. Each round nests the parts in priority order and raises the priority
		/// of parts that did badly, then nests a mutated copy of the best order. Either result
		/// replaces the best when CompareNest accepts it or Control is held. Pen values persist
		/// across rounds, so the ordering keeps earlier failures.
		/// </summary>
		private void ActionSpaceNest( List<SWRect> rects, Extents2d sheet )
		{
			double totarea = 0;
			foreach( SWRect r in rects )
				totarea += r.area;

			// mh is the height a gapless packing would reach: total area 3000 on a sheet 100 wide
			// with bottom 0 gives 30. It limits the side contact spans of the first free
			// rectangle, and parts rising above it count as badly placed.
			double mh = sheet.Bottom + totarea / sheet.Width;

			List<LinkListNode<Entity>> added = new List<LinkListNode<Entity>>();

			Stopwatch sw = new Stopwatch();
			sw.Start();

			double bestheight = double.MaxValue;
			double bestfitness = 0;
			int bestcount = 0;

			int tot = 0;
			int impc = 0;
			// Sums the largest free-rectangle count of each nest run; the average per run is
			// printed on exit.
			int penalty = 0;

			int count = rects.Count;

			Random rnd = new Random();

			List<SWRect> bestnest = new List<SWRect>();

			while( true )
			{
				// Pumps window messages each round so the drawing updates and Escape can stop the
				// loop.
				System.Windows.Forms.Application.DoEvents();
				if( CoreAPI.IsEscapeDown() )
					break;

				// Highest Pen first; ties go to larger area, then to the larger longest side.
				// Since Pen starts at 0 for all parts, the first round is a plain largest-first
				// order.
				rects.Sort( ( SWRect a, SWRect b ) =>
				{
					if( Calc.Equals( a.Pen, b.Pen ) )
					{
						if( Calc.Equals( a.area, b.area ) )
							return Math.Max( b.Width, b.Height ).CompareTo( Math.Max( a.Width, a.Height ) );

						return b.area.CompareTo( a.area );
					}

					return b.Pen.CompareTo( a.Pen );
				} );

				double height = ActionNestSheet( rects, sheet, mh, ref penalty );

				double area = 0;
				int cnt = 0;
				foreach( SWRect r in rects )
				{
					if( r.placed )
					{
						area += r.area;
						cnt++;
					}

					// An unplaced part, or one whose top lies above mh, gains its share of the
					// total area: area 300 out of 3000 gains 0.1 per bad round, so large parts
					// move forward faster.
					if( !r.placed || ( r.pos.y + r.Height > mh ) )
						r.Pen += r.area / totarea;
				}

				tot++;

				// util measures fill of the band actually used, util2 fill of the whole sheet:
				// area 4000 on a 100 x 100 sheet reaching height 50 from bottom 0 gives 0.8 and
				// 0.4.
				double util = area / ( sheet.Width * ( height - sheet.Bottom ) );
				double util2 = area / sheet.Area;

				// Holding Control accepts the round even when it is not better.
				if( CompareNest( count, bestcount, bestfitness, cnt, util, util2 ) || ( CoreAPI.IsControlDown() ) )
				{
					impc++;

					bestheight = height;
					// The stored fitness is util only when every part was placed, otherwise util2,
					// matching the value CompareNest compares the next result with.
					bestfitness = ( cnt >= count ) ? util : util2;
					bestcount = cnt;

					CoreAPI.CurrentDrawing.EraseEntities( added );
					added.Clear();
					bestnest.Clear();

					foreach( SWRect r in rects )
					{
						// bestnest keeps this round's order; its entries are the same SWRect
						// objects as in rects.
						bestnest.Add( r );

						if( r.placed )
						{
							added.Add( CadAPI.AddSolidPoly( r.Extents.ToPoly(), 165 ) );
							added.Add( CadAPI.AddPoly( r.Extents.ToPoly(), CadColor.Yellow ) );
						}
					}

					double ho = bestheight - sheet.Bottom;

					CoreAPI.TemporaryInfoText = Format.RealToString( util * 100, 2, true ) + " % @ " + sw.ElapsedMilliseconds + " ms / URV " + impc;
					CoreAPI.EchoLine( "GLOBAL " + bestcount + " / " + rects.Count + " in " + Format.RealToString( util * 100, 2, true ) + " % @ " + sw.ElapsedMilliseconds + " ms / URV " + impc + " / HEIGHT " + ho );
					CoreAPI.UpdateGFX( UpdateGFXMode.Redraw );
				}

				// Move it around a couple of times

				List<SWRect> move = new List<SWRect>();
				// move is a separate list, so reordering it leaves bestnest's order intact, but
				// nesting it rewrites pos, placed and Rotated on the shared SWRect objects.
				move.AddRange( bestnest );

				Mutate( move, rnd );

				height = ActionNestSheet( move, sheet, mh, ref penalty );

				area = 0;
				cnt = 0;
				foreach( SWRect r in move )
				{
					if( r.placed )
					{
						area += r.area;
						cnt++;
					}
				}

				tot++;

				util = area / ( sheet.Width * ( height - sheet.Bottom ) );
				util2 = area / sheet.Area;

				// A mutated run changes no Pen values; it only replaces the best when accepted.
				if( !CompareNest( count, bestcount, bestfitness, cnt, util, util2 ) && !CoreAPI.IsControlDown() )
					continue;

				impc++;

				bestheight = height;
				bestfitness = ( cnt >= count ) ? util : util2;
				bestcount = cnt;

				CoreAPI.CurrentDrawing.EraseEntities( added );
				added.Clear();
				bestnest.Clear();

				foreach( SWRect r in move )
				{
					bestnest.Add( r );

					if( r.placed )
					{
						added.Add( CadAPI.AddSolidPoly( r.Extents.ToPoly(), 165 ) );
						added.Add( CadAPI.AddPoly( r.Extents.ToPoly(), CadColor.Yellow ) );
					}
				}

				double mho = bestheight - sheet.Bottom;

				CoreAPI.TemporaryInfoText = Format.RealToString( util * 100, 2, true ) + " % @ " + sw.ElapsedMilliseconds + " ms / URV " + impc;
				CoreAPI.EchoLine( "MUTATE " + bestcount + " / " + move.Count + " in " + Format.RealToString( util * 100, 2, true ) + " % @ " + sw.ElapsedMilliseconds + " ms / URV " + impc + " / HEIGHT " + mho );
				CoreAPI.UpdateGFX( UpdateGFXMode.Redraw );
			}

			sw.Stop();

			// Runs per second, counting both the ordered and the mutated run of each round: 500
			// runs in 2000 ms give 250.
			int nps = (int)( tot / ( sw.ElapsedMilliseconds * 0.001 ) );
			CoreAPI.EchoLine( sw.ElapsedMilliseconds + " ms @ " + tot + " = " + nps + " / sec / pen= " + ( tot > 0 ? penalty / tot : 0 ) );
		}

		/// <summary>
		/// Returns true when the new result (cnt placed, u, u2) beats the best (count placed,
		/// fitness util) among totcount parts. A result that places fewer than all is rejected
		/// against a complete best. An incomplete result competes on u2 and a complete one on u,
		/// and it must exceed the best without being Calc.Equals to it. With 10 parts: best 8
		/// placed at 0.6 and new 10 placed at u 0.7 is accepted; best 10 placed and new 9 placed is
		/// rejected.
		/// </summary>
		private bool CompareNest( int totcount, int count, double util, int cnt, double u, double u2 )
		{
			if( ( count >= totcount ) && ( cnt < totcount ) )
				return false;

			if( cnt < totcount )
			{
				if( u2 > util && !Calc.Equals( u2, util ) )
					return true;
			}
			else if( u > util && !Calc.Equals( u, util ) )
				return true;

			return false;
		}

		/// <summary>
		/// Applies one, two, three or four random swaps with probabilities 50, 30, 15 and 5
		/// percent; lists of zero or one part are left unchanged.
		/// </summary>
		private void Mutate( List<SWRect> tonest, Random rnd )
		{
			if( tonest.Count <= 1 )
				return;

			double d = rnd.NextDouble();

			if( d < 0.5 )
			{
				Swap( tonest, rnd );
				return;
			}
			else if( d < 0.8 )
			{
				Swap( tonest, rnd );
				Swap( tonest, rnd );
				return;
			}
			else if( d < 0.95 )
			{
				Swap( tonest, rnd );
				Swap( tonest, rnd );
				Swap( tonest, rnd );
				return;
			}

			Swap( tonest, rnd );
			Swap( tonest, rnd );
			Swap( tonest, rnd );
			Swap( tonest, rnd );
		}

		/// <summary>
		/// Swaps two positions whose parts differ in shape, since exchanging equal shapes would
		/// reproduce the same nest.
		/// </summary>
		private void Swap( List<SWRect> n, Random rnd )
		{
			int a = rnd.Next( n.Count );
			int b = rnd.Next( n.Count );

			// If every part matches n[a], no differing partner exists, and returning here keeps
			// the loop below from running forever.
			if( !n.Exists( r => !RectEqual( n[a], r ) ) )
				return;

			while( RectEqual( n[a], n[b] ) )
				b = rnd.Next( n.Count );

			SWRect tmp = n[a];
			n[a] = n[b];
			n[b] = tmp;
		}

		/// <summary>
		/// Two parts are interchangeable when their sides match, or match crosswise if either may
		/// rotate, each side compared with Calc.Equals.
		/// </summary>
		private bool RectEqual( SWRect r1, SWRect r2 )
		{
			if( Calc.Equals( r1.Width, r2.Width ) && Calc.Equals( r1.Height, r2.Height ) )
				return true;

			if( ( ( r1.AllowRotate || r2.AllowRotate ) ) && Calc.Equals( r1.Width, r2.Height ) && Calc.Equals( r1.Height, r2.Width ) )
				return true;

			return false;
		}

		/// <summary>
		/// Places the parts in list order and returns the top of the highest placed part, or
		/// sheet.Bottom when none fits. Each part goes to the corner chosen by FindBestCorner, then
		/// SplitActions recuts the free rectangles; parts that fit nowhere keep placed set to
		/// false.
		/// </summary>
		private double ActionNestSheet( List<SWRect> rects, Extents2d sheet, double lowerbound, ref int acnt )
		{
			double Height = sheet.Bottom;

			// Both lists hold one value per part, and each part keeps its node, so its own entry
			// can be removed when its turn comes.
			LinkList<double> areaheap = new LinkList<double>();
			LinkList<double> whheap = new LinkList<double>();

			foreach( SWRect wr in rects )
			{
				LinkListNode<double> n = areaheap.AddLast( wr.Width * wr.Height );
				wr.ap = n;
				n = whheap.AddLast( Math.Min( wr.Width, wr.Height ) );
				wr.whp = n;
			}

			areaheap.Sort();
			whheap.Sort();

			List<SWAction> action = new List<SWAction>();
			// The run starts with the whole sheet as one free rectangle; its bottom edge and its
			// sides up to lowerbound are contact spans, so corners against them gain merge length.
			action.Add( new SWAction( sheet ) );
			action[0].AddBottom( sheet.Left, sheet.Right );
			action[0].AddLeft( sheet.Bottom, lowerbound );
			action[0].AddRight( sheet.Bottom, lowerbound );

			double ma = 0;
			double mwh = 0;

			int maxact = 0;
			foreach( SWRect r in rects )
			{
				// With the current part's entries removed, the first remaining entries give ma and
				// mwh from the parts still to come; after the last part the lists are empty and
				// the previous values remain.
				areaheap.Erase( r.ap );
				whheap.Erase( r.whp );

				if( areaheap.First != null )
					ma = areaheap.First.Data;
				if( whheap.First != null )
					mwh = whheap.First.Data;

				r.placed = false;
				SWCorner sc = FindBestCorner( action, r, ma, mwh );

				if( sc != null )
				{
					r.pos = sc.pos;
					// sc.rot is relative to the current orientation, so the flag is toggled rather
					// than set, and Rotated carries over between runs.
					if( sc.rot )
						r.Rotated = !r.Rotated;

					r.placed = true;

					if( r.pos.y + r.Height > Height )
						Height = r.pos.y + r.Height;

					SplitActions( ref action, r, ma, mwh );

					if( action.Count > maxact )
						maxact = action.Count;
				}
			}

			acnt += maxact;

			return Height;
		}

		/// <summary>
		/// Considers at most two free rectangles: the fitting one with the smallest bottom-left
		/// point by Point2d.CompareTo for the part as it is, and likewise for the turned part when
		/// rotation is allowed. Their four corners each are ranked by SWCorner.CompareTo; null
		/// means the part fits nowhere.
		/// </summary>
		private SWCorner FindBestCorner( List<SWAction> action, SWRect r, double ma, double mwh )
		{
			SWCorner best = null;
			Extents2d bb = r.Extents;

			SWAction normal = null;
			SWAction rotated = null;

			foreach( SWAction a in action )
			{
				// The 1e-06 slack lets a part fit a free rectangle of exactly its size despite
				// rounding.
				if( a.Width >= bb.Width - 1e-06 && a.Height >= bb.Height - 1e-06 )
				{
					if( normal == null || a.BottomLeft.CompareTo( normal.BottomLeft ) < 0 )
						normal = a;
				}

				if( r.AllowRotate && a.Width >= bb.Height - 1e-06 && a.Height >= bb.Width - 1e-06 )
				{
					if( rotated == null || a.BottomLeft.CompareTo( rotated.BottomLeft ) < 0 )
						rotated = a;
				}
			}

			if( normal != null )
			{
				for( int pos = 0; pos < 4; pos++ )
				{
					SWCorner c = normal.Corner( bb, pos, false, ma, mwh );
					if( c != null && ( best == null || c.CompareTo( best ) < 0 ) )
						best = c;
				}
			}

			if( rotated != null )
			{
				for( int pos = 0; pos < 4; pos++ )
				{
					SWCorner c = rotated.Corner( bb, pos, true, ma, mwh );
					if( c != null && ( best == null || c.CompareTo( best ) < 0 ) )
						best = c;
				}
			}

			return best;
		}

		/// <summary>
		/// Rebuilds the free-rectangle list after placing r. Rectangles clear of r are kept, with a
		/// contact span added where r touches them; overlapping ones are replaced by their up to
		/// four pieces beside r. Any rectangle with area below minarea or a side below minwh is
		/// dropped, as is any new piece lying inside another free rectangle.
		/// </summary>
		private void SplitActions( ref List<SWAction> action, SWRect r, double minarea, double minwh )
		{
			List<SWAction> created = new List<SWAction>();
			List<SWAction> kept = new List<SWAction>();
			Extents2d bb = r.Extents;

			foreach( SWAction a in action )
			{
				if( !a.Overlaps( bb ) )
				{
					if( a.Area < minarea || a.Width < minwh || a.Height < minwh )
						continue;

					a.UpdateIntervals( bb );
					kept.Add( a );
				}
				else
				{
					foreach( SWAction n in a.Split( bb ) )
					{
						if( n.Area >= minarea && n.Width >= minwh && n.Height >= minwh )
							created.Add( n );
					}
				}
			}

			// Sorting by area descending lets the containment search stop at the first kept
			// rectangle smaller than the piece, since it cannot contain it.
			kept.Sort( ( SWAction x, SWAction y ) => { return y.Area.CompareTo( x.Area ); } );
			created.Sort( ( SWAction x, SWAction y ) => { return y.Area.CompareTo( x.Area ); } );

			int keptcount = kept.Count;
			// keptcount limits the first check to rectangles kept from before; pieces accepted
			// earlier in this loop are checked through created, where every earlier entry is at
			// least as large.
			for( int k = 0; k < created.Count; k++ )
			{
				SWAction n = created[k];
				bool contained = false;

				for( int i = 0; i < keptcount; i++ )
				{
					SWAction o = kept[i];
					if( o.Area < n.Area )
						break;

					if( o.Contains( n ) )
					{
						contained = true;
						break;
					}
				}

				if( !contained )
				{
					for( int i = k - 1; i >= 0; i-- )
					{
						if( created[i].Contains( n ) )
						{
							contained = true;
							break;
						}
					}
				}

				if( !contained )
					kept.Add( n );
			}

			action = kept;
		}

		/// <summary>
		/// Draws each free rectangle with its contact spans in blue, redraws and calls CoreAPI.Halt
		/// before erasing them and going on to the next.
		/// </summary>
		private void PlotAction( List<SWAction> action )
		{
			List<LinkListNode<Entity>> added = new List<LinkListNode<Entity>>();

			foreach( SWAction a in action )
			{
				added.Add( CadAPI.AddPoly( a.Extents.ToPoly(), CadColor.Yellow ) );

				foreach( Line2d l in a.Intervals() )
					added.Add( CadAPI.AddLine( l, CadColor.Blue ) );

				CoreAPI.UpdateGFX( UpdateGFXMode.Redraw );
				CoreAPI.Halt();

				CoreAPI.CurrentDrawing.EraseEntities( added );
				added.Clear();
			}

			CoreAPI.UpdateGFX( UpdateGFXMode.Redraw );
		}

		/// <summary>
		/// A candidate placement at one corner of a free rectangle: split counts the rectangle's
		/// sides left uncovered, merge the contact length along recorded spans, top the part's top
		/// edge.
		/// </summary>
		internal class SWCorner : IComparable
		{
			public SWAction action;
			public int split;
			public double merge;
			public Point2d pos;
			public bool rot;
			public double top;

			public SWCorner( SWAction action, int split, double merge, Point2d pos, bool rot, double top )
			{
				this.action = action;
				this.split = split;
				this.merge = merge;
				this.pos = pos;
				this.rot = rot;
				this.top = top;
			}

			/// <summary>
			/// Orders candidates best first: fewer splits, then more merge length, then a lower
			/// top, then a lower and finally a more leftward position; with equal splits, merge 20
			/// sorts before merge 5.
			/// </summary>
			public int CompareTo( Object obj )
			{
				SWCorner c = obj as SWCorner;

				if( split == c.split )
				{
					if( Calc.Equals( merge, c.merge ) )
					{
						if( Calc.Equals( top, c.top ) )
						{
							if( Calc.Equals( pos.y, c.pos.y ) )
								return pos.x.CompareTo( c.pos.x );

							return pos.y.CompareTo( c.pos.y );
						}
						else
							return top.CompareTo( c.top );
					}
					else
						return c.merge.CompareTo( merge );
				}
				else
					return split.CompareTo( c.split );
			}
		}

		/// <summary>
		/// A free rectangle open for placement. IL, IR, IB and IT hold spans along its left, right,
		/// bottom and top edges that border placed parts or the sheet, clipped to the edge when
		/// added.
		/// </summary>
		internal class SWAction
		{
			/// <summary>
			/// Width, Height and Area are computed only in the constructors, so changing the bounds
			/// later would leave them stale.
			/// </summary>
			public double Left, Right, Bottom, Top, Width, Height, Area;

			public List<Pair<double, double>> IL = new List<Pair<double, double>>();
			public List<Pair<double, double>> IR = new List<Pair<double, double>>();
			public List<Pair<double, double>> IB = new List<Pair<double, double>>();
			public List<Pair<double, double>> IT = new List<Pair<double, double>>();

			public Point2d BottomLeft
			{
				get { return new Point2d( Left, Bottom ); }
			}

			public Extents2d Extents
			{
				get { return new Extents2d( Left, Bottom, Right, Top ); }
			}

			public List<Line2d> Intervals()
			{
				List<Line2d> l = new List<Line2d>();

				foreach( Pair<double, double> p in IL )
					l.Add( new Line2d( new Point2d( Left, p.First ), new Point2d( Left, p.Second ) ) );
				foreach( Pair<double, double> p in IR )
					l.Add( new Line2d( new Point2d( Right, p.First ), new Point2d( Right, p.Second ) ) );
				foreach( Pair<double, double> p in IB )
					l.Add( new Line2d( new Point2d( p.First, Bottom ), new Point2d( p.Second, Bottom ) ) );
				foreach( Pair<double, double> p in IT )
					l.Add( new Line2d( new Point2d( p.First, Top ), new Point2d( p.Second, Top ) ) );

				return l;
			}

			public SWAction( Extents2d e )
			{
				Left = e.Left;
				Right = e.Right;
				Bottom = e.Bottom;
				Top = e.Top;
				Width = Right - Left;
				Height = Top - Bottom;
				Area = Width * Height;
			}

			public SWAction( double l, double b, double r, double t )
			{
				Left = l;
				Right = r;
				Bottom = b;
				Top = t;
				Width = Right - Left;
				Height = Top - Bottom;
				Area = Width * Height;
			}

			/// <summary>
			/// Returns the maximal pieces of this rectangle left of, right of, below and above bb;
			/// they overlap one another. Each piece inherits the spans on edges it shares with this
			/// rectangle, and its edge facing bb gets bb's side as a span. This (0,0)-(100,50) with
			/// bb (0,0)-(30,20) gives a right piece (30,0)-(100,50) with left span 0..20 and a top
			/// piece (0,20)-(100,50) with bottom span 0..30.
			/// </summary>
			public List<SWAction> Split( Extents2d bb )
			{
				List<SWAction> ret = new List<SWAction>();

				if( bb.Left > Left )
				{
					SWAction n = new SWAction( Left, Bottom, bb.Left, Top );

					n.AddLeft( IL );
					n.AddRight( bb.Bottom, bb.Top );
					n.AddBottom( IB );
					n.AddTop( IT );

					ret.Add( n );
				}
				if( bb.Right < Right )
				{
					SWAction n = new SWAction( bb.Right, Bottom, Right, Top );

					n.AddLeft( bb.Bottom, bb.Top );
					n.AddRight( IR );
					n.AddBottom( IB );
					n.AddTop( IT );

					ret.Add( n );
				}
				if( bb.Bottom > Bottom )
				{
					SWAction n = new SWAction( Left, Bottom, Right, bb.Bottom );

					n.AddLeft( IL );
					n.AddRight( IR );
					n.AddBottom( IB );
					n.AddTop( bb.Left, bb.Right );

					ret.Add( n );
				}
				if( bb.Top < Top )
				{
					SWAction n = new SWAction( Left, bb.Top, Right, Top );

					n.AddLeft( IL );
					n.AddRight( IR );
					n.AddBottom( bb.Left, bb.Right );
					n.AddTop( IT );

					ret.Add( n );
				}

				return ret;
			}

			/// <summary>
			/// Counts the sides of this rectangle that bb does not reach, so 0 means bb fills it
			/// exactly; ma and mwh do not enter the count.
			/// </summary>
			public int CountSplit( Extents2d bb, double ma, double mwh )
			{
				int ret = 0;

				if( bb.Left > Left )
					ret++;

				if( bb.Right < Right )
					ret++;

				if( bb.Bottom > Bottom )
					ret++;

				if( bb.Top < Top )
					ret++;

				return ret;
			}

			/// <summary>
			/// Over each side of bb lying on the matching edge of this rectangle, sums the length
			/// shared with that edge's recorded spans.
			/// </summary>
			public double CountMerge( Extents2d bb )
			{
				double ret = 0;

				if( Calc.Equals( bb.Left, Left ) )
					ret += MergeLength( bb.Bottom, bb.Top, IL );
				if( Calc.Equals( bb.Right, Right ) )
					ret += MergeLength( bb.Bottom, bb.Top, IR );
				if( Calc.Equals( bb.Bottom, Bottom ) )
					ret += MergeLength( bb.Left, bb.Right, IB );
				if( Calc.Equals( bb.Top, Top ) )
					ret += MergeLength( bb.Left, bb.Right, IT );

				return ret;
			}

			/// <summary>
			/// Records only the first touching side, tested in the order right, left, top, bottom
			/// with Calc.Equals.
			/// </summary>
			public void UpdateIntervals( Extents2d bb )
			{
				if( Calc.Equals( bb.Left, Right ) )
					AddRight( bb.Bottom, bb.Top );
				else if( Calc.Equals( bb.Right, Left ) )
					AddLeft( bb.Bottom, bb.Top );
				else if( Calc.Equals( bb.Bottom, Top ) )
					AddTop( bb.Left, bb.Right );
				else if( Calc.Equals( bb.Top, Bottom ) )
					AddBottom( bb.Left, bb.Right );
			}

			/// <summary>
			/// Adds the overlap of [a, b] with each span; spans that only touch its ends add
			/// nothing. For [10, 40] with spans (0, 20) and (35, 60) it returns 10 + 5 = 15.
			/// </summary>
			public double MergeLength( double a, double b, List<Pair<double, double>> l )
			{
				double ret = 0;

				foreach( Pair<double, double> p in l )
				{
					if( ( b <= p.First ) || ( a >= p.Second ) )
						continue;

					ret += Math.Min( b, p.Second ) - Math.Max( a, p.First );
				}

				return ret;
			}

			public void AddLeft( List<Pair<double, double>> l )
			{
				foreach( Pair<double, double> p in l )
					AddLeft( p.First, p.Second );
			}

			public void AddRight( List<Pair<double, double>> l )
			{
				foreach( Pair<double, double> p in l )
					AddRight( p.First, p.Second );
			}

			public void AddBottom( List<Pair<double, double>> l )
			{
				foreach( Pair<double, double> p in l )
					AddBottom( p.First, p.Second );
			}

			public void AddTop( List<Pair<double, double>> l )
			{
				foreach( Pair<double, double> p in l )
					AddTop( p.First, p.Second );
			}

			/// <summary>
			/// Clips the span to the edge and drops it if no positive length remains: on an edge
			/// from 10 to 40, (0, 25) is stored as (10, 25) and (40, 50) is dropped.
			/// </summary>
			public void AddLeft( double a, double b )
			{
				if( a >= Top )
					return;

				if( b <= Bottom )
					return;

				if( a < Bottom )
					a = Bottom;

				if( b > Top )
					b = Top;

				IL.Add( new Pair<double, double>( a, b ) );
			}

			public void AddRight( double a, double b )
			{
				if( a >= Top )
					return;

				if( b <= Bottom )
					return;

				if( a < Bottom )
					a = Bottom;

				if( b > Top )
					b = Top;

				IR.Add( new Pair<double, double>( a, b ) );
			}

			public void AddBottom( double a, double b )
			{
				if( a >= Right )
					return;

				if( b <= Left )
					return;

				if( a < Left )
					a = Left;

				if( b > Right )
					b = Right;

				IB.Add( new Pair<double, double>( a, b ) );
			}

			public void AddTop( double a, double b )
			{
				if( a >= Right )
					return;

				if( b <= Left )
					return;

				if( a < Left )
					a = Left;

				if( b > Right )
					b = Right;

				IT.Add( new Pair<double, double>( a, b ) );
			}

			/// <summary>
			/// Builds the candidate for bb, turned when rot is set, pushed into corner pos of this
			/// rectangle: 0 bottom-left, 1 bottom-right, 2 top-right, 3 top-left; any other pos
			/// acts as 0.
			/// </summary>
			public SWCorner Corner( Extents2d bb, int pos, bool rot, double ma, double mwh )
			{
				double w = ( rot ) ? bb.Height : bb.Width;
				double h = ( rot ) ? bb.Width : bb.Height;
				Extents2d temp = new Extents2d( 0, 0, w, h );
				Point2d p = new Point2d( Left, Bottom );

				if( pos == 1 )
					p = new Point2d( Right - w, Bottom );
				else if( pos == 2 )
					p = new Point2d( Right - w, Top - h );
				else if( pos == 3 )
					p = new Point2d( Left, Top - h );

				temp.Translate( p.x, p.y );

				return new SWCorner( this, CountSplit( temp, ma, mwh ), CountMerge( temp ), p, rot, temp.Top );
			}

			/// <summary>
			/// Touching within acc does not count as overlap, so a rectangle that only shares an
			/// edge with a part is kept and gets a contact span.
			/// </summary>
			public bool Overlaps( Extents2d a, double acc = 1e-06 )
			{
				if( ( a.Right < Left + acc ) || ( a.Left > Right - acc ) ||
					( a.Top < Bottom + acc ) || ( a.Bottom > Top - acc ) )
					return false;

				return true;
			}

			/// <summary>
			/// True when a lies inside this rectangle, allowing up to acc of overhang on each side.
			/// </summary>
			public bool Contains( SWAction a, double acc = 1e-06 )
			{
				if( ( a.Left < Left - acc ) || ( a.Right > Right + acc ) ||
					( a.Bottom < Bottom - acc ) || ( a.Top > Top + acc ) )
					return false;

				return true;
			}
		}

		/// <summary>
		/// A part to nest, with its unturned size in w and h; Width, Height and Extents follow
		/// Rotated and pos, which each nest run sets. ap and whp are its nodes in the size lists of
		/// the current ActionNestSheet run.
		/// </summary>
		internal class SWRect
		{
			public double area;
			public Point2d pos = new Point2d();
			private double w, h;
			private double penalty1, penalty2;

			public bool AllowRotate { get; set; }

			/// <summary>
			/// Ordering priority raised by ActionSpaceNest; it never decreases.
			/// </summary>
			public double Pen;
			public int penaltycount;

			public bool placed;
			public bool Rotated;

			public LinkListNode<double> ap;
			public LinkListNode<double> whp;

			public SWRect( double w, double h, bool allowrotate )
			{
				this.w = w;
				this.h = h;
				this.area = w * h;
				this.AllowRotate = allowrotate;
			}

			public Extents2d Extents
			{
				get { return new Extents2d( pos, new Point2d( pos.x + Width, pos.y + Height ) ); }
			}

			public double Width
			{
				get
				{
					if( Rotated )
						return h;
					return w;
				}
			}

			public double Height
			{
				get
				{
					if( Rotated )
						return w;
					return h;
				}
			}

			/// <summary>
			/// Reads the penalty of the current orientation; setting it gives both orientations the
			/// same value.
			/// </summary>
			public double Penalty
			{
				get
				{
					if( Rotated )
						return penalty2;
					else
						return penalty1;
				}
				set
				{
					penalty1 = value;
					penalty2 = value;
				}
			}

			/// <summary>
			/// Counts the call and adds the current height to the penalty of the current
			/// orientation.
			/// </summary>
			public void Penalize()
			{
				penaltycount++;

				if( Rotated )
					penalty2 += Height;
				else
					penalty1 += Height;
			}
		}
	}
}
