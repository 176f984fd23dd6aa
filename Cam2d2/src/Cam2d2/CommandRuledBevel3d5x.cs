/*
 * Gathers every curve in model space as a polyline, lets the user pick upper profiles and then
 * lower profiles by pointing, and passes both lists to Bev5xV2.Command3D5XV2.Apply. Execute loads
 * the material and machine into the fields, calls CollectPolys, and then runs two picking loops.
 * Each loop calls SelectPoly, whose preview callback uses GetClosestPoint to highlight the nearest
 * remaining curve. A picked curve is removed from the candidate list and its path is cached, so
 * later previews draw it red for top or blue for bottom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
	/// <summary>
	/// 3D Bevel With Upper And Lower Profiles
	/// </summary>
	public class CommandRuledBevel3d5x : IUserCommand
	{
		/// <summary>
		/// Returns the display name and identifier, and adds the identifier to CommandCustom with
		/// the value true.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref DALVEREX.DORROTRA.ShortCutEx shortkey)
		{
			name = DALVEREX.DORROTRA.LTF.Ruled;
			unique_id = ad.ajm.sjy();
			CommandCustom.Add(unique_id, true);
		}

		/// <summary>
		/// Opens the angle dialog seeded with the current values. On OK it writes both angles back
		/// through the ref parameters and returns true; on any other result it leaves them
		/// unchanged and returns false.
		/// </summary>
		private bool GetAngles(ref double Ang, ref double MaxAng, double p)
		{
			using (RuledBevelAnglesForm af = new RuledBevelAnglesForm(Ang, MaxAng, p))
			{
				if (af.ShowDialog() != DialogResult.OK) return false;
				Ang = af.ang;
				MaxAng = af.maxang;
			}
			return true;
		}

		/// <summary>
		/// Set by CamAPI.GetMatMac at the start of Execute and kept between calls.
		/// </summary>
		private Material2 mat;
		private Machine2 mac;


		public void Execute()
		{
			if (!CoreAPI.clu(ad.ajm.jmx()))
				return;
			if (!CamAPI.GetMatMac(out mat, out mac))
				return;
			List<Poly2d> polys = CollectPolys();
			if (polys.Count <= 0)
				return;
			List<Poly2d> top = new List<Poly2d>();
			List<Poly2d> bot = new List<Poly2d>();
			List<GFXPath> toppaths = new List<GFXPath>();
			List<GFXPath> botpaths = new List<GFXPath>();
			// Repeats until point input is not accepted or no candidates remain; each pick moves
			// one curve from polys into top.
			for(;;)
			{
				if (polys.Count <= 0) break;
				int idx = SelectPoly(polys, 0xff0000, LTF.Top + ad.ajm.sjz(), toppaths, botpaths);
				if (idx < 0) break;
				top.Add(polys[idx]);
				toppaths.Add(DirectDrawUtil.ToPath(polys[idx]));
				polys.RemoveAt(idx);
			}
			// Picks only from what the top loop left, so one curve can never be both a top and a
			// bottom profile.
			for (; ; )
			{
				if (polys.Count <= 0) break;
				int idx = SelectPoly(polys, 0x0000ff, LTF.Bottom, toppaths, botpaths);
				if (idx < 0) break;
				bot.Add(polys[idx]);
				botpaths.Add(DirectDrawUtil.ToPath(polys[idx]));
				polys.RemoveAt(idx);
			}
			// Apply is reached only when at least one top and one bottom profile were picked;
			// otherwise a message is shown.
			if (top.Count <= 0)
			{
				MessageBox.Show(ad.ajm.ska());
				return;
			}
			if (bot.Count <= 0)
			{
				MessageBox.Show(ad.ajm.skb());
				return;
			}

			if (top.Count <= 0 && bot.Count <= 0)
				return;

			Bev5xV2.Command3D5XV2.Apply(null, null, top, bot, null, false, null, false, false, null);
		}

		/// <summary>
		/// Paths are built once here, not in the callback that runs on every tracking update. The
		/// callback records the highlighted index in res, so the returned index is the curve
		/// highlighted when the point was accepted, or -1 when input is not OK.
		/// </summary>
		private int SelectPoly(List<Poly2d> polys, int col, string prompt, List<GFXPath> toppaths, List<GFXPath> botpaths)
		{
			int res = -1;
			List<GFXPath> paths = new List<GFXPath>();
			foreach (Poly2d p in polys)
				paths.Add(DirectDrawUtil.ToPath(p));
			Point2d pt;
			if (CoreAPI.GetPoint(out pt, null, prompt, delegate(XORDrawer s) {
				Painter p = s.GetPainter();
				foreach (GFXPath path in toppaths)
				{
					p.Color = 0xff0000;
					p.LineWidth = 2;
					p.DrawPathT(path);
				}
				foreach (GFXPath path in botpaths)
				{
					p.Color = 0x0000ff;
					p.LineWidth = 2;
					p.DrawPathT(path);
				}

				int idx;
				GetClosestPoint(s.TrackingPoint, polys, out idx);
				p.Color = col;
				p.LineWidth = 4;
				p.DrawPathT(paths[idx]);
				res = idx;
			}, null, DALVEREX.DORROTRA.GetPointFlags.SetLastPoint) == InputResult.OK)
				return res;
			return -1;
		}

		/// <summary>
		/// Linear scan using strict less-than, so on a tie the lower index wins; an empty list
		/// returns null with idx -1.
		/// </summary>
		private Point2d GetClosestPoint(Point2d pt, List<Poly2d> polys, out int idx)
		{
			Point2d closest = null;
			double mindist = double.MaxValue;
			idx = -1;
			for(int i=0; i<polys.Count; i++)
			{
				Point2d tmp = polys[i].ClosestPoint(pt);
				double d = pt.Distance(tmp);
				if(d < mindist)
				{
					mindist = d;
					closest = tmp;
					idx = i;
				}
			}
			return closest;
		}

		/// <summary>
		/// Each supported curve entity becomes one Poly2d. A part adds all its geometry and
		/// other-object polylines, each transformed by the part matrix into drawing coordinates;
		/// other entity types are skipped.
		/// </summary>
		private List<Poly2d> CollectPolys()
		{
			List<Poly2d> polys = new List<Poly2d>();
			CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate(LinkListNode<Entity> ent)
			{
				if (ent.Data is EntityPoly)
				{
					polys.Add(((EntityPoly)ent.Data).ToPoly());
				}
				else if (ent.Data is EntityLine)
				{
					polys.Add(((EntityLine)ent.Data).ToPoly());
				}
				else if (ent.Data is EntityCircle)
				{
					polys.Add(((EntityCircle)ent.Data).ToPoly());
				}
				else if (ent.Data is EntityArc)
				{
					polys.Add(((EntityArc)ent.Data).ToPoly());
				}
				else if (ent.Data is EntityEllipse)
				{
					polys.Add(((EntityEllipse)ent.Data).ToPoly());
				}
				else if (ent.Data is EntitySpline)
				{
					polys.Add(((EntitySpline)ent.Data).ToPoly());
				}
				else if (ent.Data is EntityPart)
				{
					EntityPart part = ent.Data as EntityPart;
					foreach (PartPoly p in part.Part.Part.Geometry)
					{
						var tmp = p.ToPoly();
						tmp.Transform(part.Matrix);
						polys.Add(tmp);
					}
					foreach (PartPoly p in part.Part.Part.OtherObjects)
					{
						var tmp = p.ToPoly();
						tmp.Transform(part.Matrix);
						polys.Add(tmp);
					}
				}
			});
			return polys;
		}
	}
}
