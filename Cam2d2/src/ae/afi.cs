using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DALVEREX.DORROTRA;

namespace ae
{
	/// <summary>
	/// The dongle licences kept in the data folder: feature name to its licence tag and version
	/// (LicenseEntry: Name is the tag, Number.Count the version), in the file ProtectedKeyLicenseManager
	/// reads and writes. A licence counts only when a hardware key on this machine matches its tag.
	/// </summary>
	public class afi
	{
		/// <summary>
		/// Reminders of the licence's end: true at the first start of a day (and records the day), so
		/// that reminders further ahead come once a day.
		/// </summary>
		internal static bool cxr()
		{
			using (UserConfig config = new UserConfig(ad.ajm.pwu(), false, false))
			{
				string today = DateTime.Today.ToString("yyyyMMdd");
				if (config.String(ad.ajm.zoi(), ad.ajm.dkb()) == today)
					return false;
				config[ad.ajm.zoi()] = today;
				return true;
			}
		}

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
}
