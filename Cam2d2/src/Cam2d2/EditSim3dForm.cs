using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Edits the definition of a simulated head (its axes, tilts and units) in a property grid and
	/// saves it back to its file on OK. A missing file starts from an empty definition.
	/// </summary>
	internal static class EditSim3dForm
	{
		public static void Apply(string file, bool noAngleInterpolation)
		{
			HeadDefinition h = new HeadDefinition();
			h.Load(file);
			using (System.Windows.Forms.Form f = new System.Windows.Forms.Form())
			{
				f.Text = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(file));
				f.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				f.ClientSize = new System.Drawing.Size(420, 520);
				System.Windows.Forms.PropertyGrid grid = new System.Windows.Forms.PropertyGrid { Dock = System.Windows.Forms.DockStyle.Fill, SelectedObject = h };
				System.Windows.Forms.FlowLayoutPanel buttons = new System.Windows.Forms.FlowLayoutPanel
				{
					FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft,
					Dock = System.Windows.Forms.DockStyle.Bottom,
					AutoSize = true
				};
				System.Windows.Forms.Button cancel = new System.Windows.Forms.Button { Text = LTF.Cancel, DialogResult = System.Windows.Forms.DialogResult.Cancel };
				System.Windows.Forms.Button ok = new System.Windows.Forms.Button { Text = LTF.OK, DialogResult = System.Windows.Forms.DialogResult.OK };
				buttons.Controls.Add(cancel);
				buttons.Controls.Add(ok);
				f.Controls.Add(grid);
				f.Controls.Add(buttons);
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
					h.Save(file);
				}
			}
		}
	}
}
