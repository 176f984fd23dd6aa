using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Threading.Timer;
using com.softwarekey.Client.Licensing;
using DALVEREX.DORROTRA;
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

		/// <summary>
		/// The user whose workstation edits the help: the Windows user of this workstation, once
		/// the licence marks it as one that edits the help (nothing here marks it).
		/// </summary>
		internal bool IsHelpEditWorkstation;

		internal string HelpUser
		{
			get { return Environment.UserName; }
		}

		/// <summary>
		/// The system identifier algorithms the licence binds to; they come from the licensing
		/// client, which is not here, so there are none.
		/// </summary>
		private static IList<SystemIdentifierAlgorithm> czk()
		{
			return new List<SystemIdentifierAlgorithm>();
		}

		/// <summary>Offline activation is refused on a virtual machine.</summary>
		internal bool czr()
		{
			return IsVirtualMachine();
		}

		/// <summary>
		/// Deactivates the licence on the licence server. needsFile: a local licence (one activated
		/// from a file) must also hand in the request file.
		/// </summary>
		internal bool czc(out string message, out bool connectionError, out bool needsFile)
		{
			needsFile = false;
			MyRequest myRequest = new MyRequest(ad.ajm.zwha());
			ResetSessionCode();
			myRequest.LicenseID = LicenseID;
			myRequest.ComputerID = GetComputerId();
			myRequest.SessionID = CurrentSessionCode;
			if (SendRequest(myRequest.Request, myRequest.ToXML(), this, out message, out connectionError) == null)
			{
				return false;
			}
			needsFile = GetLicenseType() == MyLicenseType.Local;
			return true;
		}

		/// <summary>Refreshes the licence online; canUseFile when the server was not reached.</summary>
		internal bool czc(out string message, out bool canUseFile)
		{
			return Refresh(out message, out canUseFile);
		}

		/// <summary>Writes the deactivation request to the file, for the licence server.</summary>
		internal bool czc(string filepath)
		{
			try
			{
				MyRequest myRequest = new MyRequest(ad.ajm.zwha());
				myRequest.ComputerID = GetComputerId();
				myRequest.LicenseID = LicenseID;
				File.WriteAllText(filepath, Encode(myRequest.ToXML(), ad.ajm.dkb()));
				return true;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>The licence's details, to hand to support.</summary>
		internal string czc()
		{
			return GetDebugInfo();
		}

		internal void czv()
		{
			DeleteLicense();
		}

		internal void czt()
		{
			CheckStatus();
		}

		/// <summary>The floating licences that the licence holds.</summary>
		internal int dai()
		{
			return GetFloatingCount();
		}

		/// <summary>The licence's id, named in its request files.</summary>
		internal int dac()
		{
			return LicenseID;
		}

		/// <summary>Refreshes the licence from a file that the licence server gave.</summary>
		internal bool czd(string filepath, out string message)
		{
			return RefreshFromFile(filepath, out message);
		}

		/// <summary>Whether the licence is activated.</summary>
		internal bool dab()
		{
			return IsActivated();
		}

		/// <summary>The kind of licence held.</summary>
		internal MyLicenseType czy()
		{
			return GetLicenseType();
		}

		/// <summary>Whether there is a licence to configure (any kind but none).</summary>
		internal bool CanConfigure()
		{
			return GetLicenseType() != MyLicenseType.None;
		}

		/// <summary>Lets the licence go: its background validation stops.</summary>
		internal void Release()
		{
			CloseBackgroundValidation();
		}

		/// <summary>Whether the licence is a trial (training) licence.</summary>
		internal bool IsTrainingLicense()
		{
			return GetLicenseType() == MyLicenseType.Trial;
		}

		/// <summary>
		/// The licences that the protection keys plugged in hold, one line each; none without a
		/// key (or without the key's driver).
		/// </summary>
		internal string czp()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			try
			{
				foreach (LicenseInfo info in afd.cvf())
				{
					stringBuilder.AppendLine(info.Licensee + ad.ajm.dvy() + info.ValidTo.ToShortDateString());
				}
			}
			catch (DllNotFoundException)
			{
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Reads the licence file and nothing else (a licence only read to report it, as the bug
		/// report does when the program holds none): no trial is made and nothing is saved.
		/// </summary>
		internal void dam()
		{
			LoadFile(GetLicenseFilePath());
		}
	}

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

	/// <summary>
	/// Online activation with the licence's activation code: asks for the code and activates the
	/// licence with this workstation's name. False when cancelled or refused (told in a message).
	/// </summary>
	internal static class ActivationForm
	{
		internal static bool ActivateLicense(DorrotraLicense license)
		{
			string code = ActivationFormUsername.Ask(LTF.License, null);
			if (code == null)
				return false;
			return ActivationFormUsername.Done(license.Activate(Environment.MachineName, code, out string message, out bool connectionError), message);
		}
	}

	/// <summary>
	/// Online activation with the user's account on the licence server: asks for the user name and
	/// password, then the user picks one of the account's licences.
	/// </summary>
	internal static class ActivationFormUsername
	{
		internal static bool ActivateLicense(DorrotraLicense license)
		{
			string user = Ask(LTF.User, LTF.Password);
			if (user == null)
				return false;
			int split = user.IndexOf('\n');
			string password = user.Substring(split + 1);
			user = user.Substring(0, split);
			return Done(license.Activate(Environment.MachineName, ad.ajm.dkb(), out string message, out bool connectionError, MyLicenseModule.None, false, false, user, password), message);
		}

		internal static bool Done(bool activated, string message)
		{
			if (!activated)
				MessageBox.Show(message, LTF.License);
			return activated;
		}

		/// <summary>
		/// The text typed (with a second caption, both texts joined by a new line); null when cancelled.
		/// </summary>
		internal static string Ask(string caption, string caption2)
		{
			using (Form form = new Form())
			{
				TextBox text = new TextBox { Left = 120, Top = 12, Width = 220 };
				TextBox text2 = new TextBox { Left = 120, Top = 40, Width = 220, UseSystemPasswordChar = true, Visible = caption2 != null };
				Button ok = new Button { Text = LTF.OK, Left = 180, Top = 72, DialogResult = DialogResult.OK };
				Button cancel = new Button { Text = LTF.Cancel, Left = 265, Top = 72, DialogResult = DialogResult.Cancel };
				form.Controls.AddRange(new Control[] { new Label { Text = caption, Left = 12, Top = 15, Width = 100 }, text,
					new Label { Text = caption2, Left = 12, Top = 43, Width = 100, Visible = caption2 != null }, text2, ok, cancel });
				form.Text = LTF.License;
				form.ClientSize = new System.Drawing.Size(352, 106);
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				if (form.ShowDialog() != DialogResult.OK)
					return null;
				return caption2 == null ? text.Text.Trim() : text.Text.Trim() + "\n" + text2.Text;
			}
		}
	}

	/// <summary>
	/// Chooses the licence to activate among those the licence server sent: with autoSelect the
	/// only one, or the only one of the module asked for, else the user picks one from a list.
	/// Licences in use or locked are not offered. False when none is chosen.
	/// </summary>
	internal static class SelectLicenseForm
	{
		internal static bool SelectLicense(DorrotraLicense license, XMLData data, MyRequest request, bool autoSelect, MyLicenseModule module)
		{
			List<XMLLicense> free = data.Licenses.Where(l => !l.InUse && !l.IsLocked).ToList();
			List<XMLLicense> ofmodule = free.Where(l => module == MyLicenseModule.None || l.LicenseModule == module).ToList();
			data.SelectedLicense = null;
			if (autoSelect && ofmodule.Count == 1)
				data.SelectedLicense = ofmodule[0];
			else if (ofmodule.Count > 0)
			{
				using (Form form = new Form())
				using (ListBox list = new ListBox())
				using (Button ok = new Button())
				{
					list.Dock = DockStyle.Fill;
					foreach (XMLLicense l in ofmodule)
						list.Items.Add(l.LicenseModule + ad.ajm.dvy() + l.ExpireDate.ToShortDateString());
					list.SelectedIndex = 0;
					ok.Text = LTF.OK;
					ok.Dock = DockStyle.Bottom;
					ok.DialogResult = DialogResult.OK;
					form.Controls.Add(list);
					form.Controls.Add(ok);
					form.AcceptButton = ok;
					form.StartPosition = FormStartPosition.CenterParent;
					if (form.ShowDialog() == DialogResult.OK && list.SelectedIndex >= 0)
						data.SelectedLicense = ofmodule[list.SelectedIndex];
				}
			}
			return data.SelectedLicense != null;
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
