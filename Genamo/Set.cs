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
	}
}
