using System;

namespace Cam2d2
{
	/// <summary>
	/// Asks for a fixed tool vector by two angles in degrees: its tilt from the Z axis and the
	/// direction of that tilt in the XY plane, measured from the X axis.
	/// </summary>
	public class AngleDirVectorForm : System.Windows.Forms.Form
	{
		System.Windows.Forms.NumericUpDown tilt = new System.Windows.Forms.NumericUpDown { Left = 120, Top = 12, Width = 90, Minimum = -180, Maximum = 180, DecimalPlaces = 2 };
		System.Windows.Forms.NumericUpDown direction = new System.Windows.Forms.NumericUpDown { Left = 120, Top = 42, Width = 90, Minimum = -360, Maximum = 360, DecimalPlaces = 2 };

		public AngleDirVectorForm()
		{
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new System.Drawing.Size(224, 110);
			var ok = new System.Windows.Forms.Button { Left = 40, Top = 76, Width = 80, DialogResult = System.Windows.Forms.DialogResult.OK, Text = "OK" };
			var cancel = new System.Windows.Forms.Button { Left = 130, Top = 76, Width = 80, DialogResult = System.Windows.Forms.DialogResult.Cancel, Text = "Cancel" };
			Controls.Add(new System.Windows.Forms.Label { Left = 8, Top = 14, Width = 110, Text = "Tilt (°)" });
			Controls.Add(new System.Windows.Forms.Label { Left = 8, Top = 44, Width = 110, Text = "Direction (°)" });
			Controls.AddRange(new System.Windows.Forms.Control[] { tilt, direction, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// The unit vector the dialog gives; null when it is cancelled.
		/// </summary>
		public static DALVEREX.Genamo.Vector3d GetFixedVector()
		{
			using (AngleDirVectorForm f = new AngleDirVectorForm())
			{
				if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return null;
				double a = (double)f.tilt.Value * Math.PI / 180.0, d = (double)f.direction.Value * Math.PI / 180.0;
				return new DALVEREX.Genamo.Vector3d(Math.Sin(a) * Math.Cos(d), Math.Sin(a) * Math.Sin(d), Math.Cos(a));
			}
		}
	}
}
