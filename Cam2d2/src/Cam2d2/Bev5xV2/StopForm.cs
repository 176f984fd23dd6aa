/*
 * EditStop shows a fixed-size modal dialog, filled in with the stop's name, its conditional flag
 * and a label for its position. It copies the edited values back through the ref parameters only
 * when OK or Remove closed it. Cancel, Escape or closing the window leaves the inputs unchanged
 * and cmd 0.
 */
namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Edits one stop of a rapid move: its name and whether it is conditional. cmd comes back 1
	/// to set the stop active, 2 to clear it (offered only on a stop that is active), 0 to leave
	/// it as it was.
	/// </summary>
	public class StopForm : System.Windows.Forms.Form
	{
		System.Windows.Forms.TextBox name = new System.Windows.Forms.TextBox { Left = 8, Top = 30, Width = 250 };
		System.Windows.Forms.CheckBox conditional = new System.Windows.Forms.CheckBox { Left = 8, Top = 58, Width = 250, Text = "Conditional" };
		System.Windows.Forms.Button set = new System.Windows.Forms.Button { Left = 8, Top = 90, Width = 80, Text = "OK" };
		System.Windows.Forms.Button clear = new System.Windows.Forms.Button { Left = 93, Top = 90, Width = 80, Text = "Remove" };
		System.Windows.Forms.Button cancel = new System.Windows.Forms.Button { Left = 178, Top = 90, Width = 80, Text = "Cancel", DialogResult = System.Windows.Forms.DialogResult.Cancel };
		/// <summary>
		/// Stays 0 unless OK or Remove is clicked; EditStop reads it after the dialog closes.
		/// </summary>
		int cmd;

		StopForm(string stopname, bool cond, devDept.Geometry.Point3D position, bool inactive)
		{
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new System.Drawing.Size(266, 124);
			// A null position gives an empty label instead of a call on null.
			Controls.Add(new System.Windows.Forms.Label { Left = 8, Top = 8, Width = 250, Text = position == null ? string.Empty : position.ToString() });
			name.Text = stopname;
			conditional.Checked = cond;
			clear.Enabled = !inactive;
			// Setting DialogResult closes the modal dialog; Cancel needs no handler because its
			// own DialogResult does this.
			set.Click += (s, e) => { cmd = 1; DialogResult = System.Windows.Forms.DialogResult.OK; };
			clear.Click += (s, e) => { cmd = 2; DialogResult = System.Windows.Forms.DialogResult.OK; };
			Controls.AddRange(new System.Windows.Forms.Control[] { name, conditional, set, clear, cancel });
			// Enter acts as OK and Escape as Cancel.
			AcceptButton = set;
			CancelButton = cancel;
		}

		public static void EditStop(ref string name, ref bool conditional, devDept.Geometry.Point3D position, bool inactive, out int cmd)
		{
			using (StopForm f = new StopForm(name, conditional, position, inactive))
			{
				// Set before the early return, since an out parameter must be assigned on every
				// path.
				cmd = 0;
				if (f.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				// Read before the using block disposes the form; Remove also returns the edited
				// name and flag.
				cmd = f.cmd;
				name = f.name.Text;
				conditional = f.conditional.Checked;
			}
		}
	}
}
