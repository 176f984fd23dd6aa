/*
 * Measures how much two regions overlap by sliding the first one horizontally. The first region's
 * edges are shifted left by Dl so that it just touches the second region. The non-horizontal edges
 * of both regions inside the shared band are then swept bottom-up. Each pair of edges from
 * different regions whose y-spans meet adds, through AddBreakPoints, a signed piecewise-quadratic
 * term in the slide distance t. The summed coefficients are evaluated at t = Dl, which is the
 * region's real position. GEdge stores each edge bottom-up and orders edges for the sweep.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.Nest {
	public class GOverlap {
		public static double Overlap( Region2d r1, Region2d r2, Extents2d box1, Extents2d box2 ) {
			// Null boxes fall back to each region's own extents.
			if( box1 == null ) box1 = r1.Extents;
			if( box2 == null ) box2 = r2.Extents;

			// Boxes that do not meet give 0 without sweeping any edge.
			if( !box1.Overlaps( box2 ) ) return 0;

			// top, bot and right bound the band shared by both boxes, and edges outside it are
			// filtered below.
			var top = Math.Min( box1.Top, box2.Top );
			var bot = Math.Max( box1.Bottom, box2.Bottom );
			var right = Math.Min( box1.Right, box2.Right );

            // Dl is the leftward shift that puts box1's right edge on box2's left edge, and Dr is
            // the shift that does the same with the roles swapped. Example: box1 spanning x 0..4
            // and box2 spanning x 3..10 give Dl 1 and Dr 10, so no swap happens.
            var Dl = box1.Right - box2.Left;
            var Dr = box2.Right - box1.Left;
            // The shorter slide is chosen by swapping only the regions. The boxes stay as they
            // are, and only the symmetric top, bot and right are read from them afterwards.
            if( Dr < Dl ) {
                Calc.Swap( ref r1, ref r2 );
                Dl = Dr;
            }

            var edges = new List<GEdge>();
            foreach( var p in r1 ) {
                int cnt = p.EdgeCount;
                for( int j = 1; j <= cnt; j++ ) {
                    var a = new Point2d( p.Points[j - 1] );
                    var b = new Point2d( p.Points[j % cnt] );

                    // Only r1's edges are shifted, which puts them at the touching position t = 0.
                    a.x -= Dl;
                    b.x -= Dl;

                    // Horizontal edges enclose no area in a y-sweep and would make dy / dx zero in
                    // GetX. Edges wholly above the band, below it, or at or beyond its right bound
                    // are dropped.
                    if( Calc.Equals( a.y, b.y ) ) continue;
                    if( a.y >= top && b.y >= top ) continue;
                    if( a.y <= bot && b.y <= bot ) continue;
                    if( a.x >= right && b.x >= right ) continue;
                    // true marks the edge as belonging to the sliding region.
                    edges.Add( new GEdge( a, b, true ) );
                }
            }
            foreach( var p in r2 ) {
                int cnt = p.EdgeCount;
                for( int j = 1; j <= cnt; j++ ) {
                    var a = p.Points[j - 1];
                    var b = p.Points[j % cnt];

                    if( Calc.Equals( a.y, b.y ) ) continue;
                    if( a.y >= top && b.y >= top ) continue;
                    if( a.y <= bot && b.y <= bot ) continue;
                    if( a.x >= right && b.x >= right ) continue;
                    edges.Add( new GEdge( a, b, false ) );
                }
            }
            var list = new LinkList<GEdge>();
            // Sorting by lower y lets the active list drop an edge once its top is at or below the
            // current edge's bottom. Every later edge starts at least as high, so a dropped edge
            // can meet no later edge.
            edges.Sort();
            double m_sumT2 = 0;
            double m_sumT = 0;
            double m_overlap = 0;
            foreach( var e in edges ) {
                var it = list.First;
                while( it != null ) {
                    if( it.Data.p2.y <= e.p1.y ) {
                        it = list.Erase( it );
                    } else {
                        // Only pairs from different regions count, and AddBreakPoints always gets
                        // the sliding edge first.
                        if( e.poly1 != it.Data.poly1 ) {
                            if( e.poly1 ) AddBreakPoints( e, it.Data, Dl, ref m_sumT2, ref m_sumT, ref m_overlap );
                            if( it.Data.poly1 ) AddBreakPoints( it.Data, e, Dl, ref m_sumT2, ref m_sumT, ref m_overlap );
                        }
                        it = it.Next;
                    }
                }
                list.AddLast( e );
            }
            // Evaluates A t² + B t + C at t = Dl.
            return m_sumT2 * Dl * Dl + m_sumT * Dl + m_overlap;
		}
		
        /// <summary>
        /// Returns the x of line AB at height y, and A.x for a vertical line. Example: A (0,0), B
        /// (2,4) and y 2 give 2 / 2 + 0 = 1.
        /// </summary>
        private static double GetX( Point2d A, Point2d B, double y ) {
            var dx = B.x - A.x;
            var dy = B.y - A.y;
            if( dx != 0 ) return ( y - A.y ) / ( dy / dx ) + A.x;
            return A.x;
        }

        /// <summary>
        /// Adds to A, B and C the signed area that em sweeps past es over their shared y-span as em
        /// slides right by t. That area is zero up to t1, the ramp Dy (t − t1)² / (2 Dx) between t1
        /// and t2, and Dy (t − t2) + Dy Dx / 2 beyond t2. Each break point is applied only if it
        /// lies within maxt. Example with sign +1: Dy 2, t1 1, t2 3 and maxt 4 net A 0, B 2, C −4,
        /// which gives 4 at t = 4.
        /// </summary>
        private static void AddBreakPoints( GEdge em, GEdge es, double maxt, ref double A, ref double B, ref double C ) {
            var t1 = 0.0;
            var t2 = 0.0;
            var ys = 0.0;
            var ye = 0.0;
            // ys is the higher of the two bottoms and ye the lower of the two tops. t1 and t2 are
            // the gaps from em to es at those heights, each found on the edge that does not end
            // there.
            if( em.p1.y >= es.p1.y ) {
                t1 = GetX( es.p1, es.p2, em.p1.Y ) - em.p1.X;
                ys = em.p1.y;
            } else {
                t1 = es.p1.x - GetX( em.p1, em.p2, es.p1.y );
                ys = es.p1.y;
            }
            if( em.p2.y <= es.p2.y ) {
                t2 = GetX( es.p1, es.p2, em.p2.y ) - em.p2.x;
                ye = em.p2.y;
            } else {
                t2 = es.p2.x - GetX( em.p1, em.p2, es.p2.y );
                ye = es.p2.y;
            }
            // em never reaches es within the slide.
            if( t1 > maxt && t2 > maxt ) return;
            if( t1 > t2 ) {
                var tt = t1;
                t1 = t2;
                t2 = tt;
            }
            var Dy = ye - ys;
            var Dx = t2 - t1;

            // Edges running the same way contribute negatively, and opposite ones positively.
            double sign = em.left == es.left ? -1 : 1;
            double A1 = 0.0;
            double B1 = 0.0;
            double C1 = 0.0;
            // A near-zero Dx means es is reached along the whole span at once, so only the linear
            // piece applies.
            if( Math.Abs( Dx ) > 1e-9 ) {
                A1 = Dy / ( 2 * Dx );
                B1 = -Dy * t1 / Dx;
                C1 = Dy * t1 * t1 / ( 2 * Dx );
            } else {
                Dx = 0;
            }
            if( t1 <= maxt ) {
                A += A1 * sign;
                B += B1 * sign;
                C += C1 * sign;
            }
            if( t2 <= maxt ) {
                var tt = -Dy * t2 + Dy * Dx / 2;
                A += -A1 * sign;
                B += ( Dy - B1 ) * sign;
                C += ( tt - C1 ) * sign;
            }
        }
    }
	/// <summary>
	/// Holds a break position T with quadratic coefficients, ordered by T alone.
	/// </summary>
	public class GBreakPoint : IComparable {
		public double T;
		public double A;
		public double B;
		public double C;
		public GBreakPoint( double t, double a, double b, double c ) { T = t; A = a; B = b; C = c; }
		public int CompareTo( object obj ) {
			var other = obj as GBreakPoint;
			return T.CompareTo( other.T );
		}
	}
    /// <summary>
    /// An edge stored bottom-up: p1 is the lower end, and left is set when the edge originally ran
    /// downward, which fixes its sign in AddBreakPoints. Edges compare by lower y.
    /// </summary>
    public class GEdge : IComparable {
		public bool poly1;
		public Point2d p1;
        public Point2d p2;
        public bool left;
		public GEdge( Point2d pt1, Point2d pt2, bool poly1 ) {
			this.poly1 = poly1;
            p1 = pt1; p2 = pt2;
            if( p1.y > p2.y ) {
                p1 = pt2; p2 = pt1;
                left = true;
            }
        }
		public int CompareTo( object obj ) {
			return p1.y.CompareTo( ( obj as GEdge ).p1.y );
        }
    }
}
