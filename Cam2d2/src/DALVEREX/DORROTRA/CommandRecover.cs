using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Reopens auto-saved drawings; it reuses the Open label for its name.
    /// </summary>
    public class CommandRecover : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
        {
            name = LTF.Open;
            unique_id = "5C57729A-1628-44ff-97E8-C5B733C73707";
        }

        public void Execute()
        {
            // if the automatic backup directory exists, ask the user to open a drawing
            // in it

            if (System.IO.Directory.Exists(Program.MainForm.AutoSavePath))
            {
                // The folder may exist and still be empty; the file dialog then shows no files.
                CommandOpen.Recover();
            }
            else
            {
                MessageBox.Show("Unfortunately no automatically saved drawings are available");
            }
        }
    }
}
