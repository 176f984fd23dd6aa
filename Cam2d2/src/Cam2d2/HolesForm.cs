/*
 * Builds a fixed-size dialog by hand, fills its four controls from the user configuration when it
 * is constructed, and writes them back only when it closes with OK. Reading and writing open the
 * configuration with the same section key and arguments and use the same four entry keys, so a
 * value saved once is what the next dialog shows. The form exposes none of its controls, so the
 * choices leave it only through the saved configuration.
 */
using System;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The holes command's settings: the attribute of the points, whether they join the part,
	/// their kind and the cut quality; kept in the command's settings on OK.
	/// </summary>
	public class HolesForm : System.Windows.Forms.Form
	{
		readonly System.Windows.Forms.TextBox attrib = new System.Windows.Forms.TextBox();
		readonly System.Windows.Forms.CheckBox connect = new System.Windows.Forms.CheckBox();
		readonly System.Windows.Forms.ComboBox pttype = new System.Windows.Forms.ComboBox();
		readonly QualityCombo quality = new QualityCombo();

		public HolesForm()
		{
			Text = LTF.Holes;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 180);
			attrib.SetBounds(10, 10, 280, 24);
			connect.SetBounds(10, 40, 280, 24);
			connect.Text = "Connect to part";
			pttype.SetBounds(10, 70, 280, 24);
			pttype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// Lists every PointType member in order of value; the items are the enum values
			// themselves, so SelectedItem can be cast straight back when saving.
			foreach (PointType t in Enum.GetValues(typeof(PointType)))
				pttype.Items.Add(t);
			quality.SetBounds(10, 100, 280, 30);
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button() { Text = LTF.OK, Left = 125, Top = 145, DialogResult = System.Windows.Forms.DialogResult.OK };
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button() { Text = LTF.Cancel, Left = 210, Top = 145, DialogResult = System.Windows.Forms.DialogResult.Cancel };
			Controls.AddRange(new System.Windows.Forms.Control[] { attrib, connect, pttype, quality, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			// The configuration is opened and disposed here only to read, then opened again on
			// closing to write, so it is not held open while the dialog is shown.
			using (UserConfig config = new UserConfig(ReverseString.jVnX7iJ0vD3Pwxj69lgP, false, false))
			{
				attrib.Text = config.String(ReverseString.xbQ5wbawKbU0A4nxqJy3, ReverseString.YvSPXEoYRdgL1rfQo0ls);
				connect.Checked = config.Bool(ReverseString._65mrYx1jLxj1JvcAOcIG, true);
				// Enum values are kept in the configuration as ints and cast back on reading.
				pttype.SelectedItem = (PointType)config.Int(ReverseString.Xwvoqlhv41bBEklju1Ep, (int)PointType.Cutting);
				quality.SelectedQuality = (Quality)config.Int(ReverseString.Rvbe04cvO0DhQSoyqa32, (int)Quality.Medium);
			}
			// Saving on FormClosing and checking DialogResult means that closing by Cancel, Escape
			// or the title bar leaves the stored settings as they were.
			FormClosing += (s, e) =>
			{
				if (DialogResult != System.Windows.Forms.DialogResult.OK)
					return;
				using (UserConfig config = new UserConfig(ReverseString.jVnX7iJ0vD3Pwxj69lgP, false, false))
				{
					config[ReverseString.xbQ5wbawKbU0A4nxqJy3] = attrib.Text;
					config[ReverseString._65mrYx1jLxj1JvcAOcIG] = connect.Checked;
					// Unboxes the PointType that the list holds, then converts it to int to match
					// how it is read.
					config[ReverseString.Xwvoqlhv41bBEklju1Ep] = (int)(PointType)pttype.SelectedItem;
					config[ReverseString.Rvbe04cvO0DhQSoyqa32] = (int)quality.SelectedQuality;
				}
			};
		}
	}
}
