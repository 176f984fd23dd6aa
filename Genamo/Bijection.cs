using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A two-way map: each key has one value and each value one key; keys and values are told
	/// apart by reference. Setting a pair drops any pair that held the key or the value.
	/// </summary>
	public class Bijection<TKey, TValue> where TKey : class where TValue : class
	{
		sealed class ByReference<T> : IEqualityComparer<T> where T : class
		{
			public bool Equals(T a, T b) { return ReferenceEquals(a, b); }
			public int GetHashCode(T o) { return RuntimeHelpers.GetHashCode(o); }
		}

		readonly Dictionary<TKey, TValue> forward = new Dictionary<TKey, TValue>(new ByReference<TKey>());
		readonly Dictionary<TValue, TKey> backward = new Dictionary<TValue, TKey>(new ByReference<TValue>());

		public TValue this[TKey key]
		{
			get { return forward[key]; }
			set
			{
				TValue old;
				if (forward.TryGetValue(key, out old))
					backward.Remove(old);
				TKey oldkey;
				if (backward.TryGetValue(value, out oldkey))
					forward.Remove(oldkey);
				forward[key] = value;
				backward[value] = key;
			}
		}

		public ICollection<TKey> Keys
		{
			get { return forward.Keys; }
		}
	}
}
