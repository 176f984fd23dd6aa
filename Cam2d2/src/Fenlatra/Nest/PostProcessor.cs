/*
 * Provides the 2D geometry and bookkeeping used to place rectangles. It includes an affine matrix,
 * points and axis-aligned boxes that the matrix maps, a doubly linked list with cut/paste and
 * merge sort, and a generic pair. SWRect holds a part's box, orientation and penalties. SWAction
 * is a free rectangle that Split carves around a placed box into up to four overlapping free
 * rectangles, each carrying the edge intervals where placed boxes border it. SWAction.Corner
 * scores a part in one of its corners by split count and contact length, and SWCorner orders those
 * scores. Matrices compose with *, and the left operand is applied first.
 */
using System;
using System.Collections.Generic;

namespace Fenlatra.Nest
{
	/// <summary>
	/// Affine 2D transform: a point maps as x' = m00*x + m01*y + m02, y' = m10*x + m11*y + m12, so
	/// (m00,m10) is the image of the x axis, (m01,m11) of the y axis and (m02,m12) the translation.
	/// </summary>
	class Matrix2d
	{
		public double m00;
		public double m10;
		public double m01;
		public double m11;
		public double m12;
		public double m02;

		public Matrix2d (Matrix2d m)
		{
			m00 = m.m00;
			m01 = m.m01;
			m02 = m.m02;
			m10 = m.m10;
			m11 = m.m11;
			m12 = m.m12;
		}

		/// <summary>
		/// True unless one of the six entries is NaN; infinite entries still pass.
		/// </summary>
		public bool IsValid
		{
			get {
				if (Double.IsNaN (m00) || Double.IsNaN (m01) || Double.IsNaN (m02) || Double.IsNaN (m10) || Double.IsNaN (m11) || Double.IsNaN (m12))
					return false;
				return true;
			}
		}

		public Matrix2d ()
		{
			SetIdentity ();
		}

		/// <summary>
		/// Argument order matches the indexer order 0..5.
		/// </summary>
		public Matrix2d (double xaxis_x, double xaxis_y, double yaxis_x, double yaxis_y, double dx, double dy)
		{
			m00 = xaxis_x;
			m10 = xaxis_y;

			m01 = yaxis_x;
			m11 = yaxis_y;

			m02 = dx;
			m12 = dy;
		}

		public void SetIdentity ()
		{
			m00 = 1;
			m01 = 0;
			m10 = 0;

			m11 = 1;
			m02 = 0;
			m12 = 0;
		}

		/// <summary>
		/// The result applies a first, then b (it computes B·A). Example: translation(1,0) *
		/// scaling(2) sends (0,0) to (1,0) then (2,0); the product's m02 = 2*1 + 0 + 0 = 2.
		/// </summary>
		public static Matrix2d operator * (Matrix2d a, Matrix2d b)
		{
			return new Matrix2d (
				b.m00 * a.m00 + b.m01 * a.m10,
				b.m10 * a.m00 + b.m11 * a.m10,

				b.m00 * a.m01 + b.m01 * a.m11,
				b.m10 * a.m01 + b.m11 * a.m11,

				b.m00 * a.m02 + b.m01 * a.m12 + b.m02,
				b.m10 * a.m02 + b.m11 * a.m12 + b.m12
			);
		}

		/// <summary>
		/// Positive radians turn counterclockwise about the origin, the same direction as
		/// Point2d.Rotate.
		/// </summary>
		public static Matrix2d CreateRotation (double radians)
		{
			double sin = Math.Sin (radians);
			double cos = Math.Cos (radians);

			return new Matrix2d (
				cos, sin,
				-sin, cos,
				0.0, 0.0
			);
		}

		/// <summary>
		/// The translation is origo minus R·origo, so origo maps to itself. Example: π/2 about
		/// (1,0) gives dx = 1, dy = -1, and (2,0) maps to (0 + 0 + 1, 2 + 0 - 1) = (1,1).
		/// </summary>
		public static Matrix2d CreateRotation (double radians, Point2d origo)
		{
			double sin = Math.Sin (radians);
			double cos = Math.Cos (radians);

			return new Matrix2d (
				cos, sin,
				-sin, cos,
				-origo.x * cos + origo.y * sin + origo.x,
				-origo.x * sin - origo.y * cos + origo.y
			);
		}

		public static Matrix2d CreateScaling (double scale)
		{
			return new Matrix2d (
				scale, 0,
				0, scale,
				0.0, 0.0
			);
		}

		/// <summary>
		/// Because * applies its left operand first, this moves origo to zero, scales, then moves
		/// back, leaving origo fixed.
		/// </summary>
		public static Matrix2d CreateScaling (double scale, Point2d origo)
		{
			return
				CreateTranslation (-origo.x, -origo.y) *
				CreateScaling (scale) *
				CreateTranslation (origo.x, origo.y);
		}

		public static Matrix2d CreateScaling (double xfactor, double yfactor)
		{
			return new Matrix2d (
				xfactor, 0,
				0, yfactor,
				0.0, 0.0
			);
		}

