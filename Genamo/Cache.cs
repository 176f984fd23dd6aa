using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A lookup filled on demand: the first read of a key makes its value with the given function
	/// and keeps it.
	/// </summary>
	public class Cache<K, V>
	{
		readonly Func<K, V> create;
		readonly Dictionary<K, V> values = new Dictionary<K, V>();

		public Cache(Func<K, V> create)
		{
			this.create = create;
		}

		public V this[K key]
		{
			get
			{
				V v;
				if (!values.TryGetValue(key, out v))
				{
					v = create(key);
					values[key] = v;
				}
				return v;
			}
		}
	}
}
