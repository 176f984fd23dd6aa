/*
 * Moves the selected sheets out of the current drawing into its rest sheet: OpenSheet switches
 * drawings, the copied sheets are pasted there, and the originals are then erased from the
 * previous drawing.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
namespace Cam2d2 {
	public class CommandOpenRestSheetAdd : IUserCommand{

		public void GetCommandInfo(out string name,out string unique_id,ref ShortCutEx shortkey) {
			name=LTF.OpenSheetAdd;
			unique_id=ad.ajm.spy();
			CommandCustom.Add(unique_id,true); }
		public void Execute() {
			if (!CoreAPI.clu(ad.ajm.ksa())) return;
			// Does nothing when the current drawing is itself tagged Scrap.
			if (CoreAPI.CurrentDrawing.GlobalTextInfo == LTF.Scrap) return;
			List<LinkListNode<Entity>> selectedsheets = CamAPI.SelectSheets();

			if (selectedsheets == null || selectedsheets.Count <=0) return;
			// The source drawing is kept here because OpenSheet changes CurrentDrawing, and the
			// erase must still hit the original.
			Drawing drawig = CoreAPI.CurrentDrawing;
			if(!CommandOpenRestSheet.OpenSheet()) return;
			if (selectedsheets.Count > 0) {
				CommandCopy.Apply(selectedsheets, 0,false);
				CommandPaste.Apply(Clipboard.GetDataObject(), false,false);
				CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
				drawig.EraseEntities(selectedsheets);
			}
		}

	}

}
