/*
 * A 3D view is built for one selected part from its outline, flattened into straight segments in
 * drawing coordinates. Each segment becomes a side wall of two triangles, coloured by the cut
 * quality of the nearest part point. The top face at z=0 and the bottom face at minus the material
 * thickness come from a triangulation. Marking lines and texts are collected as magenta polylines,
 * and the point list is shown in a viewer dialog.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Drawing;

namespace Cam2d2
{
	public class CommandView3d : IUserCommand
	{
		/// <summary>
		/// Finds the quality for a flattened segment by mapping it back into part coordinates,
		/// finding the nearest part polygon to its midpoint, and then the nearest segment within
		/// that polygon.
		/// </summary>
		private class QualityFinder
		{
			private EntityPart part;

			public QualityFinder(EntityPart part)
			{
				this.part = part;
			}

			public Quality FindQualityFor(Arc2d arc)
			{
				// The arc is copied so that the caller's segment is not moved by the inverse
				// transform.
				arc = new Arc2d(arc);
				arc.Transform(part.Matrix.Inverse);

				PartPoly poly = ClosestPartPoly(arc);
				return ClosestPartPoint(poly, arc).Quality;
			}

			private PartPoint ClosestPartPoint(PartPoly partpoly, Arc2d arc)
			{
				// The closest segment index is used directly as the index of the part point whose
				// quality is returned.
				int i = partpoly.ToPoly().ClosestSegment(arc.MidPoint);
				return partpoly[i];
			}

			private PartPoly ClosestPartPoly(Arc2d arc)
			{
				// A linear scan in which the first polygon seeds the minimum and a strictly
				// smaller distance replaces it, so ties keep the earlier polygon.
				List<PartPoly> partpolys = part.Part.Part.Geometry;
				PartPoly arcpp = null;
				double arcdist = 0;
				Point2d mid = arc.MidPoint;
				foreach (PartPoly p in partpolys)
				{
					if (arcpp == null)//Get initial value
					{
						arcpp = p;
						arcdist = arcpp.Distance(mid);
					}
					else
					{
						double d = p.Distance(mid);
						if (d < arcdist)
						{
							arcdist = d;
							arcpp = p;
						}
					}
				}
				return arcpp;
			}
		}

		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.ViewIn3D;
			unique_id = "_view_in_3d";
		}

		public void Execute()
		{
			if (!CoreAPI.IsValidOrWarn(CamAPI.KXNC_KEY))
				return;

			Machine2 mac;
			Material2 mat;
			// Unlike GetMatMacOrDefault, this stops the command when no material and machine pair
			// is returned.
			if (!CamAPI.GetMatMac(out mat, out mac))
				return;

			LinkListNode<Entity> node = CamAPI.SelectPart();
			if (node == null)
				return;

			EntityPart part = (EntityPart)node.Data;
			ViewPart(mat, part);
		}

		private static void ViewPart(Material2 mat, EntityPart part)
		{
			Region2d flatregion = PartToFlattenedRegion(part);

			List<Color> colors = new List<Color>();
			List<Point3d> points = new List<Point3d>();
			List<List<Point3d>> polygons = new List<List<Point3d>>();

			QualityFinder qualityfinder = new QualityFinder(part);

			AddTriangles(points, colors, flatregion, mat, qualityfinder);
			AddPolygons(part, polygons, colors, mat.Thickness);

			using (ViewerTest t = new ViewerTest(points, part.Part.Part.Original, mat.Thickness))
				t.ShowDialog();
		}

		/// <summary>
		/// Each marking or text outline becomes one 3D polyline with one magenta colour entry;
		/// closed outlines get two extra points appended.
		/// </summary>
		private static void AddPolygons(EntityPart part, List<List<Point3d>> polygons, List<Color> colors, double mtrlthickness)
		{
			foreach (Poly2d origpoly in Flatten(GetMarkingAndTextAsRegion(part)))
			{
				List<Point3d> poly = new List<Point3d>();
				foreach (PolyPoint2d ppt in origpoly.Points)
					poly.Add(To3d(part, mtrlthickness, ppt));
				if (origpoly.Closed)
				{
					poly.Add(To3d(part, mtrlthickness, origpoly[0]));
					poly.Add(To3d(part, mtrlthickness, origpoly[-1]));
				}
				polygons.Add(poly);
				colors.Add(Color.Magenta);
			}
		}

		/// <summary>
		/// Places the point with the part matrix and puts it at z=0, the height of the top face.
		/// </summary>
		private static Point3d To3d(EntityPart part, double mtrlthickness, Point2d pt)
		{
			pt = new Point2d(pt);
			pt.Transform(part.Matrix);
			return new Point3d(pt.x, pt.y, 0);
		}

		private static Region2d GetMarkingAndTextAsRegion(EntityPart part)
		{
			Region2d ret = new Region2d();
			foreach (PartPoly pp in part.Part.Part.OtherObjects)
				ret.Add(pp.ToPoly());
			foreach (Entity e in part.Part.Part.AttachedObjects)
			{
				EntityText et = e as EntityText;
				if (et != null)
					ret.Add(et.ToRegion());
			}
			return ret;
		}

		private static Region2d PartToFlattenedRegion(EntityPart part)
		{
			return Flatten(GetGeometryWithoutGhosts(part));
		}

		/// <summary>
		/// The flattening tolerance is 0.1% of the smaller extent, so a 500 by 200 region is
		/// flattened to within 0.2, then cleaned at 1e-6 and normalized.
		/// </summary>
		private static Region2d Flatten(Region2d region)
		{
			Extents2d ext = region.Extents;
			double FLATNESS_AT_1M = Math.Min(ext.Width, ext.Height) * 0.001;
			region = region.Flatten(FLATNESS_AT_1M, FlattenMode.Distance);
			region.Clean(1e-6);
			region.Normalize();
			return region;
		}

		/// <summary>
		/// Takes only the part's cutting geometry, not OtherObjects or attached texts, and moves it
		/// into drawing coordinates.
		/// </summary>
		private static Region2d GetGeometryWithoutGhosts(EntityPart part)
		{
			Region2d ret = new Region2d();
			foreach (PartPoly pp in part.Part.Part.Geometry)
				ret.Add(pp.ToPoly());
			ret.Transform(part.Matrix);
			return ret;
		}

		private static void AddTriangles(List<Point3d> points, List<Color> colors, Region2d flatregion, Material2 mat, QualityFinder qualityfinder)
		{
			AddSides(points, colors, flatregion, mat, qualityfinder);
			AddTopAndBottom(points, colors, flatregion, mat);
		}

		/// <summary>
		/// Each triangle is emitted twice: once at z=0 and once at minus the thickness, with points
		/// 1 and 2 swapped so the bottom face winds the opposite way.
		/// </summary>
		private static void AddTopAndBottom(List<Point3d> points, List<Color> colors, Region2d flatregion, Material2 mat)
		{
			Decompose2d cvx = new Decompose2d();
			Region2d convexsides = cvx.Triangulate(flatregion);

			Func<PolyPoint2d, Double, Point3d> aaa = delegate(PolyPoint2d polypoint, Double z)
			{
				return new Point3d(polypoint.x, polypoint.y, z);
			};

			Color topcolor = ColorUtil.DORROTRAIntToColor(117);
			Color botcolor = Color.DimGray;

			foreach (Poly2d poly in convexsides)
			{
				colors.Add(topcolor);
				points.Add(aaa(poly.Points[0], 0));
				points.Add(aaa(poly.Points[1], 0));
				points.Add(aaa(poly.Points[2], 0));

				colors.Add(botcolor);
				points.Add(aaa(poly.Points[0], -mat.Thickness));
				points.Add(aaa(poly.Points[2], -mat.Thickness));
				points.Add(aaa(poly.Points[1], -mat.Thickness));
			}
		}

		/// <summary>
		/// Each segment gives two triangles, (start, end, eend) and (start, eend, estart), spanning
		/// z=0 to minus the thickness. Both take the same colour, so colors gains one entry for
		/// every three points added.
		/// </summary>
		private static void AddSides(List<Point3d> points, List<Color> colors, Region2d flatregion, Material2 mat, QualityFinder qualityfinder)
		{
			foreach (Poly2d poly in flatregion.Polys)
			{
				foreach (Arc2d arc in poly)
				{
					Point3d start = new Point3d(arc.Start.x, arc.Start.y, 0);
					Point3d end = new Point3d(arc.End.x, arc.End.y, 0);
					Point3d estart = new Point3d(start.x, start.y, -mat.Thickness);
					Point3d eend = new Point3d(end.x, end.y, -mat.Thickness);
					Color c = ColorForQuality(qualityfinder.FindQualityFor(arc));

					colors.Add(c);
					points.Add(start);
					points.Add(end);
					points.Add(eend);

					colors.Add(c);
					points.Add(start);
					points.Add(eend);
					points.Add(estart);
				}
			}
		}

		/// <summary>
		/// Converts the RGB value from CommandQuality into a Color.
		/// </summary>
		private static Color ColorForQuality(Quality quality)
		{
			return ColorUtil.RGBToColor(CommandQuality.GetQualityRGB(quality));
		}

		#endregion
	}
}
