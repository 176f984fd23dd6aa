using DORROTRA.ILISP;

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
