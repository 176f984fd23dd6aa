/*
 * Runs the app whose index is held in MainForm.AppFileToRun: it calls the app's callback when
 * there is one, and otherwise runs the file at the app's path.
 */
using System.IO;
using System.Windows.Forms;
using DORROTRA.ILISP;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	class CommandRunApp : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LanguageMngr.GetTranslation("IGFPageResource", "AppMenuItem");
			unique_id = "{360C531F-AFD6-4469-8B64-AFD5739FAE5B}";
		}

		/// <summary>
		/// Returns silently when CheckAppFileToRun fails and shows a message when the stored value
		/// is not an integer or the file is missing. The working directory is set to the file's
		/// folder before CommandStart.Run, so relative paths resolve there.
		/// </summary>
		public void Execute()
		{
			if (!CoreAPI.CheckAppFileToRun(LanguageMngr.GetTranslation("IGFPageResource", "LoadAppFileMessage")))
			{
				return;
			}
			int val;
			if (false == int.TryParse(MainForm.AppFileToRun, out val))
			{
				MessageBox.Show(LanguageMngr.GetTranslation("IGFPageResource", "ErrorLoadAppFileMessage"));
				return;
			}
			CoreAPI.TemporaryInfoText = MainForm.AppFileToRunName; //show name of the App in the CommandPaletteLine
			LoadedApp app = CoreAPI.LoadedApps[val];
			if (app.Callback != null)
			{
				app.Callback();
				return;
			}

			//If this is not a callback-app, it is a .dll or a .is
			string dllpath = app.Path;

			if (!File.Exists(dllpath))
			{
				MessageBox.Show(LanguageMngr.GetTranslation("IGFPageResource", "AssemblyNotFound") + dllpath);
				return;
			}

			Directory.SetCurrentDirectory(Path.GetDirectoryName(dllpath));

			CommandStart.Run(dllpath);
		}
	}
}
