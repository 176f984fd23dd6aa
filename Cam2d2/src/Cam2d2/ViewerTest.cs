using System.Collections.Generic;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Shows a part in 3D: the triangles of its faces (every three points one triangle, as
	/// CommandView3d gathers them) as one mesh, with the part's outline at the top (z 0) and at the
	/// bottom (z minus the thickness) of the material, as the mesh has them.
	/// </summary>
	public class ViewerTest : System.Windows.Forms.Form
	{
		readonly devDept.Eyeshot.Control.Model viewport = new devDept.Eyeshot.Control.Model();

		public ViewerTest(List<DALVEREX.Genamo.Point3d> points, DALVEREX.Genamo.Region2d outline, double thickness)
		{
			Text = LTF.ViewIn3D;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(800, 600);
			viewport.Dock = System.Windows.Forms.DockStyle.Fill;
			Controls.Add(viewport);

			List<devDept.Geometry.Point3D> vertices = new List<devDept.Geometry.Point3D>();
			List<devDept.Geometry.IndexTriangle> triangles = new List<devDept.Geometry.IndexTriangle>();
			for (int i = 0; i + 2 < points.Count; i += 3)
			{
				for (int k = 0; k < 3; k++)
					vertices.Add(new devDept.Geometry.Point3D(points[i + k].x, points[i + k].y, points[i + k].z));
				triangles.Add(new devDept.Geometry.IndexTriangle(i, i + 1, i + 2));
			}
			viewport.Entities.Add(new devDept.Eyeshot.Entities.Mesh(vertices, triangles));

			if (outline != null)
			{
				foreach (DALVEREX.Genamo.Poly2d p in outline.Polys)
				{
					foreach (double z in new[] { 0.0, -thickness })
					{
						List<devDept.Geometry.Point3D> pts = new List<devDept.Geometry.Point3D>();
						foreach (DALVEREX.Genamo.Point2d q in p.Flatten(0.01).ToPoints())
							pts.Add(new devDept.Geometry.Point3D(q.x, q.y, z));
						if (p.Closed && pts.Count > 0)
							pts.Add(pts[0]);
						viewport.Entities.Add(new devDept.Eyeshot.Entities.LinearPath(pts));
					}
				}
			}
			viewport.ZoomFit();
		}
	}
}
