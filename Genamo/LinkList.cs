using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	public class LinkList<T> : IEnumerable<T>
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
		/// Returns the node after the erased one so that a loop can keep walking while removing.
		/// The node keeps its own Prev and Next links.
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

		public LinkListNode<T> Insert (LinkListNode<T> where, T data)
		{
			// A null position appends, so Insert(null, x) and AddLast(x) are the same.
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

		public void Reverse ()
		{
			if (first == null)
				return;

			LinkListNode<T> n = first;
			LinkListNode<T> n2;
			// Swaps Next and Prev on every node; after that, the old first node becomes the last.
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
			// Items that do not implement IComparable become null, and CompareTo then throws.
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

			// Bottom-up merge sort with no recursion and no extra arrays: run lengths double each
			// pass (1, 2, 4...) until one run covers the list.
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
					for (i = 0; i < insize; i++) {
						psize++;
						b = b.Next;
						if (b == null)
							break;
					}
					qsize = insize;
					// Merges each run pair: first from p (psize left) and b (qsize left, or until
					// the list ends). Each node is relinked to the tail, so Prev links are rebuilt
					// on every pass.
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

						e.Prev = tail;
						tail = e;
					}
					a = b;
				}
				// tail is never null here, because the list was checked to be non-empty above.
				tail.Next = null;
				last = tail;

				// One merge in a pass means the whole list is a single sorted run. With 5 nodes,
				// insize goes 1, 2, 4 and the third pass merges 4 with 1.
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
		/// Unlinks the node but leaves its Prev and Next links in place, so PasteNode can put it
		/// back in the same spot.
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
		/// Undoes CutNode. This is valid only while the old neighbours are still next to each
		/// other, which the two checks below enforce.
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
			// A node whose Prev or Next is null becomes first or last, so pasting at either end
			// fixes the list's ends too.
			if (nod.Next == null)
				last = nod;

			Modified = true;
			++count;
		}

		#region IEnumerable Members

		public IEnumerator<T> GetEnumerator ()
		{
			return new LinkListEnumerator<T> (this);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		#endregion
	}
}
