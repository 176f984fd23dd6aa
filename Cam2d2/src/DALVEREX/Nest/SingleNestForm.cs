/*
 * Dialog that gathers a part distance and a rotation-step index for strip nesting. When shown, it
 * restores the rotation index from user config and the distance from a per-drawing cache, falling
 * back to the current material's part distance. Both action buttons copy the values into the
 * public fields and persist them; button1 leaves Sheet false and button3 sets it true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
	public partial class SingleNestForm : Form
	{
		/// <summary>
		/// Static, so distances outlive each dialog instance and are remembered per drawing for the
		/// life of the process.
		/// </summary>
		private static Dictionary<Drawing, double> dists = new Dictionary<Drawing, double>();

		public double partdistance;
		public int rotationidx;
		public bool Sheet;

		public SingleNestForm()
		{
			InitializeComponent();
			Translator.TranslateForm(this, true);
		}

		private void SingleNestForm_Shown(object sender, EventArgs e)
		{
			Cam2d2.Material2 mat;
			Cam2d2.Machine2 mac;
			Cam2d2.CamAPI.GetMatMacOrDefault(out mat, out mac);
			comboBox5.SelectedIndex = 0;
			using (UserConfig ucfg = new UserConfig(MST.f3032, false, false))
				comboBox5.SelectedIndex = ucfg.Int(MST.f3033, 0);
			if (dists.ContainsKey(CoreAPI.CurrentDrawing))
				uniEdit1.Value = dists[CoreAPI.CurrentDrawing];
			else
				uniEdit1.Value = mat.PartDistance;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			Sheet = false;
			Save();
		}

		private void Save()
		{
			partdistance = uniEdit1.Value;
			rotationidx = comboBox5.SelectedIndex;
			using (UserConfig ucfg = new UserConfig(MST.f3032, false, false))
				ucfg[MST.f3033] = rotationidx;
			if (dists.ContainsKey(CoreAPI.CurrentDrawing))
				dists[CoreAPI.CurrentDrawing] = partdistance;
			else
				dists.Add(CoreAPI.CurrentDrawing, partdistance);
		}

		private void button3_Click(object sender, EventArgs e)
		{
			// The designer gives button3 no DialogResult, so it is set here to close the modal
			// dialog with OK, as button1 does.
			this.DialogResult = DialogResult.OK;
			Sheet = true;
			Save();
		}
	}
}
