using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace ae
{
	/// <summary>
	/// The licence's machine side: the floating licence slots of this site (which computer holds
	/// each), kept in the shared user configuration; the licence file and the protection keys
	/// (ProtectedKeyLicenseManager's); and this computer's description sent to the licence server.
	/// </summary>
	internal static class afd
	{
		/// <summary>The licence file (the floating licence) set for this site, else empty.</summary>
		internal static string cuz()
		{
			return ProtectedKeyLicenseManager.LicenseKey;
		}

		/// <summary>Sets the licence file; empty clears it.</summary>
		internal static void cuz(string licenseFile)
		{
			ProtectedKeyLicenseManager.LicenseKey = licenseFile;
		}

		/// <summary>Whether the old protection is kept.</summary>
		internal static bool cva()
		{
			return ProtectedKeyLicenseManager.ProtectOld;
		}

		internal static void cuz(bool protectOld)
		{
			ProtectedKeyLicenseManager.ProtectOld = protectOld;
		}

		/// <summary>The text encrypted with the key.</summary>
		internal static string cuz(string text, string key)
		{
			return ProtectedKeyLicenseManager.加_解密(text, key);
		}

		/// <summary>The text decrypted with the key; empty when it does not decrypt.</summary>
		internal static string cva(string text, string key)
		{
			return ProtectedKeyLicenseManager.S加_解密(text, key);
		}

		internal static string cuz(DateTime date)
		{
			return ProtectedKeyLicenseManager.FormatDate(date);
		}

		internal static bool cuz(string text, out DateTime date)
		{
			return ProtectedKeyLicenseManager.ConvertDate(text, out date);
		}

		/// <summary>Reads the dongle licences of a file; false when there is none.</summary>
		internal static bool cuz(string file, ref Dictionary<string, LicenseEntry> entries, bool isProtected)
		{
			return ProtectedKeyLicenseManager.GetKeyListFromFile(file, ref entries, isProtected);
		}

		/// <summary>Writes the licence to its protection key; false when the key is not found.</summary>
		internal static bool cuz(LicenseInfo license)
		{
			return ProtectedKeyLicenseManager.TryToRenewUsbKey(license);
		}

		/// <summary>The licences that the protection keys plugged in hold.</summary>
		internal static List<LicenseInfo> cvf()
		{
			return ProtectedKeyLicenseManager.GetLocalKeyList();
		}

		/// <summary>Forgets the keys read, so that cve reads them again.</summary>
		internal static void cvb()
		{
			ProtectedKeyLicenseManager.ClearKeyInfo();
		}

		/// <summary>The protection keys plugged in.</summary>
		internal static List<User> cve()
		{
			return ProtectedKeyLicenseManager.GetKeyToTagList();
		}

		/// <summary>The computer that holds the floating slot, else empty.</summary>
		internal static string cuz(int slot)
		{
			using (UserConfig config = new UserConfig(ad.ajm.zoh(), true))
				return config.String(slot.ToString(), ad.ajm.dkb());
		}

		/// <summary>Records the computer that holds the floating slot.</summary>
		internal static void cuz(int slot, string computerId)
		{
			using (UserConfig config = new UserConfig(ad.ajm.zoh(), true))
				config[slot.ToString()] = computerId;
		}

		/// <summary>This computer and its user, as the licence's client data.</summary>
		internal static string cvh()
		{
			return Environment.MachineName + ad.ajm.dvy() + Environment.UserName;
		}

		/// <summary>The Windows user of this computer, for the bug report.</summary>
		internal static string cvi()
		{
			return Environment.UserName;
		}

		/// <summary>
		/// Tells whether a protection key on this machine holds the feature's licence (the test
		/// command CheckLock); it only reads the keys.
		/// </summary>
		internal static void cvg(string feature)
		{
			string message = ad.ajm.dkb();
			bool found = new afi(CoreAPI.PathData).cxr(feature, 0, 0, ref message, out User dongle);
			MessageBox.Show(feature + ad.ajm.dvy() + found.ToString() + Environment.NewLine + message);
		}


	}
}
