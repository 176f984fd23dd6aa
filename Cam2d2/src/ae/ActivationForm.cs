using System;
using DALVEREX.DORROTRA;

namespace ae
{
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
}
