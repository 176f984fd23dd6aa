/*
 * Shows the properties form for part definitions. Callers can preset the static ToView; otherwise
 * the user's selection supplies the parts, and each definition is listed once, deduplicated by
 * reference and by guid. ToView is always reset in finally, so a preset applies to one run only.
 */
using DALVEREX.DORROTRA;using DALVEREX.Genamo;using System;using System.Windows.Forms;
using System.Collections.Generic;
namespace Cam2d2 {
	public class CommandPartProperties : IUserCommand{

		public void GetCommandInfo(out string name,out string unique_id,ref ShortCutEx shortkey) {
			name=LTF.PartProperties;
			unique_id=ad.ajm.sqa(); }
		public static PartDef[] ToView;
		public void Execute() {
			if(!CoreAPI.clu(ad.ajm.ksa())) return;
			try {
				List<EntityPart> allparts=new List<EntityPart>();
				// With ToView preset, allparts stays empty and only the definitions reach the
				// form.
				if(ToView==null) {
					List<LinkListNode<Entity>> selected=CamAPI.SelectParts();
					if(selected==null) return;
					Set<System.Guid> taken=new Set<Guid>();
					Set<PartDef> parts=new Set<PartDef>();
					foreach(var ent in selected) {
						EntityPart part=ent.Data as EntityPart;
						PartDef def=part.Part.Part;
						if(!def.VoidPart) allparts.Add(part);
						if(!parts.Contains(def) && !taken.Contains(def.guid)) {
							parts.Add(def);
							taken.Add(def.guid); }
					}
					ToView=parts.ToArray();
				}
				Apply(allparts, ToView);
			} finally { ToView=null; }
		}
		public static void Apply(List<EntityPart> ents, params PartDef[] parts) {
			using(PartPropertiesForm form=new PartPropertiesForm(ents, parts))
				new InputNonModalDialog(form).Activate();
			// The drawing is marked modified however the form was closed.
			CoreAPI.CurrentDrawing.Modified=true;
		}
	}
}
