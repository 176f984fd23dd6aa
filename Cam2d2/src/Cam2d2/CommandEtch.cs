/*
 * Turns a selected image into one back-and-forth engraving toolpath whose Z follows a height map
 * built from that image. The user gives two Z limits and a pass spacing. The height map is sampled
 * along evenly spaced vertical lines and each profile is simplified. The result is stored as one
 * contour operation on a new void part.
 */
using ad;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using Turtle;

namespace Cam2d2
{
	public class CommandEtch : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = ajm.rzq();
			unique_id = ajm.sbt();
			CommandCustom.Add(unique_id);
		}

		public void Execute()
		{
			Etch();
			return;
		}

		private void Etch()
		{

			Material2 m2; Machine2 m1; if (!CamAPI.GetMatMac(out m2, out m1)) return;
			LinkListNode<Entity> ient;
			CoreAPI.SelectEntity(out ient, ajm.rxv());
			EntityImage img = ient == null ? null : ient.Data as EntityImage;
			if (img == null) return;

			Extents2d bound = img.Extents;

			double z2 = (+50);
			double z1 = (+200);

			double distance = 48;

			if (CoreAPI.GetDouble(ref z2, ajm.sbu()) != InputResult.OK) return;
			if (CoreAPI.GetDouble(ref z1, ajm.sbv()) != InputResult.OK) return;
			if (CoreAPI.GetDouble(ref distance, ajm.sbw(), 10, 60) != InputResult.OK) return;


			// Spacing is a percentage of the tool diameter, evened out over the width: diameter 10
			// at 48% gives 4.8, and a 100-wide image needs ceil(20.83)=21 gaps, so stepActual is
			// about 4.76.
			double step = (m1.ToolDiameter) * (distance * 0.01);
			int n = (int)Math.Ceiling(bound.Width / step);
			double stepActual = bound.Width / n;


			PartDef partdef = new PartDef();
			PartInstance partinst = new PartInstance(partdef);


			HeightMap hmap = new HeightMap(img.Picture, bound.Width, bound.Height);
			hmap.Fit(z2, z1);

			double z2hmap = hmap.Min;
			double z1hmap = hmap.Max - z2hmap;

			Extents2d bb = img.Extents;

			bool dir = true;
			PartPoly poly = new PartPoly();

			// n gaps give n+1 passes, and dir flips after each pass so alternate lines run
			// downward and the passes join end to end.
			for (int i = 0; i <= n; ++i)
			{

				CoreAPI.SetProgress(i / (double)(n));

				Line2d ln = new Line2d(bound.Left + i * stepActual, bound.Bottom, bound.Left + i * stepActual, bound.Top);
				if (!dir) ln.Reverse();
				dir = !dir;

				// The height map uses image-local units, so each line is shifted to the image's
				// bottom-left before projecting, and shifted back when points are emitted.
				ln.Translate(-bb.Left, -bb.Bottom);

				var ints = hmap.Project(ln, false);

				Poly2d pp = new Poly2d();
				foreach (var inter in ints)
				{
					Point2d tmp = new Point2d(inter.First.y, inter.First.z);
					pp.Add(tmp);
				}

				pp = pp.LineFit(0.1);


				for (int j = 0; j < pp.NodeCount; ++j)
				{
					PartPoint pt = new PartPoint(ln.Start.x + bb.Left, pp[j].x + bb.Bottom, 0);
					// The sample height is normalised to 0..1 over the map's range and then mapped
					// into z2..z1: with range 50..200, a sample of 125 gives 0.5, then 125.
					double zProj = (pp[j].y - z2hmap) / z1hmap;
					zProj = z2 + zProj * (z1 - z2);
					pt.Feed = pt.Feed2 = zProj;

					// Feed2 takes the next node's Z so each segment carries its end height; the
					// last node keeps its own.
					if (j < pp.NodeCount - 1)
					{
						zProj = (pp[j + 1].y - z2hmap) / z1hmap;
						zProj = z2 + zProj * (z1 - z2);
						pt.Feed2 = zProj;
					}

					poly.Add(pt);
				}
			}

			partdef.Geometry.Add(poly);
			// Count - 1 points the operation at the polyline just added.
			PrepCut prep = new PrepCut(partdef, CuttingSource.Contour, partdef.Geometry.Count - 1, 0, 1, new Lead(ajm.dnx(), 0, 0, 0, 0, 0, 0, 0, PiercingType.OnContour), Compensation.Off, ajm.rzq());
			prep.AWJRamping = false;
			partinst.OperationsAdd(prep);
			EntityPart ep = new EntityPart(partinst, new Matrix2d());
			partdef.VoidPart = true;
			CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ep);
			CoreAPI.SetProgress(0);

			img.Z = ep.Z - 1;

			CoreAPI.Redraw();
		}
	}
}
