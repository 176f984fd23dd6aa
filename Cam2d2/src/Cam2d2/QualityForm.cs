using System.Windows.Forms;

namespace Cam2d2
{
	/// <summary>
	/// The quality command's dialog: a quality and the way to apply it. Each action button closes
	/// the dialog with OK and sets Action; the command applies it and shows the dialog again until
	/// it is closed.
	/// </summary>
	internal class QualityForm : Form
	{
		public QualityFormAction Action = QualityFormAction.None;
		private QualityCombo qualityCombo1;

		public QualityForm(Machine2 mac)
		{
			Text = "Quality";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(224, 338);

			qualityCombo1 = new QualityCombo() { Left = 8, Top = 8, Width = 208 };
			qualityCombo1.SelectedQuality = Quality.Medium;
			Controls.Add(qualityCombo1);

			AddButton("Paint", QualityFormAction.Paint, 0);
			AddButton("Paint lead", QualityFormAction.PaintLead, 1);
			AddButton("Fence", QualityFormAction.Fence, 2);
			AddButton("Whole part", QualityFormAction.OnPart, 3);
			AddButton("Other parts", QualityFormAction.OtherParts, 4);
			AddButton("Inside object", QualityFormAction.InObject, 5);
			AddButton("Holes", QualityFormAction.Holes, 6);
			AddButton("Filter", QualityFormAction.Filter, 7);
			AddButton("Clone", QualityFormAction.Clone, 8);

			Button close = new Button() { Text = "Close", Left = 8, Top = 308, Width = 208, DialogResult = DialogResult.Cancel };
			CancelButton = close;
			Controls.Add(close);
		}

		private void AddButton(string text, QualityFormAction action, int row)
		{
			Button b = new Button() { Text = text, Left = 8, Top = 40 + row * 29, Width = 208 };
			b.Click += delegate
			{
				Action = action;
				DialogResult = DialogResult.OK;
			};
			Controls.Add(b);
		}

		public Quality SelectedQuality
		{
			get { return qualityCombo1.SelectedQuality; }
		}
	}
}
