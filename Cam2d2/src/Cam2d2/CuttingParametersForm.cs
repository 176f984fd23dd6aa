/*
 * Edits a machine's named cutting-parameter sets in a modal dialog. The Shown handler copies
 * mac.CutPars into a working list, shows only the page for the machine type, fills the orifice,
 * abrasive and mixing-tube lists from the machine, and loads the selected set. Each control's
 * change or Validated event ends in Save, which writes all controls into the selected copy and
 * refreshes the pump figures through CalcAbr; the starting flag holds Save off while controls are
 * being filled. Sets can be added as copies of the current one or deleted, and OK assigns the list
 * back to mac. Orifice, AbrasiveQuality and MixingTube indexes are used directly as indexes into
 * the machine's lists, so those lists must keep their order while the dialog is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.IO;
using Cam2d2.Bev5xV2;
using Format = DALVEREX.DORROTRA.Format;
using GuppyGUI.Util;
namespace Cam2d2
{
	/// <summary>
	/// mac is changed even when the dialog is cancelled: Shown adds default sizes and qualities to
	/// its lists, and AbrVal edits the quality objects it holds.
	/// </summary>
	public class CuttingParametersForm : Form
	{
		/// <summary>
		/// Its orifice, quality and tube lists are the lists behind the three combo boxes of the
		/// same names.
		/// </summary>
		private Machine2 mac;
		/// <summary>
		/// Used only for the plasma diameter limit, taken from the selected thickness.
		/// </summary>
		private Material2 mat;
		/// <summary>
		/// Working copies kept in the same order as comboBox1's items, so index i means the same
		/// set in both; button3 and button4 change both together.
		/// </summary>
		private List<CuttingParameters> cutpars;
		/// <summary>
		/// True while controls are filled from code; Save and checkBox1_CheckedChanged return at
		/// once while it is set.
		/// </summary>
		private bool starting;
		private IContainer components;
		private Panel panel1;
		private Panel panel2;
		private TabControl tabControl1;
		private TabPage AWJ;
		private TabPage Water;
		private UniEdit AWJPressure;
		private ComboBox Orifice;
		private ComboBox AbrasiveQuality;
		private UniEdit AbrasiveFlow;
		private ComboBox MixingTube;
		private UniEdit AWJToolDiameter;
		private TabPage Plasma;
		private TabPage Gas;
		private TabPage Laser;
		private Button button2;
		private Button button1;
		private Label label3;
		private Label label1;
		private Label label2;
		private Button button3;
		private Button button4;
		/// <summary>
		/// Lists the set names; its SelectedIndex picks the entry in cutpars that Save writes to
		/// and LockControls reads.
		/// </summary>
		private ComboBox comboBox1;
		private UniEdit WaterPressure;
		private UniEdit WaterToolDiameter;
		private UniEdit PlasmaToolDiameter;
		private UniEdit GasToolDiameter;
		private UniEdit LaserToolDiameter;
		/// <summary>
		/// When checked, the AWJ tool diameter is taken from the mixing tube size and its edit box
		/// is disabled.
		/// </summary>
		private CheckBox checkBox1;
		private Button button5;
		/// <summary>
		/// Shows the value of the selected abrasive quality; editing it changes the quality object
		/// on mac itself.
		/// </summary>
		private UniEdit AbrVal;
		private Label WaterUsage;
		private Label PumpUsage;
		private Label label5;
		private Label label4;
		private Label PumpCapacity;
		private Label label7;
		/// <summary>
		/// Only sets the tool diameter text colour in Save; its state is not stored in any set.
		/// </summary>
		private CheckBox checkBox2;
		private UniEdit AWJAdditionalKerf;
		private Label label10;
		private Label label8;
		/// <summary>
		/// Display only: pump pressure minus the machine's pressure loss, recomputed on load and on
		/// every Save.
		/// </summary>
		private UniLabel PressureAtNozzle;
		private UniLabel PressureLoss;
		/// <summary>
		/// Only stores the arguments; nothing is loaded until the Shown event, so the controls hold
		/// no set before the form is shown.
		/// </summary>
		public CuttingParametersForm(Machine2 mac, Material2 mat)
		{
			InitializeComponent();
			Translator.TranslateForm(this, true);
			this.mac = mac;
			this.mat = mat;
		}
		/// <summary>
		/// Runs when the form is shown and prepares what every other handler relies on: cutpars,
		/// the combo lists, the value limits and a valid selection.
		/// </summary>
		private void CuttingParametersForm_Shown(object sender, EventArgs e)
		{
			// Raised so control events fired while the dialog fills its lists do not run Save on
			// half-loaded values; cleared again below.
			starting = true;
			tabControl1.SizeMode = TabSizeMode.Fixed;
			// With fixed sizing, a one-pixel item height hides the tab headers, so only the single
			// page for this machine type is shown.
			tabControl1.ItemSize = new System.Drawing.Size(0, 1);
			cutpars = new List<CuttingParameters>();
			// Edits go to copies, so mac.CutPars changes only when OK assigns the list back;
			// Cancel leaves the machine's sets as they were.
			foreach(CuttingParameters cp in mac.CutPars)
				cutpars.Add(new CuttingParameters(cp));
			// The sizing loop below reads TabPages[0], which is the page added here for the
			// machine type.
			tabControl1.TabPages.Clear();
			if (mac.Type == MachineType.AWJ)
				tabControl1.TabPages.Add(AWJ);
			else if(mac.Type == MachineType.WATER)
				tabControl1.TabPages.Add(Water);
			else if(mac.Type == MachineType.PLASMA)
				tabControl1.TabPages.Add(Plasma);
			else if(mac.Type == MachineType.GAS)
				tabControl1.TabPages.Add(Gas);
			else if(mac.Type == MachineType.LASER)
				tabControl1.TabPages.Add(Laser);
			int max = 0;
			// The form height is fitted to the lowest control on the one page shown, plus the two
			// panels.
			foreach (Control ctl in tabControl1.TabPages[0].Controls) {
				int height = ctl.Location.Y + ctl.Size.Height;
				if (height > max)
					max = height;
			}
			Size = new System.Drawing.Size(Width, max + panel1.Height * 3 + panel2.Height);
			Orifice.Items.Clear();
			// These defaults are added to the machine's own list, not just to the combo box, so
			// they persist on mac. The list is sorted afterwards, so combo indexes match list
			// indexes.
			if (!ValueExists(mac.AWJAvailableOrifices, 0.254)) mac.AWJAvailableOrifices.Add(0.254);
			if (!ValueExists(mac.AWJAvailableOrifices, 0.330)) mac.AWJAvailableOrifices.Add(0.330);
			mac.AWJAvailableOrifices.Sort();
			foreach (double d in mac.AWJAvailableOrifices) {
				string s1 = Format.RealToString(d, 3, true);
				// Millimetres to mils, for example 0.254 / 25.4 * 1000 = 10. Sizes under 0.1 mm
				// get one decimal so they do not round to a bare integer.
				string s2 = Format.RealToString(d / 25.4 * 1000, d < 0.1 ? 1 : 0, false);
				Orifice.Items.Add(s1 + " (" + s2 + " mils)");
			}
			AbrasiveQuality.Items.Clear();
			// A new instance is built only for the lookup, so Contains and Remove match a stored
			// entry through AbrasiveQuality's own equality.
			AbrasiveQuality cleanaq = new AbrasiveQuality("Clean water", 0.9);
			// This quality entry is removed from the machine's list whenever present, and GMA
			// Garnet 80 is always ensured, so the list is never empty.
			if (mac.AWJAvailableQualities.Contains(cleanaq))
				mac.AWJAvailableQualities.Remove(cleanaq);
			if (!mac.AWJAvailableQualities.Contains(Cam2d2.AbrasiveQuality.GMAGarnet80)) {
				mac.AWJAvailableQualities.Add(Cam2d2.AbrasiveQuality.GMAGarnet80);
			}
			// Names go in list order and this list is not sorted, so a combo index is also an
			// index into mac.AWJAvailableQualities.
			foreach (AbrasiveQuality aq in mac.AWJAvailableQualities)
				AbrasiveQuality.Items.Add(aq.Name);
			MixingTube.Items.Clear();
			if(!ValueExists(mac.AWJAvailableMixingTubes, 1.016)) mac.AWJAvailableMixingTubes.Add(1.016);
			if(!ValueExists(mac.AWJAvailableMixingTubes, 0.762) ) mac.AWJAvailableMixingTubes.Add(0.762);
			mac.AWJAvailableMixingTubes.Sort();
			// Unlike orifices, tube sizes always show whole mils, for example 1.016 mm as 40 and
			// 0.762 mm as 30.
			foreach (double d in mac.AWJAvailableMixingTubes) {
				string s1 = Format.RealToString(d, 3, true);
				string s2 = Format.RealToString(d / 25.4 * 1000, 0, false);
				MixingTube.Items.Add(s1 + " (" + s2 + " mils)");
			}
			// These machine limits replace the designer's maximum of 10; plasma alone takes its
			// limit from the material's selected thickness.
			AWJToolDiameter.MaxValue = mac.MaxToolDiameter;
			AWJToolDiameter.MaxValueEnabled = true;
			AWJAdditionalKerf.Enabled = (mac.InternalToolCompensationI == 1);
			WaterToolDiameter.MaxValue = mac.MaxToolDiameter;
			WaterToolDiameter.MaxValueEnabled = true;
			GasToolDiameter.MaxValue = mac.MaxToolDiameter;
			GasToolDiameter.MaxValueEnabled = true;
			PlasmaToolDiameter.MaxValue = mat.SelectedThickness.PlasmaMaxToolDiameter;
			PlasmaToolDiameter.MaxValueEnabled = true;
			LaserToolDiameter.MaxValue = mac.MaxToolDiameter;
			LaserToolDiameter.MaxValueEnabled = true;
			// Pump pressure is capped at the machine's maximum pump pressure; the designer sets
			// its minimum at 100.
			AWJPressure.MaxValue = mac.AWJMaxPumpPressure;
			AWJPressure.MaxValueEnabled = true;
			// When the machine has no saved sets, one is built from its current single values so
			// the selector always has at least one entry.
			if (cutpars.Count <= 0) {
				string name = mac.CutPar;
				if (name == "") name = "Standard cutting parameters";
				cutpars.Add(new CuttingParameters(name,
					mac.AWJToolDiameter, mac.AWJAdditionalKerf, mac.AWJPressure, mac.AWJOrifice, mac.AWJAbrasiveQuality,
					mac.AWJAbrasiveFlow, mac.AWJMixingTube, mac.WaterToolDiameter, mac.WaterPressure,
					mac.PlasmaToolDiameter, mac.OxyfuelToolDiameter, mac.LaserToolDiameter, false, false, -1));
			}
			// Names are matched exactly here, while button4 compares names ignoring case.
			foreach (CuttingParameters cp in cutpars) {
				int i = comboBox1.Items.Add(cp.Name);
				if (mac.CutPar == cp.Name)
					comboBox1.SelectedIndex = i;
			}
			// When the machine's current set name matches nothing, the first set is selected.
			if (comboBox1.SelectedIndex < 0)
				comboBox1.SelectedIndex = 0;
			// Called directly so the controls load even if the index setting above raised no
			// change event.
			comboBox1_SelectedIndexChanged(this, null);
			// starting is still true, so this call returns at once; the next line sets the enabled
			// state itself.
			checkBox1_CheckedChanged(this, null);
			AWJToolDiameter.Enabled = !checkBox1.Checked;
			starting = false;
			// The first Save that does any work, so fallback choices made while loading, such as
			// an unmatched orifice mapped to index 0, are written into the selected set.
			Save();
		}
		/// <summary>
		/// Loads every control from the selected set, applies its lock state and refreshes the pump
		/// figures. Also runs when button3 or button4 changes the selection.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Removing the selected set clears the selection first; the next set is loaded then.
			if (comboBox1.SelectedIndex < 0) return;
			// Blocks Save while the controls are loaded from the selected set; otherwise each
			// control's change event would write partial values back into it.
			starting = true;
			CuttingParameters cp = cutpars[comboBox1.SelectedIndex];
			AWJToolDiameter.Value = cp.AWJToolDiameter;
			AWJAdditionalKerf.Value = cp.AWJAdditionalKerf;
			// Raises CheckedChanged, whose handler returns at once because starting is set.
			checkBox1.Checked = cp.UseMixingTube;
			AWJToolDiameter.Enabled = !checkBox1.Checked;
			AWJPressure.Value = cp.AWJPressure;
			// For a locked set the pump pressure is rebuilt from the stored nozzle pressure plus
			// the machine's current loss, so the nozzle pressure stays fixed. For example 3800 +
			// 200 gives 4000.
			if (cp.Locked)
				AWJPressure.Value = cp.AWJRealPressure + mac.AWJPressureLoss;
			// An unknown stored size selects index 0, and the next Save stores that size in the
			// set.
			Orifice.SelectedIndex = FindIndex(mac.AWJAvailableOrifices, cp.AWJOrifice);
			// An abrasive quality not found in the machine list falls back to the first entry.
			int idx = mac.AWJAvailableQualities.IndexOf(cp.AWJAbrasiveQuality);
			if (idx < 0) idx = 0;
			AbrasiveQuality.SelectedIndex = idx;
			AbrasiveFlow.Value = cp.AWJAbrasiveFlow;
			// With the tube option checked, a change of index here makes
			// MixingTube_SelectedIndexChanged set the tool diameter from the tube size; its Save
			// call still returns.
			MixingTube.SelectedIndex = FindIndex(mac.AWJAvailableMixingTubes, cp.AWJMixingTube);
			WaterToolDiameter.Value = cp.WaterToolDiameter;
			WaterPressure.Value = cp.WaterPressure;
			PlasmaToolDiameter.Value = cp.PlasmaToolDiameter;
			GasToolDiameter.Value = cp.OxyfuelToolDiameter;
			LaserToolDiameter.Value = cp.LaserToolDiameter;
			PressureLoss.Value = mac.AWJPressureLoss;
			// For a locked set this equals the stored AWJRealPressure again; for others it uses
			// the set's own pump pressure.
			PressureAtNozzle.Value = AWJPressure.Value - mac.AWJPressureLoss;
			LockControls();
			starting = false;
			// CalcAbr reads Orifice.SelectedIndex and AWJPressure, both set above.
			CalcAbr();
		}
		/// <summary>
		/// Needs a valid selection, since it indexes cutpars by comboBox1.SelectedIndex; the
		/// diameter, kerf and tube-option controls are not touched.
		/// </summary>
		private void LockControls()
		{
			CuttingParameters cp = cutpars[comboBox1.SelectedIndex];
			// Locked sets keep their pressure, orifice, abrasive and mixing tube; only diameters
			// and kerf stay editable.
			AWJPressure.Enabled = !cp.Locked;
			Orifice.Enabled = !cp.Locked;
			AbrasiveQuality.Enabled = !cp.Locked;
			AbrVal.Enabled = !cp.Locked;
			AbrasiveFlow.Enabled = !cp.Locked;
			MixingTube.Enabled = !cp.Locked;
			button5.Enabled = !cp.Locked;
		}
		/// <summary>
		/// Compares with Calc.Equals rather than ==, so near-equal doubles from stored files still
		/// match.
		/// </summary>
		private bool ValueExists(List<double> l, double val)
		{
			for (int i = 0; i < l.Count; i++)
				if (Calc.Equals(l[i], val))
					return true;
			return false;
		}
		/// <summary>
		/// Returns 0, the first entry, when no value matches, so a stored size missing from the
		/// list shows as the smallest one.
		/// </summary>
		private int FindIndex(List<double> l, double val)
		{
			for (int i = 0; i < l.Count; i++)
				if (Calc.Equals(l[i], val))
					return i;
			return 0;
		}
		/// <summary>
		/// Turning the option on copies the selected tube size into the diameter, for example a
		/// 1.016 tube with MaxToolDiameter 1.0 gives 1.0; turning it off keeps the diameter but
		/// makes it editable.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			if (starting) return;
			AWJToolDiameter.Enabled = !checkBox1.Checked;
			// With the mixing-tube option on, the tool diameter follows the tube size, capped at
			// MaxToolDiameter.
			if(checkBox1.Checked)
				AWJToolDiameter.Value = Math.Min(mac.MaxToolDiameter, mac.AWJAvailableMixingTubes[MixingTube.SelectedIndex]);
			Save();
		}
		/// <summary>
		/// Does not test starting itself, so it also runs while sets load; only its Save call is
		/// held back then.
		/// </summary>
		private void MixingTube_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (checkBox1.Checked)
				AWJToolDiameter.Value = Math.Min(mac.MaxToolDiameter, mac.AWJAvailableMixingTubes[MixingTube.SelectedIndex]);
			Save();
		}
		/// <summary>
		/// Copies every control into the selected set, whatever the machine type, so pages not
		/// shown write back the values they were loaded with.
		/// </summary>
		private void Save()
		{
			// Does nothing while loading or with no set selected, since the combo boxes may not
			// yet hold valid indexes.
			if (comboBox1.SelectedIndex < 0 || starting) return;
			CuttingParameters cp = cutpars[comboBox1.SelectedIndex];
			cp.AWJToolDiameter = AWJToolDiameter.Value;
			cp.AWJAdditionalKerf = AWJAdditionalKerf.Value;
			cp.UseMixingTube = checkBox1.Checked;
			cp.AWJPressure = AWJPressure.Value;
			// Nozzle pressure is pump pressure minus the line loss, for example 4000 - 200 = 3800.
			// A locked set later restores from this value.
			cp.AWJRealPressure = AWJPressure.Value - mac.AWJPressureLoss;
			// Combo indexes map straight onto the machine lists, which is why those lists are
			// sorted before the combos are filled.
			cp.AWJOrifice = mac.AWJAvailableOrifices[Orifice.SelectedIndex];
			cp.AWJAbrasiveQuality = mac.AWJAvailableQualities[AbrasiveQuality.SelectedIndex];
			cp.AWJAbrasiveFlow = AbrasiveFlow.Value;
			cp.AWJMixingTube = mac.AWJAvailableMixingTubes[MixingTube.SelectedIndex];
			cp.WaterToolDiameter = WaterToolDiameter.Value;
			cp.WaterPressure = WaterPressure.Value;
			cp.PlasmaToolDiameter = PlasmaToolDiameter.Value;
			cp.OxyfuelToolDiameter = GasToolDiameter.Value;
			cp.LaserToolDiameter = LaserToolDiameter.Value;
			// Keeps AbrVal in step with the quality now stored in the set.
			AbrVal.Value = cp.AWJAbrasiveQuality.Value;
			PressureAtNozzle.Value = AWJPressure.Value - mac.AWJPressureLoss;
			CalcAbr();
			// Blue marks the tool diameter while checkBox2 is checked; otherwise it takes the
			// normal text color.
			AWJToolDiameter.ForeColor = (checkBox2.Checked ? System.Drawing.Color.Blue : AWJPressure.ForeColor);
		}
		/// <summary>
		/// Works out one head's water flow from the selected orifice and the pump pressure,
		/// compares it with the pump capacity and writes the three result labels.
		/// </summary>
		private void CalcAbr()
		{
			PumpUsage.Text = "";
			WaterUsage.Text = "";
			PumpCapacity.Text = "";
			double orifice = mac.AWJAvailableOrifices[Orifice.SelectedIndex];
			double p = AWJPressure.Value;
			double qWater = Abrasive.CalcWFlow(orifice, p, 0.7);
			// Default pump figure in l/min from the pump power in kW (36.8 kW gives 3.8 l/min),
			// used when no pump curve file gives a value.
			double pumpsize = mac.AWJPumpSize / 9.690;
			bool found = false;
			string fn = mac.Name;
			// Optional per-machine curve file in the shared folder, named after the machine.
			fn = CoreAPI.PathShared + @"\" + fn + @"_PumpCharacteristic.ini";
			// The file is read again on every call, so a change to it shows the next time any
			// value changes.
			if (File.Exists(fn)) {
				string[] lines = File.ReadAllLines(fn);
				DoubleMap dm = new DoubleMap();
				// The file holds line pairs: a pressure, then the pump value at that pressure. A
				// blank line or an odd line count discards the whole map, and the default above is
				// used.
				for (int i = 0; i < lines.Length; i += 2) {
					string s = lines[i].Trim();
					if (s == "") {
						MessageBox.Show("Invalid data in file " + fn);
						dm.Clear();
						break;
					}
					if(i + 1 >= lines.Length) {
						MessageBox.Show("Invalid data in file " + fn);
						dm.Clear();
						break;
					}
					double d = Format.ParseReal(s);
					s = lines[i + 1].Trim();
					if (s == "") {
						MessageBox.Show("Invalid data in file " + fn);
						dm.Clear();
						break;
					}
					double d2 = Format.ParseReal(s);
					dm.Add(d, d2);
				}
				// If the file gave no pairs, pumpsize keeps the default from the pump power and
				// found stays false.
				if (dm.Count > 0) {
					found = true;
					// The pump value is looked up at the pump pressure entered, not the nozzle
					// pressure.
					pumpsize = dm.Get(p);
				}
			}
			// Percent of pump capacity used by one head, for example 2 l/min against 4 gives 50.
			// The bracketed figure is multiplied by ToolQuantity for all heads.
			double pumpusage = qWater * 1 / pumpsize * 100.0;
			double pumpusage100 = pumpusage * mac.ToolQuantity;
			PumpCapacity.Text = Format.RealToString(pumpsize, 2, true) + " l/min";
			WaterUsage.Text = Format.RealToString(qWater, 2, true) + " (" + Format.RealToString(qWater * mac.ToolQuantity, 2, true) + ") l/min";
			// The casts truncate, so 99.9 percent shows as 99.
			PumpUsage.Text =((int)pumpusage).ToString() + " (" + (int)pumpusage100 + ") %";
			if (found) PumpUsage.Text += " - " + "c+-\u00ff\u00ffi\u0003\u0002{i\u0013\u00cbW\u008bAv\u00acY\u0093{\u00eeU\u0084z\u00ed\u008b\u007fr\u00f8\u0086|w\u00f8\u0080sS\u00ed\u0086\u00915O";
			// Red only when a single head alone exceeds 100 percent; the all-heads figure does not
			// change the color.
			PumpUsage.ForeColor = ((int)pumpusage > 100) ? System.Drawing.Color.Red : WaterUsage.ForeColor;
		}
		/// <summary>
		/// The kerf is adjusted before Save, so the stored set gets the adjusted kerf rather than
		/// the typed one.
		/// </summary>
		private void AWJToolDiameter_Validated(object sender, EventArgs e)
		{
			ValidateKerf();
			Save();
		}
		private void AWJPressure_Validated(object sender, EventArgs e)
		{
			Save();
		}
		private void Orifice_SelectedIndexChanged(object sender, EventArgs e)
		{
			Save();
		}
		private void AbrasiveQuality_SelectedIndexChanged(object sender, EventArgs e)
		{
			Save();
		}
		private void AbrasiveFlow_Validated(object sender, EventArgs e)
		{
			Save();
		}
		private void WaterToolDiameter_Validated(object sender, EventArgs e)
		{
			Save();
		}
		private void WaterPressure_Validated(object sender, EventArgs e)
		{
			Save();
		}
		private void PlasmaToolDiameter_Validated(object sender, EventArgs e)
		{
			Save();
		}
		private void GasToolDiameter_Validated(object sender, EventArgs e)
		{
			Save();
		}
		private void LaserToolDiameter_Validated(object sender, EventArgs e)
		{
			Save();
		}
		private void button1_Click(object sender, EventArgs e)
		{
			// The only place the edited copies are written back to the machine, together with the
			// selected set name.
			mac.CutPars = cutpars;
			mac.SetPar(comboBox1.Text);
		}
		/// <summary>
		/// Adds a new set, named by the user, as a copy of the selected one; nothing changes if the
		/// input dialog is cancelled.
		/// </summary>
		private void button4_Click(object sender, EventArgs e)
		{
			string newString = "";
			if (!InputStringForm.Show(LTF.Name, "", ref newString, false, false, false))
				return;
			for (int i = 0; i < comboBox1.Items.Count; i++) {
				// Names are compared case-insensitively, so two sets cannot differ only in case.
				if (comboBox1.Items[i].ToString().ToUpper() == newString.ToUpper()) {
					MessageBox.Show(LTF.AlreadyExists);
					return;
				}
			}
			// Saves first, so the new set copies the current on-screen values. The copy is always
			// unlocked, even when made from a locked set.
			Save();
			CuttingParameters cp = new CuttingParameters(cutpars[comboBox1.SelectedIndex]);
			cp.Name = newString;
			cp.Locked = false;
			cp.LockedID = -1;
			cutpars.Add(cp);
			// Adding to both lists keeps cutpars and comboBox1 aligned; setting the index loads
			// the new set through comboBox1_SelectedIndexChanged.
			int idx = comboBox1.Items.Add(newString);
			comboBox1.SelectedIndex = idx;
		}
		/// <summary>
		/// Deletes the selected set after a confirmation whose default button is No.
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			// At least one set must remain, and sets whose name starts with the locked prefix
			// cannot be deleted.
			if (comboBox1.Items.Count <= 1) {
				MessageBox.Show(LTF.NotAllowed);
				return;
			}
			if (comboBox1.Text.StartsWith("<locked>")) {
				MessageBox.Show(LTF.NotAllowed);
				return;
			}
			if (MessageBox.Show(LTF.AreYouSure, LTF.Delete, MessageBoxButtons.YesNo,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;
			int i = comboBox1.SelectedIndex;
			if (i >= 0) {
				// Removed from both lists at the same index so they stay aligned.
				cutpars.RemoveAt(i);
				comboBox1.Items.RemoveAt(i);
				// After deleting the last entry, the selection moves to the new last one.
				if (i >= comboBox1.Items.Count) i--;
				if (i >= 0) comboBox1.SelectedIndex = i;
			}
		}
		/// <summary>
		/// Builds and shows a modal table with GuppyGUI; WrapCount 3 lays the labels out three to a
		/// row under the orifice, mixing tube and abrasive flow headers. Nothing in it is read
		/// back, and LockControls disables the button for locked sets.
		/// </summary>
		private void button5_Click(object sender, EventArgs e)
		{
			using (Dialog p = new Dialog("", new string[] { "YH\u00a0m%\u007fJ\u00a6C", "" })) {
				GuppyGUI.CompositeWidget root = p.Contents;
				root.WrapCount = 3;
				GuppyGUI.Label lOrifice = new GuppyGUI.Label(root, LTF.Orifice);
				GuppyGUI.Label lMixingTube = new GuppyGUI.Label(root, LTF.MixingTube);
				GuppyGUI.Label lAbrFlow = new GuppyGUI.Label(root, LTF.AbrasiveFlow);
				lOrifice.Align = GuppyGUI.LayoutAlign.Left;
				lMixingTube.Align = GuppyGUI.LayoutAlign.Left;
				lAbrFlow.Align = GuppyGUI.LayoutAlign.Left;
				new GuppyGUI.Fill(root);
				new GuppyGUI.Fill(root);
				new GuppyGUI.Fill(root);
				new GuppyGUI.Label(root, "9.l|P]c/gI\u00fc>\u00fcxx\u00fc]q");
				new GuppyGUI.Label(root, "^8\u007fq\u00eczt\u00fac\u00b7E\u00c1");
				new GuppyGUI.Label(root, "iG\u0058q\u00f8");
				new GuppyGUI.Label(root, "j~]|\u0081JN");
				new GuppyGUI.Label(root, "^8\u007fq\u00eczt\u00fac\u00b7E\u00c1");
				new GuppyGUI.Label(root, "5tQv\u00f9Vq\u00d8\u00ebL\u00a1M\u00ae4");
				new GuppyGUI.Label(root, "v\u007fQi\u00eey_s\u007f");
				new GuppyGUI.Label(root, "+\u0004ENGf=K\u00dc+\u00dd%");
				new GuppyGUI.Label(root, "\u00fddnLBY(O\u009e&");
				new GuppyGUI.Label(root, "/gI\u00fc>\u00fcxx");
				new GuppyGUI.Label(root, "+\u0004ENGf=K\u00dc+\u00dd%");
				new GuppyGUI.Label(root, "i=A\u00dd\u002d\u00d6i\u0091C\u00b1]\u009f");
				new GuppyGUI.Label(root, "+U>\u0063\u0010(O\u0018$S³P");
				new GuppyGUI.Label(root, "+\u0004ENGf=K\u00dc+\u00dd%");
				new GuppyGUI.Label(root, "\u00acs@n\u00b3_\u0092]");
				new GuppyGUI.Label(root, "\u00f0p\u006ezo_s\u00a0L\u009a)");
				new GuppyGUI.Label(root, "^s]K~V\u0083KH\u00e3i\u0002");
				new GuppyGUI.Label(root, "y1(\u00c3\u001a\u008f7T\u001d\u008eOv");
				new GuppyGUI.Label(root, "^izp]s@n\u0097\u00b5\u00deK");
				new GuppyGUI.Label(root, "^s]K~V\u0083KH\u00e3i\u0002");
				new GuppyGUI.Label(root, "y1(\u00c3\u001a\u008f7T\u001d\u008ecJ");
				new GuppyGUI.Label(root, "i9\u0009 ");
				new GuppyGUI.Label(root, "* \u00ae3#\u00bf}\u00feD%\u0007\u00b7");
				new GuppyGUI.Label(root, "");
				new GuppyGUI.Label(root, "");
				new GuppyGUI.Label(root, "");
				new GuppyGUI.Label(root, "");
				new GuppyGUI.Label(root, "");
				new GuppyGUI.Label(root, "");
				new GuppyGUI.Label(root, "");
				new GuppyGUI.Fill(root);
				p.ShowModal();
			}
		}
		private void AbrVal_Validated(object sender, EventArgs e)
		{
			// Changes the shared quality object on the machine, so every set using this quality
			// sees the new value, not only the selected one.
			mac.AWJAvailableQualities[AbrasiveQuality.SelectedIndex].Value = AbrVal.Value;
			Save();
		}
		/// <summary>
		/// Save recolours the tool diameter from checkBox2.
		/// </summary>
		private void checkBox2_CheckedChanged(object sender, System.EventArgs e)
		{
			Save();
		}
		/// <summary>
		/// Handles AWJAdditionalKerf's Validated event, so a kerf edit passes the same checks as a
		/// diameter edit.
		/// </summary>
		private void AWJBevelToolDiameter_Validated(object sender, EventArgs e)
		{
			ValidateKerf();
			Save();
		}
		private void ValidateKerf()
		{
			// Keeps the additional kerf no larger than the tool diameter, and keeps diameter minus
			// kerf no larger than MaxToolDiameter. For example, a diameter of 1.2 with a maximum
			// of 1.0 and a kerf of 0.1 raises the kerf to 0.2.
			if (AWJAdditionalKerf.Value > AWJToolDiameter.Value)
				AWJAdditionalKerf.Value = AWJToolDiameter.Value;
			else if (AWJToolDiameter.Value - AWJAdditionalKerf.Value > mac.MaxToolDiameter)
				AWJAdditionalKerf.Value = AWJToolDiameter.Value - mac.MaxToolDiameter;
		}
		protected override void Dispose(bool disposing){
			if(disposing && components != null){
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Designer layout: sizes, positions and texts mostly come from the form resources through
		/// ApplyResources. The edit controls' Validated events and the combos' SelectedIndexChanged
		/// events go to handlers that end in Save; button1 and button2 carry the OK and Cancel
		/// results, and Shown goes to the loading method.
		/// </summary>
		private void InitializeComponent(){
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CuttingParametersForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.AWJ = new System.Windows.Forms.TabPage();
            this.PressureAtNozzle = new DALVEREX.DORROTRA.UniLabel();
            this.PressureLoss = new DALVEREX.DORROTRA.UniLabel();
            this.label10 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.AWJAdditionalKerf = new DALVEREX.DORROTRA.UniEdit();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.PumpCapacity = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.WaterUsage = new System.Windows.Forms.Label();
            this.PumpUsage = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.AbrVal = new DALVEREX.DORROTRA.UniEdit();
            this.button5 = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.AWJPressure = new DALVEREX.DORROTRA.UniEdit();
            this.Orifice = new System.Windows.Forms.ComboBox();
            this.AbrasiveQuality = new System.Windows.Forms.ComboBox();
            this.AbrasiveFlow = new DALVEREX.DORROTRA.UniEdit();
            this.MixingTube = new System.Windows.Forms.ComboBox();
            this.AWJToolDiameter = new DALVEREX.DORROTRA.UniEdit();
            this.Water = new System.Windows.Forms.TabPage();
            this.WaterPressure = new DALVEREX.DORROTRA.UniEdit();
            this.WaterToolDiameter = new DALVEREX.DORROTRA.UniEdit();
            this.Plasma = new System.Windows.Forms.TabPage();
            this.PlasmaToolDiameter = new DALVEREX.DORROTRA.UniEdit();
            this.Gas = new System.Windows.Forms.TabPage();
            this.GasToolDiameter = new DALVEREX.DORROTRA.UniEdit();
            this.Laser = new System.Windows.Forms.TabPage();
            this.LaserToolDiameter = new DALVEREX.DORROTRA.UniEdit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.AWJ.SuspendLayout();
            this.Water.SuspendLayout();
            this.Plasma.SuspendLayout();
            this.Gas.SuspendLayout();
            this.Laser.SuspendLayout();
            this.SuspendLayout();
            // panel1
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // button2
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // button1
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // panel2
            this.panel2.Controls.Add(this.button3);
            this.panel2.Controls.Add(this.button4);
            this.panel2.Controls.Add(this.comboBox1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // button3
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // button4
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // comboBox1
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // tabControl1
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.AWJ);
            this.tabControl1.Controls.Add(this.Water);
            this.tabControl1.Controls.Add(this.Plasma);
            this.tabControl1.Controls.Add(this.Gas);
            this.tabControl1.Controls.Add(this.Laser);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // AWJ
            this.AWJ.Controls.Add(this.PressureAtNozzle);
            this.AWJ.Controls.Add(this.PressureLoss);
            this.AWJ.Controls.Add(this.label10);
            this.AWJ.Controls.Add(this.label8);
            this.AWJ.Controls.Add(this.AWJAdditionalKerf);
            this.AWJ.Controls.Add(this.checkBox2);
            this.AWJ.Controls.Add(this.PumpCapacity);
            this.AWJ.Controls.Add(this.label7);
            this.AWJ.Controls.Add(this.WaterUsage);
            this.AWJ.Controls.Add(this.PumpUsage);
            this.AWJ.Controls.Add(this.label5);
            this.AWJ.Controls.Add(this.label4);
            this.AWJ.Controls.Add(this.AbrVal);
            this.AWJ.Controls.Add(this.button5);
            this.AWJ.Controls.Add(this.checkBox1);
            this.AWJ.Controls.Add(this.label3);
            this.AWJ.Controls.Add(this.label1);
            this.AWJ.Controls.Add(this.label2);
            this.AWJ.Controls.Add(this.AWJPressure);
            this.AWJ.Controls.Add(this.Orifice);
            this.AWJ.Controls.Add(this.AbrasiveQuality);
            this.AWJ.Controls.Add(this.AbrasiveFlow);
            this.AWJ.Controls.Add(this.MixingTube);
            this.AWJ.Controls.Add(this.AWJToolDiameter);
            resources.ApplyResources(this.AWJ, "AWJ");
            this.AWJ.Name = "AWJ";
            this.AWJ.UseVisualStyleBackColor = true;
            // PressureAtNozzle
            resources.ApplyResources(this.PressureAtNozzle, "PressureAtNozzle");
            this.PressureAtNozzle.DecimalPlaces = 0;
            this.PressureAtNozzle.EditUnit = DALVEREX.DORROTRA.UnitType.Bar;
            this.PressureAtNozzle.EditValue = 0D;
            this.PressureAtNozzle.Name = "PressureAtNozzle";
            this.PressureAtNozzle.USDecimalPlaces = 0;
            this.PressureAtNozzle.USEditUnit = DALVEREX.DORROTRA.UnitType.PoundsPerSquareInch;
            // PressureLoss
            resources.ApplyResources(this.PressureLoss, "PressureLoss");
            this.PressureLoss.DecimalPlaces = 0;
            this.PressureLoss.EditUnit = DALVEREX.DORROTRA.UnitType.Bar;
            this.PressureLoss.EditValue = 0D;
            this.PressureLoss.Name = "PressureLoss";
            this.PressureLoss.USDecimalPlaces = 0;
            this.PressureLoss.USEditUnit = DALVEREX.DORROTRA.UnitType.PoundsPerSquareInch;
            // label10
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // label8
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // AWJAdditionalKerf
            this.AWJAdditionalKerf.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.AWJAdditionalKerf.EditValue = 0D;
            this.AWJAdditionalKerf.FixedDecimals = true;
            resources.ApplyResources(this.AWJAdditionalKerf, "AWJAdditionalKerf");
            this.AWJAdditionalKerf.MaxValue = 10D;
            this.AWJAdditionalKerf.MinValue = 0D;
            this.AWJAdditionalKerf.Name = "AWJAdditionalKerf";
            this.AWJAdditionalKerf.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJAdditionalKerf.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.AWJAdditionalKerf.Validated += new System.EventHandler(this.AWJBevelToolDiameter_Validated);
            // checkBox2
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // PumpCapacity
            resources.ApplyResources(this.PumpCapacity, "PumpCapacity");
            this.PumpCapacity.Name = "PumpCapacity";
            // label7
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // WaterUsage
            resources.ApplyResources(this.WaterUsage, "WaterUsage");
            this.WaterUsage.Name = "WaterUsage";
            // PumpUsage
            resources.ApplyResources(this.PumpUsage, "PumpUsage");
            this.PumpUsage.Name = "PumpUsage";
            // label5
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // label4
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // AbrVal
            this.AbrVal.DecimalPlaces = 2;
            this.AbrVal.EditValue = 0D;
            resources.ApplyResources(this.AbrVal, "AbrVal");
            this.AbrVal.FixedDecimals = true;
            this.AbrVal.MaxValue = 3D;
            this.AbrVal.MaxValueEnabled = true;
            this.AbrVal.MinValue = 0.1D;
            this.AbrVal.MinValueEnabled = true;
            this.AbrVal.Name = "AbrVal";
            this.AbrVal.TextBackColor = System.Drawing.SystemColors.Window;
            this.AbrVal.USDecimalPlaces = 2;
            this.AbrVal.Validated += new System.EventHandler(this.AbrVal_Validated);
            // button5
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // checkBox1
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // label3
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // AWJPressure
            this.AWJPressure.DecimalPlaces = 0;
            this.AWJPressure.EditUnit = DALVEREX.DORROTRA.UnitType.Bar;
            this.AWJPressure.EditValue = 0D;
            this.AWJPressure.FixedDecimals = true;
            resources.ApplyResources(this.AWJPressure, "AWJPressure");
            this.AWJPressure.MaxValueEnabled = true;
            this.AWJPressure.MinValue = 100D;
            this.AWJPressure.MinValueEnabled = true;
            this.AWJPressure.Name = "AWJPressure";
            this.AWJPressure.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJPressure.USDecimalPlaces = 0;
            this.AWJPressure.USEditUnit = DALVEREX.DORROTRA.UnitType.PoundsPerSquareInch;
            this.AWJPressure.Validated += new System.EventHandler(this.AWJPressure_Validated);
            // Orifice
            this.Orifice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Orifice.FormattingEnabled = true;
            resources.ApplyResources(this.Orifice, "Orifice");
            this.Orifice.Name = "Orifice";
            this.Orifice.SelectedIndexChanged += new System.EventHandler(this.Orifice_SelectedIndexChanged);
            // AbrasiveQuality
            this.AbrasiveQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AbrasiveQuality.FormattingEnabled = true;
            resources.ApplyResources(this.AbrasiveQuality, "AbrasiveQuality");
            this.AbrasiveQuality.Name = "AbrasiveQuality";
            this.AbrasiveQuality.SelectedIndexChanged += new System.EventHandler(this.AbrasiveQuality_SelectedIndexChanged);
            // AbrasiveFlow
            this.AbrasiveFlow.DecimalPlaces = 0;
            this.AbrasiveFlow.EditUnit = DALVEREX.DORROTRA.UnitType.Gram;
            this.AbrasiveFlow.EditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            this.AbrasiveFlow.EditValue = 0D;
            this.AbrasiveFlow.FixedDecimals = true;
            resources.ApplyResources(this.AbrasiveFlow, "AbrasiveFlow");
            this.AbrasiveFlow.MaxValue = 2000D;
            this.AbrasiveFlow.MaxValueEnabled = true;
            this.AbrasiveFlow.MinValue = 0D;
            this.AbrasiveFlow.MinValueEnabled = true;
            this.AbrasiveFlow.Name = "AbrasiveFlow";
            this.AbrasiveFlow.TextBackColor = System.Drawing.SystemColors.Window;
            this.AbrasiveFlow.USDecimalPlaces = 2;
            this.AbrasiveFlow.USEditUnit = DALVEREX.DORROTRA.UnitType.USPound;
            this.AbrasiveFlow.USEditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            this.AbrasiveFlow.Validated += new System.EventHandler(this.AbrasiveFlow_Validated);
            // MixingTube
            this.MixingTube.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MixingTube.FormattingEnabled = true;
            resources.ApplyResources(this.MixingTube, "MixingTube");
            this.MixingTube.Name = "MixingTube";
            this.MixingTube.SelectedIndexChanged += new System.EventHandler(this.MixingTube_SelectedIndexChanged);
            // AWJToolDiameter
            this.AWJToolDiameter.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.AWJToolDiameter.EditValue = 0D;
            this.AWJToolDiameter.FixedDecimals = true;
            resources.ApplyResources(this.AWJToolDiameter, "AWJToolDiameter");
            this.AWJToolDiameter.MaxValue = 10D;
            this.AWJToolDiameter.MaxValueEnabled = true;
            this.AWJToolDiameter.MinValue = 0D;
            this.AWJToolDiameter.MinValueEnabled = true;
            this.AWJToolDiameter.Name = "AWJToolDiameter";
            this.AWJToolDiameter.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJToolDiameter.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.AWJToolDiameter.Validated += new System.EventHandler(this.AWJToolDiameter_Validated);
            // Water
            this.Water.Controls.Add(this.WaterPressure);
            this.Water.Controls.Add(this.WaterToolDiameter);
            resources.ApplyResources(this.Water, "Water");
            this.Water.Name = "Water";
            this.Water.UseVisualStyleBackColor = true;
            // WaterPressure
            this.WaterPressure.DecimalPlaces = 0;
            this.WaterPressure.EditUnit = DALVEREX.DORROTRA.UnitType.Bar;
            this.WaterPressure.EditValue = 0D;
            this.WaterPressure.FixedDecimals = true;
            resources.ApplyResources(this.WaterPressure, "WaterPressure");
            this.WaterPressure.MaxValueEnabled = true;
            this.WaterPressure.MinValue = 100D;
            this.WaterPressure.MinValueEnabled = true;
            this.WaterPressure.Name = "WaterPressure";
            this.WaterPressure.TextBackColor = System.Drawing.SystemColors.Window;
            this.WaterPressure.USDecimalPlaces = 0;
            this.WaterPressure.USEditUnit = DALVEREX.DORROTRA.UnitType.PoundsPerSquareInch;
            this.WaterPressure.Validated += new System.EventHandler(this.WaterPressure_Validated);
            // WaterToolDiameter
            this.WaterToolDiameter.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.WaterToolDiameter.EditValue = 0D;
            this.WaterToolDiameter.FixedDecimals = true;
            resources.ApplyResources(this.WaterToolDiameter, "WaterToolDiameter");
            this.WaterToolDiameter.MaxValue = 10D;
            this.WaterToolDiameter.MaxValueEnabled = true;
            this.WaterToolDiameter.MinValue = 0D;
            this.WaterToolDiameter.MinValueEnabled = true;
            this.WaterToolDiameter.Name = "WaterToolDiameter";
            this.WaterToolDiameter.TextBackColor = System.Drawing.SystemColors.Window;
            this.WaterToolDiameter.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.WaterToolDiameter.Validated += new System.EventHandler(this.WaterToolDiameter_Validated);
            // Plasma
            this.Plasma.Controls.Add(this.PlasmaToolDiameter);
            resources.ApplyResources(this.Plasma, "Plasma");
            this.Plasma.Name = "Plasma";
            this.Plasma.UseVisualStyleBackColor = true;
            // PlasmaToolDiameter
            this.PlasmaToolDiameter.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.PlasmaToolDiameter.EditValue = 0D;
            this.PlasmaToolDiameter.FixedDecimals = true;
            resources.ApplyResources(this.PlasmaToolDiameter, "PlasmaToolDiameter");
            this.PlasmaToolDiameter.MaxValue = 10D;
            this.PlasmaToolDiameter.MaxValueEnabled = true;
            this.PlasmaToolDiameter.MinValue = 0D;
            this.PlasmaToolDiameter.MinValueEnabled = true;
            this.PlasmaToolDiameter.Name = "PlasmaToolDiameter";
            this.PlasmaToolDiameter.TextBackColor = System.Drawing.SystemColors.Window;
            this.PlasmaToolDiameter.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.PlasmaToolDiameter.Validated += new System.EventHandler(this.PlasmaToolDiameter_Validated);
            // Gas
            this.Gas.Controls.Add(this.GasToolDiameter);
            resources.ApplyResources(this.Gas, "Gas");
            this.Gas.Name = "Gas";
            this.Gas.UseVisualStyleBackColor = true;
            // GasToolDiameter
            this.GasToolDiameter.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.GasToolDiameter.EditValue = 0D;
            this.GasToolDiameter.FixedDecimals = true;
            resources.ApplyResources(this.GasToolDiameter, "GasToolDiameter");
            this.GasToolDiameter.MaxValue = 10D;
            this.GasToolDiameter.MaxValueEnabled = true;
            this.GasToolDiameter.MinValue = 0D;
            this.GasToolDiameter.MinValueEnabled = true;
            this.GasToolDiameter.Name = "GasToolDiameter";
            this.GasToolDiameter.TextBackColor = System.Drawing.SystemColors.Window;
            this.GasToolDiameter.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.GasToolDiameter.Validated += new System.EventHandler(this.GasToolDiameter_Validated);
            // Laser
            this.Laser.Controls.Add(this.LaserToolDiameter);
            resources.ApplyResources(this.Laser, "Laser");
            this.Laser.Name = "Laser";
            this.Laser.UseVisualStyleBackColor = true;
            // LaserToolDiameter
            this.LaserToolDiameter.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.LaserToolDiameter.EditValue = 0D;
            this.LaserToolDiameter.FixedDecimals = true;
            resources.ApplyResources(this.LaserToolDiameter, "LaserToolDiameter");
            this.LaserToolDiameter.MaxValue = 10D;
            this.LaserToolDiameter.MaxValueEnabled = true;
            this.LaserToolDiameter.MinValue = 0D;
            this.LaserToolDiameter.MinValueEnabled = true;
            this.LaserToolDiameter.Name = "LaserToolDiameter";
            this.LaserToolDiameter.TextBackColor = System.Drawing.SystemColors.Window;
            this.LaserToolDiameter.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.LaserToolDiameter.Validated += new System.EventHandler(this.LaserToolDiameter_Validated);
            // CuttingParametersForm
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CuttingParametersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.CuttingParametersForm_Shown);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.AWJ.ResumeLayout(false);
            this.AWJ.PerformLayout();
            this.Water.ResumeLayout(false);
            this.Plasma.ResumeLayout(false);
            this.Gas.ResumeLayout(false);
            this.Laser.ResumeLayout(false);
            this.ResumeLayout(false);
		}
	}
}
