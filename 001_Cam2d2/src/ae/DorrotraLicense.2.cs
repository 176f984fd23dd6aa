using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Threading;
using DALVEREX.DORROTRA.LicenseSystem;

namespace ae
{
	/// <summary>
	/// The start-up and rental side of the licence: rentals (temporary licences) are refreshed
	/// through the licence server's API, and checked online in the background while the program
	/// runs.
	/// </summary>
	public partial class DorrotraLicense
	{
		private Timer backgroundValidation;

		internal bool APICanRefresh()
		{
			return IsActivated() && GetLicenseType() == MyLicenseType.Temp;
		}

		internal void StartBackgroundValidation()
		{
			int minutes = Math.Max(GetValidationPeriod(), 1);
			backgroundValidation = new Timer(state =>
			{
				string message;
				bool connectionError, requestFailed;
				if (!ValidateOnline(out message, out connectionError, out requestFailed) && !connectionError)
					SetIsValid(false);
			}, null, TimeSpan.FromMinutes(minutes), TimeSpan.FromMinutes(minutes));
		}

		internal void CloseBackgroundValidation()
		{
			if (backgroundValidation != null)
				backgroundValidation.Dispose();
			backgroundValidation = null;
		}

		internal void CheckAndValidateLicense()
		{
			CheckStatus();
		}

		internal bool IsLicenseValid()
		{
			return ValidateLicense();
		}

		internal string GetRentalButtonText()
		{
			return Math.Max(DaysUntilExpiry(), 0) + " d";
		}

		/// <summary>
		/// The rentals a trial may still take: the days it has left.
		/// </summary>
		internal int GetMaxTrialRentals()
		{
			return DaysUntilExpiry();
		}
	}
}

namespace ae
{
	/// <summary>
	/// The dongle licences kept in the data folder: feature name to its licence tag and version
	/// (LicenseEntry: Name is the tag, Number.Count the version), in the file ProtectedKeyLicenseManager
	/// reads and writes. A licence counts only when a hardware key on this machine matches its tag.
	/// </summary>
	public class afi
	{
		private Dictionary<string, LicenseEntry> entries = new Dictionary<string, LicenseEntry>();

		public afi(string path)
		{
			string file = path + ad.ajm.pqj();
			if (File.Exists(file))
			{
				ProtectedKeyLicenseManager.ReadDataFromFile(file, ref entries);
			}
		}

		public Dictionary<string, LicenseEntry> cxw()
		{
			return entries;
		}

		/// <summary>
		/// Writes the licences back, one "name_version tag" line each.
		/// </summary>
		public void cxu(string file)
		{
			Dictionary<string, string> lines = new Dictionary<string, string>();
			foreach (KeyValuePair<string, LicenseEntry> pair in entries)
			{
				lines[pair.Key + ad.ajm.efy() + pair.Value.Number.ToString(CultureInfo.InvariantCulture) + ad.ajm.dtz() + pair.Value.Count.ToString(CultureInfo.InvariantCulture)] = pair.Value.Name;
			}
			ProtectedKeyLicenseManager.SynchronizeDataToDisk(lines, file);
		}

		/// <summary>
		/// The number of licences that a key on this machine holds.
		/// </summary>
		public int cxt()
		{
			int count = 0;
			foreach (KeyValuePair<string, LicenseEntry> pair in entries)
			{
				string message = ad.ajm.dkb();
				if (cxr(pair.Key, pair.Value.Number, pair.Value.Count, ref message, out User dongle))
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// True when the feature is licensed for the version major.minor and a hardware key matches
		/// its tag; the key found is returned in dongle.
		/// </summary>
		public bool cxr(string feature, int major, int minor, ref string message, out User dongle)
		{
			dongle = null;
			if (!entries.TryGetValue(feature, out LicenseEntry entry))
			{
				return false;
			}
			if (major > entry.Number || (major == entry.Number && minor > entry.Count))
			{
				return false;
			}
			return ProtectedKeyLicenseManager.TestLocalLicense(entry.Name, feature, 1, 1, ref message, out dongle);
		}
	}

	/// <summary>
	/// One product of the licence checklist: its code and the version it is licensed for.
	/// </summary>
	public class ChecklistItem
	{
		public string mCode;

		public int mMajorVersion;

		public int mMinorVersion;

		public ChecklistItem(string code, int majorVersion, int minorVersion)
		{
			mCode = code;
			mMajorVersion = majorVersion;
			mMinorVersion = minorVersion;
		}
	}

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
