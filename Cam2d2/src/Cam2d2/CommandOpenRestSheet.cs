/*
 * Opens or creates the rest-sheet drawing for the current material, quality and displayed
 * thickness. The drawing sits in one of two shared subfolders, chosen by the drawing's unit
 * system. Execute runs OpenSheet only after the CoreAPI.clu check passes; CommandOpenRestSheetAdd
 * calls OpenSheet directly and relies on its return value. A missing file is created, saved,
 * tagged Scrap and locked. An existing file is activated if already open, otherwise opened and
 * given the current material and machine.
 */
using DALVEREX.DORROTRA;
using System.Windows.Forms;
using DALVEREX.Genamo;
using System.IO;

namespace Cam2d2 {
	public class CommandOpenRestSheet : IUserCommand{

		public void GetCommandInfo(out string name,out string unique_id,ref ShortCutEx shortkey) {
			name=LTF.OpenSheet;
			unique_id=ad.ajm.spu();
			CommandCustom.Add(unique_id,true); }
		public void Execute() {
			if(!CoreAPI.clu(ad.ajm.ksa())) return;
			OpenSheet(); }

		public static bool OpenSheet() {
			Machine2 mac;Material2 mat;
			if(!CamAPI.GetMatMac(out mat,out mac)) return false;
			// The name is the material name, quality name and thickness joined by the ad.ajm.efy
			// separator, ending with the ad.ajm.ggr suffix; the two Replace calls then turn two
			// more substrings into that same separator.
			string filename=mat.Name+ad.ajm.efy()+mat.SelectedQuality.Name+ad.ajm.efy()
				+mat.DisplayThickness(CoreAPI.CurrentDrawing)+ad.ajm.ggr();
			filename = filename.Replace(ad.ajm.dox(), ad.ajm.efy());
			filename = filename.Replace(ad.ajm.drl(), ad.ajm.efy());
			bool metric=CoreAPI.CurrentDrawing.Variables.UnitSystem==UnitSystem.Metric;
			string path = CoreAPI.PathShared + ad.ajm.spv() + filename;
			if(!metric) path = CoreAPI.PathShared + ad.ajm.spw() + filename;
			// Returning false here also stops the add command from pasting sheets back into the
			// drawing they came from.
			if(CoreAPI.CurrentDrawing.FileName == path)
				return false; // No change here
			if(!Directory.Exists(Path.GetDirectoryName(path)))
				Directory.CreateDirectory(Path.GetDirectoryName(path));
			// The current drawing is closed only when it is unmodified, its FileName equals the
			// ad.ajm.spt value, and the target file is not locked, so no unsaved work is
			// discarded.
			if (!CoreAPI.CurrentDrawing.Modified && CoreAPI.CurrentDrawing.FileName == ad.ajm.spt()
						&& !FileLocker.IsFileLocked(path))
				CommandClose.Apply(false);
			if(!File.Exists(path)) {
				CommandNew.Apply();
				CamAPI.Variables.Mac2=mac;
				CamAPI.Variables.Mat2=mat;
				CoreAPI.CurrentDrawing.FileName=path;
				CoreAPI.UpdateDisplayName();
				CoreAPI.SaveCurrentDrawing(path);
				CoreAPI.CurrentDrawing.GlobalTextInfo = LTF.Scrap;
				FileLocker.LockFile(path);
				return true;
			}
			else {
				// An already open copy is only activated; its material, machine and Scrap tag are
				// left as they are.
				foreach (var drawings in CoreAPI.Drawings) {
					if (drawings.FileName == path) {
						CoreAPI.ActivateDrawing(drawings);
						return true;
					}
				}
				CommandOpen.Apply(path, false, false, true, false);
				CamAPI.Variables.Mac2=mac;
				CamAPI.Variables.Mat2=mat;
				CoreAPI.UpdateDisplayName();
				CoreAPI.CurrentDrawing.GlobalTextInfo = LTF.Scrap;
				return true;
			}
		}
	}

}
