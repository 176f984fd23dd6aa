using System;

namespace ae
{
	/// <summary>
	/// One licence file named in the product checklist, with its expiry if it has one.
	/// </summary>
	public class ProductCheck
	{
		public string Filename;

		public bool HasExpiration;

		public DateTime ExpirationDate;

		public ProductCheck(string filename, bool hasExpiration, DateTime expirationDate)
		{
			Filename = filename;
			HasExpiration = hasExpiration;
			ExpirationDate = expirationDate;
		}
	}
}
