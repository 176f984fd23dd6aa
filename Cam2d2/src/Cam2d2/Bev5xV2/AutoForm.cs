/*
 * Builds the settings dialog in code and returns the chosen values through Apply. The values live
 * in private static fields, so each dialog starts from what was last accepted in this process, and
 * Apply returns them even after Cancel. The constructor adds one labelled control per row, in call
 * order, then places OK and Cancel under the last row.
 */
using System;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// The settings of the automatic toolpaths: piercing, the qualities of outer and inner
	/// contours, tilted piercing, lead lengths, overcut, which contours to cut and whether to
	/// keep the cuts ruled. The values are kept for the next time.
	/// </summary>
	public class AutoForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Which contours the automatic toolpaths cut.
		/// </summary>
		public enum Wanted { All, External, Internal }

		/// <summary>
		/// These are the defaults for the first dialog of the process; they change only when Apply
		/// sees OK, and they are kept in memory only.
		/// </summary>
		static PiercingType piercing = PiercingType.Stationary;
		static Quality quality = Quality.Medium, qualityInternal = Quality.Medium;
		static bool tilted, ruled;
		static double leadin = 5, leadout = 2, overcut = 0;
		static Wanted contours = Wanted.All;

		System.Windows.Forms.ComboBox cPiercing, cQuality, cQualityInternal, cContours;
		System.Windows.Forms.CheckBox cTilted, cRuled;
		System.Windows.Forms.NumericUpDown nLeadin, nLeadout, nOvercut;
		/// <summary>
		/// This is the next free row. Each Add method puts its control at y = 12 + row*28 and then
		/// increments row, so controls stack 28 pixels apart in call order.
		/// </summary>
		int row;

		AutoForm()
		{
			Text = DALVEREX.DORROTRA.LTF.Auto;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			cPiercing = AddCombo(DALVEREX.DORROTRA.LTF.Piercing, Enum.GetValues(typeof(PiercingType)), piercing);
			cQuality = AddCombo(DALVEREX.DORROTRA.LTF.Quality + " " + DALVEREX.DORROTRA.LTF.External, Enum.GetValues(typeof(Quality)), quality);
			cQualityInternal = AddCombo(DALVEREX.DORROTRA.LTF.Quality + " " + DALVEREX.DORROTRA.LTF.Internal, Enum.GetValues(typeof(Quality)), qualityInternal);
			cTilted = AddCheck(DALVEREX.DORROTRA.LTF.Tilt + " " + DALVEREX.DORROTRA.LTF.Piercing, tilted);
			nLeadin = AddNumber(DALVEREX.DORROTRA.LTF.SpecifyLeadin, leadin);
			nLeadout = AddNumber(DALVEREX.DORROTRA.LTF.SpecifyLeadout, leadout);
			nOvercut = AddNumber(DALVEREX.DORROTRA.LTF.OvercutUnit, overcut);
			cContours = AddCombo(DALVEREX.DORROTRA.LTF.Contours, Enum.GetValues(typeof(Wanted)), contours);
			cRuled = AddCheck(DALVEREX.DORROTRA.LTF.Ruled, ruled);
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button();
			ok.Text = DALVEREX.DORROTRA.LTF.OK;
			ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			// After nine controls row is 9, so the buttons sit at y = 12 + 9*28 = 264 and the
			// client area is 50 + 9*28 = 302 pixels high.
			ok.SetBounds(110, 12 + row * 28, 75, 26);
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button();
			cancel.Text = DALVEREX.DORROTRA.LTF.Cancel;
			cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancel.SetBounds(195, 12 + row * 28, 75, 26);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new System.Drawing.Size(290, 50 + row * 28);
		}

		/// <summary>
		/// This does not advance row, so the control added next shares the row, with its box 3
		/// pixels above the label's top.
		/// </summary>
		void AddLabel(string text)
		{
			System.Windows.Forms.Label l = new System.Windows.Forms.Label();
			l.Text = text;
			l.SetBounds(10, 15 + row * 28, 130, 20);
			Controls.Add(l);
		}

		System.Windows.Forms.ComboBox AddCombo(string text, Array values, object value)
		{
			AddLabel(text);
			System.Windows.Forms.ComboBox c = new System.Windows.Forms.ComboBox();
			c.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			foreach (object v in values)
				c.Items.Add(v);
			// value is one of the same enum's values, and boxed enums compare by value, so it
			// matches an item and the list always has a selection.
			c.SelectedItem = value;
			c.SetBounds(145, 12 + row++ * 28, 130, 24);
			Controls.Add(c);
			return c;
		}

		System.Windows.Forms.CheckBox AddCheck(string text, bool value)
		{
			AddLabel(text);
			System.Windows.Forms.CheckBox c = new System.Windows.Forms.CheckBox();
			c.Checked = value;
			c.SetBounds(145, 12 + row++ * 28, 130, 24);
			Controls.Add(c);
			return c;
		}

		System.Windows.Forms.NumericUpDown AddNumber(string text, double value)
		{
			AddLabel(text);
			System.Windows.Forms.NumericUpDown n = new System.Windows.Forms.NumericUpDown();
			n.DecimalPlaces = 2;
			n.Maximum = 10000;
			// NumericUpDown throws if Value lies outside 0..10000. The stored values start inside
			// that range and change only from this control's own Value, so they stay inside.
			n.Value = (decimal)value;
			n.SetBounds(145, 12 + row++ * 28, 130, 24);
			Controls.Add(n);
			return n;
		}

		/// <summary>
		/// Shows the settings; false when the user cancels (the outputs then hold the last
		/// accepted values).
		/// </summary>
		public static bool Apply(out PiercingType Piercing, out Quality Quality, out Quality QualityInternal, out bool TiltedPiercing,
			out double LeadinLength, out double LeadoutLength, out double Overcut, out int ContourMode, out bool Ruled)
		{
			bool ok;
			using (AutoForm f = new AutoForm())
			{
				ok = f.ShowDialog() == System.Windows.Forms.DialogResult.OK;
				if (ok)
				{
					// The casts unbox the selected items; a DropDownList cannot be emptied by
					// typing, so the selection set in the constructor is still there.
					piercing = (PiercingType)f.cPiercing.SelectedItem;
					quality = (Quality)f.cQuality.SelectedItem;
					qualityInternal = (Quality)f.cQualityInternal.SelectedItem;
					tilted = f.cTilted.Checked;
					leadin = (double)f.nLeadin.Value;
					leadout = (double)f.nLeadout.Value;
					overcut = (double)f.nOvercut.Value;
					contours = (Wanted)f.cContours.SelectedItem;
					ruled = f.cRuled.Checked;
				}
			}
			Piercing = piercing;
			Quality = quality;
			QualityInternal = qualityInternal;
			TiltedPiercing = tilted;
			LeadinLength = leadin;
			LeadoutLength = leadout;
			Overcut = overcut;
			// The cast gives the declaration position in Wanted: All 0, External 1, Internal 2.
			ContourMode = (int)contours;
			Ruled = ruled;
			return ok;
		}
	}
}
