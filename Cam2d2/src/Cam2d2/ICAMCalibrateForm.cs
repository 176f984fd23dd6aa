using System;
using System.IO;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using CaldeRo;

namespace Cam2d2
{
	/// <summary>
	/// The camera calibration dialog: the camera (ID or IP, name), the calibration jig (points
	/// across and up, its size and thickness, the lens distance) and the actions of
	/// CommandICAMCalibrate. A calibration saved for the camera ID is loaded when the ID is left.
	/// Popup shows it and returns the chosen action's key, or an empty string for Cancel.
	/// </summary>
	public class ICAMCalibrateForm : Form
	{
		public const string PickPointsAction = "b286ab99-33a3-4c82-8b04-eb2115c80496";
		public const string InsertImageAction = "a596a9f7-36d6-4e9a-b6ab-f3acbd6bff25";
		public const string InsertCalibratedImageAction = "2fefa839-4cb7-43dc-88c2-f99c9e87e48d";
		public const string FinalizeAction = "86b20b83-83d7-459e-ba0f-047efa3116b6";

		private TextBox tbID, tbName;
		private NumericUpDown nuX, nuY;
		private UniEdit ueXLength, ueYLength, ueJig, ueLens;
		private string action = "";

		/// <summary>
		/// The calibration the fields describe; its picked points are kept while the jig stays the
		/// same.
		/// </summary>
		public CameraCalibration CurrentCalibration { get; private set; }

		public ICAMCalibrateForm()
		{
			Text = "Camera calibration";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;

			int y = 8;
			tbID = new TextBox() { Left = 140, Top = y, Width = 180 };
			tbID.Leave += delegate { LoadSaved(); };
			AddRow("Camera ID or IP", tbID, ref y);
			tbName = new TextBox() { Left = 140, Top = y, Width = 180 };
			AddRow("Name", tbName, ref y);
			nuX = new NumericUpDown() { Left = 140, Top = y, Width = 180, Minimum = 2, Maximum = 100, Value = 5 };
			AddRow("Points across", nuX, ref y);
			nuY = new NumericUpDown() { Left = 140, Top = y, Width = 180, Minimum = 2, Maximum = 100, Value = 5 };
			AddRow("Points up", nuY, ref y);
			ueXLength = new UniEdit() { Left = 140, Top = y, Width = 180, Value = 400 };
			AddRow("Jig width", ueXLength, ref y);
			ueYLength = new UniEdit() { Left = 140, Top = y, Width = 180, Value = 400 };
			AddRow("Jig height", ueYLength, ref y);
			ueJig = new UniEdit() { Left = 140, Top = y, Width = 180, Value = 0 };
			AddRow("Jig thickness", ueJig, ref y);
			ueLens = new UniEdit() { Left = 140, Top = y, Width = 180, Value = 1000 };
			AddRow("Lens distance", ueLens, ref y);

			y += 8;
			AddButton("Pick points", PickPointsAction, 8, y);
			AddButton("Insert image", InsertImageAction, 112, y);
			AddButton("Calibrated image", InsertCalibratedImageAction, 216, y);
			y += 32;
			AddButton("Finalize", FinalizeAction, 112, y);
			Button cancel = new Button() { Text = "Cancel", Left = 216, Top = y, Width = 100, DialogResult = DialogResult.Cancel };
			Controls.Add(cancel);
			CancelButton = cancel;
			ClientSize = new System.Drawing.Size(330, y + 36);
		}

		private void AddRow(string label, Control c, ref int y)
		{
			Controls.Add(new Label() { Text = label, Left = 8, Top = y + 4, Width = 128 });
			Controls.Add(c);
			y += 28;
		}

		private void AddButton(string text, string key, int x, int y)
		{
			Button b = new Button() { Text = text, Left = x, Top = y, Width = 100 };
			b.Click += delegate
			{
				if (tbID.Text.Trim().Length == 0)
				{
					MessageBox.Show(this, "Enter the camera ID or IP.");
					return;
				}
				Apply();
				action = key;
				DialogResult = DialogResult.OK;
			};
			Controls.Add(b);
		}

		/// <summary>
		/// Fills the fields from the calibration saved for the camera ID, if there is one.
		/// </summary>
		private void LoadSaved()
		{
			string id = tbID.Text.Trim();
			if (id.Length == 0 || (CurrentCalibration != null && CurrentCalibration.ID == id)) return;
			string file = CommandICAMCalibrate.SuggestedCalibrationFileName(id);
			if (!File.Exists(file)) return;
			CameraCalibration c;
			try { c = CameraCalibration.Load(file); }
			catch { return; }
			if (c == null) return;
			CurrentCalibration = c;
			tbName.Text = c.DisplayName;
			nuX.Value = c.XPoints;
			nuY.Value = c.YPoints;
			ueXLength.Value = c.XLength;
			ueYLength.Value = c.YLength;
			ueJig.Value = c.JigThickness;
			ueLens.Value = c.LensDistance;
		}

		/// <summary>
		/// Makes CurrentCalibration match the fields; a new jig grid starts without points.
		/// </summary>
		private void Apply()
		{
			string id = tbID.Text.Trim();
			CameraCalibration c = CurrentCalibration;
			if (c == null || c.ID != id || c.XPoints != (int)nuX.Value || c.YPoints != (int)nuY.Value)
			{
				CurrentCalibration = new CameraCalibration(id, tbName.Text, (int)nuX.Value, (int)nuY.Value,
					ueXLength.Value, ueYLength.Value, ueJig.Value, ueLens.Value);
				return;
			}
			c.DisplayName = tbName.Text;
			c.XLength = ueXLength.Value;
			c.YLength = ueYLength.Value;
			c.JigThickness = ueJig.Value;
			c.LensDistance = ueLens.Value;
		}

		/// <summary>
		/// Shows the dialog and returns the action chosen, or "" when it was cancelled.
		/// </summary>
		public string Popup()
		{
			action = "";
			return ShowDialog() == DialogResult.OK ? action : "";
		}
	}
}