		public static Matrix2d CreateScaling (double xfactor, double yfactor, Point2d origo)
		{
			return
				CreateTranslation (-origo.x, -origo.y) *
				CreateScaling (xfactor, yfactor) *
				CreateTranslation (origo.x, origo.y);
		}

		/// <summary>
		/// A negative determinant means one axis is flipped; the value is the same as Determinant.
		/// </summary>
		public bool IsMirroring ()
		{
			return m00 * m11 - m10 * m01 < 0;
		}

		public static Matrix2d CreateTranslation (double dx, double dy)
		{
			return new Matrix2d (
				1, 0,
				0, 1,
				dx, dy
			);
		}

		/// <summary>
		/// Keeps only the translation; the linear part becomes identity.
		/// </summary>
		public Matrix2d ExtractTranslation ()
		{
			return CreateTranslation (m02, m12);
		}

		public double Determinant
		{
			get { return m00 * m11 - m01 * m10; }
		}

		/// <summary>
		/// Closed-form inverse: the linear part is the adjugate over det, and the translation is
		/// minus the inverted linear part applied to (m02,m12). A zero determinant makes entries
		/// infinite or NaN; nothing here checks it.
		/// </summary>
		public Matrix2d Inverse
		{
			get {
				double det = Determinant;
				return new Matrix2d (
					m11 / det, -m10 / det,
					-m01 / det, m00 / det,
					(m01 * m12 - m11 * m02) / det,
					(m10 * m02 - m00 * m12) / det
				);
			}
		}

		/// <summary>
		/// Transposes only the 2x2 linear part and drops the translation; for a pure rotation this
		/// is the inverse rotation.
		/// </summary>
		public Matrix2d Transposed
		{
			get {
				return new Matrix2d (
					m00, m01,
					m10, m11,
					0, 0
				);
			}
		}

		/// <summary>
		/// Column-major order matching the constructor arguments; an index outside 0..5 throws.
		/// </summary>
		public double this[int idx]
		{
			get {
				switch (idx) {
					case 0: return m00;
					case 1: return m10;
					case 2: return m01;
					case 3: return m11;
					case 4: return m02;
					case 5: return m12;
					default:
						throw new Exception ("Matrix("+ idx+") index out of range");
				}
			}
		}
	}
	/// <summary>
	/// Doubly linked list that hands out its nodes so callers can keep positions. Every mutating
	/// method keeps first, last and count in step and sets Modified to true; nothing in this class
	/// sets it back to false.
	/// </summary>
	class LinkList<T> : System.Collections.IEnumerable
	{
		private LinkListNode<T> first;
		private LinkListNode<T> last;
		private int count;

		public bool Modified { get; set; }

		public LinkList ()
		{
			Clear ();
		}

		public void Clear ()
		{
			first = null;
			last = null;
			count = 0;
			Modified = true;
		}

		public List<T> ToList ()
		{
			List<T> result = new List<T> ();

			foreach (T t in this)
				result.Add (t);

			return result;
		}

		/// <summary>
		/// Linear search from First using Data.Equals; returns the first matching node or null.
		/// </summary>
		public LinkListNode<T> Find (T obj)
		{
			for (LinkListNode<T> pos = First; pos != null; pos = pos.Next)
				if (pos.Data.Equals (obj))
					return pos;

			return null;
		}

		public LinkListNode<T> AddLast (T obj)
		{
			LinkListNode<T> newnode = new LinkListNode<T> ();

			newnode.Data = obj;

			if (first == null) {
				first = newnode;
				last = newnode;
			} else {
				last.Next = newnode;
				newnode.Prev = last;
				last = newnode;
			}
			++count;
			Modified = true;
			return newnode;
		}

		public LinkListNode<T> AddFirst (T obj)
		{
			LinkListNode<T> newnode = new LinkListNode<T> ();

			newnode.Data = obj;

			if (first == null) {
				first = newnode;
				last = newnode;
			} else {
				first.Prev = newnode;
				newnode.Next = first;
				first = newnode;
			}
			++count;
			Modified = true;
			return newnode;
		}

		public void EraseLast ()
		{
			this.Erase (last);
		}

		public void EraseFirst ()
		{
			this.Erase (first);
		}

		/// <summary>
		/// Unlinks the node and returns its successor (null if it was last), so a caller can erase
		/// while walking forward. Throws on a null node or an empty list. The erased node keeps its
		/// old Next and Prev.
		/// </summary>
		public LinkListNode<T> Erase (LinkListNode<T> nod)
		{
			if (nod == null || count == 0)
				throw (new InvalidOperationException ());
			LinkListNode<T> next = nod.Next;
			if (nod.Prev != null)
				nod.Prev.Next = nod.Next;
			if (nod.Next != null)
				nod.Next.Prev = nod.Prev;
			if (nod == first)
				first = nod.Next;
			if (nod == last)
				last = nod.Prev;
			--count;
			Modified = true;
			return next;
		}

		public LinkListNode<T> First
		{
			get { return this.first; }
		}

		public LinkListNode<T> Last
		{
			get { return this.last; }
		}

