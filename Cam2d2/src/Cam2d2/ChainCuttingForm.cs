/*
 * Shows a small modal dialog with a quality combo that starts at Medium and exposes the selection
 * through Quality. OK and Cancel set the dialog result, and Enter and Escape trigger them through
 * AcceptButton and CancelButton.
 */
using System.Windows.Forms;

namespace Cam2d2
{
	/// <summary>
	/// Asks for the quality the chain cutting command cuts with.
	/// </summary>
	public class ChainCuttingForm : Form
	{
		private QualityCombo qualityCombo1;

		public ChainCuttingForm()
		{
			Text = "Chain cutting";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(224, 76);

			qualityCombo1 = new QualityCombo() { Left = 8, Top = 8, Width = 208 };
			qualityCombo1.SelectedQuality = Quality.Medium;
			Button ok = new Button() { Text = "OK", Left = 56, Top = 44, Width = 75, DialogResult = DialogResult.OK };
			Button cancel = new Button() { Text = "Cancel", Left = 141, Top = 44, Width = 75, DialogResult = DialogResult.Cancel };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { qualityCombo1, ok, cancel });
		}

		public Quality Quality
		{
			// Reads the combo directly, so it returns the selection even after Cancel.
			get { return qualityCombo1.SelectedQuality; }
		}
	}
}
