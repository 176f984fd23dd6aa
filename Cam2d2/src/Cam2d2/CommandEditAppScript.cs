/*
 * Opens the application script in the Lisp editor in a loop. When the user closes with a run
 * request, the current file is loaded in a fresh engine and the editor is shown again. The loop
 * ends once the dialog closes without Run.
 */
using Cam2d2.LispEditor;
using DALVEREX.DORROTRA;
using System.IO;
using System.Windows.Forms;

namespace Cam2d2
{
    public class CommandEditAppScript : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name      = LTF.Edit;
            unique_id = "A8F56E78-16A7-426C-B5A6-BA11888AE424";
        }

        /// <summary>
        /// Being static, the form is handed back to CreateForAppEdit, so later openings can reuse
        /// it.
        /// </summary>
        internal static LispEditForm3 AppLispEditor = null;

        public void Execute()
        {
            string appfile = MainForm.AppFileToRun;
            if (!File.Exists(appfile))
            {
                MessageBox.Show(LTF.ScriptNotExists + appfile);
                return;
            }
            DORROTRALispEngine engine = new DORROTRALispEngine();

            while (true)
            {
                AppLispEditor = LispEditForm3.CreateForAppEdit(engine, AppLispEditor, appfile);
                AppLispEditor.ShowDialog();
                if (!AppLispEditor.Run)
                    break;

                try
                {
                    // Each run gets its own engine, disposed afterwards, while the editing engine
                    // stays alive across iterations.
                    using (DORROTRALispEngine engine2 = new DORROTRALispEngine())
                    {
                        string fn = AppLispEditor.CurrentFileName;
                        if (fn != null)
                        {
							// The current directory is set to the script's folder, so relative
							// paths resolve against it.
							Directory.SetCurrentDirectory(Path.GetDirectoryName(fn));
							engine2.Load(fn);
                        }
                    }
                }
                catch (DORROTRA.ILISP.LispException ex)
                {
                    // Lisp errors are shown in the editor on the next iteration; any other
                    // exception is swallowed and the loop continues.
                    LispEditForm3.SetError(ex.SourceFile,ex.SourcePosition, ex.Message);
                }
                catch
                {
                }

            }
        }
    }
}
