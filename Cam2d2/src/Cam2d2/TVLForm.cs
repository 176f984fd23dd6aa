using System;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Shows the tilt, cone and lag curves of a TVL set, one thickness at a time (the one nearest
	/// the thickness given is chosen first), and lets their values be edited in place.
	/// </summary>
	internal static class TVLForm
	{
		public static void Apply(ref TVLMat m, string title, double thickness)
		{
			if (m == null)
				return;
			using (System.Windows.Forms.Form f = new System.Windows.Forms.Form())
			{
				f.Text = title;
				f.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				f.ClientSize = new System.Drawing.Size(520, 420);
				System.Windows.Forms.ListBox list = new System.Windows.Forms.ListBox { Dock = System.Windows.Forms.DockStyle.Left, Width = 140 };
				System.Windows.Forms.PropertyGrid grid = new System.Windows.Forms.PropertyGrid { Dock = System.Windows.Forms.DockStyle.Fill };
				int best = -1;
				for (int i = 0; i < m.tvls.Count; i++)
				{
					list.Items.Add(Format.RealToString(m.tvls[i].Thickness, 3, true) + " " + m.tvls[i].CutPar);
					if (best < 0 || Math.Abs(m.tvls[i].Thickness - thickness) < Math.Abs(m.tvls[best].Thickness - thickness))
						best = i;
				}
				TVLMat mat = m;
				list.SelectedIndexChanged += delegate { grid.SelectedObject = list.SelectedIndex < 0 ? null : mat.tvls[list.SelectedIndex]; };
				f.Controls.Add(grid);
				f.Controls.Add(list);
				if (best >= 0)
					list.SelectedIndex = best;
				f.ShowDialog();
			}
		}
	}
}