		/// <summary>
		/// Inserts before where; a null where appends. last never changes here because the new node
		/// always has a successor.
		/// </summary>
		public LinkListNode<T> Insert (LinkListNode<T> where, T data)
		{
			if (where == null)
				return AddLast (data);

			LinkListNode<T> nod = new LinkListNode<T> ();

			nod.Data = data;
			nod.Next = where;
			nod.Prev = where.Prev;
			if (where.Prev != null)
				where.Prev.Next = nod;
			where.Prev = nod;

			if (where == first)
				first = nod;
			++count;
			Modified = true;
			return nod;
		}

		/// <summary>
		/// Swaps each node's Next and Prev, advancing through the saved old Next, then swaps first
		/// and last.
		/// </summary>
		public void Reverse ()
		{
			if (first == null)
				return;

			LinkListNode<T> n = first;
			LinkListNode<T> n2;
			while (n != null) {
				n2 = n.Next;
				n.Next = n.Prev;
				n.Prev = n2;
				n = n2;
			}

			n = first;
			first = last;
			last = n;
			Modified = true;
		}

		// sorting with Comparison
		public void Sort ()
		{
			// Elements must implement IComparable, since the comparison casts both with as and
			// calls CompareTo.
			Sort ((a, b) => {
				IComparable x = a as IComparable;
				IComparable y = b as IComparable;
				return x.CompareTo (y);
			});

			Modified = true;
		}
		// sorting with Comparison
		public void Sort (Comparison<T> comparer)
		{
			if (First == null)
				return;

			Modified = true;

			LinkListNode<T>
				a,
				b,
				e,
				tail;

			int
				unmerged,
				i,
				insize,
				psize,
				qsize;

			insize = 1;

			while (true) {
				a = first;
				first = null;
				tail = null;

				unmerged = 0;
				while (a != null) {
					unmerged++;
					b = a;
					psize = 0;
					// Steps b up to insize nodes past a; psize ends as the left run's length,
					// shorter when the list ends first.
					for (i = 0; i < insize; i++) {
						psize++;
						b = b.Next;
						if (b == null)
							break;
					}
					qsize = insize;
					// Merges until both runs are used up; the right run ends when qsize reaches
					// zero or b is null.
					while (psize > 0 || (qsize > 0 && b != null)) {
						if (psize == 0) {
							e = b;
							b = b.Next;
							qsize--;
						} else if (qsize == 0 || b == null) {
							e = a;
							a = a.Next;
							psize--;
						} else if (comparer (a.Data, b.Data) <= 0) {
							e = a;
							a = a.Next;
							psize--;
						} else {
							e = b;
							b = b.Next;
							qsize--;
						}
						if (tail != null)
							tail.Next = e;
						else
							first = e;

						// Prev links are rebuilt from the output order, so the list stays doubly
						// linked after each pass.
						e.Prev = tail;
						tail = e;
					}
					a = b;
				}
				// tail is non-null here because the list was non-empty; this terminates the
				// relinked list and resets last.
				tail.Next = null;
				last = tail;

				if (unmerged <= 1)
					break;
				insize *= 2;
			}
		}

		public int Count
		{
			get {
				return count;
			}
		}

		/// <summary>
		/// Unlinks like Erase but leaves nod's Prev and Next intact, so PasteNode can put it back
		/// between the same neighbours.
		/// </summary>
		public void CutNode (LinkListNode<T> nod)
		{
			if (nod == null || count == 0)
				throw (new InvalidOperationException ());

			if (nod.Prev != null)
				nod.Prev.Next = nod.Next;
			if (nod.Next != null)
				nod.Next.Prev = nod.Prev;
			if (nod == first)
				first = nod.Next;
			if (nod == last)
				last = nod.Prev;
			--count;
			Modified = true;
		}

		/// <summary>
		/// Reinserts a node removed by CutNode between its remembered neighbours. The checks
		/// require those neighbours to still be adjacent, so when neighbouring nodes were cut they
		/// must be pasted back in reverse order of cutting. A null Prev or Next makes the node the
		/// new first or last.
		/// </summary>
		public void PasteNode (LinkListNode<T> nod)
		{
			if (nod == null)
				throw (new InvalidOperationException ());

			if (nod.Prev != null && nod.Prev.Next != nod.Next)
				throw (new Exception ("ASSERT Next"));
			if (nod.Next != null && nod.Next.Prev != nod.Prev)
				throw (new Exception ("ASSERT Prev"));

			if (nod.Prev != null)
				nod.Prev.Next = nod;
			if (nod.Next != null)
				nod.Next.Prev = nod;

			if (nod.Prev == null)
				first = nod;
			if (nod.Next == null)
				last = nod;

			Modified = true;
			++count;
		}

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator ()
		{
			return new LinkListEnumerator<T> (this);
		}

		#endregion
	}

	/// <summary>
	/// pos null means before the first node; MoveNext then starts at First and afterwards follows
	/// Next.
	/// </summary>
	class LinkListEnumerator<T> : System.Collections.IEnumerator
	{
		private LinkListNode<T> pos;
		private LinkList<T> lst;

		public LinkListEnumerator (LinkList<T> list)
		{
			pos = null;
			lst = list;
		}

		#region IEnumerator Members

		public void Reset ()
		{
			pos = null;
		}

		public object Current
		{
			get {
				if (pos == null)
					throw new InvalidOperationException ();
				return pos.Data;
			}
		}

