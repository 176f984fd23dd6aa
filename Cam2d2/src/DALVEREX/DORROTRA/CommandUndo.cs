/*
 * Undo command: if the current drawing has recorded steps, it reverts the newest one, prints its
 * name and redraws. Otherwise it prints the nothing-to-undo message.
 */
namespace DALVEREX.DORROTRA
{
    internal class CommandUndo : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
        {
            name = "Undo";
            unique_id = "<undo-command-id>";
        }

        public void Execute()
        {
            if (CoreAPI.CurrentDrawing.CanUndo)
            {
                // Undo moves the step onto the redo list, so CommandRedo can reapply it.
                string undoname = CoreAPI.CurrentDrawing.Undo();
                CoreAPI.WriteLine("Command: " + undoname + " " + LTF.undone);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
            else
            {
                CoreAPI.WriteLine(LTF.NothingToUndo);
            }
        }
    }
}
