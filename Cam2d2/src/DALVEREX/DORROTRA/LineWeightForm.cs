/*
 * Shows a modal list of line weights and returns the user's pick. SelectLineWeight is the entry
 * point: it seeds the dialog with the current weight and shows it. On OK it writes the pick back
 * through the ref argument and stores the checkbox state in CoreAPI.SystemVariables.LineWeightOn.
 * The Load handler fills the list, and owner drawing renders each entry as a sample stroke
 * followed by its name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DALVEREX.DORROTRA
{
	public partial class LineWeightForm : Form
	{
		public static bool SelectLineWeight(ref LineWeightID lid, bool layermode)
		{
			using (LineWeightForm dlg = new LineWeightForm(layermode))
			{
				// Must be set before ShowDialog, because the Load handler reads selectedlwt to
				// preselect the matching entry.
				dlg.selectedlwt = lid;
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					lid = dlg.selectedlwt;
					CoreAPI.SystemVariables.LineWeightOn = dlg.LineWeightOn;
					return true;
				}
			}
			return false;
		}
		LineWeightID selectedlwt;
		private bool LayerMode;
		private LineWeightForm(bool layermode)
		{
			InitializeComponent();
			Translator.TranslateForm(this, true);
			cbLineWeight.Checked = CoreAPI.SystemVariables.LineWeightOn;
			LayerMode = layermode;
		}
		public bool LineWeightOn
		{
			get { return cbLineWeight.Checked; }
		}
		private void LineWeightForm_Shown(object sender, EventArgs e)
		{
		}
		private void LineWeightForm_Load(object sender, EventArgs e)
		{
			foreach (LineWeightID id in Enum.GetValues(typeof(LineWeightID)))
			{
				// In layer mode, ByLayer and ByBlock are left out of the list. Undefined is left
				// out in every mode.
				if (LayerMode && (id == LineWeightID.ByLayer || id == LineWeightID.ByBlock))
					continue;
				if (id == LineWeightID.Undefined)
					continue;
				listBox1.Items.Add(id);
			}
			listBox1.SelectedItem = selectedlwt;
		}

		private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			LineWeightID id = (LineWeightID)listBox1.Items[e.Index];
			// The baseline of the sample stroke sits 8 pixels above the item's bottom edge. For
			// example, Top 20 and Height 16 give 28.
			int top = e.Bounds.Top + e.Bounds.Height - 8;
			Color penclr = ((e.State & DrawItemState.Selected) != 0) ? SystemColors.HighlightText : listBox1.ForeColor;
			// WidthTable is indexed by the enum's integer value. The sample is drawn between
			// Left+2 and Left+34, and the text starts at Left+36, just past it.
			CoreUtil.DrawLWTScaleImage(e.Graphics, penclr, LineWeight.WidthTable[(int)id],
											   e.Bounds.Left + 2, e.Bounds.Left + 34, top);
			String s = LineWeight.LineWeightName(id);
			SizeF size = e.Graphics.MeasureString(s, listBox1.Font);
			SolidBrush strbrush = new SolidBrush(penclr);
			e.Graphics.DrawString(s, listBox1.Font, strbrush, e.Bounds.Left + 36, e.Bounds.Top + (e.Bounds.Height / 2) - (size.Height / 2));
			strbrush.Dispose();
		}
		private void button1_Click(object sender, EventArgs e)
		{
			// With nothing selected, the dialog stays open and DialogResult is not set.
			if (listBox1.SelectedItem == null)
				return;
			selectedlwt = (LineWeightID)listBox1.SelectedItem;
			DialogResult = DialogResult.OK;
		}

		private void listBox1_DoubleClick(object sender, EventArgs e)
		{
			button1_Click(sender, e);
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// OK is enabled only when exactly one item is selected.
			button1.Enabled = listBox1.SelectedIndices.Count == 1;
		}
	}
}