		public bool MoveNext ()
		{
			if (pos == null) {
				if (lst.First == null)
					return false;
				pos = lst.First;
				return true;
			}
			pos = pos.Next;
			return (pos != null);
		}

		#endregion
	}

	class LinkListNode<T>
	{
		private LinkListNode<T> next;
		private LinkListNode<T> prev;
		private T data;

		public LinkListNode<T> Next
		{
			get { return next; }
			set { next = value; }
		}

		public LinkListNode<T> Prev
		{
			get { return prev; }
			set { prev = value; }
		}

		public T Data
		{
			get { return data; }
			set { data = value; }
		}

		// advance n times, forward if n is positive, backwards if negative
		public LinkListNode<T> Advance (int n)
		{
			// Returns null as soon as a step leaves the list; n of 0 returns this node.
			LinkListNode<T> nod = this;

			if (n > 0) {
				for (int i = 0; i < n; i++) {
					nod = nod.Next;
					if (nod == null)
						return null;
				}
			} else {
				n = Math.Abs (n);

				for (int i = 0; i < n; i++) {
					nod = nod.Prev;
					if (nod == null)
						return null;
				}
			}

			return nod;
		}
	}

	class Pair<T1, T2>
	{
		public T1 First;
		public T2 Second;

		public Pair ()
		{
		}

		public Pair (T1 t1, T2 t2)
		{
			First = t1;
			Second = t2;
		}

		public override bool Equals (object obj)
		{
			Pair<T1, T2> p = obj as Pair<T1, T2>;
			if (p == null)
				return false;
			return p.First.Equals (First) && p.Second.Equals (Second);
		}

		/// <summary>
		/// Hashes only First, which stays consistent with Equals because equal pairs share an equal
		/// First.
		/// </summary>
		public override int GetHashCode ()
		{
			return First.GetHashCode ();
		}

		public override string ToString ()
		{
			return First.ToString () + ", " + Second.ToString ();
		}
	}

	/// <summary>
	/// Axis-aligned box. valid false marks an empty box, and the first Append takes the point's
	/// position instead of growing from zero.
	/// </summary>
	class Extents2d
	{
		double left;
		double right;
		double top;
		double bottom;

		bool valid;

		public Extents2d ()
		{
			valid = false;
			left = top = right = bottom = 0;
		}

		public Extents2d (Extents2d e)
		{
			valid = e.valid;
			left = e.left;
			right = e.right;
			top = e.top;
			bottom = e.bottom;
		}

		/// <summary>
		/// Corners may come in any order; they are sorted into left/right and bottom/top.
		/// </summary>
		public Extents2d (double x1, double y1, double x2, double y2)
		{
			left = Math.Min (x1, x2);
			right = Math.Max (x1, x2);
			bottom = Math.Min (y1, y2);
			top = Math.Max (y1, y2);
			valid = true;
		}

		public Extents2d (Point2d p1, Point2d p2)
		{
			left = Math.Min (p1.x, p2.x);
			right = Math.Max (p1.x, p2.x);
			bottom = Math.Min (p1.y, p2.y);
			top = Math.Max (p1.y, p2.y);
			valid = true;
		}

		/// <summary>
		/// Maps only the bottom-left and top-right corners and rebuilds the box from the two
		/// results. Example: (0,0)-(2,1) under a quarter-turn about the origin sends the corners to
		/// (0,0) and (-1,2), giving left -1, right 0, bottom 0, top 2.
		/// </summary>
		public void Transform (Matrix2d matrix)
		{
			if (!Valid)
				return;

			Point2d p1 = new Point2d (left, bottom);
			Point2d p2 = new Point2d (right, top);

			p1.Transform (matrix);
			p2.Transform (matrix);

			Clear ();

			Append (p1);
			Append (p2);
		}

		public void Append (Point2d p)
		{
			if (valid) {
				if (p.x > right)
					right = p.x;
				if (p.x < left)
					left = p.x;
				if (p.y > top)
					top = p.y;
				if (p.y < bottom)
					bottom = p.y;
			} else {
				left = right = p.x;
				top = bottom = p.y;
				valid = true;
			}
		}

		/// <summary>
		/// An invalid e changes nothing; an empty box takes e's bounds.
		/// </summary>
		public void Append (Extents2d e)
		{
			if (e.valid) {
				if (valid) {
					if (e.left < left)
						left = e.Left;
					if (e.right > right)
						right = e.Right;
					if (e.top > top)
						top = e.top;
					if (e.bottom < bottom)
						bottom = e.bottom;
				} else {
					left = e.left;
					right = e.right;
					top = e.top;
					bottom = e.bottom;
					valid = true;
				}
			}
		}

		public Point2d BottomLeft
		{
			get { return new Point2d (left, bottom); }
		}

		public Point2d BottomMid
		{
			get { return new Point2d ((left + right) * 0.5, bottom); }
		}

		public Point2d BottomRight
		{
			get { return new Point2d (right, bottom); }
		}

		public Point2d TopLeft
		{
			get { return new Point2d (left, top); }
		}

		public Point2d TopMid
		{
			get { return new Point2d ((left + right) * 0.5, top); }
		}

