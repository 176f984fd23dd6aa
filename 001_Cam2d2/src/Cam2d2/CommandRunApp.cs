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

		public void Execute()
		{
			if (!CoreAPI.CheckAppFileToRun(LanguageMngr.GetTranslation("IGFPageResource", "LoadAppFileMessage")))
			{
				return;
			}
			int val;
			// AppFileToRun holds the index into LoadedApps, not a path.
			if (false == int.TryParse(MainForm.AppFileToRun, out val))
			{
				MessageBox.Show(LanguageMngr.GetTranslation("IGFPageResource", "ErrorLoadAppFileMessage"));
				return;
			}
			CoreAPI.TemporaryInfoText = MainForm.AppFileToRunName; //show name of the App in the CommandPaletteLine
			LoadedApp app = CoreAPI.LoadedApps[val];
			// Callback apps run in the same process; nothing is loaded from a file.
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

			// The current directory is set to the app's own folder, so relative paths inside the
			// script resolve there.
			Directory.SetCurrentDirectory(Path.GetDirectoryName(dllpath));

			CommandStart.Run(dllpath);
		}
	}
}

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// The builtin LISP app command: the main window runs it for a command typed as a .lsp file
	/// name, with the file's path in AppFileToRun. Like an app of the list, it runs only where
	/// apps may run; Run loads a LISP file for both.
	/// </summary>
	class CommandStart : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = Cam2d2.LanguageMngr.GetTranslation("IGFPageResource", "AppMenuItem");
			unique_id = "DALVEREX.DORROTRA.Apps.CommandStart";
		}

		public void Execute()
		{
			if (!CoreAPI.CheckAppFileToRun(Cam2d2.LanguageMngr.GetTranslation("IGFPageResource", "LoadAppFileMessage")))
				return;
			Run(MainForm.AppFileToRun);
		}

		internal static void Run(string file)
		{
			try
			{
				using (Cam2d2.DORROTRALispEngine control = new Cam2d2.DORROTRALispEngine())
					control.Load(file);
			}
			catch (QuitException) { }
		}
	}
}
