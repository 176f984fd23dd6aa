/*
 * Builds a dialog that lists the .IMD files of the shared Machines folder by file name. Ticking
 * one loads that machine and adds it to the grid's selection, and unticking drops it. The grid
 * edits the loaded objects directly, so on OK each is saved as changed, and on any other close the
 * edits are thrown away with them.
 */
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Changes the settings of several machines at once: the machines ticked are edited together
	/// (a value set applies to all of them) and saved on OK.
	/// </summary>
	internal static class MacMultiChangeForm
	{
		public static void Apply()
		{
			using (Form f = new Form())
			{
				CheckedListBox macs = new CheckedListBox { Dock = DockStyle.Left, Width = 180, CheckOnClick = true };
				PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };
				Button ok = new Button { Text = LTF.OK, Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
				string folder = CoreAPI.PathShared + "Machines\\";
				if (Directory.Exists(folder))
					foreach (string file in Directory.GetFiles(folder, "*.IMD"))
						macs.Items.Add(Path.GetFileNameWithoutExtension(file));
				List<Machine2> loaded = new List<Machine2>();
				// ItemCheck fires before the tick changes, so the code reads e.NewValue and not
				// the item's state. Each tick loads a fresh copy, which replaces any earlier copy
				// with the same Name, so edits made before unticking and ticking again are lost.
				macs.ItemCheck += delegate (object sender, ItemCheckEventArgs e)
				{
					Machine2 mac = Machine2.Load((string)macs.Items[e.Index]);
					if (mac == null)
						return;
					loaded.RemoveAll(m => m.Name == mac.Name);
					if (e.NewValue == CheckState.Checked)
						loaded.Add(mac);
					grid.SelectedObjects = loaded.ToArray();
				};
				f.Controls.Add(grid);
				f.Controls.Add(macs);
				f.Controls.Add(ok);
				f.AcceptButton = ok;
				f.ClientSize = new Size(600, 450);
				f.StartPosition = FormStartPosition.CenterParent;
				if (f.ShowDialog() != DialogResult.OK)
					return;
				foreach (Machine2 mac in loaded)
					mac.Save();
			}
		}
	}
}