		public Point2d TopRight
		{
			get { return new Point2d (right, top); }
		}

		public Point2d MidLeft
		{
			get { return new Point2d (left, (top + bottom) * 0.5); }
		}

		public Point2d MidRight
		{
			get { return new Point2d (right, (top + bottom) * 0.5); }
		}

		public double Area
		{
			get { return Width * Height;	}
		}

		/// <summary>
		/// Perimeter of the box.
		/// </summary>
		public double Length
		{
			get { return Width * 2 + Height * 2; }
		}

		public double Width
		{
			get { return right - left;	}
		}

		public double Height
		{
			get { return top - bottom;	}
		}

		/// <summary>
		/// Grows every side by dist. A negative dist shrinks it, clamped at half the width and
		/// height so the box collapses to its centre instead of turning inside out. Example: width
		/// 4, height 2, dist -3 gives hdist -2 and vdist -1, and both sizes become 0.
		/// </summary>
		public void Offset (double dist)
		{
			double hdist = Math.Max (-Width / 2, dist);
			double vdist = Math.Max (-Height / 2, dist);
			left -= hdist;
			right += hdist;
			bottom -= vdist;
			top += vdist;
		}

		public double Left
		{
			set { left = value; }
			get { return left; }
		}

		public double Right
		{
			set { right = value; }
			get { return right; }
		}

		public double Top
		{
			set { top = value; }
			get { return top; }
		}

		public double Bottom
		{
			set { bottom = value; }
			get { return bottom; }
		}

		public bool IsCorrupt
		{
			get {
				if (double.IsInfinity (left) || double.IsNaN (left))
					return true;
				if (double.IsInfinity (right) || double.IsNaN (right))
					return true;
				if (double.IsInfinity (bottom) || double.IsNaN (bottom))
					return true;
				if (double.IsInfinity (top) || double.IsNaN (top))
					return true;
				return false;
			}
		}

		/// <summary>
		/// Inclusive: boxes that only touch at an edge or corner count as overlapping; an invalid
		/// box overlaps nothing.
		/// </summary>
		public bool Overlaps (Extents2d ext)
		{
			if (!ext.valid || !valid)
				return false;

			if (ext.left > right || ext.right < left || ext.top < bottom || ext.bottom > top)
				return false;

			return true;
		}

		/// <summary>
		/// Strict, unlike Overlaps: touching or invalid boxes give an empty, invalid result.
		/// Example: (0,0)-(2,2) with (1,1)-(3,3) gives (1,1)-(2,2).
		/// </summary>
		public Extents2d GetOverlap (Extents2d ext)
		{
			if (!valid || !ext.valid)
				return new Extents2d ();

			double l = Math.Max (left, ext.left);
			double r = Math.Min (right, ext.right);

			if (l >= r)
				return new Extents2d ();

		    double b = Math.Max (bottom, ext.bottom);
		    double t = Math.Min (top  , ext.top);

		    if (b >= t)
				return new Extents2d ();

			return new Extents2d (l, b, r, t);
		}

		/// <summary>
		/// Same rules as GetOverlap but returns the area or 0; the example above gives 1.
		/// </summary>
		public double OverlapArea (Extents2d ext)
		{
			if (!valid || !ext.valid)
				return 0;

			double l = Math.Max (left, ext.left);
			double r = Math.Min (right, ext.right);

			if (l >= r)
				return 0;

			double b = Math.Max (bottom, ext.bottom);
			double t = Math.Min (top, ext.top);

			if (b >= t)
				return 0;

			return (r - l) * (t - b);
		}

		public void Translate (double dx, double dy)
		{
			left += dx;
			right += dx;
			top += dy;
			bottom += dy;
		}

		/// <summary>
		/// Edges count as inside; an empty box contains nothing.
		/// </summary>
		public bool Contains (Point2d pt)
		{
			if (!valid || pt.x < left || pt.x > right || pt.y < bottom || pt.y > top)
				return false;

			return true;
		}

		public bool Contains (Extents2d ex)
		{
			if (!valid)
				return false;

			if (!ex.Valid)
				return false;

			if (ex.left < left)
				return false;

			if (ex.right > right)
				return false;

			if (ex.top > top)
				return false;

			if (ex.bottom < bottom)
				return false;
			return true;
		}

		public void Clear ()
		{
			this.valid = false;
			left = top = right = bottom = 0.0;
		}


		public Extents2d Extents
		{
			get { return new Extents2d (this); }
		}

		public Point2d Center
		{
			get { return new Point2d ((right + left) / 2.0, (top + bottom) / 2.0); }
			// Moves the box so its centre lands on value; the size is unchanged.
			set {
				double dx = value.x - Center.x;
				double dy = value.y - Center.y;

				this.Translate (dx, dy);
			}
		}

		public bool Valid
		{
			get { return valid; }
		}
	}

	/// <summary>
	/// Mutable point; Transform and Rotate overwrite x and y.
	/// </summary>
	class Point2d : System.IComparable
	{
		public double x;
		public double y;

		public Point2d ()
		{
			x = y = 0;
		}

		public Point2d (double _x, double _y)
		{
			x = _x;
			y = _y;
		}

