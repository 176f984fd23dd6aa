using System;
using System.IO;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Picks the machine and the material with its quality and thickness. Machines are the
	/// ".IMD" files in the shared Machines folder, materials the ".xml" files in the shared
	/// material folder of the current drawing's unit system. On OK both are loaded from their
	/// files into SelectedMachine and SelectedMaterial and made the current drawing's (its
	/// callers show it and go on with the drawing's pair).
	/// </summary>
	public class MacMatForm2 : Form
	{
		private ComboBox cbMachine, cbMaterial, cbQuality, cbThickness;
		private Material2 listed;

		public Machine2 SelectedMachine { get; private set; }
		public Material2 SelectedMaterial { get; private set; }

		/// <summary>
		/// mac and mat are what is selected at first; either may be null.
		/// </summary>
		public MacMatForm2(Machine2 mac, Material2 mat)
		{
			SelectedMachine = mac;
			SelectedMaterial = mat;

			Text = "Machine and material";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(320, 170);

			cbMachine = AddCombo("Machine", 0);
			cbMaterial = AddCombo("Material", 1);
			cbQuality = AddCombo("Quality", 2);
			cbThickness = AddCombo("Thickness", 3);

			Button ok = new Button() { Text = "OK", Left = 152, Top = 136, Width = 75 };
			Button cancel = new Button() { Text = "Cancel", Left = 237, Top = 136, Width = 75, DialogResult = DialogResult.Cancel };
			ok.Click += ok_Click;
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { ok, cancel });

			foreach (string f in Files(CoreAPI.PathShared + "Machines\\", "*.IMD"))
				cbMachine.Items.Add(f);
			foreach (string f in Files(MaterialFolder(), "*.xml"))
				cbMaterial.Items.Add(f);

			cbMaterial.SelectedIndexChanged += delegate { ListQualities(); };
			cbQuality.SelectedIndexChanged += delegate { ListThicknesses(); };

			Select(cbMachine, mac == null ? null : mac.Name);
			Select(cbMaterial, mat == null ? null : mat.Name);
			if (mat != null)
			{
				Select(cbQuality, mat.SelectedQuality.Name);
				cbThickness.SelectedIndex = listed == null ? -1 : Math.Max(0, IndexOfThickness(mat.Thickness));
			}
		}

		private ComboBox AddCombo(string label, int row)
		{
			Label l = new Label() { Text = label, Left = 8, Top = 12 + row * 30, Width = 90 };
			ComboBox cb = new ComboBox() { Left = 104, Top = 8 + row * 30, Width = 208, DropDownStyle = ComboBoxStyle.DropDownList };
			Controls.AddRange(new Control[] { l, cb });
			return cb;
		}

		private static string MaterialFolder()
		{
			bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
			return CoreAPI.PathShared + @"\" + (metric ? Cam2WPF.LoadMatDir : Cam2WPF.LoadMatDirInch);
		}

		/// <summary>
		/// The file names without extension, sorted; none when the folder is missing.
		/// </summary>
		private static string[] Files(string folder, string pattern)
		{
			if (!Directory.Exists(folder))
				return new string[0];
			string[] files = Directory.GetFiles(folder, pattern);
			for (int i = 0; i < files.Length; i++)
				files[i] = Path.GetFileNameWithoutExtension(files[i]);
			Array.Sort(files, StringComparer.OrdinalIgnoreCase);
			return files;
		}

		private static void Select(ComboBox cb, string name)
		{
			int idx = name == null ? -1 : cb.FindStringExact(name);
			if (idx < 0 && cb.Items.Count > 0)
				idx = 0;
			cb.SelectedIndex = idx;
		}

		/// <summary>
		/// Reads the selected material file and lists its qualities.
		/// </summary>
		private void ListQualities()
		{
			cbQuality.Items.Clear();
			cbThickness.Items.Clear();
			listed = cbMaterial.SelectedIndex < 0 ? null : Material2.Load((string)cbMaterial.SelectedItem, 0, "");
			if (listed == null)
				return;
			foreach (MaterialQuality q in listed.AvailableQualities)
				cbQuality.Items.Add(q.Name);
			Select(cbQuality, null);
		}

		/// <summary>
		/// Lists the thicknesses that have the selected quality.
		/// </summary>
		private void ListThicknesses()
		{
			cbThickness.Items.Clear();
			if (listed == null || cbQuality.SelectedIndex < 0)
				return;
			foreach (MaterialThickness t in listed.FindThickness(listed.AvailableQualities[cbQuality.SelectedIndex]))
				cbThickness.Items.Add(t);
			Select(cbThickness, null);
		}

		private int IndexOfThickness(double thickness)
		{
			for (int i = 0; i < cbThickness.Items.Count; i++)
			{
				if (DALVEREX.Genamo.Calc.Equals(((MaterialThickness)cbThickness.Items[i]).Thickness, thickness, 0.005))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Loads the chosen machine and material and sets them on the drawing; the dialog stays
		/// open when either is not chosen or its file can't be read.
		/// </summary>
		private void ok_Click(object sender, EventArgs e)
		{
			if (cbMachine.SelectedIndex < 0 || cbQuality.SelectedIndex < 0 || cbThickness.SelectedIndex < 0)
				return;
			Machine2 mac = Machine2.Load((string)cbMachine.SelectedItem);
			Material2 mat = Material2.Load((string)cbMaterial.SelectedItem, ((MaterialThickness)cbThickness.SelectedItem).Thickness, (string)cbQuality.SelectedItem);
			if (mac == null || mat == null)
				return;
			// As a drawing read sets it: the material's values are read for this machine's type.
			mat.SelectedMachineType = mac.Type;
			SelectedMachine = mac;
			SelectedMaterial = mat;
			CamAPI.Variables.Mac2 = mac;
			CamAPI.Variables.Mat2 = mat;
			DialogResult = DialogResult.OK;
		}
	}
}
