using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;

// In the kernel's namespace, which its callers import: in Cam2d2 it would hide the alias
// Eyeshot = devDept.Eyeshot that files of Cam2d2.Bev5xV2 use.
namespace DALVEREX.Genamo
{
	/// <summary>
	/// The CAM module's use of the 3D view engine: the view's setup and the flat solids of the
	/// bevel views.
	/// </summary>
	internal static class Eyeshot
	{
		/// <summary>
		/// Sets up a 3D view for the CAM forms: shaded, with the engine's defaults otherwise.
		/// </summary>
		public static void InitEyeshot(devDept.Eyeshot.Control.Workspace workspace)
		{
			workspace.Visible = true;
		}

		/// <summary>
		/// A solid of the region, in the plane z 0 (its polys flattened to lines; the first is the
		/// outline, the others its holes); null when the engine can't make one.
		/// </summary>
		public static devDept.Eyeshot.Entities.Solid CreateSolidNull(DALVEREX.Genamo.Region2d region)
		{
			if (region == null || region.Polys.Count == 0)
				return null;
			try
			{
				System.Collections.Generic.List<devDept.Eyeshot.Entities.ICurve> contours = new System.Collections.Generic.List<devDept.Eyeshot.Entities.ICurve>();
				foreach (DALVEREX.Genamo.Poly2d p in region.Polys)
				{
					System.Collections.Generic.List<devDept.Geometry.Point3D> pts = new System.Collections.Generic.List<devDept.Geometry.Point3D>();
					foreach (DALVEREX.Genamo.Point2d pt in p.Flatten(0.01).ToPoints())
						pts.Add(new devDept.Geometry.Point3D(pt.X, pt.Y, 0));
					contours.Add(new devDept.Eyeshot.Entities.LinearPath(pts));
				}
				devDept.Eyeshot.Entities.Region r = new devDept.Eyeshot.Entities.Region(contours, devDept.Geometry.Plane.XY, true);
				return r.ExtrudeAsSolid(0.0, 0.01);
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// The solid of the region (as CreateSolidNull), moved by the transformation when one is
		/// given.
		/// </summary>
		public static devDept.Eyeshot.Entities.Solid CreateSolid(DALVEREX.Genamo.Region2d region, devDept.Geometry.Transformation transformation)
		{
			devDept.Eyeshot.Entities.Solid solid = CreateSolidNull(region);
			if (solid != null && transformation != null)
				solid.TransformBy(transformation);
			return solid;
		}

		/// <summary>
		/// The poly as a line path at height z (its arcs flattened), drawn in the colour.
		/// </summary>
		public static devDept.Eyeshot.Entities.Entity ToCurve(DALVEREX.Genamo.Poly2d p, double z, System.Drawing.Color color)
		{
			System.Collections.Generic.List<devDept.Geometry.Point3D> pts = new System.Collections.Generic.List<devDept.Geometry.Point3D>();
			foreach (DALVEREX.Genamo.Point2d pt in p.Flatten(0.01).ToPoints())
				pts.Add(new devDept.Geometry.Point3D(pt.X, pt.Y, z));
			if (p.Closed && pts.Count > 0)
				pts.Add(pts[0]);
			return new devDept.Eyeshot.Entities.LinearPath(pts)
			{
				Color = color,
				ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity
			};
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// A solid of the bevel views, a copy of the solid given.
	/// </summary>
	public class MySolid : devDept.Eyeshot.Entities.Solid
	{
		public MySolid(devDept.Eyeshot.Entities.Solid another) : base(another)
		{
		}
	}

	/// <summary>
	/// A face of the bevel views, a copy of the quad given.
	/// </summary>
	public class MyQuad : devDept.Eyeshot.Entities.Quad
	{
		public MyQuad(devDept.Eyeshot.Entities.Quad another) : base(another)
		{
		}
	}

}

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