		public Point2d (Point2d p)
		{
			x = p.x;
			y = p.y;
		}

		public override string ToString ()
		{
			return String.Format ("{0:F4},{1:F4}", x, y).Replace (",", ".");
		}

		public void Transform (Matrix2d matrix)
		{
			double x1 = x * matrix.m00 + y * matrix.m01 + matrix.m02;
			double y1 = x * matrix.m10 + y * matrix.m11 + matrix.m12;

			x = x1;
			y = y1;
		}

		/// <summary>
		/// Direction from this point to pnt in radians, within [0, 2π). Example: pnt straight below
		/// gives Atan2 of -π/2, shifted to 3π/2.
		/// </summary>
		public double Angle (Point2d pnt)
		{
			double angle = Math.Atan2 (pnt.y - y, pnt.x - x);

			if (angle < 0)
				angle += Math.PI * 2.0;

			return angle;
		}

		/// <summary>
		/// Rotates about the origin, counterclockwise for a positive angle.
		/// </summary>
		public void Rotate (double angle)
		{
			double cos, sin;

			cos = Math.Cos (angle);
			sin = Math.Sin (angle);

			double t, t2;

			t = x * cos - y * sin;
			t2 = y * cos + x * sin;
			x = t;
			y = t2;
		}

		/// <summary>
		/// Orders by y, then x, so sorted points run bottom row first and left to right within a
		/// row; a non-Point2d argument throws ArgumentException.
		/// </summary>
		public int CompareTo (object pnt)
		{
			Point2d p = pnt as Point2d;

			if (p == null)
				throw new ArgumentException ("Object is not a Temperature", "pnt");

			if (y == p.y) {
				if (x < p.x)
					return -1;
				if (x > p.x)
					return 1;
				return 0;
			}

			if (y < p.y)
				return -1;

			return 1;
		}

		public Extents2d Extents
		{
			get { return new Extents2d (x, y, x, y); }
		}
	}

	/// <summary>
	/// One scored candidate placement: the free rectangle, split count, contact length, position,
	/// rotation flag and the resulting top.
	/// </summary>
	class SWCorner : IComparable
	{
		public SWAction action;
		public int split;
		public double merge;
		public Point2d pos;
		public bool rot;
		public double top;

		public SWCorner(SWAction action, int split, double merge, Point2d pos, bool rot, double top)
		{
			this.action = action;
			this.split = split;
			this.merge = merge;
			this.pos = pos;
			this.rot = rot;
			this.top = top;
		}

		/// <summary>
		/// Ascending order puts fewer splits first, then larger merge, then lower top, then lower
		/// y, then lower x; ties use exact double equality.
		/// </summary>
		public int CompareTo (object obj)
		{
			SWCorner c = obj as SWCorner;

			if (split == c.split) {
				if (merge.Equals (c.merge)) {
					if (top.Equals (c.top)) {
						if (pos.y.Equals (c.pos.y))
							return pos.x.CompareTo (c.pos.x);
						else
							return pos.y.CompareTo (c.pos.y);
					}
					return top.CompareTo (c.top);
				} else
					return c.merge.CompareTo (merge);	// reversed
			} else
				return split.CompareTo (c.split);
		}
	}

	/// <summary>
	/// Free rectangle with cached size. IL, IR, IB and IT hold (start,end) intervals along its
	/// left, right, bottom and top edges where placed boxes border it, clipped to that edge.
	/// </summary>
	class SWAction
	{
		public double Left, Right, Bottom, Top;
		public double Width;
		public double Height;
		public double Area;
		public List<Pair<double, double>> IL = new List<Pair<double, double>> ();
		public List<Pair<double, double>> IR = new List<Pair<double, double>> ();
		public List<Pair<double, double>> IB = new List<Pair<double, double>> ();
		public List<Pair<double, double>> IT = new List<Pair<double, double>> ();

		public Point2d BottomLeft
		{
			get { return new Point2d (Left, Bottom);	}
		}

		public Extents2d Extents
		{
			get { return new Extents2d (Left, Bottom, Right, Top); }
		}

		public SWAction(Extents2d e)
		{
			Left = e.Left;
			Right = e.Right;
			Bottom = e.Bottom;
			Top = e.Top;
			Width = Right - Left;
			Height = Top - Bottom;
			Area = Width * Height;
		}

