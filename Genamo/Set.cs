using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A set of distinct items.
	/// </summary>
	public class Set<T> : HashSet<T>
	{
		public Set()
		{
		}

		public Set(IEnumerable<T> items) : base(items)
		{
		}

		/// <summary>A set of the one item.</summary>
		public Set(T item)
		{
			Add(item);
		}

		/// <summary>
		/// Some item of the set; the default value when it is empty.
		/// </summary>
		public T Any
		{
			get
			{
				foreach (T t in this)
					return t;
				return default(T);
			}
		}

		public void AddRange(IEnumerable<T> items)
		{
			UnionWith(items);
		}

		public T[] ToArray()
		{
			T[] res = new T[Count];
			CopyTo(res);
			return res;
		}
	}
}
