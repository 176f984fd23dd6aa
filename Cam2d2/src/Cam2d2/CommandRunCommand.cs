/*
 * Holds two commands that each register their id with CommandCustom.Add when asked for their info.
 * CommandRunCommand asks for a line of text and hands it to CoreAPI.RunUserCommand.
 * CommandRunScript shows a file dialog for Lisp, C# and csx scripts and loads the chosen file into
 * a new DORROTRALispEngine.
 */
using System;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;
using Microsoft.Win32;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using NetSpell.SpellChecker.Compound;
using NetSpell.SpellChecker;


namespace Cam2d2
{
    [Obsolete("This class is never used(?) remove?")]
    public class CommandRunCommand : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Bump;
            unique_id = Main.Language("commandruncommand_id");
            CommandCustom.Add(unique_id, false);
        }

        public void Execute()
        {
            string text = "";
            // RunUserCommand is reached only when the input form returns true.
            if (InputStringForm.Show(
                Main.Language("runthiscommand0"),
                Main.Language("commandruncommand_id"),
                ref text,
                false,
                false,
                false))
            {
                CoreAPI.RunUserCommand(text);
            }
        }

        #endregion
    }
    
    public class CommandRunScript : IUserCommand
    {
        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.RunScript;
            unique_id = "Run_Script";
            CommandCustom.Add(unique_id, false);
        }

        /// <summary>
        /// Static, so the last chosen script path is shared by all instances and preselected in the
        /// next dialog; it starts out empty.
        /// </summary>
        static string filename = "";
        public void Execute()
        {
            // A fresh engine is created on every run, before the dialog opens, including when the
            // user cancels.
            DORROTRALispEngine dorrotra = new DORROTRALispEngine();
            OpenFileDialog addDlg = new OpenFileDialog();
            addDlg.Multiselect = false;
            // Filter text and patterns alternate, separated by "|"; the first pair offers all
            // three extensions together.
            addDlg.Filter = Main.Language("all_script_files") + "|*.cs;*.lsp;*.csx|" + Main.Language("dorrotra_script_file(lsp)") + "|*.lsp|"
                + Main.Language("c_script_file(cs)") + "|*.cs|" + Main.Language("libre_script_file(csx)") + "|*.csx";
            addDlg.FileName = filename;
            if (addDlg.ShowDialog() == DialogResult.OK)
            {
                // The path is remembered only after the user confirms, so cancelling keeps the
                // previous choice.
                filename = addDlg.FileName;
                dorrotra.Load(addDlg.FileName);
            }
        }

        #endregion

    }
}
