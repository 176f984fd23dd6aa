using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.LicenseSystem;

namespace ae
{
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
