/*
 * Lets the user tick parts from a list while a black panel previews the selected part's shape.
 * Apply shows the dialog only for a non-empty list and returns true when OK closes it. Load copies
 * the list into the checkboxes, and the OK click clears and refills that same list object, so the
 * caller sees the new ticks through its own reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace NestCNSMelbelia
{
	public partial class AddPartsToGroupForm : Form
	{
		private List<Pair<PartProperties, bool>> parts;

		/// <summary>
		/// While set, ItemCheck puts back the current value, so the tick does not change; MouseUp
		/// clears it again.
		/// </summary>
		private bool ignoreCheck;

		private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (ignoreCheck)
			{
				e.NewValue = e.CurrentValue;
			}
		}

		private void checkedListBox1_MouseClick(object sender, MouseEventArgs e)
		{
			// A click with X past the checkbox width sets the flag; for example, X = 40 with a
			// 13-pixel box sets it, and X = 5 leaves it false.
			ignoreCheck = e.X > SystemInformation.MenuCheckSize.Width;
		}

		private void checkedListBox1_MouseUp(object sender, MouseEventArgs e)
		{
			ignoreCheck = false;
		}

		public AddPartsToGroupForm(List<Pair<PartProperties, bool>> parts)
		{
			InitializeComponent();
			this.parts = parts;
		}

		public static bool Apply(List<Pair<PartProperties, bool>> parts)
		{
			if (parts.Count > 0)
			{
				using (AddPartsToGroupForm addPartsToGroupForm = new AddPartsToGroupForm(parts))
				{
					if (addPartsToGroupForm.ShowDialog() == DialogResult.OK)
					{
						return true;
					}
				}
			}
			return false;
		}

		private void checkedListBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Repaints the preview whenever the selection moves.
			panel5.Invalidate();
		}

		private void AddPartsToGroupForm_Load(object sender, EventArgs e)
		{
			foreach (Pair<PartProperties, bool> part in parts)
			{
				checkedListBox1.Items.Add(part.First, part.Second);
			}
			if (checkedListBox1.Items.Count > 0)
			{
				// Selecting the first item gives the preview something to draw straight away.
				checkedListBox1.SelectedIndex = 0;
			}
		}

		private void panel5_Paint(object sender, PaintEventArgs e)
		{
			PartProperties partProperties = null;
			if (checkedListBox1.SelectedIndex >= 0)
			{
				partProperties = (checkedListBox1.SelectedItem as PartProperties);
			}
			using (PainterGDIPlus painterGDIPlus = new PainterGDIPlus(panel5))
			{
				painterGDIPlus.Clear(0);
				if (partProperties != null)
				{
					// Builds a matrix that fits the part's extents into the panel's client area,
					// passing 5 to CalcFit.
					Matrix2d m = Calc.CalcFit(new Extents2d(0.0, 0.0, (double)panel5.ClientSize.Width, (double)panel5.ClientSize.Height), 5, partProperties.geometry.Extents);
					painterGDIPlus.Transform = new Transform2(m.m00, m.m10, m.m01, m.m11, m.m02, m.m12);
					painterGDIPlus.Color = ColorUtil.ColorToRGB(partProperties.Color);
					painterGDIPlus.FillPathT(partProperties.path);
					painterGDIPlus.Color = 16776960;
					painterGDIPlus.DrawPathT(partProperties.path);
				}
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// The list is rebuilt in list-box order, one entry per item, with its current checked
			// state.
			parts.Clear();
			for (int i = 0; i < checkedListBox1.Items.Count; i++)
			{
				parts.Add(new Pair<PartProperties, bool>(checkedListBox1.Items[i] as PartProperties, checkedListBox1.GetItemChecked(i)));
			}
		}
	}
}
