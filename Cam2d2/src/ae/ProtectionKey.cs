using System.Collections.Generic;

namespace ae
{
	/// <summary>
	/// The protection key: the features it holds (cxw) enable what they name. The key's client
	/// (a stand-in) finds no key, so it holds none.
	/// </summary>
	public class ProtectionKey
	{
		internal Dictionary<string, int> cxw()
		{
			return new Dictionary<string, int>();
		}
	}
}
