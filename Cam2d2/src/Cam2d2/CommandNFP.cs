/*
 * Lets the user pick two groups of entities and computes a region from them with NFP.Calculate,
 * which is drawn in yellow. A copy of the second group is then placed, in green, so its centroid
 * lies on the point of that region nearest to a picked point.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Turtle;
using ad;
using System.Drawing;
using DALVEREX.Nest;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
	public class CommandNFP:IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = ajm.sca();
			unique_id = ajm.scb();
			CommandCustom.Add(unique_id, false);
		}

		private Region2d SelectRegions(string prompt)
		{
			Region2d rr = new Region2d();
			InputSelect selent = new InputSelect(prompt, ajm.dkb(), InputSelectStyle.Reselect);
			if (selent.Activate() != InputResult.OK) return null;

			foreach (LinkListNode<Entity> ient in selent.SelectedEntites)
				rr.Add(ient.Data.ToRegion());

			return rr;
		}

		public void Execute()
		{
			Region2d r1 = SelectRegions(ajm.niw());
			if (r1 == null) return;
			Region2d r2 = SelectRegions(ajm.rzs());
			if (r2 == null) return;

			r1.Normalize();
			r2.Normalize();

			r1 = r1.Flatten(0.1);
			r2 = r2.Flatten(0.1);


			r1.Clean(0.001);
			r2.Clean(0.001);

			Point2d pt1 = r1.Centroid;
			Point2d pt2 = r2.Centroid;

			// Both regions are centred on their centroids before the calculation, and the result
			// is moved back to the first region's centroid.
			r1.Translate(-pt1.x, -pt1.y);
			r2.Translate(-pt2.x, -pt2.y);


			Region2d reg = NFP.Calculate(r2, r1);
			reg.Translate(pt1.x, pt1.y);

			CadAPI.AddRegion(reg, CadColor.Yellow);

			Point2d ptx;
			if (CoreAPI.GetPoint(out ptx, null, ajm.dkb(),
				delegate(XORDrawer s)
				{
					Point2d pp = reg.ClosestPoint(s.TrackingPoint);
					Painter p = s.GetPainter();
					p.DrawLineT(pp.x, pp.y, s.TrackingPoint.x, s.TrackingPoint.y);



					// r2 is moved in place on every tracking update, so its current centroid is
					// read again each time before shifting.
					pt2 = r2.Centroid;
					r2.Translate(pp - pt2);

					GFXPath path = DirectDrawUtil.ToPath(r2);

					p.Opacity = 0.5;
					p.Color = 0xB8860B;
					p.FillPathT(path);
					p.Opacity = 1.0;
					p.Color = 0xFF0000;
					p.DrawPathT(path);

				}, null, GetPointFlags.SetLastPoint) != InputResult.OK)
				return;


			// The final placement repeats the tracking rule for the picked point.
			r2.Translate(reg.ClosestPoint(ptx) - r2.Centroid);
			CadAPI.AddRegion(r2, CadColor.Green);
		}
	}
}