		public SWAction (double l, double b, double r, double t)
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
		/// Returns up to four free rectangles left around bb. Left and right parts span the full
		/// height and bottom and top parts the full width, so they overlap at corners. Each part
		/// keeps the parent's intervals on shared sides and gets bb's side as a new interval on the
		/// edge facing bb. Example: free (0,0)-(10,10) and bb (0,0)-(4,3) give only a right part
		/// (4,0)-(10,10) with left interval (0,3) and a top part (0,3)-(10,10) with bottom interval
		/// (0,4).
		/// </summary>
		public List<SWAction> Split (Extents2d bb)
		{
			List<SWAction> l = new List<SWAction> ();

			if (bb.Left > Left) {		// Left Part
				SWAction l1 = new SWAction (Left, Bottom, bb.Left, Top);
				l1.AddLeft (IL);
				l1.AddRight (bb.Bottom, bb.Top);
				l1.AddBottom (IB);
				l1.AddTop (IT);
				l.Add (l1);
			}

			if (bb.Right < Right) {		// Right Part
				SWAction r1 = new SWAction (bb.Right, Bottom, Right, Top);
				r1.AddLeft (bb.Bottom, bb.Top);
				r1.AddRight (IR);
				r1.AddBottom (IB);
				r1.AddTop (IT);
				l.Add (r1);
			}

			if (bb.Bottom > Bottom) {	// Bottom Part
				SWAction b1 = new SWAction (Left, Bottom, Right, bb.Bottom);
				b1.AddLeft (IL);
				b1.AddRight (IR);
				b1.AddBottom (IB);
				b1.AddTop (bb.Left, bb.Right);
				l.Add (b1);
			}

			if (bb.Top < Top) {			// Top Part
				SWAction t1 = new SWAction (Left, bb.Top, Right, Top);
				t1.AddLeft (IL);
				t1.AddRight (IR);
				t1.AddBottom (bb.Left, bb.Right);
				t1.AddTop (IT);
				l.Add (t1);
			}

			return l;
		}

		/// <summary>
		/// Counts the parts Split would create for bb without building them, from 0 to 4.
		/// </summary>
		public int CountSplit (Extents2d bb, double ma, double mwh)
		{
			int i = 0;

			if (bb.Left > Left)		// Left Part
				++i;

			if (bb.Right < Right)	// Right Part
				++i;

			if (bb.Bottom > Bottom)	// Bottom Part
				++i;

			if (bb.Top < Top)		// Top Part
				++i;

			return i;
		}

		/// <summary>
		/// Sums contact length. For each side of bb lying exactly on this rectangle's matching
		/// edge, it adds that side's overlap with the recorded intervals. Example: bb.Left equals
		/// Left, bb spans 0..3 and IL holds (1,5), which adds min(3,5) - max(0,1) = 2. Equals here
		/// is object.Equals on boxed doubles, so it is exact.
		/// </summary>
		public double CountMerge (Extents2d bb)
		{
			double r = 0;

			if (Equals(bb.Left, Left))
				r += MergeLength (bb.Bottom, bb.Top, IL);

			if (Equals(bb.Right, Right))
				r += MergeLength (bb.Bottom, bb.Top, IR);

			if (Equals(bb.Bottom, Bottom))
				r += MergeLength (bb.Left, bb.Right, IB);

			if (Equals(bb.Top, Top))
				r += MergeLength (bb.Left, bb.Right, IT);

			return r;
		}

		/// <summary>
		/// For a box outside this rectangle that touches it, records the shared side on the facing
		/// edge; bb.Left equal to Right means the box lies to the right. Only the first matching
		/// case in the chain is recorded.
		/// </summary>
		public void UpdateIntervals (Extents2d bb)
		{
			if (Equals(bb.Left, Right))			// Left Merge - Right Part
				AddRight (bb.Bottom, bb.Top);
			else if (Equals(bb.Right , Left))		// Right Merge - Left Part
				AddLeft (bb.Bottom, bb.Top);
			else if (Equals(bb.Bottom , Top))	// Bottom Merge - Top Part
				AddTop (bb.Left, bb.Right);
			else if (Equals(bb.Top , Bottom))	// Top Merge - Bottom Part
				AddBottom (bb.Left, bb.Right);
		}

		/// <summary>
		/// Each interval overlapping the open range (a,b) adds its overlap length; intervals that
		/// only touch the range add nothing.
		/// </summary>
		public double MergeLength (double a, double b, List<Pair<double, double>> l)
		{
			double r = 0;

			foreach (Pair<double, double> p in l) {
				if (b > p.First && a < p.Second)
					r += Math.Min (b, p.Second) - Math.Max (a, p.First);
			}

			return r;
		}

		public void AddLeft (List<Pair<double, double>> l)
		{
			foreach (Pair<double, double> p in l)
				AddLeft (p.First, p.Second);
		}

		public void AddRight (List<Pair<double, double>> l)
		{
			foreach (Pair<double, double> p in l)
				AddRight (p.First, p.Second);
		}

		public void AddBottom (List<Pair<double, double>> l)
		{
			foreach (Pair<double, double> p in l)
				AddBottom (p.First, p.Second);
		}

		public void AddTop (List<Pair<double, double>> l)
		{
			foreach (Pair<double, double> p in l)
				AddTop (p.First, p.Second);
		}

		/// <summary>
		/// Clips (a,b) to the edge's extent and drops it when no positive-length overlap remains.
		/// Example: with Bottom 0 and Top 10, (-2,4) is stored as (0,4) and (10,12) is dropped.
		/// </summary>
		public void AddLeft (double a, double b)
		{
			if (a >= Top)
				return;

			if (b <= Bottom)
				return;

			if (a < Bottom)
				a = Bottom;

			if (b > Top)
				b = Top;

			IL.Add (new Pair<double, double> (a, b));
		}

		public void AddRight (double a, double b)
		{
			if (a >= Top)
				return;

			if (b <= Bottom)
				return;

			if (a < Bottom)
				a = Bottom;

			if (b > Top)
				b = Top;

			IR.Add (new Pair<double, double> (a, b));
		}

