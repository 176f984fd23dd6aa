using System;
using System.Collections.Generic;
using System.IO;
using Timer = System.Threading.Timer;
using com.softwarekey.Client.Licensing;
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
}
