/*
 * Relabels every part by the sheet it lies on. Each sheet is stored with its extents, and each
 * part is replaced with a copy of itself. For each part with a non-empty region, a test point near
 * its outline is matched against the sheets, and the part name and sheet name are written into its
 * labels. CAM entities are then updated, every entity is uncached and the view is soft-redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;

namespace Cam2d2
{
	class CommandCAMUpdate : IUserCommand
	{

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = M.spd();
			unique_id = M.ktp();
			shortkey = new ShortCutEx(M.jqa());
		}

		public void Execute()
		{
			System.GC.Collect();

			// Hämta alla ark
			List<Pair<EntitySheet, Extents2d>> sheetpairs = new List<Pair<EntitySheet, Extents2d>>();
			foreach (EntitySheet sheet in CamAPI.FindAllSheets())
			{
				sheetpairs.Add(new Pair<EntitySheet, Extents2d>(sheet, sheet.Geometry.Extents));
			}

			Dictionary<LinkListNode<Entity>, string> namedict = new Dictionary<LinkListNode<Entity>, string>();
			List<LinkListNode<Entity>> partsnstuff = CamAPI.FindAllParts();

			// Ersätt med floatande delar med låsta delar
			foreach (LinkListNode<Entity> ent in partsnstuff)
			{
				EntityPart ep = ent.Data as EntityPart;
				ep = ep.Copy() as EntityPart;
				CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ent, ep);
			}

			// Loopa igenom alla delar, för att huruvida de finns i något ark eller inte
			foreach (LinkListNode<Entity> ent in partsnstuff)
			{
				EntityPart part = ent.Data as EntityPart;
				Region2d r = part.ToRegion();

				// Default name, kept when no sheet contains the test point.
				namedict[ent] = M.dkb();
				// Parts with an empty region never reach CreateName, so their labels keep their
				// old text.
				if (r.Count > 0)
				{
					Point2d p = r[0].Points[0];
					if (r[0].EdgeCount > 0)
					{
						// The test point is the midpoint of the first edge offset by -.001, so it
						// lies just off the outline rather than on it.
						p = r[0].Arc(0).Offset(-.001).MidPoint;
					}
					foreach (Pair<EntitySheet, Extents2d> pair in sheetpairs)
					{
						// The cheap extents test runs before the exact containment test; if
						// several sheets match, the last one wins.
						if (pair.Second.Contains(p) && pair.First.Geometry.Contains(p))
						{
							namedict[ent] = pair.First.Name;
						}
					}
					CreateName(ent, namedict);
					part.Uncache(); // Cacha inte dessa
				}
			}

			CamAPI.UpdateCAMEnts(-1d);

			CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> ent)
			{
				ent.Data.Uncache(); // Vi vill inte ha dessa cachade
				return;
			});
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}

		/// <summary>
		/// The dictionary must already hold p, or the lookup throws; Execute sets it just before
		/// the call.
		/// </summary>
		private void CreateName(LinkListNode<Entity> p, Dictionary<LinkListNode<Entity>, string> dict)
		{
			EntityPart ep = p.Data as EntityPart;
			foreach (PartLabel pl in ep.Labels)
			{
				// Each run rebuilds LabelName from LabelString, so repeated updates don't stack
				// replacements.
				pl.LabelName = pl.LabelString.Replace(M.ier(), ep.Part.Part.Name);

				pl.LabelName = pl.LabelName.Replace(M.ies(), dict[p]);

				pl.LabelName = pl.LabelName.Replace(M.iej(), ep.Part.Part.Name);
				pl.LabelName = pl.LabelName.Replace(M.iet(), dict[p]);
				
				pl.LabelName = pl.LabelName.Trim();
			}
		}
	}
}
