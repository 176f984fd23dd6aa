using System;
using System.IO;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The machine setup: lists the machines of the shared Machines folder and edits the chosen
	/// one in the machine form, saving it on OK. When the edited machine is the current drawing's,
	/// the drawing gets the edited one.
	/// </summary>
	public class MachineSetupForm : Form
	{
		private ListBox listBox1;

		/// <summary>
		/// name is the machine selected at first; the first one when it isn't listed.
		/// </summary>
		public MachineSetupForm(string name)
		{
			Text = "Machine setup";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 260);

			listBox1 = new ListBox() { Left = 8, Top = 8, Width = 200, Height = 244 };
			Button edit = new Button() { Text = "Edit", Left = 216, Top = 8, Width = 76 };
			Button close = new Button() { Text = "Close", Left = 216, Top = 228, Width = 76, DialogResult = DialogResult.Cancel };
			edit.Click += edit_Click;
			listBox1.DoubleClick += edit_Click;
			CancelButton = close;
			Controls.AddRange(new Control[] { listBox1, edit, close });

			string folder = CoreAPI.PathShared + "Machines\\";
			if (Directory.Exists(folder))
			{
				string[] files = Directory.GetFiles(folder, "*.IMD");
				for (int i = 0; i < files.Length; i++)
					files[i] = Path.GetFileNameWithoutExtension(files[i]);
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				listBox1.Items.AddRange(files);
			}
			int idx = name == null ? -1 : listBox1.FindStringExact(name);
			if (idx < 0 && listBox1.Items.Count > 0)
				idx = 0;
			listBox1.SelectedIndex = idx;
		}

		private void edit_Click(object sender, EventArgs e)
		{
			if (listBox1.SelectedIndex < 0)
				return;
			Machine2 mac = Machine2.Load((string)listBox1.SelectedItem);
			if (mac == null)
				return;
			using (MachineForm2 form = new MachineForm2(mac))
			{
				if (form.ShowDialog() != DialogResult.OK)
					return;
			}
			mac.Save();
			CAMVariables vars = CamAPI.Variables;
			if (vars != null && vars.Mac2 != null && vars.Mac2.Name == mac.Name)
				vars.Mac2 = mac;
		}
	}
}
