/*
 * Gathers parts and sheets from the current drawing into three lists, switches drawings with
 * CommandOpenSheet.OpenSheet, then copies and pastes everything gathered. A part whose sample
 * point lies on a sheet always goes into brutal_add. Other parts go into soft_add at most once per
 * part-definition guid. Every sheet goes into sheets_add. After the switch, soft parts whose guid
 * already exists in the now current drawing are dropped. In a drawing tagged Sheet, the selected
 * entities are moved into a new drawing instead.
 */
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace Cam2d2 {
	public class CommandOpenSheetAdd : IUserCommand {
		public void GetCommandInfo(out string name,out string unique_id,ref ShortCutEx shortkey) {
			name=LTF.OpenSheetAdd;
			unique_id=ad.ajm.spx();
		}
		public void Execute() {
			if(!CoreAPI.clu(ad.ajm.ksa())) return;
			if (CoreAPI.CurrentDrawing.GlobalTextInfo == LTF.Sheet) {
				ExportToNewDrawing();
				return;
			}
			Set<System.Guid> taken=new Set<System.Guid>();
			List<LinkListNode<Entity>>
				brutal_add=new List<LinkListNode<Entity>>(),
				soft_add=new List<LinkListNode<Entity>>(),
				sheets_add=new List<LinkListNode<Entity>>();
			List<EntitySheet> sheets=CamAPI.FindAllSheets();
			CoreAPI.TraverseEntities((LinkListNode<Entity> e) => {
				EntityPart part=e.Data as EntityPart;
				if(part!=null) {
					// The sample point is the midpoint of the first arc of the part outline; the
					// 0.001 distance also counts points lying just outside a sheet.
					Point2d p=part.ToPoly().Arc(0).MidPoint;
					bool isin=false;
	                foreach(EntitySheet sheet in sheets)
 	                  if(sheet.Geometry.Contains(p)||
 	                  		sheet.Geometry.Distance(p)<0.001) {isin=true;break;}
					if(isin) {
						// Placed parts are kept even when they share a definition, but their guid
						// blocks every free instance of it in the next pass.
						taken.Add(part.Part.Part.guid);
						brutal_add.Add(e);
					}
				}
			});
			CoreAPI.TraverseEntities((LinkListNode<Entity> e) => {
				EntityPart part=e.Data as EntityPart;
				// Only the first free instance of each definition is taken. Example: three free
				// instances of definition A and none on a sheet give one entry; if one A lies on a
				// sheet, no free A is taken.
				if(part!=null && !taken.Contains(part.Part.Part.guid)) {
					taken.Add(part.Part.Part.guid);
					soft_add.Add(e);
				}
			});
			CoreAPI.TraverseEntities((LinkListNode<Entity> e) => {
				EntitySheet sheet=e.Data as EntitySheet;
				if(sheet != null) {
					sheets_add.Add(e);
				}
			});
			if(!CommandOpenSheet.OpenSheet()) return;
			List<LinkListNode<Entity>> new_soft_add=new List<LinkListNode<Entity>>();
			Set<System.Guid> taken_in_new_drawing=new Set<System.Guid>();
			// This traversal runs after OpenSheet, so it sees whatever drawing is current by then.
			CoreAPI.TraverseEntities((LinkListNode<Entity> e) => {
				if(e.Data is EntityPart)
					taken_in_new_drawing.Add(((EntityPart)e.Data).Part.Part.guid);
			});
			foreach(var toadd in soft_add) {
				EntityPart part=toadd.Data as EntityPart;
				if(!taken_in_new_drawing.Contains(part.Part.Part.guid))
					new_soft_add.Add(toadd);
			}
			soft_add=new_soft_add;

			List<LinkListNode<Entity>> allnodes=new List<LinkListNode<Entity>>();
			allnodes.AddRange(brutal_add);
			allnodes.AddRange(soft_add);
			allnodes.AddRange(sheets_add);
			if(allnodes.Count>0) {
				CommandCopy.Apply(allnodes, 0,false);
				CommandPaste.Apply(Clipboard.GetDataObject(), false,false);
				CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
			}
		}
		/// <summary>
		/// Material and machine are read before CommandNew, and the selection is erased from the
		/// source, so the entities are moved rather than duplicated.
		/// </summary>
		void ExportToNewDrawing() {
			InputSelect ip=new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
			if(ip.Activate() != InputResult.Cancel) {
				if (ip.SelectedEntites.Count == 0) return;

				Material2 mat;
				Machine2 mac;
				CamAPI.GetMatMacOrDefault(out mat, out mac);
				CommandCopy.Apply(ip.SelectedEntites, 0,false);
				CoreAPI.CurrentDrawing.EraseEntities(ip.SelectedEntites);
				CommandNew.Apply();
				CamAPI.Variables.Mac2 = mac;
				CamAPI.Variables.Mat2 = mat;
				CommandPaste.Apply(Clipboard.GetDataObject(), false,false);
				CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
			}
		}
	}

}
