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
