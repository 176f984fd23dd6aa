using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace ae
{
	/// <summary>
	/// A network licence: its file, the dates it runs between, whether the user is blocked, and the
	/// seats (sockets) per product. Read from an XML text:
	/// &lt;License Id="" Filename="" Start="" End="" Blocked=""&gt;&lt;Product Name="" Sockets=""/&gt;&lt;/License&gt;.
	/// </summary>
	public class LicenseData
	{
		public string mFilename;

		public DateTime mDTStart;

		public DateTime mDTEnd;

		public bool mBlockedUser;

		private Dictionary<string, int> mSockets = new Dictionary<string, int>();

		/// <summary>
		/// Null when the text is not a licence; a marker above 0 must equal the licence's Id.
		/// </summary>
		public static LicenseData Load(string content, uint marker = 0)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(content);
				XmlElement root = doc.DocumentElement;
				if (marker > 0 && root.GetAttribute("Id") != marker.ToString(CultureInfo.InvariantCulture))
				{
					return null;
				}
				LicenseData data = new LicenseData();
				data.mFilename = root.GetAttribute("Filename");
				data.mDTStart = DateTime.Parse(root.GetAttribute("Start"), CultureInfo.InvariantCulture);
				data.mDTEnd = DateTime.Parse(root.GetAttribute("End"), CultureInfo.InvariantCulture);
				data.mBlockedUser = root.GetAttribute("Blocked") == "1";
				foreach (XmlElement product in root.GetElementsByTagName("Product"))
				{
					data.mSockets[product.GetAttribute("Name")] = int.Parse(product.GetAttribute("Sockets"), CultureInfo.InvariantCulture);
				}
				return data;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// True while the user is not blocked and today lies between the start and end dates;
		/// daysLeft is the days until the end.
		/// </summary>
		public bool IsValid(out int daysLeft)
		{
			DateTime now = DateTime.Now;
			daysLeft = (int)(mDTEnd - now).TotalDays;
			return !mBlockedUser && mDTStart <= now && now <= mDTEnd;
		}

		public int GetSocketsLeftInProduct(string productName)
		{
			return mSockets.TryGetValue(productName, out int sockets) ? sockets : 0;
		}
	}
}
