using System.Collections.Generic;
using DALVEREX.DORROTRA;

namespace Cam2d2.Sim3d2
{
	/// <summary>
	/// Shows the processed cut order (or tube) in 3D: the tool's moves that the simulation gives,
	/// rapids and cuts, in a 3D view.
	/// </summary>
	public class Sim3dForm : System.Windows.Forms.Form
	{
		readonly Sim3dViewport viewport = new Sim3dViewport();

		public Sim3dForm(List<SimNode> nodes, EntityCutOrder cutorder, Cam2d2.Tube.EntityTube tube)
		{
			Text = LTF.Simulate;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(900, 700);
			viewport.Dock = System.Windows.Forms.DockStyle.Fill;
			Controls.Add(viewport);
			List<devDept.Eyeshot.Entities.Entity> lines = new List<devDept.Eyeshot.Entities.Entity>();
			List<devDept.Eyeshot.Entities.Entity> curves = new List<devDept.Eyeshot.Entities.Entity>();
			DALVEREX.Genamo.Point3d initial, origin, caxisorigin;
			DALVEREX.Genamo.Vector3d caxisdir;
			SimNodeParser.Load(nodes, out initial, out origin, out caxisorigin, out caxisdir, lines, curves);
			foreach (devDept.Eyeshot.Entities.Entity e in lines)
				viewport.Entities.Add(e);
			foreach (devDept.Eyeshot.Entities.Entity e in curves)
				viewport.Entities.Add(e);
			viewport.ZoomFit();
		}
	}
}
