using System;
using System.Collections.Generic;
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
	}

	/// <summary>
	/// The licence's machine side: the floating licence slots of this site (which computer holds
	/// each), kept in the shared user configuration; the protection key's id; and this
	/// computer's description sent to the licence server.
	/// </summary>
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
	/// Reminders of the licence's end: cxr is true at the first start of a day (and records the
	/// day), so that reminders further ahead come once a day.
	/// </summary>
	internal static class afi
	{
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
	}

	internal static class afd
	{
		/// <summary>The id of the protection key plugged in, else empty.</summary>
		internal static string cuz()
		{
			int id = Dongle.GetDongleID();
			return id > 0 ? id.ToString() : ad.ajm.dkb();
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
