/*
 * Redo command: if the current drawing has undone steps, it reapplies the newest one, prints that
 * step's name and redraws. Otherwise it prints the nothing-to-redo message.
 */
namespace DALVEREX.DORROTRA
{
    public class CommandRedo : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
        {
            name = "Redo";
            unique_id = "75BC0241-9244-11db-AA73-935956D89593";
        }

        public void Execute()
        {
            if (CoreAPI.CurrentDrawing.CanRedo)
            {
                // Redo returns the step name that was given to Drawing.UndoStep.
                string redoname = CoreAPI.CurrentDrawing.Redo();
                CoreAPI.WriteLine("Command: " + redoname + " " + LTF.redone);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
            else
            {
                CoreAPI.WriteLine(LTF.NothingToRedo);
            }
        }
    }
}