		public void AddBottom (double a, double b)
		{
			if (a >= Right)
				return;

			if (b <= Left)
				return;

			if (a < Left)
				a = Left;

			if (b > Right)
				b = Right;

			IB.Add (new Pair<double, double> (a, b));
		}

		public void AddTop (double a, double b)
		{
			if (a >= Right)
				return;

			if (b <= Left)
				return;

			if (a < Left)
				a = Left;

			if (b > Right)
				b = Right;

			IT.Add (new Pair<double, double> (a, b));
		}

		/// <summary>
		/// Places bb, with width and height swapped when rot is set, in a corner of this rectangle:
		/// pos 1 is bottom-right, 2 top-right, 3 top-left and any other value bottom-left. Example:
		/// in (0,0)-(10,10), a 4x3 box at pos 2 sits at (6,7) with top 10.
		/// </summary>
		public SWCorner Corner (Extents2d bb, int pos, bool rot, double ma, double mwh)
		{
			double w = rot ? bb.Height : bb.Width;
			double h = rot ? bb.Width : bb.Height;
			Extents2d b = new Extents2d (0, 0, w, h);
			Point2d p = new Point2d (Left, Bottom);

			if (pos == 1)
				p = new Point2d (Right - w, Bottom);
			else if (pos == 2)
				p = new Point2d (Right - w, Top - h);
			else if (pos == 3)
				p = new Point2d (Left, Top - h);

			b.Translate (p.x, p.y);
			return new SWCorner (this, CountSplit (b, ma, mwh), CountMerge (b), p, rot, b.Top);
		}

		/// <summary>
		/// Boxes that touch or overlap by less than acc do not count as overlapping.
		/// </summary>
		public bool Overlaps (Extents2d a, double acc = 1e-6)
		{
			if (a.Right < Left + acc || a.Left > Right - acc || a.Top < Bottom + acc || a.Bottom > Top - acc)
				return false;

			return true;
		}

		/// <summary>
		/// a may stick out past each edge by up to acc and still count as contained.
		/// </summary>
		public bool Contains (SWAction a, double acc = 1e-6)
		{
			if (a.Left < Left - acc || a.Right > Right + acc || a.Bottom < Bottom - acc || a.Top > Top + acc)
				return false;

			return true;
		}
	}

	/// <summary>
	/// Part to place: its source box with cached w and h, its current pos, a Rotated flag that
	/// swaps Width and Height, and separate penalties for each orientation.
	/// </summary>
	class SWRect
	{
		public List<Point2d> pts;
		public string name;
		public double area;
		public Extents2d bb;
		double w, h;

		public Point2d pos = new Point2d ();
		double penalty1, penalty2;
		public double Pen;
		public int penaltycount;

		public bool placed;
		public double rot;
		public bool Rotated;

		public LinkListNode<double> ap;
		public LinkListNode<double> whp;

		public SWRect (Extents2d bb, bool allowrotate, string name, double initialrot, List<Point2d> pts)
		{
			this.rot = initialrot;
			this.pts = pts;
			this.name = name;
			this.bb = new Extents2d (bb);
			this.w = bb.Width;
			this.h = bb.Height;
			area = w * h;
			this.AllowRotate = allowrotate;
		}

		/// <summary>
		/// pts is shared with r, not cloned; penalties, penaltycount, ap and whp start at their
		/// defaults.
		/// </summary>
		public SWRect (SWRect r)
		{
			this.rot = r.rot;
			pts = r.pts;
			bb = new Extents2d (r.bb);
			name = r.name;
			w = bb.Width;
			h = bb.Height;
			area = w * h;
			placed = r.placed;
			pos = new Point2d (r.pos);
			AllowRotate = r.AllowRotate;
			Rotated = r.Rotated;
		}

		/// <summary>
		/// w and h are re-read from the transformed box.
		/// </summary>
		public void Transform (Matrix2d m)
		{
			bb.Transform (m);
			w = bb.Width;
			h = bb.Height;
		}

		public bool AllowRotate {
			get;
			set;
		}

		/// <summary>
		/// Box at pos using the current orientation's size.
		/// </summary>
		public Extents2d Extents
		{
			get { return new Extents2d(pos,new Point2d(pos.x+Width,pos.y+Height)); }
		}

		public double Width
		{
			get {
				if (!Rotated)
					return w;
				return h;
			}
		}

		public double Height {
			get {
				if (!Rotated)
					return h;
				return w;
			}
		}

		/// <summary>
		/// The getter reads the current orientation's penalty; the setter resets both.
		/// </summary>
		public double Penalty
		{
			get {
				if (!Rotated)
					return penalty1;
				return penalty2;
			}
			set {
				penalty1 = value;
				penalty2 = value;
			}
		}

		/// <summary>
		/// Adds the current Height to the current orientation's penalty. Example: w 4, h 3 and
		/// Rotated set gives penalty2 += 4.
		/// </summary>
		public void Penalize ()
		{
			++penaltycount;

			if (Rotated)
				penalty2 += Height;
			else
				penalty1 += Height;
		}
	}
}
