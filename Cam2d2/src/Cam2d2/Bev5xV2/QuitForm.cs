namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Asks how leaving the editor treats the edited part: QuitMode 0 replaces the existing
	/// parts, 1 adds a new part, 2 only closes the editor.
	/// </summary>
	public class QuitForm : System.Windows.Forms.Form
	{
		public int QuitMode;

		public QuitForm()
		{
			Text = DALVEREX.DORROTRA.LTF.Close;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new System.Drawing.Size(330, 50);
			string[] captions = { DALVEREX.DORROTRA.LTF.Replace, DALVEREX.DORROTRA.LTF.New, DALVEREX.DORROTRA.LTF.Close };
			for (int i = 0; i < captions.Length; i++)
			{
				int mode = i;
				System.Windows.Forms.Button b = new System.Windows.Forms.Button();
				b.Text = captions[i];
				b.SetBounds(10 + i * 80, 12, 75, 26);
				b.Click += delegate { QuitMode = mode; DialogResult = System.Windows.Forms.DialogResult.OK; };
				Controls.Add(b);
			}
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button();
			cancel.Text = DALVEREX.DORROTRA.LTF.Cancel;
			cancel.SetBounds(250, 12, 75, 26);
			cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Controls.Add(cancel);
			CancelButton = cancel;
		}
	}
}
