/*
 * Runs the script editor as a loop. Each pass shows the editor modally; if it closes with Run set,
 * its current file is loaded into a new Lisp engine, any Lisp error is reported back to the
 * editor, and the editor opens again.
 */
using System.IO;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using Cam2d2.LispEditor;
using DORROTRA.ILISP;

namespace Cam2d2.ILISPEditor
{
    public class CommandILISPEditor : IUserCommand
    {
        private string uid = "157198E4-884C-419C-BAED-DA784D987AED";

        /// <summary>
        /// shortkey is passed by ref and left unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ScriptEditor;
            unique_id = uid;
        }


        public void Execute()
        {
            var j = new DORROTRALispEngine();

            var appLispEditor = CommandEditAppScript.AppLispEditor;

            while (true)
            {
                // The result is stored in the static CommandEditAppScript.AppLispEditor, so later
                // passes and later runs get it as the previous editor.
                appLispEditor = CommandEditAppScript.AppLispEditor = LispEditForm3.CreateForAppEdit(j, appLispEditor, "");

                appLispEditor.ShowDialog();
                if (!appLispEditor.Run) return;

                // A new engine is created for each run; j is used only to build the editor.
                var j2 = new DORROTRALispEngine();
                try
                {
                    var file = appLispEditor.CurrentFileName;
                    if (file != null)
                    {
                        // Relative paths in the script then resolve against its own folder; this
                        // change is process-wide and is not undone.
                        System.IO.Directory.SetCurrentDirectory(Path.GetDirectoryName(file));
                        j2.Load(file);
                    }

                }
                catch (LispException e)
                {
                    LispEditForm3.SetError(e.SourceFile, e.SourcePosition, e.Message);
                }
                catch (QuitException)
                {
                }
            }
        }
    }
}
