using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The multi-head tool setup dialog: which of the 12 heads cut (a bit each, head 1 lowest) and
	/// the distance between neighbouring heads. Each button closes the dialog with its Action, so
	/// CommandToolSetup can work in the drawing and show the dialog again; Cancel leaves None.
	/// </summary>
	public class ToolSetupForm : Form
	{
		public const int Heads = 12;

		public UniEdit uniEdit1;
		private CheckBox[] heads = new CheckBox[Heads];
		private Label activeDist;
		private double activeToolDist;

		public ToolSetupAction Action { get; private set; }

		public ToolSetupForm(int mask, double dist)
		{
			Text = "Tool setup";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;

			for (int i = 0; i < Heads; i++)
			{
				heads[i] = new CheckBox() { Text = (i + 1).ToString(), Left = 8 + (i % 6) * 52, Top = 8 + (i / 6) * 24, Width = 48 };
				Controls.Add(heads[i]);
			}
			int y = 60;
			Controls.Add(new Label() { Text = "Distance", Left = 8, Top = y + 4, Width = 100 });
			uniEdit1 = new UniEdit() { Left = 112, Top = y, Width = 200 };
			Controls.Add(uniEdit1);
			y += 28;
			activeDist = new Label() { Left = 8, Top = y + 4, Width = 304 };
			Controls.Add(activeDist);
			y += 28;
			AddButton("Pick distance", ToolSetupAction.PickDistance, 8, y);
			AddButton("Pick active", ToolSetupAction.PickActiveDistance, 112, y);
			AddButton("Minimize", ToolSetupAction.MinimizeDistance, 216, y);
			y += 30;
			AddButton("Equal", ToolSetupAction.EqualDistance, 8, y);
			AddButton("From part", ToolSetupAction.PropertyPicker, 112, y);
			AddButton("Auto", ToolSetupAction.Auto, 216, y);
			y += 30;
			AddButton("Explode", ToolSetupAction.Explode, 8, y);
			AddButton("Apply", ToolSetupAction.Apply, 112, y);
			Button cancel = new Button() { Text = "Close", Left = 216, Top = y, Width = 100, DialogResult = DialogResult.Cancel };
			cancel.Click += delegate { Action = ToolSetupAction.None; };
			Controls.Add(cancel);
			CancelButton = cancel;
			ClientSize = new System.Drawing.Size(324, y + 36);

			SetData(dist, mask);
		}

		private void AddButton(string text, ToolSetupAction action, int x, int y)
		{
			Button b = new Button() { Text = text, Left = x, Top = y, Width = 100 };
			b.Click += delegate
			{
				Action = action;
				DialogResult = DialogResult.OK;
			};
			Controls.Add(b);
		}

		public void SetData(double dist, int mask)
		{
			for (int i = 0; i < Heads; i++)
				heads[i].Checked = (mask & (1 << i)) != 0;
			uniEdit1.Value = dist;
			SetActiveToolDist();
		}

		public void GetData(out double dist, out int mask)
		{
			dist = uniEdit1.Value;
			mask = 0;
			for (int i = 0; i < Heads; i++)
				if (heads[i].Checked) mask |= 1 << i;
		}

		/// <summary>
		/// The number of heads that cut, over which the usable sheet length is shared.
		/// </summary>
		public int ToolRange()
		{
			int n = 0;
			for (int i = 0; i < Heads; i++)
				if (heads[i].Checked) n++;
			return n;
		}

		/// <summary>
		/// Takes the distance in the edit as the active head distance.
		/// </summary>
		public void SetActiveToolDist()
		{
			activeToolDist = uniEdit1.Value;
			activeDist.Text = "Active distance: " + Format.RealToString(activeToolDist, 3, true);
		}

		/// <summary>
		/// Takes dist as the active head distance when the machine's head range allows it.
		/// </summary>
		public bool TrySetActiveToolDist(double dist)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			if (dist < mac.ToolMinDistance || dist > mac.ToolMaxDistance)
			{
				MessageBox.Show(this, "The distance is outside the machine's head range.");
				return false;
			}
			uniEdit1.Value = dist;
			SetActiveToolDist();
			return true;
		}
	}
}
