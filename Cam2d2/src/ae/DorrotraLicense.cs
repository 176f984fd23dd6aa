/*
 * Keeps the application's license state on top of a writable license base class. At start-up,
 * Create builds an instance and LoadLicense reads the license file, falling back to the most
 * recent alias copy or a new 30-day trial. ValidateLicense then checks hardware identifiers,
 * clock, aliases, product, dates and version. Online activation, refresh and validation each build
 * a MyRequest with a fresh session code and pass it to SendRequest, which encodes it into a
 * request address and accepts the decoded reply only if status, session code and server date all
 * match. File-based activation and refresh swap that network round trip for Encode'd request files
 * and URL-encoded reply files. Many license fields live in the base class's general-purpose
 * user-defined slots, reached through the getter/setter pairs at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using com.softwarekey.Client.Compatibility.ProtectionPLUS4;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Utils;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.LicenseSystem;

namespace ae
{
	public partial class DorrotraLicense : WritableLicense
	{
		/// <summary>
		/// Static, so every instance shares it; each constructor call overwrites it, and
		/// GetLicenseFilePath returns whatever the latest constructed instance set.
		/// </summary>
		private static string licenseFilePath;

		/// <summary>
		/// Result of the most recent ValidateLicense call; it stays false until ValidateLicense
		/// first runs. IsModuleEnabled and CheckStatus read it without revalidating.
		/// </summary>
		private bool isValid;

		/// <summary>
		/// ValidateLicense replaces this object on every run, so a reference kept from an earlier
		/// call keeps showing the old results.
		/// </summary>
		public ValidationError ValidationErrors = new ValidationError();

		/// <summary>
		/// Registers three alias copies: two under the data path and one in the common application
		/// data folder. All three use the same key as the main file. The main license file path is
		/// set after the aliases, and the validation period of 100 and floating slot of -1 are
		/// defaults applied before any file is loaded.
		/// </summary>
		public DorrotraLicense() : base(GetEncryptionKey(), true, true, 648752, ad.ajm.dkb(), czk())
		{
			string text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ad.ajm.pum());
			// CreateDirectory does nothing when the folder already exists, so the third alias
			// always has a folder to be written into.
			Directory.CreateDirectory(text);
			text = Path.Combine(text, ad.ajm.pun());
			AddAlias(new LicenseFileSystemAlias(Path.Combine(GetDataPath(), ad.ajm.puo()), GetEncryptionKey(), true));
			AddAlias(new LicenseFileSystemAlias(Path.Combine(GetDataPath(), ad.ajm.pup()), GetEncryptionKey(), true));
			AddAlias(new LicenseFileSystemAlias(text, GetEncryptionKey(), true));
			SetLicenseFilePath(Path.Combine(GetDataPath(), ad.ajm.puq()));
			SetValidationPeriod(100);
			SetFloatingSlot(-1);
		}

		/// <summary>
		/// Runs ValidateLicense first, so the validity row and the appended ValidationErrors text
		/// reflect the current state; note this also replaces ValidationErrors as a side effect.
		/// </summary>
		internal string GetDebugInfo()
		{
			ValidateLicense();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(ad.ajm.pur() + (GetIsValid() ? ad.ajm.hbf() : ad.ajm.hbe()));
			stringBuilder.AppendLine(ad.ajm.pus() + (IsActivated() ? ad.ajm.hbf() : ad.ajm.hbe()));
			stringBuilder.AppendLine(ad.ajm.put() + GetLicenseFilePath());
			stringBuilder.AppendLine(ad.ajm.puu() + LicenseID);
			stringBuilder.AppendLine(ad.ajm.puv() + GetLicenseType());
			stringBuilder.AppendLine(ad.ajm.puw() + GetLicenseModule());
			stringBuilder.AppendLine(ad.ajm.pux() + ((GetFloatingCount() > 0) ? ad.ajm.hbf() : ad.ajm.hbe()));
			stringBuilder.AppendLine(ad.ajm.puy() + GetComputerId());
			stringBuilder.AppendLine(ad.ajm.puz() + EffectiveEndDate.ToShortDateString());
			stringBuilder.AppendLine(ad.ajm.pva() + EffectiveStartDate.ToShortDateString());
			stringBuilder.AppendLine(ad.ajm.pvb() + GetRefreshDate().ToShortDateString());
			stringBuilder.AppendLine(ad.ajm.pvc() + LastUpdated);
			stringBuilder.AppendLine(ad.ajm.pvd() + GetValidationPeriod());
			stringBuilder.AppendLine(ad.ajm.pve() + GetCompanyName());
			stringBuilder.AppendLine(ad.ajm.pvf() + GetCompanyId());
			stringBuilder.Append(ValidationErrors.DebugInfo());
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Two-step activation. The first request, carrying the activation code and optional
		/// credentials, returns candidate licenses, and SelectLicenseForm picks one (automatically
		/// when autoSelect is set). A temporary choice branches to ActivateTemporary. Otherwise a
		/// second request confirms the chosen license for this computer, and ApplyLicense stores it
		/// with floating count 1 or 0.
		/// </summary>
		internal bool Activate(string licenseName, string activationCode, out string message, out bool connectionError, MyLicenseModule licenseModule = MyLicenseModule.None, bool autoSelect = false, bool floating = false, string userName = "", string userPass = "")
		{
			connectionError = false;
			MyRequest myRequest = new MyRequest(ad.ajm.pvg());
			// The session code must be reset before it is copied into the request, because
			// SendRequest rejects any reply whose session ID differs from CurrentSessionCode.
			ResetSessionCode();
			myRequest.FLAC = activationCode;
			myRequest.Username = userName;
			myRequest.Password = userPass;
			myRequest.SessionID = CurrentSessionCode;
			XMLData xMLData = SendRequest(myRequest.Request, myRequest.ToXML(), this, out message, out connectionError);
			if (xMLData == null)
			{
				return false;
			}
			if (!SelectLicenseForm.SelectLicense(this, xMLData, myRequest, autoSelect, licenseModule))
			{
				message = ad.ajm.pvh();
				return false;
			}
			if (xMLData.SelectedLicense.IsTemp)
			{
				return ActivateTemporary(xMLData.SelectedLicense.LicenceID, licenseName, out message, out connectionError);
			}
			// A second reset gives the confirmation request its own session code; the reply to
			// this request is checked against the new code, not the first one.
			ResetSessionCode();
			myRequest = new MyRequest(ad.ajm.pvi());
			myRequest.LicenseID = xMLData.SelectedLicense.LicenceID;
			myRequest.ComputerID = GetComputerId();
			myRequest.LicenseName = licenseName;
			myRequest.SessionID = CurrentSessionCode;
			myRequest.Floating = (floating ? 1 : 0);
			// Only whether the confirmation reply is accepted matters here; the license data
			// applied below still comes from the first reply.
			if (SendRequest(myRequest.Request, myRequest.ToXML(), this, out message, out connectionError) == null)
			{
				return false;
			}
			// Set before ApplyLicense because ApplyLicense copies ActivationName into
			// InstallationName.
			xMLData.SelectedLicense.ActivationName = licenseName;
			if (!ApplyLicense(xMLData, floating ? 1 : 0))
			{
				message = ad.ajm.pvj();
				return false;
			}
			if (floating)
			{
				// The module label uses the same two texts that GetLicenseDescription uses for
				// Advanced and for everything else.
				string moduleName = GetLicenseModule() == MyLicenseModule.Advanced ? ad.ajm.ptg() : ad.ajm.ptf();
				CoreAPI.ShowInfoMessage(LTF.FloatingLicenseCheckedOut + ad.ajm.dvy() + moduleName, 2);
			}
			return true;
		}

		/// <summary>
		/// A single request fetches the temporary license for this computer, the user confirms it
		/// without auto-selection, and ApplyTemporaryLicense stores it. On a failed request the
		/// message and connectionError come straight from SendRequest.
		/// </summary>
		internal bool ActivateTemporary(int licenseId, string licenseName, out string message, out bool connectionError)
		{
			MyRequest myRequest = new MyRequest(ad.ajm.pvk());
			ResetSessionCode();
			myRequest.ComputerID = GetComputerId();
			myRequest.LicenseID = licenseId;
			myRequest.LicenseName = licenseName;
			myRequest.SessionID = CurrentSessionCode;
			XMLData xMLData = SendRequest(myRequest.Request, myRequest.ToXML(), this, out message, out connectionError);
			if (xMLData == null)
			{
				return false;
			}
			if (!SelectLicenseForm.SelectLicense(this, xMLData, myRequest, false, MyLicenseModule.None))
			{
				message = ad.ajm.pvh();
				return false;
			}
			if (!ApplyTemporaryLicense(xMLData))
			{
				message = ad.ajm.pvj();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Asks the server for current data on the stored LicenseID. There are three outcomes. A
		/// transport failure returns false and leaves the license untouched. A server-side
		/// rejection sets the type to None, tells the user, saves, and returns the save result. An
		/// accepted reply must hold exactly the stored license before ApplyRefresh copies it in.
		/// </summary>
		internal bool Refresh(out string message, out bool connectionError)
		{
			MyRequest myRequest = new MyRequest(ad.ajm.pvl());
			ResetSessionCode();
			myRequest.LicenseID = LicenseID;
			myRequest.SessionID = CurrentSessionCode;
			myRequest.ComputerID = GetComputerId();
			XMLData xMLData = SendRequest(myRequest.Request, myRequest.ToXML(), this, out message, out connectionError);
			if (xMLData == null)
			{
				if (!connectionError)
				{
					// With type None, IsActivated returns false from now on, and CheckStatus and
					// ValidateLicense skip their Local-only branches.
					SetLicenseType(MyLicenseType.None);
					MessageBox.Show(ad.ajm.pvm() + message);
					if (!Save())
					{
						message = ad.ajm.pvn();
						return false;
					}
					return true;
				}
				return false;
			}
			else
			{
				if (xMLData.Licenses.Count != 1 || xMLData.Licenses[0].LicenceID != LicenseID)
				{
					message = ad.ajm.pvn();
					return false;
				}
				return ApplyRefresh(xMLData, out message);
			}
		}

		/// <summary>
		/// Copies the server's current fields for the first listed license and moves the refresh
		/// date forward. With a validation period of 30, the next refresh falls 30 days after now
		/// (UTC). The license type, activation code and floating count are left as they were.
		/// Returns false only when Save fails.
		/// </summary>
		internal bool ApplyRefresh(XMLData xmldata, out string message)
		{
			message = ad.ajm.dkb();
			xmldata.SelectedLicense = xmldata.Licenses[0];
			SetValidationPeriod(xmldata.SelectedLicense.ValidationPeriod);
			SetRefreshDate(DateTime.UtcNow.AddDays((double)xmldata.SelectedLicense.ValidationPeriod));
			SetCompanyName(xmldata.CompanyName);
			SetResellerName(xmldata.SelectedLicense.ResellerName);
			SetResellerLink(xmldata.SelectedLicense.ResellerLink);
			SetLicenseModule(xmldata.SelectedLicense.LicenseModule);
			LicenseID = xmldata.SelectedLicense.LicenceID;
			SetCompanyId(xmldata.CompanyID);
			InstallationName = xmldata.SelectedLicense.ActivationName;
			EffectiveStartDate = xmldata.SelectedLicense.RegistrationDate;
			EffectiveEndDate = xmldata.SelectedLicense.ExpireDate;
			if (!Save())
			{
				message = ad.ajm.pvn();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Offline activation reply. The file is read and URL-decoded, then passed through Decode,
		/// whose checksum rejects altered content. It must parse, hold exactly one license, name
		/// this computer's ID, and carry the session code that WriteActivationRequestFile
		/// generated. Any online request made in between resets CurrentSessionCode and makes the
		/// reply fail the session check.
		/// </summary>
		internal bool ActivateFromFile(string filepath, out string message)
		{
			message = ad.ajm.dkb();
			if (!File.Exists(filepath))
			{
				message = ad.ajm.pvo() + filepath;
				return false;
			}
			string content = ad.ajm.dkb();
			try
			{
				content = File.ReadAllText(filepath);
				// Reverses the WebUtility.UrlEncode step that Encode applies last.
				content = HttpUtility.UrlDecode(content);
			}
			catch
			{
				message = ad.ajm.pvp() + filepath;
				return false;
			}
			string decoded = Decode(content, ad.ajm.dkb());
			// Decode returns this same value on every failure, so the comparison catches bad
			// Base64, wrong length and checksum mismatch alike.
			if (decoded == ad.ajm.dkb())
			{
				message = ad.ajm.pvq() + filepath;
				return false;
			}
			XMLData xMLData = XMLData.Load(decoded);
			if (xMLData == null)
			{
				message = ad.ajm.pvr();
				return false;
			}
			if (xMLData.Licenses.Count <= 0)
			{
				message = ad.ajm.pvs();
				return false;
			}
			if (xMLData.Licenses.Count > 1)
			{
				message = ad.ajm.pvt();
				return false;
			}
			xMLData.SelectedLicense = xMLData.Licenses[0];
			if (GetComputerId() != xMLData.SelectedLicense.ComputerID)
			{
				message = ad.ajm.pvu();
				return false;
			}
			if (CurrentSessionCode != xMLData.SessionID)
			{
				message = ad.ajm.pvv();
				return false;
			}
			// The reply's IsTemp flag chooses between a full Local license (floating count 0) and
			// a temporary one.
			if (!xMLData.SelectedLicense.IsTemp)
			{
				if (!ApplyLicense(xMLData, 0))
				{
					message = ad.ajm.pvj();
					return false;
				}
			}
			else if (xMLData.SelectedLicense.IsTemp)
			{
				if (!ApplyTemporaryLicense(xMLData))
				{
					message = ad.ajm.pvw();
					return false;
				}
			}
			else
			{
				message = ad.ajm.pvx();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same read, URL-decode, Decode and parse pipeline as ActivateFromFile. There is no
		/// session check, because WriteRefreshRequestFile puts no session ID in its request. Only
		/// the single-license and computer-ID checks stand before ApplyRefresh.
		/// </summary>
		internal bool RefreshFromFile(string filepath, out string message)
		{
			message = ad.ajm.dkb();
			if (!File.Exists(filepath))
			{
				message = ad.ajm.pvo() + filepath;
				return false;
			}
			string content = ad.ajm.dkb();
			try
			{
				content = File.ReadAllText(filepath);
				content = HttpUtility.UrlDecode(content);
			}
			catch
			{
				message = ad.ajm.pvp() + filepath;
				return false;
			}
			string decoded = Decode(content, ad.ajm.dkb());
			if (decoded == ad.ajm.dkb())
			{
				message = ad.ajm.pvq() + filepath;
				return false;
			}
			XMLData xMLData = XMLData.Load(decoded);
			if (xMLData == null)
			{
				message = ad.ajm.pvy();
				return false;
			}
			if (xMLData.Licenses.Count <= 0)
			{
				message = ad.ajm.pvs();
				return false;
			}
			if (xMLData.Licenses.Count > 1)
			{
				message = ad.ajm.pvt();
				return false;
			}
			xMLData.SelectedLicense = xMLData.Licenses[0];
			if (GetComputerId() != xMLData.SelectedLicense.ComputerID)
			{
				message = ad.ajm.pvu();
				return false;
			}
			return ApplyRefresh(xMLData, out message);
		}

		/// <summary>
		/// Writes the encoded refresh request with computer and license IDs; it leaves the session
		/// code alone. Any exception, such as an unwritable path, returns false.
		/// </summary>
		internal bool WriteRefreshRequestFile(string filepath)
		{
			try
			{
				MyRequest myRequest = new MyRequest(ad.ajm.pvz());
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

		/// <summary>
		/// Resets the session code and embeds it, so the later reply file can be matched in
		/// ActivateFromFile against CurrentSessionCode.
		/// </summary>
		internal bool WriteActivationRequestFile(string filepath, string licenseName)
		{
			try
			{
				MyRequest myRequest = new MyRequest(ad.ajm.pwa());
				ResetSessionCode();
				myRequest.SessionID = CurrentSessionCode;
				myRequest.ComputerID = GetComputerId();
				myRequest.LicenseName = licenseName;
				File.WriteAllText(filepath, Encode(myRequest.ToXML(), ad.ajm.dkb()));
				return true;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Lists admin messages newest ID first, each formatted as short date, separator and text.
		/// A failed download gives an empty list, not an exception.
		/// </summary>
		internal List<string> GetMessageList()
		{
			List<XMLMessage> list = DownloadMessages(true);
			// Comparing y to x sorts descending: IDs 3, 9, 5 become 9, 5, 3.
			list.Sort((XMLMessage x, XMLMessage y) => y.id.CompareTo(x.id));
			List<string> list2 = new List<string>();
			foreach (XMLMessage xmlmessage in list)
			{
				list2.Add(xmlmessage.created.ToShortDateString() + ad.ajm.dvy() + xmlmessage.message);
			}
			return list2;
		}

		/// <summary>
		/// Downloads one of two message feeds, uses the shared proxy when set, and decodes the body
		/// with Decode. Any exception along the way, whether network or parsing, yields an empty
		/// list.
		/// </summary>
		internal List<XMLMessage> DownloadMessages(bool get_admin_messages = false)
		{
			List<XMLMessage> result;
			using (WebClient webClient = new WebClient())
			{
				try
				{
					if (CoreAPI.Proxy != null)
					{
						webClient.Proxy = CoreAPI.Proxy;
					}
					string input = ad.ajm.dkb();
					if (get_admin_messages)
					{
						input = webClient.DownloadString(ad.ajm.pwb());
					}
					else
					{
						input = webClient.DownloadString(ad.ajm.pwc());
					}
					input = Decode(input, ad.ajm.dkb());
					result = XMLMessage.Load(input);
				}
				catch
				{
					result = new List<XMLMessage>();
				}
			}
			return result;
		}

		/// <summary>
		/// Sends an activation-type request carrying a fixed code. Only whether the HTTP GET
		/// completes without an exception matters; the reply is never decoded. A proxy warning is
		/// shown only when a proxy is configured.
		/// </summary>
		internal bool TestConnection()
		{
			bool result;
			using (WebClient webClient = new WebClient())
			{
				if (CoreAPI.Proxy != null)
				{
					webClient.Proxy = CoreAPI.Proxy;
				}
				MyRequest myRequest = new MyRequest(ad.ajm.pvg());
				ResetSessionCode();
				myRequest.FLAC = ad.ajm.dmw();
				myRequest.SessionID = CurrentSessionCode;
				try
				{
					webClient.DownloadString(ad.ajm.pwe() + Encode(myRequest.ToXML(), ad.ajm.dkb()));
				}
				catch
				{
					if (CoreAPI.Proxy != null)
					{
						MessageBox.Show(ad.ajm.pwf());
					}
					result = false;
					return result;
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Static so it can serve any instance passed in. The XML payload is Encode'd and appended
		/// to a fixed base address as a GET request. The reply is then checked in order: transport,
		/// Decode checksum, XML parse, status, session code, then same-day server date.
		/// connectionError is set only for the transport failure; every other rejection returns
		/// null with connectionError false.
		/// </summary>
		internal static XMLData SendRequest(string url, string post_content, DorrotraLicense dorrotraLicense, out string message, out bool connectionError)
		{
			message = ad.ajm.dkb();
			connectionError = false;
			using (WebClient webClient = new WebClient())
			{
				if (CoreAPI.Proxy != null)
				{
					webClient.Proxy = CoreAPI.Proxy;
				}
				string httpResponse = ad.ajm.dkb();
				try
				{
					string requestUrl = ad.ajm.pwe() + Encode(post_content, ad.ajm.dkb());
					httpResponse = webClient.DownloadString(requestUrl);
				}
				catch
				{
					// Only this branch marks a connection error; Refresh and Create rely on the
					// flag to tell an unreachable server apart from a server-side rejection.
					connectionError = true;
					message = ad.ajm.pwg();
					return null;
				}
				try
				{
					httpResponse = Decode(httpResponse, ad.ajm.dkb());
					if (httpResponse == ad.ajm.dkb())
					{
						message = ad.ajm.pwh();
						return null;
					}
					XMLData xMLData = XMLData.Load(httpResponse);
					if (xMLData == null)
					{
						message = ad.ajm.fbq();
						return null;
					}
					if (xMLData.RespondStatus != ad.ajm.dmx())
					{
						message = ad.ajm.pwj() + xMLData.RespondStatus + ad.ajm.dne() + xMLData.RespondMessage;
						return null;
					}
					// A mismatch is treated as a stale or foreign reply. The expected code and the
					// raw decoded response are written to the current drawing's log.
					if (xMLData.SessionID != dorrotraLicense.CurrentSessionCode)
					{
						message = ad.ajm.pwk() + xMLData.SessionID + ad.ajm.pwl() + dorrotraLicense.CurrentSessionCode + ad.ajm.pwm();
						CoreAPI.CurrentDrawing.Log(ad.ajm.pwn());
						CoreAPI.CurrentDrawing.Log(httpResponse);
						return null;
					}
					// Compares calendar dates only, both in UTC. A reply stamped on the 10th
					// arriving when the local UTC date is the 11th is rejected, even if seconds
					// apart.
					if (xMLData.Now.Date != DateTime.UtcNow.Date)
					{
						message = ad.ajm.pwp() + DateTime.Now.ToShortDateString();
						return null;
					}
					return xMLData;
				}
				catch
				{
					message = ad.ajm.pwq();
				}
			}
			return null;
		}

		/// <summary>
		/// Only Local licenses contact the server; every other type returns true with no request.
		/// requestFailed is set exactly when SendRequest returned null.
		/// </summary>
		internal bool ValidateOnline(out string message, out bool connectionError, out bool requestFailed)
		{
			message = ad.ajm.dkb();
			connectionError = false;
			requestFailed = false;
			if (GetLicenseType() == MyLicenseType.Local)
			{
				MyRequest myRequest = new MyRequest(ad.ajm.pwr());
				ResetSessionCode();
				myRequest.LicenseID = LicenseID;
				myRequest.ComputerID = GetComputerId();
				myRequest.SessionID = CurrentSessionCode;
				if (SendRequest(myRequest.Request, myRequest.ToXML(), this, out message, out connectionError) == null)
				{
					requestFailed = true;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Entry point. When the loaded license was floating (count above 0), it is checked out
		/// again on every start with the stored activation code and module, under the configured
		/// user name. Success sets the count to 1. An unreachable server while the count is 1
		/// grants a one-time grace period. Any other failure clears the license type. The license
		/// is saved in all three cases before CheckStatus runs, unless load_from_file is false.
		/// </summary>
		public static DorrotraLicense Create(bool load_from_file = true)
		{
			DorrotraLicense license = new DorrotraLicense();
			license.LoadLicense();
			if (license.GetFloatingCount() > 0)
			{
				string activationCode = license.GetActivationCode();
				MyLicenseModule licenseModule = license.GetLicenseModule();
				string str = Environment.UserName;
				using (UserConfig userConfig = new UserConfig(ad.ajm.gyj(), false, false))
				{
					str = userConfig.String(ad.ajm.jch(), Environment.UserName);
				}

				// A configured name that is blank after trimming falls back to the Windows user
				// name.
				if (str.Trim() == ad.ajm.dkb())
				{
					str = Environment.UserName;
				}
				if (license.Activate(str, activationCode, out var message, out bool connectionError, licenseModule, autoSelect: false, floating: true, userName: ad.ajm.dkb(), userPass: ad.ajm.dkb()))
				{
					license.ValidateLicense();
					license.SetFloatingCount(1);
				}
				else
				{
					if (connectionError)
					{
						if (license.GetFloatingCount() == 1)
						{
							MessageBox.Show(ad.ajm.pws(), ad.ajm.nnt());
							// The grace period pulls the end date in, never out. Expiry 40 days
							// away becomes today plus 3; expiry 2 days away stays.
							if (license.DaysUntilExpiry() > 3)
							{
								license.EffectiveEndDate = DateTime.UtcNow.Date.AddDays(3);
							}
							// A count of 2 records that grace was already granted, so later
							// connection failures skip the warning and the date clipping.
							// ValidateLicense also exempts only count 1 from its virtual-machine
							// check.
							license.SetFloatingCount(2);
						}
						if (license.GetIsValid())
						{
							CoreAPI.ShowNewsMessage(ad.ajm.pwt(), addToLog: true);
						}
					}
					else
					{
						license.ShowLicenseSelection(activationCode);
						license.SetLicenseType(MyLicenseType.None);
					}
				}
				license.Save();
			}
			if (!load_from_file)
			{
				return license;
			}
			license.CheckStatus();
			return license;
		}

		/// <summary>
		/// Re-runs license selection with auto-select on after a failed check-out; its result and
		/// any request error are ignored.
		/// </summary>
		private void ShowLicenseSelection(string usrcode)
		{
			MyRequest myRequest = new MyRequest(ad.ajm.pvg());
			ResetSessionCode();
			myRequest.FLAC = usrcode;
			myRequest.SessionID = CurrentSessionCode;
			XMLData xMLData = SendRequest(myRequest.Request, myRequest.ToXML(), this, out var _, out var _);
			if (xMLData != null)
			{
				SelectLicenseForm.SelectLicense(this, xMLData, myRequest, true, MyLicenseModule.None);
			}
		}

		/// <summary>
		/// Runs only when CoreAPI.BugReportPath equals the sentinel value. Messages are shown in
		/// ascending ID order if they are newer than the stored last ID and not yet expired. The
		/// highest ID is then stored, expired or not. With lastId 5 and messages 4, 6 and 7 (7
		/// expired), only 6 is shown and 7 is stored.
		/// </summary>
		internal void ShowNewsMessages()
		{
			if (CoreAPI.BugReportPath != ad.ajm.dkb())
			{
				return;
			}
			int lastId = -1;
			using (UserConfig userConfig = new UserConfig(ad.ajm.pwu(), false, false))
			{
				lastId = userConfig.Int(ad.ajm.gdl(), -1);
			}
			List<XMLMessage> list = DownloadMessages(false);
			list.Sort((XMLMessage x, XMLMessage y) => x.id.CompareTo(y.id));
			foreach (XMLMessage xmlmessage in list)
			{
				if (xmlmessage.expire.Date >= DateTime.UtcNow.Date && xmlmessage.id > lastId)
				{
					CoreAPI.ShowNewsMessage(xmlmessage.message, false);
				}
			}
			if (list.Count > 0)
			{
				using (UserConfig userConfig = new UserConfig(ad.ajm.pwu(), false, false))
				{
					userConfig[ad.ajm.gdl()] = list[list.Count - 1].id;
				}
			}
		}

		/// <summary>
		/// Refreshes Local licenses first (result ignored), so a server-side revocation takes
		/// effect before ValidateLicense runs. Expiry and refresh notices are then shown for
		/// activated licenses, and days-left warnings for valid ones. Temp and Trial licenses get
		/// none of these notices.
		/// </summary>
		internal void CheckStatus()
		{
			if (GetLicenseType() == MyLicenseType.Local)
			{
				Refresh(out string refreshMessage, out bool connectionError);
			}
			ValidateLicense();
			if (IsActivated())
			{
				if (GetLicenseType() == MyLicenseType.Temp || GetLicenseType() == MyLicenseType.Trial)
				{
					return;
				}
				if (ValidationErrors.ExpireError)
				{
					if (GetLicenseType() == MyLicenseType.Temp || GetLicenseType() == MyLicenseType.Trial)
					{
						return;
					}
					if (!ValidationErrors.EffectiveDateValidation)
					{
						CoreAPI.ShowNewsMessage(LTF.YourLicenseHasExpired, true);
					}
					else if (!ValidationErrors.RefreshEndDateValidation)
					{
						CoreAPI.ShowNewsMessage(ad.ajm.pwv(), true);
					}
				}
				if (ValidationErrors.SystemError)
				{
					return;
				}
			}
			if (GetIsValid() && GetLicenseType() != MyLicenseType.Temp && GetLicenseType() != MyLicenseType.Trial)
			{
				bool flag = afi.cxr();
				int num = DaysUntilExpiry();
				// Warns at 5 days or fewer, or at 30 or fewer when afi.cxr() returns true. With 12
				// days left, the notice appears only in the second case.
				if (num <= 5 || (num <= 30 && flag))
				{
					// Exactly one day selects the singular text; zero or more than one uses the
					// plural.
					if (num == 1)
					{
						CoreAPI.ShowNewsMessage(ad.ajm.pww() + num + ad.ajm.pwx(), true);
					}
					else
					{
						CoreAPI.ShowNewsMessage(ad.ajm.pww() + num + ad.ajm.pwy(), true);
					}
				}
				int num2 = DaysUntilRefresh();
				// The refresh notice appears only when refresh falls before expiry, within the
				// same thresholds, and no floating slot is set. Expiry in 20 days with refresh in
				// 4 shows it; refresh in 25 does not.
				if (num2 < num && (num2 <= 5 || (num2 <= 30 && flag)) && GetFloatingSlot() <= 0)
				{
					CoreAPI.ShowNewsMessage(ad.ajm.pwz() + num2 + ad.ajm.pmy(), true);
				}
			}
		}

		/// <summary>
		/// Whole days from today (UTC) to the end date; 0 on the end day itself, negative once past
		/// it.
		/// </summary>
		internal int DaysUntilExpiry()
		{
			return (EffectiveEndDate - DateTime.UtcNow.Date).Days;
		}

		internal int DaysUntilRefresh()
		{
			return (GetRefreshDate() - DateTime.UtcNow.Date).Days;
		}

		/// <summary>
		/// The same key object shape is used by the base class and by every alias in the
		/// constructor, so all copies must be written and read with it.
		/// </summary>
		internal static AuthorEncryptionKey GetEncryptionKey()
		{
			string data = ad.ajm.eef();
			string text = ad.ajm.eeg();
			return new AuthorEncryptionKey(data, text, false);
		}

		/// <summary>
		/// Maps each identifier type to its required match count: the first type needs 1, the rest
		/// -1. GetIdentifierReport indexes this map directly, so an authorized identifier whose
		/// type is missing from it throws KeyNotFoundException.
		/// </summary>
		internal static Dictionary<string, int> GetRequiredMatches()
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			dictionary.Add(ad.ajm.pxa(), 1);
			dictionary.Add(ad.ajm.pxb(), -1);
			dictionary.Add(ad.ajm.pxc(), -1);
			dictionary.Add(ad.ajm.pxd(), -1);
			dictionary.Add(ad.ajm.pxe(), -1);
			dictionary.Add(ad.ajm.pxf(), -1);
			dictionary.Add(ad.ajm.pxg(), -1);
			dictionary.Add(ad.ajm.pxh(), -1);
			dictionary.Add(ad.ajm.pxi(), -1);
			dictionary.Add(ad.ajm.pxj(), -1);
			dictionary.Add(ad.ajm.pxk(), -1);
			dictionary.Add(ad.ajm.pxl(), -1);
			return dictionary;
		}

		internal static string GetDataPath()
		{
			return CoreAPI.PathData;
		}

		public static string GetLicenseFilePath()
		{
			return licenseFilePath;
		}

		public static void SetLicenseFilePath(string value)
		{
			licenseFilePath = value;
		}

		/// <summary>
		/// Requires up to three matching identifiers, fewer when fewer exist: with two current
		/// identifiers, both must match. An empty authorized list passes without validating, and a
		/// failure copies the validator's LastError for ValidateLicense to report.
		/// </summary>
		internal bool ValidateSystemIdentifiers()
		{
			int num = 3;
			if (CurrentIdentifiers.Count < 3)
			{
				num = CurrentIdentifiers.Count;
			}
			SystemIdentifierValidation systemIdentifierValidation = new SystemIdentifierValidation(AuthorizedIdentifiers, CurrentIdentifiers, num);
			if (AuthorizedIdentifiers.Count > 0 && !systemIdentifierValidation.Validate())
			{
				LastError = systemIdentifierValidation.LastError;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Validates each authorized identifier's type on its own, using the count from
		/// GetRequiredMatches, and appends its name with a matched or unmatched suffix.
		/// </summary>
		public string GetIdentifierReport()
		{
			string text = ad.ajm.pxm();
			SystemIdentifierValidation systemIdentifierValidation = new SystemIdentifierValidation(AuthorizedIdentifiers, CurrentIdentifiers, -1);
			foreach (SystemIdentifier systemIdentifier in AuthorizedIdentifiers)
			{
				systemIdentifierValidation.RequiredMatches = GetRequiredMatches()[systemIdentifier.Type];
				if (!systemIdentifierValidation.Validate(systemIdentifier.Type))
				{
					text = text + systemIdentifier.Name + ad.ajm.pxn();
				}
				else
				{
					text = text + systemIdentifier.Name + ad.ajm.pxo();
				}
			}
			return text;
		}

		/// <summary>
		/// Creates an Advanced trial starting today (UTC). The end date, validation period and
		/// refresh date all span num_days: 30 days gives an end date 30 days after today. It
		/// returns whether Save wrote at least one alias and the file.
		/// </summary>
		internal bool CreateTrial(int num_days)
		{
			SetLicenseModule(MyLicenseModule.Advanced);
			Product.ProductID = ThisProductID;
			InstallationID = ad.ajm.dkb();
			EffectiveStartDate = DateTime.UtcNow.Date;
			EffectiveEndDate = EffectiveStartDate.AddDays(num_days);
			SignatureDate = DateTime.UtcNow.Date;
			SetValidationPeriod(num_days);
			SetRefreshDate(DateTime.UtcNow.AddDays(GetValidationPeriod()));
			SetLicenseType(MyLicenseType.Trial);
			SetFloatingCount(0);
			return Save();
		}

		/// <summary>
		/// Overwrites every stored field from the selected server license and marks it Local, with
		/// the refresh date set to now plus the validation period. When a floating slot is set,
		/// this computer's ID is recorded in it. ValidateLicense later compares that slot value to
		/// decide whether to skip the refresh-date check.
		/// </summary>
		internal bool ApplyLicense(XMLData xmldata, int floating_count = 0)
		{
			SetCompanyName(xmldata.CompanyName);
			SetResellerName(xmldata.SelectedLicense.ResellerName);
			SetResellerLink(xmldata.SelectedLicense.ResellerLink);
			SetLicenseModule(xmldata.SelectedLicense.LicenseModule);
			Product.ProductID = ThisProductID;
			LicenseID = xmldata.SelectedLicense.LicenceID;
			SetCompanyId(xmldata.CompanyID);
			SetClientData(afd.cvh());
			InstallationID = ad.ajm.dkb();
			InstallationName = xmldata.SelectedLicense.ActivationName;
			EffectiveStartDate = xmldata.SelectedLicense.RegistrationDate;
			EffectiveEndDate = xmldata.SelectedLicense.ExpireDate;
			SignatureDate = DateTime.UtcNow.Date;
			SetValidationPeriod(xmldata.SelectedLicense.ValidationPeriod);
			SetRefreshDate(DateTime.UtcNow.AddDays(GetValidationPeriod()));
			SetLicenseType(MyLicenseType.Local);
			SetActivationCode(xmldata.FLAC);
			SetFloatingCount(floating_count);
			if (GetFloatingSlot() > 0)
			{
				afd.cuz(GetFloatingSlot(), GetComputerId().ToString(CultureInfo.InvariantCulture));
			}
			return Save();
		}

		/// <summary>
		/// Only floating licenses are checked online; a failure shows the message regardless of
		/// whether it was a connection or server error.
		/// </summary>
		internal void CheckOnline()
		{
			if (GetFloatingCount() > 0 && !ValidateOnline(out string message, out bool _, out bool _))
			{
				MessageBox.Show(ad.ajm.pxp() + message, ad.ajm.nnt());
			}
		}

		/// <summary>
		/// Clears company and reseller data and starts the license today. The refresh date is set
		/// to the end date, so the refresh check cannot fall due before expiry. Floating count is
		/// forced to 0.
		/// </summary>
		internal bool ApplyTemporaryLicense(XMLData xmldata)
		{
			SetCompanyName(ad.ajm.dkb());
			SetResellerName(ad.ajm.dkb());
			SetResellerLink(ad.ajm.dkb());
			SetLicenseModule(xmldata.SelectedLicense.LicenseModule);
			Product.ProductID = ThisProductID;
			LicenseID = xmldata.SelectedLicense.LicenceID;
			SetCompanyId(xmldata.CompanyID);
			InstallationID = ad.ajm.dkb();
			InstallationName = xmldata.SelectedLicense.ActivationName;
			EffectiveStartDate = DateTime.UtcNow.Date;
			EffectiveEndDate = xmldata.SelectedLicense.ExpireDate;
			SignatureDate = DateTime.UtcNow.Date;
			SetRefreshDate(EffectiveEndDate);
			SetLicenseType(MyLicenseType.Temp);
			SetActivationCode(xmldata.FLAC);
			SetFloatingCount(0);
			return Save();
		}

		/// <summary>
		/// XORs each UTF-8 byte with the character at the same index (wrapping) of the stored key
		/// text plus salt. A running byte-sum checksum of the plain bytes is appended, then the
		/// result is Base64-encoded and URL-encoded. Input bytes 200 and 100 give checksum (200 +
		/// 100) % 256 = 44 and three output bytes before Base64.
		/// </summary>
		public static string Encode(string usrcode, string salt = "")
		{
			string text = ad.ajm.ppn();
			text += salt;
			byte[] bytes = Encoding.UTF8.GetBytes(usrcode);
			byte[] array = new byte[bytes.Length + 1];
			byte b = 0;
			for (int i = 0; i < bytes.Length; i++)
			{
				b = (byte)((b + bytes[i]) % 256);
				// The XOR result is an int; the cast keeps only its low 8 bits, so key characters
				// above 255 affect only those bits.
				array[i] = (byte)(bytes[i] ^ text[i % text.Length]);
			}
			array[bytes.Length] = b;
			return WebUtility.UrlEncode(Convert.ToBase64String(array));
		}

		/// <summary>
		/// Reverses Encode but expects raw Base64, so URL-encoded input must be decoded first, as
		/// the file readers do. It returns the sentinel value on bad Base64, on empty input
		/// (allocating length -1 throws), or when the recomputed checksum differs from the last
		/// byte.
		/// </summary>
		public static string Decode(string usrcode, string salt = "")
		{
			string result;
			try
			{
				string text = ad.ajm.ppn();
				text += salt;
				byte[] array = Convert.FromBase64String(usrcode);
				byte[] array2 = new byte[array.Length - 1];
				byte b = array[array.Length - 1];
				for (int i = 0; i < array.Length - 1; i++)
				{
					array2[i] = (byte)(array[i] ^ text[i % text.Length]);
				}
				byte b2 = 0;
				for (int j = 0; j < array2.Length; j++)
				{
					b2 = (byte)((b2 + array2[j]) % 256);
				}
				// The checksum is recomputed over the XOR-decoded bytes, matching Encode, which
				// summed the plain bytes before XOR.
				if (b != b2)
				{
					result = ad.ajm.dkb();
				}
				else
				{
					result = Encoding.UTF8.GetString(array2);
				}
			}
			catch
			{
				result = ad.ajm.dkb();
			}
			return result;
		}

		internal bool IsVirtualMachine()
		{
			VirtualMachineValidation virtualMachineValidation = new VirtualMachineValidation();
			virtualMachineValidation.Validate();
			return virtualMachineValidation.IsVirtual;
		}

		/// <summary>
		/// Builds the label from the module name, adding a temporary suffix and a floating suffix.
		/// For an unactivated or trial license the whole label is replaced: unactivated non-trial
		/// gets the sentinel value, and trial gets one of three texts chosen by CoreAPI.Prot.cxw()
		/// and afd.cuz().
		/// </summary>
		public string GetLicenseDescription()
		{
			bool flag = GetFloatingCount() > 0;
			bool flag2 = GetLicenseType() != MyLicenseType.None;
			bool flag3 = GetLicenseType() == MyLicenseType.Trial;
			string text = GetLicenseModule().ToString();
			if (GetLicenseModule() == MyLicenseModule.Standard)
			{
				text = ad.ajm.ptf();
			}
			else if (GetLicenseModule() == MyLicenseModule.Advanced)
			{
				text = ad.ajm.ptg();
			}
			if (GetLicenseType() == MyLicenseType.Temp)
			{
				text += ad.ajm.pxq();
			}
			if (flag)
			{
				text += ad.ajm.pxr();
			}
			if (!flag2 || flag3)
			{
				text = ad.ajm.dkb();
				if (flag3)
				{
					if (CoreAPI.Prot.cxw().ContainsKey(ad.ajm.krz()))
					{
						text = ad.ajm.ptn();
					}
					else if (afd.cuz() != ad.ajm.dkb())
					{
						text = ad.ajm.pxs();
					}
					else
					{
						text = ad.ajm.jsc();
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Starts from valid with a fresh error record, then runs every check without stopping at
		/// the first failure. Each failure clears validity and adds its error number, so one call
		/// can report several problems. The virtual-machine and refresh-date checks apply only to
		/// Local licenses.
		/// </summary>
		internal bool ValidateLicense()
		{
			SetIsValid(true);
			ValidationErrors = new ValidationError();
			if (!ValidateSystemIdentifiers())
			{
				SetIsValid(false);
				ValidationErrors.SystemValidation = false;
				ValidationErrors.SystemValidationError = LastError.ErrorString;
				ValidationErrors.ErrorNumbers.Add(LastError.ErrorNumber);
			}
			// Floating count exactly 1, a successful check-out this session, is exempt from the
			// virtual-machine check; counts 0 and 2 are checked.
			if (GetLicenseType() == MyLicenseType.Local && GetFloatingCount() != 1)
			{
				VirtualMachineValidation virtualMachineValidation = new VirtualMachineValidation();
				virtualMachineValidation.Validate();
				if (virtualMachineValidation.IsVirtual)
				{
					SetIsValid(false);
					// LastError is replaced with a fixed error code here, while ValidationErrors
					// records the validator's own error.
					LastError = new LicenseError(9302);
					ValidationErrors.VirtualMachineValidation = false;
					ValidationErrors.VirtualMachineValidationError = virtualMachineValidation.LastError.ErrorString;
					ValidationErrors.ErrorNumbers.Add(virtualMachineValidation.LastError.ErrorNumber);
				}
			}
			SystemClockValidation systemClockValidation = new SystemClockValidation();
			if (!systemClockValidation.Validate())
			{
				SetIsValid(false);
				ValidationErrors.SystemClockValidation = false;
				ValidationErrors.SystemClockValidationError = systemClockValidation.LastError.ErrorString;
				ValidationErrors.ErrorNumbers.Add(systemClockValidation.LastError.ErrorNumber);
			}
			LicenseAliasValidation licenseAliasValidation = new LicenseAliasValidation(this);
			if (!licenseAliasValidation.Validate())
			{
				SetIsValid(false);
				ValidationErrors.LicenseAliasValidation = false;
				ValidationErrors.LicenseAliasValidationError = licenseAliasValidation.LastError.ErrorString + ad.ajm.dne() + LastUpdated.ToLocalTime().ToString();
				ValidationErrors.ErrorNumbers.Add(licenseAliasValidation.LastError.ErrorNumber);
			}
			LicenseProductValidation licenseProductValidation = new LicenseProductValidation(this, ThisProductID);
			if (!licenseProductValidation.Validate())
			{
				SetIsValid(false);
				ValidationErrors.ProductValidation = false;
				ValidationErrors.ProductValidationError = licenseProductValidation.LastError.ErrorString;
				ValidationErrors.ErrorNumbers.Add(licenseProductValidation.LastError.ErrorNumber);
			}
			LicenseEffectiveDateValidation licenseEffectiveDateValidation = new LicenseEffectiveDateValidation(this);
			if (!licenseEffectiveDateValidation.Validate())
			{
				SetIsValid(false);
				ValidationErrors.EffectiveDateValidation = false;
				// An unset end date still fails validation but adds no message or error number.
				if (EffectiveEndDate != DateTime.MinValue)
				{
					ValidationErrors.EffectiveDateValidationError = licenseEffectiveDateValidation.LastError.ErrorString;
					ValidationErrors.ErrorNumbers.Add(licenseEffectiveDateValidation.LastError.ErrorNumber);
				}
			}
			DORROTRAVersionValidator igemsversionValidator = new DORROTRAVersionValidator(this);
			if (!igemsversionValidator.Validate())
			{
				SetIsValid(false);
				ValidationErrors.DORROTRAVersionValidation = false;
				ValidationErrors.DORROTRAVersionValidationError = ad.ajm.pxt();
				ValidationErrors.ErrorNumbers.Add(-3004);
			}
			if (GetLicenseType() == MyLicenseType.Local)
			{
				bool flag = true;
				SetClientData(afd.cvh());
				// The refresh-date check is skipped only when the floating slot holds this
				// computer's ID, as ApplyLicense stores it.
				if (GetFloatingSlot() > 0 && afd.cuz(GetFloatingSlot()) == GetComputerId().ToString(CultureInfo.InvariantCulture))
				{
					flag = false;
				}
				RefreshEndDateValidator refreshEndDateValidator = new RefreshEndDateValidator(this);
				if (flag && !refreshEndDateValidator.Validate())
				{
					SetIsValid(false);
					ValidationErrors.RefreshEndDateValidation = false;
					ValidationErrors.RefreshEndDateValidationError = ad.ajm.pxu();
					ValidationErrors.ErrorNumbers.Add(-3002);
				}
			}
			return GetIsValid();
		}

		/// <summary>
		/// Aliases are written first; if none succeeds, the main file is not written and false is
		/// returned. Otherwise the result is that of writing the license file.
		/// </summary>
		internal bool Save()
		{
			WriteAliases(out var _, out int num);
			if (num < 1)
			{
				return false;
			}
			return WriteLicenseFile(GetLicenseFilePath());
		}

		internal void DeleteLicense()
		{
			DeleteAliases();
			File.Delete(GetLicenseFilePath());
		}

		/// <summary>
		/// These pairs store license fields in base-class slots: refresh date in UserDefinedDate1,
		/// validation period in UserDefinedNumber2, company ID in number 1, floating count in 3,
		/// module in 4, floating slot in 5.
		/// </summary>
		internal DateTime GetRefreshDate()
		{
			return UserDefinedDate1;
		}

		internal void SetRefreshDate(DateTime value)
		{
			UserDefinedDate1 = value;
		}

		internal int GetValidationPeriod()
		{
			return UserDefinedNumber2;
		}

		internal void SetValidationPeriod(int value)
		{
			UserDefinedNumber2 = value;
		}

		/// <summary>
		/// The type is stored in TriggerCode and cast back with no range check.
		/// </summary>
		internal MyLicenseType GetLicenseType()
		{
			return (MyLicenseType)TriggerCode;
		}

		internal void SetLicenseType(MyLicenseType value)
		{
			TriggerCode = (int)value;
		}

		internal MyLicenseModule GetLicenseModule()
		{
			return (MyLicenseModule)UserDefinedNumber4;
		}

		internal void SetLicenseModule(MyLicenseModule value)
		{
			UserDefinedNumber4 = (int)value;
		}

		internal bool GetIsValid()
		{
			return isValid;
		}

		internal void SetIsValid(bool value)
		{
			isValid = value;
		}

		internal bool IsActivated()
		{
			return GetLicenseType() != MyLicenseType.None;
		}

		/// <summary>
		/// Concatenates the value hash of every current identifier in enumeration order and reduces
		/// it to an int. Any identifier change therefore changes the ID compared in
		/// ActivateFromFile and RefreshFromFile.
		/// </summary>
		internal int GetComputerId()
		{
			string str = ad.ajm.dkb();
			foreach (SystemIdentifier systemIdentifier in CurrentIdentifiers)
			{
				str += systemIdentifier.ValueHash;
			}
			return PLUS4Methods.GenerateUserCode2Value(str);
		}

		internal int GetCompanyId()
		{
			return UserDefinedNumber1;
		}

		internal void SetCompanyId(int value)
		{
			UserDefinedNumber1 = value;
		}

		internal string GetClientData()
		{
			return UserDefinedString1;
		}

		internal void SetClientData(string value)
		{
			UserDefinedString1 = value;
		}

		internal int GetFloatingSlot()
		{
			return UserDefinedNumber5;
		}

		internal void SetFloatingSlot(int value)
		{
			UserDefinedNumber5 = value;
		}

		internal string GetActivationCode()
		{
			return UserDefinedString2;
		}

		internal void SetActivationCode(string value)
		{
			UserDefinedString2 = value;
		}

		internal int GetFloatingCount()
		{
			return UserDefinedNumber3;
		}

		internal void SetFloatingCount(int value)
		{
			UserDefinedNumber3 = value;
		}

		internal string GetCompanyName()
		{
			return Customer.CompanyName;
		}

		internal void SetCompanyName(string value)
		{
			Customer.CompanyName = value;
		}

		internal string GetResellerName()
		{
			return Customer.Address1;
		}

		internal void SetResellerName(string value)
		{
			Customer.Address1 = value;
		}

		internal string GetResellerLink()
		{
			return Customer.Address2;
		}

		internal void SetResellerLink(string value)
		{
			Customer.Address2 = value;
		}

		/// <summary>
		/// Falls back from the license file to the most recently updated alias, which also rewrites
		/// the file, and then to a new 30-day trial. It saves only when validation passes, so an
		/// invalid state is not copied back to the aliases.
		/// </summary>
		public void LoadLicense()
		{
			if (!LoadFile(GetLicenseFilePath()))
			{
				CheckAliases(out int num, out int num2);
				LicenseAlias mostCurrentAlias = LicenseAlias.GetMostCurrentAlias(Aliases);
				// A most-current alias with LastUpdated at MinValue means no alias had loadable
				// content.
				if (mostCurrentAlias.LastUpdated != DateTime.MinValue)
				{
					WriteAliasToLicenseFile(mostCurrentAlias, GetLicenseFilePath());
					Load(mostCurrentAlias.Contents);
				}
				else
				{
					CreateTrial(30);
				}
			}
			if (ValidateLicense())
			{
				Save();
			}
		}

		/// <summary>
		/// Checks run in order. An invalid license always fails. The trial override passes when the
		/// caller enables it and CoreAPI.TrialLicense is set. An actual Trial license then fails,
		/// and Temp fails outside edit mode. Finally, the one module compared here needs Advanced;
		/// every other module passes.
		/// </summary>
		internal bool IsModuleEnabled(string module, bool enable_trial_version, bool edit_mode)
		{
			if (!GetIsValid())
			{
				return false;
			}
			if (enable_trial_version && CoreAPI.TrialLicense)
			{
				return true;
			}
			if (GetLicenseType() == MyLicenseType.Trial)
			{
				return false;
			}
			if (!edit_mode && GetLicenseType() == MyLicenseType.Temp)
			{
				return false;
			}
			return !(module == ad.ajm.jmx() && GetLicenseModule() != MyLicenseModule.Advanced);
		}

		/// <summary>
		/// Returns false so callers can return its result directly after showing the notice.
		/// </summary>
		internal bool ShowNotAvailable()
		{
			MessageBox.Show(ad.ajm.pxv(), ad.ajm.nnt());
			return false;
		}
	}
}
