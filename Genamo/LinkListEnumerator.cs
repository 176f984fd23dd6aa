using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	public class LinkListEnumerator<T> : IEnumerator<T>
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

		object System.Collections.IEnumerator.Current
		{
			get { return Current; }
		}

		public void Dispose ()
		{
		}

		public T Current
		{
			get {
				if (pos == null)
					throw new InvalidOperationException ();
				return pos.Data;
			}
		}

		/// <summary>
		/// A null pos means "before the start". If the list becomes empty during iteration, the
		/// next call stops at once.
		/// </summary>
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
}
