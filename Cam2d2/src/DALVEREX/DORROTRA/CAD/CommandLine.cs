/*
 * Starts interactive line drawing: clears any selection in the current drawing, redraws only if
 * something was actually deselected, and hands control to InputLine for that drawing.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    class CommandLine : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
        {
            name = LTF.Line;
            unique_id = Encryption.Line;
        }

        public void Execute()
        {
            Drawing dr = CoreAPI.GetDrawingOrExcept();

            if (dr.UnselectAll())
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);

            InputLine input = new InputLine(dr);
            input.Activate();          
        }
    }

}
