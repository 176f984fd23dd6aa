using System;
using System.Windows.Forms;

namespace Cam2d2
{
	/// <summary>
	/// The non-modal panel of the cut order command. Each button sets Action and hides the panel,
	/// which ends the command's input step; the command carries out the action and shows the panel
	/// again. Closing it cancels.
	/// </summary>
	public class CutorderForm : Form
	{
		public EntityCutOrder cutorder;
		public CutOrderFormAction Action = CutOrderFormAction.None;
		/// <summary>
		/// The sort method, by the index CommandCutorder reads: closest, zigzag, left to right,
		/// right to left, created order, manual, spread, up, down, right to left special.
		/// </summary>
		public ComboBox SortCombo;
		public CheckBox ToolOptimization;
		/// <summary>
		/// The nodes of the cut order, in order; the rapid and detach actions take the selected
		/// index.
		/// </summary>
		public ListBox listBox1;

		public CutorderForm(CommandCutorder command)
		{
			Text = "Cut order";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			StartPosition = FormStartPosition.Manual;
			ClientSize = new System.Drawing.Size(300, 400);

			SortCombo = new ComboBox() { Left = 8, Top = 8, Width = 284, DropDownStyle = ComboBoxStyle.DropDownList };
			SortCombo.Items.AddRange(new object[] { "Closest", "Zigzag", "Left to right", "Right to left", "Created order", "Manual", "Spread", "Bottom to top", "Top to bottom", "Right to left (special)" });
			SortCombo.SelectedIndex = 0;
			ToolOptimization = new CheckBox() { Text = "Tool optimization", Left = 8, Top = 36, Width = 284 };
			listBox1 = new ListBox() { Left = 8, Top = 62, Width = 180, Height = 330 };
			Controls.AddRange(new Control[] { SortCombo, ToolOptimization, listBox1 });

			AddButton("Add cuttings", CutOrderFormAction.AddCuttings, 0);
			AddButton("Resort", CutOrderFormAction.Resort, 1);
			AddButton("Add rapids", CutOrderFormAction.AddRapids, 2);
			AddButton("Start rapids", CutOrderFormAction.AddStartRapids, 3);
			AddButton("Redefine rapid", CutOrderFormAction.RedefineRapid, 4);
			AddButton("Detach", CutOrderFormAction.Detach, 5);
			AddButton("Tip-up avoidance", CutOrderFormAction.TipupAvoidance, 6);
			AddButton("Stop", CutOrderFormAction.Stop, 7);
			AddButton("Zero point", CutOrderFormAction.ZeroPoint, 8);
			AddButton("Done", CutOrderFormAction.Done, 10);

			VisibleChanged += CutorderForm_VisibleChanged;
			FormClosing += CutorderForm_FormClosing;
		}

		private void AddButton(string text, CutOrderFormAction action, int row)
		{
			Button b = new Button() { Text = text, Left = 196, Top = 62 + row * 30, Width = 96 };
			b.Click += delegate
			{
				Action = action;
				Visible = false;
			};
			Controls.Add(b);
		}

		/// <summary>
		/// Each time the panel is shown, the list is filled again from the current cut order.
		/// </summary>
		private void CutorderForm_VisibleChanged(object sender, EventArgs e)
		{
			if (!Visible)
				return;
			Action = CutOrderFormAction.None;
			int sel = listBox1.SelectedIndex;
			listBox1.Items.Clear();
			if (cutorder != null)
			{
				foreach (CutOrderNode n in cutorder.Nodes)
					listBox1.Items.Add(n);
			}
			if (sel < listBox1.Items.Count)
				listBox1.SelectedIndex = sel;
		}

		/// <summary>
		/// Closing by the user cancels the command.
		/// </summary>
		private void CutorderForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				Action = CutOrderFormAction.Cancel;
				DialogResult = DialogResult.Cancel;
			}
		}
	}
}
