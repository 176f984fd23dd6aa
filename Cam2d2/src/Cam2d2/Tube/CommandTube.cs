/*
 * Turns a picked closed outline into a new tube entity, or edits an existing tube, through a
 * non-modal tube form. Execute checks a precondition and the material, then lets the user pick an
 * entity through a filter that also captures the outline. For a new tube it asks for a center,
 * recenters the outline on that point and adds the tube. Apply runs the form loop and then
 * refreshes the tube and the view, and the tube's length is stored as the default for later tubes.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cam2d2.Tube
{
	internal class CommandTube : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = ad.ajm.dkb();
			unique_id = ad.ajm.vaj();
		}

		public void Execute()
		{
			if (!CoreAPI.clu(ad.ajm.ksc()))
			{
				return;
			}

			if (!CamAPI.GetMatMac(out Material2 material, out _))
			{
				return;
			}

			Poly2d contour = null;
			// The filter accepts tubes and closed outlines; a concave outline is replaced by its
			// convex hull, which is also added to the drawing, and the accepted outline is kept in
			// contour for the new-tube branch.
			if (CoreAPI.SelectEntity(out LinkListNode<Entity> ret, LTF.SelectObject, null, new EntityFilterDelegate(delegate (Entity e)
			{
				if (e is EntityTube)
				{
					return true;
				}
				Poly2d poly2d = e.ToPoly();
				if (!poly2d.Closed)
				{
					return false;
				}
				if (!poly2d.IsConvex())
				{
					poly2d = MakeConvex(poly2d);
					CadAPI.AddPoly(poly2d, CadColor.CurrentColor);
				}
				contour = poly2d;
				return true;
			})) != InputResult.OK)
			{
				return;
			}

			EntityTube tube = null;
			if (ret.Data is EntityTube)
			{
				// An existing tube is edited as a copy that replaces the original entity in the
				// drawing.
				tube = new EntityTube(ret.Data as EntityTube);
				CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ret, tube);
			}
			else
			{
				Point2d a = contour.Centroid;
				Point2d point;
				if (CoreAPI.GetPoint(out point, a, LTF.SpecifyCenter, null, null, GetPointFlags.SetLastPoint) == InputResult.Cancel)
				{
					return;
				}
				// The center must lie inside the outline and more than the material thickness from
				// its edge; with thickness 2, a point 2.0005 from the edge is rejected.
				if (!contour.Contains(point) || contour.Distance(point) < (double)material.Thickness + 0.001)
				{
					MessageBox.Show(LTF.InvalidValue);
					return;
				}
				CoreAPI.CurrentDrawing.EraseEntity(ret);
				// Moving the center to the origin makes the outline relative to the tube's center,
				// which GetDir's radial directions rely on.
				contour.Translate(-point.x, -point.y);

				contour = Util.DivideStraightSegments(contour, 0.1);

				// The stored default length is raised to at least 10, so a stored 4 becomes 10.
				tube = new EntityTube(contour, Math.Max(10.0, TubeForm.GetDefValue(ad.ajm.vak(), 1000.0)), point);
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, tube);
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			}
			Apply(tube);
			TubeForm.SetDefValue(ad.ajm.vak(), tube.Length);
		}
		private Poly2d MakeConvex(Poly2d pl)
		{
			List<Point2d> list = new List<Point2d>();
			// Flattening to 1e-6 turns arcs into points for the Graham scan, and ArcFit then
			// refits arcs to the hull within 0.001.
			pl = pl.Flatten(0.000001, FlattenMode.FullFlatten);
			for (int i = 0; i < pl.NodeCount; i++)
			{
				list.Add(pl[i]);
			}
			Poly2d poly = new Poly2d();
			foreach (Point2d item2 in ConvexHull2d.GrahamScan(list))
			{
				poly.Add(item2);
			}
			poly.Closed = true;
			return poly.ArcFit(0.001);
		}

		public static void Apply(EntityTube t)
		{
			using (TubeForm tf = new TubeForm(t))
			{
				InputTubeForm inputTubeForm = new InputTubeForm(tf);
				// After each OK the form is activated again while TubeMode is nonzero; any other
				// result ends the loop at once.
				do
				{
					if (inputTubeForm.Activate() != InputResult.OK)
					{
						break;
					}
					Program.MainForm.Focus();
				}
				while (tf.TubeMode != 0);
			}
			Program.MainForm.Focus();
			t.UpdateFeatureGeometries();
			t.Uncache();
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}


	}
}
