/*
 * Switches to a drawing kept per material, quality and thickness under the shared folder, using a
 * subfolder chosen by the drawing's unit system. If that drawing is already current, nothing
 * happens. Otherwise an unmodified drawing whose file name matches a fixed name is closed when the
 * target is not locked. The target is then created from a new drawing with the current machine and
 * material, activated if already open, or opened and given that machine and material. Returns
 * false only when no material and machine are available or the target is already current.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using ad;

namespace Cam2d2
{
	public class CommandOpenSheet : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.OpenSheet;
			unique_id = CommandOpenSheet_GetCommandInfo_1();
		}

		public void Execute()
		{
			if (!CoreAPI.CheckLicense(CommandOpenSheet_Execute_1()))
				return;

			OpenSheet();
		}

		public static bool OpenSheet()
		{
			Machine2 machine;
			Material2 material;
			if (!CamAPI.GetMatMac(out material, out machine))
				return false;

			// The name joins material, quality and displayed thickness; each searched character is
			// then replaced with the separator.
			string materialName = material.Name + CommandOpenSheet_OpenSheet_1() +
					material.SelectedQuality.Name + CommandOpenSheet_OpenSheet_1() + material.DisplayThickness(CoreAPI.CurrentDrawing) + CommandOpenSheet_OpenSheet_2();
			materialName = materialName.Replace(CommandOpenSheet_OpenSheet_3(), CommandOpenSheet_OpenSheet_1());
			materialName = materialName.Replace(CommandOpenSheet_OpenSheet_4(), CommandOpenSheet_OpenSheet_1());
			bool isMetric = CoreAPI.CurrentDrawing.Variables.UnitSystem ==
				UnitSystem.Metric;
			string filename = CoreAPI.PathShared + CommandOpenSheet_OpenSheet_5() + materialName;
			if (!isMetric)
				filename = CoreAPI.PathShared + CommandOpenSheet_OpenSheet_6() + materialName;

			if(CoreAPI.CurrentDrawing.FileName == filename)
				return false;

			if (!Directory.Exists(Path.GetDirectoryName(filename)))
				Directory.CreateDirectory(Path.GetDirectoryName(filename));

			if (!CoreAPI.CurrentDrawing.Modified && CoreAPI.CurrentDrawing.FileName ==
				CommandOpenSheet_OpenSheet_7() && !FileLocker.IsFileLocked(filename))
				CommandClose.Apply(false);

			// A missing sheet is created from a new drawing, given the machine and material, saved
			// under its path and locked.
			if (!File.Exists(filename))
			{
				CommandNew.Apply();
				CamAPI.Variables.Mac2 = machine;
				CamAPI.Variables.Mat2 = material;
				CoreAPI.CurrentDrawing.FileName = filename;
				CoreAPI.UpdateDisplayName();
				CoreAPI.SaveCurrentDrawing(filename);
				CoreAPI.CurrentDrawing.GlobalTextInfo =
					LTF.Sheet;
				FileLocker.LockFile(filename);
				return true;
			}

			// An already open sheet is only activated, keeping its own machine and material.
			foreach (Drawing drw in CoreAPI.Drawings)
			{
				if (drw.FileName == filename)
				{
					CoreAPI.ActivateDrawing(drw);
					return true;
				}
			}

			CommandOpen.Apply(filename, false , false , true , false);
			CamAPI.Variables.Mac2 = machine;
			CamAPI.Variables.Mat2 = material;
			CoreAPI.UpdateDisplayName();
			CoreAPI.CurrentDrawing.GlobalTextInfo =
				LTF.Sheet;

			return true;
		}

		// This command's hidden strings, of the same kind as ad.ajm: their source is not part of the
		// program's files, so each is empty (but for those searched for with String.Replace, one zero char).
		static string CommandOpenSheet_GetCommandInfo_1() => string.Empty;
		static string CommandOpenSheet_Execute_1() => string.Empty;
		static string CommandOpenSheet_OpenSheet_1() => string.Empty;
		static string CommandOpenSheet_OpenSheet_2() => string.Empty;
		static string CommandOpenSheet_OpenSheet_3() => "\0";
		static string CommandOpenSheet_OpenSheet_4() => "\0";
		static string CommandOpenSheet_OpenSheet_5() => string.Empty;
		static string CommandOpenSheet_OpenSheet_6() => string.Empty;
		static string CommandOpenSheet_OpenSheet_7() => string.Empty;
	}
}
