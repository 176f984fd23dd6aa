/*
 * Runs the CommandTaperControl dialog in ramping mode, so selections switch each part polygon's
 * RampingOn flag instead of its TaperMod flag.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Windows.Forms;
namespace Cam2d2
{
    public class CommandSpeedRamping : Form, DALVEREX.DORROTRA.IUserCommand
    {

        public void Execute()
        {
            CommandTaperControl ctc = new CommandTaperControl();
            ctc.Apply(true);
        }
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.SpeedRamping;
            unique_id = "51ac74a8-2c95-4e6b-884c-d49960fa365d";
        }
    }
}
