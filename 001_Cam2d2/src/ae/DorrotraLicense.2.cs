using System;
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
