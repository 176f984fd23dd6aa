/*
 * Doubly linked node holding one value; Advance follows Next or Prev links for a number of steps.
 */
using System;

namespace DALVEREX.Genamo
{
	public class LinkListNode<T>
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
			LinkListNode<T> nod = this;

			// n of 0 takes the else branch with no steps and returns this node; stepping past
			// either end returns null.
			if (n > 0) {
				for (int i = 0; i < n; i++) {
					nod = nod.Next;
					if (nod == null)
						return null;
				}
			} else {
				// For int.MinValue, Math.Abs throws OverflowException.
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
}
