using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.LicenseSystem;

namespace ae
{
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
}
