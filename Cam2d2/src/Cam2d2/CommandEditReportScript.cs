/*
 * Two commands open the Lisp editor on MainForm.AppFileToRun: one for report scripts and one for
 * lead scripts. If the file is missing, it is first created with that command's default text. When
 * writing fails, a message is shown and the command stops. The dialog is shown once, with no run
 * step.
 */
using Cam2d2.LispEditor;
using DALVEREX.DORROTRA;
using System.IO;
using System.Windows.Forms;

namespace Cam2d2
{
    public class CommandEditReportScript : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name      = LTF.Edit;
            unique_id = "60DFC12B-1035-4f73-B4D2-71C21D93C226";
        }

        /// <summary>
        /// Each class keeps its own static form, so the report and lead editors never share one.
        /// </summary>
        internal static LispEditForm3 AppLispEditor = null;

        public void Execute()
        {
            string appfile = MainForm.AppFileToRun;
            if (!File.Exists(appfile))
            {
                try
                {
                    // Writing can fail, for example on a missing folder or denied access, and that
                    // ends the command.
                    File.WriteAllText(appfile, ReportFormatFile.DefaultText);
                }
                catch
                {
                    MessageBox.Show(LTF.ScriptNotExists + appfile);
                    return;
                }
            }
            // A fresh engine is created for each opening.
            AppLispEditor = LispEditForm3.CreateForAppEdit(new DORROTRALispEngine(), AppLispEditor, appfile);
            AppLispEditor.ShowDialog();
        }
    }

    public class CommandEditLeadScript : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Edit;
            unique_id = "92AE1357-EA47-4327-82BA-ED8DA9151DFD";
        }

        internal static LispEditForm3 AppLispEditor = null;

        public void Execute()
        {
            string appfile = MainForm.AppFileToRun;
            if (!File.Exists(appfile))
            {
                try
                {
                    // The lead script starts from FrmLeadAppScript's default text instead of the
                    // report format.
                    File.WriteAllText(appfile, FrmLeadAppScript.DefaultText);
                }
                catch
                {
                    MessageBox.Show(LTF.ScriptNotExists + appfile);
                    return;
                }
            }
            AppLispEditor = LispEditForm3.CreateForAppEdit(new DORROTRALispEngine(), AppLispEditor, appfile);
            AppLispEditor.ShowDialog();
        }
    }
}
